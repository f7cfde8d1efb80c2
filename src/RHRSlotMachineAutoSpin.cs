/*
 * State for auto spin. Init puts the button in auto mode, clears the stop request and press flag,
 * and spins. A press followed by a release sets a stop request. When a spin ends, a pending respin
 * goes to "Respin" after a stop or to "AutoRespin" otherwise. Without a respin, a stop goes to
 * Idle and anything else spins again in place.
 */
using UnityEngine;

public class RHRSlotMachineAutoSpin : SlotMachineStateBase<RedHotRespin>
{
    public RHRSlotMachineAutoSpin(RedHotRespin inRHR, string name) : base(name)
    {
        CurSlotMachine = inRHR;
    }
    /// <summary>
    /// Instance flag, separate from the static flag of the same name in RHRSlotMachineAutoRespin.
    /// </summary>
    bool bStopAutoSpin;
    public override void Init()
    {
        Debug.Log("RHRAutoSpin Init");
        CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
        // Each entry into this state starts without a stop request or a recorded press.
        bStopAutoSpin = false;
        IsSpinButtonPressed = false;
        CurSlotMachine.DoSpin();
    }

    public override void Update(float deltaTime)
    {

    }

    public override void Exit()
    {

    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("RHRAutoSpin SpinButtonPressed");
        IsSpinButtonPressed = true;
    }
    public override void OnSpinButtonReleased()
    {
        if (IsSpinButtonPressed)
        {
            StopAutoSpin();
        }
    }

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin");
        bStopAutoSpin = true;
    }

    public override void OnSpinEnd()
    {
        Debug.Log("Auto Spin End -> move to AutoRespin");
        // Respins take priority over auto spin: after a stop they play in "Respin", which ends in
        // Idle; otherwise in "AutoRespin", which goes on with auto spin.
        if (CurSlotMachine.bNeedRespin)
        {
            CurSlotMachine.GoToState(bStopAutoSpin ? "Respin" : "AutoRespin");
        }
        else
        {
            if (bStopAutoSpin)
            {
                CurSlotMachine.GoToState("Idle");
            }
            else
            {
                // Spins again without leaving the state, so Init does not run again and a stop
                // request set during this spin is still seen.
                CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
                CurSlotMachine.InitIdle();
                CurSlotMachine.DoSpin();
            }
        }
    }
}
