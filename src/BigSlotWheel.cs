/*
 * Builds and spins a large reel of BigSlotTile instances. Init creates TileNum tiles stacked
 * downward and points their move-end callback at the base class. Each RollCells call moves the
 * bottom tile to the top, renumbers every tile's idx and tweens all of them one slot down. The
 * caller counts down: rolls above 1 draw random symbols, and the roll with count 1 sets
 * TargetTypeID on the entering tile and eases out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A large reel. On its final roll it lands on TargetTypeID, and for the ball symbol it shows
/// TargetNumStr as the prize.
/// </summary>
public class BigSlotWheel : SlotWheelBase
{
    /// <summary>
    /// When this is empty, ShowNumberText returns early and no prize label appears on the ball.
    /// </summary>
    public string TargetNumStr = string.Empty;

    public override void Init()
    {
        //tiles
        Items = new BigSlotTile[TileNum];

        for (int i = 0; i < TileNum; i++)
        {
            var tile = Instantiate(SlotTilePrfb, Vector3.zero, Quaternion.identity) as BigSlotTile;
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

        // Runs once, for the bottom tile only, which becomes idx 0 at the top; the loop below then
        // gives the other tiles idx 1 to TileNum - 1.
        for (int i = TileNum - 1; i < TileNum; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            if (count <= 1)
            {
                Items[i].SetTileType(TargetTypeID);

                // The ball is this reel's prize symbol. The prize text is shown as soon as the tile
                // scrolls in.
                if (TargetTypeID == (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2)
                {
                    (Items[i] as BigSlotTile).ShowNumberText(TargetNumStr);
                }
            }
            else
            {
                (Items[i] as BigSlotTile).SetRandomType();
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
                // On the final roll every tile eases out over fLastMoveTime, and only the tile at
                // index TileNum - 1 passes true for isLastTileMove.
                Items[i].TweenMoveTo(i, DG.Tweening.Ease.OutSine, fLastMoveTime, i == TileNum - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, DG.Tweening.Ease.Linear, fRepeatMoveTime);
            }
        }
    }

    public void ShowLightningEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as BigSlotTile).ShowLightningEffect(bShow);
                break;
            }
        }
    }

    public void CheckAndShowLightningEffect(bool bShow)
    {
        // Checks only result positions 0 to ResultCellNumPerLine - 1 and lights each ball among
        // them.
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; ++i)
        {
            var tile = GetTileByIndex(i) as BigSlotTile;

            if (tile.GetTileType() == (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2)
            {
                tile.ShowLightningEffect(bShow);
            }
        }
    }

    public override void Reset()
    {
        foreach (var tile in Items)
        {
            tile.Reset();
        }
    }
}
