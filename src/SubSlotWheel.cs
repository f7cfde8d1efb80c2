/*
 * Builds and spins the small reel hosted inside a grid cell. Init creates TileNum SubSlotTile
 * instances stacked downward. Each RollCells call moves the bottom tile to the top as idx 0,
 * shifts the rest down and tweens all of them one slot. Symbols stay random until count 1, when
 * the entering tile takes TargetTypeID and the motion eases out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SubSlotWheel : SlotWheelBase
{
    public override void Init()
    {
        //tiles
        Items = new SubSlotTile[TileNum];

        for (int i = 0; i < TileNum; i++)
        {
            var tile = Instantiate(SlotTilePrfb, Vector3.zero, Quaternion.identity) as SubSlotTile;
            tile.transform.SetParent(transform);
            tile.transform.localScale = Vector3.one;
            tile.SetIndex(i);
            tile.SetRandomType();
            tile.OnTileMoveEnd = OnLastTileMoveEnd;
            Items[i] = tile;
        }
    }

    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> tiles = new List<SlotTileBase>();
        int newIndex = 0;

        bool isFinalMove = false;

        if (count == 1)
        {
            isFinalMove = true;
        }

        // Runs once, for the bottom tile only.
        for (int i = TileNum - 1; i < TileNum; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            if (count <= 1)
            {
                Items[i].SetTileType(TargetTypeID);
            }
            else
            {
                (Items[i] as SubSlotTile).SetRandomType();
            }
        }

        for (int i = 0; i < TileNum - 1; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
        }
        Items = tiles.ToArray();

        for (int i = 0; i < TileNum; i++)
        {
            if (isFinalMove)
            {
                // Only the tile at index TileNum - 1 passes true for isLastTileMove on the final
                // roll.
                Items[i].TweenMoveTo(i, DG.Tweening.Ease.OutSine, fLastMoveTime, i == TileNum - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, DG.Tweening.Ease.Linear, fRepeatMoveTime);
            }
        }
    }
}
