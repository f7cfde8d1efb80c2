using UnityEngine;

/// <summary>
/// A state of one kind of slot machine: it knows its machine as T and whether the spin button was
/// pressed while it was the current state.
/// </summary>
public class SlotMachineStateBase<T> : SlotMachineState, ISlotMachineUI where T : SlotMachine
{
    public T CurSlotMachine;

    /// <summary>
    /// Set by a press seen in this state; each state clears it where a release is acted on.
    /// </summary>
    public bool IsSpinButtonPressed = false;

    public SlotMachineStateBase(string name) : base(name)
    {
    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log(StateName + " SpinButtonPressed");
        IsSpinButtonPressed = true;
    }
}
