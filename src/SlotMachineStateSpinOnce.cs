using UnityEngine;

/**
 * State that spins once when the animation is active and we press the spin button
 */ 
public class SlotMachineStateSpinOnce<T> : SlotMachineStateBase<T> where T : SlotMachine { 
	public SlotMachineStateSpinOnce(T inSM, string name) : base(name) {
		CurSlotMachine = inSM;
	}
	
	/**
	 * Override to do any class-specific initialization when we enter the state
	 */ 
	public override void Init() {
		// Entering the state starts a spin at once.
		CurSlotMachine.DoSpin();
	}
	
	/**
	 * Override to do class-specific updates
	 */ 
	public override void Update(float deltaTime) {
	}
	
	/**
	 * Override to do any class-specific cleanup when we leave the state
	 */ 
	public override void Exit() {
	}

	/**
	 * Override to start the spin when the Spin button is pressed
	 */ 
	public override void OnSpinButtonPressed() {
		Debug.Log("SlotMachineStateSpinOnce SpinButtonPressed");
		IsSpinButtonPressed = true;
	}

	/**
	 * Override to start the spin when the Spin button is released
	 */ 
	public override void OnSpinButtonReleased() {
		// A release only spins if a press was seen in this state, so a release carried over from
		// before entry does nothing; clearing the flag makes one press give one spin.
		if(IsSpinButtonPressed) {
			CurSlotMachine.DoSpin();
			IsSpinButtonPressed = false;
		}
	}
	
	/**
	 * Override to handle the slotmachine's spin end notification
	 */ 
	public override void OnSpinEnd() {
		// Every spin end returns to "Idle".
		CurSlotMachine.GoToState("Idle");
	}

	/**
	 * Override to stop the autospin
	 */ 
	public override void StopAutoSpin() {
		Debug.Log("Stop Auto Spin (SpinOnce)");
	}
}
