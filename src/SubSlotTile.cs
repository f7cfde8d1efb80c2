/*
 * Sub-reel cell that takes a random sprite and is placed one height further down its reel per
 * index.
 */
using UnityEngine;
using DG.Tweening;

public class SubSlotTile : SlotTileBase
{
    public void SetRandomType()
    {
        _type = Random.Range(0, Sprites.Length - 1);
        ShapeImage.sprite = Sprites[_type];
    }

    public void SetIndex(int index)
    {
        idx = index;
        transform.localPosition = Vector3.down * index * _height;
    }
}
