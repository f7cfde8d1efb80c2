// The host's part of the DavinciDiamond level: the machine's script, its tile prefab and the free-spin pieces of its scene; the rest is what every machine's scene holds (SlotLevel).
using TMPro;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        /// <summary>
        /// The lobby enters the level by the slot's code, "DavinciDiamond"; its twenty lines take the
        /// total bet. A tile bounces when it lands (TileAnimation) and plays one effect per symbol
        /// when it is won away (ItemEffects).
        /// </summary>
        private static void BuildDavinciDiamond(Transform canvas)
        {
            DavinciDiamond machine = SlotLevel.Build<DavinciDiamond, SlotTile_Davinci>(canvas, "DavinciDiamond", 10);
            machine.lineCount = 20;
            var tile = machine.cellItemPrefab.GetComponent<SlotTile_Davinci>();
            tile.TileAnimation = tile.gameObject.AddComponent<Animation>();
            tile.ItemEffects = SlotLevel.Animators("CancelEffect", tile.transform, 10);

            machine.FreespinCountGroup = Ui.Node("FreespinCountGroup", canvas, false);
            machine.FreespinCount = Ui.Label("FreespinCount", machine.FreespinCountGroup.transform);
            machine.FreespinMsgTextPro = Ui.Add<TextMeshProUGUI>("FreespinMessage", canvas);
            machine.FreespinMsgTextPro.gameObject.SetActive(false);
            machine.FreespinBG = Ui.Picture("FreespinBackground", canvas);
            machine.FreespinBG.gameObject.SetActive(false);
            machine.LineColorGradient = new Gradient();
        }
    }
}
