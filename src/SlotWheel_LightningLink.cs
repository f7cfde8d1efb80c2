/*
 * Runs one column of the main Lightning Link grid over a fixed array of SlotTile_LightningLink
 * cells. Each RollCells or StartRollCell call moves the bottom cell to the top, renumbers every
 * cell's idx so that 0 is the top, and tweens all cells down one slot. The last
 * ResultCellNumPerLine rolls write this column of Globals.Instance.ResultMatrix, and the final
 * roll reports to OnWheelMoveEnd with the column index. Lookups by idx then drive highlights,
 * lightning effects and per-cell respins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Casino.Scripts.Modularization;

public class SlotWheel_LightningLink : MonoBehaviour
{
    /// <summary>
    /// Column of Globals.Instance.ResultMatrix that this reel reads, and the value passed to
    /// OnWheelMoveEnd.
    /// </summary>
    public int idx;
    public SlotTile_LightningLink[] items;

    public delegate void OnWheelMoveEndMethod(int wheelIndex);
    public OnWheelMoveEndMethod OnWheelMoveEnd;

    public void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime, bool isLinear)
    {
        List<SlotTile_LightningLink> tiles = new List<SlotTile_LightningLink>();
        int newIndex = 0;

        bool isFinalMove = false;

        if (count == 1)
        {
            isFinalMove = true;
        }

        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;
            items[i].MoveToTop();
            items[i].transform.SetAsFirstSibling();
            // The caller counts down, and the cell entering at count c ends at idx c - 1 after the
            // final roll, so ResultMatrix[idx, k] lands at position k; with 3 result cells, the
            // roll at count 3 fills the cell that finishes third from the top.
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                int cellTypeNum = Globals.Instance.ResultMatrix[idx, count - 1];
                items[i].SetTileType(cellTypeNum);

                // Ball cells keep their prize text for a later respin and also show it straight
                // away.
                if (cellTypeNum == (int)TileType.Respin)
                {
                    items[i].RespinTargetNumStr = Globals.Instance.NumberResultMatrix[idx, count - 1];
                    items[i].ShowNumberText(Globals.Instance.NumberResultMatrix[idx, count - 1]);
                }
            }
            else
            {
                items[i].SetTileType(UnityEngine.Random.Range(0, (GameDefines.MaxCellTypeNum)) % GameDefines.MaxCellTypeNum);
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;
        }
        items = tiles.ToArray();

        // isLinear forces linear easing and fRepeatMoveTime on every roll, the final one included.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (isFinalMove)
            {
                // On the final roll only the last cell gets the end flag and the WheelMoveEnd
                // hook, so only that cell's move calls WheelMoveEnd.
                if (i == GameDefines.MaxCellsPerLine - 1)
                {
                    items[i].TweenMoveTo(i, isLinear ? DG.Tweening.Ease.Linear : DG.Tweening.Ease.OutSine, isLinear ? fRepeatMoveTime : fLastMoveTime, true);
                    items[i].OnTileMoveEnd = WheelMoveEnd;
                }
                else
                {
                    items[i].TweenMoveTo(i, isLinear ? DG.Tweening.Ease.Linear : DG.Tweening.Ease.OutSine, isLinear ? fRepeatMoveTime : fLastMoveTime);
                }
            }
            else
            {
                items[i].TweenMoveTo(i, isLinear ? DG.Tweening.Ease.Linear : DG.Tweening.Ease.OutSine, isLinear ? fRepeatMoveTime : fLastMoveTime);
            }
        }
    }

    public void StartRollCell()
    {
        List<SlotTile_LightningLink> tiles = new List<SlotTile_LightningLink>();
        int newIndex = 0;

        // Same rotation as RollCells, but always with a random symbol, linear easing and no end
        // hook, giving a free-running spin step.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;
            items[i].MoveToTop();
            items[i].transform.SetAsFirstSibling();
            items[i].SetTileType(UnityEngine.Random.Range(0, (GameDefines.MaxCellTypeNum)) % GameDefines.MaxCellTypeNum);
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;
        }
        items = tiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {

            items[i].TweenMoveTo(i, DG.Tweening.Ease.Linear, GameDefines.RepeatTime);
        }
    }

    public SlotTile_LightningLink GetHitTile(int index)
    {
        // Searches by idx rather than by array slot, because the rotations reorder the array;
        // returns null when no cell has that idx.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
                return items[i];
        }

        return null;
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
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
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
            {
                items[i].StopShowChoice();
                break;
            }
        }
    }

    public void CheckAndShowLightningEffect(bool bShow)
    {
        // Only result positions 0 to ResultCellNumPerLine - 1 are checked, and each ball among
        // them is lit.
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; ++i)
        {
            var tile = GetHitTile(i);

            if (tile.GetTileType() == (int)TileType.Respin)
            {
                tile.ShowLightningEffect(bShow);
            }
        }
    }

    public void ShowLightningEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
            {
                items[i].ShowLightningEffect(bShow);
                break;
            }
        }
    }

    private void WheelMoveEnd(SlotTileBase tile)
    {
        if (OnWheelMoveEnd != null)
        {
            OnWheelMoveEnd(idx);
        }
    }

    public SlotTile_LightningLink GetTileByIdx(int idx)
    {
        // Same lookup as GetHitTile.
        foreach(var tile in items)
        {
            if(tile.idx == idx)
            {
                return tile;
            }
        }

        return null;
    }

    public float RespinTile(int index, int targetType, string targetNumStr, int rollTimes)
    {
        var curTile = GetTileByIdx(index);
        if (curTile != null)
        {
            // Returns the sub-spin's estimated duration, or 0 when no cell has that idx.
            return curTile.StartRollSubWheel(targetType, targetNumStr, rollTimes);
        }

        return 0;
    }

    public void HideAllSubWheel()
    {
        foreach (var tile in items)
        {
            tile.HideSubWheel();
        }
    }

    public void Reset()
    {
        foreach (var tile in items)
        {
            tile.Reset();
        }
    }
}
