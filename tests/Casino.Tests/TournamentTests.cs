/*
 * Drives the slot machines' tournament and jackpot panels through whole play sessions, and checks
 * what they show against the server replies recorded during play. The session tests wrap play in a
 * SpinReplies capture for one reply kind ("ranks" or "resetTime"). Assertions then compare panel
 * text with the last or all captured replies, alongside the spin replies that Play hands to each
 * callback. The rule tests work in one of three ways: they build a bare result panel on a reset
 * engine, they feed hand-built results to the private UpdateTournamentPanel by reflection after
 * stopping the panel's own polling, or they load economy.json into an EconomyController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Host;
using Newtonsoft.Json.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The tournament and jackpot panels inside DoubleDiamond and RedHotRespin, and the rules they rest on.</summary>
    public class TournamentTests
    {
        /// <summary>The player's row of the rank list: the one with the player's own picture.</summary>
        private static TournamentRankItem Mine(TournamentInProgresManager panel)
        {
            // Exactly one of the three rows is expected to have its profile image active. Single
            // throws if none or more than one does, which fails the calling test instead of
            // picking a wrong row.
            return new[] { panel.rank1, panel.rank2, panel.rank3 }.Single(row => row.ProfileImg.gameObject.activeSelf);
        }

        /// <summary>The player's entry in a tournament reply's ranks.</summary>
        private static JToken Me(JObject reply)
        {
            // Matches on user_id, not on position in the list. Single throws when the player has
            // no entry, so callers may use this only on replies that list the player.
            return reply["result"]["ranks"].Single(rank => (int)rank["user_id"] == UserController.Instance.User.id);
        }

        [Fact]
        public void ThePanelShowsTimeLeftAndTheRankWithThePlayersWinsAndFollowsTheBetsGroup()
        {
            // Records each "ranks" reply during the session, so assertions can read the latest one
            // or all of them.
            using (var ranks = new SlotMachineTests.SpinReplies("ranks"))
            {
                SlotMachineTests.Play<SlotMachine>("DoubleDiamond", (machine, spins) =>
                {
                    TournamentInProgresManager panel = machine.tournamentManager.InProgressManager;
                    Game.Wait(1f);
                    // The pattern accepts 04:50 to 04:59, which allows for the time spent entering
                    // the machine before this check.
                    Assert.Matches("^04:5[0-9]$", panel.TimeLeftText.text);
                    // Before any win, the player sits in the third row and sees the win-to-rank
                    // prompt instead of a rank.
                    Assert.Same(panel.rank3, Mine(panel));
                    Assert.True(Mine(panel).WinToRankText.gameObject.activeSelf);

                    // Spins at most 40 times and stops as soon as the recorded spin replies sum to
                    // a positive fchips total. The cap keeps an unlucky run from looping forever,
                    // and the assert below fails such a run.
                    for (int i = 0; i < 40 && spins.All.Sum(r => (long)r["result"]["fchips"]) == 0; i++) SlotMachineTests.SpinOnce(machine);
                    long won = spins.All.Sum(r => (long)r["result"]["fchips"]);
                    Assert.True(won > 0);
                    Game.Wait(9f);   // the panel asks for the ranks every 8 seconds
                    // The player's points equal the sum of fchips over every spin of the session,
                    // with thousands separators; for example, 1234 shows as 1,234.
                    Assert.Equal(won.ToString("#,##0"), Mine(panel).PointText.text);
                    Assert.Equal("#" + Me(ranks.Last)["rank"], Mine(panel).RankText.text);
                    Assert.True(Mine(panel).RankText.gameObject.activeSelf);

                    string period = (string)ranks.Last["result"]["id"];
                    // Three bet raises move the bet into another tournament group. The panel's
                    // switch to that group's period is detected by a new result id in the latest
                    // ranks reply.
                    for (int i = 0; i < 3; i++) Program.Actions["betup"](new[] { "betup" });
                    Assert.True(Game.WaitFor(() => (string)ranks.Last["result"]["id"] != period, 10f));
                    // One frame lets the panel apply the new reply before its texts are read.
                    Game.Wait(Engine.FrameLength);
                    Assert.Equal("3,000 - 15,000", panel.BetRangeText.text);
                    // In the new group's period the player starts again at zero points.
                    Assert.Equal("0", Mine(panel).PointText.text);
                }, "300");
            }
        }

        [Fact]
        public void AtThePeriodsEndATopRankSeesTheResultAndCollectsTheAwardThenANewPeriodStarts()
        {
            using (var ranks = new SlotMachineTests.SpinReplies("ranks"))
            {
                SlotMachineTests.Play<SlotMachine>("DoubleDiamond", (machine, spins) =>
                {
                    TournamentManager tournament = machine.tournamentManager;
                    string period = (string)ranks.Last["result"]["id"];
                    // Each round is one spin plus a wait for the next ranks poll. The rounds go on
                    // until the latest reply shows the player with chips and a rank of 3 or
                    // better, and stop after 20 rounds at most.
                    for (int i = 0; i < 20 && ((long)Me(ranks.Last)["chips"] == 0 || (int)Me(ranks.Last)["rank"] > 3); i++)
                    {
                        SlotMachineTests.SpinOnce(machine);
                        Game.Wait(9f);
                    }

                    // Allows up to 1,200 seconds of game time for the period to end and the result
                    // panel to appear.
                    Assert.True(Game.WaitFor(() => tournament.ResultManager.gameObject.activeSelf, 1200f));
                    // Uses the first reply marked complete, which carries the player's final rank
                    // and award.
                    JToken me = Me(ranks.All.First(r => (bool)r["result"]["complete"]));
                    // Maps ranks 1 to 3 to their ordinals; a rank above 3 would throw here rather
                    // than pass.
                    Assert.Equal(new[] { "1st", "2nd", "3rd" }[(int)me["rank"] - 1], tournament.ResultManager.FinalRankText.text);
                    Assert.False(tournament.InProgressManager.gameObject.activeSelf);
                    Assert.True(tournament.winManager.TournamentWinSound.isPlaying);
                    Assert.Equal(((long)me["award"]).ToString("#,##0"), tournament.winManager.prizeText.text);

                    Game.Wait(1f);
                    long chips = UserController.Instance.User.player.chips;
                    Program.Actions["collect"](new[] { "collect" });
                    // Collecting credits exactly the award; for example, 50,000 chips and an award
                    // of 2,000 must reach 52,000.
                    Assert.True(Game.WaitFor(() => UserController.Instance.User.player.chips == chips + (long)me["award"], 10f));
                    Assert.False(Game.OnScreen(tournament.winManager.winPanel));

                    // After the result, the in-progress panel comes back only together with a new
                    // period id.
                    Assert.True(Game.WaitFor(() => tournament.InProgressManager.gameObject.activeSelf && (string)ranks.Last["result"]["id"] != period, 40f));
                    Assert.False(tournament.ResultManager.gameObject.activeSelf);
                    // In the new period the player's row shows the win-to-rank prompt again.
                    Assert.True(Mine(tournament.InProgressManager).WinToRankText.gameObject.activeSelf);
                }, "12");
            }
        }

        [Fact]
        public void APlayerWhoWonNothingSeesTheResultWithoutTheWinPopup()
        {
            // With no spins at all the player has won nothing and ends fourth, below the three
            // listed rows.
            SlotMachineTests.Play<RedHotRespin>("RedHotRespin", (machine, spins) =>
            {
                TournamentManager tournament = machine.tournamentManager;
                Assert.True(Game.WaitFor(() => tournament.ResultManager.gameObject.activeSelf, 1200f));
                Game.Wait(1f);
                Assert.Equal("4th", tournament.ResultManager.FinalRankText.text);
                Assert.False(tournament.winManager.gameObject.activeSelf);
                // No line on screen may start with the prize chips label, so no prize appears
                // anywhere.
                Assert.DoesNotContain(Game.Screen(), line => line.StartsWith("TournamentPrizeChips"));
            }, "12");
        }

        [Fact]
        public void ARankReplyForAnUnknownTournamentIsLoggedAndLeavesThePanelAsItWas()
        {
            SlotMachineTests.Play<DoubleDiamond>("DoubleDiamond", (machine, spins) =>
            {
                TournamentInProgresManager panel = machine.tournamentManager.InProgressManager;
                // Collects every logged message so the error path can be checked. The handler is
                // removed in finally so it does not keep collecting in later tests.
                var logged = new List<string>();
                Action<string> take = logged.Add;
                Debug.Logged += take;
                try
                {
                    // Joins the three rows' rank and point texts into one string, so the panel can
                    // be compared before and after the bad request.
                    Func<string> rows = () => string.Join("|", new[] { panel.rank1, panel.rank2, panel.rank3 }.Select(r => r.RankText.text + r.PointText.text));
                    string before = panel.PricePoolText.text + rows();
                    // Asks for the ranks of a tournament id the server does not know. The reply is
                    // expected to carry error code 10004.
                    panel.CurrentRank("T999");
                    Assert.True(Game.WaitFor(() => logged.Contains("This is an error when fetching current rank!"), 10f));
                    Assert.Contains(logged, line => line.Contains("\"code\":10004"));
                    Assert.Equal(before, panel.PricePoolText.text + rows());
                    // The panel stays open after the error.
                    Assert.True(panel.TournamentPanelObject.activeSelf);
                }
                finally { Debug.Logged -= take; }
            });
        }

        [Fact]
        public void TheJackpotIsGreyBelowItsQualifyingBetAndAProgressiveWinCountsUpInItsPanel()
        {
            // Sets the server's progressive chance to 1 for this test. The finally block clears it
            // again so other tests run without it.
            Environment.SetEnvironmentVariable("GAMESERVER_PROGRESSIVE_CHANCE", "1");
            try
            {
                // Records "resetTime" replies, whose result carries the jackpot pool as bonus.
                using (var pools = new SlotMachineTests.SpinReplies("resetTime"))
                SlotMachineTests.Play<DoubleDiamond>("DoubleDiamond", (machine, spins) =>
                {
                    JackpotManager jackpot = machine.jackpotManager;
                    // Turns the jackpot text back into a number by dropping the thousands
                    // separators; for example, "12,345" becomes 12345.
                    Func<long> pool = () => long.Parse(jackpot.jackpotText.text.Replace(",", ""));
                    long bonus = (long)pools.Last["result"]["bonus"];   // the server's pool on entering
                    // At the entry bet the jackpot does not qualify and is drawn grey.
                    Assert.Equal(Color.grey, jackpot.jackpotText.color);
                    long before = pool();
                    Assert.InRange(before - bonus, 0, 500);   // grown from it since
                    Game.Wait(2f);
                    Assert.InRange(pool() - before, 90, 110);   // 50 a second

                    SlotMachineTests.SpinOnce(machine);
                    // A spin below the qualifying bet does not win the progressive, even at chance
                    // 1.
                    Assert.False((bool)spins.Last["result"]["winProgressive"]);

                    Program.Actions["betup"](new[] { "betup" });
                    // One bet step up reaches the qualifying bet, and the text turns white.
                    Assert.Equal(Color.white, jackpot.jackpotText.color);
                    long shown = 0;
                    for (int i = 0; i < 40 && !jackpot.winPanel.activeSelf; i++)   // the progressive comes with a line win
                    {
                        // Reads the pool before each spin, so the progressive paid can be bounded
                        // by what was on screen.
                        shown = pool();
                        Program.Hold(Engine.FrameLength);
                        Game.Wait(0.5f);
                        // Waits until the jackpot win panel opens or the machine is back in Idle,
                        // so the next pass starts after a finished spin.
                        Game.WaitFor(() => jackpot.winPanel.activeSelf || machine.IsInState("Idle"), 120f);
                    }
                    Assert.True(jackpot.winPanel.activeSelf);
                    Assert.True((bool)spins.Last["result"]["winProgressive"]);
                    long win = (long)spins.Last["result"]["fchips"];
                    // Takes the line win (the first win's odd times 600) out of fchips. What
                    // remains is the progressive, which must lie between the pool on entry and the
                    // pool shown before the winning spin. For example, odd 5 and fchips 103,000
                    // leave 100,000.
                    Assert.InRange(win - (long)spins.Last["result"]["wins"][0]["odd"] * 600, bonus, shown);   // paid from the pool shown
                    // The win brings a second resetTime reply with the new pool.
                    Assert.True(Game.WaitFor(() => pools.All.Count == 2, 10f));
                    Game.Wait(1f);
                    Assert.InRange(pool() - (long)pools.Last["result"]["bonus"], 0, 100);   // the pool starts again from the server's
                    // The ordinary win popup stays closed while the jackpot panel shows the win.
                    Assert.False(machine.winPopupbox.activeSelf);
                    // The panel counts up until its text shows the whole fchips of the winning
                    // spin.
                    Assert.True(Game.WaitFor(() => jackpot.winText.text == win.ToString("#,##0"), 30f));
                    Assert.True(Game.WaitFor(() => !jackpot.winPanel.activeSelf, 30f));
                });
            }
            finally { Environment.SetEnvironmentVariable("GAMESERVER_PROGRESSIVE_CHANCE", null); }
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void TheResultNamesTheRankWithItsOrdinalAndCountsDownToTheNextPeriodInMinutesAndSeconds()
        {
            // Starts from a fresh engine and a bare result panel that has only the two labels and
            // the start callback it uses.
            Engine.Reset();
            var result = Ui.Add<TournamentResultManager>("TournamentResult", null);
            result.NextInTimeText = Ui.Label("NextIn", result.transform);
            result.FinalRankText = Ui.Label("FinalRank", result.transform);
            int starts = 0;
            result.StartNewTournament = () => starts++;
            // Covers the ordinal rules: 11, 12 and 13 take "th" whatever their last digit, other
            // numbers take "st", "nd" or "rd" by their last digit, and 111 shows that the teen
            // rule still holds past 100.
            var ordinals = new Dictionary<int, string> { { 4, "4th" }, { 11, "11th" }, { 12, "12th" }, { 13, "13th" }, { 21, "21st" }, { 22, "22nd" }, { 23, "23rd" }, { 101, "101st" }, { 111, "111th" } };
            foreach (var pair in ordinals)
            {
                result.ShowResult(new TournamentResult(), pair.Key, 0);
                Assert.Equal(pair.Value, result.FinalRankText.text);
            }
            // Half a second after the last ShowResult, a 30-second countdown shows 00:29; 20 more
            // seconds leave 00:09.
            Engine.Run(0.5f);
            Assert.Equal("00:29", result.NextInTimeText.text);
            Engine.Run(20f);
            Assert.Equal("00:09", result.NextInTimeText.text);
            // Running past zero in two steps calls StartNewTournament exactly once, even though
            // ShowResult was called nine times.
            Engine.Run(10f);
            Engine.Run(10f);
            Assert.Equal(1, starts);
        }

        [Fact]
        public void ARankChangeShowsTheUpOrDownEffectOnlyWhileThePlayerHasWonInThePeriod()
        {
            SlotMachineTests.Play<DoubleDiamond>("DoubleDiamond", (machine, spins) =>
            {
                TournamentInProgresManager panel = machine.tournamentManager.InProgressManager;
                Game.Wait(1f);
                panel.StopAllCoroutines();   // no more asking: only the results below reach the panel
                // Feeds results straight into the private handler by reflection, without the
                // server.
                MethodInfo update = typeof(TournamentInProgresManager).GetMethod("UpdateTournamentPanel", BindingFlags.NonPublic | BindingFlags.Instance);
                int me = UserController.Instance.User.id;
                // Builds a four-player list with the player at the given rank and the others under
                // negative ids, then applies it. It reports which effect is active right away, and
                // the 1.1-second wait spaces the calls apart.
                Func<long, int, string> effect = (chips, rank) =>
                {
                    var ranks = Enumerable.Range(1, 4).Select(r => new TournamentRank { rank = r, user_id = r == rank ? me : -r }).ToList();
                    ranks[rank - 1].chips = chips;
                    update.Invoke(panel, new object[] { new TournamentResult { id = "T1", user_Id = me, tournamentLeftTime = 200, chips = chips, ranks = ranks } });
                    string shown = (panel.RankChangeEffectArray[0].gameObject.activeSelf ? "up" : "") + (panel.RankChangeEffectArray[1].gameObject.activeSelf ? "down" : "");
                    Game.Wait(1.1f);
                    return shown;
                };
                // Each call is compared with the rank from the call before. From rank 4 to 2 with
                // 500 chips shows "up", staying at 2 shows nothing, and 2 to 3 shows "down". Zero
                // chips shows nothing even when the rank moves, as in the first call and in the
                // move to 1.
                Assert.Equal("", effect(0, 4));
                Assert.Equal("up", effect(500, 2));
                Assert.Equal("", effect(700, 2));
                Assert.Equal("down", effect(700, 3));
                Assert.Equal("", effect(0, 1));

                // One or two players: the rows past the list's end are hidden.
                Action<List<TournamentRank>> show = ranks => update.Invoke(panel, new object[] { new TournamentResult { id = "T1", user_Id = me, tournamentLeftTime = 200, chips = 500, ranks = ranks } });
                show(new List<TournamentRank> { new TournamentRank { rank = 1, user_id = me, chips = 500 } });
                Assert.Equal("#1", panel.rank1.RankText.text);
                Assert.False(panel.rank2.gameObject.activeSelf);
                Assert.False(panel.rank3.gameObject.activeSelf);
                show(new List<TournamentRank> { new TournamentRank { rank = 1, user_id = -1, chips = 900 }, new TournamentRank { rank = 2, user_id = me, chips = 500 } });
                Assert.Equal("#1", panel.rank1.RankText.text);
                Assert.Equal("#2", panel.rank2.RankText.text);
                Assert.True(panel.rank2.ProfileImg.gameObject.activeSelf);
                Assert.True(panel.rank2.gameObject.activeSelf);
                Assert.False(panel.rank3.gameObject.activeSelf);

                // The period's end with the player not in the list: the result shows, and the panel stops asking.
                var others = Enumerable.Range(1, 4).Select(r => new TournamentRank { rank = r, user_id = -r, chips = 100 }).ToList();
                // A complete result with tournamentLeftTime 0 opens the result panel. The player,
                // absent from a four-player list, is given rank 4.
                update.Invoke(panel, new object[] { new TournamentResult { id = "T1", user_Id = me, tournamentLeftTime = 0, complete = true, ranks = others } });
                Assert.True(machine.tournamentManager.ResultManager.gameObject.activeSelf);
                Assert.Equal("4th", machine.tournamentManager.ResultManager.FinalRankText.text);
                IEnumerator asking = panel.TournamentInprogress();
                Assert.True(asking.MoveNext());   // its first 8 seconds
                Assert.False(asking.MoveNext());
            });
        }

        [Fact]
        public void ABetFallsInTheFirstTournamentGroupWhoseBetCoversItAndABetAboveAllInTheLast()
        {
            // Loads economy.json from the test output directory and hands its economy and
            // slotEconomy sections to RegisterEconomy as a SimpleJson object.
            Engine.Reset();
            var economy = new GameObject("EconomyController").AddComponent<EconomyController>();
            JObject file = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "economy.json")));
            economy.RegisterEconomy((JsonObject)SimpleJson.SimpleJson.DeserializeObject(new JObject { ["economy"] = file["economy"], ["slotEconomy"] = file["slotEconomy"] }.ToString()));
            // The boundaries show that a group covers bets up to and including its limit: 1,500 is
            // still group 1 and 1,501 is group 2. Bets far above every limit, such as 3,000,000,
            // fall into group 3.
            var groups = new Dictionary<long, int> { { 300, 1 }, { 1500, 1 }, { 1501, 2 }, { 15000, 2 }, { 30000, 3 }, { 300000, 3 }, { 3000000, 3 } };
            foreach (var pair in groups) Assert.Equal(pair.Value, economy.GetTournamentGroup("DoubleDiamond", pair.Key).id);
        }
    }
}
