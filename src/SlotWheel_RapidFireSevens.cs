/*
 * Reel that rolls by rotating its tiles. Each call moves the last tile to the top, gives it a new
 * symbol and tweens every tile down one slot. While the remaining count is at most
 * ResultCellNumPerLine, the new symbol comes from this reel's row of the result matrix. Before
 * that, blanks and random symbols alternate. The show and stop methods find a tile by its logical
 * idx and forward the call to that SlotTile_RapidFireSevens.
 */
using System.Collections.Generic;
using DG.Tweening;

public class SlotWheel_RapidFireSevens : SlotWheelBase
{
    /// <summary>
    /// Row of Globals.Instance.ResultMatrix that this reel shows.
    /// </summary>
    public int Index;
    public bool isInFreespin = false;
    List<int> _exceptIDs = new List<int>();
    /// <summary>
    /// Exclusions for random symbols during free spins, filled by AddFreespinExceptID and empty
    /// until then.
    /// </summary>
    List<int> _freespinExceptIDs = new List<int>();
    public override void Init()
    {
        // Ids 8 and 9 are left out of random filler outside free spins; each Init call appends
        // them again.
        _exceptIDs.Add(8);
        _exceptIDs.Add(9);
    }

    public void AddFreespinExceptID(int exceptID)
    {
        _freespinExceptIDs.Add(exceptID);
    }
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> items = new List<SlotTileBase>();
        int newIndex = 0;
        bool bLast = false;
        if (count == 1)
        {
            bLast = true;
        }
        // Runs once, for the last tile only.
        for (int m = GameDefines.MaxCellsPerLine - 1; m < GameDefines.MaxCellsPerLine; ++m)
        {
            items.Add(Items[m]);
            Items[m].idx = newIndex++;
            Items[m].MoveToTop();
            Items[m].transform.SetAsFirstSibling();
            // The count falls by one per step. With 3 result cells, counts 3, 2 and 1 place row
            // cells 2, 1 and 0, so cell 2 enters first and moves lowest.
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                Items[m].SetTileType(Globals.Instance.ResultMatrix[Index, count-1]);
            }
            else if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                if (isInFreespin)
                {
                    Items[m].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _freespinExceptIDs));
                }
                else 
                { 
                    Items[m].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs)); 
                }
            }
            else
            {
                Items[m].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        // Every other tile shifts down one index, keeping its order.
        for (int n = 0; n < GameDefines.MaxCellsPerLine - 1; ++n)
        {
            items.Add(Items[n]);
            Items[n].idx = newIndex++;
        }

        Items = items.ToArray();

        for (int j = 0; j < GameDefines.MaxCellsPerLine; ++j)
        {
            // The final step (count 1) eases with OutElastic over fLastMoveTime and marks the
            // bottom tile as the last move.
            if (bLast)
            {
                Items[j].TweenMoveTo(j, Ease.OutElastic, fLastMoveTime, j == GameDefines.MaxCellsPerLine-1);
            }
            else
            {
                Items[j].TweenMoveTo(j, Ease.Linear, fRepeatMoveTime, false);
            }
        }
    }

    /// <summary>
    /// Same rotation as RollCells without result symbols, always using the linear RepeatTime move.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> items = new List<SlotTileBase>();
        int newIndex = 0;
        for (int m = GameDefines.MaxCellsPerLine - 1; m < GameDefines.MaxCellsPerLine; ++m)
        {
            items.Add(Items[m]);
            Items[m].idx = newIndex++;
            Items[m].MoveToTop();
            Items[m].transform.SetAsFirstSibling();
            if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                if (isInFreespin)
                {
                    Items[m].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _freespinExceptIDs));
                }
                else
                {
                    Items[m].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs));
                }
            }
            else
            {
                Items[m].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int n = 0; n < GameDefines.MaxCellsPerLine - 1; ++n)
        {
            items.Add(Items[n]);
            Items[n].idx = newIndex++;
        }

        Items = items.ToArray();

        for (int j = 0; j < GameDefines.MaxCellsPerLine; ++j)
        {
            Items[j].TweenMoveTo(j, Ease.Linear, GameDefines.RepeatTime, false);
        }
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            // Matches by logical idx rather than array position and acts only on the first match;
            // a tile that is not SlotTile_RapidFireSevens makes the cast null and the call throws.
            if (Items[i].idx == index)
            {
                var slotTile = Items[i] as SlotTile_RapidFireSevens;
                slotTile.ShowChoice(time, loopLimit);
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
                var slotTile = Items[i] as SlotTile_RapidFireSevens;
                slotTile.StopShowChoice();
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
                var slotTile = Items[i] as SlotTile_RapidFireSevens;
                slotTile.ShowExpectWinEffect();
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
                var slotTile = Items[i] as SlotTile_RapidFireSevens;
                slotTile.StopExpectWinEffect();
                break;
            }
        }
    }

    public void Reset()
    {

    }
}
