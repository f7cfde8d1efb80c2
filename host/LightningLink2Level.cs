// The host's part of the LightningLink2 level: LightningLink's pieces (LightningLinkLevel) and the big wheel that covers reels 2 to 4 in free spins.
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static void BuildLightningLink2(Transform canvas)
        {
            var machine = SlotLevel.Build<LightningLink2, SlotTile_LightningLink2>(canvas, "LightningLink2", 12);
            Transform front = LightningLinkLevel.Wire(machine, canvas);
            machine.LineColorGradient = new Gradient();
            // Up to the third pair of rolling sounds: a win of 15 times the cost or more.
            machine.RollingSoundClipArray = SlotLevel.Clips("RollingSoundClipArray", 6);

            // The big wheel, hidden until free spins: big tiles of the same symbols, with the
            // ball's number and the bonus and lightning effects.
            var wheel = Ui.Add<BigSlotWheel>("BigSlotWheel", front);
            wheel.gameObject.SetActive(false);
            GameObject bigTile = SlotLevel.Prefab("BigTile", canvas);
            var tile = LightningLinkLevel.Shape(bigTile.AddComponent<BigSlotTile>());
            tile.Sprites = SlotLevel.Sprites("LightningLink2BigSymbol", 12);
            tile.NumberText = LightningLinkLevel.Number(bigTile.transform);
            tile.BonusEffect = LightningLinkLevel.Light("BonusEffect", bigTile.transform);
            tile.LightningEffect = LightningLinkLevel.Light("LightningEffect", bigTile.transform);
            wheel.SlotTilePrfb = tile;
        }
    }
}
