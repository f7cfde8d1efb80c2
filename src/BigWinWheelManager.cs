using UnityEngine;

/// <summary>
/// The bonus wheel offered after a big win. Only opening it is here so far; the win it is offered
/// for is kept.
/// </summary>
public class BigWinWheelManager : MonoBehaviour
{
    [HideInInspector]
    public long WinChips;

    public void Open(long winChips)
    {
        WinChips = winChips;
        gameObject.SetActive(true);
    }
}
