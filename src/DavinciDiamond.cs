/*
 * Runs one round of a cascading slot machine. A spin request goes to the server through
 * PomeloConnector. The first result's symbol matrix is then dropped onto the reel columns. Winning
 * cells are framed with Vectrosity lines, removed and refilled from the next result's drops until
 * the last result, with any free-spin rounds played the same way in between. Control never loops:
 * OnFirstSpinResultDropEnd and OnFreespinResultsDropEnd each handle one result, then schedule
 * themselves again through DelayAction once the slowest column has finished dropping. The index
 * fields track the position in the response, CurRestoreMatrix keeps the board while free spins
 * run, and the registered states get Update, button and spin-end events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Vectrosity;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using DG.Tweening;
using TMPro;
using Assets.Casino.Scripts.Controller;

/// <summary>
/// Reels are columns indexed by i and cells within a column by j throughout, matching matrix[i][j]
/// and drops[i] in server results. The state objects added in InitStates receive Update, button and
/// spin-end calls from here.
/// </summary>
public class DavinciDiamond : SlotMachine
{
    public Canvas SlotCanvas;
    public Camera UICamera;

    /// <summary>
    /// The Transform of each reel column, filled in InitArena in the same order as lineList, so
    /// lines[i] and lineList[i] refer to the same column.
    /// </summary>
    private Transform[] lines;
    public float lineWidth = 4f;
    /// <summary>
    /// Only a default; InitArena overwrites x and y from the distance between the two locator
    /// transforms.
    /// </summary>
    private Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    public HighLightSlotTile[] HighLightItems;
    public bool isAuto = false;
    public float TileSepratorSpace = 0f; 
    /// <summary>
    /// Starts at 0, and PlaySpinSound advances it before playing, so the first clip played is index
    /// 1 when SpinSoundClipArray has two or more clips, and index 0 when it has exactly one.
    /// </summary>
    private int nCurSpinSoundIndex;
    public AudioClip[] SpinSoundClipArray;
    public AudioClip[] RollingSoundClipArray;
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip[] GemSelectClipArray;
    public AudioClip[] MajorSymbolClipArray;
    public AudioClip GemDisappearClip;
    public AudioClip MajorSymbolDisappearClip;
    public AudioClip FeatureBellClip;
    public AudioClip FreespinBackgroundClip;
    public GameObject FreespinCountGroup;
    public Text FreespinCount;
    public TextMeshProUGUI FreespinMsgTextPro;

    /// <summary>
    /// Gap between reel columns, used both for the cellSize.x calculation and as the extra step
    /// between column local x positions.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    private Vector3 cellScale = new Vector3(1f,1f, 1f);

    public Gradient LineColorGradient;

    /// <summary>
    /// Holds the SlotWheel_Davinci component of each column; DisplayOneLineResult reads tiles
    /// through it, while the other methods call GetComponent on lines[i].
    /// </summary>
    private SlotWheel_Davinci[] lineList;
    /// <summary>
    /// Number of reel columns, set to GameDefines.MaxLineNum in InitArena; totalCell is the number
    /// of tiles built per column.
    /// </summary>
    [HideInInspector]public int totalLine;
    private int totalCell;

    // game state
    private bool bGetResult = false;
    private bool bStopSpinWhenRoll = false;
    /// <summary>
    /// True when the win multiple of the response is above zero; the final step waits 0.5 s before
    /// OnSpinEnd only in that case.
    /// </summary>
    private bool bWinGame = false;
    private bool bWinProgressive = false;

    private PayTable payTable;
    [HideInInspector] public bool bIsForceToStop = false;

    private Coroutine RollCoroutine;
    private Coroutine DelayShowEffectCoroutine;
    private bool bNeedExpectWin = false;
    [HideInInspector] public bool bNeedWheelTwoExpectWin = false;
    [HideInInspector] public bool bNeedWheelThreeExpectWin = false;
    [HideInInspector] public bool bNeedPlayBonus2 = false;
    [HideInInspector] public bool bNeedPlayBonus3 = false;

    public bool NeedPlayBonus2 { get { return bNeedPlayBonus2; } set { bNeedPlayBonus2 = value; } }
    public bool NeedPlayBonus3 { get { return bNeedPlayBonus3; } set { bNeedPlayBonus3 = value; } }

    private ExpectWinStrategy expectWinStry;
    private ExpectWinStrategyFactory expectWinStryFactory;

    private Coroutine WinHighlightCoroutine;
    private Coroutine WinLinesHighlightCoroutine;

    /// <summary>
    /// One flag per column, sized in Start and reset to false before each spin request.
    /// </summary>
    private bool[] ResultHaveBlank;

    public IList<HighlightLine> highlightLines = new List<HighlightLine>();
    public IList<VectorLine> winLines = new List<VectorLine>();

    /// <summary>
    /// The total of the current response (fchips). It is set to 0 before each request and replaced
    /// when the reply arrives, so the 150 initial value lasts only until the first spin.
    /// ShowSpinResult shows it only when positive.
    /// </summary>
    private long WinChips = 150L;
    /// <summary>
    /// False from StartRoll until OnSpinEnd, covering the whole drop, cascade and free-spin
    /// sequence.
    /// </summary>
    private bool bIsShowResultEnd = true;

    // sound
    private int CurWinSoundIndex;
    /// <summary>
    /// Pairs a sound with the clip played when it is cut off, plus an optional coroutine that is
    /// stopped at that moment. StopDelaySound matches entries by the playing clip's name.
    /// </summary>
    private struct DelaySoundData
    {
        public IEnumerator CoroutineHandler;
        public AudioClip PlayingSound;
        public AudioClip EndSound;
    };
    /// <summary>
    /// Cleared at every StartRoll, after StopAllEffect has stopped any rolling sounds still listed
    /// here.
    /// </summary>
    private IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();

    private enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_NUM
    }

    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    private int wildIndex = 10;

    private float NormalAutoStopTime = 1.0f;
    private float MaxWaitStopTime = 30f;


    /// <summary>
    /// Spin only sends a request in SST_IDLE, and Escape only leaves to the lobby in SST_IDLE. Spin
    /// moves to SST_ROLLING, OnSpinEnd sets SST_SHOWEFFCTEND and InitIdle returns to SST_IDLE.
    /// </summary>
    private enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND
    }
    
    /// <summary>
    /// Buckets for the response's total win divided by its cost, chosen in CalcWinType.
    /// PlayWinSound, StopWinSound and OnSpinEnd compare these by value, so the declared order must
    /// stay ascending.
    /// </summary>
    private enum WinType: int
    {
        WT_NOWIN = 0,
        WT_LE_5X,
        WT_5X_10X,
        WT_10X_15X,
        WT_15X_20X,
        WT_20X_40X,
        WT_40X_MORE,
        WT_MAXNUM
    }

    SpinStateType CurSpinState = SpinStateType.SST_IDLE;

    private float fCurHoldSpinButtonTime;

    private float fCurRollTime;
    /// <summary>
    /// Seconds per win bucket, indexed by WinType and filled in Start; the WT_NOWIN slot keeps its
    /// default of 0.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    private WinType CurWinType;

    /// <summary>
    /// Fixed at 5 columns by 3 cells. CacheCurBoardData and SetBoardData loop over totalLine by
    /// totalCell, so those counts must not exceed 5 and 3.
    /// </summary>
    private int[,] CurRestoreMatrix = new int[5, 3];

    /// <summary>
    /// The raw reply, kept for ShowSpinResult, which reads its result, user, expAndLevelAndBonus
    /// and challenge keys; spinResponse is the typed result part.
    /// </summary>
    private JsonObject spinResultData;
    private DVSpinResponse spinResponse;
    private List<DVSpinResult> firstSpinResults;
    private List<DVSpinResult> CurFreeSpinResults;
    private List<DVSpin> freeSpinList;
    private DVSpin curFreeSpin;
    /// <summary>
    /// CurSpinResultIndex walks firstSpinResults, CurFreespinIndex walks freeSpinList, and
    /// CurFreespinResultIndex walks the cascade steps of the current free spin.
    /// CurFreespinTotalCount sums every awarded count for the counter and is reset in StartRoll.
    /// </summary>
    private int CurSpinResultIndex;
    private int CurFreespinIndex;
    private int CurFreespinResultIndex;
    private int CurFreespinTotalCount;
    public Image FreespinBG;
    /// <summary>
    /// Running total shown during cascades. It adds a step's chips only when a further step
    /// follows, and StartRoll resets it to 0.
    /// </summary>
    private long curWinMeter;

    /// <summary>
    /// Sets things up in a fixed order: states first, then game type and expect-win strategy, blank
    /// flags, pay table, labels, the reel grid, win-sound durations, the challenge or tournament
    /// panel, and finally the jackpot manager with the current bet.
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

        // When the slot's economy has challenges disabled, the tournament panel is shown and set
        // up with the current total bet; otherwise the challenge panel is. Only the panel being
        // hidden is null-checked, and the one being shown is used directly.
        if (!Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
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

        InitJackpotManager(mTotalBetAmount);
    }

    /// <summary>
    /// Sets the global game type from SlotID and has Globals initialise for it. It then creates the
    /// expect-win strategy bound to this machine.
    /// </summary>
    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);

        expectWinStry = ExpectWinStrategyFactory.Instance.CreateExpectWinStrategy(SlotID, this);

        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
    }

    /// <summary>
    /// Registers the three states by name and enters Idle. Later GoToState calls, such as the one
    /// in Spin, must use these exact strings.
    /// </summary>
    private void InitStates()
    {
        AddState(new SlotMachineStateIdle<DavinciDiamond>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<DavinciDiamond>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<DavinciDiamond>(this, "AutoSpin"));
        GoToState("Idle");

        Debug.Log("Init State End");
    }

    /// <summary>
    /// Animates winLabel from its current value to val over time seconds, formatted with thousands
    /// separators, for example 12500 shown as 12,500.
    /// </summary>
    void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time, "#,##0", null);
    }

    private void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Puts the spin state back to idle so Spin accepts the next request, and drops the stored
    /// delayed-effect coroutine reference.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    private void InitLabels()
    {
        InitBet();

        // init win chips
        SetWin(0, 2f);
    }

    /// <summary>
    /// Builds the reel grid at runtime: one Base### holder per column, a Line### child with the
    /// wheel component, and totalCell tile instances stacked downwards inside it.
    /// </summary>
    private void InitArena()
    {
        // init line
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lines = new Transform[totalLine];
        lineList = new SlotWheel_Davinci[totalLine];

        // calculate size
        cellSize.x = (BottomRightLocPos.position.x - LeftTopLocPos.position.x - LineSepratorSpace * (GameDefines.MaxLineNum - 1)) / GameDefines.MaxLineNum;
        // Splits the locator height evenly over the visible cells of a column,
        // MaxShowCellsPerLine, not over every tile built.
        cellSize.y = (LeftTopLocPos.position.y - BottomRightLocPos.position.y) / GameDefines.MaxShowCellsPerLine;
        Debug.Log("cellSize:" + cellSize);

        // Placement uses the first sprite of the tile prefab, so every tile sprite is laid out as
        // if it had this sprite's pixel size.
        float spriteWidth = cellItemPrefab.GetComponent<SlotTile_Davinci>().sprites[0].rect.width;
        float spriteHeight = cellItemPrefab.GetComponent<SlotTile_Davinci>().sprites[0].rect.height;
        float spriteSizeX = cellItemPrefab.GetComponent<SlotTile_Davinci>().sprites[0].bounds.size.x;
        float spriteSizeY = cellItemPrefab.GetComponent<SlotTile_Davinci>().sprites[0].bounds.size.y;
        float tileCenterBottomLocPosY = spriteHeight / 2.0f;
        Debug.Log("spriteHeight:" + spriteHeight);
        Debug.Log("spriteSizeY:" + spriteSizeY);
        float screenHeight = Screen.height;
        // Treats the screen height as 6 world units when turning the cell size into pixel sizes.
        float pixelPerUnit = screenHeight / 6.0f;
        Debug.Log("pixelPerUnit:" + pixelPerUnit);
        float tilePixelHeight = pixelPerUnit * cellSize.y;
        Debug.Log("tilePixelHeight:" + tilePixelHeight);
        float tilePixelWidth = cellSize.x * pixelPerUnit;
        cellScale.z = (cellSize.y / spriteSizeY);
        cellScale.x = (cellSize.x / spriteSizeX);
        float halfCellSizeY = cellSize.y / 2.0f;
        float halfCellSizeX = cellSize.x / 2.0f;

        Debug.Log("haflCellSizeY:" + halfCellSizeY);
        Debug.Log("LineSpace:" + LineSepratorSpace);
        Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
        Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);

        for (var i = 0; i < totalLine; ++i)
        {
            var baseObj = new GameObject();
            baseObj.name = "Base" + (i + 1).ToString("000");
            var baseRectTransform = baseObj.AddComponent<RectTransform>();
            baseObj.transform.SetParent(transform);
            baseObj.transform.localScale = Vector3.one;

            var lineObj = new GameObject();
            lineObj.transform.parent = baseObj.transform;
            var rectTransform = lineObj.AddComponent<RectTransform>();
            SlotWheel_Davinci slotWheel = lineObj.AddComponent<SlotWheel_Davinci>();
            slotWheel.idx = i;
            Transform line = lineObj.transform;
            lines[i] = line;
            line.SetParent(baseObj.transform);
            baseRectTransform.localPosition = new Vector3(0,0,0);
            // Columns sit spriteWidth plus the gap apart, starting half a sprite right of
            // LeftTopLocPos. For example, left -400 with width 100 and gap 0.2 puts column 0 at
            // -350 and column 1 at -249.8.
            float locPosX = LeftTopLocPos.localPosition.x + i * (spriteWidth + LineSepratorSpace) + spriteWidth / 2.0f;
            float locPosY = spriteHeight;
            line.localPosition = new Vector3(locPosX, locPosY, 0);
            line.localScale = Vector3.one;
            lineObj.name = "Line" + (i + 1).ToString("000");

            slotWheel.items = new SlotTile_Davinci[totalCell];

            // Tile j sits j sprite heights below the column origin, so a higher j is lower down.
            // Each tile starts with a random type in [0, MaxCellTypeNum) until StartFirstSpinDrop
            // writes the server matrix.
            for (var j = 0; j < totalCell; ++j)
            {
                var go = Instantiate(cellItemPrefab);
                go.name = "Tile" + (j + 1).ToString("000");
                var trans = go.transform;
                SlotTile_Davinci slotTile = go.GetComponent<SlotTile_Davinci>();
                slotTile.Width = spriteWidth;
                slotTile.Height = spriteHeight;
                // Each tile knows its machine, its column index, its own index and its column
                // script, which the wheel and tile code can use to find their place in the grid.
                slotTile.slotMachine = this;
                slotTile.LineIdx = i;
                slotTile.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                slotTile.lineScript = slotWheel;
                slotWheel.items[j] = slotTile;
                slotTile.idx = j;
                trans.SetParent(line);
                trans.localPosition = Vector3.down * (j * spriteHeight);
                trans.localScale = Vector3.one;
                trans.localRotation = Quaternion.identity;
            }

            slotWheel.idx = i;
            lineList[i] = slotWheel;
        }
    }

    /// <summary>
    /// Copies every tile type into CurRestoreMatrix just before free spins start, so OnFreeSpinEnd
    /// can put the same symbols back on the board.
    /// </summary>
    private void CacheCurBoardData()
    {
        for(int i = 0; i < totalLine; ++i)
        {
            for(int j = 0; j < totalCell; ++j)
            {
                SlotWheel_Davinci sw = lines[i].GetComponent<SlotWheel_Davinci>();
                CurRestoreMatrix[i, j] = sw.GetTileByIdx(j).GetTileType();
            }
        }
    }

    /// <summary>
    /// Writes a column-by-cell matrix of tile types back onto the board; dataMatrix must be at
    /// least totalLine by totalCell.
    /// </summary>
    private void SetBoardData(int[,] dataMatrix)
    {
        for (int i = 0; i < totalLine; ++i)
        {
            for (int j = 0; j < totalCell; ++j)
            {
                SlotWheel_Davinci sw = lines[i].GetComponent<SlotWheel_Davinci>();
                sw.GetTileByIdx(j).SetTileType(dataMatrix[i, j]);
            }
        }
    }

    /// <summary>
    /// Resizes a RectTransform around its pivot by sharing the size change between offsetMin and
    /// offsetMax. With pivot x 0.5, width 100 to 120 moves offsetMin.x by -10 and offsetMax.x by
    /// +10; with pivot x 0 all 20 goes to offsetMax.
    /// </summary>
    static private void SetSize(RectTransform trans, Vector2 size)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = size - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }

    /// <summary>
    /// Called at the start of every roll: rolling sounds, drawn win lines, number counters with the
    /// win popup, and the falling-coin effect.
    /// </summary>
    private void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    /// <summary>
    /// Starts the round from the first cascade step. Each column gets the step's symbols, is reset
    /// and then dropped, and OnFirstSpinResultDropEnd(true) runs once the slowest column has
    /// landed.
    /// </summary>
    private void StartFirstSpinDrop()
    {
        CurFreespinIndex = 0;
        CurSpinResultIndex = 0;
        firstSpinResults = spinResponse.firstSpin.spinResults;
        freeSpinList = spinResponse.bonusSpins;
        // 从第一个结果开始落
        if (firstSpinResults.Count > 0)
        {
            DVSpinResult sr = firstSpinResults[0];
            for (int i = 0; i < sr.matrix.Count; i++)
            {
                List<string> srm = sr.matrix[i];
                for (int j = 0; j < srm.Count; j++)
                {
                    // sr.matrix[i] is column i, and each symbol name is lowercased before being
                    // turned into a tile id.
                    lines[i].GetComponent<SlotWheel_Davinci>().SetTileType(j, Globals.Instance.GetItemIdByName(srm[j].ToLower()));
                }
            }
        }
        // 落下结果
        float maxDelayTime = 0f;
        float curDelayTime = 0f;
        for (int i = 0; i < totalLine; i++)
        {
            Transform line = lines[i];
            SlotWheel_Davinci thisLine = line.GetComponent<SlotWheel_Davinci>();
            thisLine.ResetAllCells(i);
            // DropAllCells returns how long that column's drop takes, and the maximum over all
            // columns decides when the result is read.
            curDelayTime = thisLine.DropAllCells(0.15f);
            if (curDelayTime > maxDelayTime)
            {
                maxDelayTime = curDelayTime;
            }
        }

        StartCoroutine(DelayAction(maxDelayTime, delegate ()
        {
            OnFirstSpinResultDropEnd(true);
        }));
    }

    /// <summary>
    /// Formats the counter as current over total, for example 2/10 SPINS, and makes the group
    /// visible.
    /// </summary>
    private void ShowFreespinCount(int count, int totalCount = 0)
    {
        FreespinCount.text = count + "/" + totalCount + " SPINS";
        FreespinCountGroup.gameObject.SetActive(true);
    }

    private void HideFreespinCount()
    {
        FreespinCountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fading in first sets alpha to 0 so the fade always starts from transparent. Fading out
    /// deactivates the image only when the tween completes.
    /// </summary>
    private void ShowFreespinBG(bool bShow, float time)
    {
        if (bShow)
        {
            FreespinBG.gameObject.SetActive(true);
            Color bgColor = FreespinBG.color;
            bgColor.a = 0;
            FreespinBG.color = bgColor;
            FreespinBG.DOFade(1f, time);
        }
        else
        {
            FreespinBG.DOFade(0, time).OnComplete(() =>
            {
                FreespinBG.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// The message stays for time seconds and then fades out over 0.5 s. HideFreespinMsg sets alpha
    /// back to 1 so the next message appears at full opacity.
    /// </summary>
    private void ShowFreespinMsg(string msg, float time)
    {
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);
        StartCoroutine(DelayAction(time, delegate () 
        {
            FreespinMsgTextPro.DOFade(0f, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    private void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);
        Color msgColor = FreespinMsgTextPro.color;
        msgColor.a = 1f;
        FreespinMsgTextPro.color = msgColor;
    }

    /// <summary>
    /// Cycles the clip index 1, 2, 0, 1… from the 0 set in StartRoll, so both clip arrays need at
    /// least three entries. Responses whose total is above 5x use the major-symbol clips and the
    /// rest use the gem clips, for every cascade step in that round.
    /// </summary>
    private void PlayWinSound()
    {
        CurWinSoundIndex = (CurWinSoundIndex + 1) % 3;
        if((int)CurWinType > (int)WinType.WT_LE_5X)
        {
            AudioManager.Instance.PlaySoundEffect(MajorSymbolClipArray[CurWinSoundIndex], false);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(GemSelectClipArray[CurWinSoundIndex], false);
        }
    }

    /// <summary>
    /// Stops whichever clip PlayWinSound last chose, using the same bucket test and index.
    /// </summary>
    private void StopWinSound()
    {
        if ((int)CurWinType > (int)WinType.WT_LE_5X)
        {
            AudioManager.Instance.StopSoundEffect(MajorSymbolClipArray[CurWinSoundIndex]);
        }
        else
        {
            AudioManager.Instance.StopSoundEffect(GemSelectClipArray[CurWinSoundIndex]);
        }
    }

    /// <summary>
    /// Runs free spin CurFreespinIndex, or ends the feature once the index reaches the list size,
    /// including when the list is empty. After 1 s the counter shows the 1-based number against the
    /// running total, and the spin's first step drops.
    /// </summary>
    private void StartFreespin()
    {
        if (CurFreespinIndex >= freeSpinList.Count)
        {
            OnFreeSpinEnd();
            return;
        }

        curFreeSpin = freeSpinList[CurFreespinIndex];       
        CurFreeSpinResults = curFreeSpin.spinResults;
        CurFreespinResultIndex = 0;

        StartCoroutine(DelayAction(1f, delegate()
        {            
            ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);
            StartDropFreespinResults();
        }));
    }

    /// <summary>
    /// Same drop sequence as StartFirstSpinDrop, but for the first step of the current free spin,
    /// and it hands over to OnFreespinResultsDropEnd. With an empty result list the columns drop
    /// whatever types they already hold.
    /// </summary>
    private void StartDropFreespinResults()
    {
        if (CurFreeSpinResults.Count > 0)
        {
            DVSpinResult sr = CurFreeSpinResults[0];
            for (int i = 0; i < sr.matrix.Count; i++)
            {
                List<string> srm = sr.matrix[i];
                for (int j = 0; j < srm.Count; j++)
                {
                    lines[i].GetComponent<SlotWheel_Davinci>().SetTileType(j, Globals.Instance.GetItemIdByName(srm[j].ToLower()));
                }
            }
        }
        // 落下结果
        float maxDelayTime = 0f;
        float curDelayTime = 0f;
        for (int i = 0; i < totalLine; i++)
        {
            Transform line = lines[i];
            SlotWheel_Davinci thisLine = line.GetComponent<SlotWheel_Davinci>();
            thisLine.ResetAllCells(i);
            curDelayTime = thisLine.DropAllCells(0.15f);
            if (curDelayTime > maxDelayTime)
            {
                maxDelayTime = curDelayTime;
            }
        }

        StartCoroutine(DelayAction(maxDelayTime, OnFreespinResultsDropEnd));
    }

    /// <summary>
    /// Tile ids 4, 5, 6 and 7 count as gems; here this only decides whether GemDisappearClip plays
    /// when cells are removed.
    /// </summary>
    private bool IsGemType(int typeNum)
    {
        if (typeNum == 4 || typeNum == 5 || typeNum == 6 || typeNum == 7)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tile ids 1, 2, 3 and 9 count as major symbols; this only decides whether
    /// MajorSymbolDisappearClip plays.
    /// </summary>
    private bool IsMajorType(int typeNum)
    {
        if (typeNum == 1 || typeNum == 2 || typeNum == 3 || typeNum == 9)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles the first-spin step at CurSpinResultIndex once its drop has landed. With
    /// needToProcessFreespin true, a free-spin award in this step pauses the cascade and starts the
    /// feature. OnFreeSpinEnd calls back with false, so the same award is not taken twice and the
    /// step's line wins are processed after the board is restored.
    /// </summary>
    private void OnFirstSpinResultDropEnd(bool needToProcessFreespin)
    {      
        if (needToProcessFreespin)
        {
            Freespin freeSpinInFirstSpin = firstSpinResults[CurSpinResultIndex].freespin;
            if (freeSpinInFirstSpin != null && freeSpinInFirstSpin.count > 0)
            {
                // Frames the awarding cells, adds the count to the total and caches the board
                // before the free-spin matrices overwrite it. The message appears at 0.5 s, the
                // background fades in and the frames clear at 3 s, and the first free spin starts
                // with looping music at 3.5 s.
                DisplayScatterWin(freeSpinInFirstSpin.matrix);
                CurFreespinIndex = 0;
                CurFreespinTotalCount += freeSpinInFirstSpin.count;
                CacheCurBoardData();
                AudioManager.Instance.PlaySoundEffect(FeatureBellClip, false);
                StartCoroutine(DelayAction(0.5f, delegate() 
                {
                    string msg = freeSpinInFirstSpin.count + " Free Spins Awarded!";
                    ShowFreespinMsg(msg, 2.5f);
                }));
                StartCoroutine(DelayAction(3f, delegate ()
                {
                    ShowFreespinBG(true, 0.5f);
                    ClearHighlightResult();
                }));
                StartCoroutine(DelayAction(3.5f, delegate()
                {
                    StartFreespin();
                    AudioManager.Instance.PlaySoundEffect(FreespinBackgroundClip, true);
                }));
                return;
            }
        }
        
        // 用于收集移除的坐标
        List<List<int>> cancelItemMatrix = new List<List<int>>();
        bool hasGem = false;
        bool hasMajor = false;
        for (int i = 0; i < totalLine; i++)
        {
            cancelItemMatrix.Add(new List<int>());
        }

        // 标记中奖坐标
        if (firstSpinResults[CurSpinResultIndex].lineWins.Count > 0)
        {
            for (int i = 0; i < firstSpinResults[CurSpinResultIndex].lineWins.Count; i++)
            {
                LineWin lw = firstSpinResults[CurSpinResultIndex].lineWins[i];
                int itemNum = lw.line[lw.line.Count - 1];
                WinLineData wld = new WinLineData();
                for (int j = 0; j < lw.line.Count - 1; j++)
                {
                    if (j < itemNum)
                    {
                        cancelItemMatrix[j].Add(lw.line[j]);
                        wld.FrameDatas[j] = true;
                        SlotWheel_Davinci sw = lines[j].GetComponent<SlotWheel_Davinci>();                     
                        CheckGemAndMajor(sw.GetTileByIdx(lw.line[j]).GetTileType(), ref hasGem, ref hasMajor);
                    }
                    wld.IndexDatas[j] = lw.line[j];
                }

                DisplayOneLineResult(ref wld);
            }
        }

        // The last step is handled by the else branch; any step before it adds its chips to the
        // meter and moves the index to the step whose drops refill the board.
        if (CurSpinResultIndex + 1 < firstSpinResults.Count)
        {
            curWinMeter += firstSpinResults[CurSpinResultIndex].chips;
            SetWin(curWinMeter);
            CurSpinResultIndex++;
            // The next step's drops refill the cells removed for the current step's wins. If it
            // has no drops, nothing is removed or falls and the next step is read from the board
            // as it stands.
            if(firstSpinResults[CurSpinResultIndex].drops.Count > 0)
            {
                // After 1 s the frames are cleared and the marked cells removed. Each column with
                // new items then drops them, with names lowercased into ids. Disappear sounds play
                // for the symbol kinds removed and are stopped when the slowest column lands,
                // before the next step is handled.
                PlayWinSound();
                StartCoroutine(DelayAction(1f, delegate()
                {
                    ClearHighlightResult();
                    for (int i = 0; i < totalLine; i++)
                    {
                        SlotWheel_Davinci sw = lines[i].GetComponent<SlotWheel_Davinci>();
                        sw.CancelItems(cancelItemMatrix[i]);
                    }
                    List<List<string>> drops = firstSpinResults[CurSpinResultIndex].drops;
                    float maxDelayTime = 0f;
                    float curDelayTime = 0f;
                    for (int i = 0; i < drops.Count; i++)
                    {
                        List<string> lineDrops = drops[i];
                        List<int> items = new List<int>();
                        foreach (string drop in lineDrops)
                        {
                            items.Add(Globals.Instance.GetItemIdByName(drop.ToLower()));
                        }

                        if (items.Count > 0)
                        {
                            curDelayTime = lines[i].GetComponent<SlotWheel_Davinci>().SetDropItemsAndDrop(items, 0.1f);
                            if (curDelayTime > maxDelayTime)
                            {
                                maxDelayTime = curDelayTime;
                            }
                        }
                    }
                    if (hasGem)
                    {
                        AudioManager.Instance.PlaySoundEffect(GemDisappearClip, false);
                    }
                    if(hasMajor)
                    {
                        AudioManager.Instance.PlaySoundEffect(MajorSymbolDisappearClip, false);
                    }
                    StartCoroutine(DelayAction(maxDelayTime, delegate()
                    {
                        AudioManager.Instance.StopSoundEffect(GemDisappearClip);
                        AudioManager.Instance.StopSoundEffect(MajorSymbolDisappearClip);
                        OnFirstSpinResultDropEnd(true);
                    }));
                }));
            }
            else
            {
                OnFirstSpinResultDropEnd(true);
            }
        }
        else
        {
            // After the last step the server totals are shown: numbers count up over 0.5 s when
            // the round won anything and instantly otherwise, and OnSpinEnd runs after the same
            // delay.
            float showResultCostTime = 0;
            if(bWinGame)
            {
                showResultCostTime = 0.5f;
            }
            ShowSpinResult(showResultCostTime);
            StartCoroutine(DelayAction(showResultCostTime, delegate ()
            {
                OnSpinEnd();
            }));
        }
    }

    /// <summary>
    /// Only ever sets the flags to true, so callers start them at false and gather across every
    /// removed cell of a step.
    /// </summary>
    private void CheckGemAndMajor(int type, ref bool hasGem, ref bool hasMajor)
    {
        if(IsGemType(type))
        {
            hasGem = true;
        }
        if(IsMajorType(type))
        {
            hasMajor = true;
        }
    }

    /// <summary>
    /// Handles free-spin step CurFreespinResultIndex once its drop has landed. It collects cells to
    /// remove from retriggers, scatters and line wins, then either cascades into the next step or
    /// moves on to the next free spin. Unlike the first-spin path, freespin is read without a null
    /// check, so every free-spin result must carry one.
    /// </summary>
    private void OnFreespinResultsDropEnd()
    {
        // 用于收集移除的坐标
        List<List<int>> cancelItemMatrix = new List<List<int>>();
        for (int i = 0; i < totalLine; i++)
        {
            cancelItemMatrix.Add(new List<int>());
        }
        bool hasGem = false;
        bool hasMajor = false;
        float extraDelayTime = 0f;
        // 有更多的freespin
        if (CurFreeSpinResults[CurFreespinResultIndex].freespin.count > 0)
        {
            string msg = CurFreeSpinResults[CurFreespinResultIndex].freespin.count + " More Free Spins Awarded!";
            ShowFreespinMsg(msg, 1.5f);
            extraDelayTime = 2f;
            CurFreespinTotalCount += CurFreeSpinResults[CurFreespinResultIndex].freespin.count;
            ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);
            // freespin scatter
            List<List<int>> scatterMatrix = CurFreeSpinResults[CurFreespinResultIndex].freespin.matrix;
            for (int i = 0; i < scatterMatrix.Count; i++)
            {
                List<int> line = scatterMatrix[i];
                for (int j = 0; j < line.Count; j++) 
                {
                    if (line[j] == 1)
                    {
                        cancelItemMatrix[i].Add(j);
                        SlotWheel_Davinci sw = lines[i].GetComponent<SlotWheel_Davinci>();     
                        CheckGemAndMajor(sw.GetTileByIdx(j).GetTileType(), ref hasGem, ref hasMajor);
                    }
                }
            }
            DisplayScatterWin(scatterMatrix);
        }

        // Cells marked 1 in scatterMatrix are removed along with the line wins; a frame is drawn
        // only when at least one cell is marked.
        if (CurFreeSpinResults[CurFreespinResultIndex].scatterMatrix.Count > 0)
        {
            bool bHaveScatter = false;
            List<List<int>> scatterMatrix = CurFreeSpinResults[CurFreespinResultIndex].scatterMatrix;
            for (int i = 0; i < scatterMatrix.Count; i++)
            {
                List<int> line = scatterMatrix[i];
                for (int j = 0; j < line.Count; j++)
                {
                    if (line[j] == 1)
                    {
                        cancelItemMatrix[i].Add(j);
                        bHaveScatter = true;
                        SlotWheel_Davinci sw = lines[i].GetComponent<SlotWheel_Davinci>();
                        CheckGemAndMajor(sw.GetTileByIdx(j).GetTileType(), ref hasGem, ref hasMajor);
                    }
                }
            }

            if(bHaveScatter)
            {
                DisplayScatterWin(scatterMatrix);
            }
        }

        // 标记中奖坐标
        if (CurFreeSpinResults[CurFreespinResultIndex].lineWins.Count > 0)
        {
            for (int i = 0; i < CurFreeSpinResults[CurFreespinResultIndex].lineWins.Count; i++)
            {
                LineWin lw = CurFreeSpinResults[CurFreespinResultIndex].lineWins[i];
                int itemNum = lw.line[lw.line.Count - 1];
                Debug.Log(itemNum);
                WinLineData wld = new WinLineData();
                for (int j = 0; j < lw.line.Count - 1; j++)
                {
                    if (j < itemNum)
                    {
                        cancelItemMatrix[j].Add(lw.line[j]);
                        wld.FrameDatas[j] = true;
                        SlotWheel_Davinci sw = lines[j].GetComponent<SlotWheel_Davinci>();
                        CheckGemAndMajor(sw.GetTileByIdx(lw.line[j]).GetTileType(), ref hasGem, ref hasMajor);
                    }
                    wld.IndexDatas[j] = lw.line[j];
                }

                DisplayOneLineResult(ref wld);
            }
        }

        // Once the last cascade of this free spin is done, the code moves on to the next one.
        // StartFreespin calls OnFreeSpinEnd when the list is used up. A next step with no drops
        // is read from the board as it stands.
        if (CurFreespinResultIndex + 1 < CurFreeSpinResults.Count)
        {
            // The meter counts up over 1 s here, against the default 2 s in the first-spin
            // cascade, to fit the shorter free-spin pacing.
            curWinMeter += CurFreeSpinResults[CurFreespinResultIndex].chips;
            SetWin(curWinMeter, 1f);
            CurFreespinResultIndex++;
            if (CurFreeSpinResults[CurFreespinResultIndex].drops.Count > 0)
            {
                PlayWinSound();
                StartCoroutine(DelayAction(1f + extraDelayTime, delegate()
                {
                    ClearHighlightResult();
                    for (int i = 0; i < totalLine; i++)
                    {
                        SlotWheel_Davinci sw = lines[i].GetComponent<SlotWheel_Davinci>();
                        sw.CancelItems(cancelItemMatrix[i]);
                    }
                    List<List<string>> drops = CurFreeSpinResults[CurFreespinResultIndex].drops;
                    float maxDelayTime = 0f;
                    float curDelayTime = 0f;
                    for (int i = 0; i < drops.Count; i++)
                    {
                        List<string> lineDrops = drops[i];
                        List<int> items = new List<int>();
                        foreach (string drop in lineDrops)
                        {
                            items.Add(Globals.Instance.GetItemIdByName(drop.ToLower()));
                        }

                        if (items.Count > 0)
                        {
                            curDelayTime = lines[i].GetComponent<SlotWheel_Davinci>().SetDropItemsAndDrop(items, 0.1f);
                            if (curDelayTime > maxDelayTime)
                            {
                                maxDelayTime = curDelayTime;
                            }
                        }
                    }
                    if (hasGem)
                    {
                        AudioManager.Instance.PlaySoundEffect(GemDisappearClip, false);
                    }
                    if (hasMajor)
                    {
                        AudioManager.Instance.PlaySoundEffect(MajorSymbolDisappearClip, false);
                    }
                    StartCoroutine(DelayAction(maxDelayTime, delegate ()
                    {
                        AudioManager.Instance.StopSoundEffect(GemDisappearClip);
                        AudioManager.Instance.StopSoundEffect(MajorSymbolDisappearClip);
                        OnFreespinResultsDropEnd();
                    }));
                }));
            }   
            else
            {
                OnFreespinResultsDropEnd();
            }
        }
        else
        {
            // This free spin has no more steps, so the index moves on and StartFreespin either
            // schedules the next one after 1 s or ends the feature.
            CurFreespinIndex++;
            StartFreespin();
        }
    }

    /// <summary>
    /// Shows the feature's win as the response total minus the first spin's chips. For example,
    /// fchips 5000 with firstSpin chips 1200 shows 3,800. The background fades out from 2.5 s over
    /// 1 s, and at 3.5 s the music stops, the cached board is restored and the paused first-spin
    /// step resumes with the award check off.
    /// </summary>
    private void OnFreeSpinEnd()
    {
        HideFreespinCount();
        long freeSpinTotalWin = spinResponse.fchips - spinResponse.firstSpin.chips;
        string msg = "Free Spins Total Win:" + freeSpinTotalWin.ToString("#,##0") + "!";
        ShowFreespinMsg(msg, 2.5f);
        StartCoroutine(DelayAction(2.5f, delegate() 
        {
            ShowFreespinBG(false, 1f);
        }));
        StartCoroutine(DelayAction(3.5f, delegate()
        {
            AudioManager.Instance.StopSoundEffect(FreespinBackgroundClip);
            SetBoardData(CurRestoreMatrix);
            OnFirstSpinResultDropEnd(false);
        }));
    }

    /// <summary>
    /// Resets per-round state and stops leftover effects. It locks the bet and home buttons until
    /// OnSpinEnd, then drops the first result; it runs from the server callback, so spinResponse is
    /// already set.
    /// </summary>
    void StartRoll()
    {
        StopAllEffect();
        bIsForceToStop = false;
        bIsShowResultEnd = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        CurWinSoundIndex = 0;
        CurFreespinTotalCount = 0;
        winLabel.text = "0";
        curWinMeter = 0;
        PlayerDataManager.Instance.SetHomeButtonActive(false);

        DelaySounds.Clear();
        StartFirstSpinDrop();
    }

    /// <summary>
    /// Reads the stored reply. When the round won anything it counts the win label up to WinChips
    /// and updates the chips display 0.5 s later. UpdateUser runs right away, so by the time the
    /// delayed update reads the chips it already sees the user from this reply.
    /// </summary>
    void ShowSpinResult(float time)
    {       
        if (spinResultData != null)
        {            
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            LevelUpBonus levelBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);
            if(WinChips > 0)
            {
                SetWin(WinChips, time);
                StartCoroutine(DelayAction(0.5f, delegate () 
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time, false);
                }));
            }
            UserController.Instance.UpdateUser(user);

            // The challenge key is only read when challenges are enabled for this slot, matching
            // the enableChallenge flag sent with the request.
            if (Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                ChallengeResult cr = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);
                challengeManager.UpdateChallenge(cr);
            }   

            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelBonus);
        }
    }

    /// <summary>
    /// Ends the round: unlocks bet and home buttons, marks the result shown, may open the big-win
    /// wheel or the rating prompt, and finally notifies the current state.
    /// </summary>
    void OnSpinEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        bIsShowResultEnd = true;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);
        // Only wins above 15x can open the big-win wheel or, failing that, the rating prompt. Both
        // stop auto-spin first. Range(0,100) with < means a chance of c opens the wheel c times in
        // 100, and a chance of 0 never.
        if(CurWinType == WinType.WT_15X_20X || CurWinType == WinType.WT_20X_40X || CurWinType == WinType.WT_40X_MORE)
        {
            if(UnityEngine.Random.Range(0, 100) < Assets.Casino.Scripts.Controller.EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
            }
            else if(Assets.Casino.Scripts.Controller.UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }

        }
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Picks a uniformly random point on LineColorGradient, so each drawn frame or line gets its
    /// own colour from that gradient.
    /// </summary>
    private Color GetLineRandomColor()
    {
        return LineColorGradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
    }

    /// <summary>
    /// Gathers the frame outline of every cell marked 1 into one VectorLine. It is added to
    /// winLines so ClearHighlightResult can destroy it with the other frames.
    /// </summary>
    void DisplayScatterWin(List<List<int>> scatterMatrix)
    {
        List<Vector3> winLineVectors = new List<Vector3>();

        for (int i = 0; i < scatterMatrix.Count; i++)
        {
            List<int> line = scatterMatrix[i];
            for (int j = 0; j < line.Count; j++) 
            {
                if (line[j] == 1)
                {
                    SlotTile_Davinci tile = lines[i].GetComponent<SlotWheel_Davinci>().GetTileByIdx(j);
                    winLineVectors.AddRange(tile.GetFrameVectors(lineWidth));
                }
            }
        }

        // LineType.Discrete draws each consecutive pair of points as a separate segment, which
        // lets separate frames and connectors share one VectorLine.
        VectorLine vectorLine = new VectorLine("scatterWin", winLineVectors, null, lineWidth, LineType.Discrete);
        vectorLine.SetColor(GetLineRandomColor());
        vectorLine.Draw();
        winLines.Add(vectorLine);
    }

    /// <summary>
    /// Draws one payline through the cell given for each column and frames the cells flagged in
    /// FrameDatas. Between columns it adds a pair of points: where the centre-to-centre segment
    /// meets the previous cell's edge and the current cell's edge, or the cell's Middle when that
    /// cell is not framed. The colour is picked once and stored back through ref.
    /// </summary>
    void DisplayOneLineResult(ref WinLineData wld)
    {
        List<Vector3> winLineVectors = new List<Vector3>();

        if (!wld.HasSetColor)
        {
            wld.LineColor = GetLineRandomColor();
            wld.HasSetColor = true;
        }

        SlotTile_Davinci curTile = null;
        SlotTile_Davinci prevTile = null;
        Vector3 v3CrossPoint;
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            int curIndex = wld.IndexDatas[i];
            curTile = lineList[i].GetTileByIdx(curIndex);
            if(i > 0)
            {
                int prevIndex = wld.IndexDatas[i - 1];
                // When the current cell index is not greater than the previous one, the exit is
                // tried on the previous cell's top edge and then its right edge, and the entry on
                // the current cell's bottom edge and then its left edge.
                if(curIndex <= prevIndex)
                {
                    if (wld.FrameDatas[i - 1])
                    {
                        if (UtilityFunctions.LineIntersectionPoint3D(prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                        prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                        curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight),
                            prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                            curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                    }
                    else
                    {
                        winLineVectors.Add(prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle));
                    }

                    if (wld.FrameDatas[i])
                    {
                        if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft),
                        curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                        curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                            curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                            curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                    }
                    else
                    {
                        winLineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle));
                        // An unframed last column gets an extra segment from its Middle to its
                        // Right anchor, so the line runs off the edge of the reel.
                        if(i == GameDefines.MaxLineNum - 1)
                        {
                            winLineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle));
                            winLineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Right));
                        }
                    }
                }
                else
                {
                    if (wld.FrameDatas[i - 1])
                    {
                        if (UtilityFunctions.LineIntersectionPoint3D(prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft),
                        prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                        curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight),
                            prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                            curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                    }
                    else
                    {
                        winLineVectors.Add(prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle));
                    }

                    if (wld.FrameDatas[i])
                    {
                        if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                        curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                        curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                            curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft), prevTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle),
                            curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle), out v3CrossPoint))
                        {
                            winLineVectors.Add(v3CrossPoint);
                        }
                    }
                    else
                    {
                        winLineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle));
                        if (i == GameDefines.MaxLineNum - 1)
                        {
                            winLineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Middle));
                            winLineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Right));
                        }
                    }
                }
            }
            // A framed cell also adds its full outline from GetFrameVectors at the current line
            // width.
            if(wld.FrameDatas[i] == true)
            {
                winLineVectors.AddRange(curTile.GetFrameVectors(lineWidth));
            }
            // prevTile holds the previous reel's tile. It is only read when i > 0, after it has
            // been set.
            prevTile = curTile;
        }

        VectorLine vectorLine = new VectorLine("winLine", winLineVectors, null, lineWidth, LineType.Discrete);
        vectorLine.SetColor(wld.LineColor);
        vectorLine.Draw();
        winLines.Add(vectorLine);
    }

    /// <summary>
    /// Destroys every VectorLine drawn since the last clear, both scatter frames and paylines, and
    /// empties the list.
    /// </summary>
    private void ClearHighlightResult()
    {
        for (int i = 0; i < winLines.Count; i++)
        {
            VectorLine winLine = winLines[i];
            VectorLine.Destroy(ref winLine);
        }
        winLines.Clear();
    }

    /// <summary>
    /// Halts count-up animations on the win label, the player's chips text and the popup label, and
    /// hides the popup box.
    /// </summary>
    private void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(PlayerDataManager.Instance.chipsText);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// Acts only when idle. If the bet is covered, the chips display shows the balance minus the
    /// bet at once, before the server answers, and the request goes out. Otherwise the machine
    /// returns to Idle and opens the out-of-credit window.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            if (mTotalBetAmount <= UserController.Instance.User.player.chips)
            {
                winLabel.text = string.Empty + 0;
                winPopupLabel.text = string.Empty + 0;
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - mTotalBetAmount, false, 2f, false); 
                SetCurSpinState(SpinStateType.SST_ROLLING);
                DoRemoteSpin();
            }
            else
            {
                GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();
            }
        }
    }

    /// <summary>
    /// Builds and sends the spin request, then on reply stores the response, sets the win bucket
    /// and flags, and starts the roll. Everything after StartRoll runs from this callback.
    /// </summary>
    public void RunDavinciDiamond()
    {
        JsonObject spinRequest = new JsonObject();
        spinRequest["slotId"] = SlotID;
        // The bet is split over a fixed 20 lines with integer division, so any remainder is
        // dropped, e.g. mTotalBetAmount 1010 sends betPerLine 50.
        spinRequest["betPerLine"] = mTotalBetAmount / 20L;
        spinRequest["betLines"] = 20;
        if (Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            spinRequest["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            ResultHaveBlank[i] = false;
        }

        WinChips = 0L;
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, spinRequest, delegate (JsonObject data)
        {
            Debug.Log(data);
            DVSpinResponse response = JsonHelper.DeserializeObject<DVSpinResponse>((JsonObject)data["result"]);
            spinResultData = data;
            spinResponse = response;
            bGetResult = true;
            WinChips = response.fchips;
            // The bucket comes from the whole response total against its cost. For example fchips
            // 1800 with cost 100 gives 18, which is WT_15X_20X.
            float winTimes = (float)response.fchips / (float)response.cost;
            CalcWinType(winTimes);
            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }

            if (response.winProgressive)
            {
                bWinProgressive = true;
            }
            else
            {
                bWinProgressive = false;
            }

            StartRoll();
        });
    }

    /// <summary>
    /// Upper bounds are inclusive: exactly 5 gives WT_LE_5X and 5.01 gives WT_5X_10X, while 0 or
    /// below gives WT_NOWIN. It both stores the bucket in CurWinType and returns it.
    /// </summary>
    WinType CalcWinType(float winTimes)
    {
        if (winTimes <= 0)
        {
            CurWinType = WinType.WT_NOWIN;
        }
        else if (winTimes <= 5)
        {
            CurWinType = WinType.WT_LE_5X;
        }
        else if (winTimes <= 10)
        {
            CurWinType = WinType.WT_5X_10X;
        }
        else if (winTimes <= 15)
        {
            CurWinType = WinType.WT_10X_15X;
        }
        else if (winTimes <= 20)
        {
            CurWinType = WinType.WT_15X_20X;
        }
        else if (winTimes <= 40)
        {
            CurWinType = WinType.WT_20X_40X;
        }
        else
        {
            CurWinType = WinType.WT_40X_MORE;
        }

        return CurWinType;
    }

    private void DoRemoteSpin()
    {
        RunDavinciDiamond();
    }

    /// <summary>
    /// Plays the spin click and then tries to start a spin; the click plays even when Spin ignores
    /// the call because the machine is not idle.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
        Spin();
    }

    public void LoadGame1()
    {
        // Loads scenes by name through the legacy Application.LoadLevel call.
        Application.LoadLevel("Game");
    }

    public void LoadGame2()
    {
        Application.LoadLevel("Game2");
    }

    /// <summary>
    /// The state is notified before the flag changes, so while it handles the press
    /// bSpinButtonPressed still holds the previous value; release follows the same order.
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
    /// Stops the current looping spin clip, advances the index with wrap-around and loops the next
    /// one. The range check also skips an empty array, which avoids a modulo by zero.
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
    /// Finds the first entry whose playing clip has the same name, and acts only if that clip is
    /// still playing. It cancels the entry's coroutine, stops the clip, plays its end sound and
    /// removes the entry. The break means one entry at most per call, and entries whose clip has
    /// already stopped stay in the list.
    /// </summary>
    public void StopDelaySound(AudioClip audio)
    {
        for(int i = 0; i < DelaySounds.Count; ++i)
        {
            DelaySoundData delaySoundData = DelaySounds[i];
            if (delaySoundData.PlayingSound.name == audio.name)
            {
                if (AudioManager.Instance.IsPlaying(audio))
                {
                    if (delaySoundData.CoroutineHandler != null)
                    {
                        StopCoroutine(delaySoundData.CoroutineHandler);
                        delaySoundData.CoroutineHandler = null;
                    }
                    AudioManager.Instance.StopSoundEffect(audio);
                    AudioManager.Instance.PlaySoundEffect(delaySoundData.EndSound, false);

                    DelaySounds.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs StopDelaySound once for each rolling clip, so at most one listed entry per clip is
    /// stopped per call.
    /// </summary>
    public void StopAllRollingSounds()
    {
        foreach (AudioClip rollingSound in RollingSoundClipArray)
        {
            StopDelaySound(rollingSound);
        }
    }

    /// <summary>
    /// A disabled button is tinted grey and made non-interactable; enabling restores a white tint.
    /// SetBetDownButtonActive does the same for the other button.
    /// </summary>
    void SetBetUpButtonActive(bool enable)
    {
        if (enable == false)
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
        if (enable == false)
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
    /// Passes each frame's delta time to the current state. Escape returns to the lobby only while
    /// idle, so a round in progress is never left mid-sequence this way.
    /// </summary>
    void Update()
    {
        GetCurState().Update(Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }
}
