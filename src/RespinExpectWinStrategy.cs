/*
 * Sets how far each wheel spins and how fast it moves for expect-win on the respin slot. The
 * analysis and wheel-end hooks are empty virtual methods that subclasses override.
 */
using SimpleJson;
using UnityEngine;

public class RespinExpectWinStrategy {
    protected RedHotRespin gameSlot;

    public RespinExpectWinStrategy(SlotMachine inGameSlot) {
        // DoExpectWin reads gameSlot, so the machine passed in must be a RedHotRespin; for any
        // other type the as-cast leaves gameSlot null.
        gameSlot = inGameSlot as RedHotRespin;
    }

    /// <summary>
    /// 分析spin结果
    /// </summary>
    /// <param name="data">Data.</param>
    public virtual void AnalyzeSpinResult(JsonObject data) {
    }

    /// <summary>
    /// ExpectWin实现.
    /// </summary>
    /// <param name="wheelCount">每一行的无消息循环次数.</param>
    /// <param name="repeatMoveTime">每一行无消息循环移动的速度，单位为s.</param>
    /// <param name="lastMoveTime">每一行最后移动的速度，单位为s.</param>
    public virtual void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime) {
        int count = GameDefines.ResultCellNumPerLine;
        int offset = 8;

        // A forced stop drops the stagger, so every wheel rolls the same number of cells and they
        // stop together.
        if (gameSlot.bIsForceToStop == true) {
            offset = 0;
        }

        wheelCount = new int[3] { count, count, count };
        repeatMoveTime = new float[3] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[3] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; i++) {
            // Each later wheel rolls 8 more cells than the one before it, for example count,
            // count+8 and count+16 for three wheels. Entries at or past totalLine stay at count.
            wheelCount[i] = count + i * offset;
        }
    }

    /// <summary>
    /// 处理第二轮转动结束时的expectWin效果.
    /// </summary>
    public virtual void OnExpectWinWheelTwoEnd() {
    }

    /// <summary>
    /// 处理第三轮转动结束时的expectWin效果.
    /// </summary>
    public virtual void OnExpectWinWheelThreeEnd() {
    }

    public virtual void OnRespinRoll() {
    }

}
