/*
 * Runs one reel slot machine on top of SlotMachine. Start builds the reels, registers the Idle,
 * SpinOnce and AutoSpin states and sets how long each win tier plays. Spin then moves a private
 * spin state from idle to rolling, result rolling, effect display and effect end. A spin sends the
 * bet through PomeloConnector, and the reply sets the result matrix in Globals, WinChips,
 * CurWinType and bGetResult. Update waits for that flag, then InfiniteRoll hands off to the
 * expect-win roll. The wheel stop callbacks of that roll drive the anticipation effects and
 * finally ShowSpinResult and the delayed OnShowEffectEnd. Flags shared across the network
 * callback, coroutines and Update carry the spin's state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Vectrosity;

using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.Global;
using SimpleJson;

public class DoubleDiamond : SlotMachine
{
    /// <summary>
    /// InitArena overwrites x and y from the two anchor transforms; z keeps its initial 1.
    /// </summary>
    private Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    /// <summary>
    /// World-space gap between neighbouring reels. InitArena subtracts it from the usable width for
    /// cellSize.x and adds it per reel index when placing each reel.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    private Vector3 cellScale = new Vector3(1f, 1f, 1f);

    /***
     * Light Effects
     * */
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    /// <summary>
    /// Turned on when wheel one stops with wheel-two anticipation pending, and turned off again
    /// when wheel two or wheel three stops.
    /// </summary>
    public ImageAnimator[] ExpectWinLightEffectArray2;
    /// <summary>
    /// Turned on when wheel two stops with wheel-three anticipation pending, and turned off when
    /// wheel three stops.
    /// </summary>
    public ImageAnimator[] ExpectWinLightEffectArray3;
    /***
     * Lines
     * */
    Transform[] lines;

    /// <summary>
    /// ShowWinHighLight indexes this from 0 to totalLine - 1, so it needs at least totalLine
    /// entries.
    /// </summary>
    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;
    public bool isAuto;
    public float TileSepratorSpace;

    /***
     * Sounds
     * */
    private int nCurSpinSoundIndex = 0;
    public AudioClip[] SpinSoundClipArray;
    public AudioClip[] RollingSoundClipArray;
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;

    /// <summary>
    /// Pairs a looping clip with the coroutine that will stop it and with the one-shot clip played
    /// afterwards. StopDelaySound uses this to end the loop early and still play the closing clip.
    /// </summary>
    private struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    }
    /// <summary>
    /// Cleared at every StartRoll, so it only tracks sounds started during the current spin's
    /// effects.
    /// </summary>
    private IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();
    /****
     * Line settings
     * */
    SlotWheel[] lineList;
    public IList<HighlightLine> highlightLines = new List<HighlightLine>();
    public IList<VectorLine> winLines = new List<VectorLine>();

    [HideInInspector]
    /**** 
     * Indicate the total lines of the arena. e.g. 25
     * */
    public int totalLine = 0;
    /****
     * Indicate the total cells vertically on per line. e.g. 3
     * */
    int totalCell = 0;

    /// <summary>
    /// Set to 0 just before a spin request goes out and to the server's fchips when the reply
    /// arrives. The win label, popup counter, jackpot display and big-win wheel all read it.
    /// </summary>
    long WinChips = 150;
    /// <summary>
    /// False from StartRoll until OnShowEffectEnd, so it marks the span in which a spin's result is
    /// still being shown.
    /// </summary>
    bool bIsShowResultEnd = true;
    int wildIndex = 10;
    /// <summary>
    /// Minimum seconds Update lets the reels roll before it stops them once a result has arrived.
    /// </summary>
    float NormalAutoStopTime = 1f;
    /// <summary>
    /// Seconds without a reply before Update shows a connection error. The timer is then reset, so
    /// the error repeats about every MaxWaitStopTime seconds while the reels keep rolling.
    /// </summary>
    float MaxWaitStopTime = 30f;
    /// <summary>
    /// Cleared in Spin before the request and set in the network callback, so it tells Update and
    /// InfiniteRoll that the result matrix is ready.
    /// </summary>
    private bool bGetResult = false;
    /// <summary>
    /// Set by StartToStopRolling and checked by InfiniteRoll after each roll pass. OnShowEffectEnd
    /// clears it.
    /// </summary>
    private bool bStopSpinWhenRoll = false;
    private bool bWinGame = false;
    private bool bWinProgressive = false;
    PayTable payTable;

    [HideInInspector]
    public bool bIsForceToStop = false;
    private Coroutine RollCoroutine;
    private Coroutine DelayShowEffectCoroutine;

    /// <summary>
    /// Seconds of win sound and effects per WinType, indexed by the enum value. Start fills every
    /// tier but WT_NOWIN, which stays 0.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    /// <summary>
    /// Wraps bNeedPlayBonus2, which the wheel-two stop callback reads to decide on the second bonus
    /// clip.
    /// </summary>
    public bool NeedPlayBonus2
    {
        get { return bNeedPlayBonus2; }
        set { bNeedPlayBonus2 = value; }
    }

    /// <summary>
    /// Wraps bNeedPlayBonus3, which the wheel-three stop callback reads to decide on the third
    /// bonus clip.
    /// </summary>
    public bool NeedPlayBonus3
    {
        get { return bNeedPlayBonus3; }
        set { bNeedPlayBonus3 = value; }
    }

    [HideInInspector]
    private bool bNeedExpectWin = false;
    [HideInInspector]
    public bool bNeedWheelTwoExpectWin = false;
    [HideInInspector]
    public bool bNeedWheelThreeExpectWin = false;
    [HideInInspector]
    public bool bNeedPlayBonus2 = false;
    [HideInInspector]
    public bool bNeedPlayBonus3 = false;

    /// <summary>
    /// Built in InitSlotType for this machine. It supplies the per-wheel step counts and timings
    /// used by DoExpectWinRoll.
    /// </summary>
    private ExpectWinStrategy expectWinStry;
    private ExpectWinStrategyFactory expectWinStryFactory;

    /// <summary>
    /// Raw server reply from the last spin. The highlight and result methods deserialize its
    /// "result", "user" and "expAndLevelAndBonus" entries again each time they need them.
    /// </summary>
    private SimpleJson.JsonObject spinResult = null;

    private Coroutine WinHighlightCoroutine = null;
    private Coroutine WinLinesHighlightCoroutine = null;

    /// <summary>
    /// One flag per reel, reset to false before each request. RollWheel copies it onto the matching
    /// SlotWheel.
    /// </summary>
    private bool[] ResultHaveBlank = null;

    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

#region states
    /// <summary>
    /// InitSlotType runs before ResultHaveBlank is sized and before InitArena. InitArena reads
    /// GameDefines counts and the blank item id from Globals to build the reels.
    /// </summary>
    private void Start()
    {
        
        // The player bar object is activated before InitPlayerBar sets it up.
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();

        InitStates();
        InitSlotType();
        ResultHaveBlank = new bool[GameDefines.MaxLineNum];
        PayTableRoot.gameObject.SetActive(false);
        payTable = PayTableRoot.GetComponentInChildren<PayTable>();
        ClosePayTable();
        InitLabels();
        InitArena();

        // Each value sets how long that tier's looping win sound, popup count-up and jackpot
        // display run. It also sets how long the result is shown before OnShowEffectEnd.
        WinSoundPlayTime[(int)WinType.WT_LE_5X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_5X_10X] = 3f;
        WinSoundPlayTime[(int)WinType.WT_10X_15X] = 7f;
        WinSoundPlayTime[(int)WinType.WT_15X_20X] = 10f;
        WinSoundPlayTime[(int)WinType.WT_20X_40X] = 15f;
        WinSoundPlayTime[(int)WinType.WT_40X_MORE] = 18f;

        // Tournament and jackpot both start from the initial total bet.
        tournamentManager.InitTournament(SlotID, mTotalBetAmount);
        tournamentManager.UpdateBet(mTotalBetAmount);

        InitJackpotManager(mTotalBetAmount);
    }

    /// <summary>
    /// Must run before any spin, because DoExpectWinRoll calls the strategy built here without a
    /// null check.
    /// </summary>
    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(this.SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        expectWinStry = ExpectWinStrategyFactory.Instance.CreateExpectWinStrategy(SlotID, this);
    }

    /// <summary>
    /// States are registered by name. GoToState and IsInState("AutoSpin") look them up by that
    /// string, so the names must match.
    /// </summary>
    private void InitStates()
    {
        this.AddState(new SlotMachineStateIdle<DoubleDiamond>(this, "Idle"));
        this.AddState(new SlotMachineStateSpinOnce<DoubleDiamond>(this, "SpinOnce"));
        this.AddState(new SlotMachineStateAutoSpin<DoubleDiamond>(this, "AutoSpin"));
        this.GoToState("Idle");

        Debug.Log("Init State End");
    }

    /// <summary>
    /// Counts winLabel up to val over time seconds, formatted with thousands separators.
    /// </summary>
    private void SetWin(long val, float time = 2.0f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(this.winLabel, val, time, "#,##0", null);
    }

    /// <summary>
    /// Runs IDLE, then ROLLING from StartRoll, SHOWRESULTROLLING from DoExpectWinRoll,
    /// BEGINSHOWEFFECT after the last wheel stops, SHOWEFFCTEND from OnShowEffectEnd, and back to
    /// IDLE through InitIdle. Spin only acts in IDLE, ROLLING and BEGINSHOWEFFECT.
    /// </summary>
    enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND
    };

    private SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    /// <summary>
    /// Counted up in Update only while rolling. It is reset when a stop is requested, on timeout
    /// and at effect end.
    /// </summary>
    private float fCurRollTime;

    private void SetCurSpinState(SpinStateType sst)
    {
        this.CurSpinState = sst;
    }

    /// <summary>
    /// Drops the handle of the delayed effect-end coroutine, so a later skip in Spin has no stale
    /// handle to stop.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

#endregion

#region initinal arena
    private void InitLabels()
    {
        InitBet();
        SetWin(0, 2f);
    }

    /// <summary>
    /// Builds a Base, Line (SlotWheel) and Tile hierarchy per reel and fills lines and lineList.
    /// For example, an anchor span of 5 units with a 0.2 separator and 3 reels gives cellSize.x =
    /// (5 - 0.4) / 3 ≈ 1.53. cellSize.y is the anchor height divided by MaxShowCellsPerLine.
    /// </summary>
    private void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        this.lines = new Transform[this.totalLine];
        this.lineList = new SlotWheel[this.totalLine];

        cellSize.x = (this.BottomRightLocPos.position.x - this.LeftTopLocPos.position.x - this.LineSepratorSpace * (GameDefines.MaxLineNum - 1)) / (float)GameDefines.MaxLineNum;
        cellSize.y = (this.LeftTopLocPos.position.y - this.BottomRightLocPos.position.y) / (float)GameDefines.MaxShowCellsPerLine;
        Debug.Log("cellSize:" + cellSize);

        float spriteWidth = this.cellItemPrefab.GetComponent<SlotTile>().sprites[0].rect.width;
        float spriteHeight = this.cellItemPrefab.GetComponent<SlotTile>().sprites[0].rect.height;
        float spriteSizeX = this.cellItemPrefab.GetComponent<SlotTile>().sprites[0].bounds.size.x;
        float spriteSizeY = this.cellItemPrefab.GetComponent<SlotTile>().sprites[0].bounds.size.y;  
        float fSpriteHalfHeight = spriteHeight / 2;
        Debug.Log("spriteHeight:" + spriteHeight);
        Debug.Log("spriteSizeY:" + spriteSizeY);
        float fScreenHeight = Screen.height;
        float pixelPerUnit = fScreenHeight / 6;
        Debug.Log("pixelPerUnit:" + pixelPerUnit);
        float tilePixelHeight = pixelPerUnit * cellSize.y;
        Debug.Log("tilePixelHeight:" + tilePixelHeight);
        float tilePixelWidth = pixelPerUnit * cellSize.x;
        cellScale.z = cellSize.y / spriteSizeY;
        cellScale.x = cellSize.x / spriteSizeX;
        float fCellHalfHeight = cellSize.y / 2;
        float fCellHalfWidth = cellSize.x / 2;
        Debug.Log("haflCellSizeY:" + fCellHalfHeight);
        Debug.Log("LineSpace:" + LineSepratorSpace);
        Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);
        
        for (int i = 0; i < this.totalLine; i++)
        {
            var baseObj = new GameObject();
            baseObj.name = "Base" + (i + 1).ToString("000");
            RectTransform baseRect = baseObj.AddComponent<RectTransform>();           
            baseObj.transform.SetParent(transform);
            baseObj.transform.localScale = Vector3.one;

            var lineObj = new GameObject();
            lineObj.transform.parent = baseObj.transform;
            lineObj.AddComponent<RectTransform>();
            SlotWheel lineScript = lineObj.AddComponent<SlotWheel>();
            lineScript.idx = i;
            var line = lineObj.transform;
            lines[i] = line;
            line.SetParent(baseObj.transform);
            baseRect.localPosition = new Vector3(0, 0, 0);

            // Reels are placed by the sprite's pixel rect width, not by cellSize. With spriteWidth
            // 100 and a separator of 0.2, reel 1 sits at LeftTop.x + 100.2 + 50.
            float x = LeftTopLocPos.localPosition.x + i * (spriteWidth  + LineSepratorSpace) + spriteWidth / 2;
            float y = fSpriteHalfHeight;
            line.localPosition = new Vector3(x, y, 0);
            line.localScale = Vector3.one;
            lineObj.name = "Line" + (i + 1).ToString("000");

            lineScript.items = new SlotTile[this.totalCell];
            
            for (int j = 0; j < this.totalCell; j++)
            {
                var cellObj = Instantiate(this.cellItemPrefab);
                cellObj.name = "Tile" + (j + 1).ToString("000");
                var cell = cellObj.transform;
                var cellScript = cellObj.GetComponent<SlotTile>();
                cellScript.Width = cellSize.x;
                cellScript.Height = cellSize.y;
                cellScript.slotMachine = this;
                cellScript.LineIdx = i;
                // Even tiles get a random symbol and odd tiles the blank item, so each reel starts
                // as alternating symbol and blank. Random.Range with ints excludes the upper
                // bound, so the result is already below MaxCellTypeNum and the modulo leaves it
                // unchanged.
                if (j % 2 == 0)
                {
                    cellScript.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                }
                else {
                    cellScript.SetTileType(Globals.Instance.GetCurBlankItemId());
                }

                cellScript.lineScript = lineScript;
                
                lineScript.items[j] = cellScript;
                cellScript.idx = j;

                cell.SetParent(line);
                // Tiles sit half a sprite height apart, starting above the reel origin. With half
                // height h, tile 0 is at +h, tile 1 at 0 and tile 2 at -h.
                cell.localPosition = Vector3.down * (j * fSpriteHalfHeight - fSpriteHalfHeight);

                x = 0;
                y = LeftTopLocPos.localPosition.y + j * cellSize.y + fCellHalfHeight;
                
                cell.localScale = Vector3.one;
                cell.localRotation = Quaternion.identity;
            }
            lineScript.idx = i;
            lineList[i] = lineScript;
        }
    }

    /// <summary>
    /// Resizes the rect around its pivot by splitting the size change by pivot fraction. With pivot
    /// x 0.5 and 20 units of extra width, offsetMin.x moves by -10 and offsetMax.x by +10.
    /// </summary>
    private static void SetSize(RectTransform trans, Vector2 newSize)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = newSize - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }
#endregion

#region rolling
    /// <summary>
    /// Clears everything a previous result left running: rolling sounds, win-line highlights, light
    /// effects, number counters, popup and falling coins. Both a new roll and a skipped result
    /// display go through it.
    /// </summary>
    private void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    /// <summary>
    /// Starts the endless roll first and then sets ROLLING, which makes Update start timing toward
    /// a stop.
    /// </summary>
    private void StartRoll()
    {
        StopAllEffect();
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        bIsShowResultEnd = false;

        //Expect win related
        bNeedExpectWin = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        PlayerDataManager.Instance.SetHomeButtonActive(false);

        DelaySounds.Clear();
    }
    /// <summary>
    /// Each pass starts every reel rolling and then waits fTime. The exit check comes after the
    /// wait, so a stop takes effect up to one repeat interval late. The handoff to the result roll
    /// happens from inside this coroutine before it ends.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)  
    {
        while (true)
        {            
            for (int i = 0; i < this.totalLine; i++)
            {
                Transform line = this.lines[i];
                var lineScript = line.GetComponent<SlotWheel>();
                lineScript.StartRollCell();
            }
            yield return new WaitForSeconds(fTime);         
            if (bGetResult && bStopSpinWhenRoll)
            {
                PlayResultAnimation();
                yield break;
            }
        }
    }

    /// <summary>
    /// Gives one reel its blank flag and step count, then runs RepeatAction with three callbacks.
    /// The first and third roll the cells with the last argument true and false; the second plays
    /// the stop sound. A null callback leaves the reel's earlier stop handler in place.
    /// </summary>
    private void RollWheel(int nIndex, float fRepeatTime, float fLastMoveTime, int nTotalCount, SlotWheel.WheelMoveEnd callback = null)
    {
        // Reel indexes past the built reels are ignored.
        if (nIndex >= this.totalLine)
        {//超出
            return;
        }
        Transform line = this.lines[nIndex];
        var lineScript = line.GetComponent<SlotWheel>();
        if (callback != null)
        {
            lineScript.OnWheelMoveEndMethod = callback;
        }
        lineScript.IsResultHaveBlank = ResultHaveBlank[nIndex];
        lineScript.TotalCount = nTotalCount;
        StartCoroutine(RepeatAction(fRepeatTime, nTotalCount,
          (int count) =>
          {
              lineScript.RollCells(count, fRepeatTime, fLastMoveTime, true);
          },
            (int count) =>
            {
                AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
            },
            (int count) =>
            {
                lineScript.RollCells(count, fRepeatTime, fLastMoveTime, false);
            }));
    }

    /// <summary>
    /// Result rolls always go through the expect-win strategy.
    /// </summary>
    private void DoRoll()
    {
        DoExpectWinRoll();
    }

    /// <summary>
    /// Staggers the reels: reel i rolls resultCellNum + 3·i steps, or resultCellNum when
    /// force-stopped. For example, with 5 result cells, 3 reels, RepeatTime 0.1 and TheLastMoveTime
    /// 0.3, results show after (5 + 6)·0.1 + 0.3 + 0.2 = 1.6 s.
    /// </summary>
    private void DoNormalRoll()
    {
        int resultCellNum = GameDefines.ResultCellNumPerLine;
        float lineSep = 3;
        if (bIsForceToStop)
        {
            lineSep = 0;
        }
        for (int i = 0; i < this.totalLine; i++)
        {
            RollWheel(i, GameDefines.RepeatTime, 0.05f, resultCellNum + i * (int)lineSep);                 
        }

        float allRollingTime = (resultCellNum + (this.totalLine - 1) * lineSep) * GameDefines.RepeatTime + GameDefines.TheLastMoveTime + 0.2f;
   
        StartCoroutine(DelayAction(allRollingTime, () =>
        {           
            float realShowResultCostTime = 0f;
            // Auto spin waits 0.5 s. A win replaces that with the tier's play time rather than
            // adding to it.
            if (IsInState("AutoSpin"))
            {
                realShowResultCostTime = 0.5f;
            }
            if (bWinGame)
            {
                realShowResultCostTime = WinSoundPlayTime[(int)CurWinType];
            }
            Debug.Log("ShowResultCostTime:" + realShowResultCostTime);
            StopSpinSound();
            ShowSpinResult(realShowResultCostTime);

            SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
            DelayShowEffectCoroutine = StartCoroutine(DelayAction(realShowResultCostTime, () =>
            {
                OnShowEffectEnd();
            }));
        }));
    }

    /// <summary>
    /// The strategy fills one step count, repeat time and last-move time per wheel. Wheels 0 to 2
    /// are read from those arrays, so each needs at least three entries. Each wheel's stop callback
    /// drives the next anticipation stage.
    /// </summary>
    private void DoExpectWinRoll()
    {
        int[] TotalCountArray;
        float[] RepeatTimeArray;
        float[] LastMoveTimeArray;
        expectWinStry.DoExpectWin(out TotalCountArray, out RepeatTimeArray, out LastMoveTimeArray);

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        RollWheel(0, RepeatTimeArray[0], LastMoveTimeArray[0], TotalCountArray[0], OnExpectWinWheelOneEnd);
        RollWheel(1, RepeatTimeArray[1], LastMoveTimeArray[1], TotalCountArray[1], OnExpectWinWheelTwoEnd);
        RollWheel(2, RepeatTimeArray[2], LastMoveTimeArray[2], TotalCountArray[2], OnExpectWinWheelThreeEnd);
    }

    /// <summary>
    /// Sends wheel stops to the same handlers as the expect-win callbacks. Other wheel indexes do
    /// nothing.
    /// </summary>
    public override void OnLineStopped(int lineIdx)
    {
        switch (lineIdx)
        {
            case 0:
                OnExpectWinWheelOneEnd();
                break;
            case 1:
                OnExpectWinWheelTwoEnd();
                break;
            case 2:
                OnExpectWinWheelThreeEnd();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Marks the tiles listed in ExpectWinArray[0] on wheel one, lights the wheel-two anticipation
    /// lamps and plays the first bonus clip with the anticipation sound. It also stops the spin
    /// loop so the two don't overlap.
    /// </summary>
    private void OnExpectWinWheelOneEnd()
    {
        if (bNeedWheelTwoExpectWin)
        {
            for(int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                lines[0].GetComponent<SlotWheel>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            ShowLightEffect(ExpectWinLightEffectArray2, true);
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0], false);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);
            StopSpinSound();
        }
    }

    /// <summary>
    /// Ends wheel-two anticipation. If wheel three also needs anticipation, it marks the listed
    /// tiles on wheels one and two, each guarded by the list count. Otherwise it clears wheel one's
    /// marks.
    /// </summary>
    private void OnExpectWinWheelTwoEnd()
    {
        if (bNeedWheelTwoExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray2, false);
            if (bNeedPlayBonus2)
            {
                AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[1], false);
            }
            AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
        }

        if (bNeedWheelThreeExpectWin)
        {
            if(Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                    lines[0].GetComponent<SlotWheel>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }
            
            if(Globals.Instance.ExpectWinArray.Count > 1)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[1].Count; i++)
                    lines[1].GetComponent<SlotWheel>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[1][i]);
            }

            ShowLightEffect(ExpectWinLightEffectArray3, true);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);
            StopSpinSound();
        }
        else if(Globals.Instance.ExpectWinArray.Count > 0)
        {
            for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                lines[0].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
        }
    }

    /// <summary>
    /// The last wheel stop finishes the spin. For example, a WT_10X_15X win in auto spin shows the
    /// result for 7 s and ends effects after 7.5 s, while a manual spin with no win uses 0 and 0.
    /// Anticipation marks, lamps and sounds from either stage are undone first.
    /// </summary>
    private void OnExpectWinWheelThreeEnd()
    {
        float realShowResultCostTime = 0;
        float realDelayShowEffectTime = 0;
        if (bWinGame)
        {
            realShowResultCostTime = WinSoundPlayTime[(int)CurWinType];
        }
        if (IsInState("AutoSpin"))
        {
            realDelayShowEffectTime = realShowResultCostTime + 0.5f;
        }
        else
        {
            realDelayShowEffectTime = realShowResultCostTime;
        }

        Debug.Log("ShowResultCostTime:" + realShowResultCostTime);
        if (bNeedWheelTwoExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray2, false);
            if(Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                    lines[0].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }   
        }

        if (bNeedWheelThreeExpectWin)
        {
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                    lines[0].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }
            if (Globals.Instance.ExpectWinArray.Count > 1)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[1].Count; i++)
                    lines[1].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[1][i]);
            }
            ShowLightEffect(ExpectWinLightEffectArray3, false);
            AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
            if (bNeedPlayBonus3)
            {
                AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[2], false);
            }
        }

        Debug.Log("Begin of Stop Sound");
        StopSpinSound();

        // The result is shown before the state becomes BEGINSHOWEFFECT, so a Spin press in that
        // state can cut the display short.
        ShowSpinResult(realShowResultCostTime);
        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(realDelayShowEffectTime, () =>
        {            
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Turns the bet and home controls back on and may open the big-win wheel or the rating window.
    /// It tells the current state last through OnSpinEnd. Auto spin is stopped before either window
    /// opens.
    /// </summary>
    private void OnShowEffectEnd()
    {        
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0;
        bIsShowResultEnd = true;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);

        PlayerDataManager.Instance.SetHomeButtonActive(true);

        // Only wins above 15x can open the bonus wheel. Random.Range(0,100) gives 0 to 99, so a
        // chance of 100 or more always opens it. A chance of 10 gives 10 outcomes out of 100.
        if (CurWinType == WinType.WT_15X_20X ||
            CurWinType == WinType.WT_20X_40X ||
            CurWinType == WinType.WT_40X_MORE)
        {
            if (UnityEngine.Random.Range(0, 100) < EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
            }
            else
            {
                if (UserController.Instance.CanRateApp())
                {
                    StopAutoSpin();
                    PlayerDataManager.Instance.ratingManager.Open();
                }

            }
        }
        GetCurState().OnSpinEnd();
    }
 
    /// <summary>
    /// The player's chips text starts counting 0.5 s after the win label. The user is replaced
    /// before the level bar and level-up window are updated from it. Win lines and effects only run
    /// when the spin won.
    /// </summary>
    private void ShowSpinResult(float time)
    {
        if (spinResult != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResult["user"]);
            LevelUpBonus expAndLevelAndBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResult["expAndLevelAndBonus"]);
            if (WinChips > 0)
            {
                SetWin(WinChips, time);
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time, false);
                }));
            }
            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(expAndLevelAndBonus);
            if (bWinGame)
            {
                HighlightResult();
                ShowWinEffects();
            }
        }
    }

    /// <summary>
    /// The handle keeps a second highlight loop from starting while one already runs.
    /// </summary>
    void HighlightResult()
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    /// <summary>
    /// Each win.line[j] is a row offset on reel j, added to WheelMiddleLineIndex. For example,
    /// offset 1 with middle index 4 marks tile 5. Entries beyond the reel count are skipped.
    /// </summary>
    void HighlightWinLines(bool bHighlight)
    {
        if (spinResult != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
            for (int i = 0; i < result.wins.Count; i++)
            {
                Win win = result.wins[i];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        Transform line = this.lines[j];
                        var lineScript = line.GetComponent<SlotWheel>();
                        if (bHighlight)
                        {
                            lineScript.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], 1f, 0);
                        }
                        else
                        {
                            lineScript.StopShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loops forever. It turns on every highlight item and lights them one by one twice with 0.4 s
    /// steps, then turns them off. With 3 reels one cycle takes 2·3·0.4 + 0.5 + 1 = 3.9 s.
    /// </summary>
    IEnumerator ShowWinHighLight()
    {
        float waitTime = 0.4f;
        int nHighlightIndex = 0;
        while (true)
        {            
            for (int i = 0; i < totalLine;i++)
            {
                HighLightItems[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            yield return new WaitForSeconds(0.5f);
            nHighlightIndex = 0;
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[i].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Repeats until ClearHighlightResult stops it. It shows all winning lines together for 1 s,
    /// waits 1.3 s, then shows each winning line in turn for 1 s, then waits 0.3 s.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        if (spinResult == null)
            yield return null;
        DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
        float showAllLinesTime = 1f;
        float showPerItemTime = 1f;
       
        while (true)
        {
            for (int i = 0; i < result.wins.Count; i++)
            {
                Win win = result.wins[i];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        Transform line = this.lines[j];
                        var lineScript = line.GetComponent<SlotWheel>();
                        lineScript.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], showAllLinesTime, 1);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            for (int i = 0; i < result.wins.Count; i++)
            { 
                Win perWinLine = result.wins[i];
                for (int j = 0; j < perWinLine.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        Transform line = this.lines[j];
                        var lineScript = line.GetComponent<SlotWheel>();
                        lineScript.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j], showPerItemTime, 1);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Stops the loop before removing the marks, so the loop cannot mark tiles again after they are
    /// cleared.
    /// </summary>
    private void ClearHighlightResult()
    {
        if (WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
        HighlightWinLines(false);
    }
 
    /// <summary>
    /// Wins up to 10x loop the first rolling sound with red lights, and up to 15x loop the second.
    /// Higher tiers also use colourful lights, the counting popup and falling coins. A progressive
    /// win hides the popup and hands WinChips to the jackpot display for the same length of time.
    /// </summary>
    private void ShowWinEffects()
    {
        switch (CurWinType)
        {
            case WinType.WT_NOWIN:
                break;
            case WinType.WT_LE_5X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
                ShowLightEffect(RedLightEffectArray, true);
                break;
            case WinType.WT_5X_10X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
                ShowLightEffect(RedLightEffectArray, true);
                break;
            case WinType.WT_10X_15X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(RedLightEffectArray, true);
                break;

            case WinType.WT_15X_20X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(ColorfulLightEffectArray, true);
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0", null);
                FallDownCoinEffect.StartToFall();
                break;

            case WinType.WT_20X_40X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(ColorfulLightEffectArray, true);
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0", null);
                FallDownCoinEffect.StartToFall();
                break;

            case WinType.WT_40X_MORE:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(ColorfulLightEffectArray, true);
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0", null);
                FallDownCoinEffect.StartToFall();
                break;

            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)CurWinType]);
        }
        ShowLightEffect(MachineLightEffectArray, true);
    }

    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }
    
    /// <summary>
    /// Disabling only deactivates the objects; enabling also restarts each animation.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (var lightEffect in lightEffectArray)
        {
            lightEffect.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                lightEffect.Play();
            }
        }
    }
    
    /// <summary>
    /// Stops any count-ups still running, so they cannot overwrite the labels after a reset.
    /// </summary>
    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(PlayerDataManager.Instance.chipsText);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }
#endregion

    /// <summary>
    /// One entry point for the spin button that acts by spin state. In idle it checks chips, shows
    /// the balance minus the bet at once, and sends the request before rolling. While rolling it
    /// asks for an early stop. During effects it cancels the delayed end and finishes at once.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            // A bet larger than the chip balance stops auto spin, returns to Idle and opens the
            // out-of-credit window instead.
            if (mTotalBetAmount  <= UserController.Instance.User.player.chips)
            {
                // Concatenating 0 onto an empty string gives the text "0".
                this.winLabel.text = string.Empty + 0;
                winPopupLabel.text = string.Empty + 0;
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false, 2, false);
                DoRemoteSpin();
                StartRoll();
            }
            else
            {
                StopAutoSpin();
                GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();
            }
        }
        else if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if (DelayShowEffectCoroutine != null)
            {
                StopCoroutine(DelayShowEffectCoroutine);
            }
            if (jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }
            this.StopAllEffect();
            OnShowEffectEnd();
        }
    }

    // Update is called once per frame

    void Update()
    {
        // Stops the reels only after the minimum roll time and a received result. For example, a
        // reply at 0.3 s stops them just after 1 s, and a reply at 2 s stops them on that frame.
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                // This only sets the stop request; InfiniteRoll acts on it after its current wait.
                if (bGetResult)                {
                    StartToStopRolling();
                    fCurRollTime = 0;
                }
                else if (fCurRollTime > MaxWaitStopTime)
                {
                    Debug.Log("Time out: no response");
                    fCurRollTime = 0;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }

        // The current state is updated every frame, whatever the spin state.
        GetCurState().Update(Time.deltaTime);

        // Escape returns to the lobby only while idle, so a spin in progress is never left
        // mid-roll.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }

    /// <summary>
    /// The spin button is disabled until the state logic sets it again.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    private void PlayResultAnimation()
    {
        DoRoll();
    }

    /// <summary>
    /// Win tiers by payout-to-cost ratio. Each value is also an index into WinSoundPlayTime, so the
    /// order must stay in step with that array.
    /// </summary>
    private enum WinType
    {
        WT_NOWIN = 0,
        WT_LE_5X,
        WT_5X_10X,
        WT_10X_15X,
        WT_15X_20X,
        WT_20X_40X,
        WT_40X_MORE,
        WT_MAXNUM
    };

    private WinType CurWinType = WinType.WT_NOWIN;

    /// <summary>
    /// Sends the whole bet as betPerLine on one line. The blank flags and WinChips are reset before
    /// the request. The reply callback fills the result matrix, WinChips, CurWinType and the win
    /// flags, and sets bGetResult that Update waits for.
    /// </summary>
    public void RunDoubleDiamond()
    {
        JsonObject argument = new JsonObject();
        argument["slotId"] = SlotID;
        argument["betPerLine"] = mTotalBetAmount;
        argument["betLines"] = 1;
        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);

        string[,] resultMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            ResultHaveBlank[i] = false;
        }
        this.WinChips = 0;
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, argument, (JsonObject data) =>
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)data["result"]);
            spinResult = data;

            for (int i = 0; i < result.matrix.Count; i++)
            {
                var eachWheel = result.matrix[i];
                for (int j = 0; j < eachWheel.Count; j++)
                {
                    // Symbol names are stored lowercased in the matrix handed to Globals.
                    resultMatrix[i, j] = eachWheel[j].ToLower();
                }
            }

            Globals.Instance.SetResultMatrix(resultMatrix);
            bGetResult = true;
            this.WinChips = result.fchips;

            // Bounds are inclusive. For example, a cost of 100 with 1200 chips gives 12, which is
            // WT_10X_15X; exactly 15 is still WT_10X_15X and 15.01 is WT_15X_20X. A zero payout is
            // WT_NOWIN.
            float fChipRatio = (float)result.fchips / (float)result.cost;
            if (fChipRatio <= 0)
            {
                CurWinType = WinType.WT_NOWIN;
            }
            else if (fChipRatio <= 5f)
            {
                CurWinType = WinType.WT_LE_5X;
            }
            else if (fChipRatio <= 10f)
            {
                CurWinType = WinType.WT_5X_10X;
            }
            else if (fChipRatio <= 15f)
            {
                CurWinType = WinType.WT_10X_15X;
            }
            else if (fChipRatio <= 20f)
            {
                CurWinType = WinType.WT_15X_20X;
            }
            else if (fChipRatio <= 40f)
            {
                CurWinType = WinType.WT_20X_40X;
            }
            else
            {
                CurWinType = WinType.WT_40X_MORE;
            }
            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }

            if (result.winProgressive)
            {
                bWinProgressive = true;
            }
            else
            {
                bWinProgressive = false;
            }
        });
    }


    void DoRemoteSpin()
    {
        RunDoubleDiamond();
    }

    /// <summary>
    /// The click sound plays for every press, whatever Spin then does in the current state.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
        Spin();
    }

    public void LoadGame1()
    {
        Application.LoadLevel("Game");
    }

    public void LoadGame2()
    {
        Application.LoadLevel("Game2");
    }
    
    /// <summary>
    /// The current state handles the press before bSpinButtonPressed is set, so it still sees the
    /// earlier value.
    /// </summary>
    public override void OnSpinButtonPressed()
    {
        GetCurState().OnSpinButtonPressed();
        bSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        GetCurState().OnSpinButtonReleased();
        bSpinButtonPressed = false;
    }

    /// <summary>
    /// Loops audio for fTime seconds, then stops it and plays endSound once. For example, a
    /// WT_5X_10X win loops the first rolling sound for 3 s before its closing clip. The entry is
    /// recorded so StopDelaySound can end it early.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        DelaySoundData newDelaySoundData = new DelaySoundData();
        newDelaySoundData.PlayingSound = audio;
        newDelaySoundData.EndSound = endSound;

        // UnityEngine.Object converts to false when the clip is null, so a missing clip is
        // skipped.
        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }
        newDelaySoundData.CoroutineHandler = DelayAction(fTime, () =>
        {
            Debug.Log("Stop After:" + fTime);
            AudioManager.Instance.StopSoundEffect(audio);
            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound, false);
            }
        });
        StartCoroutine(newDelaySoundData.CoroutineHandler);
        DelaySounds.Add(newDelaySoundData);
    }

    private enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_NUM
    };

    /// <summary>
    /// Stops the current clip and moves to the next one cyclically. With three clips and the index
    /// starting at 0, spins play clips 1, 2, 0 and so on. An empty array fails the bounds check, so
    /// nothing plays.
    /// </summary>
    public void PlaySpinSound()
    {
        if (nCurSpinSoundIndex >= 0 && nCurSpinSoundIndex < SpinSoundClipArray.Length)
        {
            AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);
            nCurSpinSoundIndex = (nCurSpinSoundIndex + 1) % SpinSoundClipArray.Length;
            AudioManager.Instance.PlaySoundEffect(SpinSoundClipArray[nCurSpinSoundIndex], true);
        }
    }

    /// <summary>
    /// Stops only the clip chosen by the last PlaySpinSound.
    /// </summary>
    public void StopSpinSound()
    {
        if (nCurSpinSoundIndex >= 0 && nCurSpinSoundIndex < SpinSoundClipArray.Length)
        {
            AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);
        }
    }

    /// <summary>
    /// Only the first entry whose clip name matches and is still playing is handled. Its timer
    /// coroutine is stopped so its own stop and closing clip never fire. The loop is stopped, the
    /// closing clip plays at once and the entry is removed.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        for(int i=0;i<DelaySounds.Count;i++)
        {
            var delaySound = DelaySounds[i];
            if (delaySound.PlayingSound.name == audio.name && AudioManager.Instance.IsPlaying(audio))
            {
                if (delaySound.CoroutineHandler != null)
                {
                    StopCoroutine(delaySound.CoroutineHandler);
                    delaySound.CoroutineHandler = null;
                }
                AudioManager.Instance.StopSoundEffect(audio);
                AudioManager.Instance.PlaySoundEffect(delaySound.EndSound, false);
                DelaySounds.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Every rolling clip is passed, including the closing clips; StopDelaySound only acts on names
    /// recorded as looping clips.
    /// </summary>
    public void StopAllRollingSounds()
    {
        foreach (var clip in RollingSoundClipArray)
        {
            StopDelaySound(clip);
        }
    }

    /// <summary>
    /// While disabled, the button is greyed as well as made non-interactable, so its look matches
    /// its state.
    /// </summary>
    void SetBetUpButtonActive(bool enable)
    {
        if (!enable)
        {
            BetUpButton.GetComponent<Image>().color = Color.grey;
            BetUpButton.interactable = false;
        }
        else
        {
            BetUpButton.GetComponent<Image>().color = Color.white;
            BetUpButton.interactable = true;
        }
    }

    /// <summary>
    /// Same pattern as the bet-up button: grey and non-interactable when disabled, white and
    /// interactable when enabled.
    /// </summary>
    void SetBetDownButtonActive(bool enable)
    {
        if (!enable)
        {
            BetDownButton.GetComponent<Image>().color = Color.grey;
            BetDownButton.interactable = false;
        }
        else
        {
            BetDownButton.GetComponent<Image>().color = Color.white;
            BetDownButton.interactable = true;
        }
    }
}
