/*
 * Drives one cell of a slot reel: it shows a symbol chosen by index from sprites, steps its
 * vertical position in units of half its sprite height, tweens those moves with DOTween, and runs
 * coroutine colour flashes for the win highlight, a gray pulse and an expected-win glow. Awake
 * must run before the other methods, because it caches the transform, the "Shape" image, the
 * sprite size and the highlight's starting colour. Setting Width or Height refreshes the half
 * sizes and the spacing that the win-line position getters use. A tween started as the last tile
 * move reports slotMachine.OnLineStopped(LineIdx) when it completes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class SlotTile : MonoBehaviour
{
    /// <summary>
    /// The half sizes below stay zero until Width or Height is assigned, because only those setters
    /// compute them.
    /// </summary>
    private float _height = 1f;
    private float _width = 1f;
    private float _halfHeight;
    private float _halfWidth;
    private float lineSeparator;
    private int winLineNum = 5;

    /// <summary>
    /// Slot for the next win line drawn across this tile; MoveToNextAvailableIndex wraps it modulo
    /// GameDefines.MaxWinLinePerTile.
    /// </summary>
    private int _winLineIndex;

    /// <summary>
    /// Read from the Shape RectTransform's sizeDelta in Awake; _SpriteHalfHeight is the unit of
    /// every reel position.
    /// </summary>
    private float _SpriteHeight;
    private float _SpriteWidth;
    private float _SpriteHalfHeight;

    #region 工程修改

    private float _CurFlashPassTime;
    private float _FlashIntervalTime = 1f;
    /// <summary>
    /// Darkest point of the gray pulse that GrayFlashTile applies to shapeImage.
    /// </summary>
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);

    #endregion

    /// <summary>
    /// Handles kept so that a restart or stop can cancel the running flash instead of stacking
    /// another one.
    /// </summary>
    private Coroutine _FlashGrayCoroutine;

    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;

    public TileMoveEnd OnTileMoveEnd;

    /// <summary>
    /// Index into sprites; it is also compared with the current blank item id.
    /// </summary>
    private int _type;
    private Transform tf;

    #region 工程添加

    /// <summary>
    /// Receives OnLineStopped(LineIdx) when this tile finishes a tween that was flagged as the last
    /// move.
    /// </summary>
    public SlotMachine slotMachine;
    public int LineIdx;
    /// <summary>
    /// Row position that SlotWheel reassigns on every roll step; the wheel's lookups match tiles by
    /// this value, not by array slot.
    /// </summary>
    public int idx;

    #endregion

    #region 工程修改

    public Sprite[] sprites;
    public Image shapeImage;
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    /// <summary>
    /// Shared by all three flashes: it is evaluated with the elapsed fraction of a cycle (0 to 1),
    /// and its output is the lerp factor.
    /// </summary>
    public AnimationCurve GrayFlashCurve;

    /// <summary>
    /// Captured from HighLight.color in Awake; the win flash fades from it to the same colour with
    /// zero alpha.
    /// </summary>
    private Color OriWinHighlightColor;
    /// <summary>
    /// Transparent white; the expected-win glow fades from it to opaque white.
    /// </summary>
    private Color OriHighlightColor = new Color(1, 1, 1, 0);

    #endregion

    public SlotWheel lineScript;
    public bool isMove;

    public delegate void TileMoveEnd();

    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            _halfWidth = _width / 2;

            // lineSeparator depends only on _height, so a width change leaves it as it was.
            InitWinLinePos();
        }
    }

    public float Height
    {
        get { return _height; }
        set
        {
            _height = value;
            _halfHeight = _height / 2;

            InitWinLinePos();
        }
    }

    #region 微调NewWin需要添加的

    /// <summary>
    /// Layout size of the Image rect, unlike GetShapeWidth, which measures the sprite's own bounds.
    /// </summary>
    public float ShapeWidth
    {
        get { return shapeImage.GetComponent<RectTransform>().rect.width; }
    }

    public float ShapeHeight
    {
        get { return shapeImage.GetComponent<RectTransform>().rect.height; }
    }
    #endregion


    #region Unity FUCK标识
    /// <summary>
    /// Replaces any assigned shapeImage with the child named "Shape"; HighLight must already be
    /// assigned, because its colour is read here.
    /// </summary>
    private void Awake()
    {
        tf = transform;

        shapeImage = tf.FindChild("Shape").GetComponent<Image>();
        _SpriteWidth = shapeImage.GetComponent<RectTransform>().sizeDelta.x;
        _SpriteHeight = shapeImage.GetComponent<RectTransform>().sizeDelta.y;
        _SpriteHalfHeight = _SpriteHeight / 2;

        OriWinHighlightColor = HighLight.color;
    }

    /// <summary>
    /// Outlines the tile in the Scene view each frame; the box has zero size until Width and Height
    /// are set.
    /// </summary>
    private void Update()
    {
        #region 测试方格辅助线
        //显示一个tile的大小框子，用来辅助调试
        Vector3 pos1 = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 pos2 = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 pos3 = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 pos4 = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

        Debug.DrawLine(pos1, pos2, Color.red);
        Debug.DrawLine(pos2, pos4, Color.red);
        Debug.DrawLine(pos3, pos4, Color.red);
        Debug.DrawLine(pos1, pos3, Color.red);
        #endregion
    }
    #endregion

    /// <summary>
    /// type must be a valid index into sprites, or the lookup throws.
    /// </summary>
    public void SetTileType(int type)
    {
        _type = type;

        shapeImage.sprite = sprites[type];
        var SpriteWidth = shapeImage.sprite.rect.width;
    }

    #region 获取图片标识信息
    /// <summary>
    /// Sprite bounds in world units, independent of how the Image scales it.
    /// </summary>
    public float GetShapeHeight()
    {
        return shapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return shapeImage.sprite.bounds.size.x;
    }

    public int GetTileType()
    {
        return _type;
    }
    #endregion

    #region Tile的Hightlight高亮及Flash Tile当前的HighLight

    /// <summary>
    /// Blank tiles never highlight. Both coroutines restart on each call, so repeated wins reset
    /// the flash instead of layering it.
    /// </summary>
    public void ShowChoice(float t, int loopLimit)
    {
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }
        HighLight.gameObject.SetActive(true);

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

    /// <summary>
    /// Restores white because the gray pulse can be cut off partway through a lerp.
    /// </summary>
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

        shapeImage.color = Color.white;

        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 期望获胜动画

    /// <summary>
    /// The null check keeps a second call from starting a duplicate glow; loopLimit 0 makes it run
    /// until StopExpectWinEffect.
    /// </summary>
    public void ShowExpectWinEffect()
    {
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
    #endregion

    #region 高亮闪烁动画及Gray闪烁动画

    /// <summary>
    /// Hands back the LoopFlashImage iterator itself, so StartCoroutine runs that loop; each cycle
    /// goes from white to gray.
    /// </summary>
    private IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color source = Color.white;
        Color target = _FlashGrayColor;

        return LoopFlashImage(shapeImage, source, target, loopLimit, time, GrayFlashCurve);
    }

    /// <summary>
    /// Passes bDisableWhenEnd, so the highlight object hides itself after loopLimit cycles.
    /// </summary>
    private IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color source = OriWinHighlightColor;
        Color target = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        return LoopFlashImage(HighLight, source, target, loopLimit, time, GrayFlashCurve, true);
    }

    private IEnumerator ExpectWinHighlightFlashTile()
    {
        Color source = OriHighlightColor;
        Color target = new Color(source.r, source.g, source.b, 1);

        return LoopFlashImage(ExpectWinHighlight, source, target, 0, 1f, GrayFlashCurve);
    }
    #endregion

    #region 不通的颜色间切换切动画效果
    /// <summary>
    /// Example with oneLoopTime 1 and deltaTime 0.25: frames at 0.25, 0.5 and 0.75 lerp by the
    /// curve's value; at 1.0 the timer resets, the colour snaps to srcColor and loopCount becomes
    /// 1. A loopLimit of 0 or less never ends.
    /// </summary>
    private IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0f;

        // bInverse reverses the direction; every shown caller leaves it false.
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;

        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                float lerpVal = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, lerpVal);
            }
            else
            {
                curFlashPassTime = 0;
                image.color = srcColor;
                ++loopCount;
            }

            // Checked after the colour update, so a limited flash ends showing srcColor, or hidden
            // if bDisableWhenEnd is set.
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

    #region DoTween 动画
    /// <summary>
    /// Example: with seq 2, bIsHalfOffset true and a half height of 50, val is 150 and the local y
    /// becomes -150.
    /// </summary>
    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        float val = seq * _SpriteHalfHeight + (bIsHalfOffset ? _SpriteHalfHeight : 0);

        tf.localPosition = Vector3.down * val;
    }

    /// <summary>
    /// Places the tile above the origin: a factor of 0.5 with a half height of 50 gives y = 75, and
    /// a factor of 1 gives 100.
    /// </summary>
    public void MoveToTop(float offsetTileFactor)
    {
        float val = _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;

        tf.localPosition = -(Vector3.down * val);
    }

    /// <summary>
    /// SlotWheel passes -1, so row i settles at (i - 1) half heights below the origin and row 0
    /// sits half a height above it.
    /// </summary>
    public void TweenMoveTo(int seq, Ease easeType, float fTime, float offsetTileFactor, bool isLastTileMove = false)
    {
        float val = seq * _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;

        TweenMove(tf, tf.localPosition, Vector3.down * val, easeType, fTime, isLastTileMove);
    }

    private void OnTweenMoveEnd()
    {
        Debug.Log("Stop");
        slotMachine.OnLineStopped(LineIdx);
    }

    /// <summary>
    /// Snaps to pos1 before tweening. Only a tween flagged as the last move gets the completion
    /// callback, so the stop report fires once per flagged move.
    /// </summary>
    private void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime,bool isLastTileMove)
    {
        tr.localPosition = pos1;
        if(isLastTileMove == false)
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        }
        else
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(OnTweenMoveEnd);
        }
    }

    private IEnumerator DelayAction(float dTime, Action callback)
    {
        yield return new WaitForSeconds(dTime);

        callback();
    }
    #endregion 

    #region 狂热WinLine

    /// <summary>
    /// Example: height 100, WinLineWidth 4 and MaxWinLinePerTile 5 give (100 - 20) / 4 = 20 between
    /// lines.
    /// </summary>
    private void InitWinLinePos()
    {
        lineSeparator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    /// <summary>
    /// The x value lies on the left or right edge. Going down from the top edge, y skips
    /// WinLineIndex lines and their gaps and lands on the middle of the current line; with the
    /// numbers above, index 1 lies 26 below the top.
    /// </summary>
    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        float directionOffset = leftOrRight ? -_halfWidth : _halfWidth;
        float offsetX = transform.position.x + directionOffset;
        float offsetY = transform.position.y + _halfHeight - GameDefines.WinLineWidth * (WinLineIndex + .5f) - WinLineIndex * (lineSeparator);

        return new Vector3(offsetX, offsetY, transform.position.z);
    }

    private Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        float directionOffset = leftOrRight ? -_width / 2 : _width / 2;
        float offsetX = transform.position.x + directionOffset;
        float offsetY = transform.position.y + _height / 2 - GameDefines.WinLineWidth * (index + .5f) - index * (lineSeparator);

        return new Vector3(offsetX, offsetY, transform.position.z);
    }

    /// <summary>
    /// Example: with 5 lines per tile, index 4 wraps to 0.
    /// </summary>
    public void MoveToNextAvailableIndex()
    {
        WinLineIndex = (WinLineIndex + 1) % GameDefines.MaxWinLinePerTile;
    }

    public int WinLineIndex
    {
        get { return _winLineIndex; }
        set { _winLineIndex = value; }
    }

    /// <summary>
    /// Vertical centre of the tile on the chosen edge, whatever the win-line index.
    /// </summary>
    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        float directionOffset = leftOrRight ? -_halfWidth : _halfWidth;
        float offsetX = transform.position.x + directionOffset;

        return new Vector3(offsetX, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Unity also sends Reset when the component is reset in the editor.
    /// </summary>
    public void Reset()
    {
        WinLineIndex = 0;
    }
    #endregion   
}
