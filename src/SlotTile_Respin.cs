/*
 * One reel cell of the respin slot. It shows the symbol sprite picked by type, moves along its
 * wheel in steps of half the sprite height, and plays flashing highlight effects. SlotWheel_Respin
 * sets idx, repositions the tile with MoveToTop and TweenMoveTo, and finds tiles by idx for the
 * effects. ShowChoice and ShowExpectWinEffect run LoopFlashImage coroutines that are kept in
 * fields, so a new start or a stop cancels the one already running. Win-line anchor points come
 * from Height, Width and WinLineIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using TMPro;
using SimpleJson;

public class SlotTile_Respin : MonoBehaviour {
	public SlotMachine slotMachine;


    public delegate void TileMoveEnd();
    public TileMoveEnd OnTileMoveEnd;

    public int LineIdx;
    public int idx;

    /// <summary>
    /// Height and Width start at 1, but the half sizes and lineSeparator stay 0 until a setter
    /// runs. Assign both before asking for win-line positions.
    /// </summary>
    private float _height = 1f;
    public float Height
    {
        get
        {
            return _height;
        }
        set
        {
            _height = value;
            _halfHeight = _height / 2f;
            InitWinLinePos();
        }
    }
    private float _halfHeight;

    private float _width = 1f;
    public float Width
    {
        get
        {
            return _width;
        }
        set
        {
            _width = value;
            _halfWidth = _width / 2f;
            InitWinLinePos();
        }
    }
    private float _halfWidth;

    private float lineSeparator;
    private int winLineNum = 5;

    private int _winLineIndex;
    public int WinLineIndex
    {
        get
        {
            return _winLineIndex;
        }
        set
        {
            _winLineIndex = value;

        }
    }

    
    private Transform tf;


    public Sprite[] sprites;

    private float _SpriteHeight;
    private float _SpriteWidth;
    private float _SpriteHalfHeight;

	private int _type;
    private Image shapeImage;

    private float _FlashIntervalTime = 1f;
    private float _CurFlashPassTime = 0f;
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);

    private Coroutine _FlashGrayCoroutine;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;

    public ImageAnimator[] ItemEffects;

    public Image HighLight;
    public Image ExpectWinHighlight;

    public AnimationCurve GrayFlashCurve;

    private Color OriHighlightColor = new Color(1, 1, 1, 0);
    private Color OriWinHighlightColor;

    public SlotWheel_Respin lineScript;
    public bool isMove;

    void Awake() {
        tf = transform;

        // Sprite width and height are read once from the Shape child's RectTransform. MoveTo,
        // MoveToTop and TweenMoveTo step by half of that height.
        shapeImage = tf.FindChild("Shape").GetComponent<Image>();
      _SpriteWidth = shapeImage.GetComponent<RectTransform>().sizeDelta.x;
        _SpriteHeight = shapeImage.GetComponent<RectTransform>().sizeDelta.y;
      _SpriteHalfHeight = _SpriteHeight / 2;

        // The HighLight color set up in the scene is kept as the fully shown color that the win
        // flash fades from.
        OriWinHighlightColor = HighLight.color;
    }

    void Update() {
      }

	public void SetTileType(int type) {
		_type = type;
        // type indexes sprites directly, so it must lie in 0..sprites.Length-1. ShowChoice also
        // compares it against the blank item id.
        shapeImage.sprite = sprites[type];
        float height = shapeImage.sprite.rect.width;
	}

    public float GetShapeHeight() {
        return shapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth() {
        return shapeImage.sprite.bounds.size.x;
    }

	public int GetTileType() {
		return _type;
	}

    public void ShowChoice(float t, int loopLimit) {
        if (_type == Globals.Instance.GetCurBlankItemId()) {
            return;
        }

        HighLight.gameObject.SetActive(true);

        // Any running flash is stopped before a new one starts, so repeated calls restart the
        // effect instead of stacking coroutines on one image.
        if (_WinHighlightCoroutine != null) {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        if (_FlashGrayCoroutine != null) {
            StopCoroutine(_FlashGrayCoroutine);
        }
        _FlashGrayCoroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    public void StopShowChoice() {
        if (_WinHighlightCoroutine != null) {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }

        if (_FlashGrayCoroutine != null) {
            StopCoroutine(_FlashGrayCoroutine);
            _FlashGrayCoroutine = null;
        }
        // Resets the symbol to full color in case the gray flash was cut off mid-cycle.
        shapeImage.color = Color.white;
        if (HighLight) HighLight.gameObject.SetActive(false);
    }

    public void ShowExpectWinEffect() {
        // Only one expect-win flash runs at a time; calls made while it runs do nothing.
        if (_ExpectWinHighlightCoroutine == null) {
            ExpectWinHighlight.gameObject.SetActive(true);
            _ExpectWinHighlightCoroutine = StartCoroutine(ExpectWinHighlightFlashTile());
        }
    }

    /// <summary>
    /// The coroutine field is cleared here, so a later ShowExpectWinEffect starts the flash again.
    /// </summary>
    public void StopExpectWinEffect() {
        if (_ExpectWinHighlightCoroutine != null) {
            StopCoroutine(_ExpectWinHighlightCoroutine);
            _ExpectWinHighlightCoroutine = null;
        }

        if (ExpectWinHighlight) ExpectWinHighlight.gameObject.SetActive(false);
    }

    private IEnumerator GrayFlashTile(float time, int loopLimit) {
        Color oriColor = Color.white;
        Color targetColor = _FlashGrayColor;

        // This method and the two below are not iterator blocks. Each builds its colors at call
        // time and hands the LoopFlashImage iterator to StartCoroutine.
        return LoopFlashImage(shapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);
    }

    private IEnumerator WinHighlightFlashTile(float time, int loopLimit) {
        Color oriColor = OriWinHighlightColor;
        // Fades the highlight from its scene color to fully transparent, and hides it after
        // loopLimit cycles.
        Color targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        return LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
    }

    private IEnumerator ExpectWinHighlightFlashTile() {
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1);

        // A loopLimit of 0 keeps the fade-in looping until StopExpectWinEffect stops the
        // coroutine.
        return LoopFlashImage(ExpectWinHighlight, oriColor, targetColor, 0, 1f, GrayFlashCurve);
    }

    /// <summary>
    /// Each frame adds deltaTime and colors the image from the curve at elapsed/oneLoopTime. When
    /// the elapsed time reaches oneLoopTime, the color snaps back to the start color and one loop
    /// is counted. With oneLoopTime 1 and loopLimit 2 it ends about 2 seconds in; a loopLimit of 0
    /// or less never ends.
    /// </summary>
    private IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false) {
        float curFlashPassTime = 0;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;

        int loopCount = 0;

        while (true) {
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime) {
                float ratio = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                // Color.Lerp clamps its factor, so curve values outside 0..1 hold the nearest end
                // color.
                image.color = Color.Lerp(srcColor, dstColor, ratio);
            } else {
                curFlashPassTime = 0;
                image.color = srcColor;
                loopCount++;
            }

            if (loopLimit > 0 && loopCount >= loopLimit) {
                if (bDisableWhenEnd) {
                    image.gameObject.SetActive(false);
                }
                break;
            }

            yield return null;
        }

        yield return null;
    }

    #region Move Method
    public void MoveTo(int seq, bool bIsHalfOffset) {
        // Positions step by half the sprite height. For example, seq 2 with the half offset is
        // 2*h/2 + h/2, which is 1.5 sprite heights below the wheel origin.
        float pos = seq * _SpriteHalfHeight + (bIsHalfOffset ? _SpriteHalfHeight : 0);
        tf.localPosition = Vector3.down * pos;
    }

    public void MoveToTop(float offsetTileFactor) {
        float pos = _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        // -Vector3.down points up, so the tile sits (1 + offsetTileFactor) half heights above the
        // origin. A factor of 1 gives one full sprite height and 0.5 gives three quarters.
        tf.localPosition = -Vector3.down * pos;

    }

    public void TweenMoveTo(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null) {
        // The target is (seq + offsetTileFactor) half heights down. The wheels pass -1, so seq 0
        // ends half a sprite height above the origin and seq 3 ends one sprite height below it.
        float pos = seq * _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * pos, easeType, fTime, callBack);
    }

    private void OnTweenMoveEnd() {
        Debug.Log("Stop");
        slotMachine.OnLineStopped(LineIdx);
    }

    private void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null) {
        tr.localPosition = pos1;

        if (callBack == null) {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        } else {
            // The callback is attached only when one is given, so a wheel can let just one tile
            // report the end of a move.
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(callBack);
        }
    }
    #endregion

    private IEnumerator DelayAction(float dTime, System.Action callback) {
        yield return new WaitForSeconds(dTime);
        callback();
    }
    

    /// <summary>
    /// 设置胜利线之间的距离
    /// </summary>
    private void InitWinLinePos()
    {
        // This is the gap between the MaxWinLinePerTile line slots spread over the tile height.
        // For example, height 100, line width 4 and 5 slots give (100 - 20) / 4 = 20.
        lineSeparator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        float pos_x = leftOrRight ? -_halfWidth : _halfWidth;
        pos_x = transform.position.x + pos_x;
        // Slot WinLineIndex is measured down from the top edge on y, as GetWinLinePosAt does.
        float pos_y = transform.position.y + _halfHeight - GameDefines.WinLineWidth * (WinLineIndex + 0.5f) - WinLineIndex * lineSeparator;
        // With height 100, line width 4 and separator 20, WinLineIndex 1 gives a point 50 - 6 - 20
        // = 24 above the tile center, at the left edge when leftOrRight is true.
        return new Vector3(pos_x, pos_y, transform.position.z);
    }

    private Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        float pos_x = leftOrRight ? -_width / 2f : _width / 2f;
        pos_x = transform.position.x + pos_x;
        float pos_y = transform.position.y + _height / 2f - GameDefines.WinLineWidth * (index + 0.5f) - index * lineSeparator;
        return new Vector3(pos_x, pos_y, transform.position.z);
    }

    public void MoveToNextAvailableIndex()
    {
        // The index wraps: with 5 slots, index 4 goes back to 0, so a sixth line reuses the first
        // slot.
        WinLineIndex = (WinLineIndex + 1) % GameDefines.MaxWinLinePerTile;
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        float pos_x = leftOrRight ? -_halfWidth : _halfWidth;
        pos_x = transform.position.x + pos_x;
        return new Vector3(pos_x, transform.position.y, transform.position.z);
    }

    public void Reset()
    {
        WinLineIndex = 0;
    }
}
