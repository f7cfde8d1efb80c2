using UnityEngine;
using DG.Tweening;

/// <summary>
/// One symbol on a WolfRun reel (Line). The reels lie in the XZ plane: slot n of a reel is n cells
/// up along Z from the reel's origin. A tile on a win shows its choice frame for a while, and hands
/// out the points win lines pass through: its middle, or one of MaxWinLinePerTile slots down its
/// edge, so that lines through the same tile do not overlap.
/// </summary>
public class Tile : MonoBehaviour
{
	public Sprite[] sprites;
	public SpriteRenderer shape;
	public SpriteRenderer choice;

	public SlotMachine slotMachine;
	public Line lineScript;
	public int idx;

	/// <summary>
	/// The cell's size, set by the machine when it lays out the reels.
	/// </summary>
	public float Width;
	public float Height;

	private int type;
	private int winLineIndex;

	/// <summary>
	/// The type is the index of the symbol's sprite.
	/// </summary>
	public void SetTileType(int type)
	{
		this.type = type;
		shape.sprite = sprites[type];
	}

	public int GetTileType()
	{
		return type;
	}

	public void MoveTo(int seq, bool bIsHalfOffset)
	{
		transform.localPosition = SlotPosition(seq, bIsHalfOffset);
	}

	public void TweenMoveTo(int seq, Ease easeType, float fTime, bool bIsHalfOffset)
	{
		transform.DOLocalMove(SlotPosition(seq, bIsHalfOffset), fTime).SetEase(easeType);
	}

	private Vector3 SlotPosition(int seq, bool bIsHalfOffset)
	{
		return Vector3.forward * ((seq + (bIsHalfOffset ? 0.5f : 0f)) * Height);
	}

	public void SetChoiceColor(Color color)
	{
		choice.color = color;
	}

	/// <summary>
	/// Shows the choice frame for t seconds; a second call starts the time again.
	/// </summary>
	public void ShowChoice(float t)
	{
		choice.gameObject.SetActive(true);
		CancelInvoke("UnSetChoice");
		Invoke("UnSetChoice", t);
	}

	public void UnSetChoice()
	{
		choice.gameObject.SetActive(false);
	}

	/// <summary>
	/// The middle of the tile's left (true) or right edge.
	/// </summary>
	public Vector3 GetMiddleWinLinePos(bool leftOrRight)
	{
		return transform.position + Vector3.right * ((leftOrRight ? -Width : Width) / 2f);
	}

	/// <summary>
	/// The current slot on the left (true) or right edge; slot 0 is the top one.
	/// </summary>
	public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
	{
		float slotHeight = Height / GameDefines.MaxWinLinePerTile;
		return GetMiddleWinLinePos(leftOrRight) + Vector3.forward * (Height / 2f - slotHeight * (winLineIndex + 0.5f));
	}

	public void MoveToNextAvailableIndex()
	{
		winLineIndex = (winLineIndex + 1) % GameDefines.MaxWinLinePerTile;
	}

	/// <summary>
	/// Back to the top slot, for the next round of win lines.
	/// </summary>
	public void Reset()
	{
		winLineIndex = 0;
	}
}
