using UnityEngine;

/// <summary>
/// The pop-up shown when the player's chips do not cover the bet. Only opening it is here so far.
/// </summary>
public class OutOfCreditManager : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }
}
