using UnityEngine;

public class RHRSlotMachineSpinOnce : SlotMachineStateBase<RedHotRespin> {

    public RHRSlotMachineSpinOnce(RedHotRespin inRHR, string name) : base(name)
    {
        CurSlotMachine = inRHR;
    }

    public override void Init()
    {
        // The reels start on entry; no button press is needed for the first spin.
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

    public override void OnSpinEnd()
    {
        // Goes to "Respin" after every spin, whatever the result; that state decides whether a
        // respin follows or play returns to "Idle".
        CurSlotMachine.GoToState("Respin");
    }

    public override void StopAutoSpin()
    {
        Debug.Log("Stop Auto Spin (SpinOnce)");
    }
}
