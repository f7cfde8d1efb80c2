/*
 * Jackpot configuration and results. Progressive and JackPot carry the same default bonus,
 * qualifying bet and per-second rate, and JackPot adds the enabled flag that
 * SlotEconomy.EnableJackpot checks. ProgressiveResult keeps its times and winner id as strings.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{ 
	public class Progressive{
		public Progressive(){
		}
		public long defaultBonus{ get; set;}
		public long qualifyBet{ get; set; }
		public long progressiveRatePerSecond{ get; set; }
	}
    public class JackPot
    {
        public JackPot()
        {
        }
        public bool enabled { get; set; }
        public long defaultBonus { get; set; }
        public long qualifyBet { get; set; }
        public long progressiveRatePerSecond { get; set; }
    }
	public class ProgressiveResult
	{
		public ProgressiveResult(){
		}
		public string resetTime{ get; set; }
		public string winnerTime{ get; set;}
		public string winnerUserId{ get; set; }
		public string winnerUserName{ get; set; }
		public long bonus{ get; set; }
        public long win { get; set; }
        public string slotCode { get; set; }
	}
}
