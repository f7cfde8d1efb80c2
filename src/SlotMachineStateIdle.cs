using UnityEngine;

/// <summary>
/// Normal state: a tap spins once, holding past HoldToAutoSpinTime starts auto spin.
/// </summary>
public class SlotMachineStateIdle<T> : SlotMachineStateBase<T> where T : SlotMachine
{
    public SlotMachineStateIdle(T inSM, string name) : base(name)
    {
        CurSlotMachine = inSM;
        // Hold time is read once here, so later changes on the machine are not seen.
        fHoldToAutoSpinTime = CurSlotMachine.HoldToAutoSpinTime;
    }

    private float fCurHoldSpinButtonTime = 0f;
    private float fHoldToAutoSpinTime = 0f;

    public override void Init()
    {
        Debug.Log("Idle Init");
        fCurHoldSpinButtonTime = 0;
        IsSpinButtonPressed = false;
        CurSlotMachine.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_NORMAL);
        CurSlotMachine.InitIdle();
    }

    /// <summary>
    /// The hold is timed from the machine's button flag, so a press that began before this state
    /// was entered counts too.
    /// </summary>
    public override void Update(float deltaTime)
    {
        if (CurSlotMachine.bSpinButtonPressed)
        {
            fCurHoldSpinButtonTime += deltaTime;
            if (fCurHoldSpinButtonTime > fHoldToAutoSpinTime)
            {
                fCurHoldSpinButtonTime = 0;
                CurSlotMachine.GoToState("AutoSpin");
            }
        }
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

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin (Idle)");
    }
}
