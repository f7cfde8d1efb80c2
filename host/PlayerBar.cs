// The host's part of the persistent player bar: PlayerDataManager with the texts, bar and pop-up panels its prefab holds.
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildPlayerBar(Transform unused)
        {
            Ui.Root("PlayerBarCanvas", t =>
            {
                var bar = t.gameObject.AddComponent<PlayerDataManager>();
                bar.chipsText = Ui.Label("Chips", t);
                bar.levelText = Ui.Label("Level", t);
                bar.levelBar = Ui.Picture("LevelBar", t);
                bar.homeButton = Ui.Press("HomeButton", t);
                bar.levelUpWindow = Ui.Node("LevelUpWindow", t, false);
                bar.levelUpLevelText = Ui.Label("LevelUpLevel", bar.levelUpWindow.transform);
                bar.levelUpBonusText = Ui.Label("LevelUpBonus", bar.levelUpWindow.transform);
                bar.purchasePopup = Ui.Node("PurchasePopup", t, false);
                bar.purchasePopupText = Ui.Label("PurchaseChips", bar.purchasePopup.transform);
                bar.ratingManager = Ui.Add<RatingManager>("RatingPopup", t);
                bar.ratingManager.gameObject.SetActive(false);
                bar.bigWinWheelManager = Ui.Add<BigWinWheelManager>("BigWinWheelPopup", t);
                bar.bigWinWheelManager.gameObject.SetActive(false);
                bar.outOfCreditManager = Ui.Add<OutOfCreditManager>("OutOfCreditPopup", t);
                bar.outOfCreditManager.gameObject.SetActive(false);
            });
        }
    }
}
