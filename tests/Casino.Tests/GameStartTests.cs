/*
 * Boots the game against a local server and follows the loaded level name through four cases. It
 * checks guest login, a second boot that reuses the saved token, a token the restarted server no
 * longer knows, and a server lost while in the lobby. WaitForLevel runs engine frames until a
 * level loads and records the levels seen on the way. LoginAsGuest chains it through Login to
 * Lobby. Each test starts from Device.New, and server.Stop and server.Restart take the server away
 * or bring it back with its tokens gone.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Host;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The game's start as a player meets it: login, token login, a lost server.</summary>
    public class GameStartTests
    {
        /// <summary>Runs frames until the level is loaded, noting every level seen on the way.</summary>
        private static bool WaitForLevel(string level, List<string> seen, float seconds = 60f)
        {
            return Game.WaitFor(() =>
            {
                // A level is added only when it differs from the last one recorded, so a level
                // held for many frames appears once.
                if (seen.LastOrDefault() != Application.loadedLevelName) seen.Add(Application.loadedLevelName);
                // WaitFor returns false if the level doesn't load within the given seconds.
                return Application.loadedLevelName == level;
            }, seconds);
        }

        private static void LoginAsGuest(Server server, List<string> seen)
        {
            Game.Boot(server.Gateway);
            Assert.True(WaitForLevel("Login", seen));
            Game.Login();
            Assert.True(WaitForLevel("Lobby", seen));
        }

        [Fact]
        public void FirstStartLogsInAsGuestAndOpensTheLobby()
        {
            Device.New();
            using (var server = new Server())
            {
                var seen = new List<string>();
                LoginAsGuest(server, seen);
                // A first boot passes through these levels in this order.
                Assert.Equal(new[] { "Init", "Login", "Loading", "Lobby" }, seen);
                Assert.False(string.IsNullOrEmpty(UserController.Instance.Token));
                Assert.True(UserController.Instance.User.player.chips > 0);
                Assert.NotNull(EconomyController.Instance.Economy);
            }
        }

        [Fact]
        public void SecondStartWithASavedTokenSkipsTheLoginLevel()
        {
            Device.New();
            using (var server = new Server())
            {
                LoginAsGuest(server, new List<string>());
                int userId = UserController.Instance.User.id;
                // The same device boots again, so the token saved by the first login is found.
                Game.Wait(1f);

                var seen = new List<string>();
                Game.Boot(server.Gateway);
                Assert.True(WaitForLevel("Lobby", seen));
                Assert.DoesNotContain("Login", seen);
                // The same user id shows that the token logged the same account back in.
                Assert.Equal(userId, UserController.Instance.User.id);
            }
        }

        [Fact]
        public void ATokenTheServerDoesNotKnowClearsTheUserAndShowsLogin()
        {
            Device.New();
            using (var server = new Server())
            {
                LoginAsGuest(server, new List<string>());
                Game.Wait(1f);
                // The restarted server no longer knows the token saved on the device.
                server.Restart();

                var seen = new List<string>();
                Game.Boot(server.Gateway);
                Assert.True(WaitForLevel("Login", seen, 60f));
                Game.Wait(1f);
                // The token is emptied both in memory and in the saved User_Token pref.
                Assert.Equal(string.Empty, UserController.Instance.Token);
                Assert.Equal(string.Empty, PlayerPrefs.GetString("User_Token"));
            }
        }

        [Fact]
        public void AServerLostInTheLobbyIsRetriedFourTimesThenSendsThePlayerToLogin()
        {
            Device.New();
            using (var server = new Server())
            {
                LoginAsGuest(server, new List<string>());
                var logs = new List<string>();
                // Log lines are collected to count reconnect attempts. The handler is removed in
                // finally so later tests don't feed this list.
                Debug.Logged += logs.Add;
                try
                {
                    server.Stop();
                    // After the server stops, the reconnect box appears within 60 seconds.
                    Assert.True(Game.WaitFor(() => MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf, 60f));
                    Assert.Equal("connecting to server....", MessageboxManager.Instance.connectToServerManager.ErrorMessage.text);
                    Assert.True(Game.WaitFor(() => MessageboxManager.Instance.generalErrorManager.gameObject.activeSelf, 10f));
                    // Exactly four reconnect attempts are logged before the error box shows.
                    Assert.Equal(4, logs.Count(l => l.StartsWith("Reconnect count is:")));
                    // The player is still in the lobby while the error shows, and is moved to
                    // Login within 5 seconds, which closes the box.
                    Assert.Equal("Lobby", Application.loadedLevelName);
                    Assert.True(WaitForLevel("Login", new List<string>(), 5f));
                    Assert.False(MessageboxManager.Instance.generalErrorManager.gameObject.activeSelf);

                    // Back in, the server goes down and comes straight back: the first try
                    // reconnects (its token went with the server, so to Login), and a later loss
                    // is retried again.
                    server.Restart();
                    Game.Login();
                    Assert.True(WaitForLevel("Lobby", new List<string>()));
                    server.Restart();
                    Assert.True(WaitForLevel("Login", new List<string>(), 30f));
                    // The quick restart never shows the reconnect box.
                    Assert.False(MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf);
                    // After three more seconds a new loss brings the reconnect box back, so
                    // retrying starts again.
                    Game.Wait(3f);
                    server.Stop();
                    Assert.True(Game.WaitFor(() => MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf, 30f));
                }
                finally
                {
                    Debug.Logged -= logs.Add;
                }
            }
        }
    }
}
