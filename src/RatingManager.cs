using UnityEngine;

/// <summary>
/// The pop-up that asks the player to rate the game. Only opening it is here so far.
/// </summary>
public class RatingManager : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }
}
