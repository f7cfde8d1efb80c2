/*
 * Drives the DoubleDiamond and RedHotRespin machines through a simulated device and host, and
 * compares what the game shows with the JSON it logged. Each test calls Play, which starts a new
 * device and a Server, enters the machine from the lobby, and waits until the tournament bet range
 * appears. It then passes the found machine and a SpinReplies recorder to the test body.
 * SpinReplies listens to Debug.Logged while it lives and parses each logged reply that carries its
 * field. SpinOnce taps spin and waits for Idle, and the spin tests call it in loops until a reply
 * brings a win or a respin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>Playing DoubleDiamond and RedHotRespin as a player does, and the rules the play rests on.</summary>
    public class SlotMachineTests
    {
        /// <summary>The spin replies the game receives (or those holding another field), as it logs them.</summary>
        internal sealed class SpinReplies : IDisposable
        {
            /// <summary>
            /// Replies in arrival order; tests read its Count as the number of spin requests sent
            /// so far.
            /// </summary>
            public readonly List<JObject> All = new List<JObject>();
            /// <summary>
            /// Only log lines starting with this text are replies, and the JSON begins right after
            /// it.
            /// </summary>
            private const string Prefix = "Server returned data:";
            private readonly string field;
            /// <summary>
            /// The field is wrapped in quotes, so Take matches the quoted token and skips lines
            /// holding the word only unquoted; subscribing here means lines logged before
            /// construction are not collected.
            /// </summary>
            public SpinReplies(string field = "matrix") { this.field = "\"" + field + "\""; Debug.Logged += Take; }
            private void Take(string line)
            {
                // Lines with the prefix but without the field are skipped, so with the default
                // only replies carrying a matrix are kept; the text after the prefix must be a
                // JSON object or Parse throws inside the log handler.
                if (line.StartsWith(Prefix) && line.Contains(field)) All.Add(JObject.Parse(line.Substring(Prefix.Length)));
            }
            /// <summary>
            /// Null until the first matching reply, which the spin loops treat as "no spin yet".
            /// </summary>
            public JObject Last { get { return All.LastOrDefault(); } }
            /// <summary>
            /// Unsubscribes so log lines from later tests are not added here; the using block in
            /// Play relies on it.
            /// </summary>
            public void Dispose() { Debug.Logged -= Take; }
        }

        /// <summary>
        /// A new player (server stand-in, new device) logs in and enters the machine from the lobby;
        /// play runs once the machine is idle and its tournament has started.
        /// </summary>
        internal static void Play<T>(string level, Action<T, SpinReplies> play, string tournamentSeconds = null) where T : SlotMachine
        {
            // A fresh device for each test, so data saved by another test does not change the
            // start.
            Device.New();
            // Both are disposed when play returns, the recorder first and then the server.
            using (var server = new Server(tournamentSeconds: tournamentSeconds))
            using (var replies = new SpinReplies())
            {
                Device.EnterMachine<T>(server, level);
                // The bet range label stays empty until the tournament data has arrived, so a
                // non-empty label marks the machine as ready; after 60 seconds the test fails.
                Assert.True(Game.WaitFor(() => Program.Machine().tournamentManager.InProgressManager.BetRangeText.text != "", 60f));
                // The machine is looked up by type, so T must match the level's machine component;
                // SlotMachine matches any machine.
                play(UnityEngine.Object.FindObjectOfType<T>(), replies);
            }
        }

        /// <summary>Taps spin and runs frames until the spin and everything it shows are over and the machine is idle again.</summary>
        internal static void SpinOnce(SlotMachine machine)
        {
            // Holding for one frame is a tap; a hold past HoldToAutoSpinTime starts auto spin
            // instead, as the auto spin test shows.
            Program.Hold(Engine.FrameLength);
            // Gives the machine time to leave Idle, so the next wait cannot pass before the spin
            // has begun.
            Game.Wait(0.5f);
            Assert.True(Game.WaitFor(() => machine.IsInState("Idle"), 120f));
        }

        /// <summary>Every reel shows the reply's column, top to bottom, by symbol id.</summary>
        private static void AssertReelsShow(SlotMachine machine, JToken matrix)
        {
            // idx picks each reel's column in the reply. Both reel types are checked because a
            // machine may have either kind.
            foreach (var wheel in machine.GetComponentsInChildren<SlotWheel>()) AssertColumn(matrix[wheel.idx], row => wheel.GetHitTile(row).GetTileType());
            foreach (var wheel in machine.GetComponentsInChildren<SlotWheel_Respin>()) AssertColumn(matrix[wheel.idx], row => wheel.GetHitTile(row).GetTileType());
        }

        private static void AssertColumn(JToken column, Func<int, int> shown)
        {
            // Reply symbol names are turned into item ids through Globals, and the hit tile in
            // each row, from 0 to ResultCellNumPerLine minus one, must carry the same id.
            for (int row = 0; row < GameDefines.ResultCellNumPerLine; row++) Assert.Equal(Globals.Instance.GetItemIdByName((string)column[row]), shown(row));
        }

        /// <summary>The player bar's chips and the win label end at the reply's numbers.</summary>
        private static void AssertCountedUpTo(SlotMachine machine, JObject reply, long win)
        {
            long chips = (long)reply["user"]["player"]["chips"];
            // The user model must already hold the reply's balance, before any count-up on screen.
            Assert.Equal(chips, UserController.Instance.User.player.chips);
            // The on-screen counter counts up, so it gets up to 25 seconds and is compared in
            // grouped form; for example, 101500 must read "101,500".
            Assert.True(Game.WaitFor(() => PlayerDataManager.Instance.chipsText.text == chips.ToString("#,##0"), 25f));
            // The win label is checked once the chip counter has finished.
            Assert.Equal(win.ToString("#,##0"), machine.winLabel.text);
        }

        [Theory]
        [InlineData("DoubleDiamond")]
        [InlineData("RedHotRespin")]
        public void EnteringAMachineFromTheLobbyShowsItsReelsBetAndTournament(string level)
        {
            Play<SlotMachine>(level, (machine, replies) =>
            {
                Assert.Equal(level, machine.SlotID);
                // A machine has three reels, counted across both reel types.
                Assert.Equal(3, machine.GetComponentsInChildren<SlotWheel>().Length + machine.GetComponentsInChildren<SlotWheel_Respin>().Length);
                // A new player enters with 100,000 chips at the lowest bet, 300, and the
                // tournament covers bets from 300 to 1,500.
                Assert.Equal("300", machine.betLabel.text);
                Assert.Equal("100,000", PlayerDataManager.Instance.chipsText.text);
                Assert.Equal("300 - 1,500", machine.tournamentManager.InProgressManager.BetRangeText.text);
            });
        }

        [Fact]
        public void ASpinStopsOnTheServersSymbolsAndCountsTheWinAndChipsUpToTheReply()
        {
            Play<DoubleDiamond>("DoubleDiamond", (machine, replies) =>
            {
                // Spins until the last reply has non-zero fchips, at most 40 times; on the first
                // pass Last is null.
                for (int i = 0; i < 40 && (replies.Last == null || (long)replies.Last["result"]["fchips"] == 0); i++)
                {
                    long before = UserController.Instance.User.player.chips;
                    SpinOnce(machine);
                    // Each tap sends exactly one request, so after spin i+1 there are i+1 replies.
                    Assert.Equal(i + 1, replies.All.Count);
                    // The reply balance must equal the earlier balance minus the 300 bet plus
                    // fchips and bonus; for example, 100,000 chips with a 600 win and no bonus
                    // gives 100,300 in the reply.
                    Assert.Equal(before - 300, (long)replies.Last["user"]["player"]["chips"] - (long)replies.Last["result"]["fchips"] - (long)replies.Last["expAndLevelAndBonus"]["bonus"]);
                    AssertReelsShow(machine, replies.Last["result"]["matrix"]);
                }
                long win = (long)replies.Last["result"]["fchips"];
                // Fails if 40 spins pass without a win.
                Assert.True(win > 0);
                AssertCountedUpTo(machine, replies.Last, win);
            });
        }

        [Fact]
        public void HoldingSpinAutoSpinsUntilSpinIsPressedAgainThenHomeGoesToTheLobby()
        {
            Play<DoubleDiamond>("DoubleDiamond", (machine, replies) =>
            {
                // Holding past HoldToAutoSpinTime switches the machine to AutoSpin without any
                // further input.
                Program.Hold(machine.HoldToAutoSpinTime + 0.5f);
                Assert.True(machine.IsInState("AutoSpin"));
                // Three replies show that auto spin keeps spinning by itself and stays in
                // AutoSpin.
                Assert.True(Game.WaitFor(() => replies.All.Count >= 3, 120f));
                Assert.True(machine.IsInState("AutoSpin"));

                // A tap during auto spin stops it; the spin in flight finishes and the machine
                // returns to Idle.
                Program.Hold(Engine.FrameLength);
                Assert.True(Game.WaitFor(() => machine.IsInState("Idle"), 120f));
                int spins = replies.All.Count;
                // Ten quiet seconds without a new reply show that no spin was sent after stopping.
                Game.Wait(10f);
                Assert.Equal(spins, replies.All.Count);

                Game.Touch("HomeButton");
                Assert.True(Game.WaitFor(() => Application.loadedLevelName == "Lobby", 60f));
            });
        }

        [Fact]
        public void BetButtonsStepThroughTheTiersAndStopAtTheEnds()
        {
            Play<DoubleDiamond>("DoubleDiamond", (machine, replies) =>
            {
                // Twelve presses go past the top. The index stops at 9, so tiers run from 0 to 9,
                // with a top bet of 300,000 and 150,000 one tier lower.
                for (int i = 0; i < 12; i++) Program.Actions["betup"](new[] { "betup" });
                Assert.Equal(9, machine.betTierIndex);
                Assert.Equal("300,000", machine.betLabel.text);
                Program.Actions["betdown"](new[] { "betdown" });
                Assert.Equal("150,000", machine.betLabel.text);
                // Pressing down past the bottom stays at tier 0, with a total bet of 300.
                for (int i = 0; i < 12; i++) Program.Actions["betdown"](new[] { "betdown" });
                Assert.Equal(0, machine.betTierIndex);
                Assert.Equal(300, machine.mTotalBetAmount);
                Assert.Equal("300", machine.betLabel.text);
            });
        }

        [Fact]
        public void ARedHotRespinSpinWithARespinRollsTheOuterReelsAgainAndPaysBothParts()
        {
            Play<RedHotRespin>("RedHotRespin", (machine, replies) =>
            {
                // Spins until a reply carries a respin part, at most 40 times.
                for (int i = 0; i < 40 && (replies.Last == null || replies.Last["result"]["respin"] == null); i++) SpinOnce(machine);
                JObject reply = replies.Last;
                JToken respin = reply["result"]["respin"];
                Assert.NotNull(respin);
                // In the first matrix, column 1 at row 2 holds the respin symbol.
                Assert.Equal("respin", (string)reply["result"]["matrix"][1][2]);
                // Once the machine is idle, the respin has played and its flag is cleared.
                Assert.False(machine.bNeedRespin);
                // The reels end on the respin matrix, not on the first one.
                AssertReelsShow(machine, respin["matrix"]);
                // The win counts both parts; for example, 300 chips from the spin and 900 from the
                // respin show as "1,200".
                AssertCountedUpTo(machine, reply, (long)reply["result"]["chips"] + (long)respin["chips"]);

                // a tile's expect-win glow, stopped when its reel stops, shows again on a later spin
                SlotTile_Respin tile = machine.GetComponentsInChildren<SlotWheel_Respin>()[0].GetHitTile(0);
                // Stopping the glow hides it, and showing it again must turn it back on.
                tile.ShowExpectWinEffect();
                tile.StopExpectWinEffect();
                Assert.False(tile.ExpectWinHighlight.gameObject.activeSelf);
                tile.ShowExpectWinEffect();
                Assert.True(tile.ExpectWinHighlight.gameObject.activeSelf);

                // Spin pressed during an auto spin that brings a respin: the respin plays, then auto spin stops.
                int spins = replies.All.Count;
                // A long hold starts auto spin, which runs until a reply carries a respin, for up
                // to 400 seconds.
                Program.Hold(machine.HoldToAutoSpinTime + 0.5f);
                Assert.True(Game.WaitFor(() => replies.All.Count > spins && replies.Last["result"]["respin"] != null, 400f));
                // Auto spin is still on after the respin reply.
                Assert.True(machine.IsInState("AutoSpin"));
                spins = replies.All.Count;
                // The tap comes after the respin reply, and the machine must then reach Idle and
                // send nothing more for ten seconds.
                Program.Hold(Engine.FrameLength);
                Assert.True(Game.WaitFor(() => machine.IsInState("Idle"), 120f));
                Game.Wait(10f);
                Assert.Equal(spins, replies.All.Count);
                Assert.True(machine.IsInState("Idle"));
            });
        }

        [Fact]
        public void SpinningWithTooFewChipsOpensTheOutOfCreditPopupAndSendsNothing()
        {
            Play<DoubleDiamond>("DoubleDiamond", (machine, replies) =>
            {
                // 299 is one chip below the 300 bet. Only the model is changed here.
                UserController.Instance.User.player.chips = 299;
                Program.Hold(Engine.FrameLength);
                Game.Wait(3f);
                Assert.True(PlayerDataManager.Instance.outOfCreditManager.gameObject.activeSelf);
                Assert.True(machine.IsInState("Idle"));
                // The spin was refused before any request went out.
                Assert.Empty(replies.All);
                // No chips were taken, so the label still shows the entering balance.
                Assert.Equal("100,000", PlayerDataManager.Instance.chipsText.text);
                // The popup's message text must be on screen.
                Assert.Contains("OutOfCreditMessage: Not enough chips for this bet", Game.Screen());
                Game.Touch("OutOfCreditCloseButton");
                // The close button hides the popup again.
                Assert.False(PlayerDataManager.Instance.outOfCreditManager.gameObject.activeSelf);
            });
        }

        [Fact]
        public void EscapeGoesBackToTheLobby()
        {
            Play<RedHotRespin>("RedHotRespin", (machine, replies) =>
            {
                // Escape in idle leaves for the lobby, and afterwards no machine is found.
                Program.Actions["escape"](new[] { "escape" });
                Assert.True(Game.WaitFor(() => Application.loadedLevelName == "Lobby", 60f));
                Assert.Null(Program.Machine());

                // an escape while the reels roll keeps the machine, and one in idle enters the lobby once
                var lobbyEntries = new List<string>();
                // Counts lobby entries by their log line, so a double entry would show as two.
                Action<string> take = line => { if (line == "Enter scene:Lobby") lobbyEntries.Add(line); };
                Debug.Logged += take;
                try
                {
                    // The same escape rules are checked on five levels in turn, each entered from
                    // the lobby.
                    foreach (string level in new[] { "RedHotRespin", "DoubleDiamond", "QuickHit", "LightningLink", "LightningLink2" })
                    {
                        Program.Enter(level);
                        Assert.True(Game.WaitFor(() => Application.loadedLevelName == level && Program.Machine() != null && Program.Machine().IsInState("Idle"), 60f));
                        SlotMachine other = Program.Machine();
                        // Cleared after arriving, so only entries caused by the escapes below are
                        // counted.
                        lobbyEntries.Clear();
                        // A tap, then 0.3 seconds, so the escape lands while the reels are still
                        // rolling.
                        Program.Hold(Engine.FrameLength);
                        Game.Wait(0.3f);
                        Program.Actions["escape"](new[] { "escape" });
                        Game.Wait(0.5f);
                        Assert.Empty(lobbyEntries);
                        // The escape during the spin left the level and the machine unchanged.
                        Assert.Same(other, Program.Machine());
                        // Waits up to 300 seconds for the spin and everything it shows to end.
                        Assert.True(Game.WaitFor(() => other.IsInState("Idle"), 300f));
                        Program.Actions["escape"](new[] { "escape" });
                        Assert.True(Game.WaitFor(() => Application.loadedLevelName == "Lobby", 60f));
                        // The escape from idle enters the lobby exactly once.
                        Assert.Single(lobbyEntries);
                    }
                }
                finally
                {
                    // Runs even when an assertion fails, so this handler does not see log lines
                    // from later tests.
                    Debug.Logged -= take;
                }
            });
        }

        // ---- the rules the play rests on ----

        [Fact]
        public void InitBetPicksTheHighestTierAFiftiethOfTheChipsAffordsExceptOnTheFirstVisits()
        {
            Play<DoubleDiamond>("DoubleDiamond", (machine, replies) =>
            {
                // Chip balance mapped to the expected total bet. 100,000 / 50 = 2,000, and the
                // highest tier not above that is 1,500. 1,000 / 50 = 20 is below every tier, so
                // the bet is the lowest, 300.
                var chipsToBet = new Dictionary<long, long> { { 1000, 300 }, { 100000, 1500 }, { 1000000, 15000 }, { 100000000, 300000 } };
                // With EnterSlotCount at 0 the fiftieth rule applies to each balance.
                UserController.Instance.EnterSlotCount = 0;
                foreach (var pair in chipsToBet)
                {
                    UserController.Instance.User.player.chips = pair.Key;
                    machine.InitBet();
                    Assert.Equal(pair.Value, machine.mTotalBetAmount);
                    // GetBet counts tiers from 1, so the tier index plus one gives the same bet.
                    Assert.Equal(pair.Value, EconomyController.Instance.GetSlotEconomy("DoubleDiamond").GetBet(machine.betTierIndex + 1));
                }
                UserController.Instance.EnterSlotCount = 1;
                // At EnterSlotCount 1, InitBet picks tier 0 even with the last balance of
                // 100,000,000 chips.
                machine.InitBet();
                Assert.Equal(0, machine.betTierIndex);
            });
        }
    }
}
