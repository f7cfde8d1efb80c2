// Stand-in for the game server: tournament periods and ranks, and the per-slot spin challenge.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Game
    {
        public static double TournamentSeconds = 300;

        class Entry { public int userId; public string facebookId = ""; public long chips, betTotal; public bool collected; }

        class Period
        {
            public string id, slot; public int groupId; public long groupBet; public DateTime start, end;
            public Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
            public List<Entry> bots = new List<Entry>();
            public bool Complete { get { return DateTime.UtcNow >= end; } }
        }

        static readonly Dictionary<string, Period> periods = new Dictionary<string, Period>();          // by id
        static readonly Dictionary<string, Period> currentPeriods = new Dictionary<string, Period>();   // by slot/group
        static int nextPeriodId = 1;

        /// <summary>EconomyController.GetTournamentGroup's rule: the first group whose bet covers the bet, else the last.</summary>
        static JToken Group(string slot, long bet)
        {
            var groups = (JArray)SlotEconomy(slot)["tournamentGroups"];
            return groups.FirstOrDefault(g => bet <= (long)g["bet"]) ?? groups.Last;
        }

        static Period Current(string slot, long bet, bool create)
        {
            var group = Group(slot, bet);
            string key = slot + "/" + group["id"];
            if (currentPeriods.TryGetValue(key, out var p) && !p.Complete) return p;
            if (!create) return null;
            p = new Period { id = "T" + nextPeriodId++, slot = slot, groupId = (int)group["id"], groupBet = (long)group["bet"], start = DateTime.UtcNow };
            p.end = p.start.AddSeconds(TournamentSeconds);
            for (int i = 1; i <= 3; i++) p.bots.Add(new Entry { userId = -i, facebookId = "bot" + i });
            periods[p.id] = currentPeriods[key] = p;
            return p;
        }

        static JObject PeriodResult(Period p, User user)
        {
            long prize = p.groupBet * 100 + p.entries.Values.Sum(e => e.betTotal) / 10;
            // Equal chips: bots first, so a player who has won nothing yet is last ("win to rank").
            var ranked = p.entries.Values.Concat(p.bots).OrderByDescending(e => e.chips).ThenBy(e => e.userId).ToList();
            long[] shares = { prize / 2, prize * 3 / 10, prize / 5 };
            var me = p.entries[user.id];
            return JObject.FromObject(new
            {
                id = p.id, user_Id = user.id, startTime = p.start.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"), endTime = p.end.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
                tournamentLeftTime = Math.Max(0, (p.end - DateTime.UtcNow).TotalSeconds), complete = p.Complete,
                chips = me.chips, betTotal = me.betTotal, totalPrize = prize,
                ranks = ranked.Select((e, i) => new { user_id = e.userId, rank = i + 1, chips = e.chips, facebookId = e.facebookId, award = i < 3 ? shares[i] : 0 })
            });
        }

        public static JObject StartPeriod(User user, JObject msg)
        {
            string slot = (string)SlotEconomy((string)msg["slotId"] ?? "")?["slotCode"];
            if (slot == null) return Program.Fail(10002, "T_NOT_ALLOWED");
            var p = Current(slot, (long?)msg["betLevel"] ?? 0, true);
            if (!p.entries.ContainsKey(user.id)) p.entries[user.id] = new Entry { userId = user.id, facebookId = user.facebookId };
            return Program.Ok(new { result = PeriodResult(p, user) });
        }

        public static JObject CurrentRank(User user, string id)
        {
            if (id == null || !periods.TryGetValue(id, out var p) || !p.entries.ContainsKey(user.id)) return Program.Fail(10004, "T_CURRENT_RANK_NOT_FOUND");
            return Program.Ok(new { result = PeriodResult(p, user) });
        }

        /// <summary>Pays the award of the user's final rank once.</summary>
        public static JObject CompletedRank(User user, string id)
        {
            if (id == null || !periods.TryGetValue(id, out var p)) return Program.Fail(10004, "T_CURRENT_RANK_NOT_FOUND");
            if (!p.entries.TryGetValue(user.id, out var me)) return Program.Fail(10001, "T_NONE_ATTENDED");
            if (!p.Complete) return Program.Fail(10003, "T_RESULT_NOT_READY");
            if (me.collected) return Program.Fail(10002, "T_NOT_ALLOWED");
            me.collected = true;
            var mine = PeriodResult(p, user)["ranks"].First(r => (int)r["user_id"] == user.id);
            long award = (long)mine["award"];
            user.player.chips += award;
            return Program.Ok(new { awardChips = award, rank = (int)mine["rank"], user });
        }

        /// <summary>A spin counts for the running period of its slot and bet group that the user joined; each bot plays a spin of the same bet beside it.</summary>
        static void AddTournamentWin(User user, string slot, long cost, long win)
        {
            var p = Current(slot, cost, false);
            if (p == null || !p.entries.TryGetValue(user.id, out var me)) return;
            me.chips += win; me.betTotal += cost;
            foreach (var bot in p.bots) if (Chance(0.3)) bot.chips += cost * R.Next(1, 6);
        }

        public class ChallengeState { public long level = 1, count, total, award, goal, points; }

        static readonly Dictionary<string, ChallengeState> challenges = new Dictionary<string, ChallengeState>();

        /// <summary>The first level's goal in chips won (GAMESERVER_CHALLENGE_GOAL); 0 for 50 minimum bets. Level n's goal is n times it.</summary>
        public static long ChallengeGoal;

        /// <summary>The user's challenge on a slot; a won or used-up one is replaced by the next (or a retry) when asked again.</summary>
        public static ChallengeState Challenge(User user, string slotId)
        {
            string key = user.id + "/" + slotId.ToLowerInvariant();
            long minBet = (long)((JArray)SlotEconomy(slotId)["betTier"])[0]["bet"];
            if (!challenges.TryGetValue(key, out var ch) || ch.points >= ch.goal || ch.count >= ch.total)
            {
                long level = ch == null ? 1 : ch.points >= ch.goal ? ch.level + 1 : ch.level;
                ch = challenges[key] = new ChallengeState { level = level, total = 30 + 10 * level, goal = (ChallengeGoal > 0 ? ChallengeGoal : minBet * 50) * level, award = minBet * 10 * level };
            }
            return ch;
        }

        static ChallengeState ChallengeSpin(User user, string slot, long win, bool counts)
        {
            var ch = Challenge(user, slot);
            if (!counts) return ch;
            ch.count++; ch.points += win;
            if (ch.points >= ch.goal) user.player.chips += ch.award;
            return ch;
        }
    }
}
