/*
 * Per-step result inside a DVSpin: symbol matrix, drops, line wins, scatter matrix and an optional
 * Freespin with a count and an int matrix.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class Freespin
    {
        public Freespin ()
        {
        }
        public int count { set; get; }
        public List<List<int>> matrix { set; get; }
    }
    public class LineWin
    {
        public List<int> line;
        public LineWin ()
        {
        }
        public int odd { set; get; }
    }
	public class DVSpinResult
	{

		public DVSpinResult ()
		{
		}
		public int odd {set;get;}
		public long chips { set; get; }
        public List<LineWin> lineWins{ set; get; }
		public List<List<int>> scatterMatrix { set; get; }
		public Freespin freespin { set; get; }
		/// <summary>
		/// drops and matrix both hold rows of symbol strings.
		/// </summary>
		public List<List<string>> drops { set; get; }
        public List<List<string>> matrix { set; get; }
	}
}
