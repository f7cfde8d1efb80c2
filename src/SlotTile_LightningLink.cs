/*
 * A Lightning Link grid cell. Its parent reel moves it with MoveToTop and TweenMoveTo and fills it
 * with SetTileType and ShowNumberText. For a respin, StartRollSubWheel swaps the shape image for
 * SubWheel and counts the rolls down in a coroutine. When the sub-reel stops, OnSubWheelEnd copies
 * the landed type; on a ball it shows the kept prize text, hides the sub-reel and plays effects.
 * The cell also spaces win-line anchors over its height and runs flash coroutines for win
 * highlights.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Modularization;

public class SlotTile_LightningLink : SlotTileBase
{
    public SlotMachine slotMachine;
    public int LineIdx;
    /// <summary>
    /// Vertical gap between neighbouring win-line slots, set once in InitWinLinePos.
    /// </summary>
    private float lineSeparator;

    private int _winLineIndex;

    public int WinLineIndex
    {
        get { return _winLineIndex; }
        set { _winLineIndex = value; }
    }

    /// <summary>
    /// These handles let ShowChoice stop a running flash before it starts a new one, and let
    /// StopShowChoice end it.
    /// </summary>
    private Coroutine _FlashGrayCoroutine;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;

    public delegate void OnSubWheelMoveTimesLeftMethod(int count);

    public OnSubWheelMoveTimesLeftMethod OnSubWheelMoveTimesLeft;

    public delegate void OnSubWheelMoveEndMethod(SlotTileBase hitTile);
    public OnSubWheelMoveEndMethod OnSubWheelMoveEnd;

    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public ImageAnimator BonusEffect;
    public ImageAnimator LightningEffect;
    public AnimationCurve GrayFlashCurve;
    public SubSlotWheel SubWheel;
    public TextMeshProUGUI NumberText;

    /// <summary>
    /// Prize text from the respin result, kept so that OnSubWheelHitBall can show it once the ball
    /// lands.
    /// </summary>
    private string _respinTargetNumStr;

    public string RespinTargetNumStr
    {
        get { return _respinTargetNumStr; }
        set { _respinTargetNumStr = value; }
    }

    private Color OriWinHighlightColor;

    public bool isMove;

    /// <summary>
    /// Hides the base Awake, which is called explicitly first; the win-line slots are then spread
    /// over the height it set. The highlight's inspector colour is captured before any flash
    /// changes it, so flashes can always go back to it.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        InitWinLinePos();
        OriWinHighlightColor = HighLight.color;

        // Routes the sub-reel's stop event here, so each sub-spin ends in OnSubWheelEnd.
        SubWheel.OnWheelMoveEnd = OnSubWheelEnd;
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Draws the tile's outline in red every frame; Debug.DrawLine output is only visible in
        // the Scene view or with Gizmos enabled.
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
        // The height is read from the sprite's y extent.
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowChoice(float t, int loopLimit)
    {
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
        // Stopping the gray flash mid-cycle can leave the shape dimmed, so its colour is set back
        // to white here.
        ShapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f) ;
    private IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color srcColor = Color.white;

        Color dstColor = _FlashGrayColor;

        return LoopFlashImage(ShapeImage, srcColor, dstColor, loopLimit, time, GrayFlashCurve);
    }

    private IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color srcColor = OriWinHighlightColor;
        // Same colour with alpha 0, so the highlight fades out over each loop and then snaps back.
        Color dstColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        return LoopFlashImage(HighLight, srcColor, dstColor, loopLimit, time, GrayFlashCurve, true);
    }

    private IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0f;

        // bInverse swaps the ends, so the curve runs from the target colour back to the original.
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;

            // The curve is sampled at the fraction of the loop elapsed; for example, with
            // oneLoopTime 0.5, a frame at 0.25 s evaluates it at 0.5.
            if (curFlashPassTime < oneLoopTime)
            {
                float t = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, t);
            }
            else
            {
                curFlashPassTime = 0;
                image.color = srcColor;

                ++loopCount;
            }

            // A loopLimit of 0 or less never ends here, so the flash runs until its coroutine is
            // stopped; with 2 loops of 0.5 s it ends after about 1 s.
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

    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        // Places the tile by slot, optionally half a tile lower; with _height 100, seq 2 plus the
        // offset gives y -250.
        float y = seq * _height + (bIsHalfOffset ? _halfHeight : 0) ;
        tf.localPosition = Vector3.down * y;
    }

    public override void MoveToTop()
    {
        // Puts the tile one and a half heights above the origin (y +150 for _height 100), which is
        // one slot above where TweenMoveTo places seq 0.
        float y = _height + _halfHeight;

        tf.localPosition = -Vector3.down * y;
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        // Slots sit half a tile higher than in MoveTo: with _height 100, seq 0 ends at y +50, seq
        // 1 at -50 and seq 2 at -150, so a tile coming from MoveToTop travels exactly one height.
        float y = seq * _height - (_halfHeight);
        TweenMove(tf, tf.localPosition, Vector3.down * y, easeType, fTime, isLastTileMove);
    }

    private IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }
    
    private void InitWinLinePos()
    {
        // Spreads MaxWinLinePerTile lines of WinLineWidth evenly over the tile height; for
        // example, _height 100, width 10 and 4 lines give gaps of (100 - 40) / 3 = 20.
        lineSeparator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        // Passing true gives the left edge and false the right. With the numbers above, slot 0's
        // centre is 5 below the top edge and slot 3's is 10 * 3.5 + 3 * 20 = 95 below.
        float halfwidth = leftOrRight ? -_halfWidth : _halfWidth;
        float x = transform.position.x + halfwidth;
        // The offset goes along world y, as GetWinLinePosAt below does.
        float y = transform.position.y + _halfHeight - GameDefines.WinLineWidth * (WinLineIndex + 0.5f) - WinLineIndex * lineSeparator;
        return new Vector3(x, y, transform.position.z);
    }

    private Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        float halfwidth = leftOrRight ? -_width / 2 : _width / 2;
        float x = transform.position.x + halfwidth;
        float y = transform.position.y + _height / 2 - GameDefines.WinLineWidth * ( index + 0.5f)- index * lineSeparator;
        return new Vector3(x, y, transform.position.z);
    }

    public void MoveToNextAvailableIndex()
    {
        // Increments and then wraps, so with 4 slots the index goes 0, 1, 2, 3, 0.
        WinLineIndex = ++WinLineIndex % GameDefines.MaxWinLinePerTile;
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        float halfwidth = leftOrRight ? -_halfWidth : _halfWidth;
        float x = transform.position.x + halfwidth;
        return new Vector3(x, transform.position.y, transform.position.z);
    }

    public void ShowLightningEffect(bool bShow)
    {
        LightningEffect.gameObject.SetActive(bShow);
    }

    public void ShowBonusEffect(bool bShow)
    {
        BonusEffect.gameObject.SetActive(bShow);
    }

    public void ShowNumberText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        int amount;
        string textStr = text;
        // Whole-number text gets a dollar sign; null or empty text leaves the label as it was.
        if(int.TryParse(text, out amount))
        {
            textStr = "$" + text;
        }

        NumberText.text = textStr;
        NumberText.gameObject.SetActive(true);
    }

    public void HideNumberText()
    {
        NumberText.gameObject.SetActive(false);
    }

    public override void Reset()
    {
        WinLineIndex = 0;
        _respinTargetNumStr = string.Empty;
        ShowBonusEffect(false);
        ShowLightningEffect(false);
        HideNumberText();
    }

    public float StartRollSubWheel(int targetType, string targetNumberStr, int rollTimes)
    {
        ShapeImage.gameObject.SetActive(false);
        SubWheel.gameObject.SetActive(true);

        SubWheel.TargetTypeID = targetType;
        _respinTargetNumStr = targetNumberStr;

        StartCoroutine(RollSubWheel(rollTimes, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));

        // Estimated total time of the sub-spin: for example, rollTimes 3, RepeatTime 0.1 and
        // TheLastMoveTime 0.5 give 2 * 0.11 + 0.5 = 0.72 s.
        return (rollTimes - 1) * (GameDefines.RepeatTime + 0.01f) + GameDefines.TheLastMoveTime;
    }

    private IEnumerator RollSubWheel(int count, float fRepeatTime, float fLastMoveTime)
    {
        while (true)
        {
            // Counts down so that the roll with count 1 is the sub-reel's final, targeted roll; a
            // count of 0 or less ends at once without rolling.
            if (count > 0)
            {
                if (OnSubWheelMoveTimesLeft != null)
                {
                    OnSubWheelMoveTimesLeft(count);
                }
                SubWheel.RollCells(count, fRepeatTime, fLastMoveTime);
                yield return new WaitForSeconds(fRepeatTime);

                --count;
            }
            else
            {
                break;
            }
        }
    }

    public virtual int GetBallTypeID()
    {
        // The main-grid ball symbol id. The wheel tests the same TileType.Respin when reading
        // results.
        return (int)TileType.Respin;
    }

    public void HideSubWheel()
    {
        ShapeImage.gameObject.SetActive(true);
        SubWheel.gameObject.SetActive(false);
    }

    private void OnSubWheelHitBall()
    {
        // Shows the prize kept from StartRollSubWheel and swaps the sub-reel back out for the
        // shape image, which now shows the ball sprite.
        SetTileType(GetBallTypeID());
        ShowNumberText(_respinTargetNumStr);
        HideSubWheel();
        ShowLightningEffect(true);
        transform.DOPunchScale( new Vector3(0.4f, 0.4f, 0.4f), 0.5f, 3, 1.0f);
    }

    private void OnSubWheelEnd(SlotWheelBase wheel)
    {
        // After the final roll, the tile given idx 0 is the one that entered last, carrying
        // TargetTypeID.
        var tile = (wheel as SubSlotWheel).GetTileByIndex(0);

        int tileType = tile.GetTileType();
        SetTileType(tileType);
        if(tileType == GetBallTypeID())
        {
            OnSubWheelHitBall();
        }

        if (OnSubWheelMoveEnd != null)
        {
            OnSubWheelMoveEnd(tile);
        }
    }
}
