/*
 * Game economy as delivered with a code and version: global settings in Economy (VIP tiers, level
 * thresholds, game parameters, two wheels, promotions, ad flags) and one SlotEconomy per slot.
 * Most classes are plain data; SlotEconomy adds lookups that turn a tier id or the user's chip
 * balance into a bet. GetBetTier also reads UserController.Instance.EnterSlotCount, which
 * SceneManager.EnterSceneAsync decrements on each slot entry.
 */
using System.Collections.Generic;
using Assets.Casino.Scripts.Controller;
using SimpleJson;
namespace Assets.Casino.Scripts.Model
{
	public class EconomyResponse
	{
		public EconomyResponse()
		{
		}

		public int code { get; set; }
		public string version { get; set; }
		public Economy economy { get; set; }
		public List<SlotEconomy> slotEconomy { get; set; }
	}

	public class Vip
	{
		public Vip ()
		{
		}

		public int id { get; set; }
		public string name { get; set; }
		public double point { get; set; }
		public double credit { get; set; }
		public double dailyBonus { get; set; }
	}

	public class LevelEnum
	{
		public LevelEnum ()
		{
		}
		public int id { get; set;}
		public int exp { get; set; }
	}

	public class Level
	{
		public Level ()
		{
		}

		public List<LevelEnum> levelEnum { get; set; }
	}

	public class Promote
	{
		public Promote ()
		{
		}

		public string name { get;set; }
		public string fbUrl { get; set; }
		public string fbImg { get; set; }
		public string storeUrl { get; set; }
		public string rateUrl { get; set; }
	}
	public class Economy
	{
		public Economy ()
		{
		}

		public string version { get; set; }
		public List<Vip> vip { get; set; }
		public Level level { get; set; }
		public GameParameters gameParameters { get; set;}
		/// <summary>
		/// bigWinWheel reuses the LuckyWheel shape, pricing plus slices; pbwWheel has slices only.
		/// </summary>
		public LuckyWheel bigWinWheel { get; set; }
		public PbwWheel pbwWheel { get; set; }
		public List<Promote> promote { get; set; }
		public AdsSettings adsSettings { get; set; }
	}

	public class AdsSettings
	{
		public AdsSettings ()
		{
		}
		public DailyAdsSettings amazonAds { get; set; }
		public DailyAdsSettings googleplayAds {get;set;}
		public DailyAdsSettings iosAds {get;set;}
	}

	/// <summary>
	/// Three days of switches, each split into lobby ads and other ads.
	/// </summary>
	public class DailyAdsSettings
	{
		public DailyAdsSettings ()
		{
		}
		public bool disableDay1LobbyAds { get; set; }
		public bool disableDay1Ads {get;set;}
		public bool disableDay2LobbyAds {get;set;}
		public bool disableDay2Ads {get;set;}
		public bool disableDay3LobbyAds {get;set;}
		public bool disableDay3Ads {get;set;}
	}

	public class GameParameters
	{
		public GameParameters ()
		{
		}

		public int optimizedMimimumBetTimes{get;set;}
		/// <summary>
		/// Festival end times are kept as strings; nothing here parses them.
		/// </summary>
		public string easterFestivalEndTime { get; set; }
		public string turkeyFestivalEndTime { get; set; }
		public string chrismasFestivalEndTime { get; set; }
		public string julyFourthFestivalEndTime { get; set; }
	}
	public class BetTier{
		public BetTier()
		{
		}
		public int id{ get; set; }
		public int bet { get; set; }
	}
	public class TournamentGroup{
		public TournamentGroup()
		{
		}
		public int id{ get; set; }
		public long bet { get; set; }
		public string description { get; set; }
	}

	public class SlotEconomy
	{
		public SlotEconomy ()
		{
		}

		public string slotCode { get; set; }
		public string actualName { get; set; }
		public string clientResource { get; set; }
		public int unlockLevel { get; set; }
		public int unlockVip { get; set; }
		public List<BetTier> betTier { get; set; }
		public List<TournamentGroup> tournamentGroups { get; set; } 

        /// <summary>
        /// Linear search by tier id; an id with no match returns 1000.
        /// </summary>
        public long GetBet(int tier)
        {
            foreach(var bt in this.betTier)
            {
                if(bt.id == tier)
                {
                    return bt.bet;
                }
            }
            return 1000;
        }

        /// <summary>
        /// Picks a tier from how many minimum bets the balance covers (integer division), reading
        /// ascending tier bets as thresholds on that count. Example: bets 1, 10, 100 with
        /// minimumBet 1000 and 50000 chips gives times 50; index 0 fails, index 1 matches 10 &lt;=
        /// 50 &lt; 100, returning tier 1's id and 10. Below the first bet returns the first tier;
        /// at or above the last bet the loop ends on the last tier. A positive EnterSlotCount skips
        /// all this and returns the first tier.
        /// </summary>
        public KeyValuePair<int, long> GetBetTier(long userTotalChips, int minimumBet)
        {
            UnityEngine.Debug.Log("Slot Count is:" + UserController.Instance.EnterSlotCount);
            if (UserController.Instance.EnterSlotCount > 0)
            {
                return new KeyValuePair<int, long>(betTier[0].id, (long)betTier[0].bet);
            }
            long times = userTotalChips/ minimumBet;
            int index = 0;
            for (index = 0; index < betTier.Count-1; index++)
            {
                if (index == 0 && times < betTier[index].bet)
                    break;
                if (times >= betTier[index].bet && times < betTier[index + 1].bet)
                    break;
            }
            return new KeyValuePair<int, long>(betTier[index].id, (long)betTier[index].bet);
        }
        public bool enableChallenge { get; set; }

        public JackPot jackpot { get; set; }
        /// <summary>
        /// False when jackpot is absent, so callers need not null-check it.
        /// </summary>
        public bool EnableJackpot()
        {
            return jackpot != null && jackpot.enabled;
        }
        public bool hasProgressive { get; set; }
        public Progressive progressive { get; set; }

        
	}
}
