/*
 * Works out how far and how fast each of three reels spins before it stops, so that reels 2 and 3
 * can run a longer "expect win" spin when the earlier reels already show winning symbols. The
 * factory maps a GameType, or a slot name resolved through Globals, to a strategy subclass. The
 * caller then calls DoExpectWin. It reads the already-decided Globals.Instance.ResultMatrix
 * (indexed [reel, row]) and fills three per-reel out arrays: cell counts, repeat move times and
 * last move times. It also sets anticipation and bonus flags on the shared DoubleDiamond slot
 * object. Several subclasses also record which cells to highlight through Globals.Instance
 * expect-win data, which they clear at the start of each call.
 */
using UnityEngine;

/// <summary>
/// 三滚特殊滚动策略类
/// </summary>
public class ExpectWinStrategy
{
    /// <summary>
    /// Cast view of the machine passed to the constructor; every DoExpectWin reads bIsForceToStop
    /// and totalLine from it and writes the expect-win and bonus flags into it.
    /// </summary>
    protected DoubleDiamond gameSlot;
    /// <summary>
    /// Middle-row symbol ids of reels 1 to 3. They are filled only by GetWheelsHit; the DoExpectWin
    /// bodies read the matrix into locals of the same names instead.
    /// </summary>
    protected int    nFirstWheelHit;
    protected int    nSecondWheelHit;
    protected int    nThirdWheelHit;

    /// <summary>
    /// Extra cells added on top of the base count: 80 for reel 2 when reel 1 qualifies, 49 for reel
    /// 3 when only reel 2 anticipates, 160 for reel 3 when reels 2 and 3 both anticipate, and 120
    /// for reel 3 when only reel 3 anticipates.
    /// </summary>
    protected const  int Expect_Second_Count    = 80;
    protected const  int Expect_Second_NoThird_Count = 49;
    protected const int Expect_Second_Third_Count = 160;
    protected const int Expect_NoSecond_Third_Count = 120;

    /// <summary>
    /// Repeat move time given to an anticipating reel, one third of GameDefines.RepeatTime. It is
    /// read once, when the strategy is constructed.
    /// </summary>
    protected float Expect_SpeedTime = GameDefines.RepeatTime / 3f;

    /// <summary>
    /// The machine must be a DoubleDiamond or derive from it; otherwise the as-cast leaves gameSlot
    /// null, and every DoExpectWin dereferences it.
    /// </summary>
    public ExpectWinStrategy(SlotMachine inGameSlot)
    {
        gameSlot = inGameSlot as DoubleDiamond;
    }

    /// <summary>
    /// Copies the middle-row symbol of columns 0, 1 and 2 of the result matrix into the three hit
    /// fields.
    /// </summary>
    public void GetWheelsHit()
    {
        nFirstWheelHit  = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        nSecondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        nThirdWheelHit  = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];
    }

    /// <summary>
    /// These three hooks return false here, and none of the strategies in this file override them.
    /// </summary>
    public virtual bool NeedWheelTwoExpectWin()
    {
        return false;
    }

    public virtual bool NeedWheelThreeExpectWin()
    {
        return false;
    }

    public virtual bool NeedPlayBonus3()
    {
        return false;
    }

    /// <summary>
    /// The base rule uses the double-diamond symbol ids. Each call starts from default counts and
    /// times, then raises the counts of reels 2 and 3 and shortens their repeat times when the
    /// earlier reels qualify. lastMoveTime always stays at its default.
    /// </summary>
    public virtual void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine;
        // Staggers the reels so each one stops 8 cells after the one before it; a forced stop sets
        // the step to 0 so all reels share the base count.
        int addStep = 8;
        if (gameSlot.bIsForceToStop)
        {
            addStep = 0;
        }
        //default
        wheelCount        = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime    = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime      = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        // With base count B, three lines and no forced stop, this gives {B, B+8, B+16}; with a
        // forced stop it gives {B, B, B}.
        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * addStep;
        }

        int nFirstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        Debug.Log("WheelMiddleLineIndex is:" + GameDefines.WheelMiddleLineIndex);
        int nSecondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int nThirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];

        // Both bonus flags are cleared on every call, while the two wheel expect-win flags are
        // only ever set to true in this method.
        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        // Reel 1 shows a double diamond on its middle row: reel 2 gets B+80 cells and the faster
        // repeat time, and reel 3 defaults to B+49.
        if (nFirstWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
        {//第一轮中双钻
            wheelCount[1] = baseCount + Expect_Second_Count;
            wheelCount[2] = baseCount + Expect_Second_NoThird_Count;
            repeatMoveTime[1] = Expect_SpeedTime;
            gameSlot.bNeedWheelTwoExpectWin = true;

            // Any reel-2 symbol other than cherry or blank extends reel 3 to B+160, gives it the
            // faster repeat time, and sets bonus 2.
            if (nSecondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY) && nSecondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK))
            {//第2轮中双钻或双黄花
                wheelCount[2] = baseCount + Expect_Second_Third_Count;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                // Bonus 3 is set when reel 3 repeats reel 2's symbol or is itself a double
                // diamond.
                if (nThirdWheelHit == nSecondWheelHit || nThirdWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
                {
                    gameSlot.bNeedPlayBonus3 = true;
                }
            }
        }
        else if (nFirstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY)
            && nFirstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK)
            && nSecondWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
        {//第1轮中单黄花，第2轮中双钻
            wheelCount[2] = baseCount + Expect_NoSecond_Third_Count;
            repeatMoveTime[2] = Expect_SpeedTime;
            gameSlot.bNeedWheelThreeExpectWin = true;
            gameSlot.bNeedPlayBonus2 = true;
            // Reel 2 is a double diamond here, so this requires reel 3 to be one as well.
            if (nThirdWheelHit == nSecondWheelHit)
            {
                gameSlot.bNeedPlayBonus3 = true;
            }
        }
    }
}

/// <summary>
/// 三滚特殊滚动策略的生成工厂
/// </summary>
public class ExpectWinStrategyFactory
{
    public ExpectWinStrategyFactory()
    {
    }

    /// <summary>
    /// Lazily created shared factory; the first Instance read constructs it.
    /// </summary>
    private static ExpectWinStrategyFactory _instance = null;
    public static ExpectWinStrategyFactory Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ExpectWinStrategyFactory();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Resolves the slot name to a GameType through Globals, then delegates to
    /// CreateExpectWinStrategyByType.
    /// </summary>
    public ExpectWinStrategy CreateExpectWinStrategy(string slotName, SlotMachine slotMachine)
    {
        return CreateExpectWinStrategyByType(Globals.Instance.GetGameTypeBySlotID(slotName), slotMachine);
    }
    /// <summary>
    /// Returns a new strategy on each call; an unlisted type logs an error and returns null, so the
    /// caller must handle null.
    /// </summary>
    public ExpectWinStrategy CreateExpectWinStrategyByType(GameType type, SlotMachine slotMachine)
    {
        ExpectWinStrategy theStrategy = null;
        switch (type)
        {
            case GameType.GT_DOUBLEDIAMOND:
                {
                    theStrategy = new ExpectWinStrategy_DoubleDiamond(slotMachine);
                }break;
            case GameType.GT_DOUBLEGOD:
                {
                    theStrategy = new ExpectWinStrategy_DoubleGold(slotMachine);
                }break;
            case GameType.GT_TRIPLEDIAMOND:
                {
                    theStrategy = new ExpectWinStrategy_TripleDiamond(slotMachine);
                }break;
            case GameType.GT_TRIPLEREDHOTSEVENS:
                {
                    theStrategy = new ExpectWinStrategy_TripleRedHotSeven(slotMachine);
                } break;
            case GameType.GT_WILDREDSEVENS:
                {
                    theStrategy = new ExpectWinStrategy_WildRedSeven(slotMachine);
                } break;
            case GameType.GT_REDWHITEBLUE:
                {
                    theStrategy = new ExpectWinStrategy_RedWhiteBlue(slotMachine);
                } break;
            // Five Time Madness uses the Red White Blue strategy.
            case GameType.GT_FIVETIMEMADNESS:
                {
                    theStrategy = new ExpectWinStrategy_RedWhiteBlue(slotMachine);
                }break;
            // Da Vinci Diamond reuses the Double Diamond rules and highlight recording.
            case GameType.GT_DAVINCIDIAMOND:
                {
                    theStrategy = new ExpectWinStrategy_DoubleDiamond(slotMachine);
                } break;
            case GameType.GT_FUFUFU:
                {
                    theStrategy = new ExpectWinStrategy_FuFuFu(slotMachine);
                }break;
            default:
                {
                    Debug.LogError("Can't CreateExpectWinstrategy:" + type);
                }break;
        }
        return theStrategy;
    }

    /// <summary>
    /// Respin games get a RespinExpectWinStrategy; any other type logs an error and returns null.
    /// </summary>
    public RespinExpectWinStrategy CreateRespinExpectWinStrategyByType(GameType type, SlotMachine slotMachine)
    {
        switch (type)
        {
            case GameType.GT_REDHOTRESPIN:
                {
                    return new ExpectWinStrategy_RedHotRespin(slotMachine);
                }
            case GameType.GT_FIVETIMERESPIN:
                {
                    return new ExpectWinStrategy_FiveTimeRespin(slotMachine);
                }
            default:
                {
                    Debug.LogError("Can't CreateRespinExpectWinstrategy:" + type);
                }break;
        }

        return null;
    }
}

/// <summary>
/// 双钻石特殊滚动策略
/// </summary>
public class ExpectWinStrategy_DoubleDiamond : ExpectWinStrategy
{
    public ExpectWinStrategy_DoubleDiamond(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    /// <summary>
    /// Follows the base rule with different extra counts (75, 150 and 87 instead of 80, 160 and
    /// 120). It also clears and records the cells to highlight.
    /// </summary>
    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine;
        int addStep = 8;
        if (gameSlot.bIsForceToStop)
        {
            addStep = 0;
        }
        //default
        wheelCount = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * addStep;
        }

        int nFirstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        Debug.Log("WheelMiddleLineIndex is:" + GameDefines.WheelMiddleLineIndex);
        int nSecondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int nThirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];

        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        // Clearing first keeps cells recorded by the previous spin from being highlighted again.
        Globals.Instance.ExpectWinArray.Clear();

        if (nFirstWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
        {//第一轮中双钻
            // Reel 2 gets B+75 here, 5 cells fewer than Expect_Second_Count.
            wheelCount[1] = baseCount + 75;
            wheelCount[2] = baseCount + Expect_Second_NoThird_Count;
            repeatMoveTime[1] = Expect_SpeedTime;
            gameSlot.bNeedWheelTwoExpectWin = true;

            //先一定要播,否则无法通过3个滚轮的中间线算出Expect赢的滚轮是哪个,因为接下来第2个会输,第3个算完发现到中间线没XXX,这样子就不知道Expect赢的滚轮是哪个
            Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex);

            if (nSecondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY) && nSecondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK))
            {//第2轮中双钻或双黄花
                // Reel 3 gets B+150 here rather than B+160, and the reel-2 middle cell is recorded
                // next to reel 1's.
                wheelCount[2] = baseCount + 150;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                if (nThirdWheelHit == nSecondWheelHit || nThirdWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
                {//再判断第3轮为双钻或者三黄花
                    gameSlot.bNeedPlayBonus3 = true;
                }
            }
        }
        else
        {//第一轮未中双钻
            if (nFirstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY) 
                && nFirstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK)
                && nSecondWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
            {//第1轮中单黄花，第2轮中双钻
                // Reel 3 gets B+87 here. This branch records no highlight cells.
                wheelCount[2] = baseCount + 87;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                if (nThirdWheelHit == nSecondWheelHit)
                {//再判断第3轮为双钻
                    gameSlot.bNeedPlayBonus3 = true;
                }
            }
        }
    }
}

/// <summary>
/// 双金币特殊滚动策略
/// </summary>
public class ExpectWinStrategy_DoubleGold : ExpectWinStrategy
{
    public ExpectWinStrategy_DoubleGold(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    /// <summary>
    /// Same shape as the base rule, with the MB symbol as the trigger. Any non-blank reel-2 symbol
    /// counts as a match, and the first branch never sets bonus 3.
    /// </summary>
    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine;
        int addStep = 8;
        if (gameSlot.bIsForceToStop)
        {
            addStep = 0;
        }
        //default
        wheelCount = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * addStep;
        }

        int nFirstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        Debug.Log("WheelMiddleLineIndex is:" + GameDefines.WheelMiddleLineIndex);
        int nSecondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int nThirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];

        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        Globals.Instance.ExpectWinArray.Clear();

        if (nFirstWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_MB))
        {//第一轮中双MB
            wheelCount[1] = baseCount + Expect_Second_Count;
            wheelCount[2] = baseCount + Expect_Second_NoThird_Count;
            repeatMoveTime[1] = Expect_SpeedTime;
            gameSlot.bNeedWheelTwoExpectWin = true;

            //先一定要播,否则无法通过3个滚轮的中间线算出Expect赢的滚轮是哪个,因为第2个会输,第3个算完发现到中间线没XXX,这样子就不知道Expect赢的滚轮是哪个
            Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex);

            // Only blank is excluded here, so every non-blank reel-2 symbol extends reel 3 to
            // B+160 and records the reel-2 middle cell.
            if (nSecondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_BLANK))
            {//第2轮中双MB
                wheelCount[2] = baseCount + Expect_Second_Third_Count;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
            }
        }
        else if (nFirstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_BLANK)
            && nSecondWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_MB))
        {//第1轮未中双MB，已中单MB，第2轮中双MB
            wheelCount[2] = baseCount + Expect_NoSecond_Third_Count;
            repeatMoveTime[2] = Expect_SpeedTime;
            gameSlot.bNeedWheelThreeExpectWin = true;
            gameSlot.bNeedPlayBonus2 = true;
            // Reel 2 is MB in this branch, so bonus 3 needs reel 3 to be MB as well.
            if(nThirdWheelHit == nSecondWheelHit)
            {
                gameSlot.bNeedPlayBonus3 = true;
            }
        }
    }
}

/// <summary>
/// 超越疯狂特殊滚动策略
/// </summary>
public class ExpectWinStrategy_FiveTimeMadness : ExpectWinStrategy
{
    public ExpectWinStrategy_FiveTimeMadness(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    /// <summary>
    /// Only the default staggered counts are produced; it sets no flags and leaves expect-win data
    /// untouched.
    /// </summary>
    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine;
        int addStep = 8;
        if (gameSlot.bIsForceToStop)
        {
            addStep = 0;
        }
        //default
        wheelCount = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * addStep;
        }
    }
}

/// <summary>
/// 福福福特殊滚动策略
/// </summary>
public class ExpectWinStrategy_FuFuFu : ExpectWinStrategy_TripleDiamond
{
    public ExpectWinStrategy_FuFuFu(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    /// <summary>
    /// Runs the shared three-row rule with the FuFuFu blank as the blank id and R7 as the win
    /// symbol.
    /// </summary>
    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime, Globals.Instance.GetItemIdByEnumType(FuFuFuItemType.WRIT_BLANK), Globals.Instance.GetItemIdByEnumType(FuFuFuItemType.WRIT_R7));
    }
}

/// <summary>
/// 红白蓝特殊滚动策略
/// </summary>
public class ExpectWinStrategy_RedWhiteBlue : ExpectWinStrategy
{
    public ExpectWinStrategy_RedWhiteBlue(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    /// <summary>
    /// Only the default staggered counts are produced; it sets no flags and leaves expect-win data
    /// untouched.
    /// </summary>
    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseCount = GameDefines.ResultCellNumPerLine;
        int addStep = 8;
        if (gameSlot.bIsForceToStop)
        {
            addStep = 0;
        }
        //default
        wheelCount = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * addStep;
        }

    }
}

/// <summary>
/// 三钻石特殊滚动策略
/// </summary>
public class ExpectWinStrategy_TripleDiamond : ExpectWinStrategy
{
    public ExpectWinStrategy_TripleDiamond(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime, Globals.Instance.GetItemIdByEnumType(TripleDiamondItemType.TDIT_BLANK), Globals.Instance.GetItemIdByEnumType(TripleDiamondItemType.TDIT_TRIPLEDIAMOND));
    }

    /// <summary>
    /// This is the shared three-row rule. Unlike the middle-only rules above, it checks the rows
    /// just above and below the middle line, so WheelMiddleLineIndex must be at least 1 and one
    /// less than the row count. nWinType is the trigger symbol; nBlankType is the only symbol that
    /// breaks a pairing.
    /// </summary>
    public virtual void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime, int nBlankType, int nWinType)
    {
        int baseCount = GameDefines.ResultCellNumPerLine;
        int addStep = 8;
        if (gameSlot.bIsForceToStop)
        {
            addStep = 0;
        }
        //default
        wheelCount = new int[] { baseCount, baseCount, baseCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            wheelCount[i] = baseCount + i * addStep;
        }

        int nFirstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        Debug.Log("WheelMiddleLineIndex is:" + GameDefines.WheelMiddleLineIndex);
        int nSecondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int nThirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];

        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        Globals.Instance.ClearExpectWinData();

        // First case: the win symbol appears on any of reel 1's three rows. Reel 2 then gets B+80
        // and reel 3 defaults to B+49, as in the base rule.
        if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] == nWinType
            || Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] == nWinType
            || Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] == nWinType)
        {
            wheelCount[1] = baseCount + Expect_Second_Count;
            wheelCount[2] = baseCount + Expect_Second_NoThird_Count;
            repeatMoveTime[1] = Expect_SpeedTime;
            gameSlot.bNeedWheelTwoExpectWin = true;

            //先一定要播,否则无法通过3个滚轮的中间线算出Expect赢的滚轮是哪个,因为接下来第2个会输,第3个算完发现到中间线没XXX,这样子就不知道Expect赢的滚轮是哪个
            int checkedRows = 0;
            // The offset runs -1, 0, +1, so each reel-1 row that holds the win symbol is recorded.
            int rowOffset = -1;
            while (checkedRows < 3)
            {
                if (Globals.Instance.ResultMatrix[0,GameDefines.WheelMiddleLineIndex + rowOffset] == nWinType)
                {
                    Globals.Instance.AddExpectWinData(0,GameDefines.WheelMiddleLineIndex + rowOffset);
                }
                ++checkedRows;
                ++rowOffset;
            }

            // Set when any of the five reel-1/reel-2 pairings below holds; it decides whether reel
            // 3 also anticipates.
            bool bExpect = false;

            // The five pairings are the three straight rows and the two diagonals that pass
            // through the reel-2 middle cell. For example, a win symbol at reel 1 top with a
            // non-blank reel-2 top records reel 2's top cell.
            if(Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] == nWinType && Globals.Instance.ResultMatrix[1,GameDefines.WheelMiddleLineIndex - 1] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex - 1);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] == nWinType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bExpect = true;
            }

            // The reel-2 middle cell can be passed to AddExpectWinData up to three times in one
            // call; how repeats are kept depends on that method.
            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] == nWinType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] == nWinType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex + 1] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex + 1);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] == nWinType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bExpect = true;
            }

            // In this case bonus 3 is never set, whatever reel 3 shows.
            if (bExpect)
            {
                wheelCount[2] = baseCount + Expect_Second_Third_Count;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
            }
        }
        else if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] != nBlankType
            || Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] != nBlankType
            || Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] != nBlankType)
        {
            // Second case: wheel 1 has a non-blank cell, tested against the machine's blank,
            // and no win symbol. Wheel 2 must now show the win symbol, and both cells of each
            // matching pair are recorded.
            bool bExpect = false;

            // For example, if reel 1's top row holds a non-blank symbol and reel 2's top row holds
            // the win symbol, both cells are recorded and reel 3 is extended.
            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] != nBlankType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex - 1] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex - 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex - 1);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] != nBlankType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex - 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] != nBlankType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] != nBlankType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex + 1] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex + 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex + 1);
                bExpect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] != nBlankType && Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex + 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bExpect = true;
            }
            if (bExpect)
            {
                // Reel 3 gets B+120 and the faster repeat time.
                wheelCount[2] = baseCount + Expect_NoSecond_Third_Count;
                repeatMoveTime[2] =Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                // Only the middle rows are compared, even when the pairing that matched was on
                // another row.
                if (nThirdWheelHit == nSecondWheelHit)
                { // triple wins match.
                    gameSlot.bNeedPlayBonus3 = true;

                }
            }
        }
    }
}

/// <summary>
/// 三红七特殊滚动策略
/// </summary>
public class ExpectWinStrategy_TripleRedHotSeven : ExpectWinStrategy_TripleDiamond
{
    public ExpectWinStrategy_TripleRedHotSeven(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        // Runs the shared three-row rule with this game's blank and TL symbol ids.
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime, Globals.Instance.GetItemIdByEnumType(TripleRedHotSevensItemType.IT_BLANK), Globals.Instance.GetItemIdByEnumType(TripleRedHotSevensItemType.IT_TL));

    }

}

/// <summary>
/// 狂野红七特殊滚动策略
/// </summary>
public class ExpectWinStrategy_WildRedSeven : ExpectWinStrategy_TripleDiamond
{
    public ExpectWinStrategy_WildRedSeven(SlotMachine gameSlot) : base(gameSlot)
    {

    }

    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        // Runs the shared three-row rule with this game's blank and R7 symbol ids.
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime, Globals.Instance.GetItemIdByEnumType(WildRedSevens.WRIT_BLANK), Globals.Instance.GetItemIdByEnumType(WildRedSevens.WRIT_R7));

    }

}
