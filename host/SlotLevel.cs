// The host's part of every slot machine level: the pieces each machine's scene holds around its script (panels, labels, buttons, effects, blank art and sound).
using System.Reflection;
using Assets.Casino.SlotScripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The pieces of a slot machine's level. A machine's builder calls Build (or Machine,
    /// TilePrefab and Wire itself) and wires only what its machine has beyond them.
    /// </summary>
    public static class SlotLevel
    {
        /// <summary>
        /// A machine's level as most scenes hold it: the script (Machine), its tile prefab with
        /// one blank sprite per symbol (TilePrefab) and what every machine's scene holds (Wire).
        /// The level builder then sets or replaces what only its machine has.
        /// </summary>
        public static TMachine Build<TMachine, TTile>(Transform canvas, string slotId, int symbols) where TMachine : SlotMachine where TTile : Component
        {
            TMachine machine = Machine<TMachine>(canvas, slotId);
            TilePrefab<TTile>(machine, canvas, symbols);
            Wire(machine, canvas);
            return machine;
        }

        /// <summary>The machine's script on its own object under the canvas, with the slot's code in the economy.</summary>
        public static T Machine<T>(Transform canvas, string slotId) where T : SlotMachine
        {
            T machine = Ui.Add<T>(slotId, canvas);
            machine.SlotID = slotId;
            return machine;
        }

        /// <summary>
        /// The reels' tile prefab, set as the machine's cellItemPrefab: an active object under an
        /// inactive holder (clones wake when instantiated, the prefab never runs) with a "Shape"
        /// child Image, wired as ShapeImage where the type has it (a SlotTileBase's sizes read it
        /// from the prefab). The tile's art fields, where its type has them, get blank placeholders:
        /// sprites (or Sprites) one per symbol, HighLight and ExpectWinHighlight child Images,
        /// GrayFlashCurve a flash from 0 to 1 and back.
        /// </summary>
        public static T TilePrefab<T>(SlotMachine machine, Transform canvas, int symbols) where T : Component
        {
            GameObject tile = Prefab("Tile", canvas);
            Image shape = Ui.Picture("Shape", tile.transform);
            T script = tile.AddComponent<T>();
            Set(script, "ShapeImage", shape);
            Sprite[] sprites = Sprites(machine.SlotID + "Symbol", symbols);
            Set(script, "sprites", sprites);
            Set(script, "Sprites", sprites);
            foreach (string name in new[] { "HighLight", "ExpectWinHighlight" })
            {
                Image image = Ui.Picture(name, tile.transform);
                image.gameObject.SetActive(false);
                Set(script, name, image);
            }
            Set(script, "GrayFlashCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
            machine.cellItemPrefab = tile;
            return script;
        }

        /// <summary>
        /// An object that levels clone (a prefab): active itself, under an inactive holder so it
        /// never runs, with an Image for its art.
        /// </summary>
        public static GameObject Prefab(string name, Transform parent)
        {
            GameObject prefab = Ui.Node(name, Ui.Node(name + "Prefab", parent, false).transform);
            prefab.AddComponent<Image>().sprite = Sprite.Blank(name);
            return prefab;
        }

        /// <summary>Blank sprites named name_1, name_2, …</summary>
        public static Sprite[] Sprites(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++) sprites[i] = Sprite.Blank(name + "_" + (i + 1));
            return sprites;
        }

        /// <summary>Blank sound clips named name1, name2, …</summary>
        public static AudioClip[] Clips(string name, int count)
        {
            var clips = new AudioClip[count];
            for (int i = 0; i < count; i++) clips[i] = Ui.Clip(name + (i + 1));
            return clips;
        }

        /// <summary>Image animations, each on its own hidden object with an Image and blank frames, as the scene's lights are.</summary>
        public static ImageAnimator[] Animators(string name, Transform parent, int count)
        {
            var animators = new ImageAnimator[count];
            for (int i = 0; i < count; i++)
            {
                Image image = Ui.Picture(name + (i + 1), parent);
                image.gameObject.SetActive(false);
                animators[i] = image.gameObject.AddComponent<ImageAnimator>();
                animators[i].sprites = Sprites(name, 4);
                animators[i].framesPerSecond = 12f;
            }
            return animators;
        }

        /// <summary>
        /// Wires what every machine's scene holds: the reel area's corners, bet and win labels, the
        /// bet buttons (onClick PlusBet / MinusBet), the win popup, the falling coins, the pay
        /// table (a row per symbol of the tile prefab, so TilePrefab comes first), the tournament,
        /// challenge and jackpot panels and the spin and stop sounds; then
        /// gives each art and sound field of the machine's own that is still empty a blank
        /// placeholder (see Placeholders). Fields the level builder already set are kept.
        /// </summary>
        public static void Wire(SlotMachine machine, Transform canvas)
        {
            machine.LeftTopLocPos = Ui.Node("LeftTop", canvas).transform;
            machine.LeftTopLocPos.localPosition = new Vector3(-160f, 100f, 0f);
            machine.BottomRightLocPos = Ui.Node("BottomRight", canvas).transform;
            machine.BottomRightLocPos.localPosition = new Vector3(160f, -100f, 0f);

            machine.betLabel = Ui.Label("Bet", canvas);
            machine.winLabel = Ui.Label("Win", canvas, "0");
            machine.BetUpButton = Ui.Press("BetUpButton", canvas, machine.PlusBet);
            machine.BetDownButton = Ui.Press("BetDownButton", canvas, machine.MinusBet);

            machine.winPopupbox = Ui.Node("WinPopup", canvas, false);
            machine.winPopupLabel = Ui.Label("WinPopupChips", machine.winPopupbox.transform);

            machine.FallDownCoinEffect = Ui.Add<FallDownImageEffect>("FallDownCoins", canvas);
            machine.FallDownCoinEffect.FallObjPreb = Prefab("Coin", canvas);
            machine.FallDownCoinEffect.gameObject.SetActive(false);

            machine.PayTableRoot = Ui.Node("PayTable", canvas).transform;
            Ui.Add<PayTable>("PayItems", machine.PayTableRoot).sprites = SymbolSprites(machine);

            machine.tournamentManager = Tournament(canvas);
            machine.challengeManager = Challenge(canvas);
            machine.jackpotManager = Jackpot(canvas);

            machine.SpinSoundClip = Ui.Clip("SpinSound");
            machine.StopSoundClip = Ui.Clip("StopSound");
            Placeholders(machine, canvas);
        }

        /// <summary>
        /// Blank art and sound for the public fields a machine declares itself that are still empty:
        /// an AudioClip gets a clip named as the field, an AudioClip[] six, an ImageAnimator[] four
        /// hidden lights (Animators), an ImageAnimator one. Enough for the indexes the machines use
        /// (rolling sounds 6: three loops and their ends, bonus sounds 3, respin anticipation lights 3).
        /// </summary>
        public static void Placeholders(SlotMachine machine, Transform canvas)
        {
            foreach (FieldInfo field in machine.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.DeclaringType == typeof(SlotMachine) || field.GetValue(machine) != null) continue;
                if (field.FieldType == typeof(AudioClip)) field.SetValue(machine, Ui.Clip(field.Name));
                else if (field.FieldType == typeof(AudioClip[])) field.SetValue(machine, Clips(field.Name, 6));
                else if (field.FieldType == typeof(ImageAnimator[])) field.SetValue(machine, Animators(field.Name, canvas, 4));
                else if (field.FieldType == typeof(ImageAnimator)) field.SetValue(machine, Animators(field.Name, canvas, 1)[0]);
            }
        }

        /// <summary>The tournament panel: in progress (message, panel, three rank rows, rank up/down effects) and result (with its win popup, hidden, its share check box and its collect button).</summary>
        private static TournamentManager Tournament(Transform canvas)
        {
            var tournament = Ui.Add<TournamentManager>("Tournament", canvas);
            var progress = Ui.Add<TournamentInProgresManager>("TournamentInProgress", tournament.transform);
            progress.TournamentMessageObject = Ui.Node("TournamentMessage", progress.transform);
            progress.MessageText = Ui.Label("TournamentMessageText", progress.TournamentMessageObject.transform);
            progress.TournamentPanelObject = Ui.Node("TournamentPanel", progress.transform, false);
            Transform panel = progress.TournamentPanelObject.transform;
            progress.BetRangeText = Ui.Label("TournamentBetRange", panel);
            progress.PricePoolText = Ui.Label("TournamentPrizePool", panel);
            progress.TimeLeftText = Ui.Label("TournamentTimeLeft", panel);
            progress.rank1 = RankItem("TournamentRank1", panel);
            progress.rank2 = RankItem("TournamentRank2", panel);
            progress.rank3 = RankItem("TournamentRank3", panel);
            progress.RankChangeEffectArray = Animators("TournamentRankChange", panel, 2);

            var result = Ui.Add<TournamentResultManager>("TournamentResult", tournament.transform);
            result.NextInTimeText = Ui.Label("TournamentNextIn", result.transform);
            result.FinalRankText = Ui.Label("TournamentFinalRank", result.transform);
            // The win popup is the manager's own object, hidden until Show's InitPanel shows it (its Start would show it too).
            var win = Ui.Add<TournamentWinManager>("TournamentWin", result.transform);
            win.winPanel = win.transform;
            win.prizeImage = Ui.Picture("TournamentPrize", win.winPanel);
            win.checkBox = Ui.Press("TournamentShareCheckBox", win.winPanel, win.ClickCheckbox).GetComponent<Image>();
            win.prizeText = Ui.Label("TournamentPrizeChips", win.winPanel);
            win.TournamentWinSound = Ui.Sound("TournamentWinSound", win.transform);
            Ui.Press("TournamentCollectButton", win.winPanel, win.Collect);
            result.winManager = win;
            win.gameObject.SetActive(false);

            tournament.InProgressManager = progress;
            tournament.ResultManager = result;
            tournament.winManager = win;
            result.gameObject.SetActive(false);
            return tournament;
        }

        private static TournamentRankItem RankItem(string name, Transform parent)
        {
            var item = Ui.Add<TournamentRankItem>(name, parent);
            item.PointText = Ui.Label(name + "Points", item.transform);
            item.RankText = Ui.Label(name + "Rank", item.transform);
            item.WinToRankText = Ui.Label(name + "WinToRank", item.transform, "WIN TO RANK");
            item.WinToRankText.gameObject.SetActive(false);
            item.ProfileImg = Ui.Picture(name + "Profile", item.transform);
            item.FacebookImg = Ui.Picture(name + "Facebook", item.transform);
            return item;
        }

        /// <summary>The spin challenge panel, hidden until a machine that has challenges opens it, with its info button and the description it opens (closed by its own button), and the coins that fly from it.</summary>
        private static ChallengeManager Challenge(Transform canvas)
        {
            var challenge = Ui.Add<ChallengeManager>("Challenge", canvas);
            Transform t = challenge.transform;
            challenge.goalText = Ui.Add<TextMeshProUGUI>("ChallengeGoal", t);
            challenge.spinCountText = Ui.Add<TextMeshProUGUI>("ChallengeSpinCount", t);
            challenge.levelText = Ui.Add<TextMeshProUGUI>("ChallengeLevel", t);
            challenge.pointSlider = Ui.Add<Slider>("ChallengePoints", t);
            challenge.challengeLeftPanelBG = Ui.Picture("ChallengeBackground", t);
            challenge.CoinTrans = (RectTransform)Ui.Node("ChallengeCoin", t).transform;
            challenge.winPanel = Ui.Node("ChallengeWin", t, false);
            challenge.awardText = Ui.Add<TextMeshProUGUI>("ChallengeAward", challenge.winPanel.transform);
            challenge.awardLevelText = Ui.Add<TextMeshProUGUI>("ChallengeAwardLevel", challenge.winPanel.transform);
            challenge.descriptionPanel = Ui.Node("ChallengeDescription", t, false);
            challenge.descriptionGoalText = Ui.Add<TextMeshProUGUI>("ChallengeDescriptionGoal", challenge.descriptionPanel.transform);
            challenge.descriptionAwardText = Ui.Add<TextMeshProUGUI>("ChallengeDescriptionAward", challenge.descriptionPanel.transform);
            challenge.descriptionSpinCountText = Ui.Add<TextMeshProUGUI>("ChallengeDescriptionSpinCount", challenge.descriptionPanel.transform);
            Ui.Press("ChallengeDescriptionCloseButton", challenge.descriptionPanel.transform, challenge.CloseDescriptionPanel);
            Ui.Press("ChallengeInfoButton", t, challenge.OpenDescriptionPanel);
            challenge.awardAudio = Ui.Sound("ChallengeAwardSound", t);
            challenge.gameObject.SetActive(false);

            var fly = Ui.Add<FlyImageEffect>("FlyCoins", canvas);
            fly.FlyObjPreb = Prefab("FlyCoin", canvas);
            fly.CoinTarget = (RectTransform)Ui.Node("FlyCoinTarget", canvas, false).transform;
            return challenge;
        }

        /// <summary>The progressive jackpot panel with its win panel; SetEconomy shows it for a slot with a jackpot.</summary>
        private static JackpotManager Jackpot(Transform canvas)
        {
            var jackpot = Ui.Add<JackpotManager>("Jackpot", canvas);
            jackpot.jackpotText = Ui.Label("JackpotPool", jackpot.transform);
            jackpot.winPanel = Ui.Node("JackpotWin", jackpot.transform, false);
            jackpot.winText = Ui.Label("JackpotWinChips", jackpot.winPanel.transform);
            return jackpot;
        }

        /// <summary>The symbol sprites of the machine's tile prefab (its script's sprites or Sprites), one pay table row each; none before TilePrefab.</summary>
        private static Sprite[] SymbolSprites(SlotMachine machine)
        {
            if (machine.cellItemPrefab != null)
            {
                foreach (Component script in machine.cellItemPrefab.GetComponents<Component>())
                {
                    foreach (string name in new[] { "sprites", "Sprites" })
                    {
                        FieldInfo field = script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
                        if (field != null && field.GetValue(script) is Sprite[] sprites) return sprites;
                    }
                }
            }
            return new Sprite[0];
        }

        /// <summary>Sets a field by name where the type has it, as a prefab's saved values do.</summary>
        private static void Set(object target, string field, object value)
        {
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
            if (info != null && info.FieldType.IsInstanceOfType(value)) info.SetValue(target, value);
        }
    }
}
