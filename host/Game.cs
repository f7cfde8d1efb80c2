// The host's part of starting the game: the first level's persistent objects, the level builders, and the settings that point the game at this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Game
    {
        /// <summary>
        /// Starts the game as the engine does: forgets what a previous start left, points the
        /// gateway at the setting GAME_GATEWAY (or the given address) and builds the first level.
        /// </summary>
        public static void Boot(string gateway = null)
        {
            PomeloClient.Instance.disconnect();
            Engine.Reset();
            PlayerPrefs.Reload();
            AppClient.HttpGatewayEndpoint = gateway ?? Environment.GetEnvironmentVariable("GAME_GATEWAY") ?? "http://127.0.0.1:5001/gateway";
            Engine.RegisterLevel("Init", BuildInit);
            Engine.RegisterLevel("Login", BuildLogin);
            Engine.RegisterLevel("Loading", BuildLoading);
            Engine.RegisterLevel("Lobby", BuildLobby);
            Engine.RegisterLevel("Tools", BuildTools);
            foreach (var machine in Machines)
            {
                Action<Transform> build = machine.Value;
                Engine.RegisterLevel(machine.Key, () => Ui.Root("Canvas", build));
            }
            Engine.StartLevel("Init");
        }

        /// <summary>The persistent objects of the first level, each its own root, as the scene holds them.</summary>
        private static void BuildInit()
        {
            Ui.Root("Storage", t => t.gameObject.AddComponent<Storage>());
            Ui.Root("Dispatcher", t => t.gameObject.AddComponent<Dispatcher>());
            Ui.Root("UserController", t => t.gameObject.AddComponent<UserController>());
            Ui.Root("EconomyController", t => t.gameObject.AddComponent<EconomyController>());
            Ui.Root("PomeloConnector", t => t.gameObject.AddComponent<PomeloConnector>());
            Ui.Root("AudioManager", t =>
            {
                var audio = t.gameObject.AddComponent<AudioManager>();
                audio.m_AudioMgr = t.gameObject.AddComponent<AudioSource>();
                audio.m_AudioMgr.loop = true;
                GameObject prefab = Ui.Node("AudioPrefab", t, false);
                prefab.AddComponent<AudioSource>();
                prefab.AddComponent<Audio>();
                audio.AudioPrefab = prefab;
            });
            Ui.Root("SceneManager", t =>
            {
                var scenes = t.gameObject.AddComponent<Assets.Casino.Scripts.Global.SceneManager>();
                scenes.bgm = Ui.Clip("bgm", 60f);
                scenes.GoldIncreaseSound = Ui.Sound("GoldIncrease", t);
                scenes.GoldIncreaseSound.loop = true;
                scenes.GoldIncreaseEndSound = Ui.Sound("GoldIncreaseEnd", t);
                scenes.ClickButtonSound = Ui.Sound("ClickButton", t, 0.2f);
            });
            Ui.Root("MessageboxCanvas", t =>
            {
                var box = t.gameObject.AddComponent<MessageboxManager>();
                GameObject mask = Ui.Picture("Mask", t).gameObject;
                mask.SetActive(false);
                var error = Ui.Add<GeneralErrorManager>("GeneralError", t);
                error.ErrorMessage = Ui.Label("ErrorMessage", error.transform);
                error.Mask = mask;
                error.gameObject.SetActive(false);
                var connecting = Ui.Add<ConnectToServerManager>("ConnectToServer", t);
                connecting.ErrorMessage = Ui.Label("ErrorMessage", connecting.transform);
                connecting.Loading = Ui.Picture("Loading", connecting.transform);
                connecting.Mask = mask;
                connecting.gameObject.SetActive(false);
                box.generalErrorManager = error;
                box.connectToServerManager = connecting;
            });
            Ui.Root("PopupCanvas", t =>
            {
                var popup = t.gameObject.AddComponent<PopupUIManager>();
                popup.MessageBoxObj = Ui.Node("MessageBox", t, false);
                popup.MessageBoxText = Ui.Label("MessageBoxText", popup.MessageBoxObj.transform);
            });
            foreach (Action<Transform> extra in InitExtras) extra(null);
        }

        /// <summary>Further persistent objects of the first level (the player bar, ads, the store), added by the parts that own them.</summary>
        public static readonly List<Action<Transform>> InitExtras = new List<Action<Transform>> { BuildPlayerBar, BuildAds, BuildPurchaseManager };

        private static void BuildLogin()
        {
            Ui.Root("Canvas", t =>
            {
                Ui.Label("Title", t, "Login");
                Ui.Press("GuestLoginButton", t, Login);
            });
        }

        private static void BuildLoading()
        {
            Ui.Root("Canvas", t => Ui.Label("Title", t, "Loading"));
        }

        private static void BuildLobby()
        {
            Ui.Root("Canvas", t =>
            {
                Ui.Label("Title", t, "Lobby");
                foreach (string machine in Machines.Keys)
                {
                    string name = machine;
                    Ui.Press(name + "Button", t, () => Assets.Casino.Scripts.Global.SceneManager.Instance.EnterSceneAsync(name));
                }
                foreach (Action<Transform> extra in LobbyExtras) extra(t);
            });
        }

        /// <summary>Further objects of the lobby (the purchase bonus wheel) and what it readies (ads), added by the parts that own them.</summary>
        public static readonly List<Action<Transform>> LobbyExtras = new List<Action<Transform>> { PreloadLobbyAds, BuildLobbyWheel };

        /// <summary>The Login level's guest button: no Facebook id, the device id.</summary>
        public static void Login()
        {
            PomeloConnector.Instance.Login(string.Empty, UserController.Instance.DeviceId, string.Empty);
        }

        /// <summary>
        /// Runs the frame loop for the given virtual seconds. Each frame also gives the server's
        /// replies a moment of real time to arrive, and while one is awaited a frame's full real
        /// time, as between the frames of a device. While the player is away (Pause) no frames
        /// run: the seconds pass in real time.
        /// </summary>
        public static void Wait(float seconds)
        {
            if (away) { System.Threading.Thread.Sleep((int)(seconds * 1000)); return; }
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameLength));
            for (int i = 0; i < frames && !Application.QuitRequested; i++)
            {
                Engine.Step(Engine.FrameLength);
                System.Threading.Thread.Sleep(ServerAwaited() ? (int)(Engine.FrameLength * 1000) : 1);
            }
        }

        /// <summary>PomeloClient's callbacks of the requests it has sent, by request id, until their replies come.</summary>
        private static readonly FieldInfo Requests = typeof(PomeloClient).GetField("callbacks", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Whether the game awaits the server: connecting (its connecting box is open) or a request sent without its reply yet.</summary>
        private static bool ServerAwaited()
        {
            return ((System.Collections.ICollection)Requests.GetValue(PomeloClient.Instance)).Count > 0 || (MessageboxManager.Instance != null && MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf);
        }

        private static bool away;

        /// <summary>
        /// The player leaves the game (paused) or comes back to it, as on a device: the scripts get
        /// OnApplicationPause, and until the player is back no frames run.
        /// </summary>
        public static void Pause(bool paused)
        {
            away = paused;
            Engine.Pause(paused);
        }

        /// <summary>Waits until the condition holds, at most the given virtual seconds; returns the condition.</summary>
        public static bool WaitFor(Func<bool> condition, float maxSeconds)
        {
            for (float waited = 0; !condition(); waited += Engine.FrameLength)
            {
                if (waited >= maxSeconds) return false;
                Wait(Engine.FrameLength);
            }
            return true;
        }

        /// <summary>The texts of the active Text and TextMesh Pro components, top to bottom, then the world texts and GUI labels: the screen.</summary>
        public static IEnumerable<string> Screen()
        {
            return UnityEngine.Object.FindObjectsOfType<Graphic>()
                .Where(g => OnScreen(g.transform))
                .Select(g => new { g.name, text = g is Text ? ((Text)g).text : (g as TMPro.TMP_Text)?.text })
                .Where(text => !string.IsNullOrEmpty(text.text))
                .Select(text => text.name + ": " + text.text).Concat(WorldTexts());
        }

        /// <summary>
        /// Whether an active object is within the screen: a scene keeps its controls near the
        /// canvas centre, and a popup parked 800 or more away (as TournamentWinManager parks its
        /// panel 800 up) is off the screen.
        /// </summary>
        public static bool OnScreen(Transform t)
        {
            return t.position.magnitude < 800f;
        }
    }
}
