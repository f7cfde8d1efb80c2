/*
 * Runs a slot machine whose reel columns are built in code at startup and whose spins go through a
 * server round trip. A spin press in the idle state shows the reduced chip balance, sends the bet
 * through PomeloConnector and starts every wheel rolling. The expect-win strategy receives the
 * server data. Update asks the roll to stop once bGetResult is true and at least
 * NormalAutoStopTime has passed, and InfiniteRoll then hands off to DoExpectWinRoll, which lands
 * wheels 0, 1 and 2 with per-wheel end callbacks. CurSpinState decides what a later press does,
 * and the fields CurWinType, bWinGame, WinChips and spinResultData decide which highlights,
 * lights, sounds and popups are shown before OnShowEffectEnd returns control to the current state
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using DG.Tweening;

/// <summary>
/// Extends SlotMachine and registers five state objects; button presses, Update ticks and spin ends
/// are forwarded to whichever state is current.
/// </summary>
public class RedHotRespin : SlotMachine
{
	/// <summary>
	/// Red lights are enabled for wins up to 15x, colorful lights for wins above 15x, and machine
	/// lights for every win; StopWinEffects turns off all three arrays.
	/// </summary>
	public ImageAnimator [] RedLightEffectArray;
	public ImageAnimator [] MachineLightEffectArray;
	public ImageAnimator [] ColorfulLightEffectArray;

	/// <summary>
	/// Shown when wheel one stops while bNeedWheelTwoExpectWin is set, and hidden when wheel two
	/// stops under the same flag.
	/// </summary>
	public ImageAnimator[] ExpectWinLightEffectArray2;
	/// <summary>
	/// Shown when wheel two stops while bNeedWheelThreeExpectWin is set.
	/// </summary>
	public ImageAnimator[] ExpectWinLightEffectArray3;

	/// <summary>
	/// Used at indexes 0 and 2 by the respin callbacks, so the array needs at least three entries.
	/// </summary>
	public ImageAnimator[] RespinExpectEffect;
	/// <summary>
	/// Replaced in InitArena with one freshly built column transform per line, so any inspector
	/// assignment is overwritten.
	/// </summary>
	public Transform[] lines;

	[HideInInspector]
	public SlotTile_Respin[] items;
	/// <summary>
	/// Indexed from 0 to totalLine - 1 by ShowWinHighLight, so it needs at least totalLine entries.
	/// </summary>
	public HighLightSlotTile[] HighLightItems;

	public GameObject HighLightMask;

	public bool isAuto;

	public float TileSepratorSpace;

	/// <summary>
	/// Starts at 0, and PlaySpinSound advances it before playing; with three clips, successive
	/// spins play clips 1, 2, 0, 1 and so on.
	/// </summary>
	int nCurSpinSoundIndex;

	public AudioClip[] SpinSoundClipArray;

	public AudioClip[] RollingSoundClipArray;

	public AudioClip[] BonusSoundClipArray;

	public AudioClip ReelAnticipationSoundClip;

	public AudioClip RespinAnticipationSoundClipBegin;

	public AudioClip RespinAnticipationSoundClipEnd;

    public AudioClip RespinFeatureBell;

    public Transform FXCamera;

    /// <summary>
    /// Overwritten in InitArena from the two corner markers; this initial value is only a default.
    /// </summary>
    private Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
    /// <summary>
    /// Gap between columns; it is subtracted from the usable width in cellSize.x and added to each
    /// column's x step in InitArena.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    private Vector3 cellScale = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Kept parallel to lines: entry i is the SlotWheel_Respin on lines[i].
	/// </summary>
	private SlotWheel_Respin[] lineList;

	[HideInInspector]
	public int totalLine;

	private int totalCell;

	[HideInInspector]
	public bool bGetResult;

	/// <summary>
	/// Set by StartToStopRolling and cleared in OnShowEffectEnd.
	/// </summary>
	private bool bStopSpinWhenRoll;

	/// <summary>
	/// Derived by SetWinType: true for every WinType except WT_NOWIN.
	/// </summary>
	private bool bWinGame;

	private PayTable payTable;

	[HideInInspector]
	public long WinChips = 150 ;

	[HideInInspector]
	public bool bIsForceToStop;

	[HideInInspector]
	public bool bIsShowResultEnd = true;

    private bool bNeedExpectWin;

    private bool bBeginExpectRespinWheelThree;

    [HideInInspector]
    public bool bNeedWheelTwoExpectWin;

    [HideInInspector]
    public bool bNeedWheelThreeExpectWin;

    [HideInInspector]
    public bool bNeedPlayBonus2;

    [HideInInspector]
    public bool bNeedPlayBonus3;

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

	private Coroutine RollCoroutine;

    /// <summary>
    /// Handle of the timer that ends the effect phase; Spin stops it when the player skips the
    /// effects.
    /// </summary>
    public Coroutine DelayShowEffectCoroutine;

    /// <summary>
    /// Per-wheel stop flags polled by InfiniteRollWheel; only indexes 0 to 2 exist.
    /// </summary>
    private bool[] beginExpectRespinWheel = new bool[3] {false, false, false };

    /// <summary>
    /// Created for the current game type in InitSlotType; it receives the server data, supplies
    /// roll counts and handles the wheel-two, wheel-three and respin hooks.
    /// </summary>
    private RespinExpectWinStrategy expectWinStry;

    private Coroutine WinHighlightCoroutine;

    /// <summary>
    /// Non-null while the win-line loop runs, which keeps HighlightResult from starting a second
    /// copy.
    /// </summary>
    private Coroutine WinLinesHighlightCoroutine;

    [HideInInspector]
    public bool[] ResultHaveBlank;

	/// <summary>
	/// Looping sounds started by PlaySoundWhileTime with their stop timers; cleared at each
	/// StartRoll.
	/// </summary>
	private IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();

	private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";


	/// <summary>
	/// A value type, so an entry read from DelaySounds is a copy and changing its fields leaves the
	/// list entry as it was.
	/// </summary>
	private struct DelaySoundData
	{
		public IEnumerator CoroutineHandler;

		public AudioClip PlayingSound;

		public AudioClip EndSound;
	}

	/// <summary>
	/// A spin moves through idle, rolling, landing, showing effects and effect end; Spin reacts
	/// only to SST_IDLE, SST_ROLLING and SST_BEGINSHOWEFFECT, so presses in the other two only log.
	/// </summary>
	public enum SpinStateType
	{
		SST_IDLE,
		SST_ROLLING,
		SST_SHOWRESULTROLLING,
		SST_BEGINSHOWEFFECT,
		SST_SHOWEFFCTEND,
	}

	/// <summary>
	/// Indexes into RollingSoundClipArray, so that array needs at least four clips.
	/// </summary>
	private enum RollingSoundType
	{
		RST_ROLLING1,
		RST_ROLLING1TERMINATOR,
		RST_ROLLING2,
		RST_ROLLING2TERMINATOR,
		RST_NUM,
	}

	/// <summary>
	/// Buckets a win multiple for SetWinType; WT_MAXNUM is the count used to size WinSoundPlayTime.
	/// </summary>
	private enum WinType
	{
		WT_NOWIN,

		WT_LE_5X,

		WT_5X_10X,

		WT_10X_15X,

		WT_15X_20X,

		WT_20X_40X,

		WT_40X_MORE,

		WT_MAXNUM,
	}

	private int wildIndex = 10;
	/// <summary>
	/// Minimum roll time in seconds before Update asks a spin that already has its result to stop.
	/// </summary>
	private float NormalAutoStopTime = 1f;
	/// <summary>
	/// Seconds of rolling with no result before Update shows the connection error.
	/// </summary>
	private float MaxWaitStopTime = 30f;

	private SpinStateType CurSpinState;

	private float fCurRollTime;

	private WinType CurWinType;

	[HideInInspector]
	public JsonObject spinResultData;

	[HideInInspector]
	public BaseSpinResult spinResult;

	/// <summary>
	/// Seconds per WinType, filled in Start; the WT_NOWIN slot stays 0.
	/// </summary>
	float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

	/// <summary>
	/// Set from the result by ShowWinLinesHighLight and read by HighlightWinLines, so clearing uses
	/// the wins of the last highlighted result.
	/// </summary>
	private List<Win> CurWins;

	/// <summary>
	/// States are registered before anything else so that GoToState("Idle") finds them.
	/// ResultHaveBlank must exist before any RollWheel call, and the arena is built before the
	/// table of win durations, which both ShowWinEffects and the effect-end delay read.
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

		// Each value sets how long the win sound loops, how long the popup counts up and how long
		// the result stays shown before OnShowEffectEnd.
		WinSoundPlayTime[(int)WinType.WT_LE_5X] = 1.0f;
		WinSoundPlayTime[(int)WinType.WT_5X_10X] = 3.0f;
		WinSoundPlayTime[(int)WinType.WT_10X_15X] = 7.0f;
		WinSoundPlayTime[(int)WinType.WT_15X_20X] = 10.0f;
		WinSoundPlayTime[(int)WinType.WT_20X_40X] = 15.0f;
		WinSoundPlayTime[(int)WinType.WT_40X_MORE] = 18.0f;

		tournamentManager.InitTournament(this.SlotID, this.mTotalBetAmount);
		tournamentManager.UpdateBet(mTotalBetAmount);
	}

	/// <summary>
	/// The game type must be set and the globals initialised before the strategy is created,
	/// because the factory selects the strategy by that type and hands it this machine.
	/// </summary>
	private void InitSlotType()
	{
		GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);

		Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);

		expectWinStry = ExpectWinStrategyFactory.Instance.CreateRespinExpectWinStrategyByType(GameDefines.CurGameType, this);
	}

	/// <summary>
	/// Idle is entered only after all five states are added.
	/// </summary>
	private void InitStates()
	{
		AddState(new RHRSlotMachineIdle(this, "Idle"));

		AddState(new RHRSlotMachineSpinOnce(this, "SpinOnce"));

		AddState(new RHRSlotMachineAutoSpin(this, "AutoSpin"));

        AddState(new RHRSlotMachineRespin(this, "Respin"));

        AddState(new RHRSlotMachineAutoRespin(this, "AutoRespin"));

        GoToState("Idle");

        Debug.Log("Init State End");
	}

	/// <summary>
	/// Counts the win label up to val over time seconds with thousands separators, for example 1500
	/// shown as 1,500.
	/// </summary>
	private void SetWin(long val, float time = 2f)
	{
		Debug.Log("Set Win");
		NumberCounter.Instance.SetTextCountTo(winLabel, val, time, "#,##0");
	}

	public void SetCurSpinState(SpinStateType sst)
	{
		CurSpinState = sst;
	}

	/// <summary>
	/// Clears the effect-timer handle so a later skip press finds no old coroutine to stop.
	/// </summary>
	public override void InitIdle()
	{
		SetCurSpinState(SpinStateType.SST_IDLE);

        DelayShowEffectCoroutine = null;
	}

	private void InitLabels()
	{
		InitBet();
		SetWin(0L);
	}

	/// <summary>
	/// Builds a Base object per column holding a Line wheel that holds totalCell tiles, sizing each
	/// cell from the corner markers. For example, with corners at x -4 and 4, a gap of 0.2 and 5
	/// lines, cellSize.x = (8 - 0.2 * 4) / 5 = 1.44.
	/// </summary>
	private void InitArena()
	{
		totalLine = GameDefines.MaxLineNum;
		totalCell = GameDefines.MaxCellsPerLine;

		lines = new Transform[totalLine];
		lineList = new SlotWheel_Respin[totalLine];

        cellSize.x = (BottomRightLocPos.position.x - LeftTopLocPos.position.x - LineSepratorSpace * (GameDefines.MaxLineNum - 1)) / GameDefines.MaxLineNum;
        cellSize.y = (LeftTopLocPos.position.y - BottomRightLocPos.position.y) / GameDefines.MaxShowCellsPerLine;

		Debug.Log("cellSize:" + cellSize);

		float spriteWidth = cellItemPrefab.GetComponent<SlotTile_Respin>().sprites[0].rect.width;

		float spriteHeight = cellItemPrefab.GetComponent<SlotTile_Respin>().sprites[0].rect.height;

		float spriteSizeX = cellItemPrefab.GetComponent<SlotTile_Respin>().sprites[0].bounds.size.x;
		float spriteSizeY = cellItemPrefab.GetComponent<SlotTile_Respin>().sprites[0].bounds.size.y;

		float wheelCenterOffsetY = spriteHeight / 2;
		Debug.Log("spriteHeight:" + spriteHeight);
		Debug.Log("spriteSizeY:" + spriteSizeY);

		float screenHeight = Screen.height;
		// Assumes the screen height spans six world units; the pixel sizes below are derived from
		// this and only logged.
		float pixelPerUnit = screenHeight / 6;//Hardcode...
		Debug.Log("pixelPerUnit:" + pixelPerUnit);

		float tilePixelHeight = pixelPerUnit * cellSize.y;
		Debug.Log("tilePixelHeight:" + tilePixelHeight);

		float tilePixelWidth = pixelPerUnit * cellSize.x;

		// Ratio of cell size to sprite bounds on each axis.
		cellScale.z = cellSize.y / spriteSizeY;
		cellScale.x = cellSize.x / spriteSizeX;

		float halfCellSizeY = cellSize.y / 2;
		float halfCellSizeX = cellSize.x / 2;

		Debug.Log("haflCellSizeY:" + halfCellSizeY);
		Debug.Log("LineSpace:" + LineSepratorSpace);

		Debug.Log("LeftTopLocPos:" + LeftTopLocPos.localPosition);
		Debug.Log("BottomRightLocPos:" + BottomRightLocPos.localPosition);

		for (int i = 0; i < totalLine; i++)
		{
			GameObject baseObj = new GameObject();
			baseObj.name = "Base" + (i + 1).ToString("000");
			RectTransform baseGameObjectTransform = baseObj.AddComponent<RectTransform>();
			baseObj.transform.SetParent(transform);
			baseObj.transform.localScale = Vector3.one;
			GameObject line = new GameObject();

			line.transform.parent = baseObj.transform;

			RectTransform lineRT = line.AddComponent<RectTransform>();
			SlotWheel_Respin lineWheel = line.AddComponent<SlotWheel_Respin>();
			lineWheel.idx = i;
			Transform lineTransform = line.transform;
			lines[i] = lineTransform;
			lineTransform.SetParent(baseObj.transform);

			baseGameObjectTransform.localPosition = new Vector3(0, 0, 0);
			// Columns are spaced by sprite pixel width plus the gap and centred on their slot;
			// with a left x of -300 and a width of 200, column 0 sits at -200 and column 1 at 0.2.
			float positionX = LeftTopLocPos.localPosition.x + i * (spriteWidth + LineSepratorSpace) + spriteWidth / 2;
			float positionY = wheelCenterOffsetY;
			lineTransform.localPosition = new Vector3(positionX, positionY, 0);

			lineTransform.localScale = Vector3.one;
			line.name = "Line" + (i + 1).ToString("000");
			lineWheel.items = new SlotTile_Respin[totalCell];

			for (int j = 0; j < totalCell; j++)
			{
				GameObject cellObject = Instantiate(cellItemPrefab);
				cellObject.name = "Tile" + (j + 1).ToString("000");
				Transform cellTransform = cellObject.transform;

				SlotTile_Respin slotTile = cellObject.GetComponent<SlotTile_Respin>();

				slotTile.Width = cellSize.x;
				slotTile.Height = cellSize.y;
				slotTile.slotMachine = this;
				slotTile.LineIdx = i;

				// Even tiles get a random symbol and odd tiles the blank symbol, so symbols and
				// blanks alternate down each wheel.
				if (j % 2 == 0)
				{
					// Random.Range with int bounds already returns 0 to MaxCellTypeNum - 1, so the
					// modulo leaves the value as it is.
					slotTile.SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % GameDefines.MaxCellTypeNum);
				}
				else
				{
					slotTile.SetTileType(Globals.Instance.GetCurBlankItemId());
				}
				slotTile.lineScript = lineWheel;
				lineWheel.items[j] = slotTile;
				cellObject.GetComponent<SlotTile_Respin>().idx = j;
				cellTransform.SetParent(lineTransform);

				// Places tile j at y = h - j * h, where h is half the sprite height: tile 0 at +h,
				// tile 1 at 0, tile 2 at -h, and so on down the wheel.
				cellTransform.localPosition = Vector3.down * (j * wheelCenterOffsetY - wheelCenterOffsetY);
				cellTransform.localScale = Vector3.one;
				cellTransform.localRotation = Quaternion.identity;
			}

			lineWheel.idx = i;
			lineList[i] = lineWheel;
		}

		// Collects active tiles only, in hierarchy order, column by column.
		items = GetComponentsInChildren<SlotTile_Respin>();
	}

	/// <summary>
	/// Changes a RectTransform's size while keeping its pivot in place. For example, with pivot x
	/// 0.5 and a width going from 100 to 120, offsetMin.x falls by 10 and offsetMax.x rises by 10.
	/// </summary>
	static void SetSize(RectTransform trans, Vector2 size)
	{
		Vector2 oldSize = trans.rect.size;
		Vector2 deltaSize = size - oldSize;
		trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
		trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
	}


	/// <summary>
	/// Called before each roll and when the player skips effects, so no sound, highlight, light,
	/// counter or coin fall carries into the next spin.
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
	/// Returns every wheel to its starting state before a new roll.
	/// </summary>
	private void ResetWheels()
	{
		foreach (Transform line in lines)
		{
			line.GetComponent<SlotWheel_Respin>().Reset();
		}
	}

	/// <summary>
	/// StartCoroutine runs InfiniteRoll only up to its first wait, so the flags below are reset
	/// before the loop first checks bGetResult and bStopSpinWhenRoll.
	/// </summary>
	private void StartRoll()
	{
		StopAllEffect();
		ResetWheels();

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

		PlayerDataManager.Instance.SetHomeButtonActive(false);

		DelaySounds.Clear();
	}

	/// <summary>
	/// Restarts every wheel's roll each fTime seconds. It leaves the loop only when both the result
	/// flag and the stop request are set, and then runs the landing sequence once.
	/// </summary>
	private IEnumerator InfiniteRoll(float fTime)
	{
		while (true)
		{
			for (int idx = 0; idx < totalLine; idx++)
			{
				Transform line = lines[idx];
				SlotWheel_Respin lineScript = line.GetComponent<SlotWheel_Respin>();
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
	/// Unlike InfiniteRoll, this rolls only lines[index], and its end is driven by
	/// SetBeginExpectRespinWheel.
	/// </summary>
	public IEnumerator InfiniteRollWheel(int index, float fRepeatTime, System.Action endCallBack)
	{
		Transform line = lines[index];

		while (true)
		{
			SlotWheel_Respin lineScript = line.GetComponent<SlotWheel_Respin>();

			lineScript.StartRollCell();
			yield return new WaitForSeconds(fRepeatTime);
			// Rolls a single wheel until its flag in beginExpectRespinWheel is set, then runs
			// the callback once. Only indexes 0..2 are valid.
			if (beginExpectRespinWheel[index])
			{
				endCallBack();
				break;
			}
		}
	}

	/// <summary>
	/// Lands one wheel after nTotalCount steps of fRepeatTime. An index at or beyond totalLine is
	/// ignored, and a null callback leaves the wheel's earlier end callback in place.
	/// </summary>
	public void RollWheel(int nIndex, float fRepeatTime, float fLastMoveTime, int nTotalCount, SlotWheel_Respin.WheelMoveEnd callback = null, bool bLastMoveLinear = false)
	{
		if (nIndex >= totalLine)
		{
			return;
		}

		Transform line = lines[nIndex];
		SlotWheel_Respin lineScript = line.GetComponent<SlotWheel_Respin>();

		if (callback != null)
		{
			lineScript.OnWheelMoveEndMethod = callback;
		}

		// Reads ResultHaveBlank at nIndex, which holds MaxLineNum entries.
		lineScript.IsResultHaveBlank = ResultHaveBlank[nIndex];

		lineScript.TotalCount = nTotalCount;

		lineScript.SetMoveSpeedData(fRepeatTime, fLastMoveTime);

		// Every step but the one handled by the third callback rolls with linear set to true. The
		// third callback also stops the respin anticipation loop, plays the stop clip and uses
		// bLastMoveLinear.
		StartCoroutine(RepeatAction(fRepeatTime,
			nTotalCount,
			(count) =>
			{
				lineScript.RollCells(count, true);
			},
			(count) =>
			{
			},
			(count) =>
			{
				AudioManager.Instance.StopSoundEffect(RespinAnticipationSoundClipBegin);
				AudioManager.Instance.PlaySoundEffect(StopSoundClip,false);
				lineScript.RollCells(count, bLastMoveLinear);
			}
		)
		);
	}

	/// <summary>
	/// Landing always takes the expect-win path.
	/// </summary>
	private void DoRoll()
	{
		DoExpectWinRoll();
	}

	/// <summary>
	/// Wheel i lands after ResultCellNumPerLine + 3 * i steps, or all after the same count when
	/// forced to stop. The wait covers the last wheel plus its final move and 0.2 s; for example,
	/// with 6 base steps, 3 wheels, a 0.1 s repeat and a 0.3 s last move it is (6 + 6) * 0.1 + 0.3
	/// + 0.2 = 1.7 s.
	/// </summary>
	private void DoNormalRoll()
	{
		int ncurRollCount = GameDefines.ResultCellNumPerLine;
		int nAddCountPerTime = 3;

		if (bIsForceToStop)
		{
			nAddCountPerTime = 0;
		}

		for (int i = 0; i < totalLine; i++)
		{
			RollWheel(i, GameDefines.RepeatTime, 0.05f, ncurRollCount + i * nAddCountPerTime);
		}

		float allRollingTime = ((ncurRollCount + (totalLine - 1) * nAddCountPerTime)) * GameDefines.RepeatTime + GameDefines.TheLastMoveTime + 0.2f;

		StartCoroutine(DelayAction(allRollingTime, delegate
		{
			// No-win single spins end at once, no-win auto spins after 0.5 s, and wins after their
			// tier's duration.
			float showResultCostTime = 0;
			if (IsInState("AutoSpin"))
			{
				showResultCostTime = 0.5f;
			}

			if (bWinGame)
			{
                showResultCostTime = WinSoundPlayTime[(int)CurWinType];
			}

			Debug.Log("ShowResultCostTime:" + showResultCostTime);

			StopSpinSound();
			ShowSpinResult(showResultCostTime);
			SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
            // The handle is kept so a spin press during SST_BEGINSHOWEFFECT can cancel this timer
            // and end at once.
            DelayShowEffectCoroutine = StartCoroutine(DelayAction(showResultCostTime, delegate
			{
				OnShowEffectEnd();
			}));
		}
		));
	}

	/// <summary>
	/// The strategy fills per-wheel step counts and timings, read at indexes 0 to 2. Moving to
	/// SST_SHOWRESULTROLLING makes Spin ignore presses while the wheels land.
	/// </summary>
	private void DoExpectWinRoll()
    {
        int[] rollCounts;
        float[] repeatTimes, lastMoveTimes;

        expectWinStry.DoExpectWin(out rollCounts, out repeatTimes, out lastMoveTimes);

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        RollWheel(0, repeatTimes[0], lastMoveTimes[0], rollCounts[0], OnExpectWinWheelOneEnd);

        RollWheel(1, repeatTimes[1], lastMoveTimes[1], rollCounts[1], OnExpectWinWheelTwoEnd);

        RollWheel(2, repeatTimes[2], lastMoveTimes[2], rollCounts[2], OnExpectWinWheelThreeEnd);
    }

    /// <summary>
    /// Stops are handled through the per-wheel callbacks passed to RollWheel.
    /// </summary>
    public override void OnLineStopped(int lineIdx)
    {
        
    }

    /// <summary>
    /// When wheel one lands and wheel two is under anticipation, it marks wheel one's entries from
    /// ExpectWinArray[0], lights the wheel-two effect, plays the first bonus clip and the reel
    /// anticipation loop, and silences the spin loop. Under that flag ExpectWinArray must have an
    /// entry 0, as it is read without a count check.
    /// </summary>
    private void OnExpectWinWheelOneEnd()
    {
        if (bNeedWheelTwoExpectWin)
        {
            for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
            {
                lines[0].GetComponent<SlotWheel_Respin>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }

            ShowLightEffect(ExpectWinLightEffectArray2, true);
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0], false);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);

            StopSpinSound();
        }
    }

    /// <summary>
    /// The strategy hook runs first. Wheel two's anticipation is then closed, and either
    /// wheel-three anticipation starts, marking the entries of wheels one and two, or wheel one's
    /// markers are removed.
    /// </summary>
    private void OnExpectWinWheelTwoEnd()
    {
        expectWinStry.OnExpectWinWheelTwoEnd();
        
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
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                {
                    lines[0].GetComponent<SlotWheel_Respin>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }

            if (Globals.Instance.ExpectWinArray.Count > 1)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[1].Count; i++)
                {
                    lines[1].GetComponent<SlotWheel_Respin>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[1][i]);
                }
            }

            ShowLightEffect(ExpectWinLightEffectArray3, true);
            //play reel anticipation
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);

            StopSpinSound();
        }
        else
        {
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                {
                    lines[0].GetComponent<SlotWheel_Respin>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }

        }
    }

    /// <summary>
    /// Seconds the current win's effects last, or 0 when the spin did not win.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if (bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        else
        {
            return 0;
        }
    }

    private void OnExpectWinWheelThreeEnd()
    {
        expectWinStry.OnExpectWinWheelThreeEnd();
    }

	/// <summary>
	/// Returns the controls to the player and, for wins above 15x, opens the big-win wheel with the
	/// chance read from EconomyController or else the rating prompt when the user may rate; both
	/// stop auto spin. The current state's OnSpinEnd always runs last.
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

		if (CurWinType == WinType.WT_15X_20X || CurWinType == WinType.WT_20X_40X || CurWinType == WinType.WT_40X_MORE)
		{
			// Random.Range with int bounds returns 0..99, so a chance value of c opens the wheel
			// with probability c/100, and a chance of 100 or more always opens it.
			if (Random.Range(0, 100) < Assets.Casino.Scripts.Controller.EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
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
	/// Does nothing when spinResultData is null. The chip text is updated 0.5 s later, after
	/// UpdateUser below has run, so it shows the balance from the new user data.
	/// </summary>
	public void ShowSpinResult(float time, bool updateUserChips = true)
	{
		if (spinResultData != null)
		{
			DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"]);
            User user = JsonHelper.DeserializeObject<User>(spinResultData["user"]);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>(spinResultData["expAndLevelAndBonus"]);

			if (WinChips > 0)
			{
				SetWin(WinChips, time);
				if (updateUserChips)
				{
					StartCoroutine(DelayAction(0.5f, delegate{ PlayerDataManager.Instance.UpdatePlayerChipsText(Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips, true, time, false); } ));
				}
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
	/// Starts the win-line loop only if it is not already running.
	/// </summary>
	private void HighlightResult()
	{
		
		if (WinLinesHighlightCoroutine == null)
		{
			WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
		}
		
	}

	/// <summary>
	/// For each win, entry j of its line list is a row offset for wheel j, counted from
	/// WheelMiddleLineIndex; entries for wheels beyond totalLine are skipped.
	/// </summary>
	private void HighlightWinLines(bool bHighlight)
	{
		if (CurWins != null)
		{
			for (int i = 0; i < CurWins.Count; ++i)
			{
				Win perWinLine = CurWins[i];
				for (int j = 0; j < perWinLine.line.Count; ++j)
				{
					if (j < totalLine)
					{
						Transform line = lines[j];
						SlotWheel_Respin lineWheel = line.GetComponent<SlotWheel_Respin>();
						if (bHighlight)
						{
							lineWheel.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j], 1f, 0);
						}
						else
						{
							lineWheel.StopShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Lights HighLightItems one by one every 0.4 s, makes two passes, hides them all, waits 1 s
	/// and repeats until stopped.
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

			for (int i = 0; i < totalLine; i++)
			{
				HighLightItems[nHighlightIndex].ShowHighLight(true);
				// The modulo wraps the index, so after totalLine steps it returns to where it
				// started.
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
	/// Shows all winning lines together for 1.3 s, then each win for 1 s, pauses 0.3 s and repeats
	/// until ClearHighlightResult stops it; with three wins one cycle takes 1.3 + 3 + 0.3 = 4.6 s.
	/// </summary>
	IEnumerator ShowWinLinesHighLight()
	{
		if (spinResultData == null)
		{
            yield return null;
		}

		DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>(spinResultData["result"]);

		CurWins = result.wins;

		float showAllLinesTime = 1f;
		
		float showPerItemTime = 1.0f;

		while (true)
		{
			for (int i = 0; i < CurWins.Count; ++i)
			{
				Win perWinLine = CurWins[i];
				for (int j = 0; j < perWinLine.line.Count; ++j)
				{
					if (j < totalLine)
					{
						Transform line = lines[j];
						SlotWheel_Respin lineWheel = line.GetComponent<SlotWheel_Respin>();
						lineWheel.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j], showAllLinesTime, 1);
					}
				}

			}

			yield return new WaitForSeconds(showAllLinesTime + 0.3f);

			for (int i = 0; i < CurWins.Count; ++i)
			{
				Win perWinLine = CurWins[i];
				for (int j = 0; j < perWinLine.line.Count; ++j)
				{
					if (j < totalLine)
					{
						Transform line = lines[j];
						SlotWheel_Respin lineWheel = line.GetComponent<SlotWheel_Respin>();
						lineWheel.ShowChoice(GameDefines.WheelMiddleLineIndex + perWinLine.line[j], showPerItemTime, 1);
					}
				}

				yield return new WaitForSeconds(showPerItemTime);
			}

			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// The loop is stopped before the markers are cleared, so it cannot draw them again afterwards.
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
	/// Wins up to 10x use the first rolling loop and red lights, 10x to 15x the second loop and red
	/// lights, and above 15x the second loop, colorful lights, the popup counter and falling coins.
	/// Each loop and counter lasts the tier's WinSoundPlayTime, and PlaySoundWhileTime ends the
	/// loop with the matching terminator clip.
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
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType],  RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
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
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0");
                FallDownCoinEffect.StartToFall();
				break;
			case WinType.WT_20X_40X:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
				ShowLightEffect(ColorfulLightEffectArray, true);
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0");
				FallDownCoinEffect.StartToFall();
                break;

			case WinType.WT_40X_MORE:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
				ShowLightEffect(ColorfulLightEffectArray, true);
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0");
				FallDownCoinEffect.StartToFall();
				break;
			default:
				Debug.LogError("Unknown WinType");
				break;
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

	private void StopTextEffect()
	{
		NumberCounter.Instance.Stop(winLabel);
		NumberCounter.Instance.Stop(betLabel);
		NumberCounter.Instance.Stop(winPopupLabel);
		winPopupbox.SetActive(false);
	}

	/// <summary>
	/// In idle, the bet is checked against the user's chips, the reduced balance is shown before
	/// the server answers, and the request is sent before the roll starts; too few chips opens the
	/// out-of-credit window instead. A press while rolling requests a forced stop, and a press
	/// while effects show skips them.
	/// </summary>
	public void Spin()
	{
		Debug.Log("I am in state:"  + CurSpinState);
		if (CurSpinState == SpinStateType.SST_IDLE)
        {
			bGetResult = false;

			if (mTotalBetAmount <= UserController.Instance.User.player.chips)
			{
				// Concatenating 0 to an empty string gives "0".
				winLabel.text = string.Empty + 0;
				winPopupLabel.text = string.Empty + 0;
				PlayerDataManager.Instance.UpdatePlayerChipsText(Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips - mTotalBetAmount, false, 2f, false);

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

			if (DelayShowEffectCoroutine != null)
			{
				StopCoroutine(DelayShowEffectCoroutine);
			}

			StopAllEffect();
			
			OnShowEffectEnd();
		}
	}

	/// <summary>
	/// Only requests the stop; InfiniteRoll lands the wheels once bGetResult is also true.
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
	/// Sends the whole bet as betPerLine with betLines fixed at 1, and passes the server reply
	/// straight to the strategy.
	/// </summary>
	public void RunRedHotRespin()
	{
		JsonObject request = new JsonObject();
		request["slotId"] = this.SlotID;
		request["betPerLine"] = mTotalBetAmount;
		request["betLines"] = 1;

		Assets.Casino.Scripts.Global.AnalyticsManager.LogSlotSpin(SlotID, mTotalBetAmount);

		PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, request, delegate (JsonObject data)
		{
			expectWinStry.AnalyzeSpinResult(data);
		}
		);
	}

	/// <summary>
	/// Upper bounds are inclusive: 5 gives WT_LE_5X, 5.01 gives WT_5X_10X, 40 gives WT_20X_40X, and
	/// 0 or any negative value gives WT_NOWIN.
	/// </summary>
	public void SetWinType(float winTimes)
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

		if (CurWinType != WinType.WT_NOWIN)
		{
			bWinGame = true;
		}
		else
		{
			bWinGame = false;
		}
	}

	private void DoRemoteSpin()
	{
		RunRedHotRespin();
	}

	public override void DoSpin()
	{
		Debug.Log("Do Spin"+CurSpinState+"|"+CurSpinButtonState);
		AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
		Spin();
	}

	/// <summary>
	/// bNeedRespin is cleared in StartRoll, so a respin runs only when something sets it during the
	/// spin; otherwise the state ends the spin.
	/// </summary>
	public override void DoRespinRoll()
	{
		if (bNeedRespin)
		{
            expectWinStry.OnRespinRoll();
		}
		else
		{
			GetCurState().OnSpinEnd();
		}
	}

	/// <summary>
	/// Valid indexes are 0 to 2.
	/// </summary>
	public void SetBeginExpectRespinWheel(int index, bool bBegin)
	{
		beginExpectRespinWheel[index] = bBegin;
	}

	public void OnRespinWheelOneStop()
	{
        StartCoroutine(OnRespinWheelOneDelayEffectStop());
    }

    /// <summary>
    /// After 0.2 s it swaps the respin effect from slot 0 to slot 2 and sets wheel three's flag,
    /// which lets an InfiniteRollWheel on index 2 end.
    /// </summary>
    public IEnumerator OnRespinWheelOneDelayEffectStop()
    {
        yield return new WaitForSeconds(0.2f);

        RespinExpectEffect[0].gameObject.SetActive(false);
        RespinExpectEffect[2].gameObject.SetActive(true);
        RespinExpectEffect[2].Play();

        SetBeginExpectRespinWheel(2, true);
    }

	public void OnRespinWheelThreeStart()
	{
		AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin, true);
		// Wheel three lands after 70 steps, with the anticipation loop running until RollWheel's
		// third callback stops it.
		RollWheel(2, GameDefines.RepeatTime, GameDefines.TheLastMoveTime, 70, OnRespinWheelThreeStop);
	}

	public void OnRespinWheelThreeStop()
	{
		StartCoroutine(OnRespinWheelThreeDelayEffectStop());
    }

    /// <summary>
    /// Waits 0.2 s, hides effect 2, then runs the strategy's wheel-three end hook.
    /// </summary>
    public IEnumerator OnRespinWheelThreeDelayEffectStop()
    {
        yield return new WaitForSeconds(0.2f);

        RespinExpectEffect[2].gameObject.SetActive(false);
		OnExpectWinWheelThreeEnd();
    }

	public override void OnSpinButtonPressed()
	{
        Debug.Log("Current state:" + this.GetCurState());
        // The state handles the press before the base press flag is set.
        GetCurState().OnSpinButtonPressed();
        bSpinButtonPressed = true;
	}

	public override void OnSpinButtonReleased()
	{
        Debug.Log("Current state:" + this.GetCurState());
        GetCurState().OnSpinButtonReleased();
        bSpinButtonPressed = false;
	}

    /// <summary>
    /// Loops audio for fTime seconds, then stops it and plays endSound; a null clip is skipped
    /// through Unity's object-to-bool test.
    /// </summary>
    public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
    {
        DelaySoundData data = new DelaySoundData();

        data.PlayingSound = audio;
        data.EndSound = endSound;
        if (audio)
        {
            AudioManager.Instance.PlaySoundEffect(audio, true);
        }

        data.CoroutineHandler = DelayAction(fTime, delegate 
        {
            Debug.Log("Stop After:" + fTime);
            AudioManager.Instance.StopSoundEffect(audio);

            if (endSound)
            {
                AudioManager.Instance.PlaySoundEffect(endSound, false);
            }

        });
        StartCoroutine(data.CoroutineHandler);

        // The record stays in the list after its timer fires, until StopDelaySound removes it or
        // StartRoll clears the list.
        DelaySounds.Add(data);
    }

	/// <summary>
	/// An empty array skips both stop and play.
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
	/// Ends early only the first record whose clip name matches and whose sound is still playing:
	/// its timer is cancelled, the loop stops, the end clip plays and the record is removed.
	/// </summary>
	public void StopDelaySound(AudioClip audio)
	{
		for (int i = 0; i < DelaySounds.Count; i++)
		{
			DelaySoundData delaySound = DelaySounds[i];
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
	/// Applies StopDelaySound to each rolling clip.
	/// </summary>
	public void StopAllRollingSounds()
	{
		for (int i = 0; i < RollingSoundClipArray.Length; i++)
		{
			StopDelaySound(RollingSoundClipArray[i]);
		}
	}

    /// <summary>
    /// A disabled button is greyed and non-interactable.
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
	/// With a result at 0.4 s, the stop request comes on the first frame after 1 s of rolling. With
	/// no result, the error appears after 30 s and the timer restarts, so it repeats every 30 s
	/// while rolling continues.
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
				else if (fCurRollTime > MaxWaitStopTime)
				{
					Debug.Log("Time out: no response");
					fCurRollTime = 0f;
					MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
				}
			}
		}
		// The current state is ticked every frame, in any spin state.
		GetCurState().Update(Time.deltaTime);

		// at idle, pressing escape goes back to the lobby
		if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState==SpinStateType.SST_IDLE)
        {
			SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }
}
