using UnityEngine;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;

/// <summary>
/// The pop-up that asks the player to rate the game. UserController.CanRateApp decides when it
/// may be opened; the answer is kept so that it decides the same after a restart.
/// </summary>
public class RatingManager : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The rate button: opens the store's page of the game; not asked again for this build.
    /// </summary>
    public void Rate()
    {
        Application.OpenURL(EconomyController.Instance.GetPromote().rateUrl);
        UserController.Instance.RateAppComplete();
        Close();
    }

    /// <summary>
    /// The cancel button: not asked again for 24 days.
    /// </summary>
    public void Cancel()
    {
        UserController.Instance.CancelRate();
        Close();
    }

    private void Close()
    {
        Storage.Instance.Persist();
        gameObject.SetActive(false);
    }
}
