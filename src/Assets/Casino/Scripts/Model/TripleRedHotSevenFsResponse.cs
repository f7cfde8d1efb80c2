using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// Triple Red Hot Sevens free-spin reply: the paid first spin and the free spins it won, played
    /// in order; fchips is the whole reply's win, free spins included.
    /// </summary>
    public class TripleRedHotSevenFsResponse
    {
        public TripleRedHotSevenFsResponse()
        {
        }
        public TripleRedHotSevenFsSpin firstSpin { set; get; }
        public List<TripleRedHotSevenFsSpin> freeSpins { set; get; }
        public long fchips { set; get; }
        public long cost { set; get; }
    }
}
