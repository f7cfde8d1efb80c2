/*
 * Freespin reel cell built on SlotTileBase, adding win-highlight and expect-win flash effects to
 * the base tile's sprite, size and tween state. ShowChoice flashes the highlight and grays the
 * symbol for a set number of cycles. ShowExpectWinEffect loops a highlight fade-in until it is
 * stopped. Both run LoopFlashImage coroutines kept in fields, so a new start or a stop cancels the
 * old one. The move overrides place the tile by its own height for the wheel, which reorders tiles
 * and calls MoveToTop and TweenMoveTo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using TMPro;
using SimpleJson;

/// <summary>
/// Tile 九宫格中的一个格子，控制单个图片的相关变化
/// </summary>
public class SlotTile_TripleRedHotSevensFreespin : SlotTileBase 
{
    private float _FlashIntervalTime = 1f;
    private float _CurFlashPassTime = 0f;
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);

    private Coroutine _FlashGrayCoroutine;
    private Color OriWinHighlightColor;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;

    public ImageAnimator[] ItemEffects;

    public Image HighLight;
    public Image ExpectWinHighlight;

    public AnimationCurve GrayFlashCurve;
    private Color OriHighlightColor = new Color(1, 1, 1, 0);

    void Awake () {
        // base.Awake runs first. Then the HighLight color set in the scene is saved as the shown
        // color that the win flash fades from.
        base.Awake ();
        OriWinHighlightColor = HighLight.color;
    }
    // Use this for initialization
    void Start () {

    }

    void Update () {
        // Draws the tile outline in red every frame from its half sizes, transformed to world
        // space. Debug.DrawLine shows in the Scene view, or in the Game view with gizmos on.
        Vector3 leftUp = this.transform.TransformPoint (new Vector3 (-_halfWidth, _halfHeight, 0));
        Vector3 rightUp = this.transform.TransformPoint (new Vector3 (_halfWidth, _halfHeight, 0));
        Vector3 leftDown = this.transform.TransformPoint (new Vector3 (-_halfWidth, -_halfHeight, 0));
        Vector3 rightDown = this.transform.TransformPoint (new Vector3 (_halfWidth, -_halfHeight, 0));
        Debug.DrawLine (leftUp, rightUp, Color.red);
        Debug.DrawLine (rightUp, rightDown, Color.red);
        Debug.DrawLine (leftDown, rightDown, Color.red);
        Debug.DrawLine (leftUp, leftDown, Color.red);
    }

    public float GetShapeHeight () {
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth () {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowChoice (float t, int loopLimit) {
        // Blank cells get no win effect.
        if (_type == Globals.Instance.GetCurBlankItemId ()) {
            return;
        }

        HighLight.gameObject.SetActive (true);

        // Stopping the running coroutine first keeps a repeat call from stacking two flashes on
        // one image.
        if (_WinHighlightCoroutine != null) {
            StopCoroutine (_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine (WinHighlightFlashTile (t, loopLimit));

        if (_FlashGrayCoroutine != null) {
            StopCoroutine (_FlashGrayCoroutine);
        }
        _FlashGrayCoroutine = StartCoroutine (GrayFlashTile (t, loopLimit));
    }

    public void StopShowChoice () {
        if (_WinHighlightCoroutine != null) {
            StopCoroutine (_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }

        if (_FlashGrayCoroutine != null) {
            StopCoroutine (_FlashGrayCoroutine);
            _FlashGrayCoroutine = null;
        }
        // Resets the symbol to full color in case the gray flash was cut off mid-cycle.
        ShapeImage.color = Color.white;
        if (HighLight) HighLight.gameObject.SetActive (false);
    }

    public void ShowExpectWinEffect () {
        // While one expect-win flash runs, further calls do nothing.
        if (_ExpectWinHighlightCoroutine == null) {
            ExpectWinHighlight.gameObject.SetActive (true);
            _ExpectWinHighlightCoroutine = StartCoroutine (ExpectWinHighlightFlashTile ());
        }
    }

    /// <summary>
    /// The field is cleared, so a later show call after a stop starts the flash again.
    /// </summary>
    public void StopExpectWinEffect () {
        if (_ExpectWinHighlightCoroutine != null) {
            StopCoroutine (_ExpectWinHighlightCoroutine);
            _ExpectWinHighlightCoroutine = null;
        }
        if (ExpectWinHighlight) ExpectWinHighlight.gameObject.SetActive (false);
    }

    private IEnumerator GrayFlashTile (float time, int loopLimit) {
        Color oriColor = Color.white;
        Color targetColor = _FlashGrayColor;

        return LoopFlashImage (ShapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);
    }

    private IEnumerator WinHighlightFlashTile (float time, int loopLimit) {
        Color oriColor = OriWinHighlightColor;
        Color targetColor = new Color (OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        return LoopFlashImage (HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
    }

    private IEnumerator ExpectWinHighlightFlashTile () {
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color (oriColor.r, oriColor.g, oriColor.b, 1);

        // A loopLimit of 0 keeps the fade-in running until StopExpectWinEffect is called.
        return LoopFlashImage (ExpectWinHighlight, oriColor, targetColor, 0, 1f, GrayFlashCurve);
    }

    /// <summary>
    /// Advances by deltaTime each frame and colors the image from the curve at elapsed/oneLoopTime.
    /// On reaching oneLoopTime it snaps to the start color and counts a loop. It ends once
    /// loopLimit loops have passed, so a limit of 3 with oneLoopTime 0.5 ends after about 1.5
    /// seconds; a limit of 0 or less never ends.
    /// </summary>
    private IEnumerator LoopFlashImage (Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false) {
        float curFlashPassTime = 0;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;

        int loopCount = 0;

        while (true) {
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime) {
                float ratio = animCurve.Evaluate (curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp (srcColor, dstColor, ratio);
            } else {
                curFlashPassTime = 0;
                image.color = srcColor;
                loopCount++;
            }

            if (loopLimit > 0 && loopCount >= loopLimit) {
                if (bDisableWhenEnd) {
                    image.gameObject.SetActive (false);
                }
                break;
            }

            yield return null;
        }

        yield return null;
    }

    #region Move Method
    public void MoveTo (int seq, bool bIsHalfOffset) {
        // MoveTo steps by the full tile height, while TweenMoveTo steps by half. For example, seq
        // 2 with the half offset lands 2.5 heights below the origin.
        float pos = seq * _height + (bIsHalfOffset ? _halfHeight : 0);
        tf.localPosition = Vector3.down * pos;
    }

    public override void MoveToTop () {
        // Places the tile one full tile height above the origin.
        float pos = _height;
        tf.localPosition = -Vector3.down * pos;
    }

    public override void TweenMoveTo (int seq, Ease easeType, float fTime, bool isLastTileMove = false) {
        // The target is (seq - 1) half heights down, so seq 0 ends half a height above the origin
        // and seq 3 one full height below it.
        float pos = seq * _halfHeight - _halfHeight;
        TweenMove (tf, tf.localPosition, Vector3.down * pos, easeType, fTime, isLastTileMove);
    }


    #endregion

    private IEnumerator DelayAction(float dTime, System.Action callback) {
        yield return new WaitForSeconds(dTime);
        callback();
    }
}
