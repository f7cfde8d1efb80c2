/*
 * Runs a three-reel slot machine whose paid spin can award a chain of free spins, with the outcome
 * of the whole chain supplied by the server. A spin press goes through the state objects to Spin,
 * which sends the bet request and starts InfiniteRoll; Update asks the reels to stop once the
 * reply has set bGetResult. The reels then land with staggered step counts from JudgeExpectWin,
 * and each reel reports back through OnWheelEnd. When the last reel lands, the wins are shown and
 * a timer calls CheckFreespin, which either ends the spin or plays each entry of
 * spinResponse.freeSpins through the same landing path. CurSpinState, _curSpin and spinResponse
 * are shared across this chain and decide what a later spin press does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Vectrosity;

using UnityEngine;
using UnityEngine.UI;

using SimpleJson;
using DG.Tweening;
using TMPro;

using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using StarUtil;

public class TripleRedHotSevensFreespin : SlotMachine
{
    /// <summary>
    /// A looping clip started by PlaySoundWhileTime, the coroutine that will stop it, and the clip
    /// to play when it ends; entries are kept in DelaySounds so StopDelaySound can end a loop
    /// early.
    /// </summary>
    private struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    }

    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator[] FireEffectArray;

    /// <summary>
    /// Turned on while reel three takes its extended anticipation roll and turned off when that
    /// reel lands.
    /// </summary>
    public ImageAnimator[] ExpectWinLightEffectArray3;// for the 3rd column

    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;

    public bool isAuto;
    public float TileSepratorSpace;

    /// <summary>
    /// Index into SpinSoundClipArray of the spin loop now playing; PlaySpinSound moves it on before
    /// playing, so with three clips the spins use indexes 1, 2, 0, 1 and so on.
    /// </summary>
    private int nCurSpinSoundIndex;
    public AudioClip[] SpinSoundClipArray;

    public AudioClip[] RollingSoundClipArray;
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip[] ScatterSCArray;

    public AudioClip FeatureBellSoundClip;
    public AudioClip FreespinBGSound;
    public AudioClip FireSpawnSound;

    //variables
    private enum RollingSoundType
    {
        /// <summary>
        /// Values index RollingSoundClipArray in pairs, a loop clip followed by its terminator, so
        /// that array needs at least six clips in this order.
        /// </summary>
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,

        RST_NUM,
    }

    /// <summary>
    /// One wheel per reel, built in InitArena and indexed from the left; wheel.Index equals its
    /// position here.
    /// </summary>
    private SlotWheel_TripleRedHotSevensFreespin[] lineList;
    [HideInInspector]
    public int totalLine; //default is MaxLineNum
    private int totalCell; //default is MaxCellsPerLine

    /// <summary>
    /// Set only by the server reply callback and cleared at the start of each paid spin;
    /// InfiniteRoll stops only when this and bStopSpinWhenRoll are both true.
    /// </summary>
    private bool bGetResult;
    /// <summary>
    /// Set by StartToStopRolling, or by the QuickRollWheel timer during free spins; InfiniteRoll
    /// checks it only after each roll interval, so a stop lands at most one interval later.
    /// </summary>
    private bool bStopSpinWhenRoll;

    /// <summary>
    /// True when the reply's total win ratio is above zero; it adds 0.5 s to the wait in OnSpinEnd.
    /// </summary>
    private bool bWinGame;
    private bool bWinProgressive;

    private PayTable payTable;

    //wheel rolling
    [HideInInspector]
    public bool bIsForceToStop;// next time when show the wheel result animation, stop immediately
    private Coroutine RollCoroutine;
    /// <summary>
    /// Holds the delayed OnShowEffectEnd call started by OnSpinEnd; InitIdle clears it.
    /// </summary>
    private Coroutine DelayShowEffectCoroutine;

    //expect win
    bool bNeedExpectWin;
    [HideInInspector]
    public bool bNeedWheelTwoExpectWin;
    [HideInInspector]
    public bool bNeedWheelThreeExpectWin;

    protected const int Expect_Second_Count = 80;
    protected const int Expect_Second_NoThird_Count = 49;
    /// <summary>
    /// Extra steps given to reel three when two or more scatters are on the first two reels, so it
    /// keeps spinning after them.
    /// </summary>
    protected const int Expect_Second_Third_Count = 160;
    protected const int Expect_NoSecond_Third_Count = 120;
    /// <summary>
    /// A third of the normal repeat time, so the anticipating reel steps three times as often.
    /// </summary>
    protected float Expect_SpeedTime = GameDefines.RepeatTime / 3f;

    // sound
    private IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();

    public bool NeedPlayBonus2 { get { return bNeedPlayBonus2; } set { bNeedPlayBonus2 = value; } }
    [HideInInspector]
    public bool bNeedPlayBonus2;
    public bool NeedPlayBonus3 { get { return bNeedPlayBonus3; } set { bNeedPlayBonus3 = value; } }
    [HideInInspector]
    public bool bNeedPlayBonus3;

    private Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    public float LineSepratorSpace = 0.2f;
    private Vector3 cellScale = new Vector3(1f, 1f, 1f);

    //wild
    int wildIndex = 10;

    private Coroutine WinHighlightCoroutine;
    private Coroutine WinLinesHighlightCoroutine;
    public IList<HighlightLine> highlightLines = new List<HighlightLine>();

    /// <summary>
    /// One flag per reel, reset before every request.
    /// </summary>
    private bool[] ResultHaveBlank;
    //
    private float NormalAutoStopTime = 1f;
    /// <summary>
    /// Update asks for a stop as soon as a reply exists once the roll passes NormalAutoStopTime,
    /// and shows a connection error if none has come after MaxWaitStopTime.
    /// </summary>
    private float MaxWaitStopTime = 30f;

    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

    private SpinStateType CurSpinState;
    float fCurRollTime;

    public IList<VectorLine> winLines = new List<VectorLine>();

    /// <summary>
    /// Zeroed before each request and then set to the whole round's win from the reply;
    /// OnShowEffectEnd passes it to the big-win wheel.
    /// </summary>
    private long WinChips = 150;
    private bool bIsShowResultEnd = true;

    private WinType CurWinType;
    /// <summary>
    /// Seconds of win presentation for each WinType, indexed by enum value and filled in Start; the
    /// array size is WT_MAXNUM.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    
    /// <summary>
    /// Raw reply of the last request; ShowSpinResult reads its "result", "user",
    /// "expAndLevelAndBonus" and "challenge" parts.
    /// </summary>
    JsonObject spinResultData;

    TripleRedHotSevenFsResponse spinResponse;
    /// <summary>
    /// The spin now on screen: the reply's firstSpin, then each freeSpins entry in turn.
    /// </summary>
    TripleRedHotSevenFsSpin _curSpin;

    // freespin
    private TextMeshProUGUI FreespinMsgTextPro;
    private GameObject FreespinCountGroup;
    private Text FreespinCount;
    private bool isInFreespin;
    /// <summary>
    /// Scatters counted on reels that have landed this spin; it decides which scatter sounds play
    /// and is reset before every roll.
    /// </summary>
    private int CurHitBonusNum;
    /// <summary>
    /// Running total of wins across the paid spin and its free spins; it is what winLabel counts
    /// to.
    /// </summary>
    private long CurWinNumber;
    /// <summary>
    /// Cost from the reply, used as the divisor for each spin's win ratio.
    /// </summary>
    private long _curCost;
    private int _curFreespinIndex;
    /// <summary>
    /// Sum of every freeSpinCount awarded so far in the chain, shown as the second number of the
    /// counter.
    /// </summary>
    private int _curFreespinTotalCount;
    private Timer _showWinEffectTimer;

    public Image FreespinBG;
    public Image[] BreathLights;
    public Image FreespinMultiBG;
    public Image FreespinMultiImage;
    public Sprite[] FreespinMultiSprites;
    /// <summary>
    /// GetSpriteByMulti and GetColorByMulti map multiplier m to index m - 2, so multiplier 2 uses
    /// element 0 and 3 uses element 1.
    /// </summary>
    public Color[] FreespinMultiColors;

    /// <summary>
    /// Restored to BreathLights when the free-spin lights turn off.
    /// </summary>
    private Color OriBreathColor = new Color(0f, 255f, 255f, 255f);

    /// <summary>
    /// Finds the free-spin widgets by object name under the scene object "FreespinCanvas"; if no
    /// WinBoxPopUp is there, winPopupbox and winPopupLabel keep the values they had before.
    /// </summary>
    protected override void InitBotData()
    {
        base.InitBotData();

        Transform freespinCanvas = GameObject.Find("FreespinCanvas").transform;
        FreespinMsgTextPro = freespinCanvas.Find("FreespinMsg").GetComponent<TextMeshProUGUI>();
        FreespinCountGroup = freespinCanvas.Find("FreespinCountBG").gameObject;
        FreespinCount = freespinCanvas.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();

        Transform winBox = freespinCanvas.Find("WinBoxPopUp");
        if (winBox != null)
        {
            winPopupbox = winBox.gameObject;
            winPopupLabel = freespinCanvas.Find("WinBoxPopUp/WinPopupText").GetComponent<Text>();
        }
    }

    /// <summary>
    /// InitStates and InitSlotType run before the arrays sized by GameDefines.MaxLineNum and the
    /// reels are created.
    /// </summary>
    private void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();

        InitStates();
        InitSlotType();

        ResultHaveBlank = new bool[GameDefines.MaxLineNum];

        PayTableRoot.gameObject.SetActive(false); // set start amount to false
        payTable = PayTableRoot.GetComponentInChildren<PayTable>();
        ClosePayTable();

        InitLabels();
		InitArena();

        // Seconds for each win band; a 7x win falls in WT_6X_9X and is presented for 10 s.
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0;
        WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1;
        WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1;
        WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4;
        WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5;
        WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8;
        WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10;
        WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12;
        WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15;
        WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21;

        // Exactly one of the tournament and challenge panels is shown, chosen by the slot's
        // economy setting.
        if (!EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            if (challengeManager != null) challengeManager.gameObject.SetActive(false);

            tournamentManager.gameObject.SetActive(true);
            tournamentManager.InitTournament(SlotID, mTotalBetAmount);
            tournamentManager.UpdateBet(mTotalBetAmount);
        }
        else
        {
            if (tournamentManager != null) tournamentManager.gameObject.SetActive(false);

            challengeManager.InitChallenge(SlotID, true);
            challengeManager.gameObject.SetActive(true);
        }

        InitJackpotManager(mTotalBetAmount);
    }

    /// <summary>
    /// Looks up the game type for SlotID and sets up Globals for it; Globals holds the result
    /// matrix that the reels land on.
    /// </summary>
    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    //init state
    private void InitStates()
    {
        // All three states are registered before GoToState picks Idle.
        AddState(new SlotMachineStateIdle<TripleRedHotSevensFreespin>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<TripleRedHotSevensFreespin>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<TripleRedHotSevensFreespin>(this, "AutoSpin"));

        GoToState("Idle");
        
        Debug.Log("Init State End");
    }

    //machine related funtions
    private void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time, "#,##0");
    }

    private void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Puts the spin state back to SST_IDLE, the only state in which Spin sends a new request.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    private void InitLabels()
    {
        InitBet();
        SetWin(0);
    }

    /// <summary>
    /// Builds totalLine reels with totalCell tiles each; every reel sits under its own base object
    /// parented to this transform.
    /// </summary>
    private void InitArena()
    {
        //get all the wheels
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;

        //get the reel size with one tile locked stable
        lineList = new SlotWheel_TripleRedHotSevensFreespin[totalLine];

        //get the width and height of the prefab(in canvas)
        float tileWidth = cellItemPrefab.GetComponent<SlotTile_TripleRedHotSevensFreespin>().ShapeWidth;
        float tileHeight = cellItemPrefab.GetComponent<SlotTile_TripleRedHotSevensFreespin>().ShapeHeight;
        float halfTileHeight = tileHeight / 2;

        Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);
       
        for (int i = 0; i < totalLine; i++)
        {
            //create the wheel base
            GameObject lineBase = new GameObject();
            lineBase.name = "Base" + (i + 1).ToString("000");

            RectTransform lineBaseRect = lineBase.AddComponent<RectTransform>();
            // parent
            lineBase.transform.SetParent(this.transform);
            lineBase.transform.localScale = Vector3.one;

            //create the wheel
            GameObject line = new GameObject();
            line.transform.parent = lineBase.transform;
            line.AddComponent<RectTransform>();
            SlotWheel_TripleRedHotSevensFreespin wheel = line.AddComponent<SlotWheel_TripleRedHotSevensFreespin>();
            //parent
            Transform lineTransform = line.transform;
            lineTransform.SetParent(lineBase.transform);
            //position
            lineBaseRect.localPosition = new Vector3(0, 0, 0);
            // Reels are laid out left to right from the LeftTopLocPos anchor, one tile width plus
            // LineSepratorSpace apart.
            float x = LeftTopLocPos.localPosition.x + i * (tileWidth + LineSepratorSpace) + tileWidth / 2;
            // The reel is raised half a tile; with the tile offsets below, tile 0 sits a full tile
            // height above the base and each further tile is half a tile lower.
            float y = halfTileHeight;
            lineTransform.localPosition = new Vector3(x, y, 0);
            //scale
            lineTransform.localScale = Vector3.one;

            line.name = "Line" + (i + 1).ToString("000");

            wheel.Items = new SlotTile_TripleRedHotSevensFreespin[totalCell];

            for (int j = 0; j < totalCell; j++)
            {
                GameObject tileObject = GameObject.Instantiate(cellItemPrefab);
                tileObject.name = "Tile" + (j + 1).ToString("000");
                Transform tileTransform = tileObject.transform;

                SlotTile_TripleRedHotSevensFreespin tile = tileObject.GetComponent<SlotTile_TripleRedHotSevensFreespin>();

                // Even slots get a random symbol from 0 to MaxCellTypeNum - 1 and odd slots get
                // the blank item, so symbols and blanks alternate on the strip.
                if (j % 2 == 0)
                {
                    tile.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                }
                else
                {
                    tile.SetTileType(Globals.Instance.GetCurBlankItemId());
                }

                wheel.Items[j] = tile;
                tile.idx = j;

                //position
                tileTransform.SetParent(lineTransform);
                // Tile j sits at halfTileHeight - j * halfTileHeight, so j = 0 is at +h/2, j = 1
                // at 0 and j = 2 at -h/2.
                tileTransform.localPosition = Vector3.down * (j * halfTileHeight - halfTileHeight);
                //scale in the wheel
                tileTransform.localScale = Vector3.one;
                tileTransform.localRotation = Quaternion.identity;

                // Each tile reports the end of its move to its wheel.
                tile.OnTileMoveEnd = wheel.OnLastTileMoveEnd;
            }

            //index
            wheel.Index = i;
            //add this to lines
            lineList[i] = wheel;

            //regist events
            wheel.OnWheelMoveEnd = OnWheelEnd;
            // The wheel reports when it has stopped (OnWheelEnd) and how many moves it has left
            // (OnWheelMoveTimesLeft).
            wheel.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
    }

    /// <summary>
    /// Clears the previous spin's sounds, highlights, win popup, counters and coin fall before a
    /// new roll.
    /// </summary>
    private void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();

        FallDownCoinEffect.StopToFall();
    }

    //these save for each time roll
    void StartRoll()
    {
        //Whether stop roll
        bIsForceToStop = false;
        bIsShowResultEnd = false;

        StopAllEffect();

        // The roll keeps stepping every reel until a reply has arrived and a stop has been
        // requested.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();

        SetCurSpinState(SpinStateType.SST_ROLLING);

        bNeedExpectWin = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;

        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);

        // Every paid spin starts outside free spins; the free-spin counts are rebuilt from the new
        // reply.
        isInFreespin = false;
        CurHitBonusNum = 0;
        _curFreespinIndex = 0;
        _curFreespinTotalCount = 0;
        CurWinNumber = 0;
        _curCost = 0;

        PlayerDataManager.Instance.SetHomeButtonActive(false);

        //clar the sound delay
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a saved response through FileManager.OpenReadFileInEditor and puts its first spin on
    /// the reels without sending a request.
    /// </summary>
    private void FakeData()
    {
        StreamReader sr = FileManager.OpenReadFileInEditor("Configs/TripleRedHotSevensFreespinResult.json");
        spinResponse = JsonHelper.DeserializeObject<TripleRedHotSevenFsResponse>(sr.ReadToEnd());

        _curSpin = spinResponse.firstSpin;

        SetResultMatrix(_curSpin.matrix);
    }

    /// <summary>
    /// The server matrix is a list of reels, each a list of rows; it is copied into the fixed array
    /// in lower case, rows it lacks stay null, and more reels or rows than the array holds throws
    /// IndexOutOfRangeException.
    /// </summary>
    private void SetResultMatrix(List<List<string>> inMatrix)
    {
        // use server matrix as result
        string[,] matrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        for (int i = 0; i < inMatrix.Count; i++)
        {
            List<string> col = inMatrix[i];
            for (int j = 0; j < col.Count; j++)
            {
                matrix[i, j] = col[j].ToLower();
            }
        }
        Globals.Instance.SetResultMatrix(matrix);
    }

    //rolling
    IEnumerator InfiniteRoll(float fTime)
    {
        // Each pass starts one step on every reel, waits fTime, then checks whether it should hand
        // over to the landing roll.
        while (true)
        {
            for (int i = 0; i < totalLine; i++)
            {
                SlotWheel_TripleRedHotSevensFreespin lineCtrl = lineList[i];
                lineCtrl.StartRollCell();
            }

            yield return new WaitForSeconds(fTime);

            if (bGetResult && bStopSpinWhenRoll)
            {
                //show Wheel
                PlayResultAnimation();
                break;
            }
        }
    }

    /// <summary>
    /// Used for free spins, whose result is already known: bGetResult is still true from the paid
    /// spin's reply, so only the timer that sets bStopSpinWhenRoll after time seconds decides when
    /// the roll ends.
    /// </summary>
    void QuickRollWheel(float time)
    {
        bIsForceToStop = false;
        bStopSpinWhenRoll = false;
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

        StartCoroutine(DelayAction(time, () => { bStopSpinWhenRoll = true; }));
    }

    private void OnWheelMoveTimesLeft(int count)
    {
        // The stop sound plays when one move is left, just before the wheel settles.
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
        }
    }

    private void DoRoll()
    {
        //Settle the Expect Win
        DoExpectWinRoll();
    }

    /// <summary>
    /// The SST_SHOWRESULTROLLING state makes Spin ignore presses while the reels land, because Spin
    /// only acts in SST_IDLE, SST_ROLLING and SST_BEGINSHOWEFFECT.
    /// </summary>
    private void DoExpectWinRoll()
    {
        int[] wheelCount;
        float[] repeatMoveTime;
        float[] lastMoveTime;

        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime);

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        for (int i = 0; i < totalLine; i++)
        {
            StartCoroutine(lineList[i].RollWheel(wheelCount[i], repeatMoveTime[i], lastMoveTime[i]));
        }
    }

    /// <summary>
    /// Gives each reel its step count before landing; with stopCount 5 the counts are 5, 13 and 21,
    /// or all 5 after a forced stop. The arrays hold three entries, so the loop assumes three
    /// reels.
    /// </summary>
    void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int stopCount = GameDefines.ResultCellNumPerLine;
        int actInterval = 8;

        if (bIsForceToStop)
        {
            actInterval = 0;
        }

        wheelCount = new int[] { stopCount, stopCount, stopCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };
        for (int i = 0; i < totalLine; i++)
        {
            wheelCount[i] = stopCount + i * actInterval;
        }

        int nScatterNum = 0;
        bNeedWheelThreeExpectWin = false;

        // Counts scatters only on the first two reels and only in the inner rows 1 to
        // ResultCellNumPerLine - 2; two or more make reel three take the long, fast anticipation
        // roll.
        for (int i = 0; i < totalLine - 1; ++i)
        {
            for (int j = 1; j < GameDefines.ResultCellNumPerLine - 1; ++j)
            {
                if (Globals.Instance.ResultMatrix[i, j] == (int)CellType.CT_SCATTER)
                {
                    nScatterNum++;
                }
            }
        }

        if (nScatterNum >= 2)
        {
            wheelCount[2] = stopCount + Expect_Second_Third_Count;
            repeatMoveTime[2] = Expect_SpeedTime;
            bNeedWheelThreeExpectWin = true;
        }
    }

    /// <summary>
    /// Counts scatters on the landed reel. Reel 0 plays its sound for any scatter, reel 1 only
    /// after at least one earlier scatter and reel 2 only after two, so these sounds depend on the
    /// earlier reels having raised CurHitBonusNum; a reel with two scatters raises it twice.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        int wheelIndex = (wheel as SlotWheel_TripleRedHotSevensFreespin).Index;

        for (int i = 1; i < GameDefines.ResultCellNumPerLine - 1; ++i)
        {
            SlotTile_TripleRedHotSevensFreespin curTile = lineList[wheelIndex].GetTileByIndex(i) as SlotTile_TripleRedHotSevensFreespin;

            if (curTile.GetTileType() == (int)CellType.CT_SCATTER)
            {
                if (wheelIndex == 0)
                {
                    AudioManager.Instance.PlaySoundEffect(ScatterSCArray[0], false);
                }
                else if (wheelIndex == 1)
                {
                    if(CurHitBonusNum >= 1)
                        AudioManager.Instance.PlaySoundEffect(ScatterSCArray[1], false);
                }
                else if(wheelIndex == 2)
                {
                    if (CurHitBonusNum >= 2)
                        AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2], false);
                }
                CurHitBonusNum++;
            }
        }

        switch (wheelIndex)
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
        }
    }

    private void OnExpectWinWheelOneEnd()
    {
    }

    /// <summary>
    /// When reel three has the extended roll, its lights and the anticipation sound start as reel
    /// two lands, and the spin loop stops.
    /// </summary>
    void OnExpectWinWheelTwoEnd()
    {
        if (bNeedWheelThreeExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);

            StopSpinSound();
        }
    }

    /// <summary>
    /// The third reel's landing ends the spin: wins are highlighted and counted, and after
    /// effectTime seconds a timer clears them and calls CheckFreespin; with no wins the timer runs
    /// at zero delay.
    /// </summary>
    void OnExpectWinWheelThreeEnd()
    {
        if (bNeedWheelThreeExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray3, false);
            AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
        }

        StopSpinSound();

        float effectTime = 0;
        if (_curSpin.wins.Count > 0)
        {
            HighlightResult(_curSpin.wins);
            // Wins add up over the chain, so a 200 paid spin followed by a 500 free spin shows
            // 700.
            CurWinNumber += _curSpin.fchips;
            effectTime += ShowWinEffectsByWinNumber(_curSpin.fchips);
        }

        _showWinEffectTimer = Timer.Register(effectTime, () =>
        {
            StopWinEffects();
            ClearHighlightResult();
            CheckFreespin();
        });
    }

    /// <summary>
    /// Four cases: a first award starts the free spins, no award on the paid spin ends it, an award
    /// during free spins adds to the total, and otherwise the next free spin follows.
    /// </summary>
    private void CheckFreespin()
    {
        float delayTime = 0;
        if (!isInFreespin)
        {
            if (_curSpin.freeSpinCount > 0)
            {
                _curFreespinTotalCount += _curSpin.freeSpinCount;
                string msg = _curSpin.freeSpinCount + " Free Spins Awarded!";
                AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
                ShowFreespinMsg(msg, 2f);
                // Waits 3 s, long enough for the 2 s message and its 0.5 s fade, before the music
                // and the first free spin start.
                StartCoroutine(DelayAction(3f, () => 
                {
                    AudioManager.Instance.PlaySoundEffect(FreespinBGSound, true);
                    StartFreespin();
                }));
                // Set now rather than in the delayed call, because StartFreespin only continues
                // when this is true.
                isInFreespin = true;
            }
            else
            {
                OnFirstSpinEnd();
            }
        }
        else
        {
            if (_curSpin.freeSpinCount > 0)
            {
                string msg = _curSpin.freeSpinCount + " More Free Spins Awarded!";
                ShowFreespinMsg(msg, 1.5f);

                _curFreespinTotalCount += _curSpin.freeSpinCount;
                // Shows the current spin against the new total, so on spin 2 of 5 with 3 more
                // awarded it reads "2/8 SPINS".
                ShowFreespinCount(_curFreespinIndex + 1, _curFreespinTotalCount);
                delayTime = 1.5f;
                StartCoroutine(DelayAction(delayTime, () =>
                {
                    OnOnceFreespinEnd();
                }));
            }
            else
            {
                OnOnceFreespinEnd();
            }
        }
    }

    /// <summary>
    /// Plays the reply's freeSpins entries in order; each one sets its matrix and multiplier, then
    /// rolls for 1.5 s and lands through the same path back to CheckFreespin, which loops here
    /// until _curFreespinIndex reaches freeSpins.Count.
    /// </summary>
    private void StartFreespin()
    {
        if (isInFreespin && _curFreespinIndex < spinResponse.freeSpins.Count)
        {
            _curSpin = spinResponse.freeSpins[_curFreespinIndex];
            SetResultMatrix(_curSpin.matrix);
            bWinProgressive = _curSpin.winProgressive;
            ShowFreespinCount(_curFreespinIndex + 1, _curFreespinTotalCount);
            // to disable buying credit during free spins
            BuyCreditButton.gameObject.SetActive(false);

            ShowFreespinLight(true);
            ShowFreespinMulti(_curSpin.multiplier);

            StartCoroutine(DelayAction(0.5f, () =>
                {
                    CurHitBonusNum = 0;
                    SetCurSpinState(SpinStateType.SST_FREESPIN);
                    QuickRollWheel(1.5f);
                }));
        }
        else
        {
            OnFreespinEnd();
        }
    }

    /// <summary>
    /// Moves to the next entry and hides the multiplier badge, then starts the next free spin after
    /// 0.5 s.
    /// </summary>
    void OnOnceFreespinEnd()
    {
        _curFreespinIndex++;
        HideFreespinMulti();

        StartCoroutine(DelayAction(0.5f, () => 
        {
            StartFreespin();
        }));
    }

    void OnFreespinEnd()
    {
        HideFreespinCount();
        // enable buying credit after free spins
        BuyCreditButton.gameObject.SetActive(true);

        // The free spins' share of the round, e.g. a round total of 1200 with a first spin of 200
        // gives 1,000.
        long winNum = spinResponse.fchips - spinResponse.firstSpin.chips;
        string msg = "Free Spins Total Win:" + winNum.ToString("#,##0") + "!";

        ShowFreespinMsg(msg, 2.5f);

        StartCoroutine(DelayAction(2.5f, () =>
        {
            AudioManager.Instance.StopSoundEffect(FreespinBGSound);
            ShowFreespinLight(false);
            HideFreespinMulti();

            OnSpinEnd();
        }));
    }

    void OnFirstSpinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// Waits 0.5 s after a win and another 0.5 s in auto spin before OnShowEffectEnd, so a winning
    /// auto spin waits 1 s and a non-winning manual spin none.
    /// </summary>
    private void OnSpinEnd()
    {
        float showResultCost = 0;
        float stopTime = 0;

        if (bWinGame)
        {
            showResultCost = 0.5f;
        }

        if (IsInState("AutoSpin"))
        {
            stopTime = showResultCost + 0.5f; //wait for 0.5 sec for between two spin
        }
        else
        {
            stopTime = showResultCost;
        }

        Debug.Log("ShowResultCostTime:" + showResultCost);
        //stop the Rolling SoundEffect
        StopSpinSound();

        ShowSpinResult(showResultCost);
        Debug.Log("End of ShowSpin Result");

        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);

        DelayShowEffectCoroutine = StartCoroutine(DelayAction(stopTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Gives the controls back and hands over to the current state's OnSpinEnd. For a 15x-or-more
    /// round, Random.Range(0, 100) gives 0 to 99, so a chance of 10 opens the big-win wheel 10% of
    /// the time; otherwise the rating prompt may open, and either one stops auto spin.
    /// </summary>
    void OnShowEffectEnd()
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
            if(UnityEngine.Random.Range(0, 100) < EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
            }
            else if(UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }

        GetCurState().OnSpinEnd();
    }

    #region freespin related
    void ShowFreespinCount(int count, int totalCount = 0)
    {
        // e.g. count 3 and totalCount 10 show "3/10 SPINS".
        FreespinCount.text = count + "/" + totalCount +  " SPINS";
        FreespinCountGroup.gameObject.SetActive(true);
    }

    void HideFreespinCount()
    {
        FreespinCountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lights, fire and background all take the colour of the current spin's multiplier, with the
    /// background at 0.3 alpha.
    /// </summary>
    void ShowFreespinLight(bool bShow)
    {
        if (bShow)
        {
            int multi = _curSpin.multiplier;

            Color color = GetColorByMulti(multi);

            foreach (var breathLight in BreathLights)
            {
                breathLight.color = color;
            }

            FreespinBG.color = new Color(color.r, color.g, color.b, 0.3f);
            FreespinBG.gameObject.SetActive(true);

            SetImageAnimatorsColor(FireEffectArray, color);
            ShowLightEffect(FireEffectArray, true);
        }
        else
        {
            FreespinBG.gameObject.SetActive(false);

            foreach (var breathLight in BreathLights)
            {
                breathLight.color = OriBreathColor;
            }

            ShowLightEffect(FireEffectArray, false);
        }
    }

    /// <summary>
    /// The message shows for time seconds and then fades over 0.5 s; HideFreespinMsg then restores
    /// full alpha so the next message is visible.
    /// </summary>
    void ShowFreespinMsg(string msg, float time)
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
        Color origColor = FreespinMsgTextPro.color;
        origColor.a = 1;
        FreespinMsgTextPro.color = origColor;
    }

    /// <summary>
    /// The badge grows from zero to full size over 0.5 s; a multiplier with no matching entry gets
    /// a null sprite and a white background.
    /// </summary>
    void ShowFreespinMulti(int multi)
    {
        Sprite sprite = GetSpriteByMulti(multi);
        Color bgColor = GetColorByMulti(multi);

        FreespinMultiImage.sprite = sprite;
        FreespinMultiBG.color = bgColor;

        FreespinMultiBG.transform.localScale = Vector3.zero;
        FreespinMultiBG.gameObject.SetActive(true);

        AudioManager.Instance.PlaySoundEffect(FireSpawnSound, false);

        FreespinMultiBG.transform.DOScale(Vector3.one, 0.5f);
    }

    /// <summary>
    /// Multiplier 2 maps to index 0; values below 2 or past the array return null.
    /// </summary>
    Sprite GetSpriteByMulti(int multi)
    {
        int idx = multi - 2;
        Sprite res = null;
        if (idx >= 0 && idx < FreespinMultiSprites.Length)
        {
            res = FreespinMultiSprites[idx];
        }
        
        return res;
    }

    Color GetColorByMulti(int multi)
    {
        int idx = multi - 2;
        Color color = Color.white;
        if (idx >= 0 && idx < FreespinMultiColors.Length)
        {
            color = FreespinMultiColors[idx];
        }

        return color;
    }

    /// <summary>
    /// Starts the shrink from full size and deactivates the badge when it completes.
    /// </summary>
    void HideFreespinMulti()
    {
        FreespinMultiBG.transform.localScale = Vector3.one;
        FreespinMultiBG.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
        {
            FreespinMultiBG.gameObject.SetActive(false);
        });
    }

    void SetImageAnimatorsColor(ImageAnimator[] imgAnimatorArray, Color color)
    {
        foreach (var imgAnim in imgAnimatorArray)
        {
            imgAnim.GetComponent<Image>().color = color;
        }
    }

    #endregion

    /// <summary>
    /// Applies the account side of the last reply, including user data, challenge progress and the
    /// level bar; the chips text is animated 0.5 s later only when the round won something. Nothing
    /// happens before any reply is stored.
    /// </summary>
    private void ShowSpinResult(float time)
    {
        if (spinResultData != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            LevelUpBonus bonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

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
                ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);

                challengeManager.UpdateChallenge(challengeResult);
            }

            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(bonus);
        }
    }

    /// <summary>
    /// Only one highlight loop runs at a time; later calls do nothing until ClearHighlightResult
    /// stops it.
    /// </summary>
    private void HighlightResult(List<Win> wins)
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight(wins));
        }
    }

    /// <summary>
    /// Lights the first totalLine items one by one 0.4 s apart, twice, then hides them all and
    /// waits 1 s, repeating until stopped; HighLightItems needs at least totalLine entries.
    /// </summary>
    private IEnumerator ShowWinHighLight()
    {
        float waitTime = 0.4f;

        int nHighlightIndex = 0;
        while (true)
        {
            for (int j = 0; j < totalLine; ++j)
            {
                HighLightItems[j].gameObject.SetActive(true);
            }

            for (int j = 0; j < totalLine; ++j)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;

                yield return new WaitForSeconds(waitTime);
            }

            yield return new WaitForSeconds(0.5f);

            nHighlightIndex = 0;
            for (int j = 0; j < totalLine; ++j)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;

                yield return new WaitForSeconds(waitTime);
            }

            for (int j = 0; j < totalLine; ++j)
            {
                HighLightItems[j].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Shows every winning line together for 1 s, pauses 0.3 s, shows each line alone for 1 s,
    /// pauses 0.3 s and repeats until stopped. win.line[j] is reel j's row offset from the middle
    /// row, and entries past totalLine are ignored.
    /// </summary>
    private IEnumerator ShowWinLinesHighLight(List<Win> wins)
    {
        if(wins.Count <= 0)
        {
            yield return null;
        }

        float showAllLinesTime = 1f;
        float showPerItemTime = 1f;

        while (true)
        {
            for(int wi = 0; wi < wins.Count; ++wi)
            { 
                Win win = wins[wi];
                for (int j = 0; j < win.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_TripleRedHotSevensFreespin lineCtrl = lineList[j];
                        lineCtrl.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], showAllLinesTime, 1);
                    }
                }
            }

            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            for (int wi = 0; wi < _curSpin.wins.Count; ++wi)
            {
                Win perWinLine = _curSpin.wins[wi];
                for (int j = 0; j < perWinLine.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_TripleRedHotSevensFreespin lineCtrl = lineList[j];
                        lineCtrl.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j], showPerItemTime, 1);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    void ClearHighlightResult()
    {
        //clear the highlight result
        if(WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
    }

    /// <summary>
    /// The band comes from the win over the cost: a win of 700 on a cost of 100 is 7x, so it lasts
    /// 10 s with the second rolling sound, the popup and falling coins. The returned seconds set
    /// the timer delay in OnExpectWinWheelThreeEnd.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        float times = (float)((double)winNum / (double)_curCost);
        WinType winType = GetWinTypeBy(times);

        int rollingSoundType = 0;
        int rollingTerminatorId = 0;

        float showTime = WinSoundPlayTime[(int)winType];

        switch (winType)
        {
            case WinType.WT_NOWIN:

                break;
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                rollingSoundType = (int)RollingSoundType.RST_ROLLING1;
                rollingTerminatorId = (int)RollingSoundType.RST_ROLLING1TERMINATOR;

                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
                rollingSoundType = (int)RollingSoundType.RST_ROLLING2;
                rollingTerminatorId = (int)RollingSoundType.RST_ROLLING2TERMINATOR;

                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showTime);

                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_15X_MORE:
                rollingSoundType = (int)RollingSoundType.RST_ROLLING3;
                rollingTerminatorId = (int)RollingSoundType.RST_ROLLING3TERMINATOR;

                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showTime);                
                FallDownCoinEffect.StartToFall();
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        SetWin(CurWinNumber, showTime);

        // Background music drops to half during the presentation, and StopWinEffects restores it.
        AudioManager.Instance.SetSoundVolume(FreespinBGSound, 0.5f);
        // For WT_NOWIN, showTime is 0, so PlaySoundWhileTime returns without playing anything.
        PlaySoundWhileTime(RollingSoundClipArray[rollingSoundType], showTime, RollingSoundClipArray[rollingTerminatorId]);

        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

        // A progressive win replaces the popup with the jackpot display for the same duration.
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(_curSpin.chips, WinSoundPlayTime[(int)winType]);
        }

        return showTime;
    }

    /// <summary>
    /// Also sets SST_SHOWEFFCTEND, so a spin press no longer skips the presentation.
    /// </summary>
    public void StopWinEffects()
    {
        AudioManager.Instance.SetSoundVolume(FreespinBGSound, 1f);
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);

        FallDownCoinEffect.StopToFall();

        StopTextEffect();
        StopAllRollingSounds();
        CurSpinState = SpinStateType.SST_SHOWEFFCTEND;
    }

    /// <summary>
    /// Disabling only deactivates the objects; enabling activates them and restarts each animation.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator lightEffect in lightEffectArray)
        {
            lightEffect.gameObject.SetActive(bEnable);

            if (bEnable)
            {
                lightEffect.Play();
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
    /// Spin acts only in SST_IDLE, SST_ROLLING and SST_BEGINSHOWEFFECT, and Update only in
    /// SST_ROLLING, so free-spin rolls in SST_FREESPIN are timed by QuickRollWheel alone.
    /// </summary>
    enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_FREESPIN,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    };

    /// <summary>
    /// Order matters: the values index WinSoundPlayTime and WT_MAXNUM is its size.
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

        WT_MAXNUM
    };

    //get chips
    public void Spin()
    {
        // The same press starts a spin when idle, hurries the reels while rolling, and skips the
        // win presentation while it is showing.
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            // Cleared before the request so the roll cannot stop on the previous reply.
            bGetResult = false;

            // check if the current bet is greater than user's amount
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = string.Empty + 0;

                winPopupLabel.text = string.Empty + 0;

                // for the visual effect of dropping credits
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false, 2f);

                DoRemoteSpin();
                StartRoll();
            }
            else//pop up the window to add gold
            {
                StopAutoSpin();
                GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();
            }
        }
        else if (CurSpinState == SpinStateType.SST_ROLLING) //Forece to stop roll
        {
            // A forced stop removes the stagger in JudgeExpectWin; the reels still wait for the
            // reply before landing.
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if(jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }

            // Completing the timer runs its cleanup and CheckFreespin at once.
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
        }
    }

    /// <summary>
    /// Only requests the stop; InfiniteRoll acts on it after its current interval, provided a reply
    /// has arrived.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    //To get all chips from AS
    private void PlayResultAnimation()
    {
        DoRoll();
    }

    /// <summary>
    /// Sends the whole bet as betPerLine on a single line. The reply covers the whole round:
    /// WinChips and CurWinType use the round total fchips, so a cost of 100 and fchips of 1600 give
    /// 16x and WT_15X_MORE.
    /// </summary>
    public void RunTripleRedHotSevensFreespin()
    {
        JsonObject sendData = new JsonObject();
        sendData["slotId"] = SlotID;
        sendData["betPerLine"] = mTotalBetAmount;
        sendData["betLines"] = 1;

        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            sendData["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);
        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            ResultHaveBlank[i] = false;
        }

        WinChips = 0;

        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, sendData, (data) =>
        {
            TripleRedHotSevenFsResponse spinResponse = JsonHelper.DeserializeObject<TripleRedHotSevenFsResponse>((JsonObject)data["result"]);

            spinResultData = data;
            this.spinResponse = spinResponse;

            _curSpin = spinResponse.firstSpin;
            bWinProgressive = _curSpin.winProgressive;

            // use server matrix as result
            SetResultMatrix(_curSpin.matrix);

            bGetResult = true;
            WinChips = spinResponse.fchips;

            _curCost = spinResponse.cost;
            float winTimes = (float)spinResponse.fchips / (float)spinResponse.cost;
            CurWinType = GetWinTypeBy(winTimes);
            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }
        });
    }

    //win type is dependent on times of the credits
    private WinType GetWinTypeBy(float winTimes)
    {
        // Bands include their lower bound: 0 or less is no win, 0.5 is WT_LE_1X, exactly 2 is
        // WT_2X_4X and exactly 15 is WT_15X_MORE.
        WinType ret;
        if (winTimes <= 0)
        {
            ret = WinType.WT_NOWIN;
        }
        else if (winTimes < 1f)
        {
            ret = WinType.WT_LE_1X;
        }
        else if (winTimes < 2)
        {
            ret = WinType.WT_1X_2X;
        }
        else if (winTimes < 4)
        {
            ret = WinType.WT_2X_4X;
        }
        else if (winTimes < 5)
        {
            ret = WinType.WT_4X_5X;
        }
        else if (winTimes < 6)
        {
            ret = WinType.WT_5X_6X;
        }
        else if (winTimes < 9)
        {
            ret = WinType.WT_6X_9X;
        }
        else if (winTimes < 12)
        {
            ret = WinType.WT_9X_12X;
        }
        else if (winTimes < 15)
        {
            ret = WinType.WT_12X_15X;
        }
        else
        {
            ret = WinType.WT_15X_MORE;
        }

        return ret;
    }

    void DoRemoteSpin()
    {
        RunTripleRedHotSevensFreespin();
    }

    /// <summary>
    /// Plays the button click, then runs Spin with its state-dependent behaviour.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
        Spin();
    }

    public void LoadGame1()
    {
        //for local test
        Application.LoadLevel("Game");
    }

    public void LoadGame2()
    {
        //for local test
        Application.LoadLevel("Game2");
    }

    /// <summary>
    /// Forwards the press to the current state, then records that the button is held.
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
        
    #region Sound Funtion

    /// <summary>
    /// Loops audio for fTime seconds and then plays endSound; the entry is recorded so
    /// StopDelaySound can cut it short. An fTime of 0 plays nothing.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        if (fTime == 0)
        {
            return;
        }

        DelaySoundData delayData = new DelaySoundData();
        delayData.PlayingSound = audio;
        delayData.EndSound = endSound;

        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }

        delayData.CoroutineHandler = DelayAction(fTime, () =>
        {
            Debug.Log("Stop After:" + fTime);

            AudioManager.Instance.StopSoundEffect(audio);

            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound, false);
            }
        });

        StartCoroutine(delayData.CoroutineHandler);

        DelaySounds.Add(delayData);
    }

    /// <summary>
    /// Stops the current loop, moves the index on cyclically and loops the next clip; with an empty
    /// array nothing happens.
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
    /// Ends the first recorded loop whose clip name matches and is still playing, plays its end
    /// clip and removes that entry. Entries whose clip has already stopped stay until StartRoll
    /// clears DelaySounds.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        if(audio == null)
        {
            return;
        }
        for (int i = 0; i < DelaySounds.Count; ++i)
        {
            DelaySoundData delayAudio = DelaySounds[i];
            if (delayAudio.PlayingSound.name == audio.name && AudioManager.Instance.IsPlaying(audio))
            {
                if (delayAudio.CoroutineHandler != null)
                {
                    StopCoroutine(delayAudio.CoroutineHandler);
                    delayAudio.CoroutineHandler = null;
                }

                AudioManager.Instance.StopSoundEffect(audio);
                AudioManager.Instance.PlaySoundEffect(delayAudio.EndSound, false);

                DelaySounds.RemoveAt(i);

                break;
            }
        }
    }

    /// <summary>
    /// Ends every rolling loop early with its terminator clip.
    /// </summary>
    public void StopAllRollingSounds()
    {
        foreach (AudioClip clip in RollingSoundClipArray)
        {
            StopDelaySound(clip);
        }
    }

    #endregion

    /// <summary>
    /// While disabled the button is greyed and not interactive; enabled restores white.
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
    /// Game Update
    /// </summary>
    void Update()
    {
        // If the reply is in by the first frame after 1 s the stop is requested then; a later
        // reply stops the roll on the frame it is seen; with no reply the error shows after 30 s
        // and again every 30 s, since the timer restarts.
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult)
                {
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

        // The current state is ticked every frame, whatever the spin state.
        GetCurState().Update(Time.deltaTime);

        // Escape while the reels are idle leaves for the lobby.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }
}
