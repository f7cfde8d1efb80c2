/*
 * Top-level reply: a firstSpin and a list of freeSpins, each an LLSpin, plus odd, fchips, cost and
 * a progressive win flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
	public class LLSpinResponse
	{
		public LLSpinResponse ()
		{
		}
        public LLSpin firstSpin { set; get; }
		public List<LLSpin> freeSpins { set; get; }
        public int odd { set; get; }
        public int fchips { set; get; }
        public long cost { set; get; }
		public bool winProgressive { set; get; }
	}
}
