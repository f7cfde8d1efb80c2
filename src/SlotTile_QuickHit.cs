/*
 * Drives the visuals of one reel tile. It flashes the tile's shape and highlight when the tile is
 * chosen, pulses a second highlight while a win is expected, toggles a hit effect, and places the
 * tile for rolling. Each flash is a coroutine built on LoopFlashImage, and its handle is kept in a
 * field so a restart stops the old run and the stop methods can cancel it and reset the image.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SlotTile_QuickHit : SlotTileBase
{
    private float _FlashIntervalTime = 1.0f;
    private Color _FlashGrayColor = new Color(0.2f,0.2f,0.2f);
    private float _CurFlashPassTime = 0;
    private Coroutine _FlashGrayCoroutine = null;
    private Coroutine _WinHighlightCoroutine = null;
    private Coroutine _ExpectWinHighlightCoroutine = null;
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    public ImageAnimator QuickHitEffect;
    public AnimationCurve GrayFlashCurve;
    private Color OriHighlightColor = new Color(1, 1, 1, 0);
    private Color OriWinHighlightColor;
    void Awake()
    {
        base.Awake();
        // Captures the highlight colour set in the scene before any flash changes it, so the win
        // flash fades from that colour; HighLight must be assigned here.
        OriWinHighlightColor = HighLight.color;
    }

    void Update()
    {
        // Draws the tile outline in red each frame, taking the corners from the half extents into
        // world space; Debug.DrawLine shows only in the editor's scene view.
        var topLeft = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        var topRight = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        var bottomLeft = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        var bottomRight = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));
        Debug.DrawLine(topLeft, topRight, Color.red);
        Debug.DrawLine(topRight, bottomRight, Color.red);
        Debug.DrawLine(bottomLeft, bottomRight, Color.red);
        Debug.DrawLine(topLeft, bottomLeft, Color.red);

    }

    public float GetShapeHeight()
    {
        return ShapeImage.sprite.bounds.size.y;
    }
    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowQuickHitEffect(bool bShow)
    {
        QuickHitEffect.gameObject.SetActive(bShow);
    }

    public void ShowChoice(float t, int loopLimit)
    {
        // Tiles showing the current blank item get no choice effect.
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }
        HighLight.gameObject.SetActive(true);
        // Stopping a running flash before restarting keeps two coroutines from writing the same
        // image colour each frame.
        if (_WinHighlightCoroutine != null)
            StopCoroutine(_WinHighlightCoroutine);
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));
        if (_FlashGrayCoroutine != null)
            StopCoroutine(_FlashGrayCoroutine);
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
        // Returns the shape to plain white, since a stopped gray flash can leave it part-way to
        // gray.
        ShapeImage.color = Color.white;
        if (HighLight)
            HighLight.gameObject.SetActive(false);
    }
    public void ShowExpectWinEffect()
    {
        // The null check makes repeated calls harmless; the pulse has loop limit 0, so it runs
        // until StopExpectWinEffect.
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
            ExpectWinHighlight.gameObject.SetActive(false);
    }
    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        var srcColor = Color.white;
        var destColor = _FlashGrayColor;

        return LoopFlashImage(ShapeImage, srcColor, destColor, loopLimit, time, GrayFlashCurve);
    }
    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        var srcColor = OriWinHighlightColor;
        // Only the alpha fades to zero, and the true flag hides the highlight once the loops end.
        var destColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);
        return LoopFlashImage(HighLight, srcColor, destColor, loopLimit, time, GrayFlashCurve, true);
    }
    IEnumerator ExpectWinHighlightFlashTile()
    {
        var oriColor = OriHighlightColor;
        var destColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1);
        return LoopFlashImage(ExpectWinHighlight, oriColor, destColor, 0, 1.0f, GrayFlashCurve);
    }
    /// <summary>
    /// Each frame adds the frame time and, inside a loop, lerps the colour by the curve's value at
    /// the elapsed fraction. When a loop ends, the timer resets, the colour snaps back to the start
    /// and the count rises. A loopLimit of zero or less never ends. With oneLoopTime 0.5 and
    /// loopLimit 2 it stops after about one second, leaving the start colour.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd=false, bool bInverse = false)
    {
        float curFlashPassTime = 0;
        // bInverse swaps the ends so the flash runs from the target colour back to the original.
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                var t = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, t);
            }
            else
            {
                // Time beyond the loop length is dropped, not carried into the next loop.
                curFlashPassTime = 0;
                image.color = srcColor;
                loopCount++;
            }
            if (loopLimit > 0)
            {
                if (loopCount >= loopLimit)
                {
                    if (bDisableWhenEnd)
                    {
                        image.gameObject.SetActive(false);
                    }
                    break;
                }
            }
            yield return null;
        }

        yield return null;
    }
    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        // true gives the left edge and false the right; with x at 5 and _halfWidth 1 the result x
        // is 4 or 6, keeping y and z.
        float halfWidth = leftOrRight ? -_halfWidth : _halfWidth;
        float px = transform.position.x + halfWidth;
        return new Vector3(px,transform.position.y,transform.position.z);
    }

    public override void MoveToTop()
    {
        // Places the tile one slot above the top row; with _height 100 and _halfHeight 50 it sits
        // at y 150.
        transform.localPosition = Vector3.up * (_height + _halfHeight);
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        // Slot seq lands at y = _halfHeight - seq * _height, so with those numbers slot 0 is at
        // 50, slot 1 at -50 and slot 2 at -150.
        var height = seq * _height - _halfHeight;
        TweenMove(transform, transform.localPosition, Vector3.down * height, easeType, fTime, isLastTileMove);
    }
}
