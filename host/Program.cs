// The example host: starts the game and reads the player's actions from standard input, one a line, stepping virtual time between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Casino.Scripts.Global;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>What each action line does: the handler the scene would wire to the matching control.</summary>
        public static readonly Dictionary<string, Action<string[]>> Actions = new Dictionary<string, Action<string[]>>
        {
            { "login", args => Game.Login() },
            { "wait", args => Game.Wait(float.Parse(args[1], CultureInfo.InvariantCulture)) },
            { "show", args => { foreach (string line in Game.Screen()) Console.WriteLine("| " + line); } },
            { "enter", args => Enter(args[1]) },
            { "escape", args => Input.Press(KeyCode.Escape) },
            { "spin", args => Hold(Engine.FrameLength) },
            { "hold", args => Hold(float.Parse(args[1], CultureInfo.InvariantCulture)) },
            { "betup", args => Playing().BetUpButton.Press() },
            { "betdown", args => Playing().BetDownButton.Press() },
            { "collect", args => Game.Touch("TournamentCollectButton") },
            { "interstitial", args => Game.ShowInterstitial(args.Length > 1 && args[1] == "first") },
            { "rewarded", args => AdsManager.Instance.ShowRewardedVideo() },
            { "wheel", args => Game.Touch("PbwWheelButton") },
            { "buy", args => Game.Touch("PbwSpinButton") },
            { "closewheel", args => Game.Touch("PbwCloseButton") },
            { "tools", args => Application.LoadLevel("Tools") },
            { "press", args => Game.Touch(args[1]) },
            { "key", args => { if (Enum.TryParse(args[1], true, out KeyCode key)) Input.Press(key); else Console.WriteLine("unknown key: " + args[1]); } },
            { "objects", args => Game.PrintToolObjects() },
            { "sounds", args => Game.PrintSounds() },
            { "files", args => Game.Files(args[1]) },
            { "pause", args => Game.Pause(true) },
            { "resume", args => Game.Pause(false) },
        };

        /// <summary>The slot machine of the current level.</summary>
        public static SlotMachine Machine()
        {
            return UnityEngine.Object.FindObjectOfType<SlotMachine>();
        }

        /// <summary>The slot machine on screen, for the actions that act on one.</summary>
        private static SlotMachine Playing()
        {
            return Machine() ?? throw new InvalidOperationException("no slot machine on screen");
        }

        /// <summary>
        /// Touches the lobby's button of a machine (saying so when it is not on screen). A remote
        /// level not yet downloaded only starts its download (its progress is printed); once it is
        /// downloaded the button is pressed again, as the player would, and that enters the level.
        /// </summary>
        public static void Enter(string level)
        {
            var scenes = Assets.Casino.Scripts.Global.SceneManager.Instance;
            bool download = scenes.IsRemoteResource(level) && !scenes.IsDownloaded(level);
            if (!Game.Touch(level + "Button") || !download) return;
            int shown = -25;
            while (!scenes.IsDownloaded(level) && !Application.QuitRequested)
            {
                int percent = (int)(scenes.GetDownloadProgress(level) * 100);
                if (percent >= shown + 25) Console.WriteLine("downloading " + level + ": " + (shown = percent) + "%");
                Game.Wait(Engine.FrameLength);
            }
            Game.Touch(level + "Button");
        }

        /// <summary>
        /// The spin button: pressed, held for the given seconds, released. WolfRun spins from its
        /// SpinButton's click, which comes when the touch ends.
        /// </summary>
        public static void Hold(float seconds)
        {
            if (Machine() is WolfRun) { Game.Wait(seconds); Game.Touch("SpinButton"); return; }
            Playing().OnSpinButtonPressed();
            Game.Wait(seconds);
            Machine().OnSpinButtonReleased();
        }

        public static int Main(string[] args)
        {
            Game.Boot();
            Game.Wait(0.5f);
            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                if (words[0] == "quit") break;
                Console.WriteLine("> " + line.Trim());
                try
                {
                    if (Actions.TryGetValue(words[0], out Action<string[]> action)) action(words);
                    else Console.WriteLine("unknown action: " + words[0] + " (actions: quit, " + string.Join(", ", Actions.Keys) + ")");
                }
                catch (IndexOutOfRangeException) { Console.WriteLine(words[0] + " needs an argument"); }
                catch (InvalidOperationException e) { Console.WriteLine(words[0] + ": " + e.Message); }
                catch (FormatException) { Console.WriteLine(words[0] + ": " + words[1] + " is not a number"); }
                Game.Wait(Engine.FrameLength);
            }
            return 0;
        }
    }
}
