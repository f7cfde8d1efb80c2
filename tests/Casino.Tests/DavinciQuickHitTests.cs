/*
 * Plays DavinciDiamond and QuickHit against a local server. It compares what the reels show and
 * what the player holds with the spin reply each machine kept, read from private fields by
 * reflection. SpinOnce holds the spin button for one frame and then waits up to 300 seconds for
 * the Idle state, room enough for tumbles and free spins. The remaining tests drive one
 * DavinciDiamond reel's tumble directly and check QuickHit's reward labels after one bet increase.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Host;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Casino.Tests
{
    /// <summary>DavinciDiamond (tumbling reels, free spins) and QuickHit (quick hit rewards by bet) as a player meets them.</summary>
    public class DavinciQuickHitTests
    {


        /// <summary>Presses and releases spin, then waits until the machine is idle again.</summary>
        private static void SpinOnce(SlotMachine machine)
        {
            Program.Hold(Engine.FrameLength);
            Assert.True(Game.WaitFor(() => machine.IsInState("Idle"), 300f));
        }

        private static T Field<T>(object target, string name)
        {
            // Reads a private instance field by name. A wrong name makes GetField return null, and
            // this line then throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void DavinciDiamondSpinTumblesThroughItsFreeSpinsToTheRepliesLastBoardAndPaysIt()
        {
            Device.New();
            using (var server = new Server(49))
            {
                var machine = Device.EnterMachine<DavinciDiamond>(server, "DavinciDiamond");
                long chips = UserController.Instance.User.player.chips;
                SpinOnce(machine);

                var reply = Field<DVSpinResponse>(machine, "spinResponse");
                // the seed's first spin tumbles, then plays free spins that tumble too
                Assert.True(reply.firstSpin.spinResults.Count > 1 && reply.bonusSpins.Count > 0 && reply.bonusSpins.Any(spin => spin.spinResults.Count > 1));
                // The first spin's last tumble result is the board the reels should end on,
                // indexed by reel first and then row.
                List<List<string>> board = reply.firstSpin.spinResults.Last().matrix;
                // Reels are sorted by idx so that list position matches the reply's reel index.
                var wheels = machine.GetComponentsInChildren<SlotWheel_Davinci>().OrderBy(w => w.idx).ToList();
                for (int reel = 0; reel < 5; reel++)
                    for (int row = 0; row < 3; row++)
                        Assert.Equal(Globals.Instance.GetItemIdByName(board[reel][row]), wheels[reel].GetTileByIdx(row).GetTileType());
                // The balance moves by the reply's cost and its whole pay.
                Assert.Equal(chips - reply.cost + reply.fchips, UserController.Instance.User.player.chips);
                Assert.Equal(reply.fchips.ToString("#,##0"), machine.winLabel.text);
            }
        }

        [Fact]
        public void DavinciDiamondTumbleDropsNewSymbolsOntoTheEmptiedRowsLowestFirst()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<DavinciDiamond>(server, "DavinciDiamond");
                var wheel = machine.GetComponentsInChildren<SlotWheel_Davinci>().First(w => w.idx == 0);
                // Rows 0 to 2 get types 0, 1 and 2, so each tile's source can be told apart after
                // the drop.
                for (int row = 0; row < 3; row++) wheel.SetTileType(row, row);

                // Removing rows 0 and 2 leaves only type 1, on row 1.
                wheel.CancelItems(new List<int> { 0, 2 });
                float wait = wheel.SetDropItemsAndDrop(new List<int> { 5, 6 }, 0.1f);
                // the removal effect (1s), the top symbol's fall of 5 rows at 0.1s each, then 0.5s
                Assert.Equal(1f + 0.5f + 0.5f, wait, 3);
                // Three seconds outlasts the 2 seconds the drop returned.
                Game.Wait(3f);

                // row 1 falls to the bottom; the first dropped symbol lands on row 1, the second on top
                Assert.Equal(new[] { 6, 5, 1 }, Enumerable.Range(0, 3).Select(row => wheel.GetTileByIdx(row).GetTileType()));
            }
        }

        [Fact]
        public void QuickHitSpinStopsOnTheRepliesSymbolsAndPaysIt()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<QuickHit>(server, "QuickHit");
                long chips = UserController.Instance.User.player.chips;
                SpinOnce(machine);

                // The kept reply's result member is read as a DDSpinResult, whose matrix is
                // indexed by reel and then row.
                var reply = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)Field<JsonObject>(machine, "spinResult")["result"]);
                var wheels = machine.GetComponentsInChildren<SlotWheel_QuickHit>().OrderBy(w => w.Index).ToList();
                for (int reel = 0; reel < 5; reel++)
                    for (int row = 0; row < 3; row++)
                        Assert.Equal(Globals.Instance.GetItemIdByName(reply.matrix[reel][row]), wheels[reel].GetTileByIndex(row).GetTileType());
                Assert.Equal(chips - reply.cost + reply.fchips, UserController.Instance.User.player.chips);
            }
        }

        [Fact]
        public void QuickHitRewardsFollowTheBet()
        {
            Device.New();
            using (var server = new Server())
            {
                var machine = Device.EnterMachine<QuickHit>(server, "QuickHit");
                // One press raises the bet, and the 0.5 seconds let the labels refresh.
                machine.BetUpButton.Press();
                Game.Wait(0.5f);

                Assert.Equal(600, machine.mTotalBetAmount);
                // The rewards are 20, 50, 100, 200 and 1,000 times the 600 total bet.
                Assert.Equal(new[] { "12,000", "30,000", "60,000", "120,000", "600,000" }, machine.QuickHitRewardTextList.Select(label => label.text));
            }
        }
    }
}
