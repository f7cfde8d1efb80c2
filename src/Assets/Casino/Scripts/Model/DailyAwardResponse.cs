/*
 * Reply to a daily award claim: result code, success flag, updated User, and the award split into
 * per-day chips, chips, consecutive login days and VIP bonus.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
	public class DailyAwardResponse
	{
		public DailyAwardResponse ()
		{
		}
		public int code { set; get; }
		public User user { set; get; }
		public DailyAward dailyAward { set; get; }
		public bool success { set; get; }
	}
	public class DailyAward
	{
		public DailyAward ()
		{
		}
		public int awardChipsPerDay { set;get;}
		public int awardChips {set;get;}
		public int consecutiveLoginDay {set;get;}
		public int vipBonus {set;get;}
	}
}
