// The host's part of the WolfRun level: the machine with its tile and pay-row prefabs, the reel panel's corners, sounds, labels, buttons, win effects and the info panel that holds the pay table, as its scene wires them.
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        /// <summary>WolfRun plays on its own money and pay table, without the server.</summary>
        private static void BuildWolfRun(Transform canvas)
        {
            var machine = Ui.Add<WolfRun>("WolfRun", canvas);

            // Prefabs stay active, as a prefab asset is, so their clones are too.
            Transform prefabs = Ui.Node("Prefabs", canvas).transform;
            var tile = Ui.Add<Tile>("Tile", prefabs);
            tile.sprites = new Sprite[PayData.table.GetLength(0)];
            for (int i = 0; i < tile.sprites.Length; i++) tile.sprites[i] = Sprite.Blank("WolfRunSymbol" + i);
            tile.shape = tile.gameObject.AddComponent<SpriteRenderer>();
            tile.choice = Ui.Add<SpriteRenderer>("Choice", tile.transform);
            tile.choice.gameObject.SetActive(false);
            machine.cellItemPrefab = tile.gameObject;
            var payItem = Ui.Add<PayItem>("PayItem", prefabs);
            payItem.sprite = Ui.Picture("Icon", payItem.transform);
            machine.payItemPrefab = payItem.gameObject;

            // The reels lie in the XZ plane between these corners: 5 reels of 4 visible rows.
            machine.PanelLeftTop = Ui.Node("PanelLeftTop", canvas).transform;
            machine.PanelLeftTop.localPosition = new Vector3(-5f, 0f, 2f);
            machine.PanelRightBottom = Ui.Node("PanelRightBottom", canvas).transform;
            machine.PanelRightBottom.localPosition = new Vector3(5f, 0f, -2f);

            machine.spinSound = Ui.Sound("SpinSound", machine.transform);
            machine.stopSound = Ui.Sound("StopSound", machine.transform);
            machine.cashSound = Ui.Sound("CashSound", machine.transform);

            machine.moneyLabel = Ui.Label("Money", canvas);
            machine.betLabel = Ui.Label("Bet", canvas);
            machine.winLabel = Ui.Label("Win", canvas);
            machine.WinMoneyText = Ui.Label("WinMoney", canvas);

            machine.winBox = Ui.Add<CoinDrop>("WinBox", canvas);
            machine.winBox.motion = Ui.Node("WinBoxMotion", machine.winBox.transform, false);
            machine.coinDrop = Ui.Add<CoinDrop>("CoinDrop", canvas);
            machine.coinDrop.motion = Ui.Node("Coins", machine.coinDrop.transform, false);

            Ui.Press("SpinButton", canvas, machine.DoSpin);
            Ui.Press("AutoButton", canvas, machine.ToggleAuto);
            machine.BetUpButton = Ui.Press("BetUpButton", canvas, machine.PlusBet);
            machine.BetDownButton = Ui.Press("BetDownButton", canvas, machine.MinusBet);
            Ui.Press("PayTableButton", canvas, machine.ReadyPayTable);

            // Inactive in the scene; WolfRun activates it and moves it in and out of view.
            Transform infoPanel = Ui.Node("InfoPanel", canvas, false).transform;
            Ui.Add<PayTable>("PayTable", infoPanel);
            Ui.Press("ClosePayTableButton", infoPanel, machine.ClosePayTable);
        }
    }
}
