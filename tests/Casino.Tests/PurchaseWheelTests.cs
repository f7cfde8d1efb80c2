/*
 * Drives the lobby's purchase bonus wheel and the big-win wheel through the UI, with
 * StandInStore.Pays deciding whether a buy goes through. When a buy is paid, the server's reply is
 * caught from the log (the "Server returned data:" line containing "slice"), and the test checks
 * that the wheel's final angle lands on that slice, that the chips grow by the won amount, and
 * that exactly one completed transaction is saved under "TransactionKey". When a buy is unpaid,
 * the wheel keeps angle 0, the chips stay unchanged, and no transaction is stored. Pays and the
 * log hook are static, so finally always resets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.SceneScripts.Lobby;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The lobby's purchase bonus wheel: opened, bought unpaid and paid; the big-win wheel's offer bought unpaid and paid.</summary>
    public class PurchaseWheelTests
    {
        /// <summary>
        /// Enters the lobby, taps the wheel button, and gives the pop-up half a second to open
        /// before looking up its manager.
        /// </summary>
        private static PbwWheelManager OpenWheel(Server server)
        {
            Device.EnterLobby(server);
            Game.Touch("PbwWheelButton");
            Game.Wait(0.5f);
            return UnityEngine.Object.FindObjectOfType<PbwWheelManager>();
        }

        [Fact]
        public void TheWheelShowsTheEconomySlicesAndAnUnpaidBuyNeitherSpinsNorPays()
        {
            Device.New();
            using (var server = new Server())
            {
                PbwWheelManager wheel = OpenWheel(server);
                long chips = UserController.Instance.User.player.chips;
                // The wheel's items must show the economy's slice multipliers, in the same order,
                // as "Nx".
                Assert.Equal(EconomyController.Instance.Economy.pbwWheel.wheel.Select(s => s.multiplier + "x"),
                             wheel.LuckyWheelRoll.GetComponentsInChildren<LuckyWheelItem>().Select(item => item.MultiplierText.text));
                Assert.Equal("20x", wheel.CreditText.text);
                // The question mark stands in the label until the multiplier of a paid spin is
                // known, as the paid test shows.
                Assert.Equal("260,000 x ?", wheel.WinChipText.text);

                Game.Touch("PbwSpinButton");
                // Twelve seconds give a spin plenty of time to happen, so an angle still at 0
                // afterwards means the wheel never turned.
                Game.Wait(12f);
                Assert.Equal(0f, wheel.LuckyWheelRoll.transform.localEulerAngles.z);
                Assert.False(wheel.purchasePopup.activeSelf);
                Assert.Equal("260,000 x ?", wheel.WinChipText.text);
                Assert.Equal(chips, UserController.Instance.User.player.chips);
                // An empty "TransactionKey" means no purchase was recorded.
                Assert.Equal(string.Empty, PlayerPrefs.GetString("TransactionKey"));
            }
        }

        [Fact]
        public void APaidBuySpinsToTheServersSliceCountsTheChipsUpAndCompletesTheTransaction()
        {
            Device.New();
            var replies = new List<string>();
            // Keeps only the reply lines that carry a slice, so exactly one line is expected per
            // paid spin.
            Action<string> keepReply = line => { if (line.StartsWith("Server returned data:") && line.Contains("slice")) replies.Add(line); };
            Debug.Logged += keepReply;
            StandInStore.Pays = true;
            try
            {
                using (var server = new Server())
                {
                    PbwWheelManager wheel = OpenWheel(server);
                    long chips = UserController.Instance.User.player.chips;
                    Game.Touch("PbwSpinButton");
                    Assert.True(Game.WaitFor(() => wheel.purchasePopup.activeSelf, 60f));

                    // Single fails if the log held no slice reply or more than one; the prefix is
                    // cut off and the rest is parsed as JSON.
                    JToken result = JObject.Parse(replies.Single().Substring("Server returned data:".Length))["result"];
                    // Slice ids start at 1, so id 4 is index 3.
                    int hitIndex = (int)result["slice"]["id"] - 1;
                    // Each slice is 36 degrees wide; adding 540 and taking the remainder again
                    // maps the sum into -180 to 180. Example: angle 250 and index 3 give 250 + 108
                    // = 358, then (358 + 540) % 360 - 180 = -2, which is within 15 degrees of the
                    // slice's centre.
                    float offset = ((wheel.LuckyWheelRoll.transform.localEulerAngles.z + 36 * hitIndex) % 360 + 540) % 360 - 180;
                    Assert.InRange(offset, -15f, 15f);
                    Assert.Equal("260,000 x " + result["slice"]["multiplier"], wheel.WinChipText.text);

                    // The paid spin adds the reply's chips to the chips the player had before the
                    // buy.
                    long total = chips + (long)result["chips"];
                    Assert.Equal(total, UserController.Instance.User.player.chips);
                    // The bar counts up to the new total, so the test waits 5.5 seconds before
                    // reading its text.
                    Game.Wait(5.5f);
                    Assert.Equal(total.ToString("#,##0"), PlayerDataManager.Instance.chipsText.text);

                    // The one saved transaction must be marked complete and typed "pbw".
                    Transaction transaction = JsonHelper.DeserializeObject<Transactions>(PlayerPrefs.GetString("TransactionKey")).transactionList.Single();
                    Assert.True(transaction.complete);
                    Assert.Equal("pbw", transaction.goodType);

                    // Closed while the result still shows, the wheel spins again on the next paid buy.
                    Game.Touch("PbwCloseButton");
                    // Reopening the wheel after closing it mid-result must allow a new paid spin,
                    // which shows up as a second slice reply.
                    Game.Touch("PbwWheelButton");
                    Game.Wait(0.5f);
                    Game.Touch("PbwSpinButton");
                    Assert.True(Game.WaitFor(() => wheel.purchasePopup.activeSelf, 60f));
                    Assert.Equal(2, replies.Count);
                }
            }
            finally
            {
                StandInStore.Pays = false;
                Debug.Logged -= keepReply;
            }
        }

        [Fact]
        public void TheBigWinWheelsOfferBoughtUnpaidAwardsNothingAndPaidSpinsToTheServersSliceOnTheWin()
        {
            Device.New();
            var replies = new List<string>();
            Action<string> keepReply = line => { if (line.StartsWith("Server returned data:") && line.Contains("slice")) replies.Add(line); };
            Debug.Logged += keepReply;
            try
            {
                using (var server = new Server())
                {
                    Device.EnterLobby(server);
                    BigWinWheelManager wheel = PlayerDataManager.Instance.bigWinWheelManager;
                    long chips = UserController.Instance.User.player.chips;
                    // 40000 is the win the offer multiplies, shown as "40,000 x ?".
                    wheel.Open(40000);
                    Game.Touch("BigWinWheelBuyButton");
                    Game.Wait(12f);
                    Assert.Equal(0f, wheel.LuckyWheelRoll.transform.localEulerAngles.z);
                    Assert.Equal("40,000 x ?", wheel.WinChipText.text);
                    Assert.Equal(chips, UserController.Instance.User.player.chips);
                    Assert.Equal(string.Empty, PlayerPrefs.GetString("TransactionKey"));
                    Game.Touch("BigWinWheelCloseButton");
                    Assert.False(wheel.gameObject.activeSelf);

                    // Paying is switched on only now, so that this same offer can be bought a
                    // second time, paid.
                    StandInStore.Pays = true;
                    wheel.Open(40000);
                    Game.Touch("BigWinWheelBuyButton");
                    Assert.True(Game.WaitFor(() => !wheel.WinChipText.text.EndsWith("?"), 60f));
                    JToken result = JObject.Parse(replies.Single().Substring("Server returned data:".Length))["result"];
                    // Uses the same angle mapping as the purchase wheel, but the big-win wheel
                    // must stop within half a degree of the slice.
                    float offset = ((wheel.LuckyWheelRoll.transform.localEulerAngles.z + 36 * ((int)result["slice"]["id"] - 1)) % 360 + 540) % 360 - 180;
                    Assert.InRange(offset, -0.5f, 0.5f);
                    Assert.Equal("40,000 x " + result["slice"]["multiplier"], wheel.WinChipText.text);
                    // The award is the offered 40000 times the slice's multiplier; multiplier 3,
                    // for example, adds 120,000 chips.
                    long total = chips + 40000 * (int)result["slice"]["multiplier"];
                    Assert.Equal(total, UserController.Instance.User.player.chips);
                    Game.Wait(5.5f);
                    Assert.Equal(total.ToString("#,##0"), PlayerDataManager.Instance.chipsText.text);
                    Transaction transaction = JsonHelper.DeserializeObject<Transactions>(PlayerPrefs.GetString("TransactionKey")).transactionList.Single();
                    Assert.True(transaction.complete);
                    Assert.Equal("bigWin", transaction.goodType);
                }
            }
            finally
            {
                StandInStore.Pays = false;
                Debug.Logged -= keepReply;
            }
        }
    }
}
