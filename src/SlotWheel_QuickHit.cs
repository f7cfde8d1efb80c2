/*
 * Runs one reel column. Each roll step moves the bottom tile to the top with a new type, renumbers
 * every tile's idx to its new array position, and tweens all tiles down one slot. The final step
 * eases in with an elastic bounce, and the last steps take types from the shared result matrix.
 * The other public methods find the tile whose idx matches a row and forward an effect call to it
 * as a SlotTile_QuickHit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotWheel_QuickHit : SlotWheelBase
{
    public int Index;
    public override void Init()
    {

    }
    /// <summary>
    /// count is the number of steps left; only count 1 uses fLastMoveTime with OutElastic and flags
    /// the last tile's move.
    /// </summary>
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> CellList = new List<SlotTileBase>();
        int newIndex = 0;

        bool letLastMove = false;
        if (count == 1)
        {
            letLastMove = true;
        }
        // This loop runs once, for the bottom tile at index MaxCellsPerLine - 1, which goes to the
        // top and first in sibling order.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {

            CellList.Add(Items[i]);
            Items[i].idx = newIndex++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            // In the last ResultCellNumPerLine steps, the new top tile takes its type from this
            // column's row of ResultMatrix at count - 1. If that count is 3, the steps with count
            // 3, 2 and 1 read entries 2, 1 and 0. Earlier steps get a random type.
            if (count <= GameDefines.ResultCellNumPerLine)
            {

                Items[i].SetTileType((Globals.Instance.ResultMatrix[Index, count - 1]));
            }
            else
            {
                Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        // The other tiles keep their order one place later, so after the rebuild idx again equals
        // array position.
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            CellList.Add(Items[i]);
            Items[i].idx = newIndex++;
        }

        Items = CellList.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (letLastMove)
            {
                Items[i].TweenMoveTo(i, DG.Tweening.Ease.OutElastic, fLastMoveTime, i == GameDefines.MaxCellsPerLine - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, DG.Tweening.Ease.Linear, fRepeatMoveTime);
            }

        }
    }

    /// <summary>
    /// Same rotation as a non-final roll step, but always with a random type and a linear move over
    /// GameDefines.RepeatTime.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> CellList = new List<SlotTileBase>();
        int newIndex = 0;
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {

            CellList.Add(Items[i]);
            Items[i].idx = newIndex++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            CellList.Add(Items[i]);
            Items[i].idx = newIndex++;
        }

        Items = CellList.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {

            Items[i].TweenMoveTo(i, DG.Tweening.Ease.Linear, GameDefines.RepeatTime);
        }
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        // The match is on idx, not array position; if no tile has that idx, nothing happens.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).StopShowChoice();
                break;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).ShowExpectWinEffect();
                break;
            }
        }
    }
    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).StopExpectWinEffect();
                break;
            }
        }
    }

    public void ShowQuickHitEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).ShowQuickHitEffect(bShow);
                break;
            }
        }
    }
}
