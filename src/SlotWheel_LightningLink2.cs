/*
 * Drives one reel of the lightning-link slot by rotating its tile array so the bottom tile wraps
 * to the top, retyping it and tweening every tile one slot down. RollCells feeds the reel's row of
 * the global result matrices into the wrapping tile once the remaining count is small enough, and
 * StartRollCell starts the spin with random tiles. The other methods look tiles up by their visual
 * position (idx) and forward effect, choice, sub-wheel and reset calls to them.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SlotWheel_LightningLink2 : SlotWheelBase {
    /// <summary>
    /// Row of Globals.Instance.ResultMatrix and NumberResultMatrix that this reel reads.
    /// </summary>
    public int Index;

    public override void Init()
    {
        // nothing now
    }

    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> items = new List<SlotTileBase>();
        int newIndex = 0;

        int i;
        bool isFinalMove = false;
        // Only the call with count 1 gets the elastic settle.
        if (count == 1) isFinalMove = true;


        // Runs once, for the last tile, which wraps to the top with idx 0.
        for (i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            items.Add(this.Items[i]);
            this.Items[i].idx = newIndex++;
            this.Items[i].MoveToTop();
            this.Items[i].transform.SetAsFirstSibling();

            // If the caller counts down by one, result entry count-1 enters at the top and is
            // pushed down each step: after counts 3, 2, 1, entry k ends at idx k.
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                int type = Globals.Instance.ResultMatrix[Index, count - 1];
                Items[i].SetTileType(type);
                if (type == (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2)
                {
                    ((Items[i] as SlotTile_LightningLink2)).RespinTargetNumStr = Globals.Instance.NumberResultMatrix[Index, count - 1];
                    (Items[i] as SlotTile_LightningLink2).ShowNumberText(Globals.Instance.NumberResultMatrix[Index, count - 1]);
                }
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so this yields a type from 0 to
                // MaxCellTypeNum-1.
                Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        // The remaining tiles move down one slot, taking idx 1 onward.
        for (i = 0; i < GameDefines.MaxCellsPerLine-1; i++)
        {
            items.Add(this.Items[i]);
            this.Items[i].idx = newIndex++;
        }

        // Array order now matches idx, so the tween target i is each tile's new slot.
        this.Items = items.ToArray();

        for (i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (isFinalMove)
            {
                // Only the final tile of the final move passes true.
                this.Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, (i == GameDefines.MaxCellsPerLine - 1 ? true : false));
            }
            else
            {
                this.Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime, false);
            }
        }

    }

    /// <summary>
    /// Same rotation as RollCells, with a random type and a linear tween of GameDefines.RepeatTime.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> items = new List<SlotTileBase>();
        int newIndex = 0;

        int i;

        for (i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            items.Add(this.Items[i]);
            this.Items[i].idx = newIndex++;
            this.Items[i].MoveToTop();
            this.Items[i].transform.SetAsFirstSibling();

            Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }

        for (i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            items.Add(this.Items[i]);
            this.Items[i].idx = newIndex++;
        }

        this.Items = items.ToArray();

        for (i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            this.Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime, false);
        }

    }

    /// <summary>
    /// Searches by idx, not by array slot, and returns null when no tile matches or the tile is not
    /// a SlotTile_LightningLink2.
    /// </summary>
    public SlotTile_LightningLink2 GetHitTile(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                return Items[i] as SlotTile_LightningLink2;
            }
        }
        return null;
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_LightningLink2).ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                ((Items[i] as SlotTile_LightningLink2)).StopShowChoice();
                break;
            }
        }
    }

    public void CheckAndShowLightningEffect(bool bShow)
    {
        // Covers only the result rows and assumes GetHitTile finds a tile for each.
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; i++)
        {
            SlotTile_LightningLink2 tile = GetHitTile(i);
            if (tile.GetTileType() == (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2)
            {
                tile.ShowLightningEffect(bShow);
            }
        }
    }

    public void ShowLightningEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_LightningLink2).ShowLightningEffect(bShow);
                break;
            }
        }
    }

    /// <summary>
    /// Returns whatever StartRollSubWheel returns, or 0 when no tile is found.
    /// </summary>
    public float RespinTile(int index, int targetType, string targetNumStr, int rollTimes)
    {
        SlotTile_LightningLink2 tile = this.GetTileByIndex(index) as SlotTile_LightningLink2;

        if (tile != null)
        {
            return tile.StartRollSubWheel(targetType, targetNumStr, rollTimes);
        }

        return 0.0f;
    }

    public void HideAllSubWheel()
    {
        // The foreach casts every item, so each one must be a SlotTile_LightningLink2.
        foreach(SlotTile_LightningLink2 item in Items)
        {
            item.HideSubWheel();
        }
    }

    public void SetTileType(int index, int type)
    {
        // No null check here, unlike RespinTile.
        SlotTile_LightningLink2 tile = this.GetTileByIndex(index) as SlotTile_LightningLink2;
        tile.SetTileType(type);
    }

    public void Reset()
    {
        // Every item must be a SlotTile_LightningLink2 for this cast to succeed.
        foreach(SlotTile_LightningLink2 item in Items)
        {
            item.Reset();
        }
    }
}
