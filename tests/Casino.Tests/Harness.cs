using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Casino.Tests
{
    /// <summary>The server stand-in in its own process, on free loopback ports.</summary>
    public sealed class Server : IDisposable
    {
        private Process process;
        public int HttpPort { get; private set; }
        public int ConnectorPort { get; private set; }
        public string Gateway { get { return "http://127.0.0.1:" + HttpPort + "/gateway"; } }

        public Server(int seed = 7, string tournamentSeconds = null)
        {
            HttpPort = FreePort();
            ConnectorPort = FreePort();
            Start(seed, tournamentSeconds);
        }

        private void Start(int seed, string tournamentSeconds)
        {
            var info = new ProcessStartInfo("dotnet", "GameServer.dll " + HttpPort + " " + ConnectorPort + " " + seed)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            if (tournamentSeconds != null) info.Environment["GAMESERVER_TOURNAMENT_SECONDS"] = tournamentSeconds;
            var listening = new ManualResetEventSlim();
            process = new Process { StartInfo = info };
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("GameServer listening")) listening.Set(); };
            process.Start();
            process.BeginOutputReadLine();
            Assert.True(listening.Wait(TimeSpan.FromSeconds(30)), "the server stand-in did not start");
        }

        /// <summary>Stops the server, as when it goes down: users and tokens are gone.</summary>
        public void Stop()
        {
            if (process != null && !process.HasExited) { process.Kill(); process.WaitForExit(); }
        }

        /// <summary>Starts it again on the same ports, with nothing remembered.</summary>
        public void Restart(int seed = 7)
        {
            Stop();
            Start(seed, null);
        }

        public void Dispose() { Stop(); }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>A new device: its own saved data folder and device id, so each test is a new player.</summary>
    public static class Device
    {
        public static string New()
        {
            string folder = Path.Combine(Path.GetTempPath(), "casino-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "device-" + Guid.NewGuid().ToString("N"));
            UnityEngine.Debug.Quiet = true;
            return folder;
        }

        /// <summary>A player's start up to the lobby: the game boots to Login, then the guest login goes through.</summary>
        public static void EnterLobby(Server server)
        {
            BootToLogin(server);
            LoginAsGuest();
        }

        public static void BootToLogin(Server server)
        {
            Host.Game.Boot(server.Gateway);
            Assert.True(Host.Game.WaitFor(() => UnityEngine.Application.loadedLevelName == "Login", 60f));
        }

        /// <summary>
        /// The Login level's guest button, until the lobby. The login waits on the server's real
        /// replies, which a server process that has just started gives slowly, so these frames get
        /// real time too (up to about 30 seconds).
        /// </summary>
        public static void LoginAsGuest()
        {
            Host.Game.Login();
            for (int i = 0; i < 1200 && UnityEngine.Application.loadedLevelName != "Lobby"; i++)
            {
                Host.Game.Wait(UnityEngine.Engine.FrameLength);
                Thread.Sleep(25);
            }
            Assert.Equal("Lobby", UnityEngine.Application.loadedLevelName);
        }

        /// <summary>Up to the lobby, then the machine's lobby button (pressed again after a download), until the machine is idle.</summary>
        public static T EnterMachine<T>(Server server, string level) where T : SlotMachine
        {
            EnterLobby(server);
            Host.Program.Enter(level);
            Assert.True(Host.Game.WaitFor(() => UnityEngine.Application.loadedLevelName == level && Host.Program.Machine() != null && Host.Program.Machine().IsInState("Idle"), 60f));
            Host.Game.Wait(1f);
            return (T)Host.Program.Machine();
        }
    }
}
