using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;

/// <summary>
/// The bonus wheel offered after a big win: the win times one of the wheel's multipliers, for the
/// price of the economy's big win wheel. The win it is offered for is kept.
/// </summary>
public class BigWinWheelManager : MonoBehaviour
{
    [HideInInspector]
    public long WinChips;

    /// <summary>
    /// Its children are the wheel's slices, in the order of the economy's wheel.
    /// </summary>
    public GameObject LuckyWheelRoll;
    public Text WinChipText;
    public Text PriceText;

    public void Open(long winChips)
    {
        WinChips = winChips;
        LuckyWheel data = EconomyController.Instance.Economy.bigWinWheel;
        for (int i = 0; i < LuckyWheelRoll.transform.childCount && i < data.wheel.Count; i++)
        {
            LuckyWheelItem item = LuckyWheelRoll.transform.GetChild(i).GetComponent<LuckyWheelItem>();
            item.SetMultiplierText(data.wheel[i].multiplier, item.MultiplierText.fontSize);
        }
        WinChipText.text = winChips.ToString("#,##0") + " x ?";
        PriceText.text = "$" + data.pricing.price;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
