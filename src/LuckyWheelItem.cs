using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slice of a lucky wheel: the multiplier it pays, written on it.
/// </summary>
public class LuckyWheelItem : MonoBehaviour
{
    public Text MultiplierText;

    public Color FontColor
    {
        get { return MultiplierText.color; }
        set { MultiplierText.color = value; }
    }

    public void SetMultiplierText(int multiplier, int fontSize)
    {
        MultiplierText.text = multiplier + "x";
        MultiplierText.fontSize = fontSize;
    }
}
