/*
 * Base state for the slot machine's state manager. It carries a name, used as the lookup key, and
 * empty virtual hooks that subclasses override.
 */
using UnityEngine;

public class SlotMachineState
{
    private string _stateName;
    public SlotMachineState(string name)
    {
        _stateName = name;
    }
    /// <summary>
    /// The manager keys states by this name when they are added, so renaming a state afterwards
    /// does not change its dictionary key.
    /// </summary>
    public string StateName
    {
        get
        {
            return _stateName;
        }
        set
        {
            _stateName = value;
        }
    }
    public virtual void Init()
    {
    }
    public virtual void Update(float deltaTime)
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void OnSpinEnd()
    {
    }

    public virtual void StopAutoSpin()
    {
    }

    public virtual void OnSpinButtonPressed()
    {
    }

    public virtual void OnSpinButtonReleased()
    {
    }

}
