/*
 * Runs a car shop sub-screen. It builds scrollable rows of car, color and decal cells, keeps the
 * info labels and the 3D garage car in step with the chosen cell, and sends buy requests. Enter
 * sends a car-list request and calls SetData, which rebuilds the car and decal rows and clears the
 * info labels. Picking a car then rebuilds the color row, reapplies the last decal index and
 * redraws the car. The selected car cell and currentDecalIndex are shared by the color and decal
 * handlers, buying and capture, and the named SetCarTexture coroutine is stopped before cells are
 * rebuilt or the screen exits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 자동차매장 화면
/// </summary>
public class SSCarStore : SubScene
{
	#region [ Scene Value ]

	#region [ UI Object ]
	
	[SerializeField] private UIScrollView colorScrollView;				// 색상 Scroll View
	[SerializeField] private UIScrollView carsScrollView;					// 자동차 Scroll View
	[SerializeField] private UIScrollView decalScrollView;				// 데칼 Scroll View
	/// <summary>
	/// Root of the on-screen UI, shown or hidden as a whole by OnClickUI.
	/// </summary>
	[SerializeField] private GameObject uiObject;							// UI Object
	public StarBar carGradeStarBar;					// 차량 등급
	public UILabel carNameLabel;					// 차량 이름	
	public UILabel performanceLabel;				// 차량 성능
	public UILabel buyPriceLabel;					// 차량 구매가
	[SerializeField] private UIWidget buyButton;							// 구매 버튼

	#endregion
	
	#region [ Others Object ]
	
	/// <summary>차량 리스트 컨테이너</summary>
	private List<CarShopCarCell> carCellList = new List<CarShopCarCell>();	
	
	/// <summary>색상 리스트 컨테이너</summary>
	private List<CarShopColorCell> colorCellList = new List<CarShopColorCell>();

	/// <summary>데칼 리스트 컨테이너</summary>
	private List<CarShopDecalCell> decalCellList = new List<CarShopDecalCell>();
	
	/// <summary>
	/// Car cell last clicked. While it is null, the color and decal handlers only move the
	/// highlight, and OnClickBuy and ICaptureCar do nothing.
	/// </summary>
	private CarShopCarCell currentSelectedCell;
	/// <summary>
	/// Decal number kept across car selections. OnSelectCarCell applies it to each newly picked car
	/// and also uses it as a position in decalCellList to restore the highlight.
	/// </summary>
	private int currentDecalIndex;
	
	/// <summary>
	/// Pixel size passed to CarImageManager for both cell thumbnails and captures.
	/// </summary>
	[SerializeField] private int texWidth = 200;
	[SerializeField] private int texHeight = 120;
	
	#endregion
	
	#region [ Mock Data ]

	/// <summary>
	/// Starts true to match the WHITESPACE background that Enter sets; OnClickSwitchBackground
	/// flips it.
	/// </summary>
	private bool bUseDefaultBackground = true;	
	
	#endregion

	#endregion
	
	
	#region [ New & Overrides ]
	/// <summary>
	/// The hardware back key takes the same path as the on-screen back button.
	/// </summary>
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}
	#endregion

	#region [ Event Methods ]

	/// <summary>
	/// Method for per use frame
	/// </summary>
	private void Start()
	{
		// For Data Test
		if( Application.loadedLevelName.Equals( "CarShopScene" ) )
		{
			// Reached only when the loaded level is "CarShopScene". It fills carList locally and
			// then calls SetData, instead of waiting for a network reply.
			GameObject decalWindowObj = GameObject.Find("DecalWindow");
			decalWindowObj.transform.localPosition = new Vector3(-47,270,0);
			
			GameData.Instance.LoadPB( false );

			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_CENTER, 0, 60 );
			MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable( true );
			MainScene3DObjects.Instance.myCarCamera.zoomMin = 2.5f;
			
			// Keeps one car per distinct ModelHigh, and the first car in table order wins. For
			// example, ids 5 (model X), 2 (model X) and 7 (model Y) keep [5, 7], so id 2 is
			// dropped even though it is lower.
			S_Cars allCarData = GameData.Instance.GetCars();
			
			MsgCarListAns.Builder allCarBuilder = MsgCarListAns.CreateBuilder();
			List<int> carIndexList = new List<int>();
			List<string> highModelNameList = new List<string>();
			
			for( int i = 0; i < allCarData.CarCount; i++ )
			{
				S_Car carInfo = allCarData.GetCar( i );
				
				bool alreadyHasSameModel = false;
				foreach( string exsitModel in highModelNameList )
				{
					if( exsitModel.Equals( carInfo.ModelHigh ) )
					{
						alreadyHasSameModel = true;
						break;
					}
				}	
				
				if( !alreadyHasSameModel )
				{
					highModelNameList.Add( carInfo.ModelHigh ) ;
					carIndexList.Add( carInfo.Id );
				}
			}
			
			// After the sort, cells appear in ascending id order, not table order.
			carIndexList.Sort();
			
			foreach( int carIndex in carIndexList )
			{
				// Only Cartype is set. SetColorWindow therefore falls back to the car type's
				// default color table.
				CarInfo carInfo = CarInfo.CreateBuilder().SetCartype( carIndex ).Build();
				allCarBuilder.AddCarInfo( carInfo );	
			}
			
			GameData.Instance.carList = allCarBuilder.Build();
			
			SetData();
		}
	}
	#endregion
	
	#region [ SubScene Override Methods ]

	/// <summary>
	/// Enter
	/// </summary>
	/// <param name="param"></param>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// 벽 없는 배경으로
		MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.WHITESPACE );
		// 패널 on
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive( true );
		// The shared panel's back arrow calls OnClickBack on this object.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton( gameObject, "OnClickBack" );
		
		MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_CENTER_RIGHT, 0, 60 );
		MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable( true );
		
		CarInGarage carInGarage = CarInGarage.GetInstance();
		
		if( carInGarage != null )
		{
			// 데칼 변화를 모델 생성 시 감지하도록 설정
			carInGarage.SetAlwaysResetDecal( true );
		}
		
		// Sends the cached list's version, or 0 when no list is cached. A 10-second network
		// loading dialog calls NetworkTimeout if it expires.
		Session.Instance.Send( MsgCarListReq.CreateBuilder().SetVersion( GameData.Instance.carList == null ? 0 : GameData.Instance.carList.Version ).Build() );
		LoadingDialog.Instance.StartLoad( LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => GameData.Instance.NetworkTimeout( false ) );
		
		// Runs at once with whatever list is cached. If carList is null, no car cells are built,
		// but the decal row and the empty info labels are still set.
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
	public void SetData()
	{
		// The color row is not built here; it is only built when a car is selected.
		SetCarsWindow();
		SetDecalWindow();
		// Passing null resets the stars to 0, clears the name and performance, and shows the price
		// as "0".
		SetInfoWindow( null );
	}
	#endregion

	#region [ Methods ]

	/// <summary>
	/// 차량 리스트 윈도우 셋팅
	/// </summary>
	private void SetCarsWindow()
	{
		// 차량 리스트 셋팅
		if( GameData.Instance.carList != null )
		{
			// Stopping by name works only because SetCarTexture is also started by name. Stopping
			// it first keeps the loop from reaching cells that are about to be destroyed.
			StopCoroutine( "SetCarTexture" );	// 아직 진행중인 이미지 로드 취소!
			
			// 원래 있던 녀석들 지움.
			DestroyCarCell();
			
			// Cells are laid out 217 apart starting at -520, so the third cell sits at -520 +
			// 2*217 = -86.
			const int width = 217;
			
			int xPos = -520;
			
			for( int i = 0; i < GameData.Instance.carList.CarInfoCount; i++ )
			{
				CarInfo carInfo = CarInfo.CreateBuilder( GameData.Instance.carList.GetCarInfo( i ) ).Build();
				
				// After reparenting, scale and local position are set explicitly so each cell fits
				// the scroll view's space.
				GameObject carCell = GameObject.Instantiate( ResourceManager.Instance.Load("Prefabs/UI/Main/CarShopCarCell") )as GameObject;
				carCell.transform.parent = carsScrollView.transform;
				carCell.transform.localScale = Vector3.one;
				carCell.transform.localPosition = new Vector3( xPos, 0 ,0 );
				
				xPos += width;
				
				CarShopCarCell tempCarCell = carCell.GetComponent<CarShopCarCell>();
				// The target object and method name let the cell report clicks back to
				// OnSelectCarCell.
				tempCarCell.SetData( carInfo, gameObject, "OnSelectCarCell" );
				
				carCellList.Add( tempCarCell );
			}
			
			// Called after every cell is added so the scroll bounds cover the whole row.
			carsScrollView.ResetPosition();
			
			// Texture 설정
			StartCoroutine("SetCarTexture");
		}
	}
	
	
	/// <summary>
	/// Method for Get Car's Texture
	/// </summary>
	private IEnumerator SetCarTexture()
	{
		// Texture 설정 (비동기)
		foreach ( CarShopCarCell cell in carCellList )
		{
			// Each render is awaited before the next, so thumbnails fill in one at a time. A null
			// texture leaves that cell's image unchanged.
			yield return CarImageManager.Instance.IRenderCarToTexture( cell.GetCarInfo(), (Texture tex) =>
			{
				if( tex != null )
				{
					cell.SetCarTexture( tex );
				}		
			},
			texWidth,
			texHeight );
		}
	}
	
	/// <summary>
	/// 컬러 윈도우를 셋팅
	/// </summary>
	private void SetColorWindow( CarInfo carInfo )
	{
		// Old cells are cleared even when carInfo is null, so a null argument leaves an empty
		// color row.
		DestroyColorCell();
		
		if( carInfo != null )
		{
		    S_Car car = GameData.Instance.GetCarType( carInfo.Cartype );
		    // The car's own color table wins; otherwise the car type's default table is used.
		    string colorTable = carInfo.HasColorTable ? carInfo.ColorTable : car.ColorTable;
		    int colorIndex = carInfo.HasColorIndex ? carInfo.ColorIndex : car.ColorIndex;
		    
		    // One cell is made per color in the table, numbered from 1 (see i + 1 below).
		    int count = GameData.Instance.GetColor2Count( colorTable );
		    
		    const int height = 100;
					
			// Cells step down by 100 from 190, so the fourth cell sits at 190 - 300 = -110.
			int yPos = 190;
			
			for( int i = 0; i < count; i++ )
			{
		    	GameObject colorCell = GameObject.Instantiate( ResourceManager.Instance.Load("Prefabs/UI/Main/CarShopColorCell") )as GameObject;
				colorCell.transform.parent = colorScrollView.transform;
				colorCell.transform.localScale = Vector3.one;
				colorCell.transform.localPosition = new Vector3( 0, yPos ,0 );
				
				yPos -= height;
				
				CarShopColorCell tempColorCell = colorCell.GetComponent<CarShopColorCell>();
				// The 1-based number is why OnSelectCarCell looks up colorCellList[colorIndex -
				// 1].
				tempColorCell.SetData( colorTable, i + 1, gameObject, "OnSelectColorCell" );
				colorCellList.Add( tempColorCell );
			}
		}
		
		colorScrollView.ResetPosition();
	}
	
	/// <summary>
	/// 데칼 윈도우를 셋팅
	/// </summary>
	private void SetDecalWindow()
	{
		DestroyDecalCell();
		
		List<int> idxList = new List<int>();
		
		// Entry 0 is always added, so the row has at least one cell even when the folder is
		// missing or empty.
		idxList.Add( 0 );
		
		// The folder is read from disk under Application.dataPath; a missing folder yields no file
		// entries.
		string decalDir = UnityEngine.Application.dataPath + "/Resource/Image/DecalUI";
		string[] fileList = Directory.Exists( decalDir ) ? Directory.GetFiles( decalDir ) : new string[0];
		
		foreach( string fileName in fileList )
		{
			if( fileName.EndsWith( ".png" ) )
			{
				// Takes the text between "decal_" and ".png" in the full path. For
				// ".../decal_12.png", startPos moves past "decal_" and the substring is "12". A
				// non-numeric part such as "decal_ab.png" makes int.Parse throw FormatException.
				int startPos = fileName.IndexOf( "decal_" );
				int endPos = fileName.IndexOf( ".png" );
				
				// Requires at least one character between "decal_" and ".png".
				if( startPos > -1 && endPos > -1 && endPos > startPos + 6 )
				{
					startPos += 6;
					idxList.Add( int.Parse( fileName.Substring( startPos, endPos - startPos ) ) );
				}
			}
		}
		
		// Sorting puts 0 first, followed by the file numbers in ascending order.
		idxList.Sort();
		
		for(int i=0; i< idxList.Count; i++)
	    {
	    	GameObject decalCell = GameObject.Instantiate( ResourceManager.Instance.Load("Prefabs/UI/Main/CarShopDecalCell") ) as GameObject;
	    	decalCell.transform.parent = decalScrollView.transform;
	    	decalCell.transform.localScale = Vector3.one;
	    	// Cells are spaced 210 apart from -440, so i = 2 sits at -20.
	    	decalCell.transform.localPosition = new Vector3( -440 + ( i * 210 ), 0 , 0 );
	    			
	    	CarShopDecalCell tempDecalCell = decalCell.GetComponent<CarShopDecalCell>();
	    	// Each cell gets the decal number from the list, not its position.
	    	tempDecalCell.SetData( idxList[i], gameObject, "OnSelectDecalCell" );
			decalCellList.Add( tempDecalCell );
	    }	
	    
	    decalScrollView.ResetPosition();
	}
	
	
	/// <summary>
	/// 차량의 정보 윈도우 셋팅
	/// </summary>
	/// <param name="cell">차량 셀</param>
	private void SetInfoWindow( CarShopCarCell cell )
	{
		if( cell == null )
		{
			carGradeStarBar.SetNumStar( 0 );
			carNameLabel.text		= string.Empty;
			performanceLabel.text	= string.Empty;
			buyPriceLabel.text		= "0";
		}
		else
		{
			CarInfo carInfo		= cell.GetCarInfo();
			S_Car carType 		= GameData.Instance.GetCarType( carInfo.Cartype );
			
			carGradeStarBar.SetNumStar( carType.Grade );
			GameData.Instance.GetCarNameWithPostfix( carInfo, carNameLabel );
			performanceLabel.text = CommonFunction.CalculatePerformance( carType.Attributes ).ToString();

			double resultMaxPerf = GameData.Instance.GetVConst( "maxPerformanceValue" );
			float maxPerf = (float)resultMaxPerf;

			// Shows the cash price when the car type has one and the coin price otherwise. "n0"
			// adds group separators, for example 15000 becomes "15,000" in cultures that use
			// commas.
			buyPriceLabel.text		= carType.HasPriceCash ? carType.PriceCash.ToString("n0") : carType.PriceCoin.ToString("n0"); // 캐시가 있으면 캐시, 없으면 코인
		}
	}
	
	/// <summary>
	/// 차량을 화면에 보여줍니다.
	/// </summary>
	private void ShowCar( CarInfo carInfo )
	{
		CarInGarage carInGarage = CarInGarage.GetInstance();
		
		if( carInGarage != null )
		{
			// Reset-decal is on only for the refresh below and is switched off again once the
			// model has been rebuilt.
			carInGarage.SetAlwaysResetDecal( true );
			
			// 있는 차량 리스트를 리턴하는 델리게이트 등록
			carInGarage.SetGetCarListFunction( () => new List<CarInfo>(){ carInfo } );
			carInGarage.multipleMode = false;
			carInGarage.OnUserdataChange();
			
			carInGarage.SetAlwaysResetDecal( false );	// 차가 보여지는 윈도우에서 일정한 데이터의 차만 보여줄 때 활용 필요.
		}
	}
	
	/// <summary>
	/// 화면 종료 처리
	/// </summary>
	public override void Exit()
	{
		// Garage cleanup runs only while the UI manager still exists.
		if( MainsceneUIManager.GetInstance() != null )
		{			
			CarInGarage carInGarage = MainScene3DObjects.Instance.carInGarage;

			if( carInGarage != null )
			{
				// 데칼 변화 감지 설정 해제
				carInGarage.SetAlwaysResetDecal( false );
				// Removes the single-car getter that ShowCar registered, then refreshes the
				// garage.
				carInGarage.SetGetCarListFunction( null );
				carInGarage.multipleMode = false;
				carInGarage.OnUserdataChange();
			}
		}
		
		// Stopped before the cells are destroyed, for the same reason as in SetCarsWindow.
		StopCoroutine( "SetCarTexture" );	// 아직 진행중인 이미지 로드 취소!
			
		DestroyDynamicObject();
		// Undoes the PC_AUTO_SHOP filter set in OnFinishSceneTransition.
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.PC_DEFAULT ); // 공지가 보이는 장소
	}
	
	/// <summary>
	/// 동적으로 생긴 오브젝트 제거
	/// </summary>
	private void DestroyDynamicObject()
	{
		DestroyCarCell();
		DestroyColorCell();
		DestroyDecalCell();
	}
	
	/// <summary>
	/// 차량 셀 제거
	/// </summary>
	private void DestroyCarCell()
	{
		// Destroy removes the objects at the end of the frame, and the list is cleared at once so
		// later calls cannot reach them.
		foreach( CarShopCarCell cell in carCellList )
		{
			Destroy( cell.gameObject );
		}
		
		carCellList.Clear();
	}
	
	/// <summary>
	/// 색상 셀 제거
	/// </summary>
	private void DestroyColorCell()
	{
		foreach( CarShopColorCell cell in colorCellList )
		{
			Destroy( cell.gameObject );
		}
		
		colorCellList.Clear();
	}
	
	/// <summary>
	/// 데칼 셀 제거
	/// </summary>
	private void DestroyDecalCell()
	{
		foreach( CarShopDecalCell cell in decalCellList )
		{
			Destroy( cell.gameObject );
		}
		
		decalCellList.Clear();
	}
	
	#endregion

	#region [ UI Event Methods ]

	/// <summary>
	/// 뒤로가기 버튼 이벤트
	/// </summary>
	private void OnClickBack()
	{
		UXAudio.OnBack();	// 뒤로가기 오디오
		MainsceneUIManager.GetInstance().BackToPrevScene( SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK );	
	}
	
	/// <summary>
	/// 구매 버튼 이벤트
	/// </summary>
	private void OnClickBuy()
	{
		// Sends the cell's CarInfo, which the color and decal handlers update through
		// SetColorIndex and SetDecalIndex.
		if( currentSelectedCell != null )
		{
			Session.Instance.Send( MsgBuyCarReq.CreateBuilder().SetCarInfo( currentSelectedCell.GetCarInfo() ).Build() );
			LoadingDialog.Instance.StartLoad( LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => GameData.Instance.NetworkTimeout( false ) );
		}
	}

	/// <summary>
	/// 배경 교체
	/// </summary>
	private void OnClickSwitchBackground()
	{
		// The flag is flipped first, and the branch then applies the new state.
		bUseDefaultBackground = !bUseDefaultBackground;
		
		if( bUseDefaultBackground ) // 기본 배경 중이면
		{
			MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.WHITESPACE );
		}
		else // 기본 배경이 아니면
		{
			MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.SHOWROOM );
		}
	}

	/// <summary>
	/// 색 선택 셀을 클릭하였을 경우
	/// </summary>
	/// <param name="cellObject"></param>
	private void OnSelectColorCell( GameObject cellObject )
	{
		// Clicks pass refreshCar = true. OnSelectCarCell passes false because it redraws the car
		// itself afterward.
		StartCoroutine( ISelectColorCell( cellObject, true ) );
	}
	
	private IEnumerator ISelectColorCell( GameObject cellObject, bool refreshCar )
	{
		foreach( CarShopColorCell cell in colorCellList )
		{
			cell.SetSelectCell( cell.gameObject == cellObject );
		}
		
		if( currentSelectedCell != null )
		{
			// Assumes the clicked object carries a CarShopColorCell.
			CarShopColorCell colorCell	= cellObject.GetComponent<CarShopColorCell>();
		
			currentSelectedCell.SetColorIndex( colorCell.GetColorIndex() );
			
			if( refreshCar )
			{
				ShowCar( currentSelectedCell.GetCarInfo() );
			}
		}
		
		// All the work runs synchronously when the coroutine starts; the yield only ends it.
		yield return null;
	}

	/// <summary>
	/// 차 선택 셀을 클릭하였을 경우
	/// </summary>
	/// <param name="cellObject"></param>
	private void OnSelectCarCell( GameObject cellObject )
	{
		foreach( CarShopCarCell cell in carCellList )
		{
			cell.SetSelectCell( cell.gameObject == cellObject );
		}
		
		// Assigned before the null check. A clicked object without a CarShopCarCell sets it to
		// null and clears the info labels.
		currentSelectedCell = cellObject.GetComponent<CarShopCarCell>();
		
		SetInfoWindow( currentSelectedCell );
		
		if( currentSelectedCell != null )
		{
			CarInfo carInfo				= currentSelectedCell.GetCarInfo();
	        S_Car car 					= GameData.Instance.GetCarType( carInfo.Cartype );
	        
	        string colorTable		= carInfo.HasColorTable ? carInfo.ColorTable : car.ColorTable;
			int colorIndex			= carInfo.HasColorIndex ? carInfo.ColorIndex : car.ColorIndex;
	       	
	       	// 원래 색&데칼을 넣어준다. ( 화면 배치 및 데칼/색 미리보기 용도 )
	       	carInfo = carInfo.ToBuilder().SetDecalIndex( currentDecalIndex ).Build();
	        
	        // 색 윈도우를 셋팅한다.
			SetColorWindow( carInfo );
			
			// 색 상자 선택 상태로
			if( colorCellList.Count > colorIndex - 1 )
			{
				// colorIndex is 1-based; for example, 3 needs at least 3 cells and selects
				// colorCellList[2]. No redraw happens here because ShowCar runs at the end.
				StartCoroutine( ISelectColorCell( colorCellList[colorIndex - 1].gameObject, false ) );
			}
			
			// 데칼 상자 선택 상태로
			if( decalCellList.Count > currentDecalIndex )
			{
				// Highlights and applies the decal at that list position without a redraw.
				StartCoroutine( ISelectDecalCell( decalCellList[currentDecalIndex].gameObject, false ) );
			}
	        
			// 보여준다
			ShowCar( carInfo );
		}
	}
	
	/// <summary>
	/// 데칼 선택 셀을 클릭하였을 경우
	/// </summary>
	/// <param name="cellObject"></param>
	private void OnSelectDecalCell( GameObject cellObject )
	{
		StartCoroutine( ISelectDecalCell( cellObject, true ) );
	}

	/// <summary>
	/// Updates the highlight and the selected car's decal, then after one frame scrolls the decal
	/// row so the chosen cell is fully visible.
	/// </summary>
	private IEnumerator ISelectDecalCell( GameObject cellObject, bool refreshCar )
	{
		foreach( CarShopDecalCell cell in decalCellList )
		{
			cell.SetSelectCell( cell.gameObject == cellObject );
		}

		if( currentSelectedCell != null )
		{
		    CarShopDecalCell decalCell	= cellObject.GetComponent<CarShopDecalCell>();
			
			// Stored so the next car selection reuses this decal.
			currentDecalIndex			= decalCell.GetDecalIndex();
			currentSelectedCell.SetDecalIndex( currentDecalIndex );
			
			if( refreshCar )
			{
				ShowCar( currentSelectedCell.GetCarInfo() );
			}
		}
				
		yield return null;
		
		// 선택 된 데칼 셀을 화면 안으로 자동 정렬
		if( cellObject != null )
		{
			// Bounds are measured relative to the cell and then shifted by its localPosition to
			// place them in scroll-view space.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(cellObject.transform, cellObject.transform);
			b.center = new Vector3(b.center.x + cellObject.transform.localPosition.x, b.center.y + cellObject.transform.localPosition.y, b.center.z);

			// Gets the offset that brings the cell inside the panel's clip area. Offsets under
			// 0.001 are ignored; larger ones start a spring move with strength 13.
			Vector3 constraint = decalScrollView.GetComponent<UIPanel>().CalculateConstrainOffset(b.min, b.max);
			if (constraint.magnitude > 1.0E-003f) {
				SpringPanel.Begin(decalScrollView.gameObject, decalScrollView.transform.localPosition + constraint, 13f);
			}
		}
	}

	/// <summary>
	/// UI를 끄는 이벤트 함수.
	/// </summary>
	private void OnClickUI()
	{
		// Toggles the whole UI, for example to view the car unobstructed.
		uiObject.SetActive( !uiObject.activeSelf );
	}
	
	/// <summary>
	/// 선택 차량 캡처 이벤트 함수.
	/// </summary>
	private void OnClickCaptureCar()
	{
		StartCoroutine( ICaptureCar() );
	}

	/// <summary>
	/// 전체 차량 캡처 이벤트 함수.
	/// </summary>
	private void OnClickCaptureAllCar()
	{
		StartCoroutine( ICaptureAllCar() );
	}
	
	/// <summary>
	/// Method for Capture Car
	/// </summary>
	private IEnumerator ICaptureCar()
	{
		if( currentSelectedCell != null )
		{
			// Renders go to "TestCarImage" for this capture and the previous directory is restored
			// afterward. The callback discards the texture, so the render call is the only effect.
			string dirStringBackup = CarImageManager.Instance.GetDirString();
			CarImageManager.Instance.SetDirString( "TestCarImage" );
			
			yield return StartCoroutine( CarImageManager.Instance.IRenderCarToTexture( currentSelectedCell.GetCarInfo(), (Texture tex) => { /* DoNothing */ }, texWidth, texHeight ) );
		
			CarImageManager.Instance.SetDirString( dirStringBackup );
		}
	}

	/// <summary>
	/// Method for Capture All Car
	/// </summary>
	private IEnumerator ICaptureAllCar()
	{
		if( carCellList != null )
		{
			string dirStringBackup = CarImageManager.Instance.GetDirString();	
			CarImageManager.Instance.SetDirString( "TestCarImage" );
	
			// Each car is rendered to completion before the next starts.
			foreach( CarShopCarCell cell in carCellList )
			{
				yield return StartCoroutine( CarImageManager.Instance.IRenderCarToTexture( cell.GetCarInfo(), (Texture tex) => { /* DoNothing */ }, texWidth, texHeight ) );
			}
			
			CarImageManager.Instance.SetDirString( dirStringBackup );
		}
	}
	#endregion
}
