using UnityEngine;

/// <summary>
/// The pop-up shown when the player's chips do not cover the bet; the machine has already stopped
/// auto-spin, and the player closes it to lower the bet.
/// </summary>
public class OutOfCreditManager : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
