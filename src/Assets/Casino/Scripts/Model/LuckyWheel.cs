/*
 * Wheel definition and outcome: LuckyWheel pairs a pricing record with a list of slices, each an
 * id and multiplier, and LuckyWheelResult reports a slice with spent and chips. PbwWheel reuses
 * LuckyWheelSlice.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Casino.Scripts.Model
{
    public class LuckyWheel
    {
        public LuckyWheel()
        {
        }

        public LuckyWheelPricing pricing { get; set; }
        public List<LuckyWheelSlice> wheel { get; set; }
    }

    public class LuckyWheelSlice
    {
        public LuckyWheelSlice()
        {
        }

        public int id { get; set; }
        public int multiplier { get; set; }
    }

    public class LuckyWheelPricing
    {
        public LuckyWheelPricing()
        {
        }

        public long defaultWinChips { get; set; }

        public long chips { get; set; }

        public float price { get; set; }

        public string goodId { get; set; }

        public long vipPoint { get; set; }

        public float chance { get; set; }
    }
	public class LuckyWheelResult{
		public LuckyWheelResult(){
		}
		public LuckyWheelSlice slice{ get; set; }
		public float spent { get; set;}
		public long chips { get; set;}
	}
}
