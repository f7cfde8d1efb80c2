using UnityEngine;

/// <summary>
/// Auto state that plays a respin on entry and then picks the next state: more respins, auto spin,
/// or "Idle" when a stop was asked for. The spin button acts as in auto spin.
/// </summary>
public class SlotMachineStateAutoRespin<T> : SlotMachineStateAutoSpin<T> where T : SlotMachine
{
    public SlotMachineStateAutoRespin(T inSM, string name) : base(inSM, name)
    {
    }

    /// <summary>
    /// Entering again for the next respin keeps a stop asked for during the last one.
    /// </summary>
    public override void Init()
    {
        Debug.Log("AutoRespin Init");
        CurSlotMachine.DoRespinRoll();
    }

    /// <summary>
    /// Further respins loop back into this state before the stop request is checked; the request is
    /// used up when the state is left.
    /// </summary>
    public override void OnSpinEnd()
    {
        if (CurSlotMachine.bNeedRespin)
        {
            CurSlotMachine.GoToState("AutoRespin");
        }
        else if (bStopAutoSpin)
        {
            bStopAutoSpin = false;
            CurSlotMachine.GoToState("Idle");
        }
        else
        {
            CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
            CurSlotMachine.InitIdle();
            CurSlotMachine.GoToState("AutoSpin");
        }
    }
}
