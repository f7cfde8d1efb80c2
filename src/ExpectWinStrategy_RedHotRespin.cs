/*
 * Turns a server spin result with at most one respin into reel stops, win values and effect
 * timing. AnalyzeSpinResult deserializes the JSON into gameSlot.spinResult, writes the symbol
 * matrix to Globals and raises bNeedRespin when a respin object is present. DoExpectWin builds
 * per-wheel stop counts. When a respin follows, it also marks the middle wheel and lengthens the
 * third wheel's roll. OnExpectWinWheelTwoEnd plays the middle wheel's anticipation sequence,
 * OnExpectWinWheelThreeEnd shows the result, and OnRespinRoll then plays the single respin and
 * clears the flag.
 */
using Assets.Casino.Scripts.Model;
using System;
using UnityEngine;

public class ExpectWinStrategy_RedHotRespin : RespinExpectWinStrategy
{
    public ExpectWinStrategy_RedHotRespin(SlotMachine inGameSlot) : base(inGameSlot)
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

        // Zeroed first; OnRespinRoll later adds the respin's chips on top of the base win assigned
        // below.
        gameSlot.WinChips = 0;

        gameSlot.spinResultData = data;
        gameSlot.spinResult = Assets.Casino.Scripts.Common.JsonHelper.DeserializeObject<RHRSpinResult>((SimpleJson.JsonObject)data["result"]);
        RHRSpinResult result = (RHRSpinResult)gameSlot.spinResult;
        // A null respin object means this spin has no respin.
        if (result.respin != null)
        {
            gameSlot.bNeedRespin = true;
        }

        for (int i = 0; i < result.matrix.Count; ++i)
        {
            var row = result.matrix[i];
            for (int y = 0; y < row.Count; ++y)
            {
                // Rows map to lines and cells to positions on that line, lowercased before being
                // stored.
                resArray[i, y] = row[y].ToLower();
            }
        }

        Globals.Instance.SetResultMatrix(resArray);
        gameSlot.bGetResult = true;
        gameSlot.WinChips = result.chips;
        // Float division: 300 chips at a cost of 100 gives 3.0, and a zero cost yields Infinity or
        // NaN instead of throwing.
        float ratio = (float)result.chips / result.cost;
        gameSlot.SetWinType(ratio);
    }

    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int standCellCount = GameDefines.ResultCellNumPerLine;
        // Each later wheel rolls 8 more cells than the one before; a forced stop sets this to 0 so
        // all wheels stop after the same count.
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
            // With a stand count of 3 and three lines this gives 3, 11 and 19 cells.
            wheelCount[i] = standCellCount + i * cellIncreaseCount;
        }

        // A pending respin sets the middle wheel to expect a respin and adds 120 cells to the
        // third wheel. The earlier example becomes 3, 11 and 139, or 3, 3 and 123 under a forced
        // stop.
        if (gameSlot.bNeedRespin)
        {
            gameSlot.lines[1].GetComponent<SlotWheel_Respin>().SetExpectRespin();
            wheelCount[2] += 120;
        }
    }

    public override void OnExpectWinWheelTwoEnd()
    {
        // Without a pending respin this callback does nothing.
        if (gameSlot.bNeedRespin)
        {
            gameSlot.StopSpinSound();
            AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipBegin, true);

            // Three 1.5 s steps on the middle wheel, each started from the previous one's
            // callback: up, down, then back to the result, after which the looping anticipation
            // clip gives way to the end clip.
            gameSlot.lines[1].GetComponent<SlotWheel_Respin>().RollCellUpDown(true, 1.5f, () =>
            {
                gameSlot.lines[1].GetComponent<SlotWheel_Respin>().RollCellUpDown(false, 1.5f, () =>
                {
                    gameSlot.lines[1].GetComponent<SlotWheel_Respin>().RollBackToResult(1.5f, () =>
                    {
                        AudioManager.Instance.StopSoundEffect(gameSlot.RespinAnticipationSoundClipBegin);
                        AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipEnd);
                    });
                });
            });
        }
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

    public override void OnRespinRoll()
    {
        gameSlot.StopAllEffect();

        AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipBegin, true);
        gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_ROLLING);
        gameSlot.bIsForceToStop = false;
        gameSlot.bIsShowResultEnd = false;
        gameSlot.SetBetDownButtonActive(false);
        gameSlot.SetBetUpButtonActive(false);

        // There is only one respin, so the flag is cleared before it is played.
        gameSlot.bNeedRespin = false;

        string[,] resArray = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            gameSlot.ResultHaveBlank[i] = false;
        }
        // Requires result.respin to be set; if no respin was in the result, the access below
        // throws NullReferenceException.
        RHRSpinResult result = (RHRSpinResult)gameSlot.spinResult;

        for (int i = 0; i < result.respin.matrix.Count; ++i)
        {
            var row = result.respin.matrix[i];
            for (int y = 0; y < row.Count; ++y)
            {
                resArray[i, y] = row[y].ToLower();
            }
        }

        Globals.Instance.SetRespinResultMatrix(resArray);
        gameSlot.bGetResult = true;
        // Adds to the base win, while the ratio below uses only the respin's chips.
        gameSlot.WinChips += result.respin.chips;
        float ratio = (float)result.respin.chips / result.cost;
        gameSlot.SetWinType(ratio);

        // Only wheels 0 and 2 are marked as respinning; the middle wheel keeps its symbol.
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
