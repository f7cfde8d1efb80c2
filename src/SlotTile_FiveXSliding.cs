/*
 * Drives one tile of a sliding reel: it places itself in half-height steps, tweens between slots
 * with DOTween, and runs coroutine color flashes on its images. ShowChoice starts two flashes
 * together, an alpha fade on HighLight and a gray pulse on ShapeImage, and StopShowChoice cancels
 * both and restores the colors; ShowExpectWinEffect and StopExpectWinEffect pair the same way for
 * ExpectWinHighlight. Every flash runs through LoopFlashImage, which lerps between two colors
 * along GrayFlashCurve. Each running coroutine is kept in a field so that a restart or stop can
 * cancel it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SlotTile_FiveXSliding : SlotTileBase
{
    #region Play
    private float _CurFlashPassTime;
    private float _FlashIntervalTime = 1.0f;
    /// <summary>
    /// Dark gray the shape image pulses toward during a choice flash; this Color constructor gives
    /// alpha 1.
    /// </summary>
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Coroutine handles stay null while their flash is not running, and the Stop methods reset
    /// them to null.
    /// </summary>
    private Coroutine _FlashGrayCoroutine;
    #endregion

    /// <summary>
    /// Read from HighLight in Awake; the win flash fades from this color to the same RGB at alpha
    /// 0.
    /// </summary>
    private Color OriWinHighlightColor;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;
    // object related
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    /// <summary>
    /// Transparent white, where the expect-win flash starts before it fades in to opaque white.
    /// </summary>
    private Color OriHighlightColor = new Color(1, 1, 1, 0);
    /// <summary>
    /// Maps the fraction of one loop, 0 to 1, to the lerp factor; all three flashes share it.
    /// </summary>
    public AnimationCurve GrayFlashCurve;

    void Awake()
    {
        base.Awake();
        // Must run before any ShowChoice, because WinHighlightFlashTile starts from this saved
        // color.
        OriWinHighlightColor = this.HighLight.color;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Outlines the tile's bounds in red each frame, taking the corners from the half sizes and
        // moving them into world space; Debug.DrawLine shows only in the editor.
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
        // Uses the sprite bounds' y extent as the height.
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

#region Play
    public void ShowChoice(float t, int loopLimit)
    {
        // Blank tiles get no choice flash, so nothing is turned on or started.
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }
        HighLight.gameObject.SetActive(true);
        // Stopping the old coroutine first keeps two loops from writing the same image color.
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        if (_FlashGrayCoroutine != null)
        {
            StopCoroutine(_FlashGrayCoroutine);
        }

        // Both flashes get the same time and loopLimit, so they pulse in step; with loopLimit 0
        // they run until StopShowChoice.
        _FlashGrayCoroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    public void StopShowChoice()
    {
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

        // Puts back the shape tint, which the gray flash may have left partway through a pulse.
        ShapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    public void ShowExpectWinEffect()
    {
        // A call while the flash is already running is ignored, so the loop does not restart.
        if (_ExpectWinHighlightCoroutine ==null)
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
        // The enumerator from LoopFlashImage is returned as is, so the colors are fixed when this
        // is called.
        return LoopFlashImage(ShapeImage, srcColor, dstColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color srcColor = OriWinHighlightColor;
        Color desColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);
        // Passing bDisableWhenEnd hides HighLight once loopLimit loops are done.
        return LoopFlashImage(HighLight, srcColor, desColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color srcColor =OriHighlightColor;
        Color desColor = new Color(srcColor.r, srcColor.g, srcColor.b, 1);

        // loopLimit 0 makes this loop forever in one-second fades from alpha 0 to 1, until
        // StopExpectWinEffect.
        return LoopFlashImage(ExpectWinHighlight, srcColor, desColor, 0, 1, GrayFlashCurve);
    }

    /// <summary>
    /// Each frame adds Time.deltaTime, and while that is below oneLoopTime the color is lerped by
    /// the curve at the elapsed fraction. The first frame that reaches oneLoopTime snaps to
    /// srcColor, resets the timer and counts a loop. With oneLoopTime 1 and loopLimit 2, it ends
    /// after about two seconds. bInverse swaps the direction.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false,bool bInverse=false)
    {
        float curFlashPassTime = 0f;

        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse? oriColor: targetColor;

        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                float t = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
	            image.color = Color.Lerp(srcColor, dstColor, t);
            }
            else
            {
                curFlashPassTime = 0;
                image.color = srcColor;
                loopCount++;
            }

            // A loopLimit of zero or less never ends the loop; otherwise it stops on the frame the
            // last loop ends, with the image at srcColor.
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
        yield return null;
    }
#endregion

    override public void MoveTo(int index)
    {
        // Each index step moves the tile down one _halfHeight: index 0 gives off = -_halfHeight,
        // which puts it _halfHeight above the origin.
        float off = index * _halfHeight - _halfHeight;
        tf.localPosition = Vector3.down * off;
    }

    public override void MoveToTop()
    {
        // Parks the tile above every slot so that a following tween brings it down into slot 0.
        this.transform.localPosition = Vector3.up * _height;
    }

    override public void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        float off = seq * _halfHeight - _halfHeight;
        // Same offset as MoveTo, but animated from the current position.
        TweenMove(tf, tf.localPosition, Vector3.down * off, easeType, fTime, isLastTileMove);
    }

    public void TweenMoveToWithOffset(int seq, Ease easeType, float fTime, float offsetTileFactor,TweenCallback callBack=null)
    {
        // Factor -1 gives the same spot as TweenMoveTo, and -3 gives two half-heights higher; seq
        // 2 with -3 gives off = -_halfHeight.
        float off = seq * _halfHeight + offsetTileFactor* _halfHeight;
        TweenMoveWithCallback(tf, tf.localPosition, Vector3.down * off, easeType, fTime,callBack);
    }

    void TweenMoveWithCallback(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null)
    {
        // Sets the start position first; the callers pass the current local position, so the tile
        // does not jump.
        tr.localPosition = pos1;
        if (callBack != null)
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(callBack);
        }
        else
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        }
    }

    /// <summary>
    /// Waits dTime scaled seconds, then calls callback.
    /// </summary>
    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }
}
