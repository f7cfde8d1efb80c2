/*
 * Holds the game economy that the server sends as JSON and answers lookups against it.
 * RegisterEconomy must run before any other lookup, because it fills the economy and slot economy
 * list that every other method reads. Other code reaches the component through the static
 * Instance, which Awake sets. VIP tiers, store promotions, bet tiers, tournament groups and level
 * thresholds are all resolved from that one deserialized response.
 */
using System;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using SimpleJson;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Casino.Scripts.Controller {
  public class EconomyController : MonoBehaviour {
    private static EconomyController instance = null;
    private Economy economy = null;
    private List<SlotEconomy> slotEconomyList = new List<SlotEconomy>();

    public static EconomyController Instance {
      get { return instance; }
    }

    private void Awake() {
      instance = this;
    }

    public Economy Economy {
      get { return economy; }
    }

    /// <summary>
    /// Scans adjacent tier pairs for the one whose point range [vip[i].point, vip[i+1].point) holds
    /// vipPoint. When no pair brackets it, the loop ends on the last index. For example, with
    /// thresholds 0, 100 and 500, a value of 250 gives index 1, and 900 gives index 2.
    /// </summary>
    private int GetVipIndex(long vipPoint) {
      int i = 0;
      for (; i < economy.vip.Count - 1; i++) {
        if (vipPoint >= economy.vip[i].point && vipPoint < economy.vip[i + 1].point) {
          break;
        }
      }

      Debug.Log("vip:" + economy.vip[i].id);
      return i;
    }

    public Vip GetVip(long vipPoint) {
      int vipIndex = GetVipIndex(vipPoint);
      return economy.vip[vipIndex];
    }

    /// <summary>
    /// Returns the tier right after the one GetVip picks for the same points.
    /// </summary>
    public Vip GetNextVip(long vipPoint) {
      int vipIndex = GetVipIndex(vipPoint);
      return economy.vip[vipIndex + 1];
    }

    /// <summary>
    /// The store type is lowercased before it is compared, but promote names are matched exactly.
    /// If no promotion matches the store, the first promotion is returned.
    /// </summary>
    public Promote GetPromote() {
      if (AppClient.StoreType.ToLower().Equals(AppClient.amazon)) {
        foreach (Promote promote in economy.promote) {
          if (promote.name.Equals(AppClient.amazon)) {
            return promote;
          }
        }
      } else if (AppClient.StoreType.ToLower().Equals(AppClient.googleplay)) {
        foreach (Promote promote in economy.promote) {
          if (promote.name.Equals(AppClient.googleplay)) {
            return promote;
          }
        }
      } else {
        foreach (Promote promote in economy.promote) {
          if (promote.name.Equals(AppClient.ios)) {
            return promote;
          }
        }
      }
      return economy.promote[0];
    }

    /// <summary>
    /// A level-up means the tier id for newPoint is higher than the tier id for oldPoint.
    /// </summary>
    public bool IsVipLevelup(long oldPoint, long newPoint) {
      var oldVip = instance.GetVip(oldPoint);
      var newVip = instance.GetVip(newPoint);
      return newVip.id > oldVip.id;
    }

    public List<SlotEconomy> SlotEconomyList {
      get { return slotEconomyList; }
    }

    /// <summary>
    /// Replaces both the economy and the slot list from a single response.
    /// </summary>
    public void RegisterEconomy(JsonObject data) {
      Debug.Log(data);
      EconomyResponse res = JsonHelper.DeserializeObject<EconomyResponse>(data);
      economy = res.economy;
      slotEconomyList = res.slotEconomy;
    }

    /// <summary>
    /// Slot codes match case-insensitively. The method returns null when no slot has that code.
    /// </summary>
    public SlotEconomy GetSlotEconomy(string codeName) {
      foreach (SlotEconomy slotEconomy in slotEconomyList) {
        if (slotEconomy.slotCode.Equals(codeName, StringComparison.InvariantCultureIgnoreCase)) {
          return slotEconomy;
        }
      }
      return null;
    }

    /// <summary>
    /// Combines the slot's own tiers with the global optimized minimum bet multiple.
    /// </summary>
    public KeyValuePair<int, long> GetBetTier(string gameType, long userTotalChip) {
      return GetSlotEconomy(gameType).GetBetTier(userTotalChip, Economy.gameParameters.optimizedMimimumBetTimes);
    }

    /// <summary>
    /// Returns the first group whose bet cap is at or above the bet. Bets above every cap get the
    /// last group. For example, with caps 1000 and 5000, a bet of 3000 gets the 5000 group and a
    /// bet of 9000 gets the last group.
    /// </summary>
    public TournamentGroup GetTournamentGroup(string codeName, long bet) {
      var slotEconomy = Instance.GetSlotEconomy(codeName);
      foreach (var group in slotEconomy.tournamentGroups) {
        if (bet <= group.bet) {
          return group;
        }
      }
      return slotEconomy.tournamentGroups[slotEconomy.tournamentGroups.Count - 1];
    }

    /// <summary>
    /// A level with no configured entry gets a generated threshold of 100000 × (level − 3). For
    /// example, level 10 needs 700000.
    /// </summary>
    public LevelEnum GetLevelEconomy(int level){
      foreach (var levelEntry in economy.level.levelEnum){
        if (levelEntry.id == level){
          return levelEntry;
        }
      }
      return new LevelEnum
      {
        id = level,
        exp = 100000 *(level - 3),
      };
    }

    void Start() {

    }

    void Update() {

    }
  }
}
