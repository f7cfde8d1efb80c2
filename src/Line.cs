/*
 * Rolls a column of tiles by one step. The first tile is moved past the end and given a new type,
 * the array is rotated, and every tile is tweened to its new index. For example, with four cells,
 * [A,B,C,D] becomes [B,C,D,A]: A snaps to slot 4 and tweens to 3, while the others tween down one
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Line : MonoBehaviour {
	public int idx;

	public Tile[] items;

	public int TotalCount;

	public bool NeedToOffsetHalf = false;

	public void RollCells(int count,bool isLinear){
		List<Tile> cellList = new List<Tile> ();
		int shiftCount = 0;
		int newPos = GameDefines.MaxCellsPerLine;
		for (int i = 1; i < GameDefines.MaxCellsPerLine; i++) { 
			cellList.Add (items [i]);
			items [i].idx = shiftCount++;
		}
		
		for (int i = 0; i < 1; i++) { 
			cellList.Add (items [i]);
			items [i].idx = shiftCount++;

			items[i].MoveTo( newPos++, NeedToOffsetHalf );

			// if count <= MaxShowCellsPerLine it has to stop at the index in this line 
			if ( count <= GameDefines.MaxShowCellsPerLine  ){
				// The column index is count-1, so count 1 picks column 0. This branch assumes
				// count is at least 1.
				items[i].SetTileType ( Globals.Instance.ResultMatrix[idx,count -1 ] );
			} else 
				items[i].SetTileType ( Random.Range(0 ,GameDefines.MaxCellTypeNum )  % GameDefines.MaxCellTypeNum );
		}

		this.items = cellList.ToArray ();
		for(int i = 0 ; i < GameDefines.MaxCellsPerLine; i++)
			items [i].TweenMoveTo ( i, isLinear? Ease.Linear : Ease.OutElastic , isLinear? GameDefines.RepeatTime : 1f , NeedToOffsetHalf);
	}

	/// <summary>
	/// Performs the same rotation as RollCells, but always uses a random type, a linear ease and no
	/// half offset.
	/// </summary>
	public void StartRollCell(){
		List<Tile> cellList = new List<Tile> ();
		int shiftCount = 0;
		int newPos = GameDefines.MaxCellsPerLine;
		for (int i = 1; i < GameDefines.MaxCellsPerLine; i++) { 
			cellList.Add (items [i]);
			items [i].idx = shiftCount++;
		}
		
		for (int i = 0; i < 1; i++) { 
			cellList.Add (items [i]);
			items [i].idx = shiftCount++;
			
			items[i].MoveTo( newPos++ , false );
			items[i].SetTileType ( Random.Range(0 ,GameDefines.MaxCellTypeNum )  % GameDefines.MaxCellTypeNum );
		}
		
		this.items = cellList.ToArray ();
		for(int i = 0 ; i < GameDefines.MaxCellsPerLine; i++)
			items [i].TweenMoveTo ( i, Ease.Linear ,GameDefines.RepeatTime , false);
	}
}
