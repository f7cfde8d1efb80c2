// The host's part of the FiveXSliding level: the machine's script with its sliding tile prefab and what every machine's scene holds (SlotLevel).
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildFiveXSliding(Transform canvas)
        {
            SlotLevel.Build<FiveXSliding, SlotTile_FiveXSliding>(canvas, "FiveXSliding", 10);
        }
    }
}
