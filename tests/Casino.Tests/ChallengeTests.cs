/*
 * Enters RapidFireSevens against a local server whose first challenge goal comes from an
 * environment variable. It spins until the server's reply reports the goal reached, and checks
 * that the challenge panel mirrors each reply, pays the award and moves to the next level. It then
 * starts two overlapping coin flights to the panel's coin to check their callbacks and the coin
 * target. SpinReplies records each spin reply, so the assertions compare against the server's own
 * figures. The finally block clears the variable so later servers use their default goal.
 */
using System;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.SlotScripts.Common;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The spin challenge panel inside RapidFireSevens.</summary>
    public class ChallengeTests
    {
        [Fact]
        public void ThePanelShowsTheServersGoalAndProgressThatSpinsMoveAndPlaysItsWinWithTheAwardAtTheGoal()
        {
            Device.New();
            Environment.SetEnvironmentVariable("GAMESERVER_CHALLENGE_GOAL", "3000");   // a first goal of 10 minimum bets won
            try
            {
                using (var server = new Server())
                using (var spins = new SlotMachineTests.SpinReplies("challenge"))
                {
                    var machine = Device.EnterMachine<RapidFireSevens>(server, "RapidFireSevens");
                    ChallengeManager challenge = machine.challengeManager;
                    // The panel is filled from the server after entering, so the test waits up to
                    // 10 seconds for the first level's 40-spin limit to show.
                    Assert.True(Game.WaitFor(() => challenge.spinCountText.text == "0/40", 10f));
                    // The 3,000 goal is shown abbreviated as 3K.
                    Assert.Equal("3K", challenge.goalText.text);
                    Assert.Equal("1", challenge.levelText.text);
                    Assert.Equal("+ 3,000", challenge.descriptionAwardText.text);
                    Assert.Equal(0f, challenge.pointSlider.value);

                    long chips = 0;
                    float progress = 0f;
                    for (int i = 0; i < 30; i++)
                    {
                        // Chips are read before each spin, so after the loop this holds the
                        // balance before the winning spin.
                        chips = UserController.Instance.User.player.chips;
                        SlotMachineTests.SpinOnce(machine);
                        JToken shown = spins.Last["challenge"];
                        Assert.Equal(i + 1, (int)shown["count"]);
                        // At the goal the loop stops before reading the slider, so progress keeps
                        // the last value below the goal.
                        if ((long)shown["points"] >= 3000) break;
                        progress = challenge.pointSlider.value;
                        // The slider holds points over the goal, so 1,500 points would show 0.5.
                        Assert.Equal((float)((double)shown["points"] / 3000), progress);
                        Assert.Equal((i + 1) + "/40", challenge.spinCountText.text);
                        Assert.False(challenge.winPanel.activeSelf);
                    }
                    Assert.InRange(progress, 0.01f, 0.99f);   // the wins before the goal moved the progress

                    Assert.True(challenge.winPanel.activeSelf);
                    Assert.True(challenge.awardAudio.isPlaying);
                    Assert.Equal("+ 3,000", challenge.awardText.text);
                    Assert.Equal("1", challenge.awardLevelText.text);
                    JToken reply = spins.Last;
                    long after = (long)reply["user"]["player"]["chips"];
                    // The balance after the winning spin is the balance before it, less one 300
                    // bet, plus that spin's win, the reply's level bonus and the 3,000 award.
                    Assert.Equal(chips - 300 + (long)reply["result"]["fchips"] + (long)reply["expAndLevelAndBonus"]["bonus"] + 3000, after);
                    // The chips label may take up to 25 seconds to reach the new balance.
                    Assert.True(Game.WaitFor(() => PlayerDataManager.Instance.chipsText.text == after.ToString("#,##0"), 25f));

                    // The next level's challenge follows, and the win panel goes.
                    Assert.True(Game.WaitFor(() => challenge.levelText.text == "2" && challenge.spinCountText.text == "0/50", 10f));
                    // The second level doubles the goal to 6,000.
                    Assert.Equal("6K", challenge.goalText.text);
                    Assert.True(Game.WaitFor(() => !challenge.winPanel.activeSelf, 5f));

                    // Two coin flights under way at once: each ends once with its own call, and the
                    // target shows until the later one lands.
                    FlyImageEffect fly = FlyImageEffect.Instance;
                    int first = 0, second = 0;
                    fly.FlyToTopCoin(challenge.CoinTrans, () => first++);
                    // The second flight starts 0.3 seconds later, so the two are in flight
                    // together.
                    Game.Wait(0.3f);
                    fly.FlyToTopCoin(challenge.CoinTrans, () => second++);
                    Assert.True(Game.WaitFor(() => first == 1, 5f));
                    Assert.Equal(0, second);
                    Assert.True(fly.CoinTarget.gameObject.activeSelf);
                    Assert.True(Game.WaitFor(() => second == 1, 5f));
                    // A further second shows that neither callback runs again and that the target
                    // hides once the later flight has landed.
                    Game.Wait(1f);
                    Assert.Equal(1, first);
                    Assert.Equal(1, second);
                    Assert.False(fly.CoinTarget.gameObject.activeSelf);
                }
            }
            finally { Environment.SetEnvironmentVariable("GAMESERVER_CHALLENGE_GOAL", null); }
        }
    }
}
