// The host's part of the RapidFireSevens level: the machine's script with its tile prefab and what every machine's scene holds (SlotLevel), the bonus fire on the tiles and the free-spin pieces.
using TMPro;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildRapidFireSevens(Transform canvas)
        {
            RapidFireSevens machine = SlotLevel.Build<RapidFireSevens, SlotTile_RapidFireSevens>(canvas, "RapidFireSevens", 12);
            Transform tile = machine.cellItemPrefab.transform;
            tile.GetComponent<SlotTile_RapidFireSevens>().BonusEffects = SlotLevel.Animators("BonusFire", tile, 1)[0];
            machine.FreespinTipPanel = Ui.Node("FreespinTip", canvas, false);
            machine.FreespinWinCoinBurst = Ui.Node("FreespinWinCoinBurst", canvas, false);
            machine.FreespinBG = Ui.Picture("FreespinBG", canvas);
            machine.FreespinBG.gameObject.SetActive(false);
            machine.BreathLights = new[] { Ui.Picture("BreathLight1", canvas), Ui.Picture("BreathLight2", canvas) };
            machine.FreespinMsgTextPro = Ui.Add<TextMeshProUGUI>("FreespinMsg", canvas);
            machine.FreespinMsgTextPro.gameObject.SetActive(false);
        }
    }
}
