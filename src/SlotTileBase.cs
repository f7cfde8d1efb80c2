/*
 * A single slot cell. It sizes itself from its child shape image and shows one sprite chosen by a
 * type index. It turns anchor points on its rectangle into world positions and moves to slots
 * stacked downward from its parent's origin, either instantly or with a DOTween tween. Only a
 * tween flagged as the last move raises OnTileMoveEnd, which a wheel uses to learn that the tile
 * has stopped.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class SlotTileBase : MonoBehaviour
{
    /// <summary>
    /// Nine points of the tile rectangle, measured from its centre by GetAnchorPos.
    /// </summary>
    public enum TileAnchorType
    {
        TopLeft, TopMiddle, TopRight,
        Left, Middle, Right,
        BottomLeft, BottomMiddle, BottomRight
    }

    public delegate void TileMoveEnd(SlotTileBase tile);

    protected float _height = 1;
    protected float _width = 1;
    /// <summary>
    /// These are set only by the Width and Height setters, so both stay zero until Awake assigns
    /// those properties.
    /// </summary>
    protected float _halfHeight;
    protected float _halfWidth;

    public int idx;
    protected int _type;

    public Sprite[] Sprites;
    public Image ShapeImage;

    public float Width {
        get { return _width; }
        set {
            _width = value;
            _halfWidth = _width / 2;
        }
    }
    public float Height {
        get { return _height; }
        set {
            _height = value;
            _halfHeight = _height / 2;
        }
    }

    protected Transform tf;

    public TileMoveEnd OnTileMoveEnd;

    /// <summary>
    /// Returns the width of the shape image's RectTransform rect in its local units. If ShapeImage
    /// was not assigned, it is looked up on a child named "Shape".
    /// </summary>
    public float ShapeWidth {
        get{
            if (ShapeImage == null)
            {
                ShapeImage = tf.FindChild("Shape").GetComponent<Image>();
            }
			return ShapeImage.GetComponent<RectTransform>().rect.width; 
		}
    }

    public float ShapeHeight {
        get{
            if (ShapeImage == null)
            {
                ShapeImage = tf.FindChild("Shape").GetComponent<Image>();
            }
			return ShapeImage.GetComponent<RectTransform>().rect.height; 
		}
    }

    /// <summary>
    /// The transform is cached before the shape lookup uses it. The shape's size is then copied
    /// through the setters, so the half sizes used by anchors get filled in.
    /// </summary>
    public void Awake()
    {
        tf = transform;
        if (ShapeImage == null)
        {
            ShapeImage = tf.FindChild("Shape").GetComponent<Image>();
        }

        Width = ShapeWidth;
        Height = ShapeHeight;
    }

    /// <summary>
    /// The type doubles as an index into Sprites, so it must lie within that array.
    /// </summary>
    public void SetTileType(int type)
    {
        _type = type;
        ShapeImage.sprite = Sprites[type];
    }

    public int GetTileType()
    {
        return _type;
    }

    /// <summary>
    /// Offsets are added in the tile's local space, and TransformPoint then maps the point to world
    /// space. For a 100 by 80 tile, TopLeft with offsetX -2 gives the local point (-52, 40).
    /// </summary>
    public Vector3 GetAnchorPos(TileAnchorType type, float offsetX = 0, float offsetY = 0)
    {
        float x = 0;
        float y = 0;
        switch (type)
        {
            case TileAnchorType.TopLeft:
                x -= _halfWidth;
                y += _halfHeight;
                break;
            case TileAnchorType.TopMiddle:
                y += _halfHeight;
                break;
            case TileAnchorType.TopRight:
                x += _halfWidth;
                y += _halfHeight;
                break;
            case TileAnchorType.Left:
                x -= _halfWidth;
                break;
            case TileAnchorType.Middle:
                break;
            case TileAnchorType.Right:
                x += _halfWidth;
                break;
            case TileAnchorType.BottomLeft:
                x -= _halfWidth;
                y -= _halfHeight;
                break;
            case TileAnchorType.BottomMiddle:
                y -= _halfHeight;
                break;
            case TileAnchorType.BottomRight:
                x += _halfWidth;
                y -= _halfHeight;
                break;
        }
        x += offsetX;
        y += offsetY;

        return transform.TransformPoint(new Vector3(x, y));
    }

    /// <summary>
    /// Read as four consecutive pairs, the points run along the top, right, bottom and left edges.
    /// The top and bottom pairs reach half a line width past each side, so with lineWidth 4 on a
    /// 100-wide tile they span x from -52 to 52.
    /// </summary>
    public List<Vector3> GetFrameVectors(float lineWidth)
    {
        List<Vector3> vecList = new List<Vector3>();

        float halfW = lineWidth / 2;
        vecList.Add(GetAnchorPos(TileAnchorType.TopLeft, -halfW));
        vecList.Add(GetAnchorPos(TileAnchorType.TopRight, halfW));
        vecList.Add(GetAnchorPos(TileAnchorType.TopRight));
        vecList.Add(GetAnchorPos(TileAnchorType.BottomRight));
        vecList.Add(GetAnchorPos(TileAnchorType.BottomRight, halfW));
        vecList.Add(GetAnchorPos(TileAnchorType.BottomLeft, -halfW));
        vecList.Add(GetAnchorPos(TileAnchorType.BottomLeft));
        vecList.Add(GetAnchorPos(TileAnchorType.TopLeft));

        return vecList;
    }

    public virtual void MoveToTop()
    {
        transform.localPosition = Vector3.up * _height;
    }

    /// <summary>
    /// Index 2 with a height of 100 puts the tile at local y -200.
    /// </summary>
    public virtual void MoveTo(int index)
    {
        transform.localPosition = Vector3.down * index * _height;
    }

    /// <summary>
    /// The target is absolute, seq heights below the origin, not relative to where the tile is now.
    /// The tween still starts from the current position.
    /// </summary>
    public virtual void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        float moveLength = seq * _height;

        TweenMove(transform, transform.localPosition, Vector3.down * moveLength, easeType, fTime, isLastTileMove);
    }

    /// <summary>
    /// The tile snaps to pos1 first so the tween has a known start. Only moves flagged as last get
    /// the completion callback, so OnTileMoveEnd fires just for those.
    /// </summary>
    protected void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, bool isLastTileMove)
    {
        tr.localPosition = pos1;
        if(isLastTileMove == false)
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        }
        else{
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(OnTweenMoveEnd);
        }
    }

    void OnTweenMoveEnd()
    {
        if(OnTileMoveEnd != null)
        {
            OnTileMoveEnd(this);
        }
    }

    public virtual void Reset() {

    }
}
