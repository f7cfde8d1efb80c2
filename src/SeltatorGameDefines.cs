/*
 * Holds per-game tables of reel sizes and timings for the slot games. Each setting is an array of
 * 19 entries indexed by the GameType value. The static constructor fills the arrays once, through
 * one Init method per game. Each public property reads the entry for CurGameType, so changing
 * CurGameType switches every property at once. Index 0 is never filled, so a GameType of 0 would
 * read zeros.
 */
using UnityEngine;

/// <summary>
/// The numeric values, not their order, are the array indices used by GameDefines; every value must
/// stay below 19, the length of those arrays.
/// </summary>
public enum GameType
{
	GT_DOUBLEDIAMOND = 1,
	GT_TRIPLEDIAMOND = 2,
	GT_WILDREDSEVENS = 3,
	GT_DOUBLEGOD = 4,
	/// <summary>
	/// WOLFRUN is 6 and TRIPLEREDHOTSEVENS is 5 though listed in the other order; only the values
	/// matter for the lookups.
	/// </summary>
	GT_WOLFRUN = 6,
	GT_TRIPLEREDHOTSEVENS = 5,
	GT_REDWHITEBLUE = 7,
	GT_REDHOTRESPIN = 8,
	GT_FIVETIMEMADNESS = 9,
	GT_FIVETIMERESPIN = 10,
	GT_DAVINCIDIAMOND = 11,
	GT_QUICKHIT = 12,
	GT_LIGHTNINGLINK = 13,
	GT_FUFUFU = 14,
	/// <summary>
	/// Its table entry is filled by InitLightningLinkBigWheelData.
	/// </summary>
	GT_TRIPLERED = 15,
	GT_TRIPLEREDFREESPIN = 16,
	/// <summary>
	/// Its table entry is filled by InitFiveXSlidingData.
	/// </summary>
	GT_FIVEXTOWER = 17,
	/// <summary>
	/// 18 is the highest value, the upper index that arrays of length 19 must cover.
	/// </summary>
	GT_RAPIDFIRESEVENS = 18
}

public static class GameDefines
{
	/// <summary>
	/// Length 19 covers indices 0 through 18. A GameType value of 19 or more would make every
	/// property throw IndexOutOfRangeException until all ten arrays are lengthened.
	/// </summary>
	private static int[] MaxLineNumArray = new int[19];
	private static int[] MaxCellsPerLineArray = new int[19];
	private static int[] MaxCellTypeNumArray = new int[19];  
	private static int[] MaxShowCellsPerLineArray = new int[19];

	/// <summary>
	/// Every property reads its row through this field at each call, so an assignment takes effect
	/// on the next read; the default selects index 1.
	/// </summary>
	public static GameType CurGameType = GameType.GT_DOUBLEDIAMOND;

	/// <summary>
	/// Reel symbol ids the scripts name. The ball of Lightning Link 2 (GT_TRIPLERED) is its last
	/// symbol, 11, where Lightning Link's ball is 12.
	/// </summary>
	public enum Reels
	{
		TILE_LIGHTNINGLINK_BALLx2 = 11
	}

	/// <summary>
	/// Like the other properties, reads the current game's entry at each call rather than keeping a
	/// copy.
	/// </summary>
	public static int MaxLineNum
	{
		get { return MaxLineNumArray[(int)CurGameType]; }
	}

	public static int MaxCellsPerLine
	{
		get { return MaxCellsPerLineArray[(int)CurGameType]; }
	}

	/// <summary>
	/// Ranges from 5 for GT_TRIPLEDIAMOND to 13 for GT_LIGHTNINGLINK.
	/// </summary>
	public static int MaxCellTypeNum
	{
		get { return MaxCellTypeNumArray[(int)CurGameType]; }
	}

	/// <summary>
	/// 2, 3 or 4; only GT_WOLFRUN uses 4.
	/// </summary>
	public static int MaxShowCellsPerLine
	{
		get { return MaxShowCellsPerLineArray[(int)CurGameType]; }
	}

	private static float[] RepeatTimeArray = new float[19];
	private static float[] TheLastMoveTimeArray = new float[19];
	private static float[] WinLineWidthArray = new float[19];
	private static int[] MaxWinLinePerTileArray = new int[19];
    private static int[] ResultCellNumPerLineArray = new int[19];
    private static int[] WheelMiddleLineIndexArray = new int[19];

	/// <summary>
	/// Every Init method assigns this same value to RepeatTimeArray, so changing it changes
	/// RepeatTime for every game.
	/// </summary>
	private const float CommonRepeatTime = 0.032f;

	public static float RepeatTime
	{
		get { return RepeatTimeArray[(int)CurGameType]; }
	}

	public static float TheLastMoveTime
	{
		// 0.3 for every game except GT_WOLFRUN, which has 0.4.
		get { return TheLastMoveTimeArray[(int)CurGameType]; }
	}

	public static float WinLineWidth
	{
		// 0.3 for every game.
		get { return WinLineWidthArray[(int)CurGameType]; }
	}

	public static int MaxWinLinePerTile
	{
		// 6 for every game.
		get { return MaxWinLinePerTileArray[(int)CurGameType]; }
	}
    /// <summary>
    /// 若不是5 则Reel上的数字从1开始
    /// </summary>
    public static int ResultCellNumPerLine
    {
        // Set to 5 for most games, 4 for GT_WOLFRUN, and 3 for GT_QUICKHIT, GT_LIGHTNINGLINK and
        // GT_TRIPLERED.
        get { return ResultCellNumPerLineArray[(int)CurGameType]; }
    }

    /// <summary>
    /// Returns 2 for most games and 3 for GT_FIVEXTOWER. InitWolfRunData does not set it, so
    /// GT_WOLFRUN reads the array default 0.
    /// </summary>
    public static int WheelMiddleLineIndex
    {
        get { return WheelMiddleLineIndexArray[(int)CurGameType]; }
    }
	/// <summary>
	/// The runtime runs this once, before the first use of any static member, so every property
	/// already sees filled tables. Each Init method writes only its own game's index, so the call
	/// order does not change the result. Every GameType value from 1 to 18 gets filled.
	/// </summary>
	static GameDefines()
	{
		InitDoubleDiamondData();
		InitTripleDiamondData();
		InitWildRedSevensData();
		InitDoubleGodData();
		InitWolfRunData();
		InitTripleRedHotSevensData();
		InitRedWhiteBlueData();
		InitRedHotRespinData();
		InitFiveTimeMadnessData();
		InitFiveTimeRespinData();
		InitDavinciDiamondData();
		InitQuickHitData();
        InitLightningLinkData();
        InitFuFuFuData();
        InitLightningLinkBigWheelData();
		InitTripleRedHotSevensFreespinData();
		InitFiveXSlidingData();
		InitRapidFireSevensData();
	}

	/// <summary>
	/// Most Init methods write all ten settings for one game; only InitWolfRunData writes nine.
	/// Trace: with CurGameType GT_DOUBLEDIAMOND (1), MaxLineNum reads MaxLineNumArray[1], which is
	/// 3 here.
	/// </summary>
	private static void InitDoubleDiamondData()
	{
		MaxLineNumArray[(int)GameType.GT_DOUBLEDIAMOND] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_DOUBLEDIAMOND] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_DOUBLEDIAMOND] = 7;
		MaxShowCellsPerLineArray[(int)GameType.GT_DOUBLEDIAMOND] = 2;

		RepeatTimeArray[(int)GameType.GT_DOUBLEDIAMOND] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_DOUBLEDIAMOND] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_DOUBLEDIAMOND] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_DOUBLEDIAMOND] = 6;

        ResultCellNumPerLineArray[(int)GameType.GT_DOUBLEDIAMOND] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_DOUBLEDIAMOND] = 2;
	}

	/// <summary>
	/// Same as GT_DOUBLEDIAMOND except for 5 cell types instead of 7.
	/// </summary>
	private static void InitTripleDiamondData()
	{
		MaxLineNumArray[(int)GameType.GT_TRIPLEDIAMOND] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_TRIPLEDIAMOND] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_TRIPLEDIAMOND] = 5;
		MaxShowCellsPerLineArray[(int)GameType.GT_TRIPLEDIAMOND] = 2;

		RepeatTimeArray[(int)GameType.GT_TRIPLEDIAMOND] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_TRIPLEDIAMOND] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_TRIPLEDIAMOND] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_TRIPLEDIAMOND] = 6;

        ResultCellNumPerLineArray[(int)GameType.GT_TRIPLEDIAMOND] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_TRIPLEDIAMOND] = 2;
	}

	/// <summary>
	/// Writes the GT_TRIPLEREDFREESPIN index (16) with values identical to GT_TRIPLEREDHOTSEVENS,
	/// including 6 cell types.
	/// </summary>
	private static void InitTripleRedHotSevensFreespinData()
	{
		MaxLineNumArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 6;
		MaxShowCellsPerLineArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 2;
		
		RepeatTimeArray[(int)GameType.GT_TRIPLEREDFREESPIN] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 5;	

        WheelMiddleLineIndexArray[(int)GameType.GT_TRIPLEREDFREESPIN] = 2;	
	}

	/// <summary>
	/// Matches GT_DOUBLEDIAMOND in everything but its 11 cell types.
	/// </summary>
	private static void InitDoubleGodData()
	{
		MaxLineNumArray[(int)GameType.GT_DOUBLEGOD] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_DOUBLEGOD] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_DOUBLEGOD] = 11;
		MaxShowCellsPerLineArray[(int)GameType.GT_DOUBLEGOD] = 2;
		
		RepeatTimeArray[(int)GameType.GT_DOUBLEGOD] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_DOUBLEGOD] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_DOUBLEGOD] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_DOUBLEGOD] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_DOUBLEGOD] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_DOUBLEGOD] = 2;	
	}

	/// <summary>
	/// Same values as GT_TRIPLEREDHOTSEVENS and GT_FUFUFU.
	/// </summary>
	private static void InitWildRedSevensData()
	{
		MaxLineNumArray[(int)GameType.GT_WILDREDSEVENS] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_WILDREDSEVENS] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_WILDREDSEVENS] = 6;
		MaxShowCellsPerLineArray[(int)GameType.GT_WILDREDSEVENS] = 2;
		
		RepeatTimeArray[(int)GameType.GT_WILDREDSEVENS] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_WILDREDSEVENS] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_WILDREDSEVENS] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_WILDREDSEVENS] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_WILDREDSEVENS] = 5;	

        WheelMiddleLineIndexArray[(int)GameType.GT_WILDREDSEVENS] = 2;
	}

	private static void InitTripleRedHotSevensData()
	{
		MaxLineNumArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 6;
		MaxShowCellsPerLineArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 2;
		
		RepeatTimeArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_TRIPLEREDHOTSEVENS] = 2;	
	}

	/// <summary>
	/// The only game with 4 shown cells per line, a last-move time of 0.4 instead of 0.3, and 4
	/// result cells per line.
	/// </summary>
	private static void InitWolfRunData()
	{
		MaxLineNumArray[(int)GameType.GT_WOLFRUN] = 5;
		MaxCellsPerLineArray[(int)GameType.GT_WOLFRUN] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_WOLFRUN] = 12;
		MaxShowCellsPerLineArray[(int)GameType.GT_WOLFRUN] = 4;
		
		RepeatTimeArray[(int)GameType.GT_WOLFRUN] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_WOLFRUN] = 0.4f;
		WinLineWidthArray[(int)GameType.GT_WOLFRUN] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_WOLFRUN] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_WOLFRUN] = 4;
	}

	/// <summary>
	/// Same values as GT_DOUBLEDIAMOND, as are GT_FIVETIMEMADNESS, GT_REDHOTRESPIN and
	/// GT_FIVETIMERESPIN.
	/// </summary>
	private static void InitRedWhiteBlueData()
	{
		MaxLineNumArray[(int)GameType.GT_REDWHITEBLUE] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_REDWHITEBLUE] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_REDWHITEBLUE] = 7;
		MaxShowCellsPerLineArray[(int)GameType.GT_REDWHITEBLUE] = 2;

		RepeatTimeArray[(int)GameType.GT_REDWHITEBLUE] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_REDWHITEBLUE] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_REDWHITEBLUE] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_REDWHITEBLUE] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_REDWHITEBLUE] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_REDWHITEBLUE] = 2;	
	}

	private static void InitFiveTimeMadnessData()
	{
		MaxLineNumArray[(int)GameType.GT_FIVETIMEMADNESS] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_FIVETIMEMADNESS] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_FIVETIMEMADNESS] = 7;
		MaxShowCellsPerLineArray[(int)GameType.GT_FIVETIMEMADNESS] = 2;
		
		RepeatTimeArray[(int)GameType.GT_FIVETIMEMADNESS] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_FIVETIMEMADNESS] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_FIVETIMEMADNESS] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_FIVETIMEMADNESS] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_FIVETIMEMADNESS] = 5;	

        WheelMiddleLineIndexArray[(int)GameType.GT_FIVETIMEMADNESS] = 2;
	}

	private static void InitRedHotRespinData()
	{
		MaxLineNumArray[(int)GameType.GT_REDHOTRESPIN] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_REDHOTRESPIN] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_REDHOTRESPIN] = 7;
		MaxShowCellsPerLineArray[(int)GameType.GT_REDHOTRESPIN] = 2;
		
		RepeatTimeArray[(int)GameType.GT_REDHOTRESPIN] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_REDHOTRESPIN] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_REDHOTRESPIN] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_REDHOTRESPIN] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_REDHOTRESPIN] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_REDHOTRESPIN] = 2;
	}

	private static void InitFiveTimeRespinData()
	{
		MaxLineNumArray[(int)GameType.GT_FIVETIMERESPIN] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_FIVETIMERESPIN] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_FIVETIMERESPIN] = 7;
		MaxShowCellsPerLineArray[(int)GameType.GT_FIVETIMERESPIN] = 2;
		
		RepeatTimeArray[(int)GameType.GT_FIVETIMERESPIN] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_FIVETIMERESPIN] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_FIVETIMERESPIN] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_FIVETIMERESPIN] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_FIVETIMERESPIN] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_FIVETIMERESPIN] = 2;
	}

	/// <summary>
	/// Five lines but only 3 cells per line, where every other game has 7.
	/// </summary>
	private static void InitDavinciDiamondData()
	{
		MaxLineNumArray[(int)GameType.GT_DAVINCIDIAMOND] = 5;
		MaxCellsPerLineArray[(int)GameType.GT_DAVINCIDIAMOND] = 3;
		MaxCellTypeNumArray[(int)GameType.GT_DAVINCIDIAMOND] = 7;
		MaxShowCellsPerLineArray[(int)GameType.GT_DAVINCIDIAMOND] = 2;
		
		RepeatTimeArray[(int)GameType.GT_DAVINCIDIAMOND] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_DAVINCIDIAMOND] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_DAVINCIDIAMOND] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_DAVINCIDIAMOND] = 6;

        ResultCellNumPerLineArray[(int)GameType.GT_DAVINCIDIAMOND] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_DAVINCIDIAMOND] = 2;		
	}
    /// <summary>
    /// Along with GT_LIGHTNINGLINK and GT_TRIPLERED, one of three games with 5 lines, 3 shown cells
    /// and 3 result cells per line.
    /// </summary>
    private static void InitQuickHitData()
    {
        MaxLineNumArray[(int)GameType.GT_QUICKHIT] = 5;
        MaxCellsPerLineArray[(int)GameType.GT_QUICKHIT] = 7;
        MaxCellTypeNumArray[(int)GameType.GT_QUICKHIT] = 7;
        MaxShowCellsPerLineArray[(int)GameType.GT_QUICKHIT] = 3;
        //转动速度
        RepeatTimeArray[(int)GameType.GT_QUICKHIT] = CommonRepeatTime;
        TheLastMoveTimeArray[(int)GameType.GT_QUICKHIT] = 0.3f;
        WinLineWidthArray[(int)GameType.GT_QUICKHIT] = 0.3f;
        //获奖线数不能太多
        MaxWinLinePerTileArray[(int)GameType.GT_QUICKHIT] = 6;

       

        ResultCellNumPerLineArray[(int)GameType.GT_QUICKHIT] = 3;

        WheelMiddleLineIndexArray[(int)GameType.GT_QUICKHIT] = 2;		
    }

    /// <summary>
    /// Differs from GT_QUICKHIT only in its 13 cell types, the most of any game.
    /// </summary>
    private static void InitLightningLinkData()
    {
        MaxLineNumArray[(int)GameType.GT_LIGHTNINGLINK] = 5;
        MaxCellsPerLineArray[(int)GameType.GT_LIGHTNINGLINK] = 7;
        MaxCellTypeNumArray[(int)GameType.GT_LIGHTNINGLINK] = 13;
        MaxShowCellsPerLineArray[(int)GameType.GT_LIGHTNINGLINK] = 3;
        //转动速度
        RepeatTimeArray[(int)GameType.GT_LIGHTNINGLINK] = CommonRepeatTime;
        TheLastMoveTimeArray[(int)GameType.GT_LIGHTNINGLINK] = 0.3f;
        WinLineWidthArray[(int)GameType.GT_LIGHTNINGLINK] = 0.3f;
        //获奖线数不能太多
        MaxWinLinePerTileArray[(int)GameType.GT_LIGHTNINGLINK] = 6;

       

        ResultCellNumPerLineArray[(int)GameType.GT_LIGHTNINGLINK] = 3;

        WheelMiddleLineIndexArray[(int)GameType.GT_LIGHTNINGLINK] = 2;		
    }


    /// <summary>
    /// Same values as GT_WILDREDSEVENS.
    /// </summary>
    private static void InitFuFuFuData()
    {
        MaxLineNumArray[(int)GameType.GT_FUFUFU] = 3;
        MaxCellsPerLineArray[(int)GameType.GT_FUFUFU] = 7;
        MaxCellTypeNumArray[(int)GameType.GT_FUFUFU] = 6;
        MaxShowCellsPerLineArray[(int)GameType.GT_FUFUFU] = 2;
        //转动速度
        RepeatTimeArray[(int)GameType.GT_FUFUFU] = CommonRepeatTime;
        TheLastMoveTimeArray[(int)GameType.GT_FUFUFU] = 0.3f;
        WinLineWidthArray[(int)GameType.GT_FUFUFU] = 0.3f;
        //获奖线数不能太多
        MaxWinLinePerTileArray[(int)GameType.GT_FUFUFU] = 6;

       

        ResultCellNumPerLineArray[(int)GameType.GT_FUFUFU] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_FUFUFU] = 2;		
    }

    /// <summary>
    /// Writes the GT_TRIPLERED index (15) with 12 cell types; it otherwise matches
    /// GT_LIGHTNINGLINK.
    /// </summary>
    private static void InitLightningLinkBigWheelData()
    {
        MaxLineNumArray[(int)GameType.GT_TRIPLERED] = 5;
        MaxCellsPerLineArray[(int)GameType.GT_TRIPLERED] = 7;
        MaxCellTypeNumArray[(int)GameType.GT_TRIPLERED] = 12;
        MaxShowCellsPerLineArray[(int)GameType.GT_TRIPLERED] = 3;
        //转动速度
        RepeatTimeArray[(int)GameType.GT_TRIPLERED] = CommonRepeatTime;
        TheLastMoveTimeArray[(int)GameType.GT_TRIPLERED] = 0.3f;
        WinLineWidthArray[(int)GameType.GT_TRIPLERED] = 0.3f;
        //获奖线数不能太多
        MaxWinLinePerTileArray[(int)GameType.GT_TRIPLERED] = 6;

       

        ResultCellNumPerLineArray[(int)GameType.GT_TRIPLERED] = 3;

        WheelMiddleLineIndexArray[(int)GameType.GT_TRIPLERED] = 2;		
    }

	/// <summary>
	/// Writes the GT_FIVEXTOWER index. It has 10 cell types and is the only game whose
	/// WheelMiddleLineIndex is 3.
	/// </summary>
	private static void InitFiveXSlidingData()
	{
		MaxLineNumArray[(int)GameType.GT_FIVEXTOWER] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_FIVEXTOWER] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_FIVEXTOWER] = 10;
		MaxShowCellsPerLineArray[(int)GameType.GT_FIVEXTOWER] = 2;

		// GT_FIVEXTOWER
		RepeatTimeArray[(int)GameType.GT_FIVEXTOWER] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_FIVEXTOWER] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_FIVEXTOWER] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_FIVEXTOWER] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_FIVEXTOWER] = 5;

        WheelMiddleLineIndexArray[(int)GameType.GT_FIVEXTOWER] = 3;	
	}

	/// <summary>
	/// Matches GT_DOUBLEDIAMOND in everything but its 12 cell types.
	/// </summary>
	private static void InitRapidFireSevensData()
	{
		MaxLineNumArray[(int)GameType.GT_RAPIDFIRESEVENS] = 3;
		MaxCellsPerLineArray[(int)GameType.GT_RAPIDFIRESEVENS] = 7;
		MaxCellTypeNumArray[(int)GameType.GT_RAPIDFIRESEVENS] = 12;
		MaxShowCellsPerLineArray[(int)GameType.GT_RAPIDFIRESEVENS] = 2;
		
		RepeatTimeArray[(int)GameType.GT_RAPIDFIRESEVENS] = CommonRepeatTime;
		TheLastMoveTimeArray[(int)GameType.GT_RAPIDFIRESEVENS] = 0.3f;
		WinLineWidthArray[(int)GameType.GT_RAPIDFIRESEVENS] = 0.3f;
		MaxWinLinePerTileArray[(int)GameType.GT_RAPIDFIRESEVENS] = 6;	

        ResultCellNumPerLineArray[(int)GameType.GT_RAPIDFIRESEVENS] = 5;	

        WheelMiddleLineIndexArray[(int)GameType.GT_RAPIDFIRESEVENS] = 2;	
	}
}
