/*
 * Rolls one freespin reel column by rotating its SlotTileBase Items one cell per RollCells or
 * StartRollCell call, with no expect-respin shift. Result rows enter bottom first as count falls
 * to 1, and the tile show/stop methods reach tiles by idx.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 跑动结果序列控制
/// 注:滚动是对所有SupportItem进行对应递增滚动位置效果，可以参考平移场景
/// </summary>
public class SlotWheel_TripleRedHotSevensFreespin : SlotWheelBase 
{
   
    public int Index;

    public override void Init () {

    }

    public override void RollCells (int count, float fRepeatMoveTime, float fLastMoveTime) {
        List<SlotTileBase> tiles = new List<SlotTileBase> ();

        int newIndex = 0;

        bool isFinalMove = false;

        if (count == 1) {
            isFinalMove = true;
        }

        // This loop runs once. The bottom tile moves to the top with idx 0 and takes result row
        // count-1 while count is within the result rows. Otherwise it takes filler that alternates
        // with the previous top tile, a random symbol after a blank and a blank after a symbol.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++) {
            tiles.Add (Items[i]);
            Items[i].idx = newIndex++;

            Items[i].MoveToTop ();

            Items[i].transform.SetAsFirstSibling ();

            if (count <= GameDefines.ResultCellNumPerLine) {

                    Items[i].SetTileType( Globals.Instance.ResultMatrix [Index, count - 1] );
            } else {
                if (Items[0].GetTileType () == Globals.Instance.GetCurBlankItemId ()) {
                    Items[i].SetTileType (Random.Range (0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                } else {
                    Items[i].SetTileType (Globals.Instance.GetCurBlankItemId ());
                }
            }
        }

        // The other tiles follow in their old order with idx 1..MaxCellsPerLine-1, so Items now
        // starts with the former bottom tile.
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++) {
            tiles.Add (Items[i]);
            Items[i].idx = newIndex++;
        }

        Items = tiles.ToArray ();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            // On the final call every tile eases with OutElastic over fLastMoveTime, and only the
            // last tile is flagged as the last tile move. Earlier calls move linearly over
            // fRepeatMoveTime.
            if (isFinalMove) {
                Items[i].TweenMoveTo (i, Ease.OutElastic, fLastMoveTime, i == GameDefines.MaxCellsPerLine - 1);
            } else {
                Items[i].TweenMoveTo (i, Ease.Linear, fRepeatMoveTime, false);
            }
        }
    }

    /// <summary>
    /// 开始滚动
    /// </summary>
    public void StartRollCell () {

        List<SlotTileBase> tiles = new List<SlotTileBase> ();

        int newIndex = 0;
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++) {
            tiles.Add (Items[i]);
            Items[i].idx = newIndex++;

            // StartRollCell always places filler here, never a result symbol.
            Items[i].MoveToTop ();

            Items[i].transform.SetAsFirstSibling ();

            if (Items[0].GetTileType () == Globals.Instance.GetCurBlankItemId ()) {
                Items[i].SetTileType (Random.Range (0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            } else {
                Items[i].SetTileType (Globals.Instance.GetCurBlankItemId ());
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++) {
            tiles.Add (Items[i]);
            Items[i].idx = newIndex++;
        }

        Items = tiles.ToArray ();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            Items[i].TweenMoveTo (i, Ease.Linear, GameDefines.RepeatTime, false);
        }
    }

    #region Respin
    /// <summary>
    /// 显示图片高亮，效果有帧动画和变色
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit)
    {
        // Items must hold SlotTile_TripleRedHotSevensFreespin tiles, since the as-cast gives null
        // for any other tile type. Only the first tile with a matching idx is affected, and an
        // unmatched index does nothing.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).ShowChoice(time, loopLimit);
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
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).StopShowChoice();
                break;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).ShowExpectWinEffect();
                break;
            }
        }
    }

    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).StopExpectWinEffect();
                break;
            }
        }
    }
    #endregion
}
