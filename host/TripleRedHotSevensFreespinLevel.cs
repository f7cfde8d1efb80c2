// The host's part of the TripleRedHotSevensFreespin level: the machine's script with its tile prefab and what every machine's scene holds (SlotLevel), the free-spin canvas it looks up by name and the multiplier art.
using TMPro;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildTripleRedHotSevensFreespin(Transform canvas)
        {
            Transform freespin = Ui.Node("FreespinCanvas", canvas).transform;
            Ui.Add<TextMeshProUGUI>("FreespinMsg", freespin).gameObject.SetActive(false);
            Ui.Label("FreespinCount", Ui.Node("FreespinCountBG", freespin, false).transform);

            var machine = SlotLevel.Build<TripleRedHotSevensFreespin, SlotTile_TripleRedHotSevensFreespin>(canvas, "TripleRedHotSevensFreespin", 7);
            machine.BuyCreditButton = Ui.Press("BuyCreditButton", canvas);
            machine.FreespinBG = Ui.Picture("FreespinBG", canvas);
            machine.FreespinBG.gameObject.SetActive(false);
            machine.BreathLights = new[] { Ui.Picture("BreathLight1", canvas), Ui.Picture("BreathLight2", canvas) };
            machine.FreespinMultiBG = Ui.Picture("FreespinMultiBG", canvas);
            machine.FreespinMultiBG.gameObject.SetActive(false);
            machine.FreespinMultiImage = Ui.Picture("FreespinMulti", machine.FreespinMultiBG.transform);
            machine.FreespinMultiSprites = SlotLevel.Sprites("FreespinMulti", 4);   // 2x to 5x
            machine.FreespinMultiColors = new[] { Color.green, Color.blue, Color.magenta, Color.red };
        }
    }
}
