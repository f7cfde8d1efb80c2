/*
 * Hourly award reply: the updated User and the chips awarded.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
	public class HourlyAward
	{
		public HourlyAward ()
		{
		}
		public User user { set; get; }
		public int awardChips{set;get;}
	}
}
