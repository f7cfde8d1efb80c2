/*
 * Builds a column of tiles from a prefab and runs a roll as a timed countdown. A coroutine calls
 * the overridable RollCells once per remaining step. Any tile's end callback is forwarded as
 * OnWheelMoveEnd for the whole wheel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotWheelBase : MonoBehaviour
{
    public delegate void OnWheelMoveTimesLeftMethod(int count);

    public delegate void WheelMoveEndMethod(SlotWheelBase wheel);
    
    public delegate void RespinHitBall();

    public SlotTileBase SlotTilePrfb;

    /// <summary>
    /// Sets how many tiles Init creates and the length of Items.
    /// </summary>
    public int TileNum = 3;

    [HideInInspector]
    public SlotTileBase[] Items;

    public int TargetTypeID;

    public OnWheelMoveTimesLeftMethod OnWheelMoveTimesLeft;

    public WheelMoveEndMethod OnWheelMoveEnd;

    public RespinHitBall OnRespinHitBall;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Each copy is reparented under the wheel and its scale reset to one. Items keeps creation
    /// order, and each tile's end event is routed to OnLastTileMoveEnd.
    /// </summary>
    public virtual void Init()
    {
        Items = new SlotTileBase[TileNum];
        for (int i = 0; i < TileNum; i++)
        {
            SlotTileBase tile = Object.Instantiate(SlotTilePrfb, Vector3.zero, Quaternion.identity);
            tile.transform.SetParent(this.transform);
            tile.transform.localScale = Vector3.one;

            tile.OnTileMoveEnd = OnLastTileMoveEnd;

            Items[i] = tile;
        }
    }

    public virtual void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {

    }

    /// <summary>
    /// count must >= 1
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public IEnumerator RollWheel(int count, float fRepeatTime, float fLastMoveTime)
    {
        // With count 3, RollCells receives 3, 2 and 1, each followed by a wait of fRepeatTime. A
        // count of 0 or less ends at once with no calls.
        while (true)
        {
            if (count > 0)
            {
                if (OnWheelMoveTimesLeft != null)
                {
                    OnWheelMoveTimesLeft(count);
                }

                RollCells(count, fRepeatTime, fLastMoveTime);

                yield return new WaitForSeconds(fRepeatTime);
                count--;
            }
            else
                break;
        }
    }

    /// <summary>
    /// Records the target type and starts the roll with a 0.2 second step. The returned value is
    /// how long the caller can wait for the whole roll.
    /// </summary>
    public float StartRollWheel(int targetType, string targetNumberStr, int rollTimes)
    {
        TargetTypeID = targetType;
        StartCoroutine(RollWheel(rollTimes, 0.2f, GameDefines.TheLastMoveTime));

        //全部滚动完成时长
        // For 5 rolls: 4 * (RepeatTime + 0.01) + TheLastMoveTime.
        return (rollTimes - 1) * (GameDefines.RepeatTime + 0.01f) + GameDefines.TheLastMoveTime;
    }

    /// <summary>
    /// Linear search by idx that returns the first match, or null when no tile matches.
    /// </summary>
    public SlotTileBase GetTileByIndex(int index)
    {
        foreach (SlotTileBase tile in Items)
        {
            if(tile.idx == index)
            {
                return tile;
            }
        }

        return null;
    }

    public virtual void OnLastTileMoveEnd(SlotTileBase tile)
    {
        if(OnWheelMoveEnd != null)
        {
            OnWheelMoveEnd(this);
        }
    }

    public virtual void Reset () {
        
    }
}
