/*
 * Rebuilds a vertical list of unlock-condition rows for one girl inside a scroll view. Override
 * entries stored on the player's girl data replace the default list whenever any exist. The list
 * is sorted by Rid, so bit i of UnlockCritFlag marks row i as cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class GirlUnlockCondition : MonoBehaviour {
	[SerializeField]
	private UIScrollView scrollView = null;
	
	List<GirlUnlockConditionCell> cellList = new List<GirlUnlockConditionCell>();
	
	public void SetData( int girlID, int fontSize = -1 ) {
		DestroyCell();
		
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo( girlID );
		
		List<S_GirlUnlockCrit> unlockCritList = null;

		// フラグが記録されていた場合優先する
		if( myGirlInfo.UnlockCritOverrideCount > 0 ) {
			unlockCritList = new List<S_GirlUnlockCrit>();
			for( int i=0; i<myGirlInfo.UnlockCritOverrideCount; i++ ) {
				unlockCritList.Add( myGirlInfo.GetUnlockCritOverride( i ) );
			}
		} else {
			// 劇間キャラ条件取得
			unlockCritList = GameData.Instance.GetGirlUnlockCrit( girlID );
		}
		unlockCritList.Sort( ( S_GirlUnlockCrit a, S_GirlUnlockCrit b )=>{ return a.Rid.CompareTo(b.Rid); } );

		// Rows span the panel clip width, start at its left edge and leave 60 units beside the
		// text: a width of 600 gives cellX -300 and textWidth 540.
		int width = (int)( this.scrollView.GetComponent<UIPanel>().baseClipRegion.z);
		int textWidth = width - 60;
		
		int cellX = (int)(-width * 0.5f);
		int cellY = 0;

		for( int i=0; i<unlockCritList.Count; i++ ) {
			// 解除フラグ
			bool isClear = ( myGirlInfo.UnlockCritFlag >> i & 0x01 ) == 1;
			GirlUnlockConditionCell cell = GirlUnlockConditionCell.MakeGirlUnlockConditionCell( this.scrollView.transform,
			                                                                                  new Vector3( cellX, cellY, 0.0f ),
			                                                                                  unlockCritList[i],
			                                                                                  textWidth,
																							  isClear,
																							  fontSize );
			// Stacks rows downward by each row's printed height plus a 10-unit gap; the height is
			// known only because the factory has already set the text.
			cellY -= ( cell.GetCellHeight() + 10 );
			this.cellList.Add( cell );
		}
		this.scrollView.ResetPosition();
	}
	
	private void DestroyCell() {
		foreach( GirlUnlockConditionCell cell in this.cellList ) {
			GameObject.Destroy( cell.gameObject );
		}
		this.cellList.Clear();
	}
}
