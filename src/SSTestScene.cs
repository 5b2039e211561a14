/*
 * Test sub-scene that loads every prefab under Prefabs/UI/DateBG as a child and shows one at a
 * time. Enter sets up the top bar and calls SetData, which creates the objects and shows the
 * first. Each OnPressWindow call advances to the next object and wraps around at the end. Exit
 * destroys the objects and resets the announce filter.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// 	総合テスト用サブシーン
/// </summary>
public class SSTestScene : SubScene
{
	/// <summary>
	/// Index of the visible background; SetData sets it to -1 so the first advance lands on 0.
	/// </summary>
	private int currentIndex;
	private List<GameObject> dateBGList = new List<GameObject>( );

	// ------------------------------------------------------------------
	// 	Android BackKeyイベント処理関数
	//
	//	派生クラスからオーバーライド
	// ------------------------------------------------------------------
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	#region Public method

	//==============================================================================
	//
	//	ManageSubSceneBase
	//
	//==============================================================================
	public override IEnumerator InitSubScene()
	{
		yield return null;
	}
	
	//==============================================================================
	//
	//	SubSceneBase
	//
	//==============================================================================
	public override IEnumerator Enter( SubSceneParameter param = null )
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.NONE );
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive( true );
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton( this.gameObject, "OnClickBack" );
				
		SetData();
		yield return null;
	}
	
	//------------------------------------------------------------------------------
	public override IEnumerator OnFinishSceneTransition()
	{		
		// 通知のフィルタリング設定
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.SHOWROOM );
		
		yield return null;
	}
	
	//------------------------------------------------------------------------------
	public override void Exit()
	{
		DestroyDynamicObject();
		// 通知のフィルタリング設定
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.DEFAULT );
	}
	
	#endregion
	
	#region Private method
	
	//------------------------------------------------------------------------------
	private void DestroyDynamicObject() {
		// Destroys every created background and empties the list, so SetData can rebuild from
		// nothing.
		foreach( var bg in this.dateBGList ) {
			Destroy( bg );
		}
		this.dateBGList.Clear( );
	}
	
	private void SetData()
	{
		// Clearing first keeps a repeated Enter from stacking a second set of backgrounds.
		DestroyDynamicObject( );
		
		UnityEngine.Object[] bgArray = Resources.LoadAll("Prefabs/UI/DateBG/");
		foreach( var bg in bgArray ) {
			GameObject uiObj = GameObjectBrivavel.Instantiate( bg ) as GameObject;
			// Each background is parented here with its local position and scale reset, so all of
			// them overlap in one place.
			uiObj.transform.parent = this.gameObject.transform;
			uiObj.transform.localPosition = Vector3.zero;
			uiObj.transform.localScale = Vector3.one;
			this.dateBGList.Add( uiObj );
		}
		this.currentIndex = -1;
		OnPressWindow( );
	}
	
	#endregion
	#region Callback
	//------------------------------------------------------------------------------
	private void OnClickBack()
	{
		UXAudio.OnBack();
		MainsceneUIManager.GetInstance().BackToPrevScene( SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK );
	}
	
	//------------------------------------------------------------------------------
	private void OnPressWindow()
	{	
		// Wraps to 0 past the end: with 3 backgrounds, index 2 advances to 3 and resets to 0. With
		// none loaded, the index becomes 0 and nothing is shown.
		this.currentIndex++;
		if( this.currentIndex >= this.dateBGList.Count )
		{
			this.currentIndex = 0;
		}
		
		for( int i = 0; i < this.dateBGList.Count; ++i )
		{
			// Only the object at the current index stays active.
			this.dateBGList[ i ].SetActive( i == this.currentIndex );
		}
	}
	
	#endregion
}
