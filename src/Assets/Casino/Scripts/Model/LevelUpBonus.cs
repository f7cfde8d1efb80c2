/*
 * Level reached, its experience and the bonus granted, all ints.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
	public class LevelUpBonus
	{
		public LevelUpBonus ()
		{
		}
		public int level { set; get; }
		public int exp { set; get; }
		public int bonus { set; get; }
	}
}
