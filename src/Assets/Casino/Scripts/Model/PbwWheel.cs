/*
 * A wheel with only a slice list, reusing LuckyWheelSlice without pricing.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Casino.Scripts.Model
{
	public class PbwWheel
	{
		public PbwWheel ()
		{
		}
		public List<LuckyWheelSlice> wheel { get; set; }
	}
}
