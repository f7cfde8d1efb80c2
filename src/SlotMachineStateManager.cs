/*
 * Holds named slot machine states and tracks the current one. GoToState runs the old state's Exit
 * before the new state's Init. States must be registered with AddState before they can be entered
 * by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotMachineStateManager : MonoBehaviour
{
    Dictionary<string, SlotMachineState> StatesMap = new Dictionary<string, SlotMachineState>();

    SlotMachineState CurActiveState = null;

    /// <summary>
    /// A second state with an already registered name is ignored; the first one stays.
    /// </summary>
    public void AddState(SlotMachineState inState)
    {
        if (!StatesMap.ContainsKey(inState.StateName))
        {
            StatesMap.Add(inState.StateName, inState);
        }
    }

    public SlotMachineState GetStateByName(string stateName)
    {
        if (StatesMap.ContainsKey(stateName))
        {
            return StatesMap[stateName];
        }
        return null;
    }

    /// <summary>
    /// Exit runs before the lookup, so an unknown name exits the current state but leaves it as the
    /// current state.
    /// </summary>
    public void GoToState(string stateName)
    {
        if (CurActiveState != null)
        {
            CurActiveState.Exit();
        }
        SlotMachineState nextState = GetStateByName(stateName);
        if (null != nextState)
        {
            CurActiveState = nextState;
            CurActiveState.Init();
        }
    }

    /// <summary>
    /// Convert.ChangeType returns the state unchanged only when T is its exact runtime type; any
    /// other T throws InvalidCastException, because the state is not IConvertible. With no current
    /// state and a reference type T, it returns null.
    /// </summary>
    public T GetCurState<T>()
    {
        return (T)System.Convert.ChangeType(CurActiveState, typeof(T));
    }

    public SlotMachineState GetCurState()
    {
        return CurActiveState;
    }

    /// <summary>
    /// This is an exact, case-sensitive name match, and it is false while no state is active.
    /// </summary>
    public bool IsInState(string stateName)
    {
        if(CurActiveState != null && CurActiveState.StateName.Equals(stateName))
        {
            return true;
        }
        return false;
    }
}
