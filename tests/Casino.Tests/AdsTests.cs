/*
 * Drives a new guest through a local server into the lobby and checks what rewarded videos,
 * interstitials, level-ups and logins leave in the Firebase, Unity Analytics and Facebook event
 * logs. It then tests UserController.CanUserSeeAds without a server. The lobby tests share
 * EnterLobby, which empties all three logs first so every count starts at the lobby. The
 * CanUserSeeAds tests build their own player with NewPlayer. Before each check they set the
 * account's age with RegisteredDaysAgo and the Google Play day flags with Rules.
 */
using System;
using System.Linq;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Facebook.Unity;
using Firebase.Analytics;
using Host;
using SimpleJson;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Casino.Tests
{
    /// <summary>Ads and analytics as a new player meets them in the lobby, then the day rules that decide who sees ads.</summary>
    public class AdsTests
    {
        private static void EnterLobby(Server server)
        {
            FirebaseAnalytics.LoggedEvents.Clear();
            Analytics.SentEvents.Clear();
            FB.LoggedEvents.Clear();
            Device.EnterLobby(server);
        }

        /// <summary>
        /// Counts logged events whose name matches exactly, whatever their parameters.
        /// </summary>
        private static int FirebaseCount(string name)
        {
            return FirebaseAnalytics.LoggedEvents.Count(e => e.Key == name);
        }

        [Fact]
        public void EachNetworksRewardedVideoBringsTheServersAwardToChipsAndBar()
        {
            Device.New();
            using (var server = new Server())
            {
                EnterLobby(server);
                long chips = UserController.Instance.User.player.chips;
                PlayerDataManager bar = PlayerDataManager.Instance;
                // The same host action runs on each pass, and network only labels the assertion
                // message so a failing pass can be told apart.
                foreach (string network in new[] { AdsManager.chartboostName, AdsManager.applovinName, AdsManager.admobName })
                {
                    Program.Actions["rewarded"](new[] { "rewarded" });
                    // Waits up to 15 engine seconds for the chips to reach the running total plus
                    // exactly 2,000. A start of 10,000 would expect 12,000, 14,000 and 16,000 over
                    // the three passes.
                    Assert.True(Game.WaitFor(() => UserController.Instance.User.player.chips == chips + 2000, 15f), network);
                    chips += 2000;
                    Assert.True(bar.purchasePopup.activeSelf);
                    Assert.True(SceneManager.Instance.GoldIncreaseSound.isPlaying);
                    // The chips label is compared only after 2.5 seconds, the time the test allows
                    // for the shown figure to catch up. "#,##0" renders 12000 as "12,000".
                    Game.Wait(2.5f);
                    Assert.Equal(chips.ToString("#,##0"), bar.chipsText.text);
                    Assert.Equal("2,000", bar.purchasePopupText.text);
                }
                // Three passes give three view events and three completed events.
                Assert.Equal(3, FirebaseCount(AdsManager.RewardedAdViewEvent));
                Assert.Equal(3, FirebaseCount(AdsManager.RewardedAdViewCompletedEvent));
            }
        }

        [Fact]
        public void AnInterstitialShowsOnlyWhereTheDayRulesAndSpendingAllowIt()
        {
            Device.New();
            using (var server = new Server())
            {
                EnterLobby(server);
                // A player registered this day with nothing spent is shown one.
                Assert.True(Game.ShowInterstitial(true));

                DailyAdsSettings rules = EconomyController.Instance.Economy.adsSettings.googleplayAds;
                rules.disableDay1LobbyAds = true;
                // With the day-one lobby flag on, only the call with false is allowed.
                Assert.False(Game.ShowInterstitial(true));
                Assert.True(Game.ShowInterstitial(false));

                rules.disableDay1LobbyAds = false;
                // Any spending refuses the interstitial whatever the argument, and AdsManager's
                // own lobby-screen check agrees.
                UserController.Instance.User.player.spent = 4.99;
                Assert.False(Game.ShowInterstitial(false));
                Assert.False(AdsManager.Instance.ShowInterstitials(AdsManager.LobbyScreen));
                // Only the two calls that returned true, the first one and the one with false,
                // logged a view.
                Assert.Equal(2, FirebaseCount(AdsManager.InterstitialAdViewEvent));
            }
        }

        [Fact]
        public void LoginLevelUpAndAdEventsReachTheAnalyticsAndFacebookOnlyOnceInitialized()
        {
            Device.New();
            using (var server = new Server())
            {
                EnterLobby(server);
                Assert.Contains(FirebaseAnalytics.LoggedEvents, e => e.Key == "login");
                // Firebase gets the login type in lower case as its first parameter, and Unity
                // Analytics gets it capitalized under loginType.
                Assert.All(FirebaseAnalytics.LoggedEvents.Where(e => e.Key == "login"), e => Assert.Equal("guest", e.Value[0].Value));
                Assert.All(Analytics.SentEvents.Where(e => e.Key == "Login"), e => Assert.Equal("Guest", e.Value["loginType"]));
                PlayerDataManager.Instance.ShowLevelUpWindow(new LevelUpBonus { level = 4, bonus = 4000 });
                Assert.Equal(1, FirebaseCount("level_up"));
                // Before FB.Init the level-up reaches Firebase, but nothing is logged to Facebook.
                Assert.Empty(FB.LoggedEvents);

                FB.Init();
                PlayerDataManager.Instance.ShowLevelUpWindow(new LevelUpBonus { level = 5, bonus = 5000 });
                Assert.True(Game.ShowInterstitial(false));
                // Skip(1) passes over the level-4 event, leaving the level-5 one, whose first
                // parameter is the level as a long.
                Assert.Equal(new object[] { 5L }, FirebaseAnalytics.LoggedEvents.Where(e => e.Key == "level_up").Skip(1).Select(e => e.Value[0].Value));
                Assert.Equal(1, FirebaseCount("Level5_achieved"));
                // After FB.Init, Facebook receives the standard achieved-level event, then the
                // named level event, then the interstitial view, in that order.
                Assert.Equal(new[] { AppEventName.AchievedLevel, "Level5_achieved", AdsManager.InterstitialAdViewEvent }, FB.LoggedEvents.Select(e => e.Key));
                // The newest Firebase event is the interstitial view, whose first parameter names
                // the network that served it.
                Assert.Equal(AdsManager.chartboostName, FirebaseAnalytics.LoggedEvents.Last().Value[0].Value);
                Assert.Equal(AdsManager.InterstitialAdViewEvent, Analytics.SentEvents.Last(e => e.Key == "ADS").Value["type"]);
            }
        }

        /// <summary>
        /// Builds only the controllers CanUserSeeAds reads, with no server. It resets the engine
        /// and device, reloads saved prefs, registers an empty economy and registers a user with
        /// token "t", id 1 and nothing spent.
        /// </summary>
        private static UserController NewPlayer()
        {
            Engine.Reset();
            Device.New();
            PlayerPrefs.Reload();
            new GameObject("Dispatcher").AddComponent<Dispatcher>();
            new GameObject("EconomyController").AddComponent<EconomyController>().RegisterEconomy((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"economy\":{},\"slotEconomy\":[]}"));
            var users = new GameObject("UserController").AddComponent<UserController>();
            users.RegisterUser((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"token\":\"t\",\"user\":{\"id\":1,\"player\":{\"spent\":0}}}"));
            return users;
        }

        /// <summary>Registered the given whole days and an hour ago.</summary>
        private static void RegisteredDaysAgo(UserController users, int days)
        {
            // The extra hour keeps the age just past a whole-day mark. 0 gives an hour ago, which
            // the day tests treat as day one, and 2 gives 49 hours ago, which they treat as day
            // three.
            users.User.createdDateTime = DateTime.UtcNow.AddDays(-days).AddHours(-1).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        }

        /// <summary>Google Play ad settings with the named flags on.</summary>
        private static void Rules(params string[] flags)
        {
            var rules = new DailyAdsSettings();
            // Each flag is a property name set through reflection. A misspelt name makes
            // GetProperty return null, and the SetValue call then throws.
            foreach (string flag in flags) typeof(DailyAdsSettings).GetProperty(flag).SetValue(rules, true);
            // The whole AdsSettings is replaced, so flags from an earlier call don't carry over.
            EconomyController.Instance.Economy.adsSettings = new AdsSettings { googleplayAds = rules };
        }

        [Fact]
        public void CanUserSeeAdsRefusesPayingPlayersAndAllowsWhenTheEconomySaysNothing()
        {
            UserController users = NewPlayer();
            RegisteredDaysAgo(users, 0);
            // The registered economy is empty, so no ad settings apply and ads are allowed even in
            // the lobby.
            Assert.True(users.CanUserSeeAds(true));
            EconomyController.Instance.Economy.adsSettings = new AdsSettings();
            // An AdsSettings with no Google Play rules also allows them.
            Assert.True(users.CanUserSeeAds(true));

            users.User.player.spent = 0.99;
            // Any spending, here 0.99, refuses ads with the default argument.
            Assert.False(users.CanUserSeeAds());
        }

        [Fact]
        public void CanUserSeeAdsAppliesEachOfTheFirstThreeDaysFlagsAndLaterDaysAllowAds()
        {
            UserController users = NewPlayer();
            for (int day = 0; day < 3; day++)
            {
                RegisteredDaysAgo(users, day);
                // On pass day = 1 the account is 25 hours old, and the flags are disableDay2Ads
                // and disableDay2LobbyAds.
                string ads = "disableDay" + (day + 1) + "Ads", lobby = "disableDay" + (day + 1) + "LobbyAds";
                Rules(ads);
                // The all-ads flag refuses even the call with the default argument.
                Assert.False(users.CanUserSeeAds(), ads);
                Rules(lobby);
                // The lobby flag refuses only the lobby call.
                Assert.False(users.CanUserSeeAds(true), lobby);
                Assert.True(users.CanUserSeeAds(false), lobby);
                // With every day's flags on except the current day's, ads are allowed. On day = 0
                // this sets the day-2 and day-3 flags.
                Rules(new[] { 1, 2, 3 }.Where(d => d != day + 1).SelectMany(d => new[] { "disableDay" + d + "Ads", "disableDay" + d + "LobbyAds" }).ToArray());
                Assert.True(users.CanUserSeeAds(true), "other days' flags on day " + day);
            }

            // Past the third day no flag applies, so lobby ads show even with all six flags on.
            RegisteredDaysAgo(users, 3);
            Rules("disableDay1Ads", "disableDay2Ads", "disableDay3Ads", "disableDay1LobbyAds", "disableDay2LobbyAds", "disableDay3LobbyAds");
            Assert.True(users.CanUserSeeAds(true));
        }
    }
}
