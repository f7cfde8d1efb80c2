/*
 * Checks the player bar as a player meets it: a spin with a large enough bet raises the level and
 * shows the level-up window, its bonus and the bar, and the rating prompt's cancel and rate
 * answers are kept across a reboot on the same device and reset only for a new build. Every rating
 * check goes through CanRateLongAfterTheLastAward, which pushes the last award far into the past
 * so that the stored answers and the build decide the outcome. Tests that change shared static
 * state (the culture, Application.version, the log hook) undo it in finally, since all tests run
 * in one process.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.Casino.Scripts.Controller;
using Host;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The persistent player bar and its pop-ups as a player meets them.</summary>
    public class PlayerBarTests
    {
        /// <summary>A player whose last rating award is long past, so only the prompt's answers decide.</summary>
        private static bool CanRateLongAfterTheLastAward()
        {
            // A timestamp long in the past, written onto the live user object, takes the time
            // since the last award out of CanRateApp's decision.
            UserController.Instance.User.awardTimeStamps.lastRatingAwardTimeStamp = "2020-01-01T00:00:00.000Z";
            return UserController.Instance.CanRateApp();
        }

        [Fact]
        public void ALevelUpAfterASpinShowsTheWindowWithItsBonusAndTheBar()
        {
            SlotMachineTests.Play<DoubleDiamond>("DoubleDiamond", (machine, replies) =>
            {
                PlayerDataManager bar = PlayerDataManager.Instance;
                while (machine.mTotalBetAmount < 3000) Program.Actions["betup"](new[] { "betup" });
                // Holding the spin button for a single frame is one tap.
                Program.Hold(Engine.FrameLength);
                Assert.True(Game.WaitFor(() => bar.levelUpWindow.activeSelf, 30f));
                Assert.Equal("2", bar.levelUpLevelText.text);
                Assert.Equal("2", bar.levelText.text);
                // The fill is (3000 - 2000) / (6000 - 2000) = 1000 / 4000 = 0.25, compared to
                // three decimal places.
                Assert.Equal(0.25f, bar.levelBar.fillAmount, 3);   // exp 3000 between 2000 and 6000
                Game.Wait(1.5f);
                Assert.Equal("2,000", bar.levelUpBonusText.text);
                // The local chip count must equal the chips in the last server reply, so the
                // level-up bonus is already inside the server's number.
                Assert.Equal((long)replies.Last["user"]["player"]["chips"], UserController.Instance.User.player.chips);
                Assert.True(Game.WaitFor(() => bar.chipsText.text == UserController.Instance.User.player.chips.ToString("#,##0"), 25f));   // the server's, bonus in
                // Once the pop-up's stay time has passed, the window is expected to have closed by
                // itself.
                Game.Wait(bar.PopupStayTime);
                Assert.False(bar.levelUpWindow.activeSelf);

                // A count of no duration ends at once, and a later stop on its text does not end it again.
                int ends = 0;
                NumberCounter.Instance.SetTextCountTo(bar.levelUpBonusText, 500, 0f, "#,##0", () => ends++);
                Assert.Equal("500", bar.levelUpBonusText.text);
                NumberCounter.Instance.Stop(bar.levelUpBonusText);
                Assert.Equal(1, ends);
            });
        }

        [Fact]
        public void TheRatingPromptCancelledIsNotAskedAgainAfterARestart()
        {
            Device.New();
            using (var server = new Server())
            {
                Device.EnterLobby(server);
                Assert.True(CanRateLongAfterTheLastAward());
                RatingManager prompt = PlayerDataManager.Instance.ratingManager;
                prompt.Open();
                Game.Touch("CancelRateButton");
                Assert.False(prompt.gameObject.activeSelf);

                // Also after the device's locale changes, here to one with another calendar.
                CultureInfo culture = CultureInfo.CurrentCulture;
                try
                {
                    // The Thai culture's default calendar is the Buddhist one, whose year numbers
                    // differ from the Gregorian ones.
                    CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                    // Booting again against the same running server and device folder keeps the
                    // saved cancel, so the prompt must still be refused.
                    Game.Boot(server.Gateway);
                    Assert.True(Game.WaitFor(() => Application.loadedLevelName == "Lobby", 30f));
                    Assert.False(CanRateLongAfterTheLastAward());
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void RatingOpensTheStorePageAndIsAskedAgainOnlyForANewBuild()
        {
            Device.New();
            string build = Application.version;
            var logs = new List<string>();
            // The opened store page is checked through the "Application.OpenURL" line in the log,
            // so log lines are collected until finally unhooks them.
            Debug.Logged += logs.Add;
            try
            {
                using (var server = new Server())
                {
                    Device.EnterLobby(server);
                    PlayerDataManager.Instance.ratingManager.Open();
                    Game.Touch("RateButton");
                    Assert.Contains("Application.OpenURL " + EconomyController.Instance.GetPromote().rateUrl, logs);
                    Assert.False(CanRateLongAfterTheLastAward());
                    // A changed version counts as a new build, for which the prompt may be asked
                    // again; the old version is put back in finally.
                    Application.version = build + ".1";
                    Assert.True(CanRateLongAfterTheLastAward());
                }
            }
            finally
            {
                Application.version = build;
                Debug.Logged -= logs.Add;
            }
        }
    }
}
