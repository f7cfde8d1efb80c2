/*
 * Turns a server spin result that can carry a list of respins into reel stops, win values and
 * effect timing for the slot. AnalyzeSpinResult deserializes the JSON into gameSlot.spinResult,
 * writes the main symbol matrix to Globals, sets the win and raises bNeedRespin when the respin
 * list has entries. DoExpectWin builds the per-wheel stop counts and resets the respin cursor.
 * OnExpectWinWheelThreeEnd shows the result and schedules OnShowEffectEnd. Each later OnRespinRoll
 * call plays the next entry of result.respin in order, until the list is used up.
 */
using Assets.Casino.Scripts.Model;
using System;
using UnityEngine;

public class ExpectWinStrategy_FiveTimeRespin : RespinExpectWinStrategy
{
    /// <summary>
    /// Index of the next entry in result.respin; DoExpectWin resets it to zero and OnRespinRoll
    /// advances it by one per played respin.
    /// </summary>
    int RespinCount;
    public ExpectWinStrategy_FiveTimeRespin(SlotMachine inGameSlot): base(inGameSlot)
    {
    }

    public override void AnalyzeSpinResult(SimpleJson.JsonObject data)
    {
        string[,] resArray = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            // Clears every line's blank flag before the new result is written.
            gameSlot.ResultHaveBlank[i] = false;
        }

        // Zeroed first; the base win is assigned below and each respin adds its own chips on top
        // of it.
        gameSlot.WinChips = 0;

        gameSlot.spinResultData = data;
        gameSlot.spinResult = Assets.Casino.Scripts.Common.JsonHelper.DeserializeObject<FTSpinResult>((SimpleJson.JsonObject)data["result"]);
        FTSpinResult result = (FTSpinResult)gameSlot.spinResult;
        // Only raises the flag; it is cleared in OnRespinRoll once the last entry has been played.
        if(result.respin.Count>0)
        {
            gameSlot.bNeedRespin = true;
        }
        for (int i = 0; i < result.matrix.Count; ++i)
        {
            var row = result.matrix[i];
            for (int y = 0; y < row.Count; ++y)
            {
                // Rows map to lines and cells to positions on that line, lowercased; a matrix
                // larger than MaxLineNum by ResultCellNumPerLine throws IndexOutOfRangeException.
                resArray[i, y] = row[y].ToLower();
            }
        }

        Globals.Instance.SetResultMatrix(resArray);
        gameSlot.bGetResult = true;
        gameSlot.WinChips = result.chips;
        // Float division: 500 chips at a cost of 100 gives 5.0 for SetWinType, and a zero cost
        // yields Infinity or NaN instead of throwing.
        float ratio = (float)result.chips / result.cost;
        gameSlot.SetWinType(ratio);
    }


    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int standCellCount = GameDefines.ResultCellNumPerLine;
        // Each later wheel rolls 8 more cells than the one before, so the wheels stop one after
        // another; a forced stop sets this to 0 so all stop after the same count.
        int cellIncreaseCount = 8;

        if (gameSlot.bIsForceToStop)
        {
            cellIncreaseCount = 0;
        }

        wheelCount = new int[3] { standCellCount, standCellCount, standCellCount };
        repeatMoveTime = new float[3] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[3] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; ++i)
        {
            // With a stand count of 3 and three lines this gives 3, 11 and 19 cells; a totalLine
            // above 3 runs past the three-slot arrays.
            wheelCount[i] = standCellCount + i * cellIncreaseCount;
        }

        // Starts each new spin's respins at the first entry.
        RespinCount = 0;
    }

    public override void OnExpectWinWheelTwoEnd()
    {
        // do noting
    }

    public override void OnExpectWinWheelThreeEnd()
    {
        float showResultCostTime = gameSlot.GetCurWinSoundPlayTime();
        float showResultTotalTime = 0f;
        // Auto modes wait an extra 0.5 s before OnShowEffectEnd, so a 2.0 s win sound gives 2.5 s.
        if (gameSlot.IsInState("AutoSpin") || gameSlot.IsInState("AutoRespin"))
        {
            showResultTotalTime = showResultCostTime + 0.5f;
        }
        else
        {
            showResultTotalTime = showResultCostTime;
        }

        gameSlot.StopSpinSound();

        // With a respin pending, the feature bell plays and the whole result display starts 1.0 s
        // later.
        if (gameSlot.bNeedRespin)
        {
            AudioManager.Instance.PlaySoundEffect(gameSlot.RespinFeatureBell);
            gameSlot.StartCoroutine(gameSlot.DelayAction(1.0f, () =>
            {
                gameSlot.ShowSpinResult(showResultCostTime, false);
                gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_BEGINSHOWEFFECT);
                // The effect-end coroutine is stored on gameSlot.DelayShowEffectCoroutine.
                gameSlot.DelayShowEffectCoroutine = gameSlot.StartCoroutine(gameSlot.DelayAction(showResultTotalTime, () =>
               {
                   gameSlot.OnShowEffectEnd();
               }));
            }));
        }
        else
        {
            gameSlot.ShowSpinResult(showResultCostTime);
            gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_BEGINSHOWEFFECT);
            gameSlot.DelayShowEffectCoroutine = gameSlot.StartCoroutine(gameSlot.DelayAction(showResultTotalTime, () =>
            {
                gameSlot.OnShowEffectEnd();
            }));
        }
    }

    /// <summary>
    /// Plays one respin per call, using RespinCount to pick the entry.
    /// </summary>
    public override void OnRespinRoll()
    {
        gameSlot.StopAllEffect();

        AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipBegin, true);
        gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_ROLLING);
        gameSlot.bIsForceToStop = false;
        gameSlot.bIsShowResultEnd = false;
        gameSlot.SetBetDownButtonActive(false);
        gameSlot.SetBetUpButtonActive(false);

        string[,] resArray = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            gameSlot.ResultHaveBlank[i] = false;
        }
        FTSpinResult result = (FTSpinResult)gameSlot.spinResult;

        // Once every entry has been played, the call changes only the state and buttons above and
        // starts no roll.
        if (RespinCount < result.respin.Count)
        {

            for (int i = 0; i < result.respin[RespinCount].matrix.Count; ++i)
            {
                var row = result.respin[RespinCount].matrix[i];
                for (int y = 0; y < row.Count; ++y)
                {
                    resArray[i, y] = row[y].ToLower();
                }
            }

            Globals.Instance.SetRespinResultMatrix(resArray);
            gameSlot.bGetResult = true;
            // Adds to the running total, while the ratio below uses only this respin's chips.
            gameSlot.WinChips += result.respin[RespinCount].chips;
            float ratio = (float)result.respin[RespinCount].chips / result.cost;
            gameSlot.SetWinType(ratio);
            RespinCount++;
            // With two entries, the first call moves the cursor to 1 and keeps the flag; the
            // second moves it to 2 and clears it.
            if (RespinCount >= result.respin.Count)
            {
                gameSlot.bNeedRespin = false;
            }

            // Only wheels 0 and 2 are marked as respinning; wheel 1 is left as it is.
            gameSlot.lines[0].GetComponent<SlotWheel_Respin>().IsRespin = true;
            gameSlot.lines[2].GetComponent<SlotWheel_Respin>().IsRespin = true;

            gameSlot.RespinExpectEffect[0].gameObject.SetActive(true);
            gameSlot.RespinExpectEffect[0].Play();

            // Wheel 0 rolls 70 cells and calls OnRespinWheelOneStop, while wheel 2 starts an
            // open-ended roll through InfiniteRollWheel with OnRespinWheelThreeStart.
            gameSlot.RollWheel(0, GameDefines.RepeatTime, GameDefines.TheLastMoveTime, 70, gameSlot.OnRespinWheelOneStop, false);
            gameSlot.SetBeginExpectRespinWheel(2, false);
            gameSlot.StartCoroutine(gameSlot.InfiniteRollWheel(2, GameDefines.RepeatTime, gameSlot.OnRespinWheelThreeStart));
        }
    }
}
