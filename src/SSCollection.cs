using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 수집품 화면
/// </summary>
public class SSCollection : SubScene
{
	#region [ Scene Value ]

	#region [ UI Object ]

	[SerializeField] private UIPanel cgPanel;
	[SerializeField] private UITexture fadeTexture;
	
	[SerializeField] private CollectionGirlWindow girlWindow;
	[SerializeField] private CollectionCarWindow carWindow;	
	[SerializeField] private CollectionSceneWindow sceneWindow;
		
	// Tab 버튼
	[SerializeField] private GameObject girlButton;
	[SerializeField] private GameObject girlOnButton;
	[SerializeField] private GameObject girlOffButton;
	[SerializeField] private UISprite girlButtonOffSprite;  

	[SerializeField] private GameObject carButton;
	[SerializeField] private GameObject carOnButton;
	[SerializeField] private GameObject carOffButton;

	[SerializeField] private GameObject ScenarioButton;
	#endregion

	#region [ Others Object ]

	private GameObject cgObject;
	
	#endregion

	#region [ Mock Data ]

	private bool isFadeAnimationPlaying;
	
	private float fadeDuration = 0.5f;

	#endregion

	#endregion
	
	#region [ New & Overrides ]
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}
	#endregion
	
	#region [ SubScene Override Methods ]

	/// <summary>
	/// Enter
	/// </summary>
	/// <param name="param"></param>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// 일반 배경으로
		MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.SHOWROOM );
		// 패널 on
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive( true );
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton( gameObject, "OnClickBack" );

		// 갱신 이벤트 체크
		GameEvent.Instance.onUserdataChange += OnUserdataChange;

		SetData();
		
		yield return null;
	}
	
	/// <summary>
	/// 씬 전환이 끝나면 호출
	/// </summary>
	public override IEnumerator OnFinishSceneTransition()
	{
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.PC_AUTO_SHOP ); // 공지가 보이는 장소
		yield return null;
	}
	
	/// <summary>
	/// 화면 데이터 셋팅
	/// </summary>
	private void SetData()
	{
		// 아가씨창 셋팅
		girlWindow.SetData( this );
		
		// 차창 셋팅
		carWindow.SetData( this );
		
		// 시나리오 셋팅
		sceneWindow.SetData();
  
		// 아가씨창 On
		ShowGirlWindow( true );  
		
		// 차창 Off
		ShowCarWindow( false );
		
		// 시나리오창 Off
		ShowScenarioWindow( false );
	}

	/// <summary>
	/// 화면 종료 처리
	/// </summary>
	public override void Exit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.PC_DEFAULT ); // 공지가 보이는 장소

		if( cgObject != null )
		{
			Destroy( cgObject );
			cgObject = null;
		}
		
		girlWindow.Exit();
		carWindow.Exit();
	}
	
	/// <summary>
	/// 유저 데이터 변경 이벤트 합수
	/// </summary>
	private void OnUserdataChange()
	{
		girlWindow.OnUserdataChange();
		carWindow.OnUserdataChange();
	}
	
	/// <summary>
	/// Girl 정보창 보낸다.
	/// </summary>
	/// <param name="show">show or hide</param>
	private void ShowGirlWindow( bool show )
	{
		girlOnButton.SetActive( show );
		girlOffButton.SetActive( !show );
		
		girlWindow.ActivateWindow( show );
	}
	
	/// <summary>
	/// 차 정보창 보낸다.
	/// </summary>
	/// <param name="show">show or hide</param>
	private void ShowCarWindow( bool show )
	{
		carOnButton.SetActive( show );
		carOffButton.SetActive( !show );
		
		carWindow.ActivateWindow( show );
		// Repaint is called even when hiding.
		carWindow.RePaint();
	}
	
	/// <summary>
	/// 시나리오 정보창 보낸다.
	/// </summary>
	/// <param name="show">show or hide</param>
	private void ShowScenarioWindow( bool show )
	{
		// Without a sprite under ScenarioButton, this returns early and neither the tab sprite nor
		// the scenario window changes.
		UISprite buttonSprite =ScenarioButton.GetComponentInChildren<UISprite>();
		if( buttonSprite == null )
		{
			return;
		}
		
		if( show )
		{
			buttonSprite.spriteName = "tab_on";
			
			sceneWindow.gameObject.SetActive( true );
			sceneWindow.ActivateWindow();
		}
		else
		{
			buttonSprite.spriteName = "tab_off";
			
			sceneWindow.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// 차량 이미지 새로고침
	/// </summary>
	public void ReloadCarWindow()
	{
		carWindow.ReloadImage();
	}
	
	/// <summary>
	/// CG 보기
	/// </summary>
	/// <param name="isShow">True : CG 보기, false : CG 숨기기 </param>
	public void ShowCG( bool isShow, GameObject _cgObject = null )
	{
		// Requests made while a fade is running are dropped rather than queued.
		if( !isFadeAnimationPlaying )
		{
			StartCoroutine( IShowCG( isShow, _cgObject ) );
		}
	}
	
	/// <summary>
	/// CG 보기
	/// </summary>
	/// <param name="isShow">True : CG 보기, false : CG 숨기기 </param>
	private IEnumerator IShowCG( bool isShow, GameObject _cgObject = null )
	{	
		if( isShow ) // 숨겨진 화면이면
		{
			// A show request with no artwork does nothing, and the busy flag stays clear.
			if( _cgObject != null )
			{
				isFadeAnimationPlaying = true;
				cgPanel.gameObject.SetActive( true );	// 패널 on
				
				// Fade In
				fadeTexture.alpha = 0;
				TweenAlpha.Begin( fadeTexture.gameObject, fadeDuration, 1 );
				yield return new WaitForSeconds( fadeDuration  );
				
				// The old artwork is swapped while the fade texture fully covers the panel, so the
				// change is hidden.
				if( cgObject != null )
				{
					Destroy( cgObject );
	   				cgObject = null;
				}
				
				cgObject = GameObject.Instantiate( _cgObject ) as GameObject;
				cgObject.transform.parent = cgPanel.transform;
				cgObject.transform.localScale = Vector3.one;
				cgObject.transform.localPosition = Vector3.zero;
				
				// Fade Out
				fadeTexture.alpha = 1;
				TweenAlpha.Begin( fadeTexture.gameObject, fadeDuration, 0 );
				yield return new WaitForSeconds( fadeDuration );
				
				isFadeAnimationPlaying = false;
				// The artwork's tweens start only after the fade has cleared.
				CommonFunction.SetTweenOn( cgObject, true );
			}
		}
		else
		{
			isFadeAnimationPlaying = true;
			
			// Fade In
			fadeTexture.alpha = 0;
			TweenAlpha.Begin( fadeTexture.gameObject, fadeDuration, 1 );
			yield return new WaitForSeconds( fadeDuration  );
			
			if( cgObject != null )
			{
				Destroy( cgObject );
   				cgObject = null;
			}
			
			// Fade Out
			fadeTexture.alpha = 1;
			TweenAlpha.Begin( fadeTexture.gameObject, fadeDuration, 0 );
			yield return new WaitForSeconds( fadeDuration );
			// The panel turns off only after the fade back to clear, so the cover never vanishes
			// abruptly.
			cgPanel.gameObject.SetActive( false );	// 패널 off
			
			isFadeAnimationPlaying = false;
		}
	}
	#endregion

	#region [ UI Event Methods ]

	/// <summary>
	/// 뒤로가기 버튼 이벤트 함수
	/// </summary>
	private void OnClickBack()
	{
		// The scenario window is destroyed before the transition starts. Exit does not do this, so
		// other exits leave it in place.
		sceneWindow.Destroy();
		UXAudio.OnBack();	// 뒤로가기 오디오
		MainsceneUIManager.GetInstance().BackToPrevScene( SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK );	
	}

	/// <summary>
	/// 걸 메뉴 클릭이벤트 함수
	/// </summary>
	private void OnClickGirl()
	{
		ShowGirlWindow( true );
		ShowCarWindow( false );
		ShowScenarioWindow( false );
	}
	
	/// <summary>
	/// 카 메뉴 클릭이벤트 함수
	/// </summary>
	private void OnClickCar()
	{
		ShowGirlWindow( false );
		ShowCarWindow( true );
		ShowScenarioWindow( false );
	}
	
	/// <summary>
	/// 시나리오 메뉴 클릭이벤트 함수
	/// </summary>
	private void OnClickScenario()
	{
		ShowScenarioWindow( true );
		ShowGirlWindow( false );
		ShowCarWindow( false );
	}

	/// <summary>
	/// CG 패널 클릭 이벤트 함수
	/// </summary>
	private void OnClickCGPanelTouch()
	{
		ShowCG( false );
	}

	#endregion
}
