/*
 * Display tile for the large reel: it picks a random sprite, places itself by index, and shows or
 * hides a prize label and bonus and lightning overlays, all of which Reset turns off together.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BigSlotTile : SlotTileBase
{
    public TextMeshProUGUI NumberText;
    public ImageAnimator BonusEffect;
    public ImageAnimator LightningEffect;

    public void SetRandomType()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Sprites.Length - 2.
        _type = Random.Range(0, Sprites.Length - 1);
        ShapeImage.sprite = Sprites[_type];
    }

    public void SetIndex(int index)
    {
        idx = index;
        transform.localPosition = Vector3.down * index * _height;
    }

    public void ShowNumberText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        int amount;
        string textStr = text;
        // Whole-number text gets a dollar sign, so "500" shows as "$500", while "2x" stays as
        // given.
        if (int.TryParse(text, out amount))
        {
            textStr = "$" + text;
        }

        NumberText.text = textStr;
        NumberText.gameObject.SetActive(true);
    }

    public void HideNumberText()
    {
        NumberText.gameObject.SetActive(false);
    }

    public void ShowBonusEffect(bool bShow)
    {
        BonusEffect.gameObject.SetActive(bShow);
    }

    public void ShowLightningEffect(bool bShow)
    {
        LightningEffect.gameObject.SetActive(bShow);
    }

    public override void Reset()
    {
        HideNumberText();
        ShowBonusEffect(false);
        ShowLightningEffect(false);
    }
}
