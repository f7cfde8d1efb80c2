/*
 * Runs one reel column whose items array holds GameDefines.MaxCellsPerLine tiles, ordered from top
 * to bottom. Each roll step takes the bottom tile, puts it above the top with a new symbol, moves
 * it to the front of items, renumbers every idx, and tweens all tiles down one slot. StartRollCell
 * does a linear step with filler symbols; RollCells fills from Globals.Instance.ResultMatrix once
 * count drops to ResultCellNumPerLine and flags the step where count is 1 as final. The effect
 * methods find a tile by its idx.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;

public class SlotWheel : MonoBehaviour
{
    public int idx;
    public SlotTile[] items;
    public int TotalCount;
    public bool IsResultHaveBlank;
    public bool IsCurrentTopOffsetHalf = true;

    public delegate void WheelMoveEnd();

    public WheelMoveEnd OnWheelMoveEndMethod;
    public void RollCells(int count , float fRepeatMoveTime ,float fLastMoveTime, bool isLinear)
    {
        List<SlotTile> cells = new List<SlotTile>();
        int newIndex = 0;

        bool isFinalMove = false;

        if(count == 1)
        {
            isFinalMove = true;
        }
        // Starts at the last index, so exactly one tile is recycled per step.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i)
        {
            cells.Add(items[i]);
            items[i].idx = newIndex++;
            items[i].MoveToTop(.5f);
            items[i].transform.SetAsFirstSibling();
            // Example: with count 3 the tile takes column idx, row 2 of the result matrix; with
            // count 1 it takes row 0.
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                items[i].SetTileType(Globals.Instance.ResultMatrix[idx, count - 1]);
            }
            else
            {
                // items[0] is still the previous top tile here. A blank on top brings a random
                // symbol and anything else brings a blank, so filler alternates; Random.Range with
                // int arguments excludes the maximum.
                if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                {
                    items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                }
                else
                {
                    items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                }
            }
        }
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i)
        {
            cells.Add(items[i]);
            items[i].idx = newIndex++;
        }
        // items now runs top to bottom again, with the recycled tile first.
        items = cells.ToArray();

        // With offset -1, the new top tile moves from 1.5 half heights above the origin (MoveToTop
        // .5) to 1 above, and every other tile moves down by one half height.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if(isFinalMove == true && i == GameDefines.MaxCellsPerLine -1)
            {
                // Only the bottom tile of the final step reports the line stop; isLinear picks
                // both the ease and which duration is used.
                items[i].TweenMoveTo(i, isLinear? Ease.Linear : Ease.OutBack, isLinear? fRepeatMoveTime : fLastMoveTime, -1, true);
            }
            else
            {
                items[i].TweenMoveTo(i, isLinear ? Ease.Linear : Ease.OutBack, isLinear ? fRepeatMoveTime : fLastMoveTime, -1, false);
            }
            
        }
    }

    /// <summary>
    /// Same recycling as RollCells, but it always uses filler symbols and a linear ease;
    /// MoveToTop(1) starts the tile two half heights up.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTile> cells = new List<SlotTile>();

        int newIndex = 0;

        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i)
        {
            cells.Add(items[i]);
            items[i].idx = newIndex++;
            items[i].MoveToTop(1);
            items[i].transform.SetAsFirstSibling();

            if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
            else
            {
                items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i)
        {
            cells.Add(items[i]);
            items[i].idx = newIndex++;
        }

        items = cells.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime, -1);
        }
    }

    /// <summary>
    /// Linear search by idx; it returns null when no tile has that index.
    /// </summary>
    public SlotTile GetHitTile(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                return items[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Only the first tile whose idx matches is affected.
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].ShowChoice(time, loopLimit);
                break;
            }
        }
    }
    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].StopShowChoice();
                break;
            }
        }
    }

    #region 期望出现动效
    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].ShowExpectWinEffect();
                break;
            }
        }
    }

    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].StopExpectWinEffect();
                break;
            }
        }
    }
    #endregion
    #region DoTween 动画
    /// <summary>
    /// Calls the delegate without a null check, so a handler must be assigned before this runs.
    /// </summary>
    void OnWheelMoveEnd()
    {
        OnWheelMoveEndMethod();
    }
    #endregion

    public void Reset()
    {
    }
}
