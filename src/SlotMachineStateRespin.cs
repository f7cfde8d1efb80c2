using UnityEngine;

/// <summary>
/// Entered after a single spin that left a respin pending; rolls the respin on entry instead of
/// waiting for the spin button.
/// </summary>
public class SlotMachineStateRespin<T> : SlotMachineStateBase<T> where T : SlotMachine
{
    public SlotMachineStateRespin(T inSM, string name) : base(name)
    {
        CurSlotMachine = inSM;
    }

    public override void Init()
    {
        Debug.Log("Respin Init");
        CurSlotMachine.DoRespinRoll();
    }

    /// <summary>
    /// Stays in "Respin" while respins are pending, then returns to "Idle".
    /// </summary>
    public override void OnSpinEnd()
    {
        if (CurSlotMachine.bNeedRespin)
        {
            CurSlotMachine.GoToState("Respin");
        }
        else
        {
            CurSlotMachine.GoToState("Idle");
        }
    }

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin (Respin)");
    }

    /// <summary>
    /// A release asks the machine to spin, which while the respin rolls hurries its stop.
    /// </summary>
    public override void OnSpinButtonReleased()
    {
        if (IsSpinButtonPressed)
        {
            CurSlotMachine.DoSpin();
            IsSpinButtonPressed = false;
        }
    }
}
