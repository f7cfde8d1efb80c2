/*
 * Runs a reel slot machine whose reels spin until a server reply arrives, stop one after another,
 * may slide to a final layout, show win effects by size, and then play any respins from the reply
 * one by one. Spin sends the request through RunFiveXSliding and starts InfiniteRoll. Once a
 * result is in, Update calls StartToStopRolling, so InfiniteRoll hands over to DoExpectWinRoll.
 * Each reel's stop goes to OnWheelEnd, and the reel at index 2 carries the flow through
 * CheckSliding, ShowWinEffectsByWinNumber and CheckRespin, then the respin chain, to OnSpinEnd and
 * OnShowEffectEnd. These callbacks share CurSpinState, spinResult, _curSpin, curRespins and
 * _curRespinIndex, and the base-class state machine receives OnSpinEnd last.
 */
using SimpleJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.PomeloClient;
using Facebook.Unity;
using UnityEngine.UI;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using StarUtil;
using SceneManager = Assets.Casino.Scripts.Global.SceneManager;

/// <summary>
/// The spin is a chain of callbacks and coroutines rather than one method. CurSpinState decides
/// what a spin-button press does at each point of that chain.
/// </summary>
public class FiveXSliding : SlotMachine
{
    /// <summary>
    /// Indexes into RollingSoundClipArray. Each tier has a looping clip followed by its terminator
    /// clip, so the array needs at least six clips in this order.
    /// </summary>
    private enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM
    }

    /// <summary>
    /// Spin reacts to IDLE (start), ROLLING (force a stop) and BEGINSHOWEFFECT (finish the
    /// win-effect timer early). Presses in SHOWRESULTROLLING or SHOWEFFCTEND do nothing.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND
    }

    /// <summary>
    /// These light sets are switched on by win tier in ShowWinEffectsByWinNumber, and
    /// StopWinEffects switches all three off.
    /// </summary>
    public ImageAnimator[] RedLightEffectArray;            
    public ImageAnimator[] MachineLightEffectArray;        
    public ImageAnimator[] ColorfulLightEffectArray;       

    /// <summary>
    /// ExpectWinLightEffectArray2 and 3 light during the bNeedWheelTwoExpectWin and
    /// bNeedWheelThreeExpectWin anticipation.
    /// </summary>
    public ImageAnimator[] ExpectWinLightEffectArray2;     
    public ImageAnimator[] ExpectWinLightEffectArray3;     
    /// <summary>
    /// The respin code uses indexes 0 and 2, matching the two reels that roll in a respin, so this
    /// needs at least three entries.
    /// </summary>
    public ImageAnimator[] RespinExpectEffect;     

    

    public Transform[] lines;       
    /// <summary>
    /// ShowWinHighLight indexes this by reel, so it needs at least totalLine entries.
    /// </summary>
    public HighLightSlotTile[] HighLightItems;              
    public GameObject HighLightMask;                       

    [HideInInspector]
    public long WinChips = 150;

    private Vector3 cellSize = new Vector3(1.6f, 1f, 1f);   
    public float TileSepratorSpace;                       
    public float LineSepratorSpace = 0.2f;                  
    [HideInInspector]
    public int totalLine;                                   
    private int totalCell;                                  
    [HideInInspector]
    public bool bGetResult = false;                         
    /// <summary>
    /// Set by StartToStopRolling and cleared only in OnShowEffectEnd. Together with bGetResult, it
    /// lets InfiniteRoll break out.
    /// </summary>
    private bool bStopSpinWhenRoll = false;                 
    private Vector3 cellScale = new Vector3(1f, 1f, 1f);
    private bool bWinGame = false;                           
    private PayTable payTable;                               

    /// <summary>
    /// Index of the spin loop now playing in SpinSoundClipArray. PlaySpinSound advances it before
    /// playing.
    /// </summary>
    int nCurSpinSoundIndex = 0;                             
    public AudioClip[] SpinSoundClipArray;                 
    public AudioClip[] RollingSoundClipArray;              
    public AudioClip[] BonusSoundClipArray;                
    public AudioClip ReelAnticipationSoundClip;           
    public AudioClip RespinAnticipationSoundClipBegin;    
    public AudioClip RespinAnticipationSoundClipEnd;      
    public AudioClip RespinFeatureBell;                    
    public AudioClip NudgeSoundClip;                       
    

    

    [HideInInspector]
    public bool bIsShowResultEnd = true;                    

    [HideInInspector]
    public bool bIsForceToStop = false;                     
    private Coroutine RollCoroutine;                        
    public Coroutine DelayShowEffectCoroutine;              
    private SlotWheel_FiveXSliding[] lineList;              

    private bool bNeedExpectWin;                           
    /// <summary>
    /// Per-reel flags read by InfiniteRollWheel. Once an index is true, that reel's endless roll
    /// ends and its callback runs.
    /// </summary>
    private bool[] beginExpectRespinWheel = new bool[3];
    private bool bBeginExpectRespinWheelThree;             

    [HideInInspector]
    public bool bNeedWheelTwoExpectWin;                     
    [HideInInspector]
    public bool bNeedWheelThreeExpectWin;                   

    private int wildIndex = 10;                             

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

    private Coroutine WinHighlightCoroutine = null;         
    private Coroutine WinLinesHighlightCoroutine = null;    

    /// <summary>
    /// Sized to MaxLineNum in Start, and reset to false at each spin reply and each respin.
    /// </summary>
    [HideInInspector]
    public bool[] ResultHaveBlank;                          
    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    /// <summary>
    /// Seconds of rolling before Update starts stopping the reels, provided a result is present.
    /// </summary>
    float NormalAutoStopTime = 1f;                          
    /// <summary>
    /// Seconds without a reply before Update shows a connection error. The counter then restarts,
    /// so the error repeats each such period while the reply is still missing.
    /// </summary>
    float MaxWaitStopTime = 30f;                           
    /// <summary>
    /// Seconds of win effects for each WinType, filled in Start. The value is both the effect
    /// duration and the wait before the flow moves on.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    /// <summary>
    /// Links a looping clip, the coroutine that will stop it and the clip to play after it, so
    /// StopDelaySound can end the loop early.
    /// </summary>
    struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    }

    private SpinStateType CurSpinState;                     
    /// <summary>
    /// Seconds spent in SST_ROLLING, counted in Update.
    /// </summary>
    private float fCurRollTime = 0f;                       
    private WinType CurWinType;

    /// <summary>
    /// InitSlotType sets up Globals for this slot before InitArena asks Globals for blank and
    /// random tile types.
    /// </summary>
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
       
        // Example: a win of 10 times the cost falls in WT_9X_12X, so its effects last 12 seconds.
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



        tournamentManager.InitTournament(this.SlotID, this.mTotalBetAmount);
        tournamentManager.UpdateBet(mTotalBetAmount);
    }

    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    /// <summary>
    /// Registers the base-class states by name. "Idle" and "AutoSpin" are the names used with
    /// GoToState and IsInState elsewhere in this class.
    /// </summary>
    void InitStates()
    {
        AddState(new SlotMachineStateIdle<FiveXSliding>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<FiveXSliding>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<FiveXSliding>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<FiveXSliding>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<FiveXSliding>(this, "AutoRespin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }
    /// <summary>
    /// Counts winLabel up to val over time seconds through NumberCounter.
    /// </summary>
    private void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time); 
    }

    public void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Idle setup for the base class. Dropping the coroutine reference lets the next spin start a
    /// new effect delay.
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
    /// Builds each reel at runtime. A Base object under this machine holds a Line child carrying
    /// SlotWheel_FiveXSliding, and the Line holds totalCell tile instances built from
    /// cellItemPrefab.
    /// </summary>
    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lines = new Transform[totalLine];
        lineList = new SlotWheel_FiveXSliding[totalLine];

        float tileWidth = cellItemPrefab.GetComponent<SlotTile_FiveXSliding>().ShapeWidth;
        float tileHeight = cellItemPrefab.GetComponent<SlotTile_FiveXSliding>().ShapeHeight;

        // Tiles sit half a tile height apart, so a symbol and the blank after it share one tile
        // height.
        float fMarginY = tileHeight / 2.0f;
        
        
        Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);
        List<int> ignoreList = new List<int>();
        ignoreList.Add(5);

        for (int nLoop = 0; nLoop < totalLine; ++nLoop)
        {
            
            GameObject baseLine = new GameObject();
            baseLine.name = "Base" + (nLoop + 1).ToString("000");
            RectTransform rectTransform = baseLine.AddComponent<RectTransform>();
            baseLine.transform.SetParent(this.transform);
            baseLine.transform.localScale = Vector3.one;

            GameObject newLine = new GameObject();
            newLine.transform.parent = baseLine.transform;
            newLine.AddComponent<RectTransform>();
            SlotWheel_FiveXSliding wheel = newLine.AddComponent<SlotWheel_FiveXSliding>();

            Transform transLine = newLine.transform;
            lines[nLoop] = transLine;

            transLine.SetParent(baseLine.transform);
            rectTransform.localPosition = new Vector3(0f, 0f, 0f);

            // Reels are laid out left to right from LeftTopLocPos, one tile width plus
            // LineSepratorSpace apart, with each reel centred in its slot.
            float fLocX = LeftTopLocPos.localPosition.x + nLoop * (tileWidth + LineSepratorSpace) + tileWidth / 2.0f;
            float fLocY = tileHeight;

            transLine.localPosition = new Vector3(fLocX, fLocY, 0f);
            transLine.localScale = Vector3.one;
            
            newLine.name = "Line" + (nLoop + 1).ToString("000");
            wheel.Items = new SlotTile_FiveXSliding[totalCell];
            for (int j = 0; j < totalCell; ++j)
            {
                GameObject instObj = Instantiate(cellItemPrefab);
                instObj.name = "Tile" + (j + 1).ToString("000");
                Transform itemTransform = instObj.transform;
                SlotTile_FiveXSliding tileScript = instObj.GetComponent<SlotTile_FiveXSliding>();
                
                // Even positions hold symbols and odd positions hold the blank item from Globals,
                // so symbols and blanks alternate down each reel.
                if (j % 2 == 0)
                {
                    
                    // Reels 0 and 2 draw their starting symbols while leaving out type 5, as
                    // listed in ignoreList. Reel 1 can show any type below MaxCellTypeNum - 1.
                    if (nLoop == 0 || nLoop == 2)
                        tileScript.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, ignoreList));
                    else
                        tileScript.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                }
                else
                {
                    tileScript.SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                
                wheel.Items[j] = tileScript;
                tileScript.idx = j;
                itemTransform.SetParent(transLine);
                // Tile j sits at y = fMarginY - j * fMarginY. With fMarginY 0.5, tiles 0, 1 and 2
                // land at 0.5, 0 and -0.5.
                itemTransform.localPosition = Vector3.down * (j * fMarginY - fMarginY);
                
                itemTransform.localScale = Vector3.one;
                itemTransform.localRotation = Quaternion.identity;
                tileScript.OnTileMoveEnd = wheel.OnLastTileMoveEnd;
            }

            wheel.Index = nLoop;

            lineList[nLoop] = wheel;

            // These callbacks lead back into this class: OnWheelEnd drives what happens after a
            // stop, and OnWheelMoveTimesLeft plays the stop sound.
            wheel.OnWheelMoveEnd = OnWheelEnd;
            wheel.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
            

        }        
    }

    /// <summary>
    /// Stops rolling win sounds with their end clips, clears line highlights, turns off light
    /// effects, stops the label counters and ends the coin fall. Runs before each spin and each
    /// respin.
    /// </summary>
    public void StopAllEffect()
    {
        StopAllRollingSounds();

        ClearHighlightResult();                 
        StopWinEffects();                       
        StopTextEffect();

        FallDownCoinEffect.StopToFall();        
    }

    /// <summary>
    /// Resets each reel through its own Reset before a new spin.
    /// </summary>
    void ResetWheels()
    {
        foreach (Transform line in lines)
        {
            line.GetComponent<SlotWheel_FiveXSliding>().Reset();
        }
    }

    /// <summary>
    /// Looping sounds started by PlaySoundWhileTime. Entries stay in the list after their timer
    /// ends, until StartRoll clears it.
    /// </summary>
    List<DelaySoundData> DelaySounds = new List<DelaySoundData>();

    /// <summary>
    /// StopAllEffect runs before DelaySounds.Clear. This way any win loop still playing is stopped,
    /// with its end clip, while its entry is still listed.
    /// </summary>
    void StartRoll()
    {
        
        StopAllEffect();

        ResetWheels();
        
        // InfiniteRoll keeps the reels turning until a result is in and a stop has been requested.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        bIsShowResultEnd = false;
        bNeedExpectWin = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;
        bNeedRespin = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        CurWinNumber = 0;
        _curRespinIndex = 0;
        // Respins replace the end callbacks of reels 0 and 2, so every reel is pointed back at
        // OnWheelEnd for a normal spin.
        for (int nLoop = 0; nLoop < totalLine; ++nLoop)
        {
            lineList[nLoop].OnWheelMoveEnd = OnWheelEnd;
        }
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        
        
        
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a response from Configs/FiveXSliding.json in the editor and sets up the matrices the
    /// same way the server callback in RunFiveXSliding does. It leaves bGetResult and the win
    /// fields unchanged.
    /// </summary>
    void FakeData()
    {
        var file = FileManager.OpenReadFileInEditor("Configs/FiveXSliding.json");
        spinResult = JsonHelper.DeserializeObject<FiveXSlidingResponse>(file.ReadToEnd());
        _curSpin = spinResult.firstSpin;
        curRespins = spinResult.firstSpin.respins;
        // A non-empty originMatrix means the reels first land on originMatrix, and CheckSliding
        // later moves them to matrix.
        if (_curSpin.originMatrix != null && _curSpin.originMatrix.Count > 0)
        {
            _bNeedSliding = true;
            SetResultMatrix(_curSpin.originMatrix);
        }
        else
        {
            _bNeedSliding = false;
            SetResultMatrix(_curSpin.matrix);
        }
    }

    /// <summary>
    /// Copies rows into a MaxLineNum by ResultCellNumPerLine grid as lower-case strings. Cells the
    /// input leaves out stay null. Input with more rows or cells than that grid throws
    /// IndexOutOfRangeException.
    /// </summary>
    string[,] GetMatrixFrom(List<List<string>> inMatrix)
    {
        string[,] ret = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        for (int lineNum = 0; lineNum < inMatrix.Count; ++lineNum)
        {
            List<string> line = inMatrix[lineNum];
            for (int cellNum = 0; cellNum < line.Count; ++cellNum)
            {
                ret[lineNum, cellNum] = line[cellNum].ToLower();
            }
        }
        return ret;
    }

    /// <summary>
    /// These three setters differ only in which Globals matrix they fill: the first-spin result,
    /// the respin result or the slid result.
    /// </summary>
    void SetResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetResultMatrix(GetMatrixFrom(inMatrix));
    }

    void SetRespinResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetRespinResultMatrix(GetMatrixFrom(inMatrix));
    }

    void SetSlidingResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetSlidingResultMatrix(GetMatrixFrom(inMatrix));
    }

    /// <summary>
    /// Every fTime seconds, every reel rolls one more cell. The stop check runs after each wait, so
    /// the reels make at least one more pass after a stop is requested before PlayResultAnimation
    /// takes over.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
        while (true)
        {
            for (int i = 0; i < totalLine; ++i)
            {
                Transform line = lines[i];
                SlotWheel_FiveXSliding lineScript = line.GetComponent<SlotWheel_FiveXSliding>();
                lineScript.StartRollCell();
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
    /// Rolls one reel every fRepeatTime seconds until beginExpectRespinWheel[index] turns true,
    /// then calls endCallBack once. In a respin, this keeps reel 2 moving until reel 0 has stopped.
    /// </summary>
    public IEnumerator InfiniteRollWheel(int index, float fRepeatTime, Action endCallBack)
    {
        Transform line = lines[index];
        while (true)
        {
            var lineScript = line.GetComponent<SlotWheel_FiveXSliding>();
            lineScript.StartRollCell();

            yield return new WaitForSeconds(fRepeatTime);
            
            if (beginExpectRespinWheel[index])
            {
                endCallBack();
                break;
            }
        }
    }

    /// <summary>
    /// Receives the moves left on a reel. At one move left, the respin anticipation loop stops and
    /// the stop clip plays.
    /// </summary>
    void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.StopSoundEffect(RespinAnticipationSoundClipBegin);
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    void DoRoll()
    {
        
        DoExpectWinRoll();
    }

    /// <summary>
    /// Switches to SST_SHOWRESULTROLLING, where spin presses are ignored. Then it starts each
    /// reel's final roll with its own step count and timings from JudgeExpectWin.
    /// </summary>
    void DoExpectWinRoll()
    {
        int[] wheelCount;
        float[] repeatMoveTime;
        float[] lastMoveTime;
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime);
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        for (int nLoop = 0; nLoop < totalLine; ++nLoop)
        {
            StartCoroutine(lineList[nLoop].RollWheel(wheelCount[nLoop], repeatMoveTime[nLoop], lastMoveTime[nLoop]));
        }
    }

    /// <summary>
    /// Reel i gets baseCount + i * 8 steps, so reels stop left to right. For example, with
    /// ResultCellNumPerLine 5, baseCount is 6 and the counts are 6, 14 and 22. A forced stop sets
    /// the extra to 0, so every reel gets baseCount. The arrays hold three entries, one per reel
    /// index 0 to 2.
    /// </summary>
    void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine + 1;
        int nAddCount = 8;
        if (bIsForceToStop) nAddCount = 0;
        wheelCount = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };
        for (int i = 0; i < totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * nAddCount;
        }
    }

    /// <summary>
    /// Dispatches by reel index. The reel at index 2 gets the most steps unless a forced stop evens
    /// them out, and its stop carries the flow on to sliding, wins and respins.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        SlotWheel_FiveXSliding slidingWheel = wheel as SlotWheel_FiveXSliding;
        switch (slidingWheel.Index)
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
    /// When bNeedWheelTwoExpectWin is set, marks the ExpectWinArray[0] cells on reel 0, lights
    /// ExpectWinLightEffectArray2 and swaps the spin loop for the anticipation sound.
    /// </summary>
    private void OnExpectWinWheelOneEnd()
    {
        if (bNeedWheelTwoExpectWin) 
        {
            for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; ++i)
            {
                lines[0].GetComponent<SlotWheel_FiveXSliding>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }
            ShowLightEffect(ExpectWinLightEffectArray2, true);
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0]);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            StopSpinSound();
        }
    }

    /// <summary>
    /// Ends the bNeedWheelTwoExpectWin effect. It then either starts the bNeedWheelThreeExpectWin
    /// effect on the cells listed for reels 0 and 1, or removes the reel 0 marks. The Count checks
    /// keep a short ExpectWinArray from being read past its end.
    /// </summary>
    private void OnExpectWinWheelTwoEnd()
    {
        if (bNeedWheelTwoExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray2, false);
            if (bNeedPlayBonus2)
            {
                AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[1]);
            }
            AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
        }
        if (bNeedWheelThreeExpectWin)
        {
            
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; ++i)
                {
                    lines[0].GetComponent<SlotWheel_FiveXSliding>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }
            
            if (Globals.Instance.ExpectWinArray.Count > 1)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[1].Count; ++i)
                {
                    lines[1].GetComponent<SlotWheel_FiveXSliding>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[1][i]);
                }
            }
            
            
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            StopSpinSound();
        }
        else
        {
            
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; ++i)
                {
                    lines[0].GetComponent<SlotWheel_FiveXSliding>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the effect duration for the win type of the last reply, or 0 when that reply had no
    /// win.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if (bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        return 0;
    }

    /// <summary>
    /// Runs after the last reel of a normal spin stops. It waits for any slide, shows the first
    /// spin's win, and once the effect time has passed stops the effects and checks for respins.
    /// </summary>
    private void OnExpectWinWheelThreeEnd()
    {
        StopSpinSound();        
        float delayTime = CheckSliding();
        StartCoroutine(DelayAction(delayTime, () => 
        {
            if (spinResult.firstSpin.wins.Count > 0)
            {
                CurWinNumber += spinResult.firstSpin.chips;
                // The closures capture delayTime. After a win it holds the effect time. With no
                // win it still holds the slide delay, so the timer waits that long again before
                // CheckRespin.
                delayTime = ShowWinEffectsByWinNumber(spinResult.firstSpin.chips);
            }
            // After a win, the state is SST_BEGINSHOWEFFECT, so a spin press can complete this
            // timer early through _showWinEffectTimer.
            _showWinEffectTimer = Timer.Register(delayTime, () => { 
                StopWinEffects();
                
                CheckRespin(); 
            });
        }));        
    }

    /// <summary>
    /// Tile types 5 to 8 are the ones CheckSliding looks for. Type 5 is also the one InitArena
    /// keeps off the starting tiles of reels 0 and 2.
    /// </summary>
    bool CheckIsNudgeTile(int tileType)
    {
        if (tileType == 6 || tileType == 7 || tileType == 8 || tileType == 5)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only when the result had an originMatrix. It stores the final matrix as the sliding
    /// result, finds the first nudge tile on each reel from cell 2 onward, and rolls that reel by
    /// the tile's distance from the middle line. Example: with WheelMiddleLineIndex 2 and the first
    /// nudge tile at cell 4, the reel moves by 2, while a nudge tile on the middle line gives 0 and
    /// no move. Returns the longest slide time plus 0.1 s, or 0 if nothing moved.
    /// </summary>
    float CheckSliding()
    {
        if (_bNeedSliding)
        {
            SetSlidingResultMatrix(_curSpin.matrix);
            // Sized for reel indexes 0 to 2. A 0 means that reel does not slide.
            int[] nudgeNums = new int[3] { 0, 0, 0 };
            for (int i = 0; i < lineList.Length; ++i)
            {
                var wheel = lineList[i];                
                for (int j = 2; j < GameDefines.ResultCellNumPerLine; ++j)
                {
                    var tile = wheel.GetTileByIndex(j);
                    if (CheckIsNudgeTile(tile.GetTileType()))
                    {
                        nudgeNums[i] = j - GameDefines.WheelMiddleLineIndex;
                        break;
                    }
                }
            }
            float maxNeedSlidingTime = 0;
            float slidingTime = 0;
            for (int i = 0; i < nudgeNums.Length; ++i)
            {
                if (nudgeNums[i] != 0)
                {
                    slidingTime = lineList[i].RollCellWithOffset(nudgeNums[i], 0.2f, 0.1f);
                    if (slidingTime > maxNeedSlidingTime)
                    {
                        maxNeedSlidingTime = slidingTime;
                    }
                }
            }
            if (maxNeedSlidingTime > 0)
            {
                // The nudge clip plays once, however many reels slide.
                AudioManager.Instance.PlaySoundEffect(NudgeSoundClip);
                maxNeedSlidingTime += 0.1f;
            }
            return maxNeedSlidingTime;
        }
        return 0f;
    }

    /// <summary>
    /// isInRespin lets StartRespin run. The 1.5 s delay leaves time for the respin bell before the
    /// first respin starts.
    /// </summary>
    void CheckRespin()
    {
        if (curRespins.Count > 0)
        {
            isInRespin = true;
            AudioManager.Instance.PlaySoundEffect(RespinFeatureBell);
            StartCoroutine(DelayAction(1.5f, () => 
            {
                StartRespin();
            }));            
        }
        else
        {
            OnSpinEnd();
        }
    }    

    /// <summary>
    /// Index into curRespins of the respin being played. StartRoll resets it to 0 and
    /// OnOnceRespinEnd advances it.
    /// </summary>
    private int _curRespinIndex = 0;
    /// <summary>
    /// The pending timer that ends the current win display. Spin can complete it early.
    /// </summary>
    private Timer _showWinEffectTimer;

    /// <summary>
    /// Plays curRespins[_curRespinIndex] on reels 0 and 2 only. Reel 0 rolls 70 steps, while reel 2
    /// turns without end until reel 0 has stopped and then rolls its own 70 steps. Once the index
    /// passes the last respin, the spin ends through OnRespinEnd.
    /// </summary>
    void StartRespin()
    {
        if (isInRespin && _curRespinIndex < curRespins.Count)
        {
            StopAllEffect();
            AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin, true);
            // The state is SST_ROLLING again, so Update's auto-stop and a spin press behave as in
            // a normal roll until the win effects set SST_BEGINSHOWEFFECT.
            SetCurSpinState(SpinStateType.SST_ROLLING);
            bIsForceToStop = false;
            bIsShowResultEnd = false;
            SetBetDownButtonActive(false);
            SetBetUpButtonActive(false);
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                ResultHaveBlank[i] = false;
            }
            _curSpin = curRespins[_curRespinIndex];
            if (_curSpin.originMatrix != null && _curSpin.originMatrix.Count > 0)
            {
                _bNeedSliding = true;
                SetRespinResultMatrix(_curSpin.originMatrix);
            }
            else
            {
                _bNeedSliding = false;
                SetRespinResultMatrix(_curSpin.matrix);
            }
            // The respin result is already in hand, so bGetResult is set at once.
            bGetResult = true;
            lines[0].GetComponent<SlotWheel_FiveXSliding>().IsRespin = true;
            lines[2].GetComponent<SlotWheel_FiveXSliding>().IsRespin = true;
            RespinExpectEffect[0].gameObject.SetActive(true);
            RespinExpectEffect[0].Play();
            StartCoroutine(lineList[0].RollWheel(70, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
            // Reel 0's end callback is swapped, so its stop starts the reel 2 handover instead of
            // the normal flow. StartRoll restores it.
            lineList[0].OnWheelMoveEnd = OnRespinWheelOneStop;
            // Cleared before reel 2's endless roll starts, because a true left over from the
            // previous respin would end that roll at its first check.
            SetBeginExpectRespinWheel(2, false);
            StartCoroutine(InfiniteRollWheel(2, GameDefines.RepeatTime, OnRespinWheelThreeStart));

        }
        else
        {
            OnRespinEnd();
        }
    }

    /// <summary>
    /// Waits 0.5 s, then moves on to the next respin. StartRespin ends the spin once the index
    /// passes the last respin.
    /// </summary>
    void OnOnceRespinEnd()
    {
        float nextRespinDelay = 0.5f;
        StartCoroutine(DelayAction(nextRespinDelay, () =>
        {
            _curRespinIndex++;
            StartRespin();
        }));        
    }

    void OnRespinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// Applies the server's user data, then waits before OnShowEffectEnd: 0.5 s if the reply was a
    /// win, plus another 0.5 s in AutoSpin. For a win during auto spin, the chips count for 0.5 s
    /// and the end comes after 1 s. For a loss in a single spin, the end is scheduled with no
    /// delay.
    /// </summary>
    void OnSpinEnd()
    {
        float delayTime = 0;
        float delayTimeToEnd = 0;
        if (bWinGame)
        {
            delayTime = 0.5f;
        }
        if (IsInState("AutoSpin"))
        {
            delayTimeToEnd = delayTime + 0.5f;
        }
        else
        {
            delayTimeToEnd = delayTime;
        }        

        Debug.Log("ShowResultCostTime:" + delayTime);
        StopSpinSound();
        ShowSpinResult(delayTime);
        Debug.Log("End of ShowSpin Result");
        // Set before the delay, so a spin press in this window only tries to complete the win
        // timer.
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(delayTimeToEnd, () => { OnShowEffectEnd(); }));
    }

    /// <summary>
    /// Re-enables the bet and home buttons, offers the big-win wheel or the rating prompt for
    /// WT_15X_MORE, and then hands control to the current state.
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
        
        if (CurWinType == WinType.WT_15X_MORE)
        {
            // Range(0, 100) gives 0 to 99, so the wheel opens chance times in 100: never at 0,
            // always at 100. The rating prompt is shown only when the wheel is not.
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
        // Called last, after the flags and buttons have been reset.
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Reads the user and level bonus from the raw reply, then updates the stored user, the level
    /// bar and any level-up window. Passing false for updateUserChips skips the chip text
    /// animation.
    /// </summary>
    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"] as JsonObject);
            User user = JsonHelper.DeserializeObject<User>(spinResultData["user"] as JsonObject);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>(spinResultData["expAndLevelAndBonus"] as JsonObject);

            // WinChips is reset to 0 when each reply arrives and then set to the spin's total,
            // fchips. So the counting animation runs when the spin or its respins won. The user is
            // still updated from the server either way.
            if (WinChips > 0 && updateUserChips)
            {
                // The chip count is read inside the delayed action rather than now, so it can
                // reflect the user stored by UpdateUser below.
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                }));
            }
            UserController.Instance.UpdateUser(user);
            
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Starts the win-line highlight loop unless one is already running.
    /// </summary>
    void HighlightResult()
    {
        if (null == WinLinesHighlightCoroutine)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    /// <summary>
    /// For each win, win.line[j] is reel j's row offset from the middle line. Entries past the last
    /// reel are skipped.
    /// </summary>
    void HighlightWinLines(bool bHighlight)
    {
        if (CurWins != null)
        {
            for (int i = 0; i < CurWins.Count; ++i)
            {
                Win win = CurWins[i];
                for (int j = 0; j < win.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        Transform line = lines[j];
                        SlotWheel_FiveXSliding wheelscript = line.GetComponent<SlotWheel_FiveXSliding>();                        
                        if (bHighlight) wheelscript.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], 1f, 0);
                        else wheelscript.StopShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j]);
                    }
                }                                
            }
        }
    }

    /// <summary>
    /// Endless loop: turns on every HighLightItems entry, lights them one by one 0.4 s apart, twice
    /// with a 0.5 s pause between, then hides them and waits 1 s. It runs until stopped from
    /// outside.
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
            
            for (int i = 0; i < totalLine; ++i)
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
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Endless loop: shows all win cells for 1 s and pauses 0.3 s more, then shows each win's cells
    /// in turn for 1 s, then waits 0.3 s before repeating. CurWins is refreshed here from the raw
    /// reply, and HighlightWinLines reads it when clearing.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        if (spinResultData == null) yield return null;
        DDSpinResult data = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"] as JsonObject);
        CurWins = data.wins;
        float showAllLinesTime = 1f;
        float showPerItemTime  = 1f;
        while(true)
        {
            
            for (int i = 0; i < CurWins.Count; ++i)
            {
                Win win = CurWins[i];
                for (int j = 0; j < win.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        Transform line = lines[j];
                        SlotWheel_FiveXSliding wheelscript = line.GetComponent<SlotWheel_FiveXSliding>();
                        wheelscript.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], showAllLinesTime, 1);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);
            
            for (int i = 0; i < CurWins.Count; ++i)
            {
                Win win = CurWins[i];
                for (int j = 0; j < win.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        Transform line = lines[j];
                        SlotWheel_FiveXSliding wheelscript = line.GetComponent<SlotWheel_FiveXSliding>();
                        wheelscript.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], showPerItemTime, 1);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }
            yield return new WaitForSeconds(0.3f);

            
        }
        

    }
    /// <summary>
    /// Stops the loop first so it cannot relight cells, then removes the marks for CurWins.
    /// </summary>
    void ClearHighlightResult()
    {
        if (null != WinLinesHighlightCoroutine)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
        HighlightWinLines(false);
    }

    /// <summary>
    /// Tiers of a win measured in multiples of the spin cost. WT_MAXNUM sizes WinSoundPlayTime.
    /// </summary>
    enum WinType
    {
        WT_NOWIN,                       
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
    }

    /// <summary>
    /// Each upper bound is exclusive: 2.0 gives WT_2X_4X and 1.99 gives WT_1X_2X. A value of 0 or
    /// less gives WT_NOWIN, and 15 or more gives WT_15X_MORE.
    /// </summary>
    WinType GetWinTypeBy(float winTimes)
    {
        WinType resType = WinType.WT_NOWIN;
        if (winTimes <= 0)
            resType = WinType.WT_NOWIN;
        else if (winTimes < 1)
            resType = WinType.WT_LE_1X;
        else if (winTimes < 2)
            resType = WinType.WT_1X_2X;
        else if (winTimes < 4)
            resType = WinType.WT_2X_4X;
        else if (winTimes < 5)
            resType = WinType.WT_4X_5X;
        else if (winTimes < 6)
            resType = WinType.WT_5X_6X;
        else if (winTimes < 9)
            resType = WinType.WT_6X_9X;
        else if (winTimes < 12)
            resType = WinType.WT_9X_12X;
        else if (winTimes < 15)
            resType = WinType.WT_12X_15X;
        else
            resType = WinType.WT_15X_MORE;
        return resType;
    }

    
    

    /// <summary>
    /// Picks the light, popup, coin and sound effects for winNum relative to spinResult.cost, and
    /// returns their duration. Example: 600 chips on a cost of 100 is 6 times, so WT_6X_9X loops
    /// the second rolling clip for 10 s while the popup counts up and coins fall. winLabel counts
    /// to the running CurWinNumber, not just winNum.
    /// </summary>
    float ShowWinEffectsByWinNumber(long winNum)
    {
        // Divides in double, so a cost of 0 with a positive win gives infinity, which falls
        // through to WT_15X_MORE.
        float winTimes = (float)((double)winNum / (double)spinResult.cost);
        WinType curWinType = GetWinTypeBy(winTimes);
        int PlayingSoundType = 0;
        int PlayEndSoundType = 0;
        float Alltime = WinSoundPlayTime[(int)curWinType];
        switch (curWinType)
        {
            // With no win, both clip indexes stay 0, so the first rolling clip is used with a 0 s
            // duration.
            case WinType.WT_NOWIN:            
                break;
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                
                PlayingSoundType = (int)RollingSoundType.RST_ROLLING1;
                PlayEndSoundType = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                ShowLightEffect(RedLightEffectArray, true);
                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
                
                PlayingSoundType = (int)RollingSoundType.RST_ROLLING2;
                PlayEndSoundType = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, Alltime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                break;
            case WinType.WT_15X_MORE:          
                
                PlayingSoundType = (int)RollingSoundType.RST_ROLLING3;
                PlayEndSoundType = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, Alltime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }
        ShowLightEffect(MachineLightEffectArray, true);
        SetWin(CurWinNumber, Alltime);
        
        PlaySoundWhileTime(RollingSoundClipArray[PlayingSoundType], Alltime, RollingSoundClipArray[PlayEndSoundType]);
        // Setting SST_BEGINSHOWEFFECT here lets a spin press during the effects complete
        // _showWinEffectTimer early.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;
        return Alltime;
    }

    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// Enables and plays every animator in the array, or only disables them.
    /// </summary>
    void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator animator in lightEffectArray)
        {
            animator.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                animator.Play();
            }
        }
    }

    /// <summary>
    /// Stops the counters on the win, bet and popup labels and hides the popup.
    /// </summary>
    void StopTextEffect()
    {
        
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    #region SlotMachineService

    /// <summary>
    /// When idle, checks the bet against the player's chips, shows the chips minus the bet, sends
    /// the request and starts rolling. With too few chips, it stops auto spin and opens the
    /// out-of-credit window. While rolling, a press forces a quick stop, and during win effects it
    /// finishes the effect timer.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + CurSpinState);
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            // Cleared before the request is sent, so only this spin's reply can set it.
            bGetResult = false;
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = string.Empty + 0;
                winPopupLabel.text = string.Empty + 0;
                // Shows the chips minus the bet right away, before the reply arrives.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false, 2.0f);                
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
            Debug.Log("I am in rolling effect...");
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            Debug.Log("I am showing effect...");
            if (_showWinEffectTimer!=null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
            
        }
    }

    /// <summary>
    /// Only raises the stop flag and disables the spin button. InfiniteRoll acts on the flag at its
    /// next check, once bGetResult is also true.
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
    /// Sends the spin with the whole bet as betPerLine on one line. The reply callback stores the
    /// raw data and the parsed response, loads the first spin's matrix into Globals and takes the
    /// respin list. It then sets bGetResult and records the win type that OnSpinEnd and
    /// OnShowEffectEnd use later.
    /// </summary>
    public void RunFiveXSliding()
    {
        var jsnParam = new JsonObject();
        jsnParam["slotId"] = SlotID;
        jsnParam["betPerLine"] = mTotalBetAmount;
        jsnParam["betLines"] = 1;
        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);

        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, jsnParam, data =>
        {
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                ResultHaveBlank[i] = false;
            }

            WinChips = 0L;
            
            
            spinResultData = data;
            spinResult = JsonHelper.DeserializeObject<FiveXSlidingResponse>(data["result"] as JsonObject);
            FiveXSlidingSpinResult firstSpin = spinResult.firstSpin;
            _curSpin = spinResult.firstSpin;
            curRespins = firstSpin.respins;
            // When originMatrix is present, the reels land on it first, and CheckSliding later
            // loads matrix as the slid layout.
            if (_curSpin.originMatrix != null && _curSpin.originMatrix.Count > 0)
            {
                _bNeedSliding = true;
                
                SetResultMatrix(firstSpin.originMatrix);
            }
            else
            {
                _bNeedSliding = false;
                
                SetResultMatrix(firstSpin.matrix);
            }
            bGetResult = true;
            WinChips = spinResult.fchips;
            
            // The reply's fchips, not the first spin's chips, sets bWinGame and CurWinType.
            // Example: fchips 1500 on a cost of 100 is 15 times, WT_15X_MORE, which allows the
            // big-win wheel in OnShowEffectEnd.
            float fWinTimes = (float)spinResult.fchips / (float)spinResult.cost;
            CurWinType = GetWinTypeBy(fWinTimes);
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
        RunFiveXSliding();
    }

    /// <summary>
    /// Plays SpinSoundClip and passes on to Spin, which acts according to CurSpinState.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|"  + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    /// <summary>
    /// True when the current spin or respin came with an originMatrix. CheckSliding reads it.
    /// </summary>
    private bool _bNeedSliding = false;
    [HideInInspector]
    public FiveXSlidingResponse spinResult;                      
    [HideInInspector]
    public JsonObject spinResultData;                       
    /// <summary>
    /// Wins of the last reply, set by ShowWinLinesHighLight and used when clearing highlights.
    /// </summary>
    List<Win> CurWins;                                      
    /// <summary>
    /// Running total of chips won over the first spin and its respins, shown in winLabel. StartRoll
    /// resets it.
    /// </summary>
    long CurWinNumber = 0;                                  
    List<FiveXSlidingSpin> curRespins;                      
    private bool isInRespin = false;                        
    FiveXSlidingSpin _curSpin;

    public void SetBeginExpectRespinWheel(int index, bool bBegin)
    {
        beginExpectRespinWheel[index] = bBegin;
    }

    /// <summary>
    /// After a 0.2 s pause, moves the expect effect from reel 0 to reel 2 and sets the flag that
    /// ends reel 2's endless roll.
    /// </summary>
    public void OnRespinWheelOneStop(SlotWheelBase wheel)
    {
        StartCoroutine(OnRespinWheelOneDelayEffectStop());        
    }
    public IEnumerator OnRespinWheelOneDelayEffectStop()
    {
        yield return new WaitForSeconds(0.2f);
        RespinExpectEffect[0].gameObject.SetActive(false);
        RespinExpectEffect[2].gameObject.SetActive(true);
        RespinExpectEffect[2].Play();
        SetBeginExpectRespinWheel(2, true);
    }

    /// <summary>
    /// Called by InfiniteRollWheel once reel 2 is released. It restarts the anticipation loop and
    /// gives reel 2 its own 70-step roll, whose stop leads to OnRespinWheelThreeStop, and
    /// OnWheelMoveTimesLeft stops the loop near the end of that roll.
    /// </summary>
    public void OnRespinWheelThreeStart()
    {
        AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin, true);
        StartCoroutine(lineList[2].RollWheel(70, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
        lineList[2].OnWheelMoveEnd = OnRespinWheelThreeStop;
    }

    public void OnRespinWheelThreeStop(SlotWheelBase wheel)
    {
        StartCoroutine(OnRespinWheelThreeDelayEffectStop());
    }

    /// <summary>
    /// Follows the same steps as the normal last-reel stop, but for curRespins[_curRespinIndex]. It
    /// slides, adds the respin's chips to CurWinNumber, shows effects if it won, and after the
    /// effect time moves on with OnOnceRespinEnd.
    /// </summary>
    public IEnumerator OnRespinWheelThreeDelayEffectStop()
    {
        yield return new WaitForSeconds(0.2f);
        RespinExpectEffect[2].gameObject.SetActive(false);
        float delayTime = CheckSliding();
        StartCoroutine(DelayAction(delayTime, () =>
        {
            long winNum = curRespins[_curRespinIndex].chips;            
            CurWinNumber += winNum;
            if (winNum > 0)
            {
                delayTime = ShowWinEffectsByWinNumber(winNum);
            }
            _showWinEffectTimer = Timer.Register(delayTime, () =>
            {
                StopWinEffects();
                ClearHighlightResult();
                OnOnceRespinEnd();
            });
        }));
    }

    #endregion

    /// <summary>
    /// Forwards the press to the current state and records that the button is held.
    /// </summary>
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
    /// Loops audio, and after fTime stops it and plays endSound once. The DelaySounds entry lets
    /// StopDelaySound end the loop early with the same end clip. Either clip may be null: a null
    /// audio plays nothing but still schedules the end clip.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        var delaySound = new DelaySoundData();
        delaySound.PlayingSound = audio;
        delaySound.EndSound = endSound;
        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }
        delaySound.CoroutineHandler = DelayAction(fTime, () =>
        {
            Debug.Log("Stop After:" + fTime);
            AudioManager.Instance.StopSoundEffect(audio);
            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound);
            }
            
        });
        StartCoroutine(delaySound.CoroutineHandler);
        DelaySounds.Add(delaySound);
    }

    /// <summary>
    /// Stops the current spin loop and starts the next one in SpinSoundClipArray, wrapping at the
    /// end. For example, with three clips and index 2, the next loop is clip 0. An empty array
    /// skips everything, which also avoids a modulo by zero.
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
    /// Finds the first listed entry whose playing clip has the same name as audio and is still
    /// playing. It cancels that entry's timer, stops the clip, plays its end clip and drops the
    /// entry. Entries whose timer has already run stay in the list and are passed over while their
    /// clip is not playing.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        if (audio == null) return;
        for (int nLoop = 0; nLoop < DelaySounds.Count; ++ nLoop)
        {
            var delayData = DelaySounds[nLoop];
            if (delayData.PlayingSound.name == audio.name && AudioManager.Instance.IsPlaying(audio))
            {
                if (delayData.CoroutineHandler != null)
                {
                    StopCoroutine(delayData.CoroutineHandler);
                    delayData.CoroutineHandler = null;
                }
                AudioManager.Instance.StopSoundEffect(audio);
                AudioManager.Instance.PlaySoundEffect(delayData.EndSound);
                DelaySounds.RemoveAt(nLoop);
                break;
            }
        }
    }

    public void StopAllRollingSounds()
    {
        foreach (AudioClip clip in RollingSoundClipArray)
        {
            StopDelaySound(clip);
        }
    }

    /// <summary>
    /// Greys out and disables the button, or restores it to white and enables it.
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
    /// While rolling, waits NormalAutoStopTime seconds and then asks the reels to stop as soon as a
    /// result is in. Without a result, it keeps counting, shows a connection error after
    /// MaxWaitStopTime, and starts counting again.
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
                    fCurRollTime = 0f;
                }
                else
                {
                    if (fCurRollTime > MaxWaitStopTime)
                    {
                        Debug.Log("Time out: no response");
                        fCurRollTime = 0f;
                        
                        MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                    }
                }
            }
        }

        // The current state is ticked every frame, whatever the spin state.
        GetCurState().Update(Time.deltaTime);
        // Escape is ignored unless the machine is idle.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }

        // The T key rolls reel 0 with an offset of -2, using the same call CheckSliding uses for a
        // slide.
        if (Input.GetKeyDown(KeyCode.T))
        {
            lineList[0].RollCellWithOffset(-2, 0.1f, 0.1f);
        }
    }
}
