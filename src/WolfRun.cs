/*
 * Runs a slot machine game. Start builds a grid of tile reels between two panel corners and sets
 * up the pay table and labels. A spin (button, Return key or auto mode) clears old highlights,
 * checks input and money, and rolls every reel. After a fixed 2.2 s, FindMatch scores 40 pay lines
 * from the tiles' symbols against PayData, charges the bet, pays the win and steps a highlight
 * through each winning line; in auto mode it also schedules the next spin. WinResults, which
 * ProcessSpinResult fills, drives a separate vector-line display that loops until the next spin's
 * ClearHighlight.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Vectrosity;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;
using SimpleJson;

using Assets.Casino.Scripts.Common;

public class WolfRun : SlotMachine
{
	/// <summary>
	/// Instantiated once per cell; its Tile sprites also feed the pay table and the cell scale.
	/// </summary>
	public GameObject cellItemPrefab;
	public GameObject payItemPrefab;
	public Material lineMat;
	public Texture lineTex;
	private Transform[] lines;
	public Tile[] items;
	public bool isAuto = false;
	public float TileSepratorSpace;
	/// <summary>
	/// Horizontal gap between reels in world units, taken off the panel width before it is split
	/// into cells.
	/// </summary>
	public float LineSepratorSpace = 0.2f;
	public AudioSource spinSound;
	public AudioSource stopSound;
	public AudioSource cashSound;
	public Transform FXCamera;
	/// <summary>
	/// Only x and y are set in InitArena; x is the reel width and y is the row depth along world z.
	/// </summary>
	Vector3 cellSize = new Vector3(1.6f, 1f, 1f);
	Vector3 cellScale = new Vector3(1f, 1f, 1f);

	public IList<HighlightLine> highlightLines = new List<HighlightLine>();
	public GameObject HightlightLinePre;
	/// <summary>
	/// Every VectorLine drawn by DisplayOneLineResult is kept here so that ClearHighlight can
	/// destroy them all.
	/// </summary>
	public IList<VectorLine> winLines = new List<VectorLine>();
	public CoinDrop coinDrop;
	public CoinDrop winBox;
	public Transform PanelLeftTop;
	public Transform PanelRightBottom;
	public Text WinMoneyText;
	/// <summary>
	/// Line script of each reel, indexed by reel from left to right.
	/// </summary>
	private Line[] lineList;
	private int totalLine;
	private int totalCell;

	private int money = 10000;
	/// <summary>
	/// Count of pay lines FindMatch checks, and the divisor that turns the total bet into the bet
	/// per line.
	/// </summary>
	private int lanes = 40;
	private int bet = 1;
	private int totalBet = 25;
	private int betIndex = 0;
	/// <summary>
	/// Offset into each reel's tile array where the visible rows begin; passed as baseY everywhere.
	/// </summary>
	private int IndexFromBottom = 3;
	/// <summary>
	/// False from DoRoll until the delayed scoring runs, so PlayResultAnimation and the Return key
	/// do nothing in between.
	/// </summary>
	private bool isInput = true;
	/// <summary>
	/// Tells InfiniteRoll to stop looping and play the result; ClearHighlight sets it back to
	/// false.
	/// </summary>
	private bool bGetResult = false;
	/// <summary>
	/// Tile type that FindMatch counts as a match for any symbol.
	/// </summary>
	private int wildIndex = 10;
	private IList<WinLineData> WinResults = new List<WinLineData>();
	public Text moneyLabel;
	public Text betLabel;
	public Text winLabel;
	public Transform infoPanel;
	private PayTable payTable;
	/// <summary>
	/// Set by StartRoll and cleared by the first reel's closing callback; DelayStartPerLineShow
	/// does nothing while it is true.
	/// </summary>
	private bool bIsRolling = false;
	private Coroutine RollCoroutine;
	private Coroutine DelayDisplayCoroutine;

	#region display Highlight
	/// <summary>
	/// Value shown in moneyLabel while DOTween animates it toward money.
	/// </summary>
	public int tweenMoney = 0;
	/// <summary>
	/// bingoList, typeList and countList run in parallel: entry i holds the pay line, symbol and
	/// tile count of one win.
	/// </summary>
	private List<int> bingoList;
	private List<int> typeList;
	private List<int> countList;
	/// <summary>
	/// Shared by DisplayHighlight and the per-line display; ClearHighlight and ResetHighlight set
	/// it back to 0.
	/// </summary>
	private int highlightCounter = 0;
	private bool isHighlight = false;
	#endregion

	// Use this for initialization
	void Start()
	{
		GameDefines.CurGameType = GameType.GT_WOLFRUN;
		Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
		Debug.Log("CurType:" + GameDefines.CurGameType);
		infoPanel = GameObject.Find("Canvas").transform.FindChild("InfoPanel");

		// Activated so that GetComponentInChildren, which skips inactive objects by default, finds
		// the PayTable; afterwards the panel is hidden by moving it.
		infoPanel.gameObject.SetActive(true);

		payTable = infoPanel.GetComponentInChildren<PayTable>();

		InitPayTable();
		ClosePayTable();
		InitLabels();
		InitArena();
		isInput = true;



	}

	private void InitPayTable()
	{
		// The pay table takes the prefab's sprites, so its icons match the reel symbols by index.
		Tile tile = cellItemPrefab.GetComponent<Tile>();
		payTable.sprites = tile.sprites;
		payTable.DrawPayTable(payItemPrefab);
	}


	public void ReadyPayTable()
	{
		infoPanel.localPosition = Vector3.zero;
	}

	public void ClosePayTable()
	{
		// Hides the panel by moving it 800 units up rather than by deactivating it.
		infoPanel.localPosition = Vector3.up * 800f;
	}

	public void MinusBet()
	{
		if (betIndex < 1)
			return;

		betIndex--;
		SetBet();
	}

	public void PlusBet()
	{
		// Raises the index only while it is at most Length - 2, so it stops at the last entry;
		// with 5 entries, index 4 is the top.
		if (PayData.betting.Length - 2 < betIndex)
			return;

		betIndex++;
		SetBet();
	}

	void SetBet()
	{
		totalBet = PayData.betting[betIndex];
		// Integer division: a total of 400 over 40 lines gives 10 per line.
		bet = totalBet / lanes;
		betLabel.text = totalBet.ToString("#,##0");
	}

	void SetMoney(int val)
	{
		// money changes at once, while the label animates from the old value to the new one over
		// one second.
		tweenMoney = money;
		money = val;

		TweenMoney(money, Ease.OutQuad);
	}

	void TweenMoneyUpdate()
	{
		moneyLabel.text = tweenMoney.ToString("#,##0");
	}

	void TweenMoney(int val, Ease easeType)
	{
		DOTween.To(() => tweenMoney, x => tweenMoney = x, val, 1f).SetEase(easeType).OnUpdate(TweenMoneyUpdate);
	}

	void PlusMoney(int val)
	{
		SetMoney(money + val);
	}

	void SetWin(int val)
	{
		winLabel.text = val.ToString("#,##0");
	}

	void InitLabels()
	{
		SetBet();
		SetMoney(10000);
		SetWin(0);
	}

	public void ToggleAuto()
	{
		bGetResult = true;
		// Turned on, auto spin spins at once, and FindMatch starts each next spin.
		isAuto = !isAuto;
		if (isAuto)
			Spin();

	}

	void InitArena()
	{
		totalLine = GameDefines.MaxLineNum;
		totalCell = GameDefines.MaxCellsPerLine;

		lines = new Transform[totalLine];

		lineList = new Line[totalLine];

		// The panel's x span, less the gaps, is split evenly: a 10-unit span with 5 reels and 0.2
		// gaps gives (10 - 0.8) / 5 = 1.84 per cell.
		cellSize.x = ((PanelRightBottom.position.x - PanelLeftTop.position.x) - LineSepratorSpace * (GameDefines.MaxLineNum-1)) / GameDefines.MaxLineNum;
		cellSize.y = (PanelLeftTop.position.z - PanelRightBottom.position.z) / GameDefines.MaxShowCellsPerLine;
		float spriteHeight = cellItemPrefab.GetComponent<Tile>().sprites[0].rect.height;
		float spriteSizeX = cellItemPrefab.GetComponent<Tile>().sprites[0].bounds.size.x;
		float spriteSizeY = cellItemPrefab.GetComponent<Tile>().sprites[0].bounds.size.y;
		Debug.Log("spriteHeight:" + spriteHeight);
		Debug.Log("spriteSizeY:" + spriteSizeY);

		float screenHeight = Screen.height;
		float pixelPerUnit = screenHeight / 6f;

		Debug.Log("pixelPerUnit:" + pixelPerUnit);

		float tilePixelHeight = pixelPerUnit * cellSize.y;

		Debug.Log("tilePixelHeight:" + tilePixelHeight);

		// Scales the first sprite's bounds to fill one cell; z is scaled because the reels lie in
		// the x-z plane.
		cellScale.z = cellSize.y / spriteSizeY;
		cellScale.x = cellSize.x / spriteSizeX;

		float halfCellSizeY = cellSize.y / 2;
		float halfCellSizeX = cellSize.x / 2;

		Debug.Log("haflCellSizeY:" + halfCellSizeY);

		for (int l = 0; l < totalLine; l++) {
			GameObject base_line = new GameObject();
			base_line.name = "Base" + (l + 1).ToString("000");
			
			
			base_line.transform.parent = this.transform;

			GameObject line = new GameObject();
			line.transform.parent = base_line.transform;
			Line line_script = line.AddComponent<Line>();
			line_script.idx = l;
			
			Transform lineTransform = line.transform;
			lines[l] = lineTransform;
			lineTransform.parent = base_line.transform;
			float posx = PanelLeftTop.position.x+l * (cellSize.x+LineSepratorSpace) + halfCellSizeX;
			// Places the reel's origin so that tile h sits at h cells above it: the last tile is
			// centred on the top row and lower indices go down.
			float posz = PanelLeftTop.position.z - (totalCell-1)*(cellSize.y) - halfCellSizeY;
			lineTransform.position = new Vector3 (posx, 0f, posz);
			lineTransform.localScale = Vector3.one;
			line.name = "Line" + (l + 1).ToString("000");
			
			line_script.items = new Tile[totalCell];

			for (int h = 0; h < totalCell; h++) {
				GameObject tile = Instantiate (cellItemPrefab);
				tile.name = "Tile" + (h + 1).ToString ("000");
				
				Transform tileTransform = tile.transform;
				Tile tile_script = tile.GetComponent<Tile>();
				tile_script.Width = cellSize.x;
				tile_script.Height = cellSize.y;
				tile_script.slotMachine = this;
				tile_script.SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
				tile_script.lineScript = line_script;
				line_script.items[h] = tile_script;
				tile_script.idx = h;
				tileTransform.parent = lineTransform;
				tileTransform.localPosition = Vector3.forward * ((float)h) * cellSize.y;
				tileTransform.localScale = cellScale;
				tileTransform.localRotation = Quaternion.identity;
			}

			line_script.idx = l;
			lineList[l] = line_script;
		}

		// Gathers every Tile in the hierarchy, across all reels.
		items = GetComponentsInChildren<Tile>();

		// Resets the highlight state and deselects every tile that was just created.
		ClearChoice();
	}

	void StartRoll()
	{
		StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
		spinSound.Play();
		bIsRolling = true;
	}

	/// <summary>
	/// Rolls every reel one step, waits fTime, and only then checks bGetResult, so at least one
	/// step always runs.
	/// </summary>
	private IEnumerator InfiniteRoll(float fTime)
	{
		while (true)
		{
			for (int l = 0; l < totalLine; l++)
			{
				Transform line = lines[l];
				Line script = line.GetComponent<Line>();
				script.StartRollCell();
			}

			yield return new WaitForSeconds(fTime);

			if (bGetResult)
			{
				PlayResultAnimation();
				break;
			}
		}
	}
	

	private void DoRoll()
	{
		// Played without the server: the reels stop on a random result, [reel, row from the top].
		Globals.Instance.ResultMatrix = new int[totalLine, GameDefines.MaxShowCellsPerLine];
		for (int l = 0; l < totalLine; l++)
			for (int r = 0; r < GameDefines.MaxShowCellsPerLine; r++)
				Globals.Instance.ResultMatrix[l, r] = Random.Range(0, GameDefines.MaxCellTypeNum);

		for (int l = 0; l < totalLine; l++)
		{
			Transform line = lines[l];
			Line script = line.GetComponent<Line>();	


			// Later reels get more cycles: reel 0 gets 8 and reel 2 gets 14.
			int totalTileCycleCount = 8 + l * 3;
			script.TotalCount = totalTileCycleCount;

			
			StartCoroutine(RepeatAction(GameDefines.RepeatTime, totalTileCycleCount, (int count) =>
				{
					script.RollCells(count, true);
				}, (int count) =>
				{
					stopSound.Play();
				}, (int count) =>
				{
					spinSound.Stop();
					script.RollCells(count, false);
					// Each reel's closing callback runs this line, so the first reel to reach it
					// already clears bIsRolling.
					bIsRolling = false;
				}));
		}
		isInput = false;
		
		// Scoring is timed at a fixed 2.2 s rather than triggered by the reel callbacks, and
		// FindMatch reads the symbols from the tiles themselves.
		StartCoroutine(DelayAction(2.2f, () =>
		{
			isInput = true;			
			FindMatch(0, IndexFromBottom);
			DisplayWinResult(0, IndexFromBottom);			
		}));
	}

	/// <summary>
	/// baseX is the first reel and baseY the first visible row; PayData.line[i, j] gives the row
	/// offset on reel j, counted upward from baseY.
	/// </summary>
	private void FindMatch(int baseX, int baseY)
	{
		bingoList = new List<int>();
		typeList = new List<int>();
		countList = new List<int>();
		int totalScore = 0;

		//한줄씩 체크
		for (int i = 0; i < lanes; i++)
		{
			int bingoCount = 0;
			int kind = -1;

			//Check Same Kind, if has kind or wild
			bool isPrefixWild = false;
			// kind becomes the first non-wild symbol along the line; when reel 0 is not wild, kind
			// is reel 0's symbol, so reel 0 always matches.
			for (int j = 0; j < 5; j++)
			{
				int idx = PayData.line[i, j];
				Tile tile = lineList[baseX + j].items[baseY + idx];
				int type = tile.GetTileType();

				if (type != wildIndex)
				{
					kind = type;
					break;
				} else
				{
					isPrefixWild = true;
				}
			}

			//All wild, then Find match wild
			if (kind < 0 && isPrefixWild)
			{
				kind = wildIndex;
			}

			//Reset Base Check
			for (int j = 1; j < 5; j++)
			{
				int idx = PayData.line[i, j];
				Tile tile = lineList[baseX+j].items[baseY+idx];
				int type = tile.GetTileType();

				if (kind == type || wildIndex == type)
				{
					bingoCount++;
				}
				else
				{
					break;
				}
			}



			if (bingoCount > 0)
			{
				// The pay table is indexed by matches after reel 0, and a zero entry is not
				// counted as a win.
				int point = PayData.table[kind, bingoCount];
				if (point > 0)
				{
					totalScore += point;
					bingoList.Add(i);
					typeList.Add(kind);
					countList.Add(bingoCount + 1);
				}
			}

		}

		// The total bet is charged only here, after the roll, and the win is paid as score times
		// the per-line bet.
		SetMoney(money - totalBet);
		SetWin(totalScore * bet);
		PlusMoney(totalScore * bet);
		
		if (bingoList.Count > 0)
		{
			Debug.Log("-------------------");
			
		}
		//highlight 보여주는거
		for (int i = 0; i < bingoList.Count; i++)
		{
			int line = bingoList[i];
			int kind = typeList[i];
			int count = countList[i];

			string str = kind + " : " + count + " = ";

			
			for (int j = 0; j < count; j++)
			{
				int idx = PayData.line[line, j];
				
				str += "(" + j + "," + idx + "), ";
			}
			Debug.Log(str);
		}

		if (bingoList.Count > 0)
		{
			isHighlight = true;
			// Runs one step per winning line plus one; the closing callback clears the highlight.
			StartCoroutine(RepeatAction(0.3f, bingoList.Count + 1, (int count) =>
			{
				DisplayHighlight(0, IndexFromBottom);
			}, (int count) =>
			{
			}, (int count) =>
			{
				ClearHighlight();
			}));
		}

		if (isAuto)
		{
			// Waits for the scoring delay plus the highlight run: with 2 wins that is 2.2 + 0.3 ×
			// 3 = 3.1 s.
			StartCoroutine(DelayAction(2.2f + (0.3f) * (bingoList.Count+1), () =>
			{
				// Auto spin turned off during the wait spins no more.
				if (isAuto)
					Spin();
			}));
		}

		if (totalScore > 0)
		{
			StartCoroutine(DelayAction(0.1f, () =>
			{
				cashSound.Play();
				winBox.ShowMotion();

				// Compares the raw score with totalBet, not score times bet.
				if (totalScore > totalBet)
				{
					coinDrop.ShowMotion();
				}
			}));
		}

	}

	/// <summary>
	/// Destroys all drawn lines, empties WinResults and stops both per-line display coroutines,
	/// which ends the display loop.
	/// </summary>
	private void ClearHighlight()
	{
		isHighlight = false;
		highlightCounter = 0;
		for (int i = 0; i < winLines.Count; i++)
		{
			VectorLine vLine = winLines[i];
			VectorLine.Destroy(ref vLine);
		}
		winLines.Clear();
		WinResults.Clear();
		bGetResult = false;
		if(RollCoroutine != null)
			StopCoroutine(RollCoroutine);
		if(DelayDisplayCoroutine != null)
			StopCoroutine(DelayDisplayCoroutine);

	}

	/// <summary>
	/// Hides the lines without destroying them, so a later DisplayOneLineResult can switch them
	/// back on.
	/// </summary>
	private void ResetHighlight()
	{
		highlightCounter = 0;
		foreach (var wl in winLines)
		{
			wl.active = false;
		}
	}

	private void DisplayHighlight(int baseX, int baseY)
	{
		// One winning line a step, in the order FindMatch found them; a new spin ends the steps.
		if (!isHighlight)
			return;

		int line = bingoList[highlightCounter];
		for (int j = 0; j < countList[highlightCounter]; j++)
		{
			lineList[baseX + j].items[baseY + PayData.line[line, j]].ShowChoice(0.3f);
		}
		highlightCounter++;
	}

	private void ClearChoice()
	{
		ClearHighlight();


		foreach (Line line in lineList)
		{
			foreach (Tile tile in line.items)
			{
				tile.UnSetChoice();
			}
		}
	}

	/// <summary>
	/// IndexDatas counts rows from the top of the visible window: index 0 maps to item
	/// MaxShowCellsPerLine - 1 + baseY. Every tile on each win line gets Reset.
	/// </summary>
	void ResetCurWinlinePos(int baseX, int baseY)
	{
		for (int winResultCnt = 0; winResultCnt < WinResults.Count; winResultCnt++)
		{
			WinLineData wld = WinResults[winResultCnt];

			for (int lineCnt = 0; lineCnt < GameDefines.MaxLineNum; lineCnt++)
			{
				int idx = wld.IndexDatas[lineCnt];

				Tile tile = lineList[lineCnt + baseX].items[GameDefines.MaxShowCellsPerLine - idx - 1 + baseY];
				tile.Reset();
				
			}
		}
	}

	void DisplayWinResult(int baseX, int baseY)
	{
		highlightLines.Clear();

		DisplayAllLineResult(baseX, baseY, true);

	}

	/// <summary>
	/// Draws every win as a continuous line, then after 1 s starts the one-line-at-a-time cycle.
	/// </summary>
	void DisplayAllLineResult(int baseX, int baseY, bool bFirstTime)
	{
		for (int winResultCnt = 0; winResultCnt < WinResults.Count; winResultCnt++)
		{
			WinLineData wld = WinResults[winResultCnt];
			DisplayOneLineResult(baseX, baseY, ref wld, true, bFirstTime);
		}

		RollCoroutine = StartCoroutine(DelayAction(1f, bFirstTime, DelayStartPerLineShow));
	}

	void DelayStartPerLineShow(bool bFirstTime)
	{
		// Skipped while the reels roll.
		if (bIsRolling)
			return;

		foreach (var wl in winLines)
		{
			wl.active = false;
		}
		ResetCurWinlinePos(0, IndexFromBottom);
		// Each step hides the previous line and shows the next one with its tiles; the closing
		// callback redraws all lines with bFirstTime false, which schedules this method again, so
		// the cycle repeats until ClearHighlight stops it.
		DelayDisplayCoroutine = StartCoroutine(RepeatAction(1f, WinResults.Count+1, (int count) =>
		 {
			 Debug.Log("count:" + count);
			 if (highlightCounter < WinResults.Count)
			 {
				 if(highlightCounter > 0)
				 {
					 var prevWLD = WinResults[highlightCounter - 1];
					 prevWLD.ShowLine.active = false;
				 }

				 var wld = WinResults[highlightCounter];
				 DisplayOneLineResult(0, IndexFromBottom, ref wld, false, bFirstTime);
				 highlightCounter++;
			 }
			
		 }, (int count) =>
		 {

		 }, (int count) =>
		 {
			ResetHighlight();
			DisplayAllLineResult(0, IndexFromBottom, false);
		 }));
	}


	void DisplayOneLineResult(int baseX, int baseY, ref WinLineData wld, bool bContinuous, bool bFirstTime)
	{
		List<Vector3> points = new List<Vector3>();

		// After the first pass, the VectorLines built earlier are only switched back on instead of
		// being rebuilt.
		if (!bFirstTime)
		{
			for (int lineCnt = 0; lineCnt < GameDefines.MaxLineNum; lineCnt++)
			{
				int idx = wld.IndexDatas[lineCnt];

				Tile tile = lineList[lineCnt + baseX].items[GameDefines.MaxShowCellsPerLine - idx - 1 + baseY];
				if (bContinuous)
				{
					wld.ShowFullLine.active = true;
				}
				else
				{
					if (wld.ShowLine != null)
					{
						wld.ShowLine.active = true;
						tile.SetChoiceColor(wld.LineColor);
						tile.ShowChoice(1f);
					}
				}
			}

			return;

		}

		// Each win keeps one random colour across every pass and both line styles.
		if (!wld.HasSetColor)
		{
			wld.LineColor = UtilityFunctions.RandomColor();
			
			wld.HasSetColor = true;
		}

		if (!bContinuous)
		{
			WinMoneyText.text = "Win Money:" + wld.WinMoney;
			WinMoneyText.color = wld.LineColor;
		}

		for (int lineCnt = 0; lineCnt < GameDefines.MaxLineNum; lineCnt++)
		{
			int idx = wld.IndexDatas[lineCnt];
			Tile tile = lineList[lineCnt + baseX].items[GameDefines.MaxShowCellsPerLine - idx - 1 + baseY];
			if (bContinuous)
			{				
				// Takes two points from the tile, then advances the tile with
				// MoveToNextAvailableIndex before the next win line reads it.
				points.Add(tile.GetCurAvailableWinLinePos(true));
				points.Add(tile.GetCurAvailableWinLinePos(false));				
				tile.MoveToNextAvailableIndex();
			}
			else
			{

				// A discrete line pairs up its points into segments: reel 0 adds one point, the
				// last reel adds one and middle reels add two, so 5 reels give 8 points, each
				// segment joining two neighbouring reels.
				if (lineCnt == 0)
				{
					points.Add(tile.GetMiddleWinLinePos(false));
				}
				else if (lineCnt == GameDefines.MaxLineNum - 1)
				{
					points.Add(tile.GetMiddleWinLinePos(true));
				}
				else
				{
					points.Add(tile.GetMiddleWinLinePos(true));
					points.Add(tile.GetMiddleWinLinePos(false));
				}
				tile.SetChoiceColor(wld.LineColor);
				tile.ShowChoice(1f);
			}
		}

		LineType lineType;
		if (bContinuous)
		{
			lineType = LineType.Continuous;
			
		}
		else
		{
			lineType = LineType.Discrete;
			
		}
		// Width is 5 pixels with no texture.
		VectorLine vl = new VectorLine("winLine", points, null, 5f, lineType);
		

		vl.SetColor(wld.LineColor);
		if (bContinuous)
		{
			wld.ShowFullLine = vl;
		}
		else
		{
			wld.ShowLine = vl;
		}
		vl.Draw();
		// Kept so that ClearHighlight can destroy it.
		winLines.Add(vl);
	}
	

	void Spin()
	{
		// Clears the old display before the guards in PlayResultAnimation, so it runs even when
		// the spin is then refused.
		ClearHighlight();
		PlayResultAnimation ();
	}

	void PlayResultAnimation()
	{
		// A spin is refused while the reels are busy or when money cannot cover the total bet.
		if (!isInput)
			return;

		if (money < totalBet)
			return;

		DoRoll();
	}

	void DoRemoteSpin()
	{
		Debug.Log ("Spin!");

		// Builds the query fields for a remote spin: slot id, bet per line and line count.
		JsonObject queryValue = new JsonObject ();
		queryValue ["slotId"] = "WR";
		queryValue ["betPerLine"] = 5;
		queryValue ["betLines"] = 40;
	}

	private void ProcessSpinResult(JsonObject data)
	{
		JsonArray matrix = null;
		// Filled from result.matrix, with rows indexed by the outer array.
		string[,] matrixStrData = new string[5, 4];
		JsonArray values = null;
		bool hasValue = JsonHelper.GetValue(data, "result.matrix", out matrix, matrix);
		Debug.Log ("parsing");
		if (hasValue) {
			Debug.Log ("parsing succeed");
			for (int i = 0; i < matrix.Count; i++) {
				values = (JsonArray)matrix[i];
				Debug.Log (values);
				for (int j = 0; j < values.Count; j++) {
					matrixStrData [i, j] = (string)values [j];
				}
			}
		}

		hasValue = JsonHelper.GetValue(data, "result.wins", out matrix, matrix);
		if (hasValue)
		{
			Debug.Log ("parsing succeed 0");
			WinResults.Clear ();
			// Each win becomes one WinLineData; the non-short-circuit & makes all three lookups
			// run, and a win missing a field is still added.
			foreach (object wins in matrix) {
				WinLineData wld = new WinLineData ();
				hasValue = JsonHelper.GetValue ((JsonObject)wins, "sym", out wld.HitTypeName, wld.HitTypeName);
				hasValue = hasValue & JsonHelper.GetValue ((JsonObject)wins, "max", out wld.WinMoney, wld.WinMoney);
				hasValue = hasValue & JsonHelper.GetValue ((JsonObject)wins, "line", out values, values);
				if (hasValue) {
					Debug.Log ("parsing succeed 1");
					Debug.Log (values);
					Debug.Log ("lineData Count:" + values.Count);
					for (int j = 0; j < values.Count; j++) {
						// Entry j is the row index on reel j, counted from the top as
						// ResetCurWinlinePos reads it.
						wld.IndexDatas [j] = int.Parse(values [j].ToString ());
					}
				}
				WinResults.Add (wld);
			}
		}
	}

	public void DoSpin()
	{
		// In auto mode FindMatch chains the spins, so a manual spin is ignored.
		if (isAuto)
		{
			return;
		}
		Spin();
	}

	public void LoadGame1()
	{
		// Loads the scene by name.
		Application.LoadLevel("Game");
	}

	public void LoadGame2()
	{
		Application.LoadLevel("Game2");
	}

	// Update is called on every frame update.
	void Update()
	{

		// Handle Keyboard key down events.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		// Return spins only while input is allowed and auto mode is off.
		if (isInput && Input.GetKeyDown(KeyCode.Return) && !isAuto)
		{
			Spin();
		}
	}
	
}
