/*
 * Rolls one reel column of the respin slot by rotating its SlotTile_Respin array one cell per
 * RollCells or StartRollCell call. Each call moves the bottom tile to the top, gives it a result
 * symbol or filler, and renumbers idx so that idx 0 is the top. The other tiles shift down half a
 * sprite height. RollCells expects count to fall to 1 over the calls; the call with count 1 lands
 * the result and raises OnWheelMoveEndMethod. For an expected respin, SetExpectRespin picks an
 * offset that lands the result lower, RollBackToResult later lifts it into place, and Reset clears
 * that state.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SlotWheel_Respin : MonoBehaviour
{
    public int idx;
    public SlotTile_Respin[] items;
    public int TotalCount;
    public bool IsResultHaveBlank;

    public delegate void WheelMoveEnd();
    public WheelMoveEnd OnWheelMoveEndMethod;

    //预期轮子
    public bool IsExpectRespin = false;
    /// <summary>
    /// The number of cells the result is pushed down by during an expected respin. SetExpectRespin
    /// sets it, RollBackToResult undoes the shift and Reset clears it.
    /// </summary>
    private int expectRespinOffset = 0;
    public bool IsRespin = false;

    /// <summary>
    /// These defaults hold until SetMoveSpeedData is called. RollCells uses the repeat time for
    /// linear steps and the last time otherwise.
    /// </summary>
    private float _repeatMoveTime = 0.1f;
    private float _lastMoveTime = 0.01f;

    public bool IsCurrentTopOffsetHalf = true;

    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime) {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }

    /// <summary>
    /// 滚动cell
    /// </summary>
    public void RollCells(int count, bool isLinear) {
        List<SlotTile_Respin> tiles = new List<SlotTile_Respin> ();
        
        int newIndex = 0;

        bool isFinalMove = false;
        if (count == 1) {
            isFinalMove = true;
        }

        // This loop runs only once, for the bottom tile at MaxCellsPerLine-1, which becomes the
        // new top with idx 0.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++) {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;

            items[i].MoveToTop(0.5f);

            // Making it the first sibling draws it behind the other tiles in the UI.
            items[i].transform.SetAsFirstSibling();

            //expectRespinOffset添加到count上，让轮子滚到expectRespin而不是Result的位置
            if (IsExpectRespin == true) {
                //如果预期的respin处于中间或下方，在该区间内判定结果，生成真符号，否则生成假符号
                if (count > expectRespinOffset && count <= GameDefines.ResultCellNumPerLine + expectRespinOffset) {
                    items[i].SetTileType(Globals.Instance.ResultMatrix[idx, count - expectRespinOffset - 1]);
                } else { 
                    // items[0] is still the previous top tile here, so the filler alternates: a
                    // random symbol after a blank, and a blank after a symbol.
                    if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId()) {
                        items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                    } else {
                        items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                    }
                }
            } else {
                // Result rows enter bottom first. Count c gives row c-1, so the call with count 1
                // places row 0 on top and each row's idx ends equal to its row.
                if (count <= GameDefines.ResultCellNumPerLine) {
                    if (IsRespin) {
                        items[i].SetTileType(Globals.Instance.RespinResultMatrix[idx, count - 1]);
                    } else {
                        items[i].SetTileType(Globals.Instance.ResultMatrix[idx, count - 1]);
                    }
                } else {
                    if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId()) {
                        items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                    } else {
                        items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                    }
                }
            }
        }

        // The remaining tiles keep their order behind the new top and are renumbered
        // 1..MaxCellsPerLine-1.
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++) {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;
        }

        items = tiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            // Only the last tile of the final move gets the callback, so OnWheelMoveEndMethod
            // fires once. The ease follows isLinear, not isFinalMove.
            if (isFinalMove && i == GameDefines.MaxCellsPerLine - 1) {
                items[i].TweenMoveTo (i, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? _repeatMoveTime : _lastMoveTime, -1, OnWheelMoveEnd);
            } else {
                items[i].TweenMoveTo (i, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? _repeatMoveTime : _lastMoveTime, -1, null);
            }
        }
    }

    /// <summary>
    /// 启动之滚动cell.
    /// </summary>
    public void StartRollCell () {
        List<SlotTile_Respin> tiles = new List<SlotTile_Respin> ();
        
        int newIndex = 0;
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++) {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;

            // Starts from one full sprite height up and always takes filler, since no result
            // symbol is placed on the first step.
            items[i].MoveToTop(1f);

            items[i].transform.SetAsFirstSibling();

            if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId()) {
                items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            } else {
                items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++) {
            tiles.Add(items[i]);
            items[i].idx = newIndex++;
        }

        items = tiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            items[i].TweenMoveTo (i, Ease.Linear, GameDefines.RepeatTime, -1, null);
        }
    }

    /// <summary>
    /// 滚动cell（用于respin轮子滚到最上面和最下面）.
    /// </summary>
    public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null) {
        for (int index = 0; index < GameDefines.MaxCellsPerLine; index++) {
            if (callBack != null && index == GameDefines.MaxCellsPerLine - 1) {
                // Moving up targets (index-3) half heights, one sprite height above the resting
                // (index-1) spot that moving down returns to. Only the last tile carries the
                // callback.
                items[index].TweenMoveTo(index, Ease.Linear, moveTime, upOrDown ? -3 : -1, callBack);
            } else {
                items[index].TweenMoveTo(index, Ease.Linear, moveTime, upOrDown ? -3 : -1, null);
            }
        }
    }

    /// <summary>
    /// 滚回ResultPosition（用于respin轮子）.
    /// </summary>
    public void RollBackToResult(float moveTime, TweenCallback callBack = null) {
        float tempMoveTime = moveTime;
        // With an offset of 0 no tile moves and callBack is never invoked.
        if (expectRespinOffset > 0)
        {
            // The time scales with the distance: offset 2 takes moveTime and offset 1 takes half
            // of it.
            tempMoveTime = expectRespinOffset / 2f * moveTime;
            for (int index = 0; index < GameDefines.MaxCellsPerLine; index++) {
                // Lowering idx by the offset makes idx match the result row again for GetHitTile
                // and the effect methods.
                items[index].idx -= expectRespinOffset;
                if (callBack != null && index == GameDefines.MaxCellsPerLine - 1) {
                    items[index].TweenMoveTo(index, Ease.Linear, tempMoveTime, -expectRespinOffset - 1, callBack);
                } else {
                    items[index].TweenMoveTo(index, Ease.Linear, tempMoveTime, -expectRespinOffset - 1, null);
                }
            }
        }
    }

    /// <summary>
    /// 根据Index获取一个Tile
    /// </summary>
    /// <returns>The hit tile.</returns>
	public SlotTile_Respin GetHitTile(int index) {
        // Returns the first tile whose idx matches, or null when none does.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            if (items[i].idx == index) {
                return items[i];
            }
        }

        return null;
    }

    #region Respin
    /// <summary>
    /// 显示图片高亮，效果有帧动画和变色
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            if (items[i].idx == index) {
                items[i].ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            if (items[i].idx == index) {
                items[i].StopShowChoice();
                break;
            }
        }
    }

    public void ShowExpectWinEffect(int index) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            if (items[i].idx == index) {
                items[i].ShowExpectWinEffect();
                break;
            }
        }
    }

    public void StopExpectWinEffect(int index) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            if (items[i].idx == index) {
                items[i].StopExpectWinEffect();
                break;
            }
        }
    }

    private void OnWheelMoveEnd() {
        if (OnWheelMoveEndMethod != null) {
            OnWheelMoveEndMethod();
        }
    }

    /// <summary>
    /// 重置轮子expectRespin状态
    /// </summary>
    public void Reset() {
        IsExpectRespin = false;
        expectRespinOffset = 0;
        IsRespin = false;
    }

    /// <summary>
    /// 将此轮子设置为ExpectRespin
    /// </summary>
    public void SetExpectRespin() {
        IsExpectRespin = true;
        // The offset makes the first row holding a respin item land at idx 2: row 0 gets 2, row 1
        // gets 1 and row 2 gets 0. If none of those rows holds one, the offset keeps its current
        // value.
        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[idx, 0])) {
            expectRespinOffset = 2;
        } else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[idx, 1])) {
            expectRespinOffset = 1;
        } else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[idx, 2])) {
            expectRespinOffset = 0;
        }
    }

    #endregion
}
