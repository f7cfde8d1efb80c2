// The host's part of the slot machine levels: each machine's script with its tile prefab and the fields its scene would wire.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        /// <summary>The slot machines the lobby offers, by level name, with their level builders.</summary>
        public static readonly Dictionary<string, Action<Transform>> Machines = new Dictionary<string, Action<Transform>>
        {
            { "DoubleDiamond", BuildDoubleDiamond },
            { "RedHotRespin", BuildRedHotRespin },
            { "FiveXSliding", BuildFiveXSliding },
            { "RapidFireSevens", BuildRapidFireSevens },
            { "TripleRedHotSevensFreespin", BuildTripleRedHotSevensFreespin },
            { "DavinciDiamond", BuildDavinciDiamond },
            { "QuickHit", BuildQuickHit },
            { "WolfRun", BuildWolfRun },
            { "LightningLink", BuildLightningLink },
            { "LightningLink2", BuildLightningLink2 },
        };
    }
}
