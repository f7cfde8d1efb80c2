// The host's part of the lobby's purchase bonus wheel: the store manager of the first level (selling the big-win wheel's good too), the wheel with the fields its scene wires, and the lobby's button that opens it.
using System;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.SceneScripts.Lobby;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Game
    {
        /// <summary>The offer the lobby's wheel button opens: the store's good, the chips it buys, its price and vip points.</summary>
        public const string PbwBundleId = "Wheel_1999";
        public const long PbwWinChips = 260000;
        public const float PbwPrice = 19.99f;
        public const long PbwVipPoint = 20;

        private static void BuildPurchaseManager(Transform unused)
        {
            Ui.Root("PurchaseManager", t =>
            {
                var store = t.gameObject.AddComponent<PurchaseManager>();
                store.ConsumableProductIds = new[] { "Wheel_499", "Wheel_999", "Wheel_1999", "Wheel_4999", "Wheel_9999", "BigWin_499" };
            });
        }

        private static void BuildLobbyWheel(Transform canvas)
        {
            GameObject mask = Ui.Picture("PbwMask", canvas).gameObject;
            mask.SetActive(false);
            var wheel = Ui.Add<PbwWheelManager>("PbwWheel", canvas);
            Transform w = wheel.transform;
            wheel.Mask = mask;
            wheel.PbwWheelWindow = Ui.Picture("PbwWheelWindow", w).gameObject;
            wheel.LuckyWheelRoll = WheelSlices(w);
            wheel.EdgeCenter = Ui.Node("EdgeCenter", w);
            wheel.EdgeLight = Ui.Picture("EdgeLight", wheel.EdgeCenter.transform).gameObject.AddComponent<ImageAnimator>();
            wheel.EdgeLight.sprites = new[] { Sprite.Blank("EdgeLight1"), Sprite.Blank("EdgeLight2") };
            wheel.EdgeLight.framesPerSecond = 10f;
            wheel.EdgeLight.gameObject.SetActive(false);
            wheel.PriceText = Ui.Add<TextMeshProUGUI>("PbwPrice", w);
            wheel.WinChipText = Ui.Add<TextMeshProUGUI>("PbwWinChips", w);
            wheel.VipPointText = Ui.Add<TextMeshProUGUI>("PbwVipPoint", w);
            wheel.CreditText = Ui.Add<TextMeshProUGUI>("PbwMaxMultiplier", w);
            wheel.Spin = Ui.Press("PbwSpinButton", w, wheel.BuyBundle);
            Ui.Press("PbwCloseButton", w, wheel.Close);
            wheel.purchasePopup = Ui.Node("PbwPurchasePopup", w, false);
            wheel.purchaseText = Ui.Label("PbwPurchaseChips", wheel.purchasePopup.transform);
            wheel.FallDownCoinEffect = Ui.Add<FallDownImageEffect>("FallDownCoins", w);
            wheel.FallDownCoinEffect.FallObjPreb = Ui.Picture("Coin", wheel.FallDownCoinEffect.transform).gameObject;
            wheel.FallDownCoinEffect.FallObjPreb.SetActive(false);
            wheel.FallDownCoinEffect.gameObject.SetActive(false);
            wheel.WheelTickAC = Ui.Clip("WheelTick", 7f);
            wheel.WheelCheerAC = Ui.Clip("WheelCheer", 3f);
            wheel.gameObject.SetActive(false);
            Ui.Press("PbwWheelButton", canvas, () => wheel.Open(PbwBundleId, PbwWinChips, PbwPrice, PbwVipPoint));
        }

        /// <summary>A wheel's ten slices, each a LuckyWheelItem whose text shows its multiplier.</summary>
        public static GameObject WheelSlices(Transform parent)
        {
            GameObject roll = Ui.Node("LuckyWheelRoll", parent);
            for (int i = 1; i <= 10; i++)
            {
                var item = Ui.Add<LuckyWheelItem>("Slice" + i, roll.transform);
                item.MultiplierText = item.gameObject.AddComponent<Text>();
            }
            return roll;
        }

        /// <summary>Touches the button of that name on screen, as the player does; says so when it is not there. Returns whether it was there.</summary>
        public static bool Touch(string name)
        {
            GameObject button = GameObject.Find(name);
            if (button == null || !OnScreen(button.transform)) Console.WriteLine(name + " is not on screen");
            else button.GetComponent<Button>().Press();
            return button != null && OnScreen(button.transform);
        }
    }
}
