using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// One spin of the reply: freeSpinCount is how many free spins it awards (more during the
    /// feature), multiplier the free spin's win multiplier, shown while it plays.
    /// </summary>
    public class TripleRedHotSevenFsSpin : DDSpinResult
    {
        public TripleRedHotSevenFsSpin()
        {
        }
        public int freeSpinCount { set; get; }
        public int multiplier { set; get; }
    }
}
