// The host's part of the persistent player bar: PlayerDataManager with the texts, bar and pop-up panels its prefab holds.
using Assets.Casino.Scripts.Global;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        /// <summary>
        /// Runs once, from BuildInit through InitExtras, which passes null; the bar gets a root of
        /// its own instead of a parent, so the parameter is never read.
        /// </summary>
        private static void BuildPlayerBar(Transform unused)
        {
            Ui.Root("PlayerBarCanvas", t =>
            {
                var bar = t.gameObject.AddComponent<PlayerDataManager>();
                bar.chipsText = Ui.Label("Chips", t);
                bar.levelText = Ui.Label("Level", t);
                bar.levelBar = Ui.Picture("LevelBar", t);
                bar.homeButton = Ui.Press("HomeButton", t, Home);
                // The level-up window and purchase popup are made with false, like the other
                // panels here that start hidden, and their labels sit under them so each shows
                // with its panel.
                bar.levelUpWindow = Ui.Node("LevelUpWindow", t, false);
                bar.levelUpLevelText = Ui.Label("LevelUpLevel", bar.levelUpWindow.transform);
                bar.levelUpBonusText = Ui.Label("LevelUpBonus", bar.levelUpWindow.transform);
                bar.purchasePopup = Ui.Node("PurchasePopup", t, false);
                bar.purchasePopupText = Ui.Label("PurchaseChips", bar.purchasePopup.transform);
                // Each popup is added, given its message and buttons, and only then deactivated,
                // so it starts closed with its children already in place.
                bar.ratingManager = Ui.Add<RatingManager>("RatingPopup", t);
                Ui.Label("RatingMessage", bar.ratingManager.transform, "Enjoying the game? Please rate us!");
                Ui.Press("RateButton", bar.ratingManager.transform, bar.ratingManager.Rate);
                Ui.Press("CancelRateButton", bar.ratingManager.transform, bar.ratingManager.Cancel);
                bar.ratingManager.gameObject.SetActive(false);
                bar.bigWinWheelManager = Ui.Add<BigWinWheelManager>("BigWinWheelPopup", t);
                // Ten LuckyWheelItem slices, built by the same helper as the lobby's purchase
                // bonus wheel.
                bar.bigWinWheelManager.LuckyWheelRoll = WheelSlices(bar.bigWinWheelManager.transform);
                bar.bigWinWheelManager.WinChipText = Ui.Label("BigWinWheelChips", bar.bigWinWheelManager.transform);
                bar.bigWinWheelManager.PriceText = Ui.Label("BigWinWheelPrice", bar.bigWinWheelManager.transform);
                Ui.Press("BigWinWheelBuyButton", bar.bigWinWheelManager.transform, bar.bigWinWheelManager.BuyBundle);
                Ui.Press("BigWinWheelCloseButton", bar.bigWinWheelManager.transform, bar.bigWinWheelManager.Close);
                bar.bigWinWheelManager.gameObject.SetActive(false);
                bar.outOfCreditManager = Ui.Add<OutOfCreditManager>("OutOfCreditPopup", t);
                Ui.Label("OutOfCreditMessage", bar.outOfCreditManager.transform, "Not enough chips for this bet");
                Ui.Press("OutOfCreditCloseButton", bar.outOfCreditManager.transform, bar.outOfCreditManager.Close);
                bar.outOfCreditManager.gameObject.SetActive(false);
            });
        }

        /// <summary>The player bar's home button: auto spin stops and the player goes back to the lobby, as Escape does.</summary>
        private static void Home()
        {
            // Auto spin is stopped before the lobby is entered, so it is not still running when
            // the scene changes.
            SceneManager.Instance.StopAutoSpin();
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }
}
