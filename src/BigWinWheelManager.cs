using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;

/// <summary>
/// The bonus wheel offered after a big win: the win times one of the wheel's multipliers, for the
/// price of the economy's big win wheel. The win it is offered for is kept; a paid purchase's
/// result spins the wheel to the server's slice and counts the chips up in the player bar.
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

    public void BuyBundle()
    {
        if (PomeloConnector.Instance.IsConnected())
        {
            WinChipText.text = WinChips.ToString("#,##0") + " x ?";
            PurchaseManager.Instance.BuyConsumable(EconomyController.Instance.Economy.bigWinWheel.pricing.goodId);
        }
        else
        {
            MessageboxManager.Instance.ShowNetworkError("Waiting for network ...");
        }
    }

    public void SpinWheel(LuckyWheelResult result)
    {
        // Slice ids are 1-based; six full turns, then 36 degrees per slice index, as the lobby's wheel.
        int hitIndex = result.slice.id - 1;
        Debug.Log("Hit Index is:" + hitIndex);
        LuckyWheelRoll.transform.DORotate(new Vector3(0f, 0f, -360 * 6 - 36 * hitIndex), 6f + 0.5f * hitIndex, RotateMode.FastBeyond360).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            WinChipText.text = WinChips.ToString("#,##0") + " x " + result.slice.multiplier;
            float updateCostTime = 5f;
            PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, updateCostTime, true);
            PlayerDataManager.Instance.DisplayPurchasePopup(result.chips, updateCostTime);
        });
    }
}
