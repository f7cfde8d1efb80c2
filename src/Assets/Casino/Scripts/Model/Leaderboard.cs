/*
 * A leaderboard holds a timeStamp string and named items with an order value; each item lists
 * ranks of user id, name, Facebook id and chips.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
	public class Rank{
		public Rank(){
		}
		public long chips { set; get; }
		public int userId { set; get; }
		public string userName { set; get; }
		public string facebookId { set; get; }
	}
	public class LeaderboardClassItem
	{
		public LeaderboardClassItem ()
		{
		}
		public List<Rank> ranks { set; get;}
		public int order {set;get;}
		public string name {set;get;}
	}
	public class Leaderboard
	{
		public Leaderboard ()
		{
		}
		public List<LeaderboardClassItem> items { set; get; }
		public string timeStamp{set;get;}

	}
}
