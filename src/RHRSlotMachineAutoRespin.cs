/*
 * State for respins played during auto spin. Entering the state plays one respin through
 * DoRespinRoll, and a spin-button press followed by a release requests a stop. At the end of a
 * spin the state returns to AutoRespin while respins remain. Otherwise a pending stop sends the
 * machine to Idle and clears the request, and without one auto spin resumes.
 */
using UnityEngine;

public class RHRSlotMachineAutoRespin : SlotMachineStateBase<RedHotRespin>
{
    public RHRSlotMachineAutoRespin(RedHotRespin inRHR, string name) : base(name)
    {
        CurSlotMachine = inRHR;
    }

    public override void Init()
    {
        Debug.Log("RHRAutoRespin Init");
        // Each entry into this state starts one respin.
        CurSlotMachine.DoRespinRoll();
    }

    public override void Update(float deltaTime)
    {

    }

    public override void Exit()
    {

    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("RHRAutoRespin SpinButtonPressed");
        // Only records the press; the stop is requested on release, so a release without a press
        // seen here does nothing.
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
        Debug.Log("Stop Auto Respin");
        bStopAutoSpin = true;
    }

    public override void OnSpinEnd()
    {
        Debug.Log("Auto Respin End");
       
        if (CurSlotMachine.bNeedRespin)
        {
            // Respins still remain, so the machine goes back to AutoRespin for the next one.
            CurSlotMachine.GoToState("AutoRespin");
        }
        else
        {
            if (bStopAutoSpin)
            {
                // Cleared before leaving, so a later auto respin does not stop at once.
                bStopAutoSpin = false;
                CurSlotMachine.GoToState("Idle");
            }
            else
            {
                // No stop request: the button is set back to auto spin and the machine returns to
                // AutoSpin.
                CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_AUTOSPIN);
                CurSlotMachine.InitIdle();
                CurSlotMachine.GoToState("AutoSpin");
            }
        }
    }

    /// <summary>
    /// Static, so a stop request is shared by every instance; it is used up on the return to Idle.
    /// </summary>
    public static bool bStopAutoSpin =false;
}
