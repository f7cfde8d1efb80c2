/*
 * BaseSpinResult holds the shared spin fields; RHRSpinResult adds one respin and FTSpinResult a
 * list of them. RHRRespinResult repeats the base fields except cost but does not inherit from
 * BaseSpinResult, so a change to one is not picked up by the other.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
	public class RHRRespinResult
	{
        public RHRRespinResult()
		{
		}
		public List<List<string>> matrix { set; get; }
        public List<Win> wins { set; get; }
		public long chips { set; get; }
		public long fchips { get; set; }
        public bool winProgressive { get; set; }
	}
    public class BaseSpinResult
    {
        public BaseSpinResult()
        {
        }
        public List<List<string>> matrix { set; get; }
        public List<Win> wins { set; get; }
        public long chips { set; get; }
        public long fchips { get; set; }
        public bool winProgressive { get; set; }
        public long cost { get; set; }
    }
    public class RHRSpinResult : BaseSpinResult
    {
        public RHRSpinResult()
        {
        }
        public RHRRespinResult respin { set; get; }
    }
    public class FTSpinResult : BaseSpinResult
    {
        public FTSpinResult()
        {
        }
        public List<RHRRespinResult> respin { set; get; }
    }
}
