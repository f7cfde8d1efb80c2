using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current game's symbols and the latest spin's result. The server names symbols by
/// lower-case strings; the reels use each symbol's id, its index in the game's symbol table.
/// </summary>
public class Globals
{
    private static Globals _instance = null;
    public static Globals Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Globals();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Slot codes as the economy names them.
    /// </summary>
    private static readonly Dictionary<string, GameType> SlotGameTypes = new Dictionary<string, GameType>(StringComparer.OrdinalIgnoreCase)
    {
        { "DoubleDiamond", GameType.GT_DOUBLEDIAMOND },
        { "TripleDiamond", GameType.GT_TRIPLEDIAMOND },
        { "WildRedSevens", GameType.GT_WILDREDSEVENS },
        { "DoubleGold", GameType.GT_DOUBLEGOD },
        { "WolfRun", GameType.GT_WOLFRUN },
        { "TripleRedHotSevens", GameType.GT_TRIPLEREDHOTSEVENS },
        { "RedWhiteBlue", GameType.GT_REDWHITEBLUE },
        { "RedHotRespin", GameType.GT_REDHOTRESPIN },
        { "FiveTimeMadness", GameType.GT_FIVETIMEMADNESS },
        { "FiveTimeRespin", GameType.GT_FIVETIMERESPIN },
        { "DavinciDiamond", GameType.GT_DAVINCIDIAMOND },
        { "DavinciDiamond3", GameType.GT_DAVINCIDIAMOND },
        { "QuickHit", GameType.GT_QUICKHIT },
        { "LightningLink", GameType.GT_LIGHTNINGLINK },
        { "FuFuFu", GameType.GT_FUFUFU },
        { "LightningLink2", GameType.GT_TRIPLERED },
        { "LightningLinkBigWheel", GameType.GT_TRIPLERED },
        { "TripleRedHotSevensFreespin", GameType.GT_TRIPLEREDFREESPIN },
        { "FiveXSliding", GameType.GT_FIVEXTOWER },
        { "RapidFireSevens", GameType.GT_RAPIDFIRESEVENS },
    };

    /// <summary>
    /// Each game's symbols by id, as the server names them. Where an item enum names a game's
    /// symbols, its values are these ids. Symbols past MaxCellTypeNum never come up as random
    /// filler. Triple Red Hot Sevens has its free-spin sibling's symbols without the scatter.
    /// </summary>
    private static readonly Dictionary<GameType, string[]> ItemNames = new Dictionary<GameType, string[]>
    {
        { GameType.GT_DOUBLEDIAMOND, new[] { "doublediamond", "seven", "bar3", "bar2", "bar1", "cheery", "blank" } },
        { GameType.GT_TRIPLEREDHOTSEVENS, new[] { "tl", "r7", "b7", "w7", "bar", "blank" } },
        { GameType.GT_REDHOTRESPIN, new[] { "respin", "r7", "b7", "bar3", "bar2", "bar1", "blank" } },
        { GameType.GT_DAVINCIDIAMOND, new[] { "bonus", "monalisa", "girl", "man", "ruby", "emerald", "sapphire", "diamond", "bell", "wild" } },
        { GameType.GT_QUICKHIT, new[] { "wild", "quickhit", "seven", "bar3", "bar2", "bar1", "cherry" } },
        { GameType.GT_LIGHTNINGLINK, new[] { "wild", "seven", "bell", "bar3", "bar2", "bar1", "cherry", "melon", "plum", "orange", "lemon", "bonus", "ball" } },
        { GameType.GT_TRIPLERED, new[] { "wild", "seven", "bell", "bar3", "bar2", "bar1", "cherry", "melon", "plum", "orange", "bonus", "ball" } },
        { GameType.GT_TRIPLEREDFREESPIN, new[] { "tl", "r7", "b7", "w7", "bar", "blank", "scatter" } },
        { GameType.GT_FIVEXTOWER, new[] { "bar1", "bar2", "bar3", "seven", "wild5x", "nudge_bar", "nudge_seven", "nudge_wild", "nudge_respin", "blank" } },
        { GameType.GT_RAPIDFIRESEVENS, new[] { "r7", "b7", "w7", "bar3", "bar2", "bar1", "bonus", "wild2x", "wild3x", "wild5x", "cherry", "blank" } },
    };

    private GameType curGameType = GameDefines.CurGameType;

    /// <summary>
    /// Symbol ids of the latest spin, indexed [reel, row].
    /// </summary>
    public int[,] ResultMatrix;
    public int[,] RespinResultMatrix;
    public int[,] SlidingResultMatrix;

    /// <summary>
    /// The numbers the server puts on the latest spin's cells, [reel, row]; sized for the game by
    /// InitGlobalsByGameType.
    /// </summary>
    public string[,] NumberResultMatrix = new string[0, 0];

    /// <summary>
    /// For each reel from the first, the rows whose cells take part in a near win.
    /// </summary>
    public List<List<int>> ExpectWinArray = new List<List<int>>();

    public GameType GetGameTypeBySlotID(string slotID)
    {
        GameType type;
        if (slotID != null && SlotGameTypes.TryGetValue(slotID, out type))
        {
            return type;
        }
        Debug.LogError("Unknown slot:" + slotID);
        return GameType.GT_DOUBLEDIAMOND;
    }

    /// <summary>
    /// Makes type the current game and clears what the last game's spins left. GameDefines must
    /// already be on the same game, since the matrices are sized from it.
    /// </summary>
    public void InitGlobalsByGameType(GameType type)
    {
        curGameType = type;
        ResultMatrix = null;
        RespinResultMatrix = null;
        SlidingResultMatrix = null;
        NumberResultMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        ClearExpectWinData();
    }

    public void SetResultMatrix(string[,] names)
    {
        ResultMatrix = GetItemIds(names);
    }

    public void SetRespinResultMatrix(string[,] names)
    {
        RespinResultMatrix = GetItemIds(names);
    }

    public void SetSlidingResultMatrix(string[,] names)
    {
        SlidingResultMatrix = GetItemIds(names);
    }

    private int[,] GetItemIds(string[,] names)
    {
        int[,] ids = new int[names.GetLength(0), names.GetLength(1)];
        for (int i = 0; i < names.GetLength(0); i++)
        {
            for (int j = 0; j < names.GetLength(1); j++)
            {
                ids[i, j] = GetItemIdByName(names[i, j]);
            }
        }
        return ids;
    }

    public void AddExpectWinData(int wheelIndex, int rowIndex)
    {
        while (ExpectWinArray.Count <= wheelIndex)
        {
            ExpectWinArray.Add(new List<int>());
        }
        ExpectWinArray[wheelIndex].Add(rowIndex);
    }

    public void ClearExpectWinData()
    {
        ExpectWinArray.Clear();
    }

    /// <summary>
    /// The id an item enum names: its value, in the table of the game the enum belongs to.
    /// </summary>
    public int GetItemIdByEnumType(Enum itemType)
    {
        return Convert.ToInt32(itemType);
    }

    /// <summary>
    /// -1, logged, for a name the current game does not have.
    /// </summary>
    public int GetItemIdByName(string name)
    {
        int id = IndexOfItem(name);
        if (id < 0)
        {
            Debug.LogError("Unknown item " + name + " in " + curGameType);
        }
        return id;
    }

    /// <summary>
    /// -1 for a game without a blank.
    /// </summary>
    public int GetCurBlankItemId()
    {
        return IndexOfItem("blank");
    }

    /// <summary>
    /// A random id below max that is not in except; 0 when every one is excepted.
    /// </summary>
    public int GetRandomTypeId(int max, List<int> except)
    {
        List<int> ids = new List<int>();
        for (int id = 0; id < max; id++)
        {
            if (except == null || !except.Contains(id))
            {
                ids.Add(id);
            }
        }
        return ids.Count > 0 ? ids[UnityEngine.Random.Range(0, ids.Count)] : 0;
    }

    /// <summary>
    /// Whether the symbol starts a respin: "respin", "nudge_respin".
    /// </summary>
    public bool IsRespinItem(int id)
    {
        string[] names;
        return ItemNames.TryGetValue(curGameType, out names) && id >= 0 && id < names.Length && names[id].Contains("respin");
    }

    private int IndexOfItem(string name)
    {
        string[] names;
        if (name == null || !ItemNames.TryGetValue(curGameType, out names))
        {
            return -1;
        }
        return Array.IndexOf(names, name.ToLowerInvariant());
    }
}

/// <summary>
/// Symbol ids of each game, in the order of its table in Globals.
/// </summary>
public enum DoubleDiamondItemType
{
    DDIT_DOUBLEDIAMOND = 0,
    DDIT_SEVEN,
    DDIT_BAR3,
    DDIT_BAR2,
    DDIT_BAR1,
    DDIT_CHEERY,
    DDIT_BLANK
}

/// <summary>
/// The four games below have no machine script and no table here: their enums name only the
/// symbols the scripts use, numbered as in the other classic games' tables (the win symbol first,
/// the blank last, at the game's MaxCellTypeNum - 1).
/// </summary>
public enum TripleDiamondItemType
{
    TDIT_TRIPLEDIAMOND = 0,
    TDIT_BLANK = 4
}

public enum WildRedSevens
{
    WRIT_R7 = 0,
    WRIT_BLANK = 5
}

public enum DoubleGoldItemType
{
    IT_MB = 0,
    IT_BLANK = 10
}

public enum FuFuFuItemType
{
    WRIT_R7 = 0,
    WRIT_BLANK = 5
}

public enum TripleRedHotSevensItemType
{
    IT_TL = 0,
    IT_R7,
    IT_B7,
    IT_W7,
    IT_BAR,
    IT_BLANK
}

public enum CellType
{
    CT_TL = 0,
    CT_R7,
    CT_B7,
    CT_W7,
    CT_BAR,
    CT_BLANK,
    CT_SCATTER
}

namespace Assets.Casino.Scripts.Modularization
{
    /// <summary>
    /// Lightning Link's symbols; Respin is the ball.
    /// </summary>
    public enum TileType
    {
        Wild = 0,
        Seven,
        Bell,
        Bar3,
        Bar2,
        Bar1,
        Cherry,
        Melon,
        Plum,
        Orange,
        Lemon,
        Bonus,
        Respin
    }
}
