/*
 * Reply holding a firstSpin and a list of freeSpins, each a RapidFireSevensResult, with fchips,
 * odd, cost, a progressive win flag and progressivePrize.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class RapidFireSevensResponse
    {
        public RapidFireSevensResponse()
        {
        }
        public RapidFireSevensResult firstSpin { set; get; }
        public List<RapidFireSevensResult> freeSpins { set; get; }
        public int fchips { set; get; }
        public int odd { set; get; }
        public long cost { set; get; }
        public bool winProgressive { set; get; }
        public long progressivePrize { set; get; }
    }
}
