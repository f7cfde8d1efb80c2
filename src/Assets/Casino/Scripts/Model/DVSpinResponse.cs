/*
 * A response holds one firstSpin and a list of bonusSpins; each DVSpin carries its own odd, chips
 * and free-spin counts plus a list of DVSpinResult entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
	public class DVSpin
	{
		public DVSpin ()
		{
		}
		public long odd {set;get;}
		public long chips { set; get; }
		public long freeSpinCount { set; get; }
		public long leftFreeSpinCount { set; get;}
		public List<DVSpinResult> spinResults { set; get; }
	}
	public class DVSpinResponse
	{
		public DVSpinResponse ()
		{
		}
        public DVSpin firstSpin { set; get; }
		public List<DVSpin> bonusSpins { set; get; }
		public long odd { set; get; }
		public long fchips { set; get; }
		public long freeSpinCount { set; get; }
        public long cost { set; get; }
		public bool winProgressive { set; get; }
	}
}
