/*
 * Result of one slot spin: a symbol matrix of string rows, line wins, scatter wins and chip
 * totals. FiveXSlidingSpin and RapidFireSevensResult extend it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class DDSpinResult
    {
        public DDSpinResult()
        {
        }
        public List<List<string>> matrix { set; get; }
        public List<Win> wins { set; get; }
        public long chips { set; get; }
        public long fchips { get; set; }
        public long cost {set;get;}
        public bool winProgressive { get; set; }
        public ScatterWins scatterWins { set; get; }
    }
    /// <summary>
    /// Each win pairs an odd with line, a list of ints.
    /// </summary>
    public class Win
    {
        public Win()
        {
        }
        public int odd { set; get; }
        public List<int> line { set; get; }
    }
    /// <summary>
    /// Scatter wins carry their own int chips and a matrix of int lists.
    /// </summary>
    public class ScatterWins
    {
        public ScatterWins()
        {
        }
        public int odd { set; get; }
        public List<List<int>> scatterMatrix { set; get; }
        public int chips { set; get; }
    }

}
