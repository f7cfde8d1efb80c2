/*
 * Idle state. While the machine reports the spin button held, Update adds frame time. When the
 * total passes HoldToAutoSpinTime it switches to AutoSpin. A release after a press seen in this
 * state starts a single spin instead. Init resets the hold timer and press flag and returns the
 * machine to its idle setup.
 */
using UnityEngine;

public class RHRSlotMachineIdle : SlotMachineStateBase<RedHotRespin>
{
    public RHRSlotMachineIdle(RedHotRespin inRHR, string name) : base(name)
    {
        CurSlotMachine = inRHR;
        // The threshold is copied once here, so later changes to HoldToAutoSpinTime on the machine
        // are not picked up.
        fHoldToAutoSpinTime = CurSlotMachine.HoldToAutoSpinTime;
    }

    /// <summary>
    /// Seconds the spin button has been held in this state.
    /// </summary>
    private float fCurHoldSpinButtonTime = 0f;
    private float fHoldToAutoSpinTime = 0f;

    public override void Init()
    {
        Debug.Log("RHRIdle Init");
        fCurHoldSpinButtonTime = 0;
        IsSpinButtonPressed = false;
        CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_NORMAL);
        CurSlotMachine.InitIdle();
    }

    public override void Update(float deltaTime)
    {
        // Reads the machine's own pressed flag, not this state's IsSpinButtonPressed.
        if (CurSlotMachine.bSpinButtonPressed)
        {
            // Uses Time.deltaTime rather than the deltaTime parameter.
            fCurHoldSpinButtonTime += Time.deltaTime;
            // Strictly greater: with a 1.0 s threshold at about 0.0167 s per frame, the switch
            // happens on the first frame whose total passes 1.0 s.
            if (fCurHoldSpinButtonTime > fHoldToAutoSpinTime)
            {
                fCurHoldSpinButtonTime = 0;
                CurSlotMachine.GoToState("AutoSpin");
            }
        }
    }

    public override void Exit()
    {

    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("DDIdle SpinButtonPressed");
        IsSpinButtonPressed = true;
    }
    /// <summary>
    /// Release ends the hold's timing and spins once only if the press was seen in this state.
    /// </summary>
    public override void OnSpinButtonReleased()
    {
        fCurHoldSpinButtonTime = 0;
        if (IsSpinButtonPressed)
        {
            CurSlotMachine.GoToState("SpinOnce");
            IsSpinButtonPressed = false;
        }
    }

    public override void OnSpinEnd()
    {

    }

    public override void StopAutoSpin()
    {
        // In Idle there is no auto spin to stop, so this only logs.
        Debug.Log("Stop Auto Spin (Idle)");
    }
}
