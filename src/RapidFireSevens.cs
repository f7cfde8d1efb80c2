/*
 * Runs a slot machine scene by sending a spin request to the server while the wheels roll, then
 * stopping them on the returned matrix once a reply is stored and the minimum roll time has
 * passed. When the third wheel stops, the winning tiles are highlighted and a win celebration
 * plays for a time set by the win-to-cost ratio. Any free spins from the same reply then play one
 * by one as quick automatic rolls. CurSpinState decides what a spin press means and what Update
 * does, while bGetResult and bStopSpinWhenRoll link the roll coroutine to the network callback.
 * When the round ends, user data from the reply is applied and control returns to the current
 * state object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using System.IO;
using static StarUtil.Timer;
using System.Linq;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.PomeloClient;
using TMPro;
using DG.Tweening;

public class RapidFireSevens : SlotMachine
{
    /// <summary>
    /// Indexes into RollingSoundClipArray: each tier has a looping rolling clip followed by a
    /// terminator clip that plays when the loop ends, so the array is read in this order and needs
    /// at least six entries.
    /// </summary>
    enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR = 1,
        RST_ROLLING2 = 2,
        RST_ROLLING2TERMINATOR = 3,
        RST_ROLLING3 = 4,
        RST_ROLLING3TERMINATOR = 5,
        RST_NUM = 6
    };

    /// <summary>
    /// Spin() and Update() branch on these values; neither reacts to SST_FREESPIN, so spin presses
    /// and the auto stop in Update do nothing while a free spin is rolling.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING = 1,
        SST_SHOWRESULTROLLING = 2,
        SST_BEGINSHOWEFFECT = 3,
        SST_SHOWEFFCTEND = 4,
        SST_FREESPIN = 5,
    };

    /// <summary>
    /// Tiers of the win-to-cost ratio produced by GetWinTypeBy; each tier indexes WinSoundPlayTime,
    /// and WT_MAXNUM only sizes that array.
    /// </summary>
    enum WinType
    {
        WT_NOWIN = 0,
        WT_LE_1X = 1,
        WT_1X_2X = 2,
        WT_2X_4X = 3,
        WT_4X_5X = 4,
        WT_5X_6X = 5,
        WT_6X_9X = 6,
        WT_9X_12X = 7,
        WT_12X_15X = 8,
        WT_15X_MORE = 9,
        WT_MAXNUM = 10,
    };

    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator FreespinTextAnim;
    public ImageAnimator[] FireEffectArray;
    public GameObject FreespinTipPanel;
    public GameObject FreespinWinCoinBurst;
    public ImageAnimator MegaWinAnimator;

    public float TileSepratorSpace;
    int nCurSpinSoundIndex = 0;
    public AudioClip[] SpinSoundClipArray;
    public AudioClip[] RollingSoundClipArray;
    public AudioClip[] BonusSoundClipArray;
    public AudioClip FeatureBellSoundClip;
    public AudioClip BonusFireSoundClip;
    public AudioClip VoiceOverFreespinClip;
    public AudioClip FreespinBackgroundClip;
    public AudioClip MeageWinClip;
    /// <summary>
    /// Records a looping clip started by PlaySoundWhileTime, the coroutine that will stop it and
    /// the clip to play afterwards, so the loop can be cut short early and still end with its
    /// closing sound.
    /// </summary>
    struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    }
    /// <summary>
    /// Entries are added for each timed sound and removed only when stopped early by StopDelaySound
    /// or StopAllDelaySound; StartRoll clears the list after stopping the rolling sounds.
    /// </summary>
    IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();


    SlotWheel_RapidFireSevens[] lineList;
    [HideInInspector] public int totalLine;
    private int totalCell;
    [HideInInspector] public bool bGetResult = false;
    /// <summary>
    /// Set to the reply's fchips in the spin callback; ShowSpinResult refreshes the chips text only
    /// when it is above zero.
    /// </summary>
    [HideInInspector] public long WinChips = 150;
    /// <summary>
    /// Together with bGetResult, tells InfiniteRoll to leave its loop and start the stopping roll;
    /// set by StartToStopRolling or the QuickRollWheel timer, and cleared in OnShowEffectEnd and
    /// QuickRollWheel.
    /// </summary>
    bool bStopSpinWhenRoll = false;
    [HideInInspector] public bool bIsShowResultEnd = true;

    bool bWinGame = false;
    PayTable payTable;
    Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    public float LineSepratorSpace = 0.2f;
    Vector3 cellScale = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Set when spin is pressed during SST_ROLLING; JudgeExpectWin then drops the staggered extra
    /// repeats so every wheel gets the same move count.
    /// </summary>
    [HideInInspector] public bool bIsForceToStop = false;
    Coroutine RollCoroutine;
    public Coroutine DelayShowEffectCoroutine;
    Coroutine WinHighlightCoroutine;
    Coroutine WinLinesHighlightCoroutine;
    /// <summary>
    /// After 1 second of rolling, Update stops the wheels as soon as a reply is stored; with no
    /// reply it shows a connection error after 30 seconds.
    /// </summary>
    float NormalAutoStopTime = 1.0f;
    float MaxWaitStopTime = 30f;
    /// <summary>
    /// Seconds per WinType used for the rolling sound, the win count-up and the effect timer;
    /// filled in Start.
    /// </summary>
    float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    bool bWinProgressive = false;
    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    float fCurRollTime = 0;
    WinType CurWinType = WinType.WT_NOWIN;

    [HideInInspector] public SimpleJson.JsonObject spinResultData = null;
    [HideInInspector] public RapidFireSevensResponse spinResponse = null;

    List<Win> CurWins = null;
    /// <summary>
    /// Running win total shown in winLabel, reset in StartRoll and increased by each spin's fchips,
    /// free spins included, so the label counts up across the whole round.
    /// </summary>
    long CurWinNumber = 0;

    /// <summary>
    /// Runs the cleanup after win effects; Spin() completes it early when pressed during
    /// SST_BEGINSHOWEFFECT.
    /// </summary>
    StarUtil.Timer _showWinEffectTimer;

    bool _bNeedSliding = false;
    /// <summary>
    /// The spin whose matrix is on the wheels: first the reply's firstSpin, then each entry of
    /// spinResponse.freeSpins picked by _curFreespinIndex.
    /// </summary>
    RapidFireSevensResult _curSpin;
    int _curFreespinIndex;
    /// <summary>
    /// Set when free spins begin, so CheckFreespin sends later wheel stops to OnOnceFreespinEnd
    /// instead of starting free spins again.
    /// </summary>
    bool isInFreespin;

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

        // Times grow with the tier, from 1 second below 2x up to 21 seconds at 15x or more;
        // WT_NOWIN gets zero.
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0;
        WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4f;
        WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5f;
        WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8f;
        WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10f;
        WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12f;
        WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15f;
        WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21f;

        // Only one of the challenge and tournament panels is shown, chosen by the slot economy's
        // enableChallenge flag.
        if (!EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            if (challengeManager != null)
                challengeManager.gameObject.SetActive(false);

            tournamentManager.gameObject.SetActive(true);
            tournamentManager.InitTournament(SlotID, mTotalBetAmount);
            tournamentManager.UpdateBet(mTotalBetAmount);
        }
        else
        {
            if (tournamentManager != null)
                tournamentManager.gameObject.SetActive(false);

            challengeManager.InitChallenge(SlotID, true);
            challengeManager.gameObject.SetActive(true);
        }

        InitJackpotManager(mTotalBetAmount);
    }

    void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    void InitStates()
    {
        AddState(new SlotMachineStateIdle<RapidFireSevens>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<RapidFireSevens>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<RapidFireSevens>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<RapidFireSevens>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<RapidFireSevens>(this, "AutoRespin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    public void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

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

    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;

        lineList = new SlotWheel_RapidFireSevens[totalLine];

        // Each wheel is a column placed cellWidth plus LineSepratorSpace from the previous one and
        // centred on its own width; with a cell width of 100 and a space of 0.2, wheel 2 sits at
        // the left edge plus 2 * 100.2 + 50 = 250.4.
        float cellWidth = cellItemPrefab.GetComponent<SlotTile_RapidFireSevens>().ShapeWidth;
        float cellHeight = cellItemPrefab.GetComponent<SlotTile_RapidFireSevens>().ShapeHeight;
        float cellHeightHalf = cellHeight / 2;

        Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);

        List<int> ignoreList = new List<int>();
        // Type 5 is left out of the random symbols drawn for the starting layout.
        ignoreList.Add(5);

        for (int i = 0; i < totalLine; ++i)
        {
            GameObject pLineBase = new GameObject();
            pLineBase.name = StringHelper.ConcatString("Base", (i+1).ToString("000"));
            RectTransform pLineRectTransform = pLineBase.AddComponent<RectTransform>();
            pLineBase.transform.SetParent(this.transform);
            pLineBase.transform.localScale = Vector3.one;
            GameObject pLine = new GameObject();
            pLine.transform.parent = pLineBase.transform;
            pLine.AddComponent<RectTransform>();
            SlotWheel_RapidFireSevens wheel = pLine.AddComponent<SlotWheel_RapidFireSevens>();
            Transform pLineTransform = pLine.transform;
            pLineTransform.SetParent(pLineBase.transform);

            pLineRectTransform.localPosition = new Vector3(0, 0, 0);
            float x = LeftTopLocPos.localPosition.x + i * (cellWidth + LineSepratorSpace) + (cellWidth / 2);
            float y = cellHeightHalf;
            pLineTransform.localPosition = new Vector3(x, y, 0);
            pLineTransform.localScale = Vector3.one;
            pLine.name = StringHelper.ConcatString("Line", (i+1).ToString("000"));

            wheel.Items = new SlotTile_RapidFireSevens[totalCell];
            for (int j = 0; j < totalCell; j++)
            {
                GameObject pTileCell = GameObject.Instantiate<GameObject>(cellItemPrefab);
                pTileCell.name = StringHelper.ConcatString("Tile", (j+1).ToString("000"));
                Transform pTileTransform = pTileCell.transform;

                SlotTile_RapidFireSevens tile = pTileCell.GetComponent<SlotTile_RapidFireSevens>();

                // Even slots hold a random symbol and odd slots a blank, so symbols and blanks
                // alternate down each column.
                if (j%2 == 0) {
                    tile.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, ignoreList));
                }
                else {
                    tile.SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                
                wheel.Items[j] = tile;
                tile.idx = j;
                pTileTransform.SetParent(pLineTransform);
                // Tiles are spaced half a cell height apart: with height h, j = 0 sits at +h/2, j
                // = 1 at 0 and j = 2 at -h/2.
                pTileTransform.localPosition = new Vector3(0, -(j * cellHeightHalf - cellHeightHalf), 0);
                pTileTransform.localScale = Vector3.one;
                pTileTransform.localRotation = Quaternion.identity;
                tile.OnTileMoveEnd = wheel.OnLastTileMoveEnd;
            }
            wheel.Index = i;
            lineList[i] = wheel;

            // Per-wheel ids for AddFreespinExceptID: 8 on wheel 0, 8 and 9 on wheel 1, 9 on wheel
            // 2; any further wheel gets none.
            if (i == 0)
            {
                wheel.AddFreespinExceptID(8);
            }
            else if (i == 1)
            {
                wheel.AddFreespinExceptID(8);
                wheel.AddFreespinExceptID(9);
            }
            else if (i == 2)
            {
                wheel.AddFreespinExceptID(9);
            }

            // OnWheelEnd handles each wheel's stop, and OnWheelMoveTimesLeft plays the stop sound
            // when one move is left.
            wheel.OnWheelMoveEnd = OnWheelEnd;
            wheel.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
    }

    /// <summary>
    /// Called at the start of each roll to clear the sounds, highlights, win lights, count-ups and
    /// falling coins left from the previous round.
    /// </summary>
    public void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    void ResetWheels()
    {
        foreach(SlotWheel_RapidFireSevens wheel in lineList)
        {
            wheel.Reset();
        }
    }

    void SetWheelToFreespin(bool freespin) {
        foreach (SlotWheel_RapidFireSevens wheel in lineList) {
            wheel.isInFreespin = freespin;
        }
    }

    void StartRoll()
    {
        StopAllEffect();
        ResetWheels();
        // InfiniteRoll restarts every wheel once per RepeatTime until both a reply and a stop
        // request exist.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        bIsShowResultEnd = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        CurWinNumber = 0;
        _curFreespinIndex = 0;
        winLabel.text = "0";
        isInFreespin = false;
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        // Cleared only after StopAllEffect, because StopAllRollingSounds needs the stored
        // coroutine handles to end the looping rolling clips; clearing first would leave them
        // playing.
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a stored response from an editor config file instead of the server and puts its first
    /// spin into the result matrix; it does not set bGetResult.
    /// </summary>
    void FakeData()
    {
        StreamReader strmReader = FileManager.OpenReadFileInEditor("Configs/RapidFireSevensResult.json");
        spinResponse = JsonHelper.DeserializeObject<RapidFireSevensResponse>(strmReader.ReadToEnd());
        _curSpin = spinResponse.firstSpin; 
        SetResultMatrix(_curSpin.matrix);
    }

    /// <summary>
    /// Copies the reply's rows, one per wheel, into a fixed MaxLineNum by ResultCellNumPerLine grid
    /// and lower-cases each name; cells the reply leaves out stay null, and extra rows or cells
    /// would overrun the grid.
    /// </summary>
    string[,] GetMatrixFrom(List<List<string>> inMatrix)
    {
        string[,] matrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < inMatrix.Count; ++i)
        {
            var line = inMatrix[i];
            for (int j = 0; j < line.Count; ++j)
            {
                matrix[i, j] = line[j].ToLower();
            }
        }
        return matrix;
    }

    void SetResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetResultMatrix(GetMatrixFrom(inMatrix));
    }

    /// <summary>
    /// The exit check runs only after each full RepeatTime wait, so the stopping roll begins at a
    /// cycle boundary, up to RepeatTime after the flags are set; this check is the loop's only
    /// exit.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
        while (true)
        {
            for (int i = 0; i < totalLine; ++i)
            {
                SlotWheel_RapidFireSevens wheel = lineList[i];
                wheel.StartRollCell();
            }

            yield return new WaitForSeconds(fTime);

            if (bGetResult && bStopSpinWhenRoll)
            {
                PlayResultAnimation();
                break;
            }
        }
    }

    /// <summary>
    /// Free spin rolls reuse InfiniteRoll: bGetResult is still true from the single reply, so after
    /// time seconds the timer sets bStopSpinWhenRoll and the next cycle starts the stopping roll.
    /// SST_FREESPIN keeps Update's auto stop and Spin() out of the way.
    /// </summary>
    void QuickRollWheel(float time)
    {
        winPopupbox.gameObject.SetActive(false);
        FallDownCoinEffect.StopToFall();

        bIsForceToStop = false;
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_FREESPIN);
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

        StartCoroutine(DelayAction(time, () =>
        {
            bStopSpinWhenRoll = true;
        }));
    }

    void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    void DoRoll()
    {
        DoExpectWinRoll();
    }

    private void DoExpectWinRoll()
    {
        int[] repeatTimes;
        float[] repeatMoveTimes;
        float[] lastMoveTimes;
        JudgeExpectWin(out repeatTimes, out repeatMoveTimes, out lastMoveTimes);

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        for (int i = 0; i < totalLine; ++i)
        {
            StartCoroutine( lineList[i].RollWheel( repeatTimes[i], repeatMoveTimes[i], lastMoveTimes[i]) );
        }
    }

    /// <summary>
    /// Each wheel moves baseCount cells plus eight more per wheel index, so the wheels stop from
    /// left to right; with ResultCellNumPerLine at 3 the counts are 4, 12 and 20. A forced stop
    /// sets the extra to zero, giving 4, 4 and 4. The arrays hold three entries, so this assumes at
    /// most three wheels.
    /// </summary>
    private void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine + 1;
        int extraRepeat = 8;
        if (bIsForceToStop)
        {
            extraRepeat = 0;
        }
        wheelCount = new int[]
        {
            baseCount,
            baseCount,
            baseCount
        };
        repeatMoveTime = new float[]
        {
            GameDefines.RepeatTime,
            GameDefines.RepeatTime,
            GameDefines.RepeatTime
        };
        lastMoveTime = new float[]
        {
            GameDefines.TheLastMoveTime,
            GameDefines.TheLastMoveTime,
            GameDefines.TheLastMoveTime
        };
        for (int i = 0; i < totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * extraRepeat;
        }
    }

    /// <summary>
    /// Only the wheel with index 2 starts the result handling; the other two cases call empty
    /// handlers.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        switch (((SlotWheel_RapidFireSevens)wheel).Index)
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
            default: break;
        }
    }

    private void OnExpectWinWheelOneEnd()
    {
    }

    private void OnExpectWinWheelTwoEnd()
    {
    }

    /// <summary>
    /// Returns the play time for the tier of the whole reply's total, or 0 when the reply had no
    /// win.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if (bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        return 0f;
    }

    /// <summary>
    /// With wins, the highlight loop starts, this spin's fchips join the running total and
    /// completeTime becomes the tier's play time. With none, completeTime stays 0 and the timer
    /// runs the cleanup and CheckFreespin with no wait. The timer is kept so a spin press can
    /// complete it early.
    /// </summary>
    private void OnExpectWinWheelThreeEnd()
    {
        StopSpinSound();

        float completeTime = 0.0f;
        if (_curSpin.wins.Count > 0) {
            HighlightResult(_curSpin.wins);
            CurWinNumber += _curSpin.fchips;
            completeTime = ShowWinEffectsByWinNumber(_curSpin.fchips);
        }

        _showWinEffectTimer = Register(completeTime, () => {
            StopWinEffects();
            StopTextEffect();
            StopAllDelaySound();
            ClearHighlightResult();
            CheckFreespin();
        });
    }

    void ShowFreespinTextAnim(bool bShow) {
        if (bShow) {          
            FreespinTextAnim.gameObject.SetActive(true);
            FreespinTextAnim.Play();

            // Starts the image at half alpha and fades it to full over 0.5 seconds.
            var color = Color.white;
            color.a = 0.5f;
            FreespinTextAnim.GetComponent<Image>().color = color;
            FreespinTextAnim.GetComponent<Image>().DOFade(1f, 0.5f);
        }
        else {          
            FreespinTextAnim.gameObject.SetActive(false);
        }
    }

    public Image FreespinBG;
    public Image[] BreathLights;
    public Color FireColor = Color.red;
    Color OriBreathColor = new Color(0, 255, 255, 255);
    /// <summary>
    /// Turning on paints the breath lights and fire effects in FireColor and shows the background
    /// at 0.3 alpha; turning off restores OriBreathColor and hides the background and fire effects.
    /// </summary>
    void ShowFreespinLight(bool bShow) {
        if (bShow) {
            foreach (Image breathLight in BreathLights) {
                breathLight.color = FireColor;
            }
            FreespinBG.color = new Color(FireColor.r, FireColor.g, FireColor.b, 0.3f);
            FreespinBG.gameObject.SetActive(true);
            UtilityFunctions.SetImageAnimatorsColor(FireEffectArray, FireColor);
            UtilityFunctions.ShowImageEffect(FireEffectArray, true);

        }
        else {
            FreespinBG.gameObject.SetActive(false);
            foreach (Image breathLight in BreathLights) {
                breathLight.color = OriBreathColor;
            }
            UtilityFunctions.ShowImageEffect(FireEffectArray, false);
        }
    }

    /// <summary>
    /// Runs after each spin's effects end. Outside free spins, a reply with free spins plays a
    /// timed chain: the fire sound at 0, the bell at 1 second, then at 2 seconds the voice, text,
    /// lights and tip panel, and at 3 seconds the looping background and the first free spin.
    /// isInFreespin is set at once, so later calls go to OnOnceFreespinEnd.
    /// </summary>
    void CheckFreespin() {
        if (!isInFreespin) {
            if (spinResponse.freeSpins.Count > 0) {
                // If the tile at index 2 of wheel 2 has type 6, its bonus effect is shown; the
                // sound chain plays either way.
                SlotTile_RapidFireSevens bonusTile = lineList[2].GetTileByIndex(2) as SlotTile_RapidFireSevens;
                if (bonusTile.GetTileType() == 6) {
                    bonusTile.ShowBonusEffect(true);
                }
                AudioManager.Instance.PlaySoundEffect(BonusFireSoundClip);
                StartCoroutine(DelayAction(1f, () => {
                    AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip);

                    StartCoroutine(DelayAction(1f, () => {
                        AudioManager.Instance.StopSoundEffect(FeatureBellSoundClip);
                        AudioManager.Instance.PlaySoundEffect(VoiceOverFreespinClip);
                        ShowFreespinTextAnim(true);
                        ShowFreespinLight(true);
                        FreespinTipPanel.gameObject.SetActive(true);

                        StartCoroutine(DelayAction(1f, () => {
                            AudioManager.Instance.PlaySoundEffect(FreespinBackgroundClip, true);

                            ShowFreespinTextAnim(false);
                            StartFreespin(); 
                        }));
                    }));
                }));

                isInFreespin = true;
                SetWheelToFreespin(true);
            } else {
                OnFirstSpinEnd();
            }
        } else {
            OnOnceFreespinEnd();
        }
    }

    /// <summary>
    /// Loads the next free spin into the matrix and rolls it after 0.5 seconds; once
    /// _curFreespinIndex reaches the count, the round moves to OnFreespinEnd. With three free
    /// spins, indexes 0, 1 and 2 roll and the fourth call ends them.
    /// </summary>
    void StartFreespin() {
        if (isInFreespin && _curFreespinIndex < spinResponse.freeSpins.Count) {
            _curSpin = spinResponse.freeSpins[_curFreespinIndex];
            SetResultMatrix(_curSpin.matrix);
            bWinProgressive = _curSpin.winProgressive;

            StartCoroutine(DelayAction(0.5f, () => {
                QuickRollWheel(1.5f);
            }));           
        } else {
            OnFreespinEnd();
        }
    }

    /// <summary>
    /// Moves to the next free spin and waits half a second before starting it.
    /// </summary>
    void OnOnceFreespinEnd() {
        _curFreespinIndex++;

        StartCoroutine(DelayAction(0.5f, () => {
            StartFreespin();
        }));
    }

    void OnFirstSpinEnd() {
        OnSpinEnd();
    }

    /// <summary>
    /// Shows the message for time seconds, then fades it out over 0.5 seconds; HideFreespinMsg then
    /// sets alpha back to 1 so the next message is visible.
    /// </summary>
    void ShowFreespinMsg(string msg, float time) {    
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);
        StartCoroutine(DelayAction(time, () => {
            FreespinMsgTextPro.DOFade(0f, 0.5f).OnComplete(delegate {
                HideFreespinMsg();
            });
        }));
    }

    void HideFreespinMsg() {
        FreespinMsgTextPro.gameObject.SetActive(false);
        var color = FreespinMsgTextPro.color;
        color.a = 1f;
        FreespinMsgTextPro.color = color;
    }

    /// <summary>
    /// The free spin total is the reply's fchips minus the first spin's chips. A total above ten
    /// times the cost plays the mega win animation and sound and keeps the message for 10 seconds
    /// instead of 4; a total of 2200 on a cost of 200 is 11 times. After that time all free spin
    /// visuals and sounds are removed and the round ends through OnSpinEnd.
    /// </summary>
    void OnFreespinEnd() {
        long totalWin = spinResponse.fchips - spinResponse.firstSpin.chips;
        string totalMsg = "Free Spins Total Win:" + totalWin.ToString("#,##0") + "!";

        FreespinWinCoinBurst.SetActive(true);
        float time = 4f;
        float mul = (float)totalWin / (float)spinResponse.cost;
        if (mul > 10) {
            time = 10f;
            MegaWinAnimator.gameObject.SetActive(true);
            MegaWinAnimator.Play();
            AudioManager.Instance.PlaySoundEffect(MeageWinClip);
        }

        ShowFreespinMsg(totalMsg, time);        

        StartCoroutine(DelayAction(time, () => {     
            MegaWinAnimator.gameObject.SetActive(false);
            FreespinWinCoinBurst.SetActive(false);
            FreespinTipPanel.gameObject.SetActive(false);
            AudioManager.Instance.StopSoundEffect(FreespinBackgroundClip);
            AudioManager.Instance.StopSoundEffect(MeageWinClip);
            ShowFreespinLight(false);

            SetWheelToFreespin(false);
            OnSpinEnd();
        }));
    }

    /// <summary>
    /// A won round waits 0.5 seconds and auto spin adds 0.5 more, so a win during auto spin waits 1
    /// second before OnShowEffectEnd and a loss outside auto spin waits none. The coroutine is kept
    /// in DelayShowEffectCoroutine, which InitIdle clears.
    /// </summary>
    void OnSpinEnd() {
        float costTime = 0;
        float delayTime = 0;
        if (bWinGame) {
            costTime = 0.5f;
        }

        if (IsInState("AutoSpin")) {
            delayTime = costTime + 0.5f;
        }
        else {
            delayTime = costTime;
        }

        Debug.Log("ShowResultCostTime:" + costTime);
        StopSpinSound();
        ShowSpinResult(costTime);
        Debug.Log("End of ShowSpin Result");

        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(delayTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Re-enables the bet and home buttons, then may open the big win wheel or the rating window
    /// for a WT_15X_MORE round; either one stops auto spin.
    /// </summary>
    public void OnShowEffectEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0f;
        Debug.Log("Show Win Results End");
        bIsShowResultEnd = true;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);

        //big win 
        if (CurWinType == WinType.WT_15X_MORE)
        {
            // Range(0, 100) with ints gives 0 to 99, and < chance means the wheel opens chance
            // times in 100, never at a chance of 0.
            if (UnityEngine.Random.Range(0, 100) < EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(CurWinNumber);
            }
            else if (UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }
        // The current state object handles what follows the finished round.
        GetCurState().OnSpinEnd();
    }

    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"] as JsonObject);
            User user = JsonHelper.DeserializeObject<User>(spinResultData["user"] as JsonObject);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>(spinResultData["expAndLevelAndBonus"] as JsonObject);

            if (WinChips > 0 && updateUserChips == true)
            {
                // The delayed update reads the player's chips after UpdateUser below has run, so
                // the text counts to the balance from the reply over time seconds.
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time, false);
                }));
            }
            UserController.Instance.UpdateUser(user);

            // The challenge part of the reply is read only when the slot economy enables
            // challenges, which matches the flag sent in the request.
            if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>(spinResultData["challenge"] as JsonObject);
                challengeManager.UpdateChallenge(challengeResult);
            }

            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Starts the highlight loop only if none is running; ClearHighlightResult must run first for a
    /// new set of wins to show.
    /// </summary>
    void HighlightResult(List<Win> wins)
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight(wins));
        }        
    }

    /// <summary>
    /// Each win's line holds one row offset per wheel, added to WheelMiddleLineIndex to find the
    /// tile, so an offset of -1 on wheel 0 picks the tile one index before the middle. Offsets past
    /// the wheel count are ignored.
    /// </summary>
    void HighlightWinLines(bool bHighlight)
    {
        if (CurWins != null)
        {
            for (int i = 0; i < CurWins.Count; ++i)
            {
                Win perWinGroup = CurWins[i];

                for (int j = 0; j < perWinGroup.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_RapidFireSevens wheel = lineList[j];

                        if (bHighlight)
                            wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinGroup.line[j], 1f, 0);
                        else
                            wheel.StopShowChoice(GameDefines.WheelMiddleLineIndex + perWinGroup.line[j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loops until ClearHighlightResult stops it: all winning tiles light for 1 second, then after
    /// a 1.3 second wait each win lights alone for 1 second, followed by a 0.3 second pause. With
    /// two wins, one cycle lasts 1.3 + 2 + 0.3 = 3.6 seconds. It ends at once if no reply data is
    /// stored.
    /// </summary>
    IEnumerator ShowWinLinesHighLight(List<Win> wins)
    {
        if (spinResultData == null)
            yield break;

        DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"] as JsonObject);

        if (wins.Count <= 0)
            yield return null;

        float showAllLinesTime = 1f;
        float showPerItemTime = 1f;

        while (true)
        {
            for (int i = 0; i < wins.Count; ++i)
            {
                Win perWinGroup = wins[i];

                for (int j = 0; j < perWinGroup.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_RapidFireSevens wheel = lineList[j];
                        wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinGroup.line[j], showAllLinesTime, 1);
                    }
                }
            }

            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            for (int i = 0; i < wins.Count; ++i)
            {
                Win perWinLine = wins[i];

                for (int j = 0; j < perWinLine.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_RapidFireSevens wheel = lineList[j];
                        wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j], showPerItemTime, 1);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Stops the highlight coroutine before clearing the tiles, so it cannot light them again; the
    /// clearing pass works from CurWins.
    /// </summary>
    void ClearHighlightResult()
    {
        if(WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
        HighlightWinLines(false);
    }
    
    /// <summary>
    /// Maps the win-to-cost ratio to a tier, counting each lower bound as part of the higher tier:
    /// 0.5 gives WT_LE_1X, 4 gives WT_4X_5X and 9 gives WT_9X_12X. Anything left unmatched,
    /// including 15 and above or a NaN ratio, falls to WT_15X_MORE.
    /// </summary>
    WinType GetWinTypeBy(float winTimes)
    {
        WinType type;
        if (winTimes <= 0)
        {
            type = WinType.WT_NOWIN;
        }
        else if (winTimes < 1)
        {
            type = WinType.WT_LE_1X;
        }
        else if (winTimes < 2)
        {
            type = WinType.WT_1X_2X;
        }
        else if (winTimes < 4)
        {
            type = WinType.WT_2X_4X;
        }
        else if (winTimes < 5)
        {
            type = WinType.WT_4X_5X;
        }
        else if (winTimes < 6)
        {
            type = WinType.WT_5X_6X;
        }
        else if (winTimes < 9)
        {
            type = WinType.WT_6X_9X;
        }
        else if (winTimes < 12)
        {
            type = WinType.WT_9X_12X;
        }
        else if (winTimes < 15)
        {
            type = WinType.WT_12X_15X;
        }
        else
        {
            type = WinType.WT_15X_MORE;
        }
        
        return type;
    }

    /// <summary>
    /// The tier comes from this spin's chips divided by the reply's cost and sets the sound, lights
    /// and popup; the returned play time drives the cleanup timer. A cost of zero makes the ratio
    /// infinite or NaN, and both map to WT_15X_MORE.
    /// </summary>
    float ShowWinEffectsByWinNumber(long winNum)
    {
        float winTimes = (float)winNum / (float)spinResponse.cost;

        WinType type = GetWinTypeBy( winTimes );
        int nRollingIndex = 0, nTerminatorIndex = 0;
        float playTime = WinSoundPlayTime[(int)type];

        // A progressive win hides the popup and shows the jackpot instead, timed by the tier of
        // the whole reply's total rather than this spin's tier.
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(_curSpin.chips, WinSoundPlayTime[(int)CurWinType]);
        }

        // Tiers below 5x get red lights and the first rolling sound. From 5x up to 15x, the popup
        // count-up and falling coins are added with colorful lights. At 15x or more the effects
        // are the same, with the third rolling sound.
        switch (type)
        {
            case WinType.WT_NOWIN:
                break;
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                nRollingIndex = (int)RollingSoundType.RST_ROLLING1;
                nTerminatorIndex = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                ShowLightEffect(RedLightEffectArray, true);
                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
                nRollingIndex = (int)RollingSoundType.RST_ROLLING2;
                nTerminatorIndex = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, playTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                break;
            case WinType.WT_15X_MORE:
                nRollingIndex = (int)RollingSoundType.RST_ROLLING3;
                nTerminatorIndex = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo( winPopupLabel, winNum, playTime );
                FallDownCoinEffect.StartToFall();
                ShowLightEffect( ColorfulLightEffectArray, true );
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }
        // The win label counts to the running total, not this spin's chips, over the same play
        // time as the rolling sound.
        SetWin(CurWinNumber, playTime);

        PlaySoundWhileTime(RollingSoundClipArray[nRollingIndex], playTime, RollingSoundClipArray[nTerminatorIndex]);

        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;
        return playTime;
    }

    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// When enabling, each animator is activated and played; when disabling, it is only
    /// deactivated.
    /// </summary>
    void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach(ImageAnimator effect in lightEffectArray)
        {
            effect.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                effect.Play();
            }
        }
    }

    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(PlayerDataManager.Instance.chipsText);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// What a press does depends on CurSpinState: when idle it starts a round if the player has
    /// enough chips, while rolling it asks the wheels to stop early, and during win effects it
    /// cancels the jackpot effect and completes the effect timer. Other states ignore it.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + CurSpinState);
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;

            // The chips text shows the balance minus the bet at once, before the server replies;
            // the balance from the reply arrives later through ShowSpinResult.
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = string.Empty + 0;
                winPopupLabel.text = string.Empty + 0;
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false, 2f, false);
                DoRemoteSpin();
                StartRoll();
            }
            else
            {
                // Without enough chips, auto spin stops, the machine returns to Idle and the
                // out-of-credit window opens.
                StopAutoSpin();
                GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();
            }
        }
        else if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            Debug.Log("I am in rolling effect...");
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            Debug.Log("I am showing effect...");
            if (jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }

            // Completing the timer runs its cleanup now, so the round moves on to free spins or
            // its end without waiting out the play time.
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone) {
                _showWinEffectTimer.CompleteRightNow();
            }
        }
    }
    // Make rolling stop
    public void StartToStopRolling()
    {
        // Only sets the flag; InfiniteRoll starts the stopping roll at its next cycle, and only
        // once bGetResult is also true.
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    void PlayResultAnimation()
    {
        DoRoll();
    }

    /// <summary>
    /// Each spin is sent as one line at betPerLine = mTotalBetAmount. The single reply holds the first
    /// spin and any free spins, plus fchips, the total for the whole response, which sets WinChips
    /// and CurWinType.
    /// </summary>
    public void RunRapidFireSevens() {
        JsonObject reqJson = new JsonObject();
        reqJson["slotId"] = SlotID;
        reqJson["betPerLine"] = mTotalBetAmount;
        reqJson["betLines"] = 1;

        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            reqJson["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, reqJson, (JsonObject data) =>
        {
            // The matrix and result fields are stored before bGetResult becomes true, since the
            // stopping roll can begin once that flag is set.
            WinChips = 0;
            spinResultData = data;
            spinResponse = JsonHelper.DeserializeObject<RapidFireSevensResponse>(data["result"] as JsonObject);
            _curSpin = spinResponse.firstSpin;
            SetResultMatrix(_curSpin.matrix);
            bWinProgressive = _curSpin.winProgressive; 
            bGetResult = true;
            WinChips = spinResponse.fchips;
            
            // The tier here comes from the whole reply's fchips, free spins included: 1600 on a
            // cost of 100 is 16 times, which gives WT_15X_MORE. It sets bWinGame, which drives the
            // OnSpinEnd delay, and the tier decides the big win check.
            float winTimes = ((float)spinResponse.fchips/ (float)spinResponse.cost);
            CurWinType = GetWinTypeBy( winTimes );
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

    void DoRemoteSpin()
    {
        RunRapidFireSevens();
    }

    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + GetCurState());
        GetCurState().OnSpinButtonPressed();
        bSpinButtonPressed = true;
    }
    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + GetCurState());
        GetCurState().OnSpinButtonReleased();
        bSpinButtonPressed = false;
    }

    /// <summary>
    /// Loops the clip for fTime seconds, then stops it and plays endSound once. The coroutine is
    /// created and stored before it starts, so StopDelaySound and StopAllDelaySound can stop it
    /// through the same handle.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        DelaySoundData dsd = new DelaySoundData();
        dsd.PlayingSound = audio;
        dsd.EndSound = endSound;

        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }
        dsd.CoroutineHandler = DelayAction(fTime, () =>
        {
            Debug.Log("Stop After:" + fTime + "," + dsd.PlayingSound.name);
            AudioManager.Instance.StopSoundEffect(audio);

            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound);
            }
        });
        StartCoroutine(dsd.CoroutineHandler);
        DelaySounds.Add(dsd);
    }

    /// <summary>
    /// Rotates through the spin clips on each roll: it stops the current one and loops the next, so
    /// with three clips index 2 moves to 0.
    /// </summary>
    public void PlaySpinSound()
    {
        if (nCurSpinSoundIndex >= 0 && nCurSpinSoundIndex < SpinSoundClipArray.Length)
        {
            AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);
            nCurSpinSoundIndex = (++nCurSpinSoundIndex) % SpinSoundClipArray.Length;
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
    /// Finds the first stored entry whose clip has the same name and is still playing, stops its
    /// timer and clip, plays its end sound and removes it; one entry is handled per call.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        if (audio == null)
        {
            return;
        }
        for (int i = 0; i < DelaySounds.Count; ++i)
        {
            if (DelaySounds[i].PlayingSound.name == audio.name &&
                AudioManager.Instance.IsPlaying(audio))
            {
                if (DelaySounds[i].CoroutineHandler != null)
                {
                    StopCoroutine(DelaySounds[i].CoroutineHandler);
                }
                AudioManager.Instance.StopSoundEffect(audio);
                AudioManager.Instance.PlaySoundEffect(DelaySounds[i].EndSound);
                DelaySounds.Remove(DelaySounds[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Walks the list and handles the first entry whose clip is still playing, in the same way as
    /// StopDelaySound; the loop exits after that entry.
    /// </summary>
    public void StopAllDelaySound()
    {
        for (int i = 0; i < DelaySounds.Count; ++i)
        {
            if (AudioManager.Instance.IsPlaying(DelaySounds[i].PlayingSound))
            {
                if (DelaySounds[i].CoroutineHandler != null)
                {
                    StopCoroutine(DelaySounds[i].CoroutineHandler);
                }
                AudioManager.Instance.StopSoundEffect(DelaySounds[i].PlayingSound);
                AudioManager.Instance.PlaySoundEffect(DelaySounds[i].EndSound);
                DelaySounds.Remove(DelaySounds[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Each rolling clip is matched by name, so any tier's loop that is still playing is cut short
    /// and followed by its terminator.
    /// </summary>
    public void StopAllRollingSounds()
    {
        foreach(AudioClip audio in RollingSoundClipArray)
        {
            StopDelaySound(audio);
        }
    }

    /// <summary>
    /// StartRoll disables both bet buttons and OnShowEffectEnd enables them again; disabled buttons
    /// are also greyed.
    /// </summary>
    public void SetBetUpButtonActive(bool enable)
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

    public void SetBetDownButtonActive(bool enable)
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
    /// While rolling, time is counted from the roll start: after 1 second with a reply, the wheels
    /// are told to stop. With no reply, an error shows after 30 seconds and the counter restarts,
    /// so the error appears again every 30 seconds while the wait goes on.
    /// </summary>
    void Update()
    {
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
        GetCurState().Update(Time.deltaTime);
        // Escape leaves for the lobby only when the machine is idle.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }
    
    /// <summary>
    /// Text used by ShowFreespinMsg for the free spin total.
    /// </summary>
    public TextMeshProUGUI FreespinMsgTextPro;
}
