// The host's part of the QuickHit level: the machine's script, its tile prefab, the reward labels and the red dots of its scene; the rest is what every machine's scene holds (SlotLevel).
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        /// <summary>
        /// Thirty lines take the total bet. Five labels show the quick hit rewards, 20, 50, 100, 200
        /// and 1000 times the bet, in the order QuickHit fills them; each reel's red dot group holds
        /// one dot per visible row.
        /// </summary>
        private static void BuildQuickHit(Transform canvas)
        {
            QuickHit machine = SlotLevel.Build<QuickHit, SlotTile_QuickHit>(canvas, "QuickHit", 7);
            machine.lineCount = 30;
            var tile = machine.cellItemPrefab.GetComponent<SlotTile_QuickHit>();
            tile.QuickHitEffect = SlotLevel.Animators("QuickHitEffect", tile.transform, 1)[0];

            foreach (int times in new[] { 20, 50, 100, 200, 1000 })
            {
                machine.QuickHitRewardTextList.Add(Ui.Label("QuickHitReward" + times + "x", canvas));
            }
            for (int reel = 0; reel < machine.RedDotGroupList.Length; reel++)
            {
                GameObject group = Ui.Node("RedDots" + (reel + 1), canvas);
                for (int row = 0; row < 3; row++) Ui.Picture("RedDot" + (row + 1), group.transform);
                machine.RedDotGroupList[reel] = group;
            }
        }
    }
}
