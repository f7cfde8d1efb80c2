/// <summary>
/// What the spin button tells a slot machine state: the press and the release, one call each.
/// </summary>
public interface ISlotMachineUI
{
    void OnSpinButtonPressed();
    void OnSpinButtonReleased();
}
