using UnityEngine;

/// <summary>
/// Auto state that spins again after each spin until the spin button is pressed and released.
/// </summary>
public class SlotMachineStateAutoSpin<T> : SlotMachineStateBase<T> where T : SlotMachine
{
    public SlotMachineStateAutoSpin(T inSM, string name) : base(name)
    {
        CurSlotMachine = inSM;
    }

    protected bool bStopAutoSpin;

    public override void Init()
    {
        Debug.Log("AutoSpin Init");
        CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
        bStopAutoSpin = false;
        IsSpinButtonPressed = false;
        CurSlotMachine.DoSpin();
    }

    public override void OnSpinButtonReleased()
    {
        if (IsSpinButtonPressed)
        {
            StopAutoSpin();
            IsSpinButtonPressed = false;
        }
    }

    /// <summary>
    /// The spin under way still ends; the stop is taken at its end.
    /// </summary>
    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin");
        bStopAutoSpin = true;
    }

    /// <summary>
    /// A pending respin goes first: after a stop request it plays as a single "Respin", which
    /// returns to "Idle"; otherwise "AutoRespin" decides whether auto spin resumes.
    /// </summary>
    public override void OnSpinEnd()
    {
        if (CurSlotMachine.bNeedRespin)
        {
            CurSlotMachine.GoToState(bStopAutoSpin ? "Respin" : "AutoRespin");
        }
        else if (bStopAutoSpin)
        {
            CurSlotMachine.GoToState("Idle");
        }
        else
        {
            CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
            CurSlotMachine.InitIdle();
            CurSlotMachine.DoSpin();
        }
    }
}
