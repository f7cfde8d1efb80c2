/*
 * Drives one slot machine scene. It builds the reels at startup, sends each spin to the server,
 * keeps the reels rolling until the reply has arrived and a stop is requested, then stops them in
 * a staggered way and plays win highlights, sounds and lights whose length depends on the win
 * tier. A spin runs through Spin, which calls RunQuickHit to send the request; the request's
 * callback fills spinResult, WinChips, CurWinType, bWinGame, quickHitNum and bGetResult. Spin then
 * calls StartRoll, which starts InfiniteRoll. Once Update sees the result it calls
 * StartToStopRolling, and InfiniteRoll then calls DoExpectWinRoll. When the wheel with Index 4
 * ends, OnExpectWinWheelFifthEnd shows the result and, after a delay, calls OnShowEffectEnd, which
 * hands control back to the named state machine. CurSpinState is shared by Spin, Update and the
 * callbacks, and it decides what a spin press does at each moment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine.UI;
using SimpleJson;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;

public class QuickHit : SlotMachine
{
    /// <summary>
    /// InitArena recomputes this from the anchor positions and logs it, but the reel layout uses
    /// the prefab's ShapeWidth and ShapeHeight.
    /// </summary>
    Vector3 cellSize = new Vector3(1.6f,1f,1f);
    public float LineSepratorSpace = 0.2f;

    private Transform[] lines = null;
    public SlotTile_QuickHit[] items = null;

    /////////////White Light Effect 
    public ImageAnimator[] WhiteLightEffectArray;
    /////////////Machine Light Effect
    public ImageAnimator[] MachineLightEffectArray;
    /////////////BigWin Light Effect
    public ImageAnimator[] BigWinLightEffectArray;

    public HighLightSlotTile[] HighLightItems;
    
    public GameObject HighLightMask = null;
    
    public bool isAuto = false;

    Vector3 cellScale = new Vector3(1f,1f,1f);
    public float TileSepratorSpace = 5f;

    //Sound
    private int nCurSpinSoundIndex = 0;
    public AudioClip[] SpinSoundClipArray = null;
    public AudioClip[] RollingSoundClipArray = null; 
    public AudioClip[] BonusSoundClipArray = null;

    public AudioClip ReelAnticipationSoundClip = null;

    /// <summary>
    /// Indexes into RollingSoundClipArray, so that array must hold four clips in this order: each
    /// looping sound is followed by the clip played when it ends.
    /// </summary>
    enum RollingSoundType
    {
        RST_ROLLING1 =0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,

        RST_NUM

    }

    /// <summary>
    /// One timed looping sound: the coroutine stops PlayingSound after a delay and then plays
    /// EndSound; StopDelaySound can end it early.
    /// </summary>
    struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    }

    /// <summary>
    /// PlaySoundWhileTime adds entries, StopDelaySound removes the first match, and StartRoll
    /// empties the list after StopAllEffect has already stopped the rolling sounds.
    /// </summary>
    IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();
    
    public Transform FXCamera;
    public GameObject HightlightLinePre;
    public IList<HighlightLine> highlightLines = new List<HighlightLine>();

    private SlotWheel_QuickHit[] lineList = null;
    [HideInInspector]
    public int totalLine = 0;
    private int totalCell = 0;

    /// <summary>
    /// Set to false by Spin before the request and to true inside the server callback; Update and
    /// InfiniteRoll both wait on it.
    /// </summary>
    bool bGetResult = false;
    /// <summary>
    /// Set by StartToStopRolling and cleared in OnShowEffectEnd; InfiniteRoll only leaves its loop
    /// when this and bGetResult are both true.
    /// </summary>
    bool bStopSpinWhenRoll = false;
    /// <summary>
    /// RunQuickHit resets this to 0 before each request, so the starting value matters only before
    /// the first reply.
    /// </summary>
    long WinChips = 150;
    bool bWinGame = false;
    bool bWinProgressive = false;
    /////////////

    enum SpinStateType
    {
        /// <summary>
        /// A spin moves through these states in order, IDLE, ROLLING, SHOWRESULTROLLING,
        /// BEGINSHOWEFFECT, SHOWEFFCTEND, and InitIdle sets IDLE again. Spin reacts only to IDLE,
        /// ROLLING and BEGINSHOWEFFECT.
        /// </summary>
        SST_IDLE =0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    }

    enum WinType
    {
        /// <summary>
        /// Tier picked in RunQuickHit from the ratio of won chips to cost; each bound is inclusive
        /// on its upper end.
        /// </summary>
        WT_NOWIN =0,
        WT_LE_5X,
        WT_5X_10X,
        WT_10X_15X,
        WT_15X_20X,
        WT_20X_40X,
        WT_40X_MORE,
        /// <summary>
        /// Used only as a count, to size WinSoundPlayTime.
        /// </summary>
        WT_MAXNUM,
    }

    PayTable payTable = null;
    bool bIsShowResultEnd = true;

    [HideInInspector]
    public bool bIsForceToStop = false;
    
    Coroutine RollCoroutine = null;
    Coroutine DelayShowEffectCoroutine = null;

    bool bNeedExpectWin = false;

    /// <summary>
    /// Both flags are cleared at the start of every roll.
    /// </summary>
    [HideInInspector]
    public bool bNeedWheelTwoExpectWin = false, bNeedWheelThreeExpectWin = false;

    [HideInInspector]
    public bool bNeedPlayBonus2 = false;
    [HideInInspector]
    public bool bNeedPlayBonus3 = false;
    public bool NeedPlayBonus2 { get { return bNeedPlayBonus2; } set { bNeedPlayBonus2 = value; } }
    public bool NeedPlayBonus3 { get { return bNeedPlayBonus3; } set { bNeedPlayBonus3 = value; } }

    ExpectWinStrategy expectWinStry;
    ExpectWinStrategyFactory expectWinStryFactory;

    //HighLight Line logic
    Coroutine WinHighlightCoroutine = null;
    Coroutine WinLinesHighlightCoroutine = null;

    
    float fCurRollTime = 0f;

    public IList<VectorLine> winLines = new List<VectorLine>();

    /// <summary>
    /// Has one entry per reel; it is allocated in Start and set back to false before every spin
    /// request.
    /// </summary>
    bool[] ResultHaveBlank;
    SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    WinType CurWinType = WinType.WT_NOWIN;
    SimpleJson.JsonObject spinResult;

    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    int wildIndex = 10;
    /// <summary>
    /// A roll lasts at least this many seconds before Update asks the reels to stop;
    /// MaxWaitStopTime is how long Update waits without a reply before it shows a connection error.
    /// </summary>
    float NormalAutoStopTime = 1f;
    float MaxWaitStopTime = 30f;
    /// <summary>
    /// Seconds of win sound and delay for each tier, filled in Start; WT_NOWIN keeps 0, so a spin
    /// with no win moves on at once.
    /// </summary>
    float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    /// <summary>
    /// Counts scatter cells marked 1 in the reply; StartRoll resets it, and five or more turns on
    /// the white light effect.
    /// </summary>
    private int quickHitNum = 0;
    public List<Text> QuickHitRewardTextList = new List<Text>();
    /// <summary>
    /// Filled by InitBet as 20, 50, 100, 200, 1000, index-aligned with QuickHitRewardTextList,
    /// which must not hold more labels than this list has multiples.
    /// </summary>
    private List<int> QuickHitRewardMulti = new List<int>();
    /// <summary>
    /// Order matters: InitLabels runs InitBet, which sets mTotalBetAmount before the tournament
    /// manager reads it, and ResultHaveBlank must exist before any spin request clears it.
    /// </summary>
    private void Start()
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

        WinSoundPlayTime[(int)WinType.WT_LE_5X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_5X_10X] = 3f;
        WinSoundPlayTime[(int)WinType.WT_10X_15X] = 7f;
        WinSoundPlayTime[(int)WinType.WT_15X_20X] = 10f;
        WinSoundPlayTime[(int)WinType.WT_20X_40X] = 15f;
        WinSoundPlayTime[(int)WinType.WT_40X_MORE] = 18f;

        InitRedDots();

        // Tournament
        tournamentManager.InitTournament(SlotID, mTotalBetAmount);
        tournamentManager.UpdateBet(mTotalBetAmount);
    }

    /// <summary>
    /// Derives the game type from SlotID and sets up the globals for it; the jackpot manager gets
    /// the slot's economy only when one is assigned.
    /// </summary>
    void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);

        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
        if(null != jackpotManager)
        {
            jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
        }
    }

    /// <summary>
    /// Registers three states under the names that GoToState and IsInState look up ("Idle",
    /// "SpinOnce", "AutoSpin"), then starts in Idle.
    /// </summary>
    void InitStates()
    {
        //Add local State machine
        AddState(new SlotMachineStateIdle<QuickHit>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<QuickHit>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<QuickHit>(this, "AutoSpin"));

        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Every entry is dereferenced by InitRedDots and HideAllRedDots, so none may be null.
    /// </summary>
    public GameObject[] RedDotGroupList = new GameObject[6];
    /// <summary>
    /// Six reels by three visible rows. Each RedDotGroupList entry must have at most three
    /// children; slots of missing groups or children stay empty and are not hidden.
    /// </summary>
    GameObject[,] RedDotGroups = new GameObject[6, 3];

    /// <summary>
    /// Maps child j of group i to RedDotGroups[i, j] and hides it; a seventh group or a fourth
    /// child would run past the 6 by 3 array.
    /// </summary>
    void InitRedDots()
    {
        for (int i = 0; i < RedDotGroupList.Length; ++i )
        {
            GameObject RedDotGroup = RedDotGroupList[i];
            for(int j = 0; j < RedDotGroup.transform.childCount; ++j)
            {
                RedDotGroups[i, j] = RedDotGroup.transform.GetChild(j).gameObject;
                RedDotGroups[i, j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses the same bounds as InitRedDots, so it only touches cells that were filled there.
    /// </summary>
    void HideAllRedDots()
    {
        for (int i = 0; i < RedDotGroupList.Length; ++i)
        {
            for (int j = 0; j < RedDotGroupList[i].transform.childCount; ++j)
            {
                RedDotGroups[i, j].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Lets the base class change the bet first, so the reward labels are recomputed from the new
    /// mTotalBetAmount.
    /// </summary>
    public override void SetBet()
    {
        base.SetBet();
        UpdateQuickHitReward();
    }

    void UpdateQuickHitReward()
    {
        for (int i = 0; i < QuickHitRewardTextList.Count; ++i)
        {
            // Each reward label shows the bet times its multiple, e.g. mTotalBetAmount 500 with multiple 20
            // shows "10,000".
            QuickHitRewardTextList[i].text = (mTotalBetAmount * QuickHitRewardMulti[i]).ToString("#,##0");
        }
    }

    /// <summary>
    /// Picks the starting bet from the tier that EconomyController gives for this slot and the
    /// player's current chips.
    /// </summary>
    void InitBet()
    {
        QuickHitRewardMulti.Add(20);
        QuickHitRewardMulti.Add(50);
        QuickHitRewardMulti.Add(100);
        QuickHitRewardMulti.Add(200);
       
        var betTier = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);

        mTotalBetAmount = betTier.Value;
        // Appended after the bet is read but still fifth in the list, so the multiples stay in
        // ascending order to match the labels.
        QuickHitRewardMulti.Add(1000);

        // The tier key is 1-based while betTierIndex is a 0-based index.
        betTierIndex = betTier.Key - 1;
        mPerLineBetAmount = mTotalBetAmount / lineCount;

        betLabel.text = mTotalBetAmount.ToString("#,##0");

        if (jackpotManager != null)
            jackpotManager.UpdateBet(mTotalBetAmount);

        UpdateQuickHitReward();
    }

    /// <summary>
    /// Counts winLabel up to val over time seconds instead of setting it at once.
    /// </summary>
    void SetWin(long val, float time = 2)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Called by the state machine; clearing the handle keeps a later press in BEGINSHOWEFFECT from
    /// stopping a coroutine that has already finished.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    void InitLabels()
    {
        InitBet();

        SetWin(0, 2f);
    }

    /// <summary>
    /// Builds one "BaseNNN" container per reel, each holding a "LineNNN" object with a
    /// SlotWheel_QuickHit and MaxCellsPerLine tiles stacked downward with random types, and wires
    /// the tile and wheel callbacks.
    /// </summary>
    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;


        lines = new Transform[totalLine];
        lineList = new SlotWheel_QuickHit[totalLine];


        // Uses world positions; the value is only logged.
        cellSize.x = (BottomRightLocPos.position.x - LeftTopLocPos.position.x - LineSepratorSpace*(GameDefines.MaxLineNum - 1))/GameDefines.MaxLineNum;
        cellSize.y = (LeftTopLocPos.position.y - BottomRightLocPos.position.y)/ GameDefines.MaxShowCellsPerLine;
        Debug.Log("cellSize:" + cellSize);
        float cellWidth = cellItemPrefab.GetComponent<SlotTile_QuickHit>().ShapeWidth;
        float cellHeight = cellItemPrefab.GetComponent<SlotTile_QuickHit>().ShapeHeight;

        float halfCellHeight = cellHeight*0.5f;
        Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);
        for (int i = 0; i< totalLine; i++)
        {
            GameObject baseObj = new GameObject();
            baseObj.name = "Base" + (i + 1).ToString("000");
            RectTransform baseRectTransform = baseObj.AddComponent<RectTransform>();

            baseObj.transform.SetParent(transform);
            baseObj.transform.localScale = Vector3.one;

            GameObject lineObj = new GameObject();
            lineObj.transform.parent = baseObj.transform;
            lineObj.AddComponent<RectTransform>();
            SlotWheel_QuickHit wheel = lineObj.AddComponent<SlotWheel_QuickHit>();
            Transform childTransform = lineObj.transform;
            lines[i] = childTransform;
            childTransform.SetParent(baseObj.transform);

            baseRectTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Places each reel centre one tile width plus the gap to the right of the last, e.g.
            // LeftTop x of -400, cellWidth 150 and a gap of 0.2 put reel 0 at -325 and reel 1 at
            // -174.8.
            float x = LeftTopLocPos.localPosition.x + i * (cellWidth + LineSepratorSpace) + cellWidth/2;
            float y = halfCellHeight;

            childTransform.localPosition = new Vector3(x, y, 0);
            childTransform.localScale = Vector3.one;
            lineObj.name = "Line" + (i + 1).ToString("000");

            wheel.Items = new SlotTile_QuickHit[totalCell];
            for (int a=0; a < GameDefines.MaxCellsPerLine; a++)
            {

                GameObject item = Instantiate(cellItemPrefab);
                item.name = "Tile" + (a + 1).ToString("000");
                Transform cellTransform = item.transform;
                SlotTile_QuickHit slotTile = item.GetComponent<SlotTile_QuickHit>();
                slotTile.Width = cellWidth;
                slotTile.Height = cellHeight;
                // Random.Range with int bounds excludes the upper bound, so the type is already 0
                // to MaxCellTypeNum-1 and the modulo leaves it unchanged.
                slotTile.SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                wheel.Items[a] = slotTile;
                slotTile.idx = a;

            
                cellTransform.SetParent(childTransform);
                // Tile a sits at y = halfCellHeight - a*cellHeight, e.g. with cellHeight 100: tile
                // 0 at 50, tile 1 at -50, tile 2 at -150.
                cellTransform.localPosition = Vector3.down * (a * cellHeight - halfCellHeight);
                cellTransform.localScale = Vector3.one;
                cellTransform.localRotation = Quaternion.identity;
                // Lets each tile report the end of its move to the wheel, which decides when the
                // whole wheel has ended.
                slotTile.OnTileMoveEnd = wheel.OnLastTileMoveEnd;
            }
            wheel.Index = i;
            lineList[i] = wheel;
            // OnWheelEnd drives result display and OnWheelMoveTimesLeft plays the stop click, so
            // every wheel needs both.
            wheel.OnWheelMoveEnd = OnWheelEnd;
            wheel.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
    }

    /// <summary>
    /// Ends every effect left from the previous spin: timed rolling sounds, which play their end
    /// clips, highlights and red dots, lights, counters, the win popup and falling coins.
    /// </summary>
    void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    /// <summary>
    /// Resets the per-spin flags and locks the bet and home buttons, which stay locked until
    /// OnShowEffectEnd. bGetResult is not reset here because Spin has already done that before the
    /// request.
    /// </summary>
    void StartRoll()
    {
        StopAllEffect();

        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);

        bIsForceToStop = false;
        bIsShowResultEnd = false;
        bNeedExpectWin = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;

        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        PlayerDataManager.Instance.SetHomeButtonActive(false);

        DelaySounds.Clear();

        quickHitNum = 0;
    }
    
    /// <summary>
    /// Restarts every wheel's roll each fTime seconds. The exit check runs only after each wait, so
    /// a stop request can lag by up to fTime before the result roll begins.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
  
        while (true)
        {
            for (int i = 0; i < totalLine; i++)
            {
                Transform line = lines[i];
                SlotWheel_QuickHit lineBelt = line.GetComponent<SlotWheel_QuickHit>();
                lineBelt.StartRollCell();
            }
            yield return new WaitForSeconds(fTime);
            if(bGetResult && bStopSpinWhenRoll)
            {
                PlayResultAnimation();
  
                break;
            }
        }
    }

    /// <summary>
    /// Plays the stop click when a wheel reports one move left, so each wheel clicks once just
    /// before it stops.
    /// </summary>
    void OnWheelMoveTimesLeft(int count)
    {
        if(count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    void DoRoll()
    {
        DoExpectWinRoll();
    }

    /// <summary>
    /// The per-wheel arrays hold five entries and OnWheelEnd waits for Index 4, so this code relies
    /// on exactly five reels. Reel i rolls ResultCellNum + 8*i cells, e.g. with ResultCellNum 20
    /// the reels roll 20, 28, 36, 44 and 52 cells and stop one after another; a forced stop sets
    /// the offset to 0, so all reels roll the same count.
    /// </summary>
    void DoExpectWinRoll()
    {
        int ResultCellNum = GameDefines.ResultCellNumPerLine;
        int cellCountOffset = 8;
        
        int[] wheelResultCount = new int[] { ResultCellNum,ResultCellNum,ResultCellNum,ResultCellNum,ResultCellNum};
        float[] wheelRepeatTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        float[] wheelLastRepeatTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        if(bIsForceToStop)
        {
            cellCountOffset = 0;
        }

        for (int i = 0; i < totalLine; ++i)
        {
            wheelResultCount[i] = ResultCellNum + i * cellCountOffset;
        }

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        for (int i = 0; i < totalLine; ++i)
        {
            StartCoroutine(lineList[i].RollWheel(wheelResultCount[i], wheelRepeatTime[i], wheelLastRepeatTime[i]));
        }
    }

    /// <summary>
    /// Only the wheel with Index 4 triggers result display; on a normal stop it rolls the most
    /// cells and ends last.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        int idx = (wheel as SlotWheel_QuickHit).Index;
        if (idx == 4)
        {
            OnExpectWinWheelFifthEnd();
        }
    }

    /// <summary>
    /// The tier's sound time sets both how long the win counter runs and how long the effects last
    /// before the spin ends; auto spin adds 0.5 s, e.g. WT_10X_15X waits 7 s, or 7.5 s in AutoSpin.
    /// </summary>
    void OnExpectWinWheelFifthEnd()
    {
        float SoundTime = 0;
        float ActionTime = 0;
        if (bWinGame)
        {
            SoundTime = WinSoundPlayTime[(int)CurWinType];
        }
        //Add Terminate time
        if(IsInState("AutoSpin"))
            ActionTime = SoundTime + 0.5f;
        else
            ActionTime = SoundTime;

        Debug.Log("ShowResultCostTime:" + SoundTime);
        Debug.Log("Begin of Stop Sound");
        StopSpinSound();

        ShowSpinResult(SoundTime);
      
        Debug.Log("End of ShowSpin Result");

        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(ActionTime,()=>
            {
                OnShowEffectEnd();
            }));
    }

    /// <summary>
    /// Ends the spin. It unlocks the buttons, may open the big-win wheel or the rating prompt for
    /// wins above 15x (either one stops auto spin), and finally tells the current state, which
    /// decides what happens next.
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

        if(CurWinType == WinType.WT_15X_20X || CurWinType == WinType.WT_20X_40X || CurWinType == WinType.WT_40X_MORE)
        {
            // Range(0,100) yields 0 to 99 and the test is <, so a chance of c passes c rolls in 100
            // and a chance of 0 never passes.
            if (Random.Range(0, 100) < EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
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
    /// Reads the user and level data from the stored reply; chips and level are shown here, but win
    /// highlights and effects only when the spin won.
    /// </summary>
    void ShowSpinResult(float time)
    {
        if(spinResult != null)
        {
            var ddSpinResult = JsonHelper.DeserializeObject<DDSpinResult>((SimpleJson.JsonObject)spinResult["result"]);
            var user = JsonHelper.DeserializeObject<User>((SimpleJson.JsonObject)spinResult["user"]);
            var levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((SimpleJson.JsonObject)spinResult["expAndLevelAndBonus"]);

            if (WinChips > 0)
            {
                SetWin(WinChips, time);
                //wait for player's chips counter count to credit counter
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                }));
            }

            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);

            if (bWinGame)
            {
                HighlightResult();
                ShowWinEffects();
            }
        }
    }

    /// <summary>
    /// With true, HighlightWinLines only turns on the scatter effects; the win-line cycling comes
    /// from the coroutine, which is started only if none is running.
    /// </summary>
    void HighlightResult()
    {
        HighlightWinLines(true);
        if(null == WinLinesHighlightCoroutine)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    /// <summary>
    /// The win-line loop only clears choices when bHighlight is false. Each line list's entries up
    /// to totalLine give a row for each reel, and later entries are skipped. Scatter rows are
    /// indexed by reel and their entries by row.
    /// </summary>
    void HighlightWinLines(bool bHighlight)
    {
        if (spinResult != null)
        {
			var ddSpinResult = JsonHelper.DeserializeObject<DDSpinResult>((SimpleJson.JsonObject)spinResult["result"]);
		
			for (int i = 0; i<ddSpinResult.wins.Count; ++i)
			{
                Win perWinLine = ddSpinResult.wins[i];

                for (int j=0;j<perWinLine.line.Count;j++)
				{
					if(j < totalLine)
					{
                        Transform line = lines[j];
                        SlotWheel_QuickHit lineWheel = line.GetComponent<SlotWheel_QuickHit>();
                        if (!bHighlight)
                        {
                           lineWheel.StopShowChoice(perWinLine.line[j]);
                        }
					}
				}
			}

            for (int i = 0; i < ddSpinResult.scatterWins.scatterMatrix.Count; ++i)
            {
                List<int> perRowScatterState = ddSpinResult.scatterWins.scatterMatrix[i];
                for (int j = 0; j < perRowScatterState.Count; ++j)
                {
                    if(perRowScatterState[j] == 1)
                    {
                        lines[i].GetComponent<SlotWheel_QuickHit>().ShowQuickHitEffect(j, bHighlight);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lights HighLightItems one by one 0.4 s apart in two passes with a 0.5 s pause, hides them,
    /// waits 1 s and repeats until stopped; HighLightItems needs at least totalLine entries.
    /// </summary>
    IEnumerator ShowWinHighLight()
    {
        float waitTime = 0.4f;
        int nHighlightIndex = 0;
        while (true)
        {
            for (int i = 0; i < totalLine; ++i)
            {
                HighLightItems[i].gameObject.SetActive(true);
            }

            for(int i=0;i<totalLine;++i)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }

            yield return new WaitForSeconds(0.5f);
            nHighlightIndex = 0;
            for (int i = 0; i < totalLine; ++i)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }

            for (int i = 0; i < totalLine; ++i)
            {
                HighLightItems[i].gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// col is the reel index and row is the visible row, as filled in InitRedDots.
    /// </summary>
    void ShowRedDotOfItem(int col, int row, bool active)
    {
        RedDotGroups[col, row].SetActive(active);
    }

    /// <summary>
    /// Turns itself off after the given time, so these coroutines are not tracked or stopped.
    /// </summary>
    IEnumerator ShowRedDotInTime(int col, int row, float time)
    {
        ShowRedDotOfItem(col, row, true);
        yield return new WaitForSeconds(time);
        ShowRedDotOfItem(col, row, false);
    }

    void ShowRedDotWithinTime(int col, int row, float time)
    {
        StartCoroutine(ShowRedDotInTime(col, row, time));
        
    }

    /// <summary>
    /// Loops until ClearHighlightResult stops it: first all win lines together for 1 s, then a 1.3
    /// s wait, then each win line alone for 1 s, then a 0.3 s pause.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        if(spinResult == null)
        {
            yield return null;
        }
        var ddSpinResult = JsonHelper.DeserializeObject<DDSpinResult>((SimpleJson.JsonObject)spinResult["result"]);
        float showAllLinesTime = 1.0f;
        float showPerItemTime = 1.0f;
        while (true)
        {
            for (int i = 0; i < ddSpinResult.wins.Count; ++i)
            {
                Win perWinLine = ddSpinResult.wins[i];
                // The entry just after the per-reel rows holds how many reels, from the left, the
                // win matches, e.g. line [0,1,1,2,0,3] with five reels highlights rows 0, 1, 1 on
                // reels 0 to 2.
                int matchCount = perWinLine.line[totalLine];
                for (int j = 0; j < perWinLine.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        Transform line = lines[j];
                        SlotWheel_QuickHit lineWheel = line.GetComponent<SlotWheel_QuickHit>();
                        if (j < matchCount)
                        {
                            lineWheel.ShowChoice(perWinLine.line[j], showAllLinesTime, 1);
                        }

                        // Red dots are shown on every reel of the line, even past matchCount,
                        // while the choice highlight only covers the matched reels.
                        ShowRedDotWithinTime(j, perWinLine.line[j], showAllLinesTime);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            for (int i = 0; i < ddSpinResult.wins.Count; ++i)
            {
                Win perWinLine = ddSpinResult.wins[i];
                int matchCount = perWinLine.line[totalLine];
                for (int j = 0; j < perWinLine.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        Transform line = lines[j];
                        SlotWheel_QuickHit lineWheel = line.GetComponent<SlotWheel_QuickHit>();
                        if (j < matchCount)
                        {
                            lineWheel.ShowChoice(perWinLine.line[j], showPerItemTime, 1);
                        }

                        ShowRedDotWithinTime(j, perWinLine.line[j], showPerItemTime);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }

            yield return new WaitForSeconds(0.3f);
        }
       
    }

    /// <summary>
    /// The cycling coroutine is stopped before the wheels are cleared so it cannot highlight them
    /// again.
    /// </summary>
    void ClearHighlightResult()
    {
        if(null != WinLinesHighlightCoroutine)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
        HighlightWinLines(false);
        HideAllRedDots();
    }

    /// <summary>
    /// Higher tiers add more: up to 10x plays the first looping sound pair, above 10x the second
    /// pair with big-win lights, and above 15x also the popup counter and falling coins.
    /// </summary>
    void ShowWinEffects()
    {
        switch (CurWinType)
        {
            case WinType.WT_NOWIN:
                {
                    break;
                }
            case WinType.WT_LE_5X:
                {
                    PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
                    break;
                }
            case WinType.WT_5X_10X:
                {
                    PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
                    break;
                }
            case WinType.WT_10X_15X:
                {
                    PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                    ShowLightEffect(BigWinLightEffectArray, true);
                    break;
                }
            case WinType.WT_15X_20X:
                {
                    PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                    ShowLightEffect(BigWinLightEffectArray, true);
                    winPopupbox.SetActive(true);
                    NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType]);
                    FallDownCoinEffect.StartToFall();
                    break;
                }
            case WinType.WT_20X_40X:
                {
                    PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                    ShowLightEffect(BigWinLightEffectArray, true);
                    winPopupbox.SetActive(true);
                    NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType]);
                    FallDownCoinEffect.StartToFall();
                    break;
                }
            case WinType.WT_40X_MORE:
                {
                    PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                    ShowLightEffect(BigWinLightEffectArray, true);
                    winPopupbox.SetActive(true);
                    NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType]);
                    FallDownCoinEffect.StartToFall();
                    break;
                }
            default:
                {
                    Debug.LogError("Unknown WinType");
                    break;
                }
        }

        // Five or more scatter cells marked 1 in the reply add the white light on top of the tier
        // effects.
        if(quickHitNum>= 5)
        {
            ShowLightEffect(WhiteLightEffectArray, true);
        }

        // A progressive win replaces the popup with the jackpot display, for the same length as
        // the tier's sound.
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)CurWinType]);
        }
    }

    public void StopWinEffects()
    {
        ShowLightEffect(WhiteLightEffectArray, false);
        ShowLightEffect(BigWinLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// Playing restarts each animator; disabling only deactivates the objects.
    /// </summary>
    void ShowLightEffect(ImageAnimator[] lightEffectArray,bool bEnable)
    {
        foreach (ImageAnimator light in lightEffectArray)
        {
            light.gameObject.SetActive(bEnable);
            if(bEnable)
            {
                light.Play();
            }
        }
    }

    /// <summary>
    /// Stops counters mid-count so a new spin starts from the values set in Spin.
    /// </summary>
    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);

        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }
    
    /// <summary>
    /// One button does three things depending on the state: in IDLE it starts a spin, in ROLLING it
    /// forces a fast stop, and in BEGINSHOWEFFECT it skips the remaining effects. In other states
    /// the press is ignored.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            // A bet equal to the whole balance is allowed; if the player has too few chips, auto
            // spin stops and the out-of-credit window opens.
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = "" + 0;
                
                winPopupLabel.text = "" + 0;

                //Request
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false);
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
            // Makes DoExpectWinRoll drop the per-reel offset so all reels stop together.
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if (null != DelayShowEffectCoroutine)
            {
				// Cancels the delayed OnShowEffectEnd, which is then called directly so it runs
				// only once.
				StopCoroutine(DelayShowEffectCoroutine);
			}
            if(jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }
            StopAllEffect();
            OnShowEffectEnd();
        }
    }

    /// <summary>
    /// Only sets the flag and disables the button; InfiniteRoll acts on it after its current wait.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    void PlayResultAnimation()
    {
        DoRoll();
    }

    /// <summary>
    /// Sends the spin request. The callback stores the raw reply, passes the lowercased symbol
    /// matrix to Globals, and sets the win amount, tier, progressive flag and scatter count that
    /// later steps read.
    /// </summary>
    public void RunQuickHit()
    {
        JsonObject request = new JsonObject();
        request["slotId"] = SlotID;
        // The bet is sent as 30 lines of mTotalBetAmount/30. The integer division drops any remainder, e.g. mTotalBetAmount
        // 100 sends 3 per line.
        request["betPerLine"] = mTotalBetAmount / 30;
        request["betLines"] = 30;

        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);

        // Holds MaxLineNum reels by ResultCellNumPerLine cells; a larger reply matrix would run
        // past it.
        string[,] resultMatrix = new string[GameDefines.MaxLineNum,GameDefines.ResultCellNumPerLine];
        
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            ResultHaveBlank[i] = false;
        }

        WinChips = 0;

        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, request, (data) =>
        {
           
            var ddSpinResult = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)data["result"]);
            spinResult = data;
            for (int i = 0; i < ddSpinResult.matrix.Count; ++i)
            {
                List<string> resultRow = ddSpinResult.matrix[i];
                for (int j = 0; j < resultRow.Count; ++j)
                {
                    resultMatrix[i, j] = resultRow[j].ToLower();
                }
            }

            Globals.Instance.SetResultMatrix(resultMatrix);
            // Set before the tier is worked out, but the whole callback finishes before Update or
            // InfiniteRoll can read it.
            bGetResult = true;            
            WinChips = ddSpinResult.fchips;

            // e.g. fchips 1200 and cost 100 give 12, which falls in WT_10X_15X; exactly 5 counts
            // as WT_LE_5X because the bounds are inclusive.
            float winMultiplier = (float)(ddSpinResult.fchips) / (float)(ddSpinResult.cost);

            if (winMultiplier <= 0)
            {
                CurWinType = WinType.WT_NOWIN;
            }
            else if (winMultiplier <= 5)
            {
                CurWinType = WinType.WT_LE_5X;
            }
            else if (winMultiplier <= 10)
            {
                CurWinType = WinType.WT_5X_10X;
            }
            else if (winMultiplier <= 15)
            {
                CurWinType = WinType.WT_10X_15X;
            }
            else if (winMultiplier <= 20)
            {
                CurWinType = WinType.WT_15X_20X;
            }
            else if (winMultiplier <= 40) 
            {
                CurWinType = WinType.WT_20X_40X;
            }
            else
            {
                CurWinType = WinType.WT_40X_MORE;
            }
            
            if(CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false; 
            }

            if (ddSpinResult.winProgressive)
            {
                bWinProgressive = true;
            }
            else
            {
                bWinProgressive = false;
            }

            foreach(List<int> perRowScatterState in ddSpinResult.scatterWins.scatterMatrix)
            {
                foreach(int scatterState in perRowScatterState)
                {
                    if(scatterState == 1)
                    {
                        quickHitNum++;
                    }
                }
            }
        });
    }

    void DoRemoteSpin()
    {
        RunQuickHit();
    }

    /// <summary>
    /// Plays the button sound on every press, even when Spin ignores it.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin"+CurSpinState+"|"+CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    /// <summary>
    /// While rolling, it asks for a stop once NormalAutoStopTime has passed and a result is in.
    /// With no reply, the timer restarts after each error, so the message repeats about every 30 s.
    /// The state machine is updated every frame in every spin state.
    /// </summary>
    void Update()
    {
        if(CurSpinState == SpinStateType.SST_ROLLING)
        {
            
            fCurRollTime += Time.deltaTime;
            if(fCurRollTime > NormalAutoStopTime)
            {
                if(bGetResult)
                {
                    StartToStopRolling();
                    fCurRollTime = 0f;
                }
                else if(fCurRollTime > MaxWaitStopTime)
                {
                    Debug.Log("Time out: no response");
                    fCurRollTime = 0f;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }

        GetCurState().Update(Time.deltaTime);


        // Lobby exit on key press, allowed only when idle.
        if(Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }

    /// <summary>
    /// Load scenes by name with Application.LoadLevel.
    /// </summary>
    public void LoadGame1()
    {
        Application.LoadLevel("Game");
    }

    public void LoadGame2()
    {
        Application.LoadLevel("Game2");
    }

    /// <summary>
    /// The state sees the press before bSpinButtonPressed changes, so it still reads the old value.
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
    /// Plays audio looped, then after fTime seconds stops it and plays endSound, which also turns
    /// off the big-win lights. The entry is recorded so StopDelaySound can end it early with the
    /// same end clip.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio,float fTime,AudioClip endSound)
    {
        var data = new DelaySoundData();

        data.PlayingSound = audio;
        data.EndSound = endSound;
        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }

        data.CoroutineHandler = DelayAction(fTime, () =>
        {
            Debug.Log("Stop After:" + fTime);
            AudioManager.Instance.StopSoundEffect(audio);
            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound);
                ShowLightEffect(BigWinLightEffectArray, false);
            }
        });

        StartCoroutine(data.CoroutineHandler);
        DelaySounds.Add(data);
    }
    
    /// <summary>
    /// Stops the current clip and loops the next one, wrapping around, e.g. with three clips spins
    /// play 1, 2, 0, 1, and the first spin plays clip 1. An empty array plays nothing.
    /// </summary>
    public void PlaySpinSound()
    {
        if (nCurSpinSoundIndex >= 0 && nCurSpinSoundIndex < SpinSoundClipArray.Length)
        {
            AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);

            nCurSpinSoundIndex = (nCurSpinSoundIndex + 1) % SpinSoundClipArray.Length;
            AudioManager.Instance.PlaySoundEffect(SpinSoundClipArray[nCurSpinSoundIndex],true);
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
    /// Matches by clip name and only while that clip is still playing, so entries whose timer has
    /// already run stay in the list until StartRoll clears it. Stopping the coroutine keeps the end
    /// clip from playing twice. Only the first match is removed.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        for(int i = 0; i < DelaySounds.Count; ++i)
        {
            var soundData = DelaySounds[i];
            if(string.Equals(soundData.PlayingSound.name,audio.name) && AudioManager.Instance.IsPlaying(audio))
            {
                if (soundData.CoroutineHandler != null)
                {
                    StopCoroutine(soundData.CoroutineHandler);
                    soundData.CoroutineHandler = null;
                }
                AudioManager.Instance.StopSoundEffect(audio);
                AudioManager.Instance.PlaySoundEffect(soundData.EndSound);
                DelaySounds.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Also asks about the terminator clips; those are never a PlayingSound, so they match nothing.
    /// </summary>
    public void StopAllRollingSounds()
    {
        foreach (AudioClip audio in RollingSoundClipArray)
        {
            StopDelaySound(audio);
        }
    }

    /// <summary>
    /// Greys the button as well as disabling it, so the look follows whether it can be used.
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
}
