/*
 * Shows a friend search screen that lists candidate users as scrollable cells and fills in their
 * portraits, car renders and last-login labels. Server results arrive through GameEvent callbacks
 * registered in Start. FriendCandidateListCallback rebuilds every cell, and
 * FriendSearchRemoveCallback drops one cell after a friend request is answered. The level and
 * connect tabs reorder the cells and lay them out again. Before the list changes, the
 * image-loading coroutines are stopped, and they are restarted afterwards. searchType lets only
 * one social, recommend or search request run at a time, and Update keeps only the cells near the
 * viewport active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// FriendSearch 담당.
/// </summary>
public class FriendSearch : MonoBehaviour {

	[SerializeField]
	private UILabel recommendLable;				// 추천 라벨

	[SerializeField]
	private UILabel searchLable;				// 검색 라벨

	[SerializeField]
	private UILabel searchInputLable;			// 검색 텍스트 박스

	[SerializeField]
	private GameObject[] sortButton;			// 좌측 우측 카테고리 버튼

	[SerializeField]
	private GameObject[] sortButtonOff;			// 좌측 우측 카테고리 비활성버튼

	[SerializeField]
	public UIScrollView scrollView;				// 스크롤뷰

	[SerializeField]
	private UISprite socialSprite;				// 플랫폼 타입 스프라이트

	[SerializeField]
	private GameObject socialButton;			// 가입자 친구 버튼

	[SerializeField]
	private GameObject basicButton;				// 기본 상태 버튼

	/// <summary>
	/// Holds the live cells in display order; the layout, sort, image loading and visibility
	/// culling all walk this list.
	/// </summary>
	private List<FriendSearchCell> cellList;	// 친구 리스트
	private IList<FriendInfo> msgFList;
	/// <summary>
	/// -1 means no tab is highlighted; 0 is the level tab and 1 is the connect tab, as passed to
	/// TabSort.
	/// </summary>
	private int sortIndex = -1;					// 이전 탭 

	// 정렬 상태
	private enum SortType
	{
		None = 0,
		Level,
		Connect,
	}

	private SortType sortType;

	// 친구 검색 상태
	private enum SearchType
	{
		NoneType = 0,
		SocialType,
		RecommendType,
		SearchType,
	}

	/// <summary>
	/// Acts as a request guard: a new request starts only while this is NoneType, and the
	/// candidate-list callback resets it.
	/// </summary>
	private SearchType searchType;
	
	// 플랫폼 타입
	private HSPCore.HSPLoginType loginType;
	private HSPSocial.GlobalIdp  socialType;

	// 초기화
	void Start () 
	{
		recommendLable.text = GameData.Instance.GetGameText("friend_recommend");
		searchLable.text 	= GameData.Instance.GetGameText("friend_search");
		
		GameEvent.friendCandidateListCallback += FriendCandidateListCallback;
		GameEvent.friendSearchRemoveCallback += FriendSearchRemoveCallback;
		cellList = new List<FriendSearchCell>();
		// Places the scroll view at local y 180 so the first row, at y 160, starts inside the
		// view.
		scrollView.transform.localPosition = new Vector3(scrollView.transform.localPosition.x,180,scrollView.transform.localPosition.z);
	}

	// 친구 삭제 처리
	public void FriendSearchRemoveCallback(UserId userId, int result)
	{
		// Stops the running image loads before a cell is destroyed or cells are moved, so a
		// coroutine does not keep working on a removed cell; LoadData is restarted at the end.
		if(gameObject.activeSelf)
		{
			StopAllCoroutines();
		}
	
		if(cellList != null && cellList.Count > 0)
		{
			foreach(FriendSearchCell f in cellList)
			{
				if(UserIdEqual(f.finfo.UserId, userId))
				{
					switch(result)
					{
					// Result 1 shows a short notice; 11 and 12 show a one-button popup. Any other
					// result shows nothing, but the cell is still removed.
					case 1:		// 정상적 처리
					PopupManager.GetInstance().AddSimpleNotice(string.Format(GameData.Instance.GetGameText("friend_popup_request_ok"), f.finfo.Charname), 1f);
						break;
					case 11:	// 신청한 수 100명 이상
					PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("friend_popup_request_over_my_context"), GameData.Instance.GetGameText("popup_common_ok"), () => {}, Vector3.zero);
						break;
					case 12:	// 신청한 상대방의 수가 100명 이상
						PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, string.Format(GameData.Instance.GetGameText("friend_popup_request_over_you_context"), f.finfo.Charname), GameData.Instance.GetGameText("popup_common_ok"), () => {}, Vector3.zero);
						break;
					}

					cellList.Remove(f);
					Destroy(f.gameObject);
					CellListSort();
					// Leaves the foreach right after Remove, so the enumerator is not advanced
					// over the changed list.
					break;
				}
			}
		}

		if(gameObject.activeSelf)
		{
			StartCoroutine(LoadData());
		}
	}

	// 두 사용자가 같은지 확인
	private bool UserIdEqual(UserId a, UserId b)
	{
		// Two ids match only when both Charid and Sid are equal.
		return (a.Charid.Equals(b.Charid) && a.Sid.Equals(b.Sid));
	}

	// 친구 검색 리스트 콜백
	public void FriendCandidateListCallback(IList<FriendInfo> msg)
	{
		if(gameObject.activeSelf)
		{
			StopAllCoroutines();
		}
		
		// Keeps the server list; each row's cell gets its FriendInfo from it in the loop below.
		msgFList = msg;
		if(cellList.Count > 0)
		{
			foreach(FriendSearchCell f in cellList)
				Destroy(f.gameObject);

			cellList.Clear();
		}
		
		for(int i = 0; i < msgFList.Count; ++i)
		{
			GameObject obj = Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/FriendSearchCell")) as GameObject;
			obj.transform.parent = scrollView.transform;
			obj.transform.localScale = Vector3.one;
			// Rows are 128 units apart, starting at y 160: row 0 is at 160, row 3 at -224.
			obj.transform.localPosition = new Vector3(0, 160 - (128 * i), 0);
			
			FriendSearchCell cell = obj.GetComponent<FriendSearchCell>();
			cell.SetFriendInfo (msgFList[i], this);
			cellList.Add(cell);
		}
		
		scrollView.ResetPosition();
		
		// Checks searchType before it is reset below, so the no-result popup shows only for a name
		// search that returned no users.
		if(searchType == SearchType.SearchType && cellList.Count == 0)
		{
			 PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("friend_popup_search_zero_user_context"), GameData.Instance.GetGameText("popup_common_ok"), () => {}, Vector3.zero);
		}
		
		searchType = SearchType.NoneType;
		sortType = SortType.None;
		// Clears both tab highlights, because a fresh list has no sort applied (sortType is reset
		// to None).
		TabSort(-1);
		if(gameObject.activeSelf)
		{
			StartCoroutine(LoadData());
		}
	}

	// 친구 이미지 로드
	public IEnumerator LoadData()
	{
		if(cellList != null)
		{
			foreach(FriendSearchCell cell in cellList)
			{
				// Loads the cells one after another; each nested coroutine finishes before the
				// next cell starts.
				yield return StartCoroutine(LoadData(cell));
			}
		}
		yield return null;
	}

	// 친구 이미지 로드
	public IEnumerator LoadData(FriendSearchCell cell)
	{
		// Does nothing for a cell whose portrait and car textures are both set, so a restarted
		// load skips cells that are already done.
		if(cell.heroineIcon.mainTexture == null || cell.carIcon.mainTexture == null)
		{
			// Cancels any earlier once-per-second label timer before it may be started again
			// below, so a cell never runs two timers.
			cell.CancelInvokeCell();
			cell.nameLable.text = "Lv." + cell.finfo.Charlevel + " " + cell.finfo.Charname;
			cell.gradeLable.text =  GameData.Instance.GetCarType(cell.finfo.CarInfo.Cartype).Grade.ToString();

			if(cell.finfo.MainGirl != 0)
			{
				cell.heroineIcon.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + cell.finfo.MainGirl) as Texture;
			}

			// State 1 shows a fixed "connected" text; any other state starts the timer that
			// rewrites the label with the time since the last login.
			if(cell.finfo.State == 1)
			{
				cell.connectLable.text = "[5eea2f]" + GameData.Instance.GetGameText("friend_connection");
			}
			else
			{
				cell.InvokeRepeatingCell();
			}

			cell.carIcon.uvRect = new Rect(0.02f, 0.02f, 0.96f, 0.98f);
			// Waits for the car to be rendered into a texture of the icon's size; the texture is
			// kept only when the render returns one.
			yield return StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(cell.finfo.CarInfo, (tex) =>
			{
				if(tex != null)
				{
					cell.carIcon.mainTexture = tex;
				}
			}, (int)cell.carIcon.width, (int)cell.carIcon.height, 0.08627451f, 0.47843137f));
		}
		yield return null;
	}
	
	public void SetData()
	{
	}
	
	public void StartCoroutineLoadData()
	{
		if(gameObject.activeSelf)
		{
			StartCoroutine(LoadData());
		}
	}
	
	// 지정한 버튼만 활성,
	public void TabSort(int _sortIndex)
	{
		sortIndex = _sortIndex;
		// Expects sortButton and sortButtonOff to hold at least two entries. An index outside 0–1,
		// such as -1, turns every tab to its off state.
		for(int i = 0; i < 2; ++i)
		{
			if(i == sortIndex)
			{
				sortButton[i].SetActive(true);
				sortButtonOff[i].SetActive(false);
			}
			else
			{
				sortButton[i].SetActive(false);
				sortButtonOff[i].SetActive(true);
			}
		}
	}

	// 친구 리스트 정렬 처리
	public void CellListSort()
	{		
		if(gameObject.activeSelf)
		{
			StopAllCoroutines();
		}
		
		// None leaves the current order. Connect puts the most recent LastLoginTime first, and
		// Level puts the highest Charlevel first.
		switch(sortType)
		{
		case SortType.Connect:
			cellList.Sort(delegate(FriendSearchCell a, FriendSearchCell b) {
				int result = b.finfo.LastLoginTime.CompareTo(a.finfo.LastLoginTime);
				return result;
			});
			break;
		case SortType.Level:		// 레벨순
			cellList.Sort(delegate(FriendSearchCell a, FriendSearchCell b) {
				int result = b.finfo.Charlevel.CompareTo(a.finfo.Charlevel);
				return result;
			});
			break;
		}
		
		int i = 0;
		foreach(FriendSearchCell cell in cellList)
		{
								
			// Lays the cells out again in their new list order with the same 128-unit spacing used
			// when they were created.
			cell.transform.localPosition = new Vector3(0, 160 - (128 * i), 0);
			i ++;
		}
	
		scrollView.ResetPosition();
		
		if(gameObject.activeSelf)
		{
			StartCoroutine(LoadData());
		}
	}
	
	public void OnPressLevel()
	{
		// Pressing the tab that is already active does nothing, so the list is not sorted and
		// reloaded again.
		if(sortType != SortType.Level)
		{
			TabSort(0);
			sortType = SortType.Level;
			CellListSort();
		}
	}
	
	public void OnPressConnect()
	{
		if(sortType != SortType.Connect)
		{
			TabSort(1);
			sortType = SortType.Connect;
			CellListSort();
		}
	}

	// 소셜 친구 목록 요청
	public void OnClickSocial()
	{
		Resources.UnloadUnusedAssets();

		if(searchType == SearchType.NoneType)
		{
			searchType = SearchType.SocialType;
			// Requests the platform friend list, passing 0 and 10000, then sends every returned
			// social id in one request to the game server.
			HSPSocial.LoadFriends(socialType, 0, 10000, (HSPSocial.HSPLoadFriendsCB)new HSPCallback.LoadFriendCallback((List<SocialFriendProfile> friendList) =>
			{
				var builder = MsgListSocialFriendsReq.CreateBuilder();
				foreach(SocialFriendProfile friend in friendList)
				{
					builder.AddMember(SocialMemberInfo.CreateBuilder().SetId(friend.GetSocialId()));
				}
				
				Session.Instance._.Send(builder.Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
				{
					GameData.Instance.NetworkTimeout(false);
				});
				
				// Frees the guard in the platform callback right after sending, instead of waiting
				// for a server list.
				searchType = SearchType.NoneType;
			}));
		}
	}
	
	// 친구 추천
	public void OnClickRecommend()
	{
		Resources.UnloadUnusedAssets();
		UXAudio.OnTouchSelect();
		if(searchType == SearchType.NoneType)
		{
			searchType = SearchType.RecommendType;
			var builder = MsgFriendCandidateListReq.CreateBuilder();
			builder.SetVersion(0);		// > 친구 리스트 버젼
			Session.Instance._.Send(builder.Build());
			
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
			{
				GameData.Instance.NetworkTimeout(false);
			});
		}
	}
	
	// 친구 검색
	public void OnClickSearch()
	{
		Resources.UnloadUnusedAssets();
		// Plays the tab sound only for input of two or more characters, the same length the checks
		// below accept.
		if(2 <= searchInputLable.text.Length)
		{
			UXAudio.OnTab();
		}

		// Empty input and one-character input each get their own popup and send nothing.
		if(searchInputLable.text == null || searchInputLable.text.Equals(string.Empty))
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("friend_popup_search_no_context"), GameData.Instance.GetGameText("popup_common_ok"), () => {}, Vector3.zero);
			return;
		}
		else if(searchInputLable.text.Length < 2)
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("friend_popup_search_two_context"), GameData.Instance.GetGameText("popup_common_ok"), () => {}, Vector3.zero);
			return;
		}

		if(searchType == SearchType.NoneType)
		{
			searchType = SearchType.SearchType;
			if(searchInputLable.text != null && !searchInputLable.text.Equals(string.Empty))		// 입력 란이 비어있지 않을경우
			{
				var builder = MsgSearchFriendReq.CreateBuilder();
				builder.SetCharname(searchInputLable.text);
				Session.Instance._.Send(builder.Build());
				
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
				{
					GameData.Instance.NetworkTimeout(false);
				});
			}
		}
	}
	
	// 이벤트 해제 및 정보 초기화
	void OnDestroy()
	{
		if(cellList != null)
		{
			foreach(FriendSearchCell f in cellList)
				Destroy(f.gameObject);

			cellList.Clear();
		}
		
		// Unsubscribes from the static GameEvent callbacks so a destroyed screen is not called
		// again.
		GameEvent.friendCandidateListCallback -= FriendCandidateListCallback;
		GameEvent.friendSearchRemoveCallback -= FriendSearchRemoveCallback;
	}

	// 위치에 따른 렌더링 조절, 보이는 리스트만 렌더링 시킴
	void Update()
	{		
		if(cellList == null) return;	// 적용시킬 리스트 없을경우 패스
		
		float scrollY = scrollView.transform.localPosition.y;

		foreach(FriendSearchCell cell in cellList)
		{
			float y = cell.gameObject.transform.localPosition.y;
			// A cell stays active only while its position plus the scroll offset is between -700
			// and 600. For example, row 10 at -1120 with scroll y 180 gives -940, so it is hidden.
			if(y+scrollY > -700 && y+scrollY < 600)
			{
				if(!cell.gameObject.activeSelf)
				{
					cell.gameObject.SetActive(true);
				}
			}
			else
			{
				if(cell.gameObject.activeSelf)
				{
					cell.gameObject.SetActive(false);
				}
			}
		}
	}
}
