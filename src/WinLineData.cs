/*
 * Holds one winning line's data: symbol name, payout, a row index per reel, the two drawn vector
 * lines and their shared colour.
 */
using UnityEngine;
using Vectrosity;
using DG.Tweening; 

public class WinLineData
{
	public string HitTypeName;
	public int WinMoney;
	public int[] IndexDatas = new int[GameDefines.MaxLineNum];
	public bool[] FrameDatas = new bool[GameDefines.MaxLineNum];
	public VectorLine ShowLine = null;
	public VectorLine ShowFullLine = null;
	public Color LineColor;
	public bool HasSetColor = false;

	public WinLineData()
	{
		WinMoney = 0;
	}
}
