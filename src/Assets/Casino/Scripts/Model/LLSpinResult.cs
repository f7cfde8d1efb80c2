/*
 * Tree of one spin: LLSpin holds a first result and a respin result. The first result has the
 * symbol matrix, line wins, a free-spin evaluation with count and int matrix, and a ball record
 * with a count and a string value matrix. The respin result lists each respin round with its
 * matrix, dropMatrix and ball count, plus a winMap of long values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
	public class LLSpin
	{
		public LLSpin ()
		{
		}
		/// <summary>
		/// freeSpinCount sits on each LLSpin, separate from the count in LLSpinFreespinEvaluator.
		/// </summary>
		public int freeSpinCount { set; get;}
        public LLSpinFirstResult firstSpinResult { set; get; }
		public int odd {set;get;}
        public int chips { set; get; }
		public RespinResult respinResult { set; get; }
	}

    public class LLSpinFirstResult
    {
        public LLSpinFirstResult ()
        {
        }
        public List<List<string>> matrix { set; get; }
        public int odd { set; get; }
        public int chips { set; get; }
        public List<LLLineWin> lineWins { set; get; }
        public LLSpinFreespinEvaluator freespin { set; get; }
        public LLSpinBall ball { set; get; }
    }
    public class LLLineWin
    {
        public List<int> line;
        public LLLineWin ()
        {
        }
        public int odd { set; get; }
    }
    public class LLSpinFreespinEvaluator
    {
        public LLSpinFreespinEvaluator ()
        {
        }
        public long chips { set; get; }
        public long odd { set; get; }
        public int count { set; get; }
        public List<List<int>> matrix { set; get; }
    }

    public class LLSpinBall
    {
        public LLSpinBall ()
        {
        }
        public int count { set; get; }
        public List<List<string>> valueMatrix { set; get; }
    }


	public class RespinResult
	{
		public RespinResult ()
		{
		}
        public int odd { set; get; }
        public int chips { set; get; }
		public List<LLSpinRespin> respins { set; get; }
        public List<List<long>> winMap { set; get; }
	}

	public class LLSpinRespin{
		public LLSpinRespin (){
		}
		public int count { set; get;}
		public int ballCount { set; get; }
		public List<List<string>> matrix { set; get; }
		public List<List<string>> dropMatrix { set; get; }
	}
}
