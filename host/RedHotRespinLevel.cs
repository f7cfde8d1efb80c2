// The host's part of the RedHotRespin level: the machine's script with its respin tile prefab and what every machine's scene holds (SlotLevel), and its effects camera.
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildRedHotRespin(Transform canvas)
        {
            RedHotRespin machine = SlotLevel.Build<RedHotRespin, SlotTile_Respin>(canvas, "RedHotRespin", 7);
            machine.FXCamera = Ui.Node("FXCamera", canvas).transform;
        }
    }
}
