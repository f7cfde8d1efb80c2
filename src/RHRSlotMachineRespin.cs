using UnityEngine;

/// <summary>
/// Entered after a single spin; rolls a respin on entry instead of waiting for the spin button.
/// </summary>
public class RHRSlotMachineRespin : SlotMachineStateBase<RedHotRespin> {

    public RHRSlotMachineRespin(RedHotRespin inRHR, string name) : base(name)
    {
        CurSlotMachine = inRHR;
    }

    public override void Init()
    {
        Debug.Log("RHRRespin Init");
        CurSlotMachine.DoRespinRoll();
    }

    public override void Update(float deltaTime)
    {
    }

    public override void Exit()
    {
    }

    public override void OnSpinEnd()
    {
        // Every spin end either stays in "Respin" or returns to "Idle", so respins continue as
        // long as bNeedRespin is true.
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
        Debug.Log("Stop Auto Spin (SpinOnce)");
    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("DDSpinOnce SpinButtonPressed");
        IsSpinButtonPressed = true;
    }

    // Called whenever the spin button is released. This triggers the
    // reels to spin. We reset IsSpinButtonPressed whether or not we spin
    // the reels because the reels may currenty be spinning which would prevent
    // us from spinning them again.
    public override void OnSpinButtonReleased()
    {
        if (IsSpinButtonPressed)
        {
            CurSlotMachine.DoSpin();
            IsSpinButtonPressed = false;
        }
    }
}
