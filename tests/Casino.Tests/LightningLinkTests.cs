using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>Playing LightningLink and LightningLink2 as a player does, and the rules only they have.</summary>
    public class LightningLinkTests
    {
        /// <summary>A new install (no bundle downloaded) of the game, up to the machine.</summary>
        private static T Enter<T>(Server server, string level) where T : SlotMachine
        {
            AssetBundleManager.Reset();
            return Device.EnterMachine<T>(server, level);
        }

        /// <summary>
        /// Spins until a reply has what is wanted; each spin runs until the machine is idle again,
        /// watched each frame. (The tests' server seeds bring the wanted spin early; any seed does.)
        /// </summary>
        private static JObject SpinUntil(SlotMachine machine, SlotMachineTests.SpinReplies replies, Func<JObject, bool> wanted, Action watch = null)
        {
            for (int i = 0; i < 80; i++)
            {
                Program.Hold(Engine.FrameLength);
                Game.Wait(0.5f);
                Assert.True(Game.WaitFor(() => { watch?.Invoke(); return machine.IsInState("Idle") && replies.All.Count == i + 1; }, 400f));
                if (wanted(replies.Last)) return replies.Last;
            }
            throw new Exception("no such spin in 80");
        }

        private static JToken First(JObject reply) { return reply["result"]["firstSpin"]; }

        private static bool Plain(JObject reply)
        {
            return (int)First(reply)["freeSpinCount"] == 0 && !First(reply)["respinResult"]["respins"].Any();
        }

        /// <summary>Each reel (wheel, row) shows the board's symbol, and a ball its prize ("$75", "MINI").</summary>
        private static void AssertBoard(Func<int, int, SlotTile_LightningLink> tile, JToken matrix, JToken values)
        {
            for (int wheel = 0; wheel < 5; wheel++)
                for (int row = 0; row < 3; row++)
                {
                    string symbol = (string)matrix[wheel][row], value = (string)values[wheel][row];
                    Assert.Equal(Globals.Instance.GetItemIdByName(symbol), tile(wheel, row).GetTileType());
                    if (symbol != "ball") continue;
                    Assert.True(tile(wheel, row).NumberText.gameObject.activeSelf);
                    Assert.Equal(long.TryParse(value, out long chips) ? "$" + chips : value, tile(wheel, row).NumberText.text);
                }
        }

        /// <summary>The win label and the player bar end at the reply's numbers.</summary>
        private static void AssertPaid(SlotMachine machine, JObject reply)
        {
            long chips = (long)reply["user"]["player"]["chips"];
            Assert.True(Game.WaitFor(() => PlayerDataManager.Instance.chipsText.text == chips.ToString("#,##0"), 25f));
            Assert.Equal(((long)reply["result"]["fchips"]).ToString("#,##0"), machine.winLabel.text);
        }

        [Fact]
        public void LightningLinkIsDownloadedThenEnteredAndASpinStopsOnTheServersBoardWithItsBallPrizes()
        {
            Device.New();
            using (var server = new Server(9))
            using (var replies = new SlotMachineTests.SpinReplies())
            {
                var machine = Enter<LightningLink>(server, "LightningLink");
                Assert.Equal("300", machine.betLabel.text);
                var wheels = machine.GetComponentsInChildren<SlotWheel_LightningLink>().OrderBy(w => w.idx).ToArray();
                Assert.Equal(5, wheels.Length);

                JObject reply = SpinUntil(machine, replies, Plain);
                AssertBoard((w, r) => wheels[w].GetTileByIdx(r), First(reply)["firstSpinResult"]["matrix"], First(reply)["firstSpinResult"]["ball"]["valueMatrix"]);
                AssertPaid(machine, reply);
            }
        }

        [Fact]
        public void LightningLink2SpinStopsOnTheServersBoardWithItsBallPrizes()
        {
            Device.New();
            using (var server = new Server(9))
            using (var replies = new SlotMachineTests.SpinReplies())
            {
                var machine = Enter<LightningLink2>(server, "LightningLink2");
                var wheels = machine.GetComponentsInChildren<SlotWheel_LightningLink2>().OrderBy(w => w.Index).ToArray();
                Assert.Equal(5, wheels.Length);

                JObject reply = SpinUntil(machine, replies, Plain);
                AssertBoard((w, r) => wheels[w].GetHitTile(r), First(reply)["firstSpinResult"]["matrix"], First(reply)["firstSpinResult"]["ball"]["valueMatrix"]);
                AssertPaid(machine, reply);
            }
        }

        /// <summary>
        /// Six balls start the respins: each respin drops its balls into the reels, and at the end
        /// every ball on the board is struck and their prizes (the reply's win map) are added up.
        /// </summary>
        [Fact]
        public void LinkBallRespinsDropTheirBallsAndPayTheSumOfAllBallPrizes()
        {
            Device.New();
            using (var server = new Server(5))
            using (var replies = new SlotMachineTests.SpinReplies())
            {
                var machine = Enter<LightningLink>(server, "LightningLink");
                var wheels = machine.GetComponentsInChildren<SlotWheel_LightningLink>().OrderBy(w => w.idx).ToArray();

                JObject reply = SpinUntil(machine, replies, r => (int)First(r)["freeSpinCount"] == 0 && First(r)["respinResult"]["respins"].Any());
                JToken respin = First(reply)["respinResult"];
                var board = (JArray)First(reply)["firstSpinResult"]["matrix"].DeepClone();
                Assert.True(board.Sum(reel => reel.Count(s => (string)s == "ball")) >= 6);
                foreach (JToken drop in respin["respins"])
                    for (int wheel = 0; wheel < 5; wheel++)
                        for (int row = 0; row < 3; row++)
                            if ((string)drop["dropMatrix"][wheel][row] == "ball") board[wheel][row] = "ball";
                AssertBoard((w, r) => wheels[w].GetTileByIdx(r), board, respin["respins"].Last()["matrix"]);

                long prizes = respin["winMap"].Sum(reel => reel.Sum(v => (long)v));
                Assert.Equal((long)respin["chips"], prizes);
                Assert.Equal(prizes.ToString(), machine.transform.parent.Find("SlotBG/MachineFront/RespinWinBoxPopUp/WinPopupText").GetComponent<UnityEngine.UI.Text>().text);
                AssertPaid(machine, reply);
            }
        }

        /// <summary>
        /// LightningLink2's free spins cover reels 2 to 4 with the big wheel, which stops on the
        /// symbol the reply has there; after the free spins the reels are back.
        /// </summary>
        [Fact]
        public void LightningLink2FreeSpinsRollTheBigWheelOntoTheServersSymbol()
        {
            Device.New();
            using (var server = new Server(9))
            using (var replies = new SlotMachineTests.SpinReplies())
            {
                var machine = Enter<LightningLink2>(server, "LightningLink2");
                var wheels = machine.GetComponentsInChildren<SlotWheel_LightningLink2>().OrderBy(w => w.Index).ToArray();
                var bigWheel = machine.transform.parent.Find("SlotBG/MachineFront/BigSlotWheel").GetComponent<BigSlotWheel>();
                bool bigWheelShown = false;

                JObject reply = SpinUntil(machine, replies, r => (int)First(r)["freeSpinCount"] > 0, () => bigWheelShown |= bigWheel.gameObject.activeSelf);
                Assert.True(bigWheelShown);
                JToken last = reply["result"]["freeSpins"].Last()["firstSpinResult"];
                for (int row = 0; row < 3; row++)
                    Assert.True(Enumerable.Range(1, 3).All(w => (string)last["matrix"][w][row] == (string)last["matrix"][1][0]));
                Assert.Equal(Globals.Instance.GetItemIdByName((string)last["matrix"][1][0]), bigWheel.GetTileByIndex(0).GetTileType());
                Assert.False(bigWheel.gameObject.activeSelf);
                Assert.True(wheels.All(w => w.gameObject.activeSelf));
                AssertPaid(machine, reply);
            }
        }
    }
}
