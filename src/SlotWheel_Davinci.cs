/*
 * Runs one reel column of SlotTile_Davinci tiles and finds tiles by their logical row idx rather
 * than by array order. ResetAllCells gives each tile a staggered start above the column, and
 * DropAllCells tweens every tile that has a distance to cover and returns the longest fall time.
 * For a cascade, CancelItems marks the removed rows, shifts the survivors down and stacks the
 * removed tiles above the column; SetDropItemsAndDrop then waits out the cancel effect, gives
 * those tiles their new types and drops everything. The tile list built by CancelItems is read by
 * that delayed step, so the two calls must come in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SlotWheel_Davinci : MonoBehaviour
{
    public int idx;
    public SlotTile_Davinci[] items;
    public int TotalCount;
    public bool IsResultHaveBlank;
    public delegate void WheelMoveEnd();

    public WheelMoveEnd OnWheelMoveEndMethod;
    /// <summary>
    /// Longest fall time of the current cascade, written by SetDropItemsAndDrop and written again
    /// when the delayed drop runs.
    /// </summary>
    private float dropTime;

    /// <summary>
    /// Cancelled tiles in bottom-up row order, filled by CancelItems and read by
    /// DelayMoveCancelItems.
    /// </summary>
    private List<SlotTile_Davinci> cancelItems = new List<SlotTile_Davinci>();
    public bool IsCurrentTopOffsetHalf = true;
    /// <summary>
    /// Length of the cancel effect and of the wait before new symbols fall.
    /// </summary>
    private float cancelEffectTime = 1.0f;

    /// <summary>
    /// Tiles already at their target are skipped. Each moving tile takes MoveDistance times
    /// fTileSpeed seconds, so with linear easing all tiles fall at one speed and the longest fall
    /// sets the returned time.
    /// </summary>
    public float DropAllCells(float fTileSpeed)
    {
        float dropTime = 0;
        float MaxdropTime = 0;
        for (int i = 0; i < items.Length; ++i)
        {
            if (!items[i].NeedToMove())
            {
                continue;
            }

            items[i].ShowShapeImage();
            items[i].InitPosToStart();
            
            dropTime = items[i].MoveDistance() * fTileSpeed;
            if (dropTime > MaxdropTime)
            {
                MaxdropTime = dropTime;
            }

            // Only the last array entry is hooked to OnWheelMoveEnd, and only when that tile
            // moves.
            if (i == items.Length - 1)
            {
                items[i].TweenMoveTo(items[i].TargetPos, Ease.Linear, dropTime, 0);
                items[i].OnTileMoveEnd = new SlotTile_Davinci.TileMoveEnd(OnWheelMoveEnd);
            }
            else
            {
                items[i].TweenMoveTo(items[i].TargetPos, Ease.Linear, dropTime, 0);
            }
        }
        return MaxdropTime;
    }

    /// <summary>
    /// Row i starts at -4 + 2i - offsetNum and ends at i, a fall of 4 - i + offsetNum rows: with
    /// offsetNum 0, row 0 falls 4, row 3 falls 1 and row 4 does not move.
    /// </summary>
    public void ResetAllCells(int offsetNum)
    {
        float offset = items[0].SpriteHeight;
        SlotTile_Davinci tile = null;

        for (int i = 0; i < items.Length; i++)
        {
            tile = GetTileByIdx(i);
            tile.StartPos = -4 + i * 2 - offsetNum;
            tile.TargetPos = i;
        }
    }

    public void SetTileType(int index, int type)
    {
        SlotTile_Davinci tile = GetTileByIdx(index);

        if (tile != null)
            tile.SetTileType(type);
    }

    private bool IsCancelItem(int index, List<int> cancelItemIndices)
    {
        for (int i = 0; i < cancelItemIndices.Count; i++)
        {
            if (index == cancelItemIndices[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks the rows bottom-up, so downItems counts the cancelled rows below each survivor, and
    /// the survivor falls that many rows. The cancelled tiles take the top downItems rows and start
    /// two rows apart above the reel. Example with 5 rows and rows 3 and 1 cancelled: survivors
    /// move 2 to 3 and 0 to 2, old row 3 goes from -3 to 1, and old row 1 goes from -5 to 0.
    /// </summary>
    public void CancelItems(List<int> cancelItemIndices)
    {
        int downItems = 0;

        SlotTile_Davinci tile = null;

        cancelItems.Clear();
        for (int i = GameDefines.MaxCellsPerLine - 1; i >= 0; --i)
        {
            tile = GetTileByIdx(i);

            if (IsCancelItem(i, cancelItemIndices))
            {
                cancelItems.Add(tile);
                downItems++;
            }
            else
            {

                tile.StartPos = tile.idx;
                tile.TargetPos = tile.idx + downItems;
            }
        }

        for (int i = 0; i < cancelItems.Count; ++i)
        {
            tile = cancelItems[i];
            tile.StartPos = downItems - 1 - i * 2 -4;
            tile.TargetPos = downItems - 1 - i;

            tile.ShowCancelEffect(cancelEffectTime);
        }

    }

    /// <summary>
    /// Returns the landing time plus half a second: a longest fall of 5 rows at 0.1 gives 0.5 + 1 +
    /// 0.5 = 2 seconds.
    /// </summary>
    public float SetDropItemsAndDrop(List<int> dropItemTypes, float speed)
    {
        StartCoroutine(DelayMoveCancelItems(cancelEffectTime, dropItemTypes, speed));

        // The drop starts after the delay, but its time is known now from the rows CancelItems set:
        // the longest fall, as DropAllCells will time it.
        dropTime = 0;
        foreach (SlotTile_Davinci t in items)
        {
            dropTime = Math.Max(dropTime, t.MoveDistance() * speed);
        }
        return dropTime + cancelEffectTime + 0.5f;
    }

    /// <summary>
    /// After the effect, the new types go to the cancelled tiles in list order, so dropItemTypes[0]
    /// lands in the lowest refilled row; a count mismatch is only logged before the types are
    /// assigned.
    /// </summary>
    private IEnumerator DelayMoveCancelItems(float time, List<int> dropItemTypes, float speed)
    {
        yield return new WaitForSeconds(time);

        if (cancelItems.Count < dropItemTypes.Count)
        {
            Debug.LogError("dropItemTypes:" + dropItemTypes.Count + ">cancelItems:" + cancelItems.Count);
        }

        for (int i = 0; i < dropItemTypes.Count; i++)
        {
            cancelItems[i].SetTileType(dropItemTypes[i]);
        }

        dropTime = DropAllCells(speed);
    }

    /// <summary>
    /// Matches on the logical row, which changes only when a tween ends, so a lookup during a drop
    /// finds tiles by their old row; returns null when no tile has that row.
    /// </summary>
    public SlotTile_Davinci GetTileByIdx(int idx)
    {
        foreach (SlotTile_Davinci t in items)
        {
            if (t.idx == idx)
                return t;
        }

        return null;
    }

    public void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime, bool isLinear)
    {
    }

    /// <summary>
    /// Looks only at the first MaxCellsPerLine array entries and acts on the first tile found at
    /// that row.
    /// </summary>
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

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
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
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
            {
                items[i].StopExpectWinEffect();
                break;
            }
        }
    }

    private void OnWheelMoveEnd()
    {

    }

    public void Reset()
    {

    }
}
