/*
 * Runs one reel column of SlotTile_FiveXSliding tiles by turning the Items array one slot per step
 * and tweening each tile to its new index. In RollCells and StartRollCell, the bottom tile wraps
 * to the top and gets a type: an entry of the result matrix while the step count is inside the
 * result window, otherwise blank and random symbols in turn. After a spin, RollCellWithOffset
 * slides the column up or down one step at a time and takes values from SlidingResultMatrix.
 * SetExpectRespin shifts the result window by expectRespinOffset, RollBackToResult later tweens
 * the tiles back by that amount, and Reset clears the state. The Show and Stop methods find a tile
 * by its idx and pass the call to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SlotWheel_FiveXSliding : SlotWheelBase
{
    /// <summary>
    /// Step tween lengths; SetMoveSpeedData overwrites both on each roll.
    /// </summary>
    private float _repeatMoveTime = 0.1f;
    private float _lastMoveTime = 0.01f;

    /// <summary>
    /// Column number, used as the first index into the result matrices.
    /// </summary>
    public int Index;

    /// <summary>
    /// Type ids left out of random picks on columns 0 and 2; Init adds 5.
    /// </summary>
    private List<int> _exceptIDs = new List<int>();

    public bool IsExpectRespin = false;
    /// <summary>
    /// Extra steps, 0 to 2, by which the result window is shifted while IsExpectRespin is set.
    /// </summary>
    private int expectRespinOffset = 0;

    public bool IsRespin = false;

    public override void Init()
    {
        _exceptIDs.Add(5);
    }

    public SlotWheel_FiveXSliding()
    {
    }

    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime)
    {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }
    /// <summary>
    /// One roll step. count is the number of steps left, and count 1 is the last, tweened with
    /// OutElastic. The bottom tile wraps to the top with idx 0, and every other tile moves down one
    /// slot.
    /// </summary>
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        SetMoveSpeedData(fRepeatMoveTime, fLastMoveTime);
        List<SlotTileBase> tiles = new List<SlotTileBase>();
        int newIndex = 0;
        bool bIsLastTileMove = false;
        if (count == 1)
        {
            bIsLastTileMove = true;
        }
        // Starts at the last index, so this runs once, for the bottom tile only.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
            Items[i].MoveToTop();
            // Moves the tile to the front of the sibling list, so it draws behind the others.
            Items[i].transform.SetAsFirstSibling();
            int resultCellNum = 1;

            if (IsExpectRespin)
            {
                // The window moves up by expectRespinOffset. With offset 2 and resultCellNum 1,
                // counts 4 to ResultCellNumPerLine+3 read row count-4, so the results enter two
                // steps early and are later pulled back by RollBackToResult.
                if (count > expectRespinOffset + resultCellNum && count <= GameDefines.ResultCellNumPerLine + expectRespinOffset + resultCellNum)
                {
                    Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - expectRespinOffset - resultCellNum - 1]);
                }
                else if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                {
                    if (Index == 0 || Index == 2)
                    {
                        Items[i].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs));
                    }
                    else
                    {
                        // The int Random.Range excludes its upper bound, so this picks 0 through
                        // MaxCellTypeNum-2.
                        Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                    }
                }
                else
                {
                    Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                }
            }
            else if (count > resultCellNum && count <= GameDefines.ResultCellNumPerLine + resultCellNum)
            {
                if (IsRespin)
                {
                    // A respin draws from RespinResultMatrix rather than ResultMatrix.
                    Items[i].SetTileType(Globals.Instance.RespinResultMatrix[Index, count - 1 - resultCellNum]);
                }
                else
                {
                    Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - 1 - resultCellNum]);
                }
            }
            else if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                if (Index == 0 || Index == 2)
                {
                    Items[i].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum -1, _exceptIDs));
                }
                else
                {
                    Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum -1));
                }
            }
            else
            {
                Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
        }
        // The list holds the old last tile and then the old 0 to MaxCellsPerLine-2, so each idx
        // now equals its array position.
        Items = tiles.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (bIsLastTileMove)
            {
                // On the last step only the bottom tile is flagged as the last move.
                Items[i].TweenMoveTo(i, Ease.OutElastic, _lastMoveTime, i == GameDefines.MaxCellsPerLine -1);
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, _repeatMoveTime);
            }
        }
    }

    /// <summary>
    /// Does the same rotation as RollCells without result types, at GameDefines.RepeatTime, to get
    /// the spin going.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> tiles = new List<SlotTileBase>();
        int newIndex = 0;
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                if (Index == 0 || Index == 2)
                {
                    Items[i].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum -1, _exceptIDs));
                }
                else
                {
                    Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum -1));
                }
            }
            else
            {
                Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = newIndex++;
        }
        Items = tiles.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    /// <summary>
    /// Tweens the tiles in place without reordering Items: up (-3) ends two half-heights above each
    /// normal slot, and down (-1) ends at it. The callback is attached only to the bottom tile's
    /// tween.
    /// </summary>
    public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (callBack != null && i == GameDefines.MaxCellsPerLine - 1)
            {
                (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, moveTime, upOrDown ? -3 : -1, callBack);
            }
            else
            {
                (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, moveTime, upOrDown ? -3 : -1);
            }
        }
    }

    /// <summary>
    /// One sliding step. Going up, the top tile jumps to the bottom and the rest shift up, and the
    /// tile at array index ResultCellNumPerLine+1 takes SlidingResultMatrix[Index,
    /// ResultCellNumPerLine - count]. Going down, it rotates like RollCells, and the wrapped tile
    /// takes column count-1.
    /// </summary>
    private void RollCellsEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        SetMoveSpeedData(repeatMoveTime, lastMoveTime);
        List<SlotTileBase> listTileBase = new List<SlotTileBase>();

        if (upOrDown)
        {
            SlotTileBase firstTileBase = Items[0];
            firstTileBase.idx = GameDefines.MaxCellsPerLine - 1;
            // Snaps straight to the bottom slot, so the tween to that same slot later does not
            // move it.
            firstTileBase.MoveTo(firstTileBase.idx);
            for (int i = 1; i < GameDefines.MaxCellsPerLine; i++)
            {
                listTileBase.Add(Items[i]);
                Items[i].idx = i - 1;
                if (i == GameDefines.ResultCellNumPerLine + 1)
                {
                    Items[i].SetTileType(Globals.Instance.SlidingResultMatrix[Index, GameDefines.ResultCellNumPerLine - count]);
                }
            }
            listTileBase.Add(firstTileBase);
            Items = listTileBase.ToArray();
        } else
        {
            int newIndex = 0;
            for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
            {
                listTileBase.Add(Items[i]);
                Items[i].idx = newIndex++;
                Items[i].MoveToTop();
                Items[i].transform.SetAsFirstSibling();
               
            }
            listTileBase[0].SetTileType(Globals.Instance.SlidingResultMatrix[Index, count - 1]);

            for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
            {
                listTileBase.Add(Items[i]);
                Items[i].idx = newIndex++;
            }
            Items = listTileBase.ToArray();
        }
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, repeatMoveTime);
        }
    }

    /// <summary>
    /// Runs count steps, one every repeatMoveTime seconds; count goes down each step, so each step
    /// reads a different matrix column. With count 0 it ends at once.
    /// </summary>
    IEnumerator RollWheelEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        while(true)
        {
            if (count>0)
            {
                RollCellsEx(upOrDown, count, repeatMoveTime, lastMoveTime);
                yield return new WaitForSeconds(repeatMoveTime);
                count--;
            } else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Positive offset slides up. Returns count * repeatMoveTime so the caller can wait: offset -3
    /// at 0.1 gives three down steps and 0.3 seconds.
    /// </summary>
    public float RollCellWithOffset(int offset, float repeatMoveTime, float lastMoveTime)
    {
        int count = Mathf.Abs(offset);
        float time = count * repeatMoveTime;
        StartCoroutine(RollWheelEx(offset>0 ? true: false, count, repeatMoveTime, lastMoveTime));
        return time;
    }

    /// <summary>
    /// Does nothing, and never calls callBack, when expectRespinOffset is 0. Otherwise each idx
    /// drops by the offset, and each tile tweens expectRespinOffset half-heights above its normal
    /// slot, taking (offset / 2) * moveTime; offset 2 takes moveTime.
    /// </summary>
    public void RollBackToResult(float moveTime, TweenCallback callBack = null)
    {
        float endMoveTime = moveTime;
        if (expectRespinOffset >0)
        {
            endMoveTime = (expectRespinOffset / 2f) * moveTime;
            for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
            {
                Items[i].idx -= expectRespinOffset;
                if (callBack != null && i == GameDefines.MaxCellsPerLine - 1)
                {
                    (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, endMoveTime, -expectRespinOffset - 1, callBack);
                }
                else
                {
                    (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, endMoveTime, -expectRespinOffset - 1);
                }
            }
        }
    }

    /// <summary>
    /// Passes the call to the first tile whose idx equals index; if none matches, nothing happens.
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_FiveXSliding).ShowChoice(time, loopLimit);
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
                (Items[i] as SlotTile_FiveXSliding).StopShowChoice();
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
                (Items[i] as SlotTile_FiveXSliding).ShowExpectWinEffect();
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
                (Items[i] as SlotTile_FiveXSliding).StopExpectWinEffect();
                break;
            }
        }
    }

    public void Reset()
    {
        IsExpectRespin = false;
        expectRespinOffset = 0;
        IsRespin = false;
    }

    /// <summary>
    /// Offset follows the first of rows 0, 1 and 2 that holds a respin item, giving 2, 1 or 0; if
    /// none does, the offset stays as it was, but IsExpectRespin is still set.
    /// </summary>
    public void SetExpectRespin()
    {
        IsExpectRespin = true;
        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 0]))
        {
            expectRespinOffset = 2;
        }
        else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 1]))
        {
            expectRespinOffset = 1;
        }
        else if(Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 2]))
        {
            expectRespinOffset = 0;
        }
    }
}
