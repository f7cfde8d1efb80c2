/*
 * Runs one slot machine scene. At start it builds the reel columns and tiles. On a spin it sends a
 * request to the server and keeps the reels turning until the reply has arrived and a stop is
 * requested, then plays out the first spin, any free spins and any respins in that reply. Control
 * passes from Spin through InfiniteRoll and DoExpectWinRoll to OnWheelEnd for each column, then
 * OnAllWheelEnd and CheckFreespinAndRespin, which branch into the free spin or respin chains and
 * end in OnSpinEnd and OnShowEffectEnd. CurSpin, spinResponse, CurWinNumber, CurCost and
 * CurSpinState are shared across these steps, and each timed step waits on DelayAction coroutines
 * or StarUtil timers rather than counting frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using SimpleJson;

using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;

using DG.Tweening;

public class LightningLink2 : SlotMachine
{
    Transform[] lines;
    public float lineWidth = 4;
    public bool isAuto = false;
    private Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    private float TileSepratorSpace = 0;
    /// <summary>
    /// InitArena overwrites this with the horizontal gap left between columns, so the 0.2 default
    /// holds only until the arena is built.
    /// </summary>
    private float LineSepratorSpace = 0.2f;
    /// <summary>
    /// Index of the spin clip that is currently looping. PlaySpinSound moves it forward cyclically
    /// and StopSpinSound stops the clip it points at.
    /// </summary>
    private int nCurSpinSoundIndex = 0;
    public AudioClip[] SpinSoundClipArray;
    /// <summary>
    /// Indexed by RollingSoundType. Each win tier uses a looping clip and the terminator clip at
    /// the next index, so the array needs every RollingSoundType slot filled.
    /// </summary>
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
    /// <summary>
    /// Indexed 0 to 2 by how many bonus tiles have already landed (see OnWheelEnd and
    /// OnBigWheelEnd), so it needs at least three entries.
    /// </summary>
    public AudioClip[] ScatterSCArray;
    public AudioClip ResetToThreeSC;
    /// <summary>
    /// Sampled at a random point for each win line, so every highlighted line gets its own colour.
    /// </summary>
    public Gradient LineColorGradient;
    // for DelaySound
    private struct DelaySoundData
    {
		/// <summary>
		/// The IEnumerator itself is kept rather than a Coroutine so that StopDelaySound can pass
		/// the same object to StopCoroutine and cancel the pending stop.
		/// </summary>
		public System.Collections.IEnumerator	CoroutineHandler;
		public AudioClip   PlayingSound; // 播放的声音对象
		public AudioClip   EndSound; // 结束时播放的声音对象
    };
    /// <summary>
    /// Timed sounds started by PlaySoundWhileTime that have not yet been stopped. StopDelaySound
    /// removes entries, and StartRoll clears the whole list at each spin.
    /// </summary>
    private IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();
    /// <summary>
    /// Reel columns, filled by InitArena and ordered by x position, with index 0 at LeftTopLocPos.
    /// Columns 1 to 3 are hidden while the big wheel is shown.
    /// </summary>
    SlotWheel_LightningLink2[] lineList;

    /// <summary>
    /// Number of reel columns created. InitArena sets it from GameDefines.MaxLineNum, and it also
    /// sets the length of lineList.
    /// </summary>
    [HideInInspector]
    public int totalLine;//Total Line Number  
    /// <summary>
    /// Number of tiles created in each column. Bonus scans and respin wins read only the first
    /// GameDefines.MaxShowCellsPerLine rows.
    /// </summary>
    private int totalCell;//每一条线的符号数

    /// <summary>
    /// Set true only inside the server callback. InfiniteRoll and the Update watchdog will not stop
    /// the reels until it is true.
    /// </summary>
    private bool bGetResult;
    /// <summary>
    /// Second condition for InfiniteRoll to exit. StartToStopRolling or the QuickRollWheel delay
    /// sets it, and OnShowEffectEnd clears it.
    /// </summary>
    private bool bStopSpinWhenRoll;
    /// <summary>
    /// True when the whole reply's win tier is above WT_NOWIN. OnSpinEnd then gives the chip
    /// counter 0.5 seconds to animate.
    /// </summary>
    private bool bWinGame;
    /// <summary>
    /// Copied from the reply's winProgressive flag. ShowWinEffectsByWinNumber then hands the popup
    /// over to the jackpot manager.
    /// </summary>
    private bool bWinProgressive;

    private PayTable payTable;

    /// <summary>
    /// Set when Spin is pressed during SST_ROLLING. DoExpectWinRoll then drops the per-column
    /// stagger, except during free spins.
    /// </summary>
    [HideInInspector]
    public bool bIsForceToStop = false;
    private Coroutine RollCoroutine;
    /// <summary>
    /// Handle of the delay that leads to OnShowEffectEnd. InitIdle sets it to null when the machine
    /// returns to idle.
    /// </summary>
    private Coroutine DelayShowEffectCoroutine;
    private bool bNeedExpectWin = false;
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

    Coroutine WinLinesHighlightCoroutine;
    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    /// <summary>
    /// Decides what Spin does: SST_IDLE starts a spin, SST_ROLLING asks for a stop, and
    /// SST_BEGINSHOWEFFECT cuts the pending win timer short. Any other state ignores the button.
    /// </summary>
    LightningLink2.SpinStateType CurSpinState;
    /// <summary>
    /// Seconds spent in SST_ROLLING, added up in Update. The watchdog resets it after it acts and
    /// OnShowEffectEnd resets it as well.
    /// </summary>
    private float fCurRollTime;
    /// <summary>
    /// Tier of fchips divided by cost for the whole reply. OnShowEffectEnd only checks whether it
    /// is WT_15X_MORE.
    /// </summary>
    private WinType CurWinType;
    /// <summary>
    /// Pairs of looping and terminator clips for three win sizes. The values index
    /// RollingSoundClipArray.
    /// </summary>
    private enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM,
    };
    /// <summary>
    /// Jackpot panels a respin ball value can name. GetJackpotTypeByNumberStr maps strings to these
    /// values and HighlightJackpot maps them to panels.
    /// </summary>
    enum JackpotType
    {
        JT_NONE = 0,
        JT_MINI,
        JT_MINOR,
        JT_MAJOR,
        JT_GRAND,
    }
    /// <summary>
    /// Phases of one spin, moving from idle through rolling, the result roll and the win effects.
    /// OnShowEffectEnd sets the last phase.
    /// </summary>
    private enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    };
    /// <summary>
    /// Bands of win divided by cost, with each lower bound inclusive (see GetWinTypeBy). WT_MAXNUM
    /// only sizes WinSoundPlayTime.
    /// </summary>
    private enum WinType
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

    // respin
    private ImageAnimator RespinEffect;
    private Text RespinNumText;
    private GameObject RespinLineGroup;

    // FreespinMsg
    private TMPro.TextMeshProUGUI FreespinMsgTextPro;

    private GameObject LightingObj;
    private Vector3 lightningStartPos;
    private Vector3 lightningEndPos;

    private ImageAnimator lightingAnim;
    private GameObject FreespinCountGroup;
    private UnityEngine.UI.Text FreespinCount;
    private UnityEngine.UI.Image FreespinBG;
    private GameObject RespinWinBox;
    private UnityEngine.UI.Text RespinWinNumberText;

    private UnityEngine.UI.Text MiniNumberText;
    private UnityEngine.UI.Text MinorNumberText;
    private UnityEngine.UI.Text MajorNumberText;
    private UnityEngine.UI.Text MegaNumberText;

    /// <summary>
    /// Two transition animators, played one after the other by StartRespin.
    /// </summary>
    private ImageAnimator[] LightningTransAnimGroup;
    // spinresult from server
    private JsonObject spinResultData;
    /// <summary>
    /// Whole parsed reply. firstSpin, freeSpins, fchips and cost are read from it while the spin
    /// plays out.
    /// </summary>
    private LLSpinResponse spinResponse;

    /// <summary>
    /// Zero-based position in spinResponse.freeSpins, shown to the player plus one.
    /// </summary>
    int CurFreespinIndex;
    /// <summary>
    /// Free spins awarded so far in this spin. It grows each time a spin awards more.
    /// </summary>
    int CurFreespinTotalCount;
    /// <summary>
    /// Set once the first free spin award is handled. It changes how CheckFreespinAndRespin and
    /// OnRespinEnd continue, and StartRoll clears it.
    /// </summary>
    bool isInFreespin;

    /// <summary>
    /// Next entry of CurRespins that RespinOnce will play.
    /// </summary>
    int CurRespinIndex;
    List<LLSpinRespin> CurRespins;
    /// <summary>
    /// Counter shown on the respin panel. It drops by one for each respin step and goes back to 3
    /// whenever a step's count is above zero.
    /// </summary>
    int CurRespinCount; // total respin num
    /// <summary>
    /// The spin being played now: spinResponse.firstSpin at first, then each entry of freeSpins in
    /// turn.
    /// </summary>
    LLSpin CurSpin;

    private long MiniNumber;
    private long MinorNumber;
    private long MajorNumber;
    private long MegaNumber;

    /// <summary>
    /// Sum of the respin ball values shown so far. ShowRespinLightningEffect resets it and
    /// DelayShowLightningEffect adds to it.
    /// </summary>
    private long RespinWinNumber;

    /// <summary>
    /// Chips won so far in this spin, across lines, free spin bonus and respins. It is what the win
    /// label counts up to.
    /// </summary>
    private long CurWinNumber;
    /// <summary>
    /// Cost from the reply. Each win is divided by it to pick a WinType.
    /// </summary>
    private long CurCost;

    /// <summary>
    /// Bonus tiles (type 10) landed in the current spin or free spin. OnWheelEnd counts them to
    /// pick rising scatter sounds.
    /// </summary>
    int CurHitBonusNum;

    /// <summary>
    /// Timer for the current win display. Spin can complete it early so the chain moves on at once.
    /// </summary>
    private StarUtil.Timer _showWinEffectTimer;

    /// <summary>
    /// Single large wheel that covers columns 1 to 3 during free spins.
    /// </summary>
    private BigSlotWheel BigSW;
    public IList<HighlightLine> highlightLines = new List<HighlightLine>();
    public IList<VectorLine> winLines = new List<VectorLine>();
    /// <summary>
    /// Starts at 150 and is reset to 0 before each request, then set to the reply's fchips. It
    /// feeds the big win wheel and the progressive jackpot display.
    /// </summary>
    private long WinChips = 150;
    /// <summary>
    /// Set false when rolling starts and true in OnShowEffectEnd.
    /// </summary>
    private bool bIsShowResultEnd = true;
    /// <summary>
    /// Seconds all win lines stay shown together, and the whole win line time in auto spin.
    /// </summary>
    private float showAllLinesTime = 0.5f;
    private float showPerItemTime = 0.3f;
    /// <summary>
    /// The watchdog stops the reels once rolling has lasted this long and a reply has arrived.
    /// After MaxWaitStopTime with no reply it reports a connection error.
    /// </summary>
    private float NormalAutoStopTime = 1f;
    private float MaxWaitStopTime = 30f;
    /// <summary>
    /// Seconds a win of each tier is animated. Start fills it, and ShowWinEffectsByWinNumber
    /// returns it so callers know how long to wait.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    /// <summary>
    /// Finds each UI element by its hierarchy path. Transform.Find returns null for a missing or
    /// renamed path, and the chained GetComponent or gameObject then throws.
    /// </summary>
    protected override void InitBotData()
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
        // Exactly two transition animators are expected. StartRespin plays index 0 and then index
        // 1.
        LightningTransAnimGroup = new ImageAnimator[2];
        LightningTransAnimGroup[0] = canvasTrans.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim1").GetComponent<ImageAnimator>();
        LightningTransAnimGroup[1] = canvasTrans.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim2").GetComponent<ImageAnimator>();

        // GameObject.Find only sees active objects, so FreespinCanvas must be active when this
        // runs.
        Transform freespinCanvas = GameObject.Find("FreespinCanvas").transform;
        FreespinMsgTextPro = freespinCanvas.Find("FreespinMsg").GetComponent<TMPro.TextMeshProUGUI>();
        FreespinCountGroup = freespinCanvas.Find("FreespinCountBG").gameObject;
        FreespinCount = freespinCanvas.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();
        BigSW = canvasTrans.Find("SlotBG/MachineFront/BigSlotWheel").GetComponent<BigSlotWheel>();
    }

    /// <summary>
    /// Sets up the scene once. InitStates enters Idle, InitLabels runs InitBet so mTotalBetAmount
    /// is set before the tournament branch reads it, InitArena builds the reels, and the win
    /// durations are filled in. Challenge and tournament are exclusive: the slot's economy switch
    /// turns on one manager and hides the other.
    /// </summary>
    void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();
        InitStates();
        InitSlotType();
        PayTableRoot.gameObject.SetActive(false);

        payTable = PayTableRoot.GetComponentInChildren<PayTable>();
        ClosePayTable();
        
        InitLabels();
        InitArena();
        // Seconds per win tier, used both for the win count-up and for the rolling sound. For
        // example, a win of 5 to 6 times the cost animates for 8 seconds.
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0.0f;
        WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1.0f;
        WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1.0f;
        WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4.0f;
        WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5.0f;
        WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8.0f;
        WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10.0f;
        WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12.0f;
        WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15.0f;
        WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21.0f;

        //challenge
        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            if (tournamentManager != null)
            {
                tournamentManager.gameObject.SetActive(false);
            }
            challengeManager.InitChallenge(SlotID, false);
            challengeManager.gameObject.SetActive(true);
        }
        else
        {
            if (challengeManager != null)
            {
                challengeManager.gameObject.SetActive(false);
            }
            tournamentManager.gameObject.SetActive(true);
            tournamentManager.InitTournament(SlotID, mTotalBetAmount);
            tournamentManager.UpdateBet(mTotalBetAmount);
        }
    }
    /// <summary>
    /// Sets the global game type from SlotID before anything reads it, then gives the jackpot
    /// manager this slot's economy when one is attached.
    /// </summary>
    void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
        if (jackpotManager != null)
        {
            jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
        }
    }

    /// <summary>
    /// Registers the three states this machine switches between. Idle is entered only after all
    /// three exist.
    /// </summary>
    void InitStates()//Initializes all states to this SlotMachine object.
    {
        AddState(new SlotMachineStateIdle<LightningLink2>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<LightningLink2>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<LightningLink2>(this, "AutoSpin"));

        GoToState("Idle");
        Debug.Log("Init State End");
    }
    /// <summary>
    /// Keeps the four jackpot labels in step with every bet change made through the base class.
    /// </summary>
    public override void SetBet()
    {
        base.SetBet();
        InitJackpotNumberByBet(mTotalBetAmount);
    }
    /// <summary>
    /// Each jackpot is a fixed multiple of the total bet. For example, a bet of 2,000 gives Mini
    /// 10,000, Minor 20,000, Major 40,000 and Grand 200,000.
    /// </summary>
    void InitJackpotNumberByBet(long betNumber)
    {
        SetMiniNumber(betNumber * 5);
        SetMinorNumber(betNumber * 10);
        SetMajorNumber(betNumber * 20);
        SetGrandNumber(betNumber * 100);
    }

    /// <summary>
    /// Stores the value and shows it with group separators, so 200000 reads as 200,000 in the
    /// current culture.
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
    void SetGrandNumber(long number)
    {
        MegaNumber = number;
        MegaNumberText.text = MegaNumber.ToString("#,##0");
    }
    /// <summary>
    /// Picks the bet tier for the player's chip balance. The tier's Key is one-based, so
    /// betTierIndex is one lower.
    /// </summary>
    void InitBet()
    {
        var betTier = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);
        mTotalBetAmount = betTier.Value;  //mTotalBetAmount
        betTierIndex = betTier.Key - 1;
        // Integer division, so any remainder of the total bet is dropped from the per-line amount.
        mPerLineBetAmount = mTotalBetAmount / lineCount;//mPerLineBetAmount
        betLabel.text = mTotalBetAmount.ToString("#,##0");

        InitJackpotNumberByBet(mTotalBetAmount);

        if (jackpotManager != null)
        {
            jackpotManager.UpdateBet(mTotalBetAmount);
        }
    }

    /// <summary>
    /// Counts the win label up to val over time seconds, with group separators.
    /// </summary>
    void SetWin(long val, float time = 2)
    {
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time, "#,##0", null);
    }
    void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Called when the machine goes idle. This is what lets Spin start a new round.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    /// <summary>
    /// Must run after InitBotData has found the labels, because it writes the bet and win texts.
    /// </summary>
    void InitLabels()
    {
        InitBet();
        SetWin(0);//初始化胜利标签
    }

    /// <summary>
    /// Builds a parent object and a wheel for each column, then fills the wheel with instantiated
    /// tiles. Wheel and tile callbacks are wired back to this class.
    /// </summary>
    void InitArena()
    {//初始化arena
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lineList = new SlotWheel_LightningLink2[totalLine];

        float shapeWidth = cellItemPrefab.GetComponent<SlotTile_LightningLink2>().ShapeWidth;
        float shapeHeight = cellItemPrefab.GetComponent<SlotTile_LightningLink2>().ShapeHeight;

        float halfShapeHeight = shapeHeight / 2;
        // Spreads the leftover width evenly. For example, a span of 1000, 5 columns and tiles 180
        // wide give (1000 - 900) / 5 = 20 per column.
        LineSepratorSpace = (BottomRightLocPos.localPosition.x - LeftTopLocPos.localPosition.x - totalLine * shapeWidth) / totalLine;
        for (int i = 0; i < totalLine; i++)
        {
            // Each column gets an empty parent holding the wheel object. The parent sits at local
            // origin and the wheel carries the column offset.
            GameObject goBase = new GameObject();
            goBase.name = "Base" + (i + 1).ToString("000");
            RectTransform rtBase = goBase.AddComponent<RectTransform>();
            goBase.transform.SetParent(this.transform);//初始化转盘的位置
            goBase.transform.localScale = Vector3.one;

            GameObject goItem = new GameObject();
            goItem.transform.parent = goBase.transform;
            goItem.AddComponent<RectTransform>();

            SlotWheel_LightningLink2 wheel = goItem.AddComponent<SlotWheel_LightningLink2>();
            wheel.Index = i;

            Transform lineTrans = goItem.transform;
            lineTrans.SetParent(goBase.transform);

            rtBase.localPosition = new Vector3(0, 0, 0);
            // Centres column i in a slot of width shapeWidth plus the gap. With the numbers above,
            // column 0 sits at left + 100 and column 4 at left + 900.
            float posX = LeftTopLocPos.localPosition.x + i* (shapeWidth+LineSepratorSpace) + shapeWidth/2 + LineSepratorSpace/2;
            float posY = halfShapeHeight;
            lineTrans.localPosition = new Vector3(posX, posY, 0);

            lineTrans.localScale = Vector3.one;


            goItem.name = "Line" + (i + 1).ToString("000");
            wheel.Items = new SlotTile_LightningLink2[totalCell];


            //在每条线上装置符号
            for (int j = 0; j < totalCell; j++)
            {
                GameObject goSlotTile = GameObject.Instantiate(cellItemPrefab);

                goSlotTile.name = "Tile" + (j + 1).ToString("000");

                Transform tileTrans = goSlotTile.transform;
                
                SlotTile_LightningLink2 tile = goSlotTile.GetComponent<SlotTile_LightningLink2>();
                

                tile.slotMachine = this;
                tile.LineIdx = i;
                // Random.Range with int arguments excludes the upper bound, so the type is already
                // between 0 and MaxCellTypeNum - 1. The reels show random faces until a result is
                // set.
                tile.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);

                wheel.Items[j] = tile;
                tile.idx = j;

                tileTrans.SetParent(lineTrans);
                // Tile rows go downward. With a height of 100, tile 0 sits at +50, tile 1 at -50
                // and tile 2 at -150 under the wheel, so a higher row index is lower on screen.
                tileTrans.localPosition = Vector3.down * (j * shapeHeight - halfShapeHeight);
                tileTrans.localScale = Vector3.one;
                tileTrans.localRotation = Quaternion.identity;
                // Sub-wheel events from every tile come back to this class, while each tile's own
                // move end goes to its wheel's OnLastTileMoveEnd.
                tile.OnSubWheelMoveEnd = new SlotTile_LightningLink.OnSubWheelMoveEndMethod(OnSubWheelEnd);
                tile.OnSubWheelMoveTimesLeft = new SlotTile_LightningLink.OnSubWheelMoveTimesLeftMethod(OnSubWheelMoveTimesLeft);
                tile.OnTileMoveEnd = new SlotTileBase.TileMoveEnd(wheel.OnLastTileMoveEnd);
            }

            // Every column reports to OnWheelEnd. That handler starts the win display only when
            // the last column reports.
            wheel.OnWheelMoveEnd = new SlotWheelBase.WheelMoveEndMethod(OnWheelEnd);
            wheel.OnWheelMoveTimesLeft = new SlotWheelBase.OnWheelMoveTimesLeftMethod(OnWheelMoveTimesLeft);
            lineList[i] = wheel;
        }
        // The big wheel shares the stop-sound handler but has its own end handler, which only
        // shows effects and does not call OnAllWheelEnd.
        BigSW.OnWheelMoveTimesLeft = new SlotWheelBase.OnWheelMoveTimesLeftMethod(OnWheelMoveTimesLeft);
        BigSW.OnWheelMoveEnd = new SlotWheelBase.WheelMoveEndMethod(OnBigWheelEnd);
    }
    /// <summary>
    /// Clears all sounds, lines, counters, coins and lightning from the previous spin before a new
    /// roll starts.
    /// </summary>
    private void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
        HideLightningEffect();
    }

    /// <summary>
    /// Starts the endless roll and resets every per-spin total and flag. Spin calls it right after
    /// sending the request.
    /// </summary>
    void StartRoll()
    {
        StopAllEffect();
        // Runs until the reply has arrived and a stop has been requested.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        SetCurSpinState(LightningLink2.SpinStateType.SST_ROLLING);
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
    /// Restarts the endless roll, then permits the stop after time seconds. The roll still ends
    /// only if bGetResult is true by then.
    /// </summary>
    void QuickRollWheel( float time)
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
    /// Columns 1 to 3 are toggled against the big wheel, and columns 0 and 4 stay visible either
    /// way.
    /// </summary>
    void EnableBigWheel(bool enable)
    {
        for (var i=1; i<4; i++)
        {
            lineList[i].gameObject.SetActive(!enable);
        }
        BigSW.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Free spin roll: column 0, the big wheel and column 4 each roll directly to their results
    /// rather than through InfiniteRoll.
    /// </summary>
    void QuickRollWithBigWheel(float time)
    {
        HideLightningEffect();
        // Column 0 rolls 40 steps, the big wheel 60 steps at 0.05 seconds each, and column 4 120
        // steps.
        StartCoroutine(lineList[0].RollWheel(40, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
        var matrix = Globals.Instance.ResultMatrix;
        var numberMatrix = Globals.Instance.NumberResultMatrix;
        // Result cell [1,0], which is column 1 and row 0, chooses the big wheel's face and ball
        // value.
        var typeId = matrix[1, 0];
        var numberStr = numberMatrix[1, 0];
        BigSW.TargetTypeID = typeId;
        BigSW.TargetNumStr = numberStr;
        BigSW.Reset();

        // The ball value is also stored on column 2's tile 1, because DelayShowLightningEffect
        // reads RespinTargetNumStr from tiles to find jackpot names.
        StartCoroutine(BigSW.RollWheel(60, 0.05f, GameDefines.TheLastMoveTime));
        (lineList[2].GetTileByIndex(1) as SlotTile_LightningLink2).RespinTargetNumStr = numberStr;
        StartCoroutine(lineList[4].RollWheel(120, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
    }
    /// <summary>
    /// Each inner list is one column. Names are lowercased and placed at [column, row], cells with
    /// no entry stay null, and entries beyond the matrix size throw.
    /// </summary>
    void SetResultMatrix(List<List<string>> inMatrix)
    {
        string[,] matrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        for (int i=0; i<inMatrix.Count; i++)
        {
            var curColRes = inMatrix[i];
            for (int j=0; j<curColRes.Count; j++)
            {
                matrix[i, j] = curColRes[j].ToLower();
            }
        }
        Globals.Instance.SetResultMatrix(matrix);
    }

    /// <summary>
    /// Writes in place into the existing global matrix without lowercasing. Cells the input does
    /// not cover keep the previous spin's values.
    /// </summary>
    void SetNumberResultMatrix(List<List<string>> inMatrix)
    {
        for (int i = 0; i < inMatrix.Count; i++)
        {
            var curColRes = inMatrix[i];
            for (int j = 0; j < curColRes.Count; j++)
            {
                Globals.Instance.NumberResultMatrix[i, j] = curColRes[j];
            }
        }
    }

    /// <summary>
    /// Loads a saved reply from a local config file and sets CurSpin, CurCost and both matrices as
    /// the server callback does, but leaves bGetResult and WinChips unchanged.
    /// </summary>
    void FakeData()
    {
        var sr = FileManager.OpenReadFileInEditor("Configs/LightningLinkBigWheelResult.json");
        spinResponse = JsonHelper.DeserializeObject<LLSpinResponse>(sr.ReadToEnd());
        CurSpin = spinResponse.firstSpin;
        CurCost = spinResponse.cost;

        SetResultMatrix(CurSpin.firstSpinResult.matrix);
        SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
    }

    /// <summary>
    /// Each cycle restarts every column's roll and then waits fTime. The exit test runs only after
    /// the wait, so a stop request can take up to fTime to take effect.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {//Rotating
        while (true)
        {
            //将符号转动起来
            for (int i = 0; i < totalLine; i++)
            {
                lineList[i].StartRollCell();
            }
            yield return new WaitForSeconds(fTime);

            // Both flags are needed: the reply must have arrived and a stop must have been
            // requested, either by the player or by the Update watchdog.
            if (bGetResult && bStopSpinWhenRoll)
            {
                PlayResultAnimation();
                break;
            }
        }
    }
    void DoRoll()
    {
        DoExpectWinRoll();
    }
    /// <summary>
    /// Final roll onto the result. Column i rolls base + i × delta steps, so with a base of b
    /// column 4 rolls b + 32 and the columns stop left to right.
    /// </summary>
    void DoExpectWinRoll()
    {
        int baseRollTimes = GameDefines.ResultCellNumPerLine;
        int deltaRollTimes = 8;

        // A forced stop outside free spins removes the stagger, so every column rolls only the
        // base count.
        if (bIsForceToStop && !isInFreespin)
        {
            deltaRollTimes = 0;
        }
        // These arrays hold five entries, so the loop below needs totalLine to be at most five.
        int[] rollTimes = new int[5] { baseRollTimes, baseRollTimes, baseRollTimes, baseRollTimes, baseRollTimes };
        //计算每列的滚动次数
        for (int i = 0; i < totalLine; i++)
        {
            rollTimes[i] = baseRollTimes + i * deltaRollTimes;
        }

        float[] rollDelayTime = new float[5]
        {
            GameDefines.RepeatTime,
            GameDefines.RepeatTime,
            GameDefines.RepeatTime,
            GameDefines.RepeatTime,
            GameDefines.RepeatTime,
        };
        float[] moveTime = new float[5]
        {
            GameDefines.TheLastMoveTime,
            GameDefines.TheLastMoveTime,
            GameDefines.TheLastMoveTime,
            GameDefines.TheLastMoveTime,
            GameDefines.TheLastMoveTime,
        };

        // In this state Spin has no branch, so presses are ignored until the win display starts.
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        for (int i = 0; i < totalLine; i++)
        {
            StartCoroutine(lineList[i].RollWheel(rollTimes[i], rollDelayTime[i], moveTime[i]));
        }
    }

    /// <summary>
    /// Resets every column, which clears lightning left from the previous spin or respin.
    /// </summary>
    void HideLightningEffect()
    {
        for (int i=0; i<lineList.Length; i++)
        {
            lineList[i].Reset();
        }
    }

    /// <summary>
    /// Plays the stop click when a wheel has one step left.
    /// </summary>
    private void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(this.StopSoundClip, false);
        }
    }

    /// <summary>
    /// Type 10 on the big wheel plays the third scatter sound at once, and the BALLx2 type shows
    /// its lightning.
    /// </summary>
    private void OnBigWheelEnd(SlotWheelBase wheel)
    {
        var tile = (wheel as BigSlotWheel).GetTileByIndex(0);
        if (tile.GetTileType() == 10)
        {
            (tile as BigSlotTile).ShowBonusEffect(true);
            AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2], false);
        }
        else if (tile.GetTileType() == (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2)
        {
            (tile as BigSlotTile).ShowLightningEffect(true);
        }
    }

    /// <summary>
    /// Shows the column's lightning, counts bonus tiles (type 10) in the visible rows of columns 1
    /// and up, and triggers OnAllWheelEnd when the last column stops.
    /// </summary>
    private void OnWheelEnd(SlotWheelBase wheel)
    {
        //wheel end
        var stoppedWheel = wheel as SlotWheel_LightningLink2;
        stoppedWheel.CheckAndShowLightningEffect(true);
        var wheelIndex = stoppedWheel.Index;
        if (wheelIndex >= 1)
        {
            for (int i=0; i<GameDefines.MaxShowCellsPerLine; i++)
            {
                var tile = lineList[wheelIndex].GetTileByIndex(i) as SlotTile_LightningLink2;
                // Scatter sounds rise with earlier hits. For example, hits in columns 1, 2 and 3
                // play sounds 0, 1 and 2, but a column 2 hit with no earlier hit plays nothing and
                // is still counted.
                if (tile.GetTileType() == 10)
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

        // The win display depends on the last column stopping no earlier than the others, which
        // the stagger in DoExpectWinRoll gives.
        if (wheelIndex == (totalLine - 1))
        {
            OnAllWheelEnd();
        }

    }

    /// <summary>
    /// Same stop click as OnWheelMoveTimesLeft, for the small wheels inside tiles.
    /// </summary>
    private void OnSubWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(this.StopSoundClip, false);
        }
    }

    /// <summary>
    /// A sub-wheel that lands on BALLx2 plays the ball stop sound.
    /// </summary>
    private void OnSubWheelEnd(SlotTileBase hitTile)
    {
        if (hitTile.GetTileType() == (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2)
        {
            AudioManager.Instance.PlaySoundEffect(RespinBallStopSC, false);
        }
    }

    /// <summary>
    /// Shows line wins, waits for the longer of the line display and the win effect, then clears
    /// them and checks for free spins and respins. With no line wins the timer is registered with
    /// zero delay.
    /// </summary>
    void OnAllWheelEnd()
    {
        float showWinEffectTime = 0;

        // 展示win lines
        if (CurSpin.firstSpinResult.lineWins.Count > 0)
        {
            float showWinLinesTime = ShowWinLines(CurSpin.firstSpinResult.lineWins);

            long lineWinChips = CurSpin.firstSpinResult.chips;
            CurWinNumber += lineWinChips;
            float showLineWinEffectTime = ShowWinEffectsByWinNumber(lineWinChips);
            // For example, 3 lines outside auto spin take 0.5 + 3 × 0.3 = 1.4 seconds, but a win
            // of 3 times the cost lasts 4 seconds, so the wait is 4 seconds.
            showWinEffectTime += (showWinLinesTime>showLineWinEffectTime? showWinLinesTime : showLineWinEffectTime);
        }

        _showWinEffectTimer = StarUtil.Timer.Register(showWinEffectTime, () =>
        {
            StopWinEffects();
            ClearHighlightResult();
            CheckFreespinAndRespin();
        });
    }

    /// <summary>
    /// Shows progress such as "3/10 SPINS".
    /// </summary>
    void ShowFreespinCount(int count, int totalCount = 0)
    {
        FreespinCount.text = count + "/" + totalCount + " SPINS";
        FreespinCountGroup.gameObject.SetActive(true);
    }

    void HideFreespinCount()
    {
        FreespinCountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Showing sets alpha to 0 and fades it to 1. Hiding fades out first and turns the object off
    /// only when the fade completes.
    /// </summary>
    void ShowFreespinBG(bool bShow, float time)
    {
        if (bShow)
        {
            FreespinBG.gameObject.SetActive(true);
            var curColor = FreespinBG.color;
            curColor.a = 0;
            FreespinBG.color = curColor;
            FreespinBG.DOFade(1, time);
        }
        else
        {
            FreespinBG.DOFade(0, time).OnComplete(()=> 
            {
                FreespinBG.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Each inner list is a column, and a 1 marks a tile whose bonus effect is shown.
    /// </summary>
    private void ShowBonusEffect(List<List<int>> matrix)
    {
        for (int i=0; i<matrix.Count; i++)
        {
            var line = matrix[i];
            for (int j=0; j<line.Count; j++)
            {
                if (line[j] == 1)
                {
                    var tile = lineList[i].GetTileByIndex(j) as SlotTile_LightningLink2;
                    tile.ShowBonusEffect(true);
                }
            }
        }
    }

    /// <summary>
    /// After each spin's line wins, decides what follows, in priority order: a free spin award,
    /// then respins, then the end of this spin. The chain differs depending on whether free spins
    /// are already running.
    /// </summary>
    private void CheckFreespinAndRespin()
    {
        float showWinEffectTime = 0;

        if (!isInFreespin)
        {
            if (CurSpin.freeSpinCount > 0)
            {
                // 第一次Freespin
                ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);

                // First award: the bonus chips are added and shown. After that effect the award
                // message shows for 3 seconds, then the big wheel and background appear, and free
                // spins start 1 second later.
                CurFreespinTotalCount += CurSpin.freeSpinCount;

                long bonusWinNum = CurSpin.firstSpinResult.freespin.chips;
                CurWinNumber += bonusWinNum;
                showWinEffectTime = ShowWinEffectsByWinNumber(bonusWinNum);
                AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);

                _showWinEffectTimer = StarUtil.Timer.Register(showWinEffectTime, () =>
                {
                    StopWinEffects();
                    
                    string txt = CurSpin.freeSpinCount + " Free Spins Awarded!";
                    ShowFreespinMsg(txt, 3);

                    StartCoroutine(DelayAction(3, ()=> 
                    {
                        EnableBigWheel(true);
                        ShowFreespinBG(true, 0.5f);
                        AudioManager.Instance.PlaySoundEffect(FreespinBGSound, true);
                        StartCoroutine(DelayAction(1, () => 
                        {
                            StartFreespin();
                        }));
                    }));
                });


                // Set here, before the timer fires, so later calls and OnRespinEnd already treat
                // the round as a free spin round.
                isInFreespin = true;
            }
            else if (CurSpin.respinResult.respins.Count > 0 )
            {
                StartRespin(CurSpin.respinResult.respins);
            }
            else
            {
                OnFirstspinEnd();
            }

        }
        else
        {
            // An award during free spins adds to the total and waits 2.5 seconds before the next
            // free spin.
            if (CurSpin.freeSpinCount > 0)
            {
                // freespin中又送freespin
                ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);
                string txt = CurSpin.freeSpinCount + " More Free Spins Awarded!";
                showWinEffectTime = 2.5f;
                ShowFreespinMsg(txt, showWinEffectTime);

                CurFreespinTotalCount += CurSpin.freeSpinCount;
                ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);

                StartCoroutine(DelayAction(showWinEffectTime, () =>
                {
                    OnOnceFreeSpinEnd();
                }));
            }
            else if (CurSpin.respinResult.respins.Count > 0)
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
    /// Runs the respin intro on a fixed timeline. The bell plays at 0, the first transition at 1
    /// second, the bell stops at 1.5, the second transition plays at 3, the message shows at 5, the
    /// counter resets to 3 at 7, and the first respin runs at 8.
    /// </summary>
    void StartRespin(List<LLSpinRespin> respins)
    {
        CurRespinIndex = 0;
        CurRespins = respins;

        RespinLineGroup.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
        float time = 0;
        StartCoroutine(DelayAction(1.5f, ()=> 
        {
            AudioManager.Instance.StopSoundEffect(FeatureBellSoundClip);
        }));

        // trigger respin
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

        // trigger respin
        time += 2;
        StartCoroutine(DelayAction(time, () =>
        {
            string txt = "LIGHTNING RESPIN TRIGGERED!";
            ShowFreespinMsg(txt, 2f);
        }));

        time += 2;
        StartCoroutine(DelayAction(time, () => 
        {
            // Every respin sequence starts with the counter at 3.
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
    /// Plays one respin step, or ends the respins once every entry is used. Each step drops its
    /// tiles, waits for the slowest tile, and calls itself again.
    /// </summary>
    void RespinOnce()
    {
        float respinStopTime = 0;
        if (CurRespinIndex < CurRespins.Count)
        {
            AudioManager.Instance.PlaySoundEffect(RespinStartSC, false);
            CurRespinCount--;
            UpdateRespinNum(CurRespinCount);

            var curRespin = CurRespins[CurRespinIndex];
            int activeIndex = 0;
            // dropMatrix and matrix are indexed by column and then row, and their columns must
            // line up with lineList.
            for (int i = 0; i< curRespin.dropMatrix.Count; i++)
            {
                var dropCol = curRespin.dropMatrix[i];
                var showCol = curRespin.matrix[i];
                for (int j=0; j<dropCol.Count; j++)
                {
                    // An empty entry means nothing drops into that cell.
                    if (string.IsNullOrEmpty(dropCol[j])) continue;
                    var wheel = lineList[i];
                    // Each dropped tile starts 10 steps later than the one before, from 20 steps.
                    int rollTimes = 20 + (activeIndex * 10);
                    // The largest time returned across the step's tiles becomes the wait before
                    // the next call.
                    float tileStopTime = wheel.RespinTile(j, Globals.Instance.GetItemIdByName(dropCol[j].ToLower()), showCol[j], rollTimes);
                    if (tileStopTime > respinStopTime) respinStopTime = tileStopTime;
                    activeIndex++;
                }
            }

            CurRespinIndex++;
            // A further respin gets an extra second. If this step's count is above zero, the
            // counter goes back to 3 at that moment and another second is added.
            if (CurRespinIndex < CurRespins.Count)
            {
                respinStopTime += 1f;
                // trigger respin
                if (curRespin.count > 0)
                {
                    StartCoroutine(DelayAction(respinStopTime, () =>
                    {
                        CurRespinCount = 3;
                        UpdateRespinNum(CurRespinCount);
                        TriggerRespin();
                    }));
                    respinStopTime += 1;
                }
            }

            // After the last entry this call finds CurRespinIndex equal to the count and goes to
            // OnRespinEnd. For example, a stop of 2.4 seconds with a reset gives 2.4, 3.4, then
            // the next call at 4.4.
            StartCoroutine(DelayAction(respinStopTime, () => 
            {
                RespinOnce();
            }));
            
        }
        // finished
        else
        {
            OnRespinEnd();
        }
    }

    /// <summary>
    /// Plays the lightning tally, then clears the respin UI, adds the respin total to the spin's
    /// win and shows its effect. After that effect it goes back to the free spin chain or ends the
    /// spin.
    /// </summary>
    void OnRespinEnd()
    {
        float showWinEffectTime = ShowRespinLightningEffect(0.5f);
        HideRespin();

        showWinEffectTime += 0.5f;
        StartCoroutine(DelayAction(showWinEffectTime, () => 
        {
            RespinLineGroup.SetActive(false);

            // 关闭闪电
            lightingAnim.gameObject.SetActive(false);

            // 关闭赢的界面
            RespinWinBox.SetActive(false);

            // 关闭闪电后隐藏wheel
            for (int i = 0; i < lineList.Length; i++)
            {
                lineList[i].HideAllSubWheel();
            }

            // 计算共赢取的钱数
            CurWinNumber += RespinWinNumber;

            // The win tier is chosen from the respin total alone, while the label counts up to the
            // whole CurWinNumber.
            float winTime = ShowWinEffectsByWinNumber(RespinWinNumber);

            _showWinEffectTimer = StarUtil.Timer.Register(winTime, () =>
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
    /// Plays the next entry of freeSpins: it loads the spin's matrices, updates the counter and
    /// rolls with the big wheel. Once the list is used up it ends free spins.
    /// </summary>
    void StartFreespin()
    {
        if (isInFreespin && CurFreespinIndex < spinResponse.freeSpins.Count)
        {
            CurSpin = spinResponse.freeSpins[CurFreespinIndex];
            SetResultMatrix(CurSpin.firstSpinResult.matrix);
            SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);

            ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);
            // The bonus count starts again for each free spin.
            CurHitBonusNum = 0;
            QuickRollWithBigWheel(1.5f);
        }
        // freespin结束
        else
        {
            OnFreespinEnd();
        }
    }

    /// <summary>
    /// Waits one second between free spins, then moves the index on.
    /// </summary>
    void OnOnceFreeSpinEnd()
    {
        StartCoroutine(DelayAction(1, () =>
        {
            CurFreespinIndex++;
            StartFreespin();
        }));
    }

    void OnFirstspinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// Restores the normal reels, shows the free spin total for 2.5 seconds, then fades the
    /// background and music, and ends the spin at 3.5 seconds.
    /// </summary>
    void OnFreespinEnd()
    {
        EnableBigWheel(false);
        HideFreespinCount();

        // Free spin winnings are the whole reply's chips minus the first spin's. For example,
        // 12,000 - 2,000 shows "10,000".
        var totalFreespinWin = spinResponse.fchips - spinResponse.firstSpin.chips;
        string txt = "Free Spins Total Win:" + totalFreespinWin.ToString("#,##0") + "!";
        ShowFreespinMsg(txt, 2.5f);
        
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
    /// Applies the server's player data and waits before finishing. A win waits 0.5 seconds and
    /// auto spin adds 0.5 more, so a win in auto spin finishes after 1 second.
    /// </summary>
    private void OnSpinEnd()
    {
        float showEffectTime = 0;
        float spinShowResultTime = 0;

        if (bWinGame)
        {
            showEffectTime = 0.5f;
        }
        if (IsInState("AutoSpin"))
        {
            spinShowResultTime = showEffectTime + 0.5f;
        }
        else
        {
            spinShowResultTime = showEffectTime;
        }

        StopSpinSound();
        // The chip counter animates over the same showEffectTime, and that time is 0 when nothing
        // was won.
        ShowSpinResult(showEffectTime);

        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);

        DelayShowEffectCoroutine = StartCoroutine(DelayAction(spinShowResultTime, () =>
        {
            OnShowEffectEnd();
        }));
    }
    /// <summary>
    /// Unlocks the bet and home buttons and hands control back to the current state. A win of 15
    /// times the cost or more may first open the big win wheel or a rating prompt, either of which
    /// stops auto spin.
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
        if (CurWinType == WinType.WT_15X_MORE)
        {
            // Random.Range(0, 100) gives 0 to 99, so a chance value of 30 opens the wheel on 30 of
            // 100 rolls.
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

        // Last step of every spin, so auto spin can start the next spin from here.
        GetCurState().OnSpinEnd();
    }
    /// <summary>
    /// Reads the raw reply stored by the server callback and applies its user, challenge and level
    /// data. It does nothing if no reply has arrived yet.
    /// </summary>
    private void ShowSpinResult(float time)
    {
        if (spinResultData != null)
        {
            var spinResult = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
            var user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            var expAndLevelAndBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

            // WinChips was reset to 0 before the request, so the chip count is animated only for a
            // win, up to the server copy's chips.
            if (WinChips > 0)
            {
                PlayerDataManager.Instance.UpdatePlayerChipsText(user.player.chips, true, time, false);
            }

            // Stores the server's user record, so later balance checks in Spin use the balance
            // after this spin.
            UserController.Instance.UpdateUser(user);

            if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                var challengeResult = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);
                challengeManager.UpdateChallenge(challengeResult);
            }

            PlayerDataManager.Instance.UpdateLevelBarProgress();

            PlayerDataManager.Instance.ShowLevelUpWindow(expAndLevelAndBonus);
        }
    }
    //清除赢的结果
    void ClearHighlightResult()
    {

        // Stops the line cycling first, so no new lines are drawn after the existing ones are
        // destroyed.
        if (WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }

        ClearWinLines();
    }
    void ClearWinLines()
    {
        for (int i = 0; i < winLines.Count; i++)
        {
            VectorLine curLine = winLines[i];
            // Destroy takes the line by ref, so the local copy is passed and the list is emptied
            // afterwards.
            VectorLine.Destroy(ref curLine);
        }
        winLines.Clear();
    }

    Color GetLineRandomColor()
    {
        return LineColorGradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
    }

    /// <summary>
    /// Starts the looping highlight and returns how long callers should wait. Auto spin waits only
    /// for the combined view, and manual play also waits for each line shown alone.
    /// </summary>
    float ShowWinLines(List<LLLineWin> winLines)
    {
        WinLinesHighlightCoroutine = StartCoroutine(ShowWinLineHighlight(winLines));

        float totalTime = showAllLinesTime;
        if (!IsInState("AutoSpin"))
        {
            totalTime = totalTime + showPerItemTime * winLines.Count;
        }
        return totalTime;
    }
    /// <summary>
    /// Builds per-line display data, then cycles forever until ClearHighlightResult stops it: all
    /// lines together for 0.5 seconds, then each line alone for 0.3 seconds.
    /// </summary>
    IEnumerator ShowWinLineHighlight(List<LLLineWin> winLines)
    {
        IList<WinLineData> winLineDatas = new List<WinLineData>();
        for (int i=0; i<winLines.Count; i++)
        {
            var llLineWin = winLines[i];
            // The last entry is the count of winning tiles, and the earlier entries are row
            // indices per column. For example, [1,1,0,2,1,3] frames the first three columns.
            var winItemCount = llLineWin.line[llLineWin.line.Count - 1];
            var winLineData = new WinLineData();
            for (int j=0; j<llLineWin.line.Count-1; j++)
            {
                if (j < winItemCount)
                {
                    winLineData.FrameDatas[j] = true;
                }
                winLineData.IndexDatas[j] = llLineWin.line[j];
            }
            winLineDatas.Add(winLineData);
        }
        while (true)
        {
            for (int i = 0; i < winLineDatas.Count; i++)
            {
                WinLineData wld = winLineDatas[i];
                DisplayOneLineResult(ref wld);
            }
            yield return new WaitForSeconds(showAllLinesTime);
            ClearWinLines();

            for (int i = 0; i < winLineDatas.Count; i++)
            {
                WinLineData wld = winLineDatas[i];
                DisplayOneLineResult(ref wld);
                yield return new WaitForSeconds(showPerItemTime);

                ClearWinLines();
            }
        }
    }
    /// <summary>
    /// Builds one win line as point pairs through each column's tile, cutting at tile frame edges
    /// where the tile is framed, adds the frame outlines, and draws it in the line's colour.
    /// </summary>
    void DisplayOneLineResult(ref WinLineData wld)
    {//设置获奖的线条
        List<Vector3> linePntList = new List<Vector3>();

        //for cur Line init color
        if(!wld.HasSetColor)
        {
            wld.LineColor = GetLineRandomColor();
            wld.HasSetColor = true;
        }

        SlotTile_LightningLink2 curItem = null;
        SlotTile_LightningLink2 prevItem = null;
        // Column 0 only sets prevItem. Each later column adds the segment from the previous tile
        // to this one.
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            int curRowIndex = wld.IndexDatas[i];
            curItem = lineList[i].GetTileByIndex(curRowIndex) as SlotTile_LightningLink2;

            if (i > 0)
            {
                // Higher row indices are lower on screen. When the row stays the same or moves up,
                // the line leaves the previous frame through its top edge or else its right edge,
                // and enters this frame through its bottom edge or else its left edge.
                int prevRowIndex = wld.IndexDatas[i - 1];

                // 顯示0-1, 1-2, 3-4 的情況
                if (curRowIndex <= prevRowIndex)
                {
                    // prev item
                    if (wld.FrameDatas[i - 1])
                    {
                        Vector3 intersectPoint;

                        if(UtilityFunctions.LineIntersectionPoint3D(
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft), 
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight), 
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), 
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                        else if(UtilityFunctions.LineIntersectionPoint3D(
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight), 
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight), 
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), 
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                    }
                    else
                    {
                        linePntList.Add(prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
                    }

                    // cur item
                    if (wld.FrameDatas[i])
                    {
                        Vector3 intersectPoint;
                        if (UtilityFunctions.LineIntersectionPoint3D(
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                    }
                    else
                    {
                        linePntList.Add(curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
                        // On the last column an extra pair from the middle to the right anchor
                        // draws a tail past the final unframed tile.
                        if (i == GameDefines.MaxLineNum-1)
                        {
                            linePntList.Add(curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
                            linePntList.Add(curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Right));
                        }
                    }
                }
                // 顯示 2-1, 4-3 的情況
                else if (curRowIndex > prevRowIndex)
                {
                    // prev item
                    if (wld.FrameDatas[i - 1])
                    {
                        // Moving down, the line leaves the previous frame through its bottom edge
                        // or else its right edge, and enters through the top edge or else the left
                        // edge.
                        Vector3 intersectPoint;
                        if (UtilityFunctions.LineIntersectionPoint3D(
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                    }
                    else
                    {
                        linePntList.Add(prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
                    }
                    // cur item
                    if (wld.FrameDatas[i])
                    {
                        Vector3 intersectPoint;
                        if (UtilityFunctions.LineIntersectionPoint3D(
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
                        prevItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
                        out intersectPoint)
                        )
                        {
                            linePntList.Add(intersectPoint);
                        }
                    }
                    else
                    {
                        linePntList.Add(curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
                        if (i == GameDefines.MaxLineNum-1)
                        {
                            linePntList.Add(curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
                            linePntList.Add(curItem.GetAnchorPos(SlotTileBase.TileAnchorType.Right));
                        }
                    }
                }
            }

            // Frame outline points are appended after the connecting segment.
            if (wld.FrameDatas[i])
            {
                linePntList.AddRange(curItem.GetFrameVectors(lineWidth));
            }

            prevItem = curItem;
        }

        //init vector
        VectorLine result = new VectorLine("winLine", linePntList, null, lineWidth, LineType.Discrete);
        result.SetColor(wld.LineColor);
        result.Draw();
        winLines.Add(result);
    }

    /// <summary>
    /// Shows the counter panel, which is the parent of the number text, and plays the reset effect
    /// and sound.
    /// </summary>
    void TriggerRespin()
    {
        RespinNumText.transform.parent.gameObject.SetActive(true);
        RespinEffect.gameObject.SetActive(true);
        RespinEffect.Play();
        AudioManager.Instance.PlaySoundEffect(ResetToThreeSC, false);
    }

    void HideRespin()
    {
        RespinNumText.transform.parent.gameObject.SetActive(false);
    }

    void UpdateRespinNum(int num)
    {
        RespinNumText.text = "" + num;
    }

    /// <summary>
    /// Shows the message for time seconds, then fades it out over 0.5 seconds.
    /// </summary>
    void ShowFreespinMsg(string msg, float time)
    {
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);

        StartCoroutine(DelayAction(time, ()=> 
        {
            FreespinMsgTextPro.DOFade(0, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    /// <summary>
    /// Restores full alpha after the fade, so the next message is visible when shown.
    /// </summary>
    void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);
        var color = FreespinMsgTextPro.color;
        color.a = 1;
        FreespinMsgTextPro.color = color;
    }

    /// <summary>
    /// Aims and stretches the lightning sprite from its own position to the target tile, then plays
    /// it over time seconds.
    /// </summary>
    void LightningTo(int wheelIdx, int rowIdx, float time)
    {
        Vector3 lightStartPos =  LightingObj.GetComponent<RectTransform>().position;
        lightningStartPos = lightStartPos;

        // The distance to column 2 row 2 serves as scale 1. For example, 300 to that tile and 450
        // to the target gives a scale of 1.5.
        SlotTile_LightningLink2 curTile = lineList[2].GetTileByIndex(2) as SlotTile_LightningLink2;
        Vector3 middlePos = curTile.GetComponent<RectTransform>().position;
        float standDis = Vector3.Distance(lightStartPos, middlePos);

        curTile = lineList[wheelIdx].GetTileByIndex(rowIdx) as SlotTile_LightningLink2;
        Vector3 endPos = curTile.GetComponent<RectTransform>().position;
        // Keeps the target in the sprite's plane, so the rotation is only within the screen.
        endPos.z = lightStartPos.z;
        lightningEndPos = endPos;

        float curDis = Vector3.Distance(lightStartPos, endPos);

        Vector3 dir = (endPos - lightStartPos).normalized;
        // The sprite's art is taken to point down, so Vector3.down is turned onto the direction to
        // the target.
        Quaternion rotation = Quaternion.FromToRotation(Vector3.down, dir);
        float scale = curDis / standDis;

        LightingObj.transform.rotation = rotation;
        LightingObj.transform.localScale = Vector3.one * scale;

        lightingAnim.gameObject.SetActive(true);
        lightingAnim.SetFrameTime(time);
        lightingAnim.Play();
    }

    /// <summary>
    /// Strikes each winning cell in column then row order and schedules the tally for each. It
    /// returns the total time needed, or 0 when there is no win map.
    /// </summary>
    float ShowRespinLightningEffect(float intervalTime)
    {
        int orderCount = 0;
        float showWinNumTime = 0.5f;
        float lightningDelay = 0;
        float respinShowResultTime = 0;
        RespinWinNumber = 0;

        RespinWinBox.gameObject.SetActive(true);

        if (CurSpin.respinResult.winMap == null || CurSpin.respinResult.winMap.Count == 0)
        {
            return 0;
        }

        var map = CurSpin.respinResult.winMap;

        for (int wheelIdx=0; wheelIdx<lineList.Length; wheelIdx++)
        {
            for (int rowIdx=0; rowIdx<GameDefines.MaxShowCellsPerLine; rowIdx++)
            {
                // Copies of the loop variables, because lambdas capture the variable itself and
                // would otherwise all see the final values.
                int curWheelIdx = wheelIdx;
                int curRowIdx = rowIdx;
                SlotTile_LightningLink2 tile = lineList[wheelIdx].GetTileByIndex(rowIdx) as SlotTile_LightningLink2;
                if(map[curWheelIdx][curRowIdx] > 0)
                {
                    // Bolt k fires at k × (interval + 0.5). With an interval of 0.5, bolts fire at
                    // 0, 1 and 2, values are added at 0.5, 1.5 and 2.5, and the method returns
                    // 3.0.
                    lightningDelay = (intervalTime + (showWinNumTime)) * orderCount;
                    StartCoroutine(DelayAction(lightningDelay, () =>
                    {
                        LightningTo(curWheelIdx, curRowIdx, intervalTime);
                    }));

                    respinShowResultTime = intervalTime + lightningDelay;

                    StartCoroutine(DelayShowLightningEffect(respinShowResultTime, map[curWheelIdx][curRowIdx], tile, orderCount));

                    orderCount++;
                }
            }
        }

        return respinShowResultTime + intervalTime;
    }

    /// <summary>
    /// After delayTime seconds, adds the cell's value to the running total, punches the matching
    /// jackpot panel if the tile holds a jackpot name, and plays a random lightning sound.
    /// </summary>
    IEnumerator DelayShowLightningEffect(float delayTime, long winNum, SlotTile_LightningLink2 tile, int orderIndex)
    {
        yield return new WaitForSeconds(delayTime);

        RespinWinNumber += winNum;
        SetRespinWinNumber(RespinWinNumber);
        var jt = GetJackpotTypeByNumberStr(tile.RespinTargetNumStr);
        if (jt != JackpotType.JT_NONE)
        {
            HighlightJackpot(jt);
        }
        int soundIdx = UnityEngine.Random.Range(0, LightningSoundClipArray.Length);
        AudioManager.Instance.PlaySoundEffect(LightningSoundClipArray[soundIdx], false);
    }

    void SetRespinWinNumber(long number)
    {
        RespinWinNumberText.text = "" + number;
    }
    /// <summary>
    /// Case-insensitive match on the four jackpot names. Any other string gives JT_NONE.
    /// </summary>
    JackpotType GetJackpotTypeByNumberStr(string numberStr)
    {
        if (numberStr.ToUpper().Equals("MINI"))
        {
            return JackpotType.JT_MINI;
        }
        if (numberStr.ToUpper().Equals("MAJOR"))
        {
            return JackpotType.JT_MAJOR;
        }
        if (numberStr.ToUpper().Equals("MINOR"))
        {
            return JackpotType.JT_MINOR;
        }
        if (numberStr.ToUpper().Equals("GRAND"))
        {
            return JackpotType.JT_GRAND;
        }

        return JackpotType.JT_NONE;
    }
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
            case JackpotType.JT_GRAND:
                curTrans = MegaNumberText.transform.parent;
                break;
            default:
                break;
        }

        if (curTrans != null)
        {
            // Punches the panel scale by 0.5 over 0.5 seconds, with 6 vibrations and 10
            // elasticity.
            curTrans.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 6, 10f);
        }
    }

    void ShowRespinWinEffect(float time)
    {
        PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], time, RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
        FallDownCoinEffect.StartToFall();
    }

    /// <summary>
    /// Picks a tier from win divided by cost, plays that tier's rolling sound, popup and coins, and
    /// counts the win label up. It returns the tier's duration, which callers wait before moving
    /// on.
    /// </summary>
    float ShowWinEffectsByWinNumber(long winNum)
    {
        // Done in double precision. For example, 7,500 won at a cost of 1,000 gives 7.5, which is
        // WT_6X_9X and lasts 10 seconds.
        float multiplier = (float)((double)winNum / CurCost);

        WinType wt = GetWinTypeBy(multiplier);

        //每种winType的Roll声和停止时候的声音都不一样
        int winSoundIdx = 0;
        int winStopSoundIdx = 0;
        float time = WinSoundPlayTime[(int)wt];
        switch (wt)
        {
            case WinType.WT_NOWIN:
                break;
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING1;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                // Only wins of 5 times the cost or more show the popup and the coin fall.
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, time, "#,##0", null);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_15X_MORE:
                winSoundIdx = (int)RollingSoundType.RST_ROLLING3;
                winStopSoundIdx = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, time, "#,##0", null);
                FallDownCoinEffect.StartToFall();
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        // Counts up to CurWinNumber, so callers add the new amount before calling.
        SetWin(CurWinNumber, time);
        // Lowers the free spin music while the win plays. StopWinEffects restores it.
        AudioManager.Instance.SetSoundVolume(FreespinBGSound, 0.1f);
        PlaySoundWhileTime(RollingSoundClipArray[winSoundIdx], time, RollingSoundClipArray[winStopSoundIdx]);

        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;


        // The progressive display uses the whole reply's WinChips rather than winNum and hides the
        // ordinary popup.
        if (bWinProgressive && jackpotManager != null)
        {
            //hide winbox click
            winPopupbox.SetActive(false);
            //show jackpot effect
            jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)wt]);
        }

        return time;
    }

    /// <summary>
    /// Undoes everything ShowWinEffectsByWinNumber starts.
    /// </summary>
    public void StopWinEffects()
    {
        AudioManager.Instance.SetSoundVolume(FreespinBGSound, 1f);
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
            {
                item.Play();
            }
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
    /// The spin button action depends on CurSpinState. In idle it starts a paid spin when the
    /// balance covers the bet, otherwise it stops auto spin and opens the out of credit window.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == LightningLink2.SpinStateType.SST_IDLE)
        {
            // Cleared before sending, so the roll cannot stop on the previous spin's result.
            bGetResult = false;
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = "" + 0;
                winPopupLabel.text = "" + 0;
                // Shows the balance minus the bet at once. The server's balance replaces it in
                // ShowSpinResult.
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
        else if (CurSpinState == LightningLink2.SpinStateType.SST_ROLLING)
        {
            bIsForceToStop = true;
            // 通知立即停止滚动
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if (jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }

            // Fires the pending callback now, so the next step of the chain starts without
            // waiting.
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
        }
    }

    public void StartToStopRolling()
    {
        // InfiniteRoll ends on its next check if the reply has arrived, and the spin button is
        // disabled until then.
        bStopSpinWhenRoll = true;
        // 取消spin鍵
        SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_DISABLE);
    }

    void PlayResultAnimation()
    {
        DoRoll();
    }


    WinType GetWinTypeBy(float winTimes)
    {
        WinType wt;
        // Each band's lower bound is inclusive: 4.0 gives WT_4X_5X, 15 gives WT_15X_MORE, and 0 or
        // less gives WT_NOWIN.
        if (winTimes <= 0)
        {
            wt = WinType.WT_NOWIN;
        }
        else if (winTimes < 1)
        {
            wt = WinType.WT_LE_1X;
        }
        else if (winTimes < 2)
        {
            wt = WinType.WT_1X_2X;
        }
        else if (winTimes < 4)
        {
            wt = WinType.WT_2X_4X;
        }
        else if (winTimes < 5)
        {
            wt = WinType.WT_4X_5X;
        }
        else if (winTimes < 6)
        {
            wt = WinType.WT_5X_6X;
        }
        else if (winTimes < 9)
        {
            wt = WinType.WT_6X_9X;
        }
        else if (winTimes < 12)
        {
            wt = WinType.WT_9X_12X;
        }
        else if (winTimes < 15)
        {
            wt = WinType.WT_12X_15X;
        }
        else
        {
            wt = WinType.WT_15X_MORE;
        }

        return wt;
    }

    private void DoRemoteSpin()
    {
        RunLightningLink();
    }

    /// <summary>
    /// Sends the spin request. The callback stores the reply, sets the result matrices, marks the
    /// result as arrived and records the win flags.
    /// </summary>
    public void RunLightningLink()
    {
		JsonObject data = new JsonObject();
        data ["slotId"] = SlotID;
        // The bet per line is the total divided by 50, in integers. For example, 5,000 gives 100
        // and any remainder is dropped.
        data ["betPerLine"] = mTotalBetAmount / 50;
        data ["betLines"] = 50;
        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            data["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);

        string[,] matrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        // Stays 0 until the reply arrives.
        WinChips = 0;
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, data, (result) =>
        {
            var spinResult = JsonHelper.DeserializeObject<LLSpinResponse>((JsonObject)result["result"]);
            spinResultData = result;
            spinResponse = spinResult;
            CurSpin = spinResponse.firstSpin;

            SetResultMatrix(CurSpin.firstSpinResult.matrix);
            SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);

            bGetResult = true;
            

            // fchips covers the first spin and any free spins, so the tier reflects the whole
            // reply.
            WinChips = spinResult.fchips;
            CurCost = spinResult.cost;
            float times = ((float)spinResult.fchips / (float)spinResult.cost);
            CurWinType = GetWinTypeBy(times);

            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }

            if (spinResult.winProgressive)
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
    /// Plays the spin click and then runs Spin for the current state.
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
    /// The state handles the press before the pressed flag is set.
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
    /// Loops audio for fTime seconds, then stops it and plays endSound once. The entry is recorded
    /// so StopDelaySound can cut it short. A time of 0 plays nothing, not even endSound.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        if (fTime == 0)
        {
            return;
        }

        DelaySoundData delaySoundData;
        delaySoundData = new DelaySoundData();
        delaySoundData.PlayingSound = audio;
        delaySoundData.EndSound = endSound;

        // 播放音效
        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }
        // 声明一个延时停止消灭的协同
        delaySoundData.CoroutineHandler = DelayAction(fTime, () =>
        {
            AudioManager.Instance.StopSoundEffect(audio);
            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound, false);
            }
        });

        // 启动协同
        StartCoroutine(delaySoundData.CoroutineHandler);
        // The stored handler is the same enumerator passed to StartCoroutine, which lets it be
        // stopped later.
        DelaySounds.Add(delaySoundData);
    }

    /// <summary>
    /// Stops the current clip and loops the next one. For example, with three clips index 2 moves
    /// to 0.
    /// </summary>
    public void PlaySpinSound()
    {
        //播放下一个音效，备份的音效用来给实时播放的音效停止用
        if (nCurSpinSoundIndex >= 0 && nCurSpinSoundIndex < SpinSoundClipArray.Length)
        {
            // 先停止之前播放的声音
            AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);
            nCurSpinSoundIndex = (nCurSpinSoundIndex + 1) % SpinSoundClipArray.Length;
            //播放声音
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
    /// Cuts a timed sound short: it cancels its pending stop and plays its end sound at once. Clips
    /// are matched by name and only while the clip is still playing.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        if (audio == null)
        {
            return;
        }

        for (int i = 0; i < DelaySounds.Count; i++)
        {
            DelaySoundData dsd = DelaySounds[i];
			if (dsd.PlayingSound.name == audio.name && AudioManager.Instance.IsPlaying(audio))
            {
					// 停止协同
					if (dsd.CoroutineHandler != null)
					{
						StopCoroutine(dsd.CoroutineHandler);
						dsd.CoroutineHandler = null;
					}
					AudioManager.Instance.StopSoundEffect(audio);
					AudioManager.Instance.PlaySoundEffect(dsd.EndSound, false);
					// 删除
					DelaySounds.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Cuts every rolling sound short, so each one that is playing gets its end sound now.
    /// </summary>
    public void StopAllRollingSounds()
    {
        // 停止所有转时出现的声音
        foreach (AudioClip audio in RollingSoundClipArray)
        {
            StopDelaySound(audio);
        }
    }

    /// <summary>
    /// Greys out and locks the button while disabled, and restores white and interaction when
    /// enabled.
    /// </summary>
    private void SetBetUpButtonActive(bool enable)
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

    private void SetBetDownButtonActive(bool enable)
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
    /// Runs the rolling watchdog, ticks the current state, and handles the Escape and T keys.
    /// </summary>
    void Update()
    {

        //发送网络请求获取结果的极端情况处理
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            // For example, a reply at 0.4 seconds stops the reels just after 1 second, and a reply
            // at 2.3 seconds stops them on the first frame after it arrives.
            if (fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult)
                {
                    StartToStopRolling();
                    fCurRollTime = 0;
                }
                else if (fCurRollTime > MaxWaitStopTime)
                {
                    // The counter resets after the error, so the message repeats every 30 seconds
                    // while the reels keep rolling with no reply.
                    Debug.Log("Time out: no response");
                    fCurRollTime = 0;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }

        // The state machine is ticked every frame regardless of CurSpinState.
        GetCurState().Update(Time.deltaTime);

        // Escape goes back to the lobby only when idle.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }

        // Pressing T rolls the big wheel 30 steps toward the BALLx2 type with an empty number
        // string.
        if (Input.GetKeyUp(KeyCode.T))
        {
            BigSW.StartRollWheel((int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2, "", 30);
        }

        // Draws the last lightning path in the scene view.
        Debug.DrawLine(lightningStartPos, lightningEndPos, Color.green);
    }
}
