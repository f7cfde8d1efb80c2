/*
 * Plays FiveXSliding, RapidFireSevens and TripleRedHotSevensFreespin against a fresh server and
 * checks what the player sees against the server's replies. Spins are tapped through Program.Hold,
 * and their outcome is read back from the machine's own reply fields by reflection, sometimes
 * while the spin is still running. Shown symbols are compared by name, with tile ids turned back
 * into names through Globals, and row 2 of each reel in a reply's matrix is treated as the middle
 * line. Feature tests keep spinning until a reply contains the feature, then check the reels, the
 * win label, and the counters the feature shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Casino.Tests
{
    /// <summary>FiveXSliding, RapidFireSevens and TripleRedHotSevensFreespin as a new player meets them.</summary>
    public class SlidingAndSevensTests
    {


        /// <summary>One tap of the spin button; waits for the whole spin (respins, free spins) to end.</summary>
        private static void SpinOnce(SlotMachine machine, float maxSeconds = 120f)
        {
            // A one-frame hold is a tap; the machine must leave Idle at once, and the test then
            // waits for it to come back to Idle.
            Program.Hold(Engine.FrameLength);
            Assert.False(machine.IsInState("Idle"));
            Assert.True(Game.WaitFor(() => machine.IsInState("Idle"), maxSeconds));
        }

        /// <summary>
        /// A new player's first spin: the reels end on the reply's last board (the first spin's, or
        /// its last respin's or free spin's) on the middle line, and the chips drop by the first
        /// tier's bet and rise by the reply's whole win, which the player bar shows.
        /// </summary>
        private static void FirstSpinLandsAndPays<T>(string level, Func<T, DDSpinResult> lastSpin, Func<T, long> won) where T : SlotMachine
        {
            // A new device and a new server make this the player's first spin, at the first bet
            // tier of 300.
            Device.New();
            using (var server = new Server())
            {
                T machine = Device.EnterMachine<T>(server, level);
                long chips = UserController.Instance.User.player.chips;
                Assert.Equal("300", machine.betLabel.text);
                SpinOnce(machine);
                Assert.Equal(PayLine(lastSpin(machine).matrix), MiddleLine(machine));
                // The bet of 300 is taken and the reply's whole win is added, for example 10,000 -
                // 300 + 1,500 = 11,200.
                Assert.Equal(chips - 300 + won(machine), UserController.Instance.User.player.chips);
                Assert.True(Game.WaitFor(() => PlayerDataManager.Instance.chipsText.text == UserController.Instance.User.player.chips.ToString("#,##0"), 25f));
            }
        }

        /// <summary>Spins until the reply has what `wanted` looks for, at most 60 spins; returns that reply.</summary>
        private static R SpinUntil<R>(SlotMachine machine, string replyField, Func<R, bool> wanted, Action<R> whileSpinning = null)
        {
            // Each round taps spin and first waits until either the machine is back in Idle or the
            // reply has arrived and been stored in the named field, so that whileSpinning can
            // watch a feature while it still plays.
            for (int i = 0; i < 60; i++)
            {
                Program.Hold(Engine.FrameLength);
                Assert.True(Game.WaitFor(() => machine.IsInState("Idle") || (Field<bool>(machine, "bGetResult") && Field<R>(machine, replyField) != null), 30f));
                R reply = Field<R>(machine, replyField);
                // whileSpinning runs only for the wanted reply, and while the machine is still
                // busy playing it.
                if (whileSpinning != null && wanted(reply)) whileSpinning(reply);
                // Free spins and respins can run long, so the wait for Idle allows up to 120
                // seconds.
                Assert.True(Game.WaitFor(() => machine.IsInState("Idle"), 120f));
                if (wanted(reply)) return reply;
                // Clears the stored reply; otherwise the next round's first wait could be
                // satisfied by this stale reply before the new one arrives.
                SetField(machine, replyField, null);
            }
            throw new Exception("60 spins without the feature");
        }

        private static T Field<T>(object target, string name)
        {
            // Reads an instance field, public or not, by name from the object's runtime type; if
            // no field has that name, GetField returns null and the call throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>The machine's reels, left to right.</summary>
        private static SlotWheelBase[] Reels(SlotMachine machine)
        {
            // Reels are ordered by GameObject name, which this code relies on to give left to
            // right.
            return machine.GetComponentsInChildren<SlotWheelBase>().OrderBy(w => w.name).ToArray();
        }

        /// <summary>The symbols on the middle line, by name.</summary>
        private static string[] MiddleLine(SlotMachine machine)
        {
            // The blank tile's id is matched first and named "blank"; every other id is turned
            // into a name through Symbol.
            return Reels(machine).Select(w => w.GetTileByIndex(GameDefines.WheelMiddleLineIndex).GetTileType())
                .Select(id => Globals.Instance.GetItemIdByName("blank") == id ? "blank" : Symbol(id)).ToArray();
        }

        private static string Symbol(int id)
        {
            // The names live in Globals' private static ItemNames, one array per game type,
            // indexed by tile id for the current game type.
            var names = (Dictionary<GameType, string[]>)typeof(Globals).GetField("ItemNames", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return names[GameDefines.CurGameType][id];
        }

        /// <summary>Row 2 of a reply's matrix: the pay line.</summary>
        private static string[] PayLine(List<List<string>> matrix)
        {
            // A reply's matrix holds one list per reel, so taking index 2 of each reel gives one
            // symbol per reel along the pay line.
            return matrix.Select(reel => reel[2]).ToArray();
        }

        [Fact]
        public void FiveXSlidingSpinLandsTheReplyOnTheMiddleLineAndPaysIt()
        {
            // With no respins, LastOrDefault gives null and the first spin's own board is used.
            FirstSpinLandsAndPays<FiveXSliding>("FiveXSliding",
                m => m.spinResult.firstSpin.respins.Cast<DDSpinResult>().LastOrDefault() ?? m.spinResult.firstSpin, m => m.spinResult.fchips);
        }

        [Fact]
        public void FiveXSlidingSlidesTheReelWithANudgeSymbolOntoTheMiddleLine()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<FiveXSliding>(server, "FiveXSliding");
                // A non-empty originMatrix means the reels landed and then slid; spins with
                // respins are skipped so the final board is the slid one.
                FiveXSlidingResponse reply = SpinUntil<FiveXSlidingResponse>(machine, "spinResult",
                    r => r.firstSpin.originMatrix.Count > 0 && r.firstSpin.respins.Count == 0);
                string[] landed = PayLine(reply.firstSpin.originMatrix);
                string[] final = PayLine(reply.firstSpin.matrix);
                Assert.NotEqual(landed, final);
                Assert.Contains(final, s => s.StartsWith("nudge"));
                Assert.Equal(final, MiddleLine(machine));

                // the T key slides reel 0 down two cells: each tile wrapped to the top takes the
                // slide's symbol (rows 1, then 0), and the others move down two rows
                SlotWheelBase reel = Reels(machine)[0];
                // Records rows 0 to 4 of reel 0 before the slide.
                int[] before = Enumerable.Range(0, 5).Select(row => reel.GetTileByIndex(row).GetTileType()).ToArray();
                Program.Actions["key"](new[] { "key", "T" });
                Game.Wait(1f);
                // After the slide the reel holds seven tiles: tile 0 takes the symbol from reply
                // row 0, tile 1 from reply row 1, and tiles 2 to 6 hold the five tiles recorded
                // before.
                int[] slid = Enumerable.Range(0, 7).Select(row => reel.GetTileByIndex(row).GetTileType()).ToArray();
                // Reply names are lowercased before being looked up as item ids.
                var rows = reply.firstSpin.matrix[0].Select(s => Globals.Instance.GetItemIdByName(s.ToLower()));
                Assert.Equal(rows.Take(2).Concat(before), slid);
            }
        }

        [Fact]
        public void FiveXSlidingRespinsTheOuterReelsHoldingTheMiddleOneAndPaysEveryStep()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<FiveXSliding>(server, "FiveXSliding");
                FiveXSlidingResponse reply = SpinUntil<FiveXSlidingResponse>(machine, "spinResult", r => r.firstSpin.respins.Count > 0);
                FiveXSlidingSpin respin = reply.firstSpin.respins.Last();
                // The middle reel, index 1, is held on the respin nudge while the outer reels
                // respin.
                Assert.Equal("nudge_respin", MiddleLine(machine)[1]);
                Assert.Equal(PayLine(respin.matrix), MiddleLine(machine));
                // The first spin's chips count only when it had wins, plus each respin's chips;
                // for example 0 + 400 + 250 = 650 must equal fchips.
                long won = (reply.firstSpin.wins.Count > 0 ? reply.firstSpin.chips : 0) + reply.firstSpin.respins.Sum(s => s.chips);
                Assert.Equal(won, reply.fchips);
                // The win label's thousands separators are removed before comparing.
                Assert.Equal(won == 0 ? "0" : won.ToString(), machine.winLabel.text.Replace(",", ""));
            }
        }

        [Fact]
        public void RapidFireSevensSpinLandsTheReplyOnTheMiddleLineAndPaysIt()
        {
            // Without free spins, LastOrDefault gives null and the first spin's board is expected.
            FirstSpinLandsAndPays<RapidFireSevens>("RapidFireSevens",
                m => m.spinResponse.freeSpins.LastOrDefault() ?? m.spinResponse.firstSpin, m => m.spinResponse.fchips);
        }

        [Fact]
        public void RapidFireSevensBetsUpAndDownWithTheChallengeInPlaceOfTheTournament()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<RapidFireSevens>(server, "RapidFireSevens");
                // This machine shows the challenge panel, and the tournament panel stays hidden.
                Assert.True(machine.challengeManager.gameObject.activeSelf);
                Assert.False(machine.tournamentManager.gameObject.activeSelf);
                machine.BetUpButton.Press();
                machine.BetUpButton.Press();
                machine.BetDownButton.Press();
                // From 300, up twice and down once leaves the bet one tier higher, at 600.
                Assert.Equal("600", machine.betLabel.text);
                Assert.Equal(600, machine.mTotalBetAmount);
                Assert.False(machine.tournamentManager.gameObject.activeSelf);
            }
        }

        [Fact]
        public void RapidFireSevensBonusOnTheThirdReelPlaysEveryFreeSpinAndTotalsThem()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<RapidFireSevens>(server, "RapidFireSevens");
                RapidFireSevensResponse reply = SpinUntil<RapidFireSevensResponse>(machine, "spinResponse", r => r.freeSpins.Count > 0);
                // The bonus symbol must be on reel index 2 of the pay line.
                Assert.Equal("bonus", PayLine(reply.firstSpin.matrix)[2]);
                Assert.Equal(PayLine(reply.freeSpins.Last().matrix), MiddleLine(machine));
                // The free spins' total is the whole win minus the first spin's own chips.
                Assert.Equal("Free Spins Total Win:" + (reply.fchips - reply.firstSpin.chips).ToString("#,##0") + "!", machine.FreespinMsgTextPro.text);
                Assert.Equal(reply.fchips == 0 ? "0" : reply.fchips.ToString(), machine.winLabel.text.Replace(",", ""));
                // The free-spin tip panel is hidden again once the free spins are over.
                Assert.False(machine.FreespinTipPanel.activeSelf);
            }
        }

        [Fact]
        public void TripleRedHotSevensFreespinSpinLandsTheReplyOnTheMiddleLineAndPaysIt()
        {
            // The reply is read from the machine's spinResponse field by reflection.
            Func<TripleRedHotSevensFreespin, TripleRedHotSevenFsResponse> reply = m => Field<TripleRedHotSevenFsResponse>(m, "spinResponse");
            FirstSpinLandsAndPays<TripleRedHotSevensFreespin>("TripleRedHotSevensFreespin",
                m => reply(m).freeSpins.LastOrDefault() ?? reply(m).firstSpin, m => reply(m).fchips);
        }

        [Fact]
        public void TripleRedHotSevensScattersStartFreeSpinsEachShowingItsMultiplier()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<TripleRedHotSevensFreespin>(server, "TripleRedHotSevensFreespin");
                var shown = new List<string>();
                var multipliers = new List<Sprite>();
                TripleRedHotSevenFsResponse reply = SpinUntil<TripleRedHotSevenFsResponse>(machine, "spinResponse", r => r.freeSpins.Count > 0, r =>
                {
                    // Each free spin: its count and its multiplier's art, while it rolls.
                    Text count = GameObject.Find("FreespinCanvas").transform.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();
                    for (int i = 0; i < r.freeSpins.Count; i++)
                    {
                        TripleRedHotSevenFsSpin spin = r.freeSpins[i];
                        // Waits until the machine is playing this free spin, records its count
                        // label and multiplier art, then waits until the machine moves on or
                        // returns to Idle.
                        Assert.True(Game.WaitFor(() => Field<TripleRedHotSevenFsSpin>(machine, "_curSpin") == spin, 60f));
                        shown.Add(count.text);
                        multipliers.Add(machine.FreespinMultiImage.sprite);
                        // The buy-credit button stays hidden during free spins and shows again
                        // afterwards.
                        Assert.False(machine.BuyCreditButton.gameObject.activeSelf);
                        Assert.True(Game.WaitFor(() => Field<TripleRedHotSevenFsSpin>(machine, "_curSpin") != spin || machine.IsInState("Idle"), 60f));
                    }
                });
                Assert.Equal(new[] { "scatter", "scatter", "scatter" }, PayLine(reply.firstSpin.matrix));
                // The count starts at the first spin's award and grows by each free spin's
                // retrigger after that spin's own label. Example: an award of 3 with the second
                // spin retriggering 2 gives 1/3, 2/3, 3/5, 4/5, 5/5.
                int total = reply.firstSpin.freeSpinCount;
                var expected = new List<string>();
                for (int i = 0; i < reply.freeSpins.Count; i++)
                {
                    expected.Add((i + 1) + "/" + total + " SPINS");
                    total += reply.freeSpins[i].freeSpinCount;
                }
                Assert.Equal(expected, shown);
                // The last label shows n of n, where n is the number of free spins in the reply.
                Assert.Equal(reply.freeSpins.Count + "/" + reply.freeSpins.Count + " SPINS", shown.Last());   // the last spin ends the count
                // Sprites start at multiplier 2, so multiplier 2 uses sprite 0 and multiplier 3
                // uses sprite 1.
                Assert.Equal(reply.freeSpins.Select(s => machine.FreespinMultiSprites[s.multiplier - 2]), multipliers);
                Assert.True(machine.BuyCreditButton.gameObject.activeSelf);
                // The count's background is hidden once the free spins end.
                Assert.False(GameObject.Find("FreespinCanvas").transform.Find("FreespinCountBG").gameObject.activeSelf);
            }
        }
    }
}
