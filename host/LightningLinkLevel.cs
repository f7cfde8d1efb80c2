// The host's part of the LightningLink level: the machine's script with its tile prefab and what every machine's scene holds (SlotLevel), and the respin inner reel, lightning, jackpot and free-spin pieces its scene holds.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Game
    {
        private static void BuildLightningLink(Transform canvas)
        {
            var machine = SlotLevel.Build<LightningLink, SlotTile_LightningLink>(canvas, "LightningLink", 13);
            LightningLinkLevel.Wire(machine, canvas);
            machine.LineColorGradient = new Gradient();
        }
    }

    /// <summary>The pieces both Lightning Link levels hold beyond SlotLevel's (LightningLink2's level adds the big wheel).</summary>
    public static class LightningLinkLevel
    {
        /// <summary>
        /// Wires the tile prefab's Shape, bonus and lightning effects, ball number and inner reel
        /// (SubWheel, hidden, its tiles showing the same symbols); the pieces InitBotData finds
        /// (Front); and a reel area wide enough for five reels of the tile's width.
        /// </summary>
        public static Transform Wire(SlotMachine machine, Transform canvas)
        {
            var tile = machine.cellItemPrefab.GetComponent<SlotTile_LightningLink>();
            Shape(tile);
            tile.BonusEffect = Light("BonusEffect", tile.transform);
            tile.LightningEffect = Light("LightningEffect", tile.transform);
            tile.NumberText = Number(tile.transform);
            tile.SubWheel = Ui.Add<SubSlotWheel>("SubWheel", tile.transform);
            tile.SubWheel.gameObject.SetActive(false);
            GameObject subTile = SlotLevel.Prefab("SubTile", canvas);
            tile.SubWheel.SlotTilePrfb = Shape(subTile.AddComponent<SubSlotTile>());
            tile.SubWheel.SlotTilePrfb.Sprites = tile.Sprites;

            machine.LeftTopLocPos.localPosition = new Vector3(-275f, 150f, 0f);
            machine.BottomRightLocPos.localPosition = new Vector3(275f, -150f, 0f);
            return Front(canvas);
        }

        /// <summary>A tile's Shape image (made where the prefab has none), wired as the prefab keeps it.</summary>
        public static T Shape<T>(T tile) where T : SlotTileBase
        {
            Transform shape = tile.transform.Find("Shape");
            tile.ShapeImage = shape != null ? shape.GetComponent<Image>() : Ui.Picture("Shape", tile.transform);
            return tile;
        }

        /// <summary>A hidden image animation named as the scene names it.</summary>
        public static ImageAnimator Light(string name, Transform parent)
        {
            Image image = Ui.Picture(name, parent);
            image.gameObject.SetActive(false);
            var light = image.gameObject.AddComponent<ImageAnimator>();
            light.sprites = SlotLevel.Sprites(name, 4);
            light.framesPerSecond = 12f;
            return light;
        }

        /// <summary>A ball's prize text, hidden until a ball shows it.</summary>
        public static TextMeshProUGUI Number(Transform parent)
        {
            var number = Ui.Add<TextMeshProUGUI>("BallNumber", parent);
            number.gameObject.SetActive(false);
            return number;
        }

        /// <summary>
        /// What InitBotData finds under the canvas (SlotBG/…) and in the FreespinCanvas root: the
        /// respin counter and lines, the lightning, the respin win box, the four jackpot labels,
        /// the lightning transitions, the free-spin background, message and counter. Returns the
        /// machine front (SlotBG/MachineFront).
        /// </summary>
        private static Transform Front(Transform canvas)
        {
            Transform bg = Ui.Node("SlotBG", canvas).transform;
            Transform front = Ui.Node("MachineFront", bg).transform;
            Transform remaining = Ui.Node("RespinRemaining", front).transform;
            Light("RespinEffect", remaining);
            Transform respinBG = Ui.Node("RespinBG", remaining, false).transform;
            Ui.Label("RespinNum", respinBG);
            Ui.Node("RespinLine", front, false);
            Light("LightingAnim", Ui.Node("Lighting", front).transform);
            Transform winBox = Ui.Node("RespinWinBoxPopUp", front, false).transform;
            Ui.Label("WinPopupText", winBox);
            Ui.Label("MiniNumber", Ui.Node("Mini", front).transform);
            Ui.Label("MinorNumber", Ui.Node("Minor", front).transform);
            Ui.Label("MajorNumber", Ui.Node("Major", front).transform);
            Ui.Label("MegaJackpotNumber", Ui.Node("MegaJackpot", front).transform);
            Transform trans = Ui.Node("LightningTrans", front).transform;
            Light("LightingTransAnim1", trans);
            Light("LightingTransAnim2", trans);
            Ui.Picture("FreespinBG", bg).gameObject.SetActive(false);

            Ui.Root("FreespinCanvas", t =>
            {
                Ui.Add<TextMeshProUGUI>("FreespinMsg", t).gameObject.SetActive(false);
                GameObject count = Ui.Node("FreespinCountBG", t, false);
                Ui.Label("FreespinCount", count.transform);
            });
            return front;
        }
    }
}
