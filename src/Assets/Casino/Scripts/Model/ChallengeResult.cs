/*
 * Holds a challenge's level, count, total, goal, award and points as long values, with no logic.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
	public class ChallengeResult
	{
		public ChallengeResult ()
		{
		}
		public long level { set; get;}
		public long count { set; get;}
		public long total { set; get;}
		public long award { set; get; }
		public long goal { set; get; }
		public long points { set; get;}
	}
}
