/*
 * Drives one symbol cell of a slot reel. It shows a sprite chosen by type index, sits on rows
 * spaced one sprite height below the reel origin, and tweens with DOTween from row StartPos to row
 * TargetPos. When a tween completes, idx takes TargetPos, a bump animation and a sound play, and
 * OnTileMoveEnd fires, so idx names the new row only after a move has finished. Highlight and gray
 * flashes run as coroutines over the one LoopFlashImage routine, and their handles are kept so
 * that a restart or a stop cancels the running flash. The win-line and anchor helpers use half
 * sizes and a line gap that only the Width and Height setters compute, so those setters must run
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotTile_Davinci : MonoBehaviour
{
    public SlotMachine slotMachine;

    /// <summary>
    /// Row indexes for a drop, counted downward; a start may be negative so the tile begins above
    /// the reel.
    /// </summary>
    private int _StartPos;
    private int _TargetPos;

    /// <summary>
    /// Logical size used for win lines, anchors and the debug frame; the halves and lineSeparator
    /// stay zero until the Width and Height setters run.
    /// </summary>
    private float _height = 1.0f;
    private float _width = 1.0f;
    private float _halfHeight;
    private float _halfWidth;
    /// <summary>
    /// Gap between neighbouring win-line slots, recomputed by InitWinLinePos whenever Width or
    /// Height changes.
    /// </summary>
    private float lineSeparator;

    /// <summary>
    /// Slot used by the next win line through this tile; MoveToNextAvailableIndex cycles it and
    /// Reset returns it to 0.
    /// </summary>
    private int _winLineIndex;

    public int LineIdx;
    /// <summary>
    /// Logical row the tile occupies: SetToPos sets it directly, a finished tween sets it to
    /// TargetPos, and the wheel finds tiles by this value.
    /// </summary>
    public int idx;
    /// <summary>
    /// Row pitch in local units, read in Awake from the Shape image's RectTransform; every row
    /// position is a multiple of it or of its half.
    /// </summary>
    private float _SpriteHeight;
    private float _SpriteWidth;
    private float _SpriteHalfHeight;
    
    private int winLineNum = 5;
    public Animation TileAnimation;
    private float _CurFlashPassTime;

    private float _FlashIntervalTime = 1.0f;
    private Coroutine _FlashGrayCoroutine;
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);

    public int StartPos
    {
        get { return _StartPos; }
        set { _StartPos = value; }
    }

    public int TargetPos
    {
        get { return _TargetPos; }
        set { _TargetPos = value; }
    }

    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            _halfWidth = _width / 2;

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

    /// <summary>
    /// Reads the rect of sprites[0], not the Shape RectTransform size that positioning uses, so the
    /// two values can differ.
    /// </summary>
    public float SpriteWidth
    {
        get { return sprites[0].rect.width; }
    }

    public float SpriteHeight
    {
        get { return sprites[0].rect.height; }
    }

    public int WinLineIndex
    {
        get { return _winLineIndex; }
        set { _winLineIndex = value; }
    }

    private Transform tf;

    public Sprite[] sprites;
    private Image shapeImage;
    private int _type;

    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    /// <summary>
    /// Running flash handles, kept so a new call stops the old flash first and the Stop methods can
    /// cancel it.
    /// </summary>
    private Coroutine _WinHighlightCoroutine;

    private Coroutine _ExpectWinHighlightCoroutine;
    public AnimationCurve GrayFlashCurve;
    private Color OriWinHighlightColor;
    /// <summary>
    /// Transparent white, the start colour of the expect-win pulse, which fades to opaque.
    /// </summary>
    private Color OriHighlightColor = new Color(1, 1, 1, 0);
    public SlotWheel_Davinci lineScript;
    public bool isMove = false;
    public AudioClip colliderClip;

    public delegate void TileMoveEnd();

    public TileMoveEnd OnTileMoveEnd;

    /// <summary>
    /// Caches the transform, the Shape child image and its size before any positioning call;
    /// HighLight must be assigned, because its colour is read here and later restored by the win
    /// flash.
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
    /// Draws the tile's Width by Height rectangle in world space each frame as red editor debug
    /// lines; until the size setters run it collapses to a point.
    /// </summary>
    void Update()
    {
        Vector3 leftTop = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 rightTop = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 leftBottom = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 rightBottom = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));
        Debug.DrawLine(leftTop, rightTop, Color.red);
        Debug.DrawLine(rightTop, rightBottom, Color.red);
        Debug.DrawLine(leftBottom, rightBottom, Color.red);
        Debug.DrawLine(leftTop, leftBottom, Color.red);
    }

    /// <summary>
    /// The type is an index into sprites and, in ShowCancelEffect, into ItemEffects; it is kept for
    /// GetTileType and for the blank check in ShowChoice.
    /// </summary>
    public void SetTileType(int type)
    {
        _type = type;

        shapeImage.sprite = sprites[type];

        float width = shapeImage.sprite.rect.width;
    }

    public float GetShapeHeight()
    {
        // Takes y from the sprite bounds, the sprite's vertical size.
        return shapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return shapeImage.sprite.bounds.size.x;
    }

    public void SetToPos(int posIdx)
    {
        // Places the tile at row posIdx and makes that its logical index.
        transform.localPosition = Vector3.down * posIdx * _SpriteHeight;
        idx = posIdx;
    }

    public int GetTileType()
    {
        return _type;
    }

    /// <summary>
    /// Moves the tile to StartPos without changing idx, so idx keeps the old row until the drop
    /// tween ends.
    /// </summary>
    public void InitPosToStart()
    {
        transform.localPosition = Vector3.down * _StartPos * _SpriteHeight;
    }

    public void ShowShapeImage()
    {
        shapeImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the symbol and plays the cancel animation for its type, with time passed to
    /// SetFrameTime; a type with no ItemEffects entry simply vanishes. ShowShapeImage, called by
    /// the wheel's drop, makes the symbol visible again.
    /// </summary>
    public void ShowCancelEffect(float time)
    {
        shapeImage.gameObject.SetActive(false);
        if (_type < ItemEffects.Length)
        {
            ItemEffects[_type].gameObject.SetActive(true);
            ItemEffects[_type].SetFrameTime(time);
            ItemEffects[_type].Play();
        }
    }

    public void StopShowCancelEffect()
    {

    }

    /// <summary>
    /// Tiles of the current blank type get no highlight. Otherwise the highlight fades from its
    /// original colour to transparent while the symbol flashes from white to dark gray, both for
    /// loopLimit cycles of t seconds. After the last cycle the highlight hides itself and the
    /// symbol rests on white; a loopLimit of 0 or less keeps both running until StopShowChoice.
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
    /// Works whether or not a flash is running: it clears the handles, puts the symbol back to
    /// white and hides the highlight.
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

    /// <summary>
    /// Starts only when no pulse is running, so repeated calls don't stack; the pulse repeats every
    /// second until StopExpectWinEffect.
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

    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color source = Color.white;
        Color target = _FlashGrayColor;

        return LoopFlashImage(shapeImage, source, target, loopLimit,
            time,
            GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color source = OriWinHighlightColor;
        Color target = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        return LoopFlashImage(HighLight, source, target, loopLimit,
            time,
            GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color source = OriHighlightColor;
        Color target = new Color(source.r, source.g, source.b, 1);

        return LoopFlashImage(ExpectWinHighlight, source, target, 0,
            1f,
            GrayFlashCurve);
    }

    /// <summary>
    /// Adds Time.deltaTime each frame and sets the colour from animCurve at the fraction of
    /// oneLoopTime passed. At the end of a cycle it snaps back to the source colour and counts one
    /// loop. Example: oneLoopTime 0.5 with loopLimit 2 ends after about one second, and a loopLimit
    /// of 0 or less never ends by itself. bInverse swaps the two colours.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit,
        float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0;

        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;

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

    /// <summary>
    /// Steps are half rows: seq 3 with bIsHalfOffset gives 3 halves plus 1 half, which puts the
    /// tile 2 rows down.
    /// </summary>
    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        float offset = seq * _SpriteHalfHeight + (bIsHalfOffset ? _SpriteHalfHeight : 0);
        tf.localPosition = Vector3.down * offset;
    }

    /// <summary>
    /// Places the tile above the origin by half a row plus offsetTileFactor half rows; a factor of
    /// 1 gives one full row up.
    /// </summary>
    public void MoveToTop(float offsetTileFactor)
    {
        float offset = _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        tf.localPosition = -Vector3.down * offset;
    }

    /// <summary>
    /// Tweens from the current position to seq rows down plus offsetTileFactor half rows. On
    /// completion idx takes TargetPos rather than seq, so the two are expected to match, as they do
    /// in DropAllCells.
    /// </summary>
    public void TweenMoveTo(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null)
    {
        float offset = seq * _SpriteHeight + offsetTileFactor * _SpriteHalfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * offset, easeType, fTime, callBack);
    }

    /// <summary>
    /// Commits the move by taking TargetPos as the row, then plays the bump animation and
    /// colliderClip and notifies OnTileMoveEnd.
    /// </summary>
    void OnTweenMoveEnd()
    {
        idx = TargetPos;

        PlayUpDownAnim();
        AudioManager.Instance.PlaySoundEffect(colliderClip,false);
        if (OnTileMoveEnd != null)
        {
            OnTileMoveEnd();
        }
    }


    private void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null)
    {
        tr.localPosition = pos1;
        // Completion always goes through OnTweenMoveEnd, then the callback if one is given.
        tr.DOLocalMove(pos2, fTime, false).SetEase(easeType).OnComplete(() => { OnTweenMoveEnd(); if (callBack != null) callBack(); });
    }

    private IEnumerator DelayAction(float dTime, Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    /// <summary>
    /// Spreads MaxWinLinePerTile slots of width WinLineWidth down the height with equal gaps, the
    /// first touching the top edge and the last touching the bottom. For example, height 100, line
    /// width 10 and 5 slots give a gap of (100 - 50) / 4 = 12.5, so slot 4 is centred 10 * 4.5 + 4
    /// * 12.5 = 95 below the top.
    /// </summary>
    private void InitWinLinePos()
    {
        lineSeparator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) /
                        (GameDefines.MaxWinLinePerTile - 1);
    }

    /// <summary>
    /// x lies on the left edge when leftOrRight is true and on the right edge otherwise; the slot
    /// used is the current WinLineIndex.
    /// </summary>
    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        float xOffset = leftOrRight ? -_halfWidth : _halfWidth;
        float x = transform.position.x + xOffset;

        // Measures down from the top edge on world y, as GetWinLinePosAt does.
        float y = transform.position.y + _halfHeight - GameDefines.WinLineWidth * (WinLineIndex + 0.5f) -
                  WinLineIndex * lineSeparator;

        return new Vector3(x, y, transform.position.z);
    }

    private Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        float xOffset = leftOrRight ? -_width / 2 : _width / 2;
        float x = transform.position.x + xOffset;

        float y = transform.position.y + _height / 2 - GameDefines.WinLineWidth * (index + 0.5f) -
                  index * lineSeparator;

        return new Vector3(x, y, transform.position.z);
    }

    /// <summary>
    /// Wraps around: with 5 slots, index 4 goes back to 0, so a sixth line shares the first slot.
    /// </summary>
    public void MoveToNextAvailableIndex()
    {
        WinLineIndex = (WinLineIndex + 1) % GameDefines.MaxWinLinePerTile;
    }

    /// <summary>
    /// Centre of the left or right edge, independent of the win-line slots.
    /// </summary>
    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        float xOffset = leftOrRight ? -_halfWidth : _halfWidth;
        float x = transform.position.x + xOffset;

        return new Vector3(x, transform.position.y, transform.position.z);
    }

    public enum TileAnchorType
    {
        TopLeft,
        TopMiddle,
        TopRight,
        Left,
        Middle,
        Right,
        BottomLeft,
        BottomMiddle,
        BottomRight
    }

    /// <summary>
    /// Builds the point in local space from the half sizes plus the offsets, then TransformPoint
    /// turns it into world space, so the tile's rotation and scale apply.
    /// </summary>
    public Vector3 GetAnchorPos(TileAnchorType type, float offsetX = 0, float offsetY = 0)
    {
        float x = 0;
        float y = 0;
        switch (type)
        {
            case TileAnchorType.TopLeft:
                x -= _halfWidth;
                y += _halfHeight;
                break;
            case TileAnchorType.TopMiddle:
                y += _halfHeight;
                break;
            case TileAnchorType.TopRight:
                x += _halfWidth;
                y += _halfHeight;
                break;
            case TileAnchorType.Left:
                x -= _halfWidth;
                break;
            case TileAnchorType.Middle:
                break;
            case TileAnchorType.Right:
                x += _halfWidth;
                break;
            case TileAnchorType.BottomLeft:
                x -= _halfWidth;
                y -= _halfHeight;
                break;
            case TileAnchorType.BottomMiddle:
                y -= _halfHeight;
                break;
            case TileAnchorType.BottomRight:
                x += _halfWidth;
                y -= _halfHeight;
                break;
        }

        x += offsetX;
        y += offsetY;

        return transform.TransformPoint(new Vector3(x, y, 0));
    }

    /// <summary>
    /// Returns four segments as point pairs, in the order top, right, bottom, left. The top and
    /// bottom edges reach half of lineWidth past each corner so that lines of that width close the
    /// corners.
    /// </summary>
    public List<Vector3> GetFrameVectors(float lineWidth)
    {
        List<Vector3> vs = new List<Vector3>();

        float halfLineWidth = lineWidth / 2;

        vs.Add(GetAnchorPos(TileAnchorType.TopLeft, -halfLineWidth));
        vs.Add(GetAnchorPos(TileAnchorType.TopRight, halfLineWidth));

        vs.Add(GetAnchorPos(TileAnchorType.TopRight));
        vs.Add(GetAnchorPos(TileAnchorType.BottomRight));

        vs.Add(GetAnchorPos(TileAnchorType.BottomRight, halfLineWidth));
        vs.Add(GetAnchorPos(TileAnchorType.BottomLeft, -halfLineWidth));

        vs.Add(GetAnchorPos(TileAnchorType.BottomLeft));
        vs.Add(GetAnchorPos(TileAnchorType.TopLeft));

        return vs;
    }

    public void Reset()
    {
        WinLineIndex = 0;
    }

    public void PlayUpDownAnim()
    {
        TileAnimation.Play();
    }
    public void StopUpDownAnim()
    {
        TileAnimation.Stop();
    }

    public bool NeedToMove()
    {
        return !(StartPos == TargetPos);
    }


    /// <summary>
    /// Rows to fall, positive when the target lies below the start; a start of -4 and a target of 0
    /// give 4, which the wheel multiplies by its per-row time.
    /// </summary>
    public int MoveDistance()
    {

        return TargetPos - StartPos;

    }
}
