// The host's part of the DoubleDiamond level: the machine's script with its tile prefab and what every machine's scene holds (SlotLevel); nothing beyond.
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildDoubleDiamond(Transform canvas)
        {
            SlotLevel.Build<DoubleDiamond, SlotTile>(canvas, "DoubleDiamond", 7);
        }
    }
}
