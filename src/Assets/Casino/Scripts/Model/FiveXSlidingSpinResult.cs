/*
 * Layers over DDSpinResult: a sliding spin adds originMatrix, the result adds respins, each itself
 * a sliding spin, and the response wraps a firstSpin with fchips, odd and cost.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class FiveXSlidingSpin : DDSpinResult
    {
        public FiveXSlidingSpin()
        {
        }
        public List<List<string>> originMatrix { set; get; }
    }
    public class FiveXSlidingSpinResult : FiveXSlidingSpin
    {
        public FiveXSlidingSpinResult()
        { }
        public List<FiveXSlidingSpin> respins { set; get; }
    }
    public class FiveXSlidingResponse
    {
        public FiveXSlidingResponse()
        {
        }
        public FiveXSlidingSpinResult firstSpin { set; get; }
        public int fchips { set; get; }
        public int odd { set; get; }
        public long cost { get; set; }
    }

}
