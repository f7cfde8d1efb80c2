/*
 * Runs a slot round from button press to payout. Spin sends the bet to the server and starts the
 * reels looping; the reply fills the shared result matrices, and once a stop is requested the
 * wheels roll onto that result one after another. When the last wheel stops, winning lines are
 * drawn and counted up. The round then goes into free spins replayed from the same reply, into a
 * lightning respin sequence, or straight to the end. Steps chain through delayed coroutines and
 * timers, sharing flags such as bGetResult and isInFreespin and the running total CurWinNumber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vectrosity;
using Assets.Casino.Scripts.Modularization;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using StarUtil;

/// <summary>
/// CurSpinState decides what a spin press does: start a round when idle, hurry the stop while
/// rolling, or skip the running win count while effects play.
/// </summary>
public class LightningLink : SlotMachine
{
    /// <summary>
    /// Pairs a looping clip with the coroutine that will stop it and the clip played afterwards, so
    /// StopDelaySound can cut the loop short and still play the ending.
    /// </summary>
    struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    };

    /// <summary>
    /// SST_ROLLING covers only the wait for the reply and the stop request. DoExpectWinRoll moves
    /// to SST_SHOWRESULTROLLING, during which Spin ignores presses.
    /// </summary>
    enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND
    };

    /// <summary>
    /// Indexes into RollingSoundClipArray: each looping count-up clip is followed by its terminator
    /// clip.
    /// </summary>
    enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_NUM
    };

    /// <summary>
    /// Bands of win divided by cost, chosen by GetWinTypeBy; the numeric value also indexes
    /// WinSoundPlayTime.
    /// </summary>
    enum WinType
    {
        WT_NOWIN = 0,
        WT_LE_1X,
        WT_1X_2X,
        WT_2X_4X,
        WT_4X_5X,
        WT_5X_6X,
        WT_6X_9X,
        WT_9X_12X,
        WT_12X_15X,
        WT_15X_MORE,
        WT_MAXNUM,
    };

    /// <summary>
    /// Which jackpot panel a respin ball's label names, as decided by GetJackpotTypeByNumberStr.
    /// </summary>
    enum JackpotType
    {
        JT_NONE,
        JT_MINI,
        JT_MINOR,
        JT_MAJOR,
        JT_MEGA,
    };

    private Transform[] lines;

    public bool isAuto;
    /// <summary>
    /// Gap between reel columns; InitArena recomputes it from the reel area width before any column
    /// is placed.
    /// </summary>
    float LineSepratorSpace = 0.2f;
    float TileSepratorSpace = 0;

    /// <summary>
    /// Index of the spin loop clip now playing; PlaySpinSound advances it cyclically and
    /// StopSpinSound stops the clip at it.
    /// </summary>
    int nCurSpinSoundIndex = 0;
    public AudioClip[] SpinSoundClipArray;
    public AudioClip[] RollingSoundClipArray;
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip FeatureBellSoundClip;
    public AudioClip[] LightningSoundClipArray;
    public AudioClip BigWinSoundClip;
    public AudioClip FreespinBGSound;
    public AudioClip LightningTransitionSC;
    public AudioClip RespinStartSC;
    public AudioClip RespinBallStopSC;
    public AudioClip[] ScatterSCArray;
    public AudioClip ResetToThreeSC;


    public Gradient LineColorGradient;


    /// <summary>
    /// Looping sounds started by PlaySoundWhileTime. Entries are removed only by StopDelaySound,
    /// and StartRoll clears the list at each spin.
    /// </summary>
    IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();

    public IList<HighlightLine> highlightLines = new List<HighlightLine>();
    public IList<VectorLine> winLines = new List<VectorLine>();


    public float lineWidth = 4;

    /// <summary>
    /// One wheel per reel column, built by InitArena and indexed by column in every result matrix.
    /// </summary>
    SlotWheel_LightningLink[] lineList;
    [HideInInspector]
    public int totalLine;
    int totalCell;
    Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    //local variable
    bool bGetResult = false;
    /// <summary>
    /// Set true by the reply callback and false at each new spin from idle; InfiniteRoll and Update
    /// both wait on it before the reels may stop. During free spins it stays true from the first
    /// reply.
    /// </summary>
    bool bIsShowResultEnd = true;
    /// <summary>
    /// Stop request, set by StartToStopRolling or by the QuickRollWheel timer, checked by
    /// InfiniteRoll after each roll tick, cleared in OnShowEffectEnd.
    /// </summary>
    bool bStopSpinWhenRoll = false;
    /// <summary>
    /// Whether the whole reply, features included, paid anything; here it only lengthens the
    /// end-of-round delay in OnSpinEnd.
    /// </summary>
    bool bWinGame = false;
    /// <summary>
    /// Copied from the reply; makes ShowWinEffectsByWinNumber hand the win display to the jackpot
    /// manager.
    /// </summary>
    bool bWinProgressive = false;

    PayTable payTable;

    [HideInInspector]
    public bool bIsForceToStop = false;
    Coroutine RollCoroutine;
    Coroutine DelayShowEffectCoroutine;
    bool bNeedExpectWin = false;

    [HideInInspector]
    public bool bNeedWheelTwoExpectWin = false;

    [HideInInspector]
    public bool bNeedWheelThreeExpectWin = false;
    [HideInInspector]
    public bool bNeedPlayBonus2 = false;
    [HideInInspector]
    public bool bNeedPlayBonus3 = false;
    public bool NeedPlayBonus2
    {
        get { return bNeedPlayBonus2; }
        set { bNeedPlayBonus2 = value; }
    }
    public bool NeedPlayBonus3
    {
        get { return bNeedPlayBonus3; }
        set { bNeedPlayBonus3 = value; }
    }

    Coroutine WinHighlightCoroutine;
    Coroutine WinLinesHighlightCoroutine;
    // column in result has blank
    bool[] ResultHaveBlank;

    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

    private SpinStateType CurSpinState;
    private float fCurHoldSpinButtonTime = 0f;
    private float fCurRollTime = 0f;

    private WinType CurWinType;
    /// <summary>
    /// Seconds the win count-up and its loop sound last for each WinType, filled in Start.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    ImageAnimator RespinEffect;
    Text RespinNumText;
    GameObject RespinLineGroup;
    TextMeshProUGUI FreespinMsgTextPro;
    GameObject LightingObj;
    Vector3 lightningStartPos;
    Vector3 lightningEndPos;
    ImageAnimator lightingAnim;
    GameObject FreespinCountGroup;
    Text FreespinCount;
    Image FreespinBG;
    GameObject RespinWinBox;
    Text RespinWinNumberText;
    Text MiniNumberText;
    Text MinorNumberText;
    Text MajorNumberText;
    Text MegaNumberText;

    ImageAnimator[] LightningTransAnimGroup;
    JsonObject spinResultData = null;
    LLSpinResponse spinResponse;

    /// <summary>
    /// Position in spinResponse.freeSpins. StartFreespin plays entries until the list ends;
    /// CurFreespinTotalCount only feeds the counter text.
    /// </summary>
    int CurFreespinIndex;
    int CurFreespinTotalCount;
    bool isInFreespin = false;

    /// <summary>
    /// Next respin step to play in CurRespins.
    /// </summary>
    int CurRespinIndex;
    List<LLSpinRespin> CurRespins;
    /// <summary>
    /// Respins left as shown to the player: set to 3 when triggered or re-triggered, lowered by one
    /// per step.
    /// </summary>
    int CurRespinCount;

    /// <summary>
    /// The spin now being shown: the reply's first spin, then each free spin in turn.
    /// </summary>
    LLSpin CurSpin;



    long MiniNumber;
    long MinorNumber;
    long MajorNumber;
    long MegaNumber;
    long RespinWinNumber;

    /// <summary>
    /// Final chips of the latest reply (fchips), zeroed when a request is sent; passed to the
    /// big-win wheel and the jackpot display.
    /// </summary>
    long WinChips = 150;

    /// <summary>
    /// Sum of all wins shown so far this round. Line wins, the free-spin bonus and respin totals
    /// are added as each is displayed, and the win label counts up to it.
    /// </summary>
    long CurWinNumber;
    /// <summary>
    /// Cost of the round from the reply; every win band is judged as a win divided by this.
    /// </summary>
    long CurCost;
    /// <summary>
    /// Bonus symbols seen on wheels 1 and up in the current spin; picks the rising scatter sound in
    /// OnWheelEnd.
    /// </summary>
    int CurHitBonusNum;

    /// <summary>
    /// Timer for the current win display; Spin completes it early so its callback moves the round
    /// on at once.
    /// </summary>
    Timer _showWinEffectTimer;

    int wildIndex = (int) TileType.Wild;

    /// <summary>
    /// The two roll limits: reels keep rolling at least NormalAutoStopTime seconds. After
    /// MaxWaitStopTime seconds with no result, an error is shown.
    /// </summary>
    float NormalAutoStopTime = 1f;
    float MaxWaitStopTime = 30;

    /// <summary>
    /// Looks up the machine's UI pieces by fixed hierarchy paths under the slot canvas and under a
    /// scene object named FreespinCanvas. A renamed or moved object makes the matching Find return
    /// null and the chained call fail.
    /// </summary>
    override protected void InitBotData()
    {
        base.InitBotData();
        RespinEffect = canvasTrans.Find("SlotBG/MachineFront/RespinRemaining/RespinEffect").GetComponent<ImageAnimator>();
        RespinNumText = canvasTrans.Find("SlotBG/MachineFront/RespinRemaining/RespinBG/RespinNum").GetComponent<Text>();
        RespinLineGroup = canvasTrans.Find("SlotBG/MachineFront/RespinLine").gameObject;
        LightingObj = canvasTrans.Find("SlotBG/MachineFront/Lighting").gameObject;
        lightingAnim = canvasTrans.Find("SlotBG/MachineFront/Lighting/LightingAnim").GetComponent<ImageAnimator>();
        FreespinBG = canvasTrans.Find("SlotBG/FreespinBG").GetComponent<Image>();
        RespinWinBox = canvasTrans.Find("SlotBG/MachineFront/RespinWinBoxPopUp").gameObject;
        RespinWinNumberText = canvasTrans.Find("SlotBG/MachineFront/RespinWinBoxPopUp/WinPopupText").GetComponent<Text>();
        MiniNumberText = canvasTrans.Find("SlotBG/MachineFront/Mini/MiniNumber").GetComponent<Text>();
        MinorNumberText = canvasTrans.Find("SlotBG/MachineFront/Minor/MinorNumber").GetComponent<Text>();
        MajorNumberText = canvasTrans.Find("SlotBG/MachineFront/Major/MajorNumber").GetComponent<Text>();
        MegaNumberText = canvasTrans.Find("SlotBG/MachineFront/MegaJackpot/MegaJackpotNumber").GetComponent<Text>();

        LightningTransAnimGroup = new ImageAnimator[2];
        LightningTransAnimGroup[0] = canvasTrans.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim1").GetComponent<ImageAnimator>();
        LightningTransAnimGroup[1] = canvasTrans.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim2").GetComponent<ImageAnimator>();

        Transform extraCanvasTrans = GameObject.Find("FreespinCanvas").transform;
        FreespinMsgTextPro = extraCanvasTrans.Find("FreespinMsg").GetComponent<TextMeshProUGUI>();
        FreespinCountGroup = extraCanvasTrans.Find("FreespinCountBG").gameObject;
        FreespinCount = extraCanvasTrans.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {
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

        // Count-up seconds per win band: a win of 6 times cost falls in WT_6X_9X and counts for 10
        // s, while 15 times or more takes 21 s.
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0f;
        WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4f;
        WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5f;
        WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8f;
        WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10f;
        WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12f;
        WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15f;
        WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21f;

        // Exactly one side panel is shown: the tournament panel when this slot's economy disables
        // challenges, the challenge panel otherwise.
        if (!EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            if (challengeManager != null)
            {
                challengeManager.gameObject.SetActive(false);
            }
            tournamentManager.gameObject.SetActive(true);
            tournamentManager.InitTournament(SlotID, mTotalBetAmount);
            tournamentManager.UpdateBet(mTotalBetAmount);
        }
        else
        {
            if (tournamentManager != null)
            {
                tournamentManager.gameObject.SetActive(false);
            }
            challengeManager.InitChallenge(SlotID, false);
            challengeManager.gameObject.SetActive(true);
        }
    }

    void InitSlotType()
    {
        // Sets the global game type from the slot id, then initialises the globals for that type;
        // a jackpot manager, when present, gets this slot's economy.
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);

        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:"+ jackpotManager);

        if (jackpotManager != null)
        {
            jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
        }
    }

    /// <summary>
    /// Registers the three states by name and enters Idle. GoToState, IsInState and GetCurState
    /// elsewhere rely on these names.
    /// </summary>
    void InitStates()
    {
        //default states
        AddState(new SlotMachineStateIdle<LightningLink>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<LightningLink>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<LightningLink>(this, "AutoSpin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// After the base bet changes, the jackpot panels are recalculated from the new total bet.
    /// </summary>
    public override void SetBet()
    {
        base.SetBet();
        InitJackpotNumberByBet(mTotalBetAmount);
    }

    /// <summary>
    /// Jackpot values are fixed multiples of the total bet: a bet of 1,000 shows 8,000, 15,000,
    /// 30,000 and 200,000.
    /// </summary>
    void InitJackpotNumberByBet(long betNumber)
    {
        SetMiniNumber(betNumber * 8);
        SetMinorNumber(betNumber * 15);
        SetMajorNumber(betNumber * 30);
        SetMegaNumber(betNumber * 200);
    }

    /// <summary>
    /// Each of these setters stores the value and shows it with thousands separators, so 15000
    /// reads 15,000.
    /// </summary>
    void SetMiniNumber(long number)
    {
        MiniNumber = number;
        MiniNumberText.text = MiniNumber.ToString("#,##0");
    }

    void SetMinorNumber(long number)
    {
        MinorNumber = number;
        MinorNumberText.text = MinorNumber.ToString("#,##0");
    }

    void SetMajorNumber(long number)
    {
        MajorNumber = number;
        MajorNumberText.text = MajorNumber.ToString("#,##0");
    }

    void SetMegaNumber(long number)
    {
        MegaNumber = number;
        MegaNumberText.text = MegaNumber.ToString("#,##0");
    }

    /// <summary>
    /// Takes the bet tier the economy suggests for the player's chips. The tier key is one-based,
    /// so key 1 becomes betTierIndex 0. The per-line bet uses integer division, so 3,000 over 30
    /// lines gives 100.
    /// </summary>
    void InitBet()
    {
        KeyValuePair<int, long> pair = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);
        mTotalBetAmount = pair.Value;
        betTierIndex = pair.Key - 1;
        mPerLineBetAmount = mTotalBetAmount / lineCount;
        betLabel.text = mTotalBetAmount.ToString("#,##0");
        InitJackpotNumberByBet(mTotalBetAmount);
        if (jackpotManager != null)
        {
            jackpotManager.UpdateBet(mTotalBetAmount);
        }
    }

    /// <summary>
    /// Counts the win label up to val over time seconds.
    /// </summary>
    void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time, "#,##0");
    }

    void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Called on entering Idle; returning to SST_IDLE is what lets Spin start a new round.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;

    }

    void InitLabels()
    {
        InitBet();
        SetWin(0L);
    }



    /// <summary>
    /// Builds one wheel per column with MaxCellsPerLine tiles. Leftover width is split into equal
    /// gaps, half on each side of a column. With left -400, right 400 and five columns 120 wide,
    /// the gap is (800-600)/5 = 40. Column 0 then sits at -400+60+20 = -320 and column 4 at 320.
    /// </summary>
    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lineList = new SlotWheel_LightningLink[totalLine];

        float shapeWidth = cellItemPrefab.GetComponent<SlotTile_LightningLink>().ShapeWidth;
        float shapeHeight = cellItemPrefab.GetComponent<SlotTile_LightningLink>().ShapeHeight;

        float halfShapeHeight = shapeHeight / 2;

        Debug.Log("LeftTopLocPos:"+LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);

        LineSepratorSpace = (BottomRightLocPos.localPosition.x - LeftTopLocPos.localPosition.x - totalLine * shapeWidth) / totalLine;

        for (int i = 0; i < totalLine; i++) 
        {
            GameObject baseObj = new GameObject(); 
            baseObj.name = "Base" + (i + 1).ToString("000");
            baseObj.AddComponent<RectTransform>();
            Transform baseTrans = baseObj.transform;
            baseTrans.SetParent(transform);
            baseTrans.localScale = Vector3.one;


            GameObject lineObj = new GameObject(); 
            lineObj.transform.parent = baseObj.transform;
            lineObj.AddComponent<RectTransform>();
            SlotWheel_LightningLink wheel = lineObj.AddComponent<SlotWheel_LightningLink>();
            wheel.idx = i;
            Transform lineTrans = lineObj.transform;
            lineTrans.SetParent(baseTrans);
            baseTrans.localPosition = new Vector3(0f, 0f, 0f);

            float x = LeftTopLocPos.localPosition.x + i * (shapeWidth + LineSepratorSpace) + shapeWidth / 2 + LineSepratorSpace / 2;
            float y = halfShapeHeight;

            lineTrans.localPosition = new Vector3(x, y, 0f);
            lineTrans.localScale = Vector3.one;
            lineObj.name = "Line" + (i + 1).ToString("000");
            wheel.items = new SlotTile_LightningLink[totalCell];
            for (int j = 0; j < totalCell; j++)
            {
                GameObject cell = GameObject.Instantiate(cellItemPrefab);
                cell.name = "Tile" + (j + 1).ToString("000");
                Transform item = cell.transform;
                SlotTile_LightningLink slot = cell.GetComponent<SlotTile_LightningLink>();
                slot.slotMachine = this;
                slot.LineIdx = i;
                // Random starting symbol from 0 to MaxCellTypeNum-1, shown until the first spin.
                slot.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                wheel.items[j] = slot;
                slot.idx = j;
                item.SetParent(lineTrans);
                // Tile j sits j heights below the top, offset by half a height: tile 0 at +h/2 and
                // tile 1 at -h/2. The column itself is raised by h/2.
                item.localPosition = Vector3.down * (j * shapeHeight - halfShapeHeight);
                item.localScale = Vector3.one;
                item.localRotation = Quaternion.identity;
                // Each tile reports its sub-wheel events back to the machine, which plays the
                // respin stop sounds.
                slot.OnSubWheelMoveEnd = new SlotTile_LightningLink.OnSubWheelMoveEndMethod(OnSubWheelEnd);
                slot.OnSubWheelMoveTimesLeft = new SlotTile_LightningLink.OnSubWheelMoveTimesLeftMethod(OnSubWheelMoveTimesLeft);
            }
            wheel.idx = i;
            lineList[i] = wheel;
        }
    }

    /// <summary>
    /// Clears everything left from the previous round: sounds, drawn lines, win popups, coins and
    /// the lightning on each wheel.
    /// </summary>
    void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
        HideLightningEffect();
    }

    /// <summary>
    /// Starts a paid round locally: the reels loop while the request is out, the bet buttons and
    /// home button are disabled, and all per-round counters and totals go back to zero. Spin calls
    /// it right after DoRemoteSpin.
    /// </summary>
    void StartRoll()
    {
        StopAllEffect();

        // The loop starts before the state is set; its first stop check comes only after one roll
        // tick.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

        SetCurSpinState(SpinStateType.SST_ROLLING);

        bIsForceToStop = false;
        bIsShowResultEnd = false;

        bNeedExpectWin = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;

        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);


        CurFreespinIndex = 0;
        isInFreespin = false;
        CurFreespinTotalCount = 0;

        CurWinNumber = 0;
        CurCost = 0;
        CurHitBonusNum = 0;

        PlayerDataManager.Instance.SetHomeButtonActive(false);

        DelaySounds.Clear();
    }

    /// <summary>
    /// Free-spin roll. The result is already in the reply, so bGetResult stays true and the reels
    /// stop after time seconds. The Update timer plays no part, since it runs only in SST_ROLLING.
    /// </summary>
    void QuickRollWheel(float time)
    {


        bIsForceToStop = false;
        bStopSpinWhenRoll = false;

        HideLightningEffect();

        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));


        StartCoroutine(DelayAction(time, () =>
        {
            bStopSpinWhenRoll = true;
        }));

    }


    /// <summary>
    /// Copies the reply's symbol names per column into a fixed-size matrix, lowercased so that
    /// lookups by name match. The input must fit within MaxLineNum by ResultCellNumPerLine, and
    /// cells it does not cover stay null.
    /// </summary>
    void SetResultMatrix(List<List<string>> inMatrix)
    {
        string[,] matrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < inMatrix.Count; i++)
        {
            List<string> line = inMatrix[i];
            for (int j = 0; j < line.Count; j++)
            {
                matrix[i, j] = line[j].ToLower();
            }

        }

        Globals.Instance.SetResultMatrix(matrix);
    }

    /// <summary>
    /// Ball values are copied as given, without lowercasing, into the existing global matrix.
    /// </summary>
    void SetNumberResultMatrix(List<List<string>> inMatrix)
    {
        for (int i = 0; i < inMatrix.Count; i++)
        {
            List<string> line = inMatrix[i];
            for (int j = 0; j < line.Count; j++)
            {

                Globals.Instance.NumberResultMatrix[i, j] = line[j];
            }

        }
    }

    /// <summary>
    /// Fills the round from a local JSON config read in the editor, setting the same fields as the
    /// reply callback.
    /// </summary>
    void FakeData()
    {
        StreamReader file = FileManager.OpenReadFileInEditor("Configs/LightningLinkResult.json");
        spinResponse = JsonHelper.DeserializeObject<LLSpinResponse>(file.ReadToEnd());
        CurSpin = spinResponse.firstSpin;
        SetResultMatrix(CurSpin.firstSpinResult.matrix);
        SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
    }

    /// <summary>
    /// Keeps every wheel scrolling, one tick each fTime seconds. The exit needs both a result and a
    /// stop request and is checked only after each wait, so a stop takes effect at the next tick
    /// boundary. Then the real stop sequence starts.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
        while (true)
        {
            for (int i = 0; i < totalLine; i++)
                lineList[i].StartRollCell();
            yield return new WaitForSeconds(fTime);
            if (bGetResult && bStopSpinWhenRoll == true)
            {
                PlayResultAnimation();
                break;
            }
        }
    }
    /// <summary>
    /// Schedules one wheel's stop. The callback is attached first so the wheel reports to it when
    /// done. RepeatAction then gets three actions: two roll the cells, with the final flag true and
    /// false, and one plays the stop sound. Indices past the last wheel are ignored.
    /// </summary>
    private void RollWheel(int nIndex, float fRepeatTime, float fLastMoveTime, int nTotalCount, SlotWheel_LightningLink.OnWheelMoveEndMethod callback = null)
    {
        if (nIndex >= totalLine)
            return;

        if (callback != null)
            lineList[nIndex].OnWheelMoveEnd = callback;

        StartCoroutine(RepeatAction(fRepeatTime, nTotalCount, (count) =>
        {
            lineList[nIndex].RollCells(count, fRepeatTime, fLastMoveTime, true);
        }, (count) =>
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
        }, (count) =>
        {
            lineList[nIndex].RollCells(count, fRepeatTime, fLastMoveTime, false);
        }));
    }

    private void DoRoll()
    {
        DoExpectWinRoll();
    }

    /// <summary>
    /// Rolls each wheel onto the result, later wheels for longer. With R result cells and interval
    /// 8, wheel 0 rolls R steps, wheel 1 R+8, up to R+32 for wheel 4, so reels stop left to right.
    /// A forced stop outside free spins sets the interval to 0. The arrays hold five entries, so
    /// there are at most five wheels.
    /// </summary>
    private void DoExpectWinRoll()
    {
        int nLastCellNum = GameDefines.ResultCellNumPerLine;
        int nInterval = 8;

        if (bIsForceToStop && !isInFreespin)
            nInterval = 0;

        int[] nNormalRollTimes = new int[] { nLastCellNum, nLastCellNum, nLastCellNum, nLastCellNum, nLastCellNum };
        float[] fNormalRepeatTimes = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        float[] fNormalMoveTimes = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        //normal
        for (int i = 0; i < totalLine; i++)
            nNormalRollTimes[i] = nLastCellNum + i * nInterval;

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        for (int i = 0; i < totalLine; i++)
            RollWheel(i, fNormalRepeatTimes[i], fNormalMoveTimes[i], nNormalRollTimes[i], OnWheelEnd);

    }

    /// <summary>
    /// Resets every wheel, which removes the lightning effects left from the last spin.
    /// </summary>
    void HideLightningEffect()
    {
        for (int i = 0; i < lineList.Length; i++)
        {
            lineList[i].Reset();
        }
    }

    /// <summary>
    /// Runs as each wheel stops. Bonus symbols on wheels 1 to 3 play rising scatter sounds only
    /// while the chain holds: a bonus on wheel 1 plays sound 0, one on wheel 2 plays sound 1 only
    /// if one was already seen, and one on wheel 3 plays sound 2 only after two. Wheel 0 is not
    /// counted.
    /// </summary>
    void OnWheelEnd(int wheelIndex)
    {
        lineList[wheelIndex].CheckAndShowLightningEffect(true);
        if (wheelIndex >= 1)
        {
            for (int i = 0; i < GameDefines.MaxShowCellsPerLine; i++)
            {
                SlotTile_LightningLink tile = lineList[wheelIndex].GetTileByIdx(i);
                if (tile.GetTileType() == (int)TileType.Bonus)
                {
                    if (wheelIndex == 1)
                    {
                        AudioManager.Instance.PlaySoundEffect(ScatterSCArray[0], false);
                    }
                    else if (wheelIndex == 2)
                    {
                        if (CurHitBonusNum >= 1)
                        {
                            AudioManager.Instance.PlaySoundEffect(ScatterSCArray[1], false);
                        }
                    }
                    else if (wheelIndex == 3)
                    {
                        if (CurHitBonusNum >= 2)
                        {
                            AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2], false);
                        }
                    }
                    CurHitBonusNum++;
                }
            }
        }
        // The round moves on when the last wheel reports; finished wheels are not counted.
        if (wheelIndex == totalLine - 1)
        {
            OnAllWheelEnd();
        }
    }

    void OnSubWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
        }
    }

    void OnSubWheelEnd(SlotTileBase hitTile)
    {
        if (hitTile.GetTileType() == (int)TileType.Respin)
        {
            AudioManager.Instance.PlaySoundEffect(RespinBallStopSC, false);
        }
    }

    /// <summary>
    /// Draws each winning line, adds the spin's line chips to the running total and shows the win.
    /// After the count-up time it clears the display and checks for features. With no line wins the
    /// timer runs for 0 s.
    /// </summary>
    void OnAllWheelEnd()
    {
        float playingAnimTime = 0;
        if (CurSpin.firstSpinResult.lineWins.Count > 0)
        {
            for (int i=0;i<CurSpin.firstSpinResult.lineWins.Count;i++)
            {
                LLLineWin lineWin = CurSpin.firstSpinResult.lineWins[i];
                // The line's last entry is how many reels from the left get a frame; the others
                // are the row on each reel. For example, [0,0,0,2,1,3] gives rows 0,0,0,2,1 with
                // the first three framed.
                int framedReelCount = lineWin.line[lineWin.line.Count-1];
                WinLineData data = new WinLineData();
                for (int j = 0; j < lineWin.line.Count-1; j++)
                {
                    if (j < framedReelCount)
                    {
                        data.FrameDatas[j] = true;
                    }
                    data.IndexDatas[j] = lineWin.line[j];
                }
                DisplayOneLineResult(ref data);
            }
            CurWinNumber += CurSpin.firstSpinResult.chips;
            playingAnimTime += ShowWinEffectsByWinNumber(CurWinNumber);
        }
        _showWinEffectTimer = Timer.Register(playingAnimTime, () =>
        {
            StopWinEffects();
            ClearHighlightResult();
            CheckFreespinAndRespin();
        });
    }

    /// <summary>
    /// Shows text such as 2/10 SPINS.
    /// </summary>
    void ShowFreespinCount(int count,int totalCount = 0)
    {
        FreespinCount.text = count + "/" + totalCount+" SPINS";
        FreespinCountGroup.gameObject.SetActive(true);
    }

    void HideFreespinCount()
    {
        FreespinCountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fading in starts from alpha 0 so the tween always runs from transparent. Fading out
    /// deactivates the image only when the tween completes.
    /// </summary>
    void ShowFreespinBG(bool bShow,float time)
    {
        if (bShow)
        {
            FreespinBG.gameObject.SetActive(true);
            Color curColor = FreespinBG.color;
            curColor.a = 0;
            FreespinBG.color = curColor;
            FreespinBG.DOFade(1, time);
        }
        else
        {
            FreespinBG.DOFade(0, time).OnComplete(delegate() {
                FreespinBG.gameObject.SetActive(false);
            });
           
        }
    }

    /// <summary>
    /// matrix[column][row] equal to 1 marks a bonus tile to highlight.
    /// </summary>
    void ShowBonusEffect(List<List<int>> matrix)
    {
        for (int i=0;i<matrix.Count;i++)
        {
            List<int> lineBonus = matrix[i];
            for (int j=0;j<lineBonus.Count;j++)
            {
                if (lineBonus[j] == 1)
                {
                    SlotTile_LightningLink tile = lineList[i].GetTileByIdx(j);
                    tile.ShowBonusEffect(true);
                }
            }
        }
    }

    /// <summary>
    /// Decides what follows the spin's line wins; free spins take precedence over respins. On the
    /// first spin a trigger shows the bonus win, then the award message, fades in the background at
    /// 3 s and starts free spins 1 s later. isInFreespin is set at once so StartFreespin accepts
    /// that call. Inside free spins a retrigger adds to the total and moves on after 1.5 s.
    /// </summary>
    void CheckFreespinAndRespin()
    {
        float playingAnimTime = 0;
        if (!isInFreespin) //first spin, can get freespin or respin
        {
            if (CurSpin.freeSpinCount > 0) //has free spin
            {
                ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);
                CurFreespinTotalCount += CurSpin.freeSpinCount;

                long bonusWinNum = CurSpin.firstSpinResult.freespin.chips;
                CurWinNumber += bonusWinNum;
                playingAnimTime = ShowWinEffectsByWinNumber(bonusWinNum);
                AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
                _showWinEffectTimer = Timer.Register(playingAnimTime, () =>
                {
                    StopWinEffects();
                    
                    string msg = CurSpin.freeSpinCount + " Free Spins Awarded!";
                    ShowFreespinMsg(msg, 2f);
                    
                    StartCoroutine(DelayAction(3.0f, () =>
                    {
                        ShowFreespinBG(true, 0.5f);
                        AudioManager.Instance.PlaySoundEffect(FreespinBGSound, true);
                        StartCoroutine(DelayAction(1, () =>
                        {
                            StartFreespin();
                        }));
                    }));
                });
                isInFreespin = true;
            }
            else if (CurSpin.respinResult.respins.Count > 0) //backforth check order
            {
                StartRespin(CurSpin.respinResult.respins);
            }
            else //not trigger Freespin
            {
                OnFirstspinEnd();
            }
        }
        else //in freespin
        {
            if (CurSpin.freeSpinCount > 0)
            {
                ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);
                string msg = CurSpin.freeSpinCount + " More Free Spins Awarded!";
                ShowFreespinMsg(msg, 1.5f);
                CurFreespinTotalCount += CurSpin.freeSpinCount;
                ShowFreespinCount(CurFreespinIndex+1, CurFreespinTotalCount);
                playingAnimTime = 1.5f;
                StartCoroutine(DelayAction(playingAnimTime, () =>
                {
                    OnOnceFreeSpinEnd();
                }));
            }
            else if (CurSpin.respinResult.respins.Count > 0) //back forth order
            {
                StartRespin(CurSpin.respinResult.respins);
            }
            else
            {
                OnOnceFreeSpinEnd();
            }
        }
    }

    /// <summary>
    /// Plays the respin intro on a fixed timeline from the call. The bell starts at 0 and stops at
    /// 1.5 s. The first lightning transition plays at 1 s, the second at 3 s and the message at 5
    /// s. The counter is set to 3 at 7 s and the first step runs at 8 s.
    /// </summary>
    void StartRespin(List<LLSpinRespin> respins)
    {
        CurRespinIndex = 0;
        CurRespins = respins;

        RespinLineGroup.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
        float time = 0;
        StartCoroutine(DelayAction(1.5f, () =>
        {
            AudioManager.Instance.StopSoundEffect(FeatureBellSoundClip);
        }));

        time += 1;
        StartCoroutine(DelayAction(time, () =>
        {
            AudioManager.Instance.PlaySoundEffect(LightningTransitionSC, false);
            LightningTransAnimGroup[0].SetFrameTime(1.5f);
            LightningTransAnimGroup[0].gameObject.SetActive(true);
            LightningTransAnimGroup[0].Play();
        }));
        time += 2;
        StartCoroutine(DelayAction(time, () =>
        {
            LightningTransAnimGroup[1].SetFrameTime(1.5f);
            LightningTransAnimGroup[1].gameObject.SetActive(true);
            LightningTransAnimGroup[1].Play();
        }));

        
        time += 2;
        StartCoroutine(DelayAction(time, () =>
        {
            string msg = "LIGHTNING RESPIN TRIGGERED!";
            ShowFreespinMsg(msg, 2f);
        }));

        time += 2;
        StartCoroutine(DelayAction(time, () =>
        {
            CurRespinCount = 3;
            UpdateRespinNum(CurRespinCount);
            TriggerRespin();
        }));
        time += 1;
        StartCoroutine(DelayAction(time, () =>
        {
            AudioManager.Instance.StopSoundEffect(LightningTransitionSC);
            RespinOnce();
        }));
    }

    /// <summary>
    /// Plays one respin step and schedules the next, recursing until CurRespins is used up, then
    /// OnRespinEnd. Each non-empty dropMatrix entry lands a ball on that column and row, and the
    /// step waits for the slowest ball's stop time. When steps remain it adds 1 s; if this step's
    /// count is positive, the counter also resets to 3 and another 1 s is added.
    /// </summary>
    void RespinOnce()
    {
        float time = 0;
        float tileStopTime = 0;
        if (CurRespinIndex < CurRespins.Count)
        {
            AudioManager.Instance.PlaySoundEffect(RespinStartSC, false);
            // The counter drops before the step plays, so a fresh trigger shows 2 during the first
            // step.
            CurRespinCount--;
            UpdateRespinNum(CurRespinCount);
            LLSpinRespin curRespin = CurRespins[CurRespinIndex];
            
            int tileIndex = 0;
            for (int i=0;i<curRespin.dropMatrix.Count;i++)
            {
                List<string> dropLine = curRespin.dropMatrix[i];
                List<string> matrixLine = curRespin.matrix[i];
                for (int j=0;j<dropLine.Count;j++)
                {
                    if (!String.IsNullOrEmpty(dropLine[j]))
                    {
                        SlotWheel_LightningLink wheel = lineList[i];
                        // The last argument grows by 10 per dropped ball in this step: 20 for the
                        // first, 30 for the second.
                        tileStopTime = wheel.RespinTile(j, Globals.Instance.GetItemIdByName(dropLine[j].ToLower()), matrixLine[j], 20+tileIndex*10);
                        if (tileStopTime>time)
                        {
                            time = tileStopTime;
                        }
                        tileIndex++;
                    }
                }
            }
            
            CurRespinIndex++;
            if (CurRespinIndex < CurRespins.Count)
            {
                time += 1;
                if (curRespin.count > 0)
                {
                    StartCoroutine(DelayAction(time, () =>
                        {
                            CurRespinCount = 3;
                            UpdateRespinNum(CurRespinCount);
                            TriggerRespin();
                        }));
                    time += 1;
                } 
            }
            StartCoroutine(DelayAction(time, () =>
            {
                RespinOnce();
            }));
        }
        else
        {
            OnRespinEnd();
        }
    }

    /// <summary>
    /// Closes the respin feature. Lightning collects each ball's value; 0.5 s after the last one,
    /// the respin UI hides and the collected total joins CurWinNumber and is shown. The round then
    /// goes on in free spins or ends. The extra 0.5 s means the total is read only after all
    /// delayed additions.
    /// </summary>
    void OnRespinEnd()
    {
        float playingAnimTime = ShowRespinLightningEffect(0.5f);

        HideRespin();

        playingAnimTime += 0.5f;
        StartCoroutine(DelayAction(playingAnimTime, () =>
        {
            RespinLineGroup.SetActive(false);
            lightingAnim.gameObject.SetActive(false);
            RespinWinBox.SetActive(false);
            
            for (int i=0;i<lineList.Length;i++)
            {
                lineList[i].HideAllSubWheel();
            }
            CurWinNumber += RespinWinNumber;
            float winTime = ShowWinEffectsByWinNumber(RespinWinNumber);
            _showWinEffectTimer = Timer.Register(winTime, () =>
            {
                StopWinEffects();
                if (isInFreespin)
                {
                    OnOnceFreeSpinEnd();
                }
                else
                {
                    OnFirstspinEnd();
                }
            });
        }));
    }

    /// <summary>
    /// Plays the next free spin from the reply, loading its matrices and starting a 1.5 s quick
    /// roll; past the last entry the free-spin feature ends.
    /// </summary>
    void StartFreespin()
    {
        if (isInFreespin && CurFreespinIndex < spinResponse.freeSpins.Count)
        {
            CurSpin = spinResponse.freeSpins[CurFreespinIndex];
            SetResultMatrix(CurSpin.firstSpinResult.matrix);
            SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
            ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);

            CurHitBonusNum = 0;
            QuickRollWheel(1.5f);
        }
        else
        {
            OnFreespinEnd();
        }
    }

    void OnOnceFreeSpinEnd()
    {
        CurFreespinIndex++;
        StartFreespin();
    }

    void OnFirstspinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// The free-spin total is the reply's final chips minus the first spin's chips: 5,000 final and
    /// 1,200 first shows 3,800. The message shows for 2.5 s, then the music stops and the
    /// background fades over 1 s, and the round ends at 3.5 s.
    /// </summary>
    void OnFreespinEnd()
    {
        HideFreespinCount();
        long freespinChips = spinResponse.fchips - spinResponse.firstSpin.chips;
        string msg = "Free Spins Total Win:" + freespinChips.ToString("#,##0")+ "!";
        ShowFreespinMsg(msg, 2.5f);
        StartCoroutine(DelayAction(2.5f, () =>
        {
            AudioManager.Instance.StopSoundEffect(FreespinBGSound);
            ShowFreespinBG(false, 1f);
        }));

        StartCoroutine(DelayAction(3.5f, () =>
            {
                OnSpinEnd();
            }));
    }

    /// <summary>
    /// Ends the round: applies the reply's user data, then finishes in OnShowEffectEnd after a
    /// delay. The delay is 0.5 s for a win plus 0.5 s in auto spin, so a winning auto spin waits 1
    /// s.
    /// </summary>
    void OnSpinEnd()
    {
        float showEffectTime = 0f;
        float totalDelayTime = 0f;

        if (bWinGame)
            showEffectTime = 0.5f; 
        

        if (IsInState("AutoSpin")) // auto spin
        {
            totalDelayTime = showEffectTime + 0.5f;
        }
        else
        {
            totalDelayTime = showEffectTime;
        }
        StopSpinSound();
        ShowSpinResult(showEffectTime);
        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        // Stored so the pending step can be tracked; InitIdle clears it.
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(totalDelayTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Unlocks the machine and hands control back to the current state, which decides whether
    /// another spin follows. A win of 15 times cost or more may first open the big-win wheel, or
    /// else the rating prompt; either one stops auto spin.
    /// </summary>
    void OnShowEffectEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0f;
        bIsShowResultEnd = true;

        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);

        PlayerDataManager.Instance.SetHomeButtonActive(true);
       

        

        // Random.Range(0, 100) gives 0 to 99. Compared with <, a chance of 10 passes on 10 of 100
        // draws.
        if (CurWinType == LightningLink.WinType.WT_15X_MORE)
        {
            if (UnityEngine.Random.Range(0, 100) < EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
            }
            else if (UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }

        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Applies the stored raw reply: user, challenge progress, level bar and level-up window. The
    /// chips label update waits 0.5 s and reads the user's chips only then, so it shows the value
    /// that UpdateUser writes just below.
    /// </summary>
    void ShowSpinResult(float time)
    {
        if (spinResultData != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"]);

            User user = JsonHelper.DeserializeObject<User>(spinResultData["user"]);

            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>(spinResultData["expAndLevelAndBonus"]);
            if (WinChips > 0)
            {
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                }));
            }
            UserController.Instance.UpdateUser(user);

            if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>(spinResultData["challenge"]);
                challengeManager.UpdateChallenge(challengeResult);
            }

            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    void ClearHighlightResult()
    {
        for (int i = 0; i < winLines.Count; i++)
        {
            VectorLine curLine = winLines[i];
            VectorLine.Destroy(ref curLine);
        }
        winLines.Clear();
    }

    /// <summary>
    /// Random colour taken along the gradient.
    /// </summary>
    Color GetLineRandomColor()
    {
        return LineColorGradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
    }

    /// <summary>
    /// Builds the line as separate segments (Discrete type), with a start and end point for each
    /// pair of neighbouring reels. A framed tile is left or entered where the centre-to-centre line
    /// crosses its frame edge, so the line stops at the frame; unframed tiles use their middle.
    /// Framed tiles also add their frame outline.
    /// </summary>
    void DisplayOneLineResult(ref WinLineData wld)
    {

        List<Vector3> list = new List<Vector3>();

        // Passing the same data again keeps its colour, because HasSetColor is written back
        // through ref.
        if (!wld.HasSetColor)
        {
            wld.LineColor = GetLineRandomColor();
            wld.HasSetColor = true;
        }
        SlotTile_LightningLink curSTL = null;
        SlotTile_LightningLink prevSTL = null;

        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            int curIdx = wld.IndexDatas[i];
            curSTL = lineList[i].GetTileByIdx(curIdx);
            if (i > 0)
            {
                int prevIdx = wld.IndexDatas[i - 1];

                // An equal or smaller row index means the next tile is level or higher. The line
                // leaves the previous frame through its top or right edge and enters the next
                // through its bottom or left edge.
                if (curIdx <= prevIdx)
                {
                    if (wld.FrameDatas[i - 1])
                    {
                        Vector3 output;

                        if (UtilityFunctions.LineIntersectionPoint3D(prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0, 0), prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0, 0), prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                    }else
                    {
                        list.Add(prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0));
                    }
                    if (wld.FrameDatas[i])
                    {
                        Vector3 output;
                        if (UtilityFunctions.LineIntersectionPoint3D(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                    }else
                    {
                        list.Add(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0));
                            // On the last reel, an unframed line also gets a segment from the
                            // tile's middle to its right edge.
                            if (i == GameDefines.MaxLineNum-1)
                            {
                                list.Add(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0));
                                list.Add(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Right, 0, 0));
                            }
                    }
                }
                else
                {
                    // Going down: the line leaves through the bottom or right edge and enters the
                    // next frame through its top or left edge.
                    if (wld.FrameDatas[i - 1])
                    {
                        Vector3 output;

                        if (UtilityFunctions.LineIntersectionPoint3D(prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0, 0), prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0, 0), prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                    }else
                    {
                        list.Add(prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0));
                    }
                    if (wld.FrameDatas[i])
                    {
                        Vector3 output;
                        if (UtilityFunctions.LineIntersectionPoint3D(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0, 0),
                                                                                     prevSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0), out output))
                        {
                            list.Add(output);
                        }
                    }else
                    {
                        list.Add(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0));
                        if (i == GameDefines.MaxLineNum - 1)
                        {
                            list.Add(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0, 0));
                            list.Add(curSTL.GetAnchorPos(SlotTileBase.TileAnchorType.Right, 0, 0));
                        }
                    }
                }

                
            }
            if (wld.FrameDatas[i])
            {
                list.AddRange(curSTL.GetFrameVectors(lineWidth));
            }

            prevSTL = curSTL;
        }


        // Kept in winLines so ClearHighlightResult can destroy it.
        VectorLine line = new VectorLine("winLine", list, null, lineWidth, LineType.Discrete);
        
        line.SetColor(wld.LineColor);
        line.Draw();
        winLines.Add(line);
    }

    /// <summary>
    /// Shows the respin counter and plays the reset effect and sound; called each time the counter
    /// is set back to 3.
    /// </summary>
    private void TriggerRespin()
    {
        RespinNumText.transform.parent.gameObject.SetActive(true);
        RespinEffect.gameObject.SetActive(true);
        RespinEffect.Play();
        AudioManager.Instance.PlaySoundEffect(ResetToThreeSC, false);
    }

    private void HideRespin()
    {
        RespinNumText.transform.parent.gameObject.SetActive(false);
    }

    private void UpdateRespinNum(int num)
    {
        RespinNumText.text = String.Empty + num;
    }

    /// <summary>
    /// Shows the message for time seconds, then fades it out over 0.5 s. HideFreespinMsg restores
    /// full alpha so the next message starts visible.
    /// </summary>
    void ShowFreespinMsg(string msg,float time)
    {
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);
        StartCoroutine(DelayAction(time, () =>
        {
            FreespinMsgTextPro.DOFade(0, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);
        Color curColor = FreespinMsgTextPro.color;
        curColor.a = 1;
        FreespinMsgTextPro.color = curColor;
    }

    /// <summary>
    /// Aims and stretches the lightning sprite from its fixed origin to the target tile. The middle
    /// tile (wheel 2, row 2) defines scale 1, so a target twice as far is scaled 2. The target's z
    /// is set to the origin's so the rotation from straight down stays in the screen plane.
    /// </summary>
    void LightningTo(int wheelIdx, int rowIdx,float time)
    {
        Vector3 lightStartPos = LightingObj.GetComponent<RectTransform>().position;
        lightningStartPos = lightStartPos;
        /// get middle point , lenght line : lightingStartPos -> middlePoint as standard line 
        SlotTile_LightningLink curTile = lineList[2].GetTileByIdx(2);
        Vector3 middlePos = curTile.GetComponent<RectTransform>().position;
        float standDis = Vector3.Distance(lightStartPos, middlePos);
        
        /// get end point 
        curTile = lineList[wheelIdx].GetTileByIdx(rowIdx);
        Vector3 endPos = curTile.GetComponent<RectTransform>().position;
        endPos.z = lightStartPos.z;
        lightningEndPos = endPos; 
        float curDis = Vector3.Distance(lightStartPos, endPos);
        Vector3 normalizedDir = (endPos - lightStartPos).normalized;
        Quaternion rot = Quaternion.FromToRotation(Vector3.down, normalizedDir);
        float scale = (curDis) / (standDis);
        LightingObj.transform.rotation = rot;
        LightingObj.transform.localScale = Vector3.one*scale;
        lightingAnim.gameObject.SetActive(true);
        lightingAnim.SetFrameTime(time);
        lightingAnim.Play();
    }


    /// <summary>
    /// Schedules a bolt for each respin tile, column by column and top to bottom within a column.
    /// With an interval of 0.5 and 0.5 s to show each value, tile k is struck at k s and its value
    /// added at k+0.5 s. Three tiles give bolts at 0, 1 and 2 s and a return of 3 s; with none it
    /// returns 0.5 s.
    /// </summary>
    float ShowRespinLightningEffect(float intervalTime)
    {
        int orderCount = 0;
        float showWinNumTime = 0.5f;
        float delayTime = 0f;
        float lightningDelay = 0f;
        RespinWinNumber = 0;
        RespinWinBox.gameObject.SetActive(true);

        List<List<long>> winMaps = CurSpin.respinResult.winMap;
        
        for (int i = 0; i < lineList.Length; i++)
        {
            for (int j = 0; j < GameDefines.MaxShowCellsPerLine; j++)
            {
                // Copies, so each delayed lambda keeps its own tile instead of the shared loop
                // variables' final values.
                int curWheelIdx = i;
                int curRowIdx = j;
                SlotTile_LightningLink curTile = lineList[i].GetTileByIdx(j);
                if (curTile.GetTileType() == (int)TileType.Respin)
                {
                    lightningDelay = (intervalTime + showWinNumTime) * orderCount;
                    StartCoroutine(DelayAction(lightningDelay, () =>
                    {
                        LightningTo(curWheelIdx, curRowIdx, intervalTime);
                    }));
                    delayTime = intervalTime + lightningDelay;
                    StartCoroutine(DelayShowLightningEffect(delayTime, winMaps[curWheelIdx][curRowIdx], curTile, orderCount));
                    orderCount++;
                }
            }
        }
        return delayTime + intervalTime;
    }

    /// <summary>
    /// Adds one ball's value to the respin total, punches its jackpot panel if the label names one,
    /// and plays a random lightning clip.
    /// </summary>
    IEnumerator DelayShowLightningEffect(float delayTime, long winNum, SlotTile_LightningLink tile, int orderIndex)
    {
        yield return new WaitForSeconds(delayTime);
        RespinWinNumber += winNum;
        SetRespinWinNumber(RespinWinNumber);

        JackpotType jt = GetJackpotTypeByNumberStr(tile.RespinTargetNumStr);
        if (jt != JackpotType.JT_NONE)
        {
            HighlightJackpot(jt);
        }
        int soundIdx = UnityEngine.Random.Range(0, LightningSoundClipArray.Length);
        AudioManager.Instance.PlaySoundEffect(LightningSoundClipArray[soundIdx], false);
    }

    void SetRespinWinNumber(long number)
    {
        RespinWinNumberText.text = String.Empty + number;
    }

    /// <summary>
    /// Case-insensitive match of a ball label to a jackpot; any other label, such as a plain
    /// number, gives JT_NONE.
    /// </summary>
    JackpotType GetJackpotTypeByNumberStr(string numberStr)
    {
        if (numberStr.ToUpper().Equals("MINI"))
        {
            return JackpotType.JT_MINI;
        }
        else if(numberStr.ToUpper().Equals("MAJOR"))
        {
            return JackpotType.JT_MAJOR;
        }
        else if (numberStr.ToUpper().Equals("MINOR"))
        {
            return JackpotType.JT_MINOR;
        }else if (numberStr.ToUpper().Equals("MEGA"))
        {
            return JackpotType.JT_MEGA;
        }
        else
        {
            return JackpotType.JT_NONE;
        }
    }

    /// <summary>
    /// Punch-scales the matching jackpot panel, the parent of its number text, for 0.5 s.
    /// </summary>
    void HighlightJackpot(JackpotType jackpotType)
    {
        Transform curTrans = null;
        switch (jackpotType)
        {
            case JackpotType.JT_MINI:
                curTrans = MiniNumberText.transform.parent;
                break;
            case JackpotType.JT_MINOR:
                curTrans = MinorNumberText.transform.parent;
                break;
            case JackpotType.JT_MAJOR:
                curTrans = MajorNumberText.transform.parent;
                break;
            case JackpotType.JT_MEGA:
                curTrans = MegaNumberText.transform.parent;
                break;
            default:
                break;
        }
       
        if (curTrans != null)
        {
            curTrans.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 6, 10);
        }
    }

    void ShowRespinWinEffect(float time)
    {
        PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], time, RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
        FallDownCoinEffect.StartToFall();
    }

    /// <summary>
    /// Shows one win amount against the round cost and returns its count-up time. Cost 300 and a
    /// win of 1,800 give 6.0, band WT_6X_9X: popup, falling coins and the second rolling sound for
    /// 10 s. Bands under 5 times use only the first rolling sound. The win label counts to
    /// CurWinNumber, the running total, not to winNum.
    /// </summary>
    float ShowWinEffectsByWinNumber(long winNum)
    {
        float winTimes = (float)winNum / CurCost;
        WinType newWinType = GetWinTypeBy(winTimes);

        int winSoundIdx = 0;
        int winStopSoundIdx = 0;
        float showNumTime = WinSoundPlayTime[(int)newWinType];

        switch (newWinType)
        {
            case WinType.WT_NOWIN:
                break;
            case WinType.WT_LE_1X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING1;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_1X_2X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING1;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_2X_4X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING1;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_4X_5X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING1;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_5X_6X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showNumTime);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_6X_9X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showNumTime);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_9X_12X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showNumTime);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_12X_15X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showNumTime);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_15X_MORE:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showNumTime);
                FallDownCoinEffect.StartToFall();
                break;
            default:
            	Debug.LogError("Unknown WinType");
                break;
        }
        SetWin(CurWinNumber, showNumTime);
        PlaySoundWhileTime(RollingSoundClipArray[winSoundIdx], showNumTime, RollingSoundClipArray[winStopSoundIdx]);
        // Written directly, so a spin press now skips this count-up.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

        // A progressive win replaces the popup with the jackpot manager's display of the reply's
        // final chips.
        if (bWinProgressive && jackpotManager != null) {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)newWinType]);
        }
        return showNumTime;
    }

    /// <summary>
    /// Ends what ShowWinEffectsByWinNumber started, cutting the loop sound short with its
    /// terminator.
    /// </summary>
    public void StopWinEffects()
    {
        winPopupbox.SetActive(false);
        FallDownCoinEffect.StopToFall();
        StopTextEffect();
        StopAllRollingSounds();
        CurSpinState = SpinStateType.SST_SHOWEFFCTEND;
    }

    void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator item in lightEffectArray)
        {
            item.gameObject.SetActive(bEnable);
            if (bEnable)
                item.Play();
        }
    }

    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// What a press does depends on the spin state. When idle and the bet is covered, it shows the
    /// chips minus the bet at once, sends the request and starts rolling. While rolling, it asks
    /// the reels to stop as soon as the result is in. While a win is shown, it jumps to the end so
    /// the timer's callback runs now. In other states the press is ignored.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = String.Empty + 0;
                winPopupLabel.text = String.Empty + 0;
                // Only the label changes here; the reply's user data sets the stored balance
                // later.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false, 2);
                DoRemoteSpin();
                StartRoll();
            }
            else
            {
                // Show not enough coin Message
                StopAutoSpin();
                // Without enough chips, auto spin stops and the out-of-credit window opens.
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
            
            if (jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }

            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
        }

    }

    /// <summary>
    /// Sets the stop request that InfiniteRoll waits for and disables the spin button.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_DISABLE);
    }

    private void PlayResultAnimation()
    {
        DoRoll();
    }

    /// <summary>
    /// Sends the spin as 30 lines at a thirtieth of the total bet each; 3,000 gives 100 per line,
    /// and integer division drops any remainder. The callback stores the raw reply for
    /// ShowSpinResult, loads the first spin's matrices, sets bGetResult so the reels may stop, and
    /// ranks the reply's final chips against its cost.
    /// </summary>
    public void RunLightningLink()
    {
        JsonObject instruction = new JsonObject();
        instruction["slotId"] = SlotID;
        instruction["betPerLine"] = mTotalBetAmount / 30;
        instruction["betLines"] = 30;

        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            instruction["enableChallenge"] = true;
        }
        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);

        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            ResultHaveBlank[i] = false;
        }

        WinChips = 0;
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, instruction, (data) =>
        {
            LLSpinResponse curResponse = JsonHelper.DeserializeObject<LLSpinResponse>(data["result"]);
            spinResultData = data;
            spinResponse = curResponse;
            CurSpin = spinResponse.firstSpin;
            
            SetResultMatrix(CurSpin.firstSpinResult.matrix);
            SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);

            bGetResult = true;

            WinChips = curResponse.fchips;

            CurCost = curResponse.cost;

            float winTimes = (float)curResponse.fchips / curResponse.cost;
            CurWinType = GetWinTypeBy(winTimes);
            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }

            if (curResponse.winProgressive)
            {
                bWinProgressive = true;
            }
            else
            {
                bWinProgressive = false;
            }
        });
    }

    /// <summary>
    /// Each band includes its lower bound and excludes its upper one: 4.0 is WT_4X_5X, 14.99 is
    /// WT_12X_15X and 15 or more is WT_15X_MORE. Zero or negative is no win.
    /// </summary>
    WinType GetWinTypeBy(float winTimes)
    {
        WinType newWinType;

        if (winTimes <= 0)
        {
            newWinType = WinType.WT_NOWIN;
        }
        else if (winTimes < 1)
        {
            newWinType = WinType.WT_LE_1X;
        }
        else if (winTimes < 2)
        {
            newWinType = WinType.WT_1X_2X;
        }
        else if (winTimes < 4)
        {
            newWinType = WinType.WT_2X_4X;
        }
        else if (winTimes < 5)
        {
            newWinType = WinType.WT_4X_5X;
        }
        else if (winTimes < 6)
        {
            newWinType = WinType.WT_5X_6X;
        }
        else if (winTimes < 9)
        {
            newWinType = WinType.WT_6X_9X;
        }
        else if (winTimes < 12)
        {
            newWinType = WinType.WT_9X_12X;
        }
        else if (winTimes < 15)
        {
            newWinType = WinType.WT_12X_15X;
        }
        else
        {
            newWinType = WinType.WT_15X_MORE;
        }

        return newWinType;
    }

    private void DoRemoteSpin()
    {
        RunLightningLink();
    }

    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        // The button sound plays before Spin, whatever state the machine is in.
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
    /// music related
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        // Loops audio for fTime seconds, then stops it and plays endSound once. The record lets
        // StopDelaySound end it early with the same ending. A null audio clip is not started.
        DelaySoundData data;
        data = new DelaySoundData();
        data.PlayingSound = audio;
        data.EndSound = endSound;

        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }
        data.CoroutineHandler = DelayAction(fTime, () =>
           {
               Debug.Log("Stop After:"+fTime);
               AudioManager.Instance.StopSoundEffect(audio);

               if (endSound)
               {
                   AudioManager.Instance.PlaySoundEffect(endSound, false);
               }
           });
        StartCoroutine(data.CoroutineHandler);
        DelaySounds.Add(data);
    }

    /// <summary>
    /// Stops the current spin loop and starts the next one cyclically: with three clips the index
    /// goes 0, 1, 2, 0.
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

    public void StopSpinSound()
    {
        if (nCurSpinSoundIndex >= 0 && nCurSpinSoundIndex < SpinSoundClipArray.Length)
        {
            AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);
        }
    }

    /// <summary>
    /// Ends early only the first record whose clip has the same name and is still playing. Its
    /// timer is stopped, the loop is stopped, the ending plays and the record is removed. Records
    /// whose clip has already stopped stay in the list.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        for (int i = 0; i < DelaySounds.Count; i++)
        {
            DelaySoundData data = DelaySounds[i];
            if (data.PlayingSound.name == audio.name)
            {
                
                if (AudioManager.Instance.IsPlaying(audio))
                {
                    if (data.CoroutineHandler != null)
                    {
                        StopCoroutine(data.CoroutineHandler);
                        data.CoroutineHandler = null;
                    }

                    AudioManager.Instance.StopSoundEffect(audio);
                    AudioManager.Instance.PlaySoundEffect(data.EndSound, false);
                    DelaySounds.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Cuts short every rolling loop that is still playing, each with its terminator.
    /// </summary>
    public void StopAllRollingSounds()
    {
        foreach (AudioClip audio in RollingSoundClipArray)
        {
            StopDelaySound(audio);
        }
    }

    /// <summary>
    /// Disabled bet buttons are greyed as well as made non-interactive.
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

    /// <summary>
    /// While waiting in SST_ROLLING, it requests the stop once NormalAutoStopTime has passed and
    /// the reply is in. With no reply the timer keeps running; past MaxWaitStopTime an error shows
    /// and the timer restarts. The message therefore returns every 30 s until a reply arrives.
    /// </summary>
    void Update()
    {
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult == true)
                {
                    StartToStopRolling();
                    fCurRollTime = 0f;
                }
                else if (fCurRollTime > MaxWaitStopTime)
                {
                    Debug.Log("Time out: no response");
                    fCurRollTime = 0f;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }
        GetCurState().Update(Time.deltaTime);
        // Back to lobby
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape leaves for the lobby only when idle.
            if (CurSpinState == SpinStateType.SST_IDLE)
            {
                SceneManager.Instance.EnterSceneAsync("Lobby");
            }

        }
        // T draws a fixed sample line (rows 0,0,0,2,1, first three framed), drops a respin ball
        // valued 50 on wheel 0 row 1 and punches the mega panel.
        if (Input.GetKeyUp(KeyCode.T))
        {
            WinLineData data = new WinLineData();

            data.IndexDatas[0] = 0;
            data.IndexDatas[1] = 0;
            data.IndexDatas[2] = 0;
            data.IndexDatas[3] = 2;
            data.IndexDatas[4] = 1;
            data.FrameDatas[0] = true;
            data.FrameDatas[1] = true;
            data.FrameDatas[2] = true;
            data.FrameDatas[3] = false;
            data.FrameDatas[4] = false;
            DisplayOneLineResult(ref data);
            lineList[0].RespinTile(1, (int)TileType.Respin, "50", 50);
            HighlightJackpot(JackpotType.JT_MEGA);
        }
        // Draws the last lightning start and end points as a green line in the editor's scene
        // view.
        Debug.DrawLine(lightningStartPos, lightningEndPos, Color.green);
    }
}
