/*
 * Reel tile with flashing effects. ShowChoice runs two coroutines together: a fading win highlight
 * and a gray flash of the symbol, both repeated a given number of times. StopShowChoice ends both
 * and restores the tile. ShowExpectWinEffect pulses a second highlight until StopExpectWinEffect
 * is called. All flashing goes through LoopFlashImage, shaped by GrayFlashCurve. MoveTo, MoveToTop
 * and TweenMoveTo place the tile in the reel by slot number.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SlotTile_RapidFireSevens : SlotTileBase
{
    public ImageAnimator BonusEffects;
    public Image HighLight;
    public Image ExpectWinHighlight = null;
    private float _CurFlashPassTime = 0f;
    private float _FlashIntervalTime = 1f;

    /// <summary>
    /// Dark target color for the symbol's gray flash, which starts from white.
    /// </summary>
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    private Coroutine _FlashGrayCoroutine = null;
    
    /// <summary>
    /// Taken from HighLight in Awake and used as the start color of the win highlight flash.
    /// </summary>
    private Color OriWinHighlightColor;
    private Coroutine _WinHighlightCoroutine = null;
    public AnimationCurve GrayFlashCurve;

    /// <summary>
    /// Transparent white: the expect-win highlight fades in from this to full opacity.
    /// </summary>
    private Color OriHighlightColor = new Color(1,1,1,0);
    private Coroutine _ExpectWinHighlightCoroutine = null;

    /// <summary>
    /// Hides the base Awake and calls it first; HighLight must be assigned, because its color is
    /// read right after.
    /// </summary>
    private new void Awake()
    {
        base.Awake();
        OriWinHighlightColor = HighLight.color;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // debug draw box
        Vector3 p1 = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 p2 = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 p3 = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 p4 = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

        Debug.DrawLine(p1, p2, Color.red);
        Debug.DrawLine(p2, p4, Color.red);
        Debug.DrawLine(p3, p4, Color.red);
        Debug.DrawLine(p1, p3, Color.red);
    }

    public float GetShapeHeight()
    {
        // Size comes from the sprite's bounds, not from the Image's rect.
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }
    
    public void ShowChoice(float t, int loopLimit)
    {
        // Blank tiles never flash.
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }
        HighLight.gameObject.SetActive(true);
        // Any running flash is stopped before a new one starts, so two coroutines never write the
        // same color.
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));
        if (_FlashGrayCoroutine != null)
        {
            StopCoroutine(_FlashGrayCoroutine);
        }
        _FlashGrayCoroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    public void StopShowChoice()
    {
        // stop flash
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }
        if (_FlashGrayCoroutine != null)
        {
            StopCoroutine(_FlashGrayCoroutine);
            _FlashGrayCoroutine = null;
        }
        // Back to white, since the gray flash may have stopped partway through.
        ShapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    public void ShowExpectWinEffect()
    {
        // Does nothing while the effect already runs, so repeated calls do not stack coroutines.
        if (_ExpectWinHighlightCoroutine == null)
        {
            ExpectWinHighlight.gameObject.SetActive(true);
            _ExpectWinHighlightCoroutine = StartCoroutine(ExpectWinHighlightFlashTile());
        }
    }

    public void StopExpectWinEffect()
    {
        if (_ExpectWinHighlightCoroutine != null)
        {
            StopCoroutine(_ExpectWinHighlightCoroutine);
            _ExpectWinHighlightCoroutine = null;
        }
        if (ExpectWinHighlight)
        {
            ExpectWinHighlight.gameObject.SetActive(false);
        }
    }

    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color srcColor = Color.white;
        Color dstColor = _FlashGrayColor;
        // Hands back LoopFlashImage's enumerator without iterating itself, so the flash starts
        // when StartCoroutine receives it.
        return LoopFlashImage(ShapeImage, srcColor, dstColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color srcColor = OriWinHighlightColor;
        // Same color with zero alpha: the highlight fades out each loop and is hidden after the
        // last one.
        Color dstColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);
        return LoopFlashImage(HighLight, srcColor, dstColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color srcColor = OriHighlightColor;
        Color dstColor = new Color(srcColor.r, srcColor.g, srcColor.b, 1);
        // A loop limit of 0 repeats forever, one second per pulse.
        return LoopFlashImage(ExpectWinHighlight, srcColor, dstColor, 0, 1, GrayFlashCurve);
    }

    /// <summary>
    /// Adds the frame time each frame; within a period it sets the color from the curve at
    /// elapsed/period, and at the period's end it snaps to the start color and counts a loop. With
    /// a period of 0.5 s, a limit of 2 and 0.1 s frames, it finishes after about 1 s. A limit of 0
    /// or less never ends, and bInverse swaps the two colors.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, 
        AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0f;
        Color srcColor  = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                float ratio = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, ratio);
            }
            else
            {
                curFlashPassTime = 0f;
                image.color = srcColor;
                loopCount++;
            }
            
            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                if (bDisableWhenEnd)
                {
                    image.gameObject.SetActive(false);
                }
                break;
            }
            yield return null;
        }
        // One more frame passes after the loop breaks before the coroutine ends.
        yield return null;
    }

    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        // Full-height steps: slot 2 with height 100 and a half offset gives y = -250.
        float posY = seq * _height + (bIsHalfOffset ? _halfHeight : 0f);
        tf.localPosition = Vector3.down * posY;
    }

    public override void MoveToTop()
    {
        float posY = _height;
        // Negated down is up, so the tile sits one height above the reel origin.
        tf.localPosition = -Vector3.down * posY;
    }
    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        // Half-height steps shifted up by half: with height 100, slot 0 goes to y = 50, slot 1 to
        // 0 and slot 3 to -100.
        float posY = seq * _halfHeight - _halfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * posY, easeType, fTime, isLastTileMove);
    }

    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    public void ShowBonusEffect(bool bShow)
    {
        // Shows or hides the bonus animation object.
        BonusEffects.gameObject.SetActive(bShow);
    }
}
