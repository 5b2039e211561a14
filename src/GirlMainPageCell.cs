/*
 * Lays out one page of up to ten GirlMainCell children at fixed positions and keeps them in
 * cellList. SetData reuses existing children before making new ones, then destroys any surplus. A
 * click on a child comes back through OnClickCell, which passes it to the owning SSGirlMain and
 * then marks only that child selected. MakeCell loads the page prefab, places it under a parent
 * and calls SetData right away.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GirlMainPageCell : MonoBehaviour {

	SSGirlMain			girlMain			= null;
	List< GirlMainCell> cellList			= new List<GirlMainCell>();
	/// <summary>
	/// Fixed local slots in three rows at y 187, -8 and -203, holding three, four and three cells;
	/// girlIDArray[i] goes to slot i.
	/// </summary>
	Vector3[]			posArray			= new Vector3[10] {
		new Vector3(-219.0f, 187.0f, 0.0f), new Vector3(4.0f,   187.0f, 0.0f), new Vector3(227.0f,  187.0f, 0.0f),
		new Vector3(-331.0f, -8.0f, 0.0f), new Vector3(-108.0f,  -8.0f, 0.0f), new Vector3(115.0f,   -8.0f, 0.0f), new Vector3(338.0f,    -8.0f, 0.0f), 
		new Vector3(-219.0f,-203.0f, 0.0f), new Vector3(  4.0f, -203.0f, 0.0f), new Vector3(227.0f, -203.0f, 0.0f),
	};
	int					page				= -1;
	
	public void Exit() {
		DestroyDynamicObject();
	}
	
	public static GirlMainPageCell MakeCell( Transform parent, Vector3 pos, SSGirlMain _girlMain, int _page, int[] girlIDArray ) {
		GameObject obj	= (GameObject)GameObject.Instantiate( ResourceManager.Instance.Load( "Prefabs/UI/Main/GirlMainPageCell" ) );
		obj.transform.parent		= parent;
		obj.transform.localScale	= Vector3.one;
		obj.transform.localPosition	= pos;
		
		GirlMainPageCell	cell	= obj.GetComponent<GirlMainPageCell>();
		cell.SetData( _girlMain, _page, girlIDArray );
		
		return cell;
	}

	public void SetData( SSGirlMain _girlMain, int _page, int[] girlIDArray ) {
		girlMain	= _girlMain;
		page		= _page;
		
		// IDs beyond the ten slots are dropped, so 12 IDs give a cellCount of 10.
		int cellCount = Mathf.Min( girlIDArray.Length, posArray.Length );
		for (int i = 0; i < cellCount; ++i) {
			// A live cell at this index is only refilled and moved back to its slot.
			if (cellList.Count > i && cellList[i] != null) {
				cellList[i].SetData(this, girlIDArray[i] );
				cellList[i].transform.localPosition	 = posArray[i];
			} else {
				GirlMainCell cell	= GirlMainCell.MakeCell( transform, posArray[i], this, girlIDArray[i] );
				cellList.Add( cell );
			}
		}
		
		// Walks backwards so RemoveAt does not shift indices still to be visited: with 7 cells and
		// 4 IDs, indices 6, 5 and 4 are destroyed and removed.
		for ( int i = cellList.Count - 1; i >= cellCount; --i ) {
			if ( cellList[i] != null )
				Destroy( cellList[i].gameObject );
			cellList.RemoveAt( i );
		}
	}
	
	public IEnumerator ISetTexture(Action<int> numChangedTextureCallback) {
		int numChangedTexture = 0;

		foreach ( GirlMainCell cell in cellList ) {
            StartCoroutine( cell.ISetTexture( (isChanged)=>{
				if(isChanged) {
					numChangedTexture++;	
				}
			}) );
        }
		
		if(numChangedTextureCallback != null)
			numChangedTextureCallback(numChangedTexture);

		if(cellList.Count < -10)
			yield return null;
    }
	
	public void UnselectAllCell() {
		foreach (GirlMainCell cell in cellList) {
			cell.SelectCell( false );
		}
	}

	void DestroyDynamicObject() {
		if (cellList != null) {
			foreach (GirlMainCell cell in cellList) {
				if (cell != null)
					Destroy (cell.gameObject);
			}
			cellList.Clear();
		}
	}
	
	/// <summary>
	/// Notifies girlMain first, then compares GameObjects so exactly the clicked cell is selected
	/// and every other one is cleared.
	/// </summary>
	public void OnClickCell( GirlMainCell cell ) {
		if ( girlMain != null ) {
			girlMain.OnClickGirlMainCell( cell );
		}
		
		foreach (GirlMainCell pageCell in cellList) {
			pageCell.SelectCell( ( pageCell.gameObject == cell.gameObject ) );
		}
	}
	
	/// <summary>
	/// Searches in page order and returns the first match, or null when no cell has the ID.
	/// </summary>
	public GirlMainCell GetGirlMainCell(int girlID) {
		foreach (GirlMainCell cell in cellList) {
			if( cell.GetGirlID() == girlID ) {
				return cell;
			}
		}
		return null;
	}
	
	public GirlMainCell GetFirstGirlMainCell() {
		if( cellList.Count > 0 ) {
			return cellList[0];
		}
		return null;
	}
}
