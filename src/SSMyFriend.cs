/*
 * Shows the player's friend list. Enter shows the HSP friends button only when HSPController
 * reports a login, sets the top bar's back button, sends a friend-list request and opens a loading
 * dialog. OnFriendList stores the answer and rebuilds one FriendCell per friend under the scroll
 * view. OnDelFriend removes a friend from both the stored answer and the cell list. Awake sets the
 * static instance and subscribes to user-data changes, and OnDestroy undoes both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SSMyFriend : SubScene {
	private enum EnumMode
	{
		FRIENDS,
		SURVIVALRACE,
	};
	public UIScrollView draggablePanel;
	public UIButton hspFriendsBtn;

	/// <summary>
	/// Null before Awake runs and after OnDestroy runs.
	/// </summary>
	private static SSMyFriend instance;
	public static SSMyFriend Instance{
		get { return instance; }
	}

	EnumMode		curMode = EnumMode.FRIENDS;
	/// <summary>
	/// Null until OnFriendList runs; while it is null, RefreshUI builds no cells.
	/// </summary>
	MsgFriendListAns msgFList = null;

	List<FriendCell> friendCellList = new List<FriendCell>();

	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	void Awake(){
		SSMyFriend.instance = this;

		GameEvent.Instance.onUserdataChange += OnUserdataChange;
	}

	void OnDestroy(){
		// Removing the handler stops the event from calling into a destroyed screen.
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		instance = null;
	}

	public override IEnumerator InitSubScene()
	{
		yield return null;
	}

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		if(HSPController.Instance != null && HSPController.Instance.IsLogined == true)    
		{
			hspFriendsBtn.gameObject.SetActive(true);
		}    
		else
		{
			hspFriendsBtn.gameObject.SetActive(false);
		}

		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");
		MsgFriendListReq.Builder builder = MsgFriendListReq.CreateBuilder();
		builder.SetVersion(0);

		Session.Instance.@_.Send(builder.Build());
		// If the 10-second wait runs out, NetworkTimeout(false) is called.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK,10.0f,()=>GameData.Instance.NetworkTimeout(false), null);
		
		// At this point this only repositions any existing cells; the list itself is rebuilt when
		// OnFriendList receives the answer.
		SetData();

		yield return null;
	}

	public override IEnumerator OnFinishSceneTransition()
	{
				
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.FRIEND);
		
		yield return null;
	}

	void OnUserdataChange()
	{
		SetData();
	}

	void DestroyDynamicObject()
	{
		foreach(FriendCell cell in friendCellList){
			Destroy(cell.gameObject);
		}
		friendCellList.Clear();

		draggablePanel.ResetPosition();
	}

	void SetData()
	{
		RearrangePosition();
	}
	public void OnFriendList(MsgFriendListAns msg)
	{
		msgFList = msg;
		RefreshUI();
	}

	bool UserIdEqual(UserId a, UserId b)
	{
		return a.Charid.Equals(b.Charid) && a.Sid.Equals(b.Sid);
	}

	public void OnDelFriend(MsgDelFriendAns msg)
	{
		// The stored answer is edited through a builder copy and then rebuilt, dropping only the
		// first friend whose Charid and Sid both match.
		MsgFriendListAns.Builder flistBuilder = msgFList.ToBuilder();
		for(int i = 0; i < flistBuilder.FriendsCount; i++){
			if(UserIdEqual(flistBuilder.GetFriends(i).UserId, msg.Friend.UserId)){
				flistBuilder.FriendsList.Remove(flistBuilder.GetFriends(i));
				break;
			}
		}
		msgFList = flistBuilder.Build();

		// Only the first matching cell is destroyed; RearrangePosition then closes the gap it
		// leaves.
		for(int i = 0; i < friendCellList.Count; i++){
			if(friendCellList[i].finfo.UserId.Equals(msg.Friend.UserId)){
				Destroy(friendCellList[i].gameObject);
				friendCellList.Remove(friendCellList[i]);
				break;
			}
		}
		RearrangePosition();
	}
	void RefreshUI()
	{
		// Old cells are cleared first so a rebuild never stacks duplicates. In SURVIVALRACE mode,
		// no cells are created, so the list stays empty.
		DestroyDynamicObject();
		if(msgFList == null) return;

		if(curMode == EnumMode.FRIENDS)
		{
			for(int i = 0; i < msgFList.FriendsCount; i++)
			{
				GameObject go = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/FriendCell")) as GameObject;
				go.transform.parent = draggablePanel.transform;
				go.transform.localScale = Vector3.one;
				
				FriendCell cell = go.GetComponent<FriendCell>();
				cell.SetFriendInfo (msgFList.GetFriends(i));
				friendCellList.Add(cell);
			}
		}
		RearrangePosition();
	}

	void RearrangePosition()
	{
		for(int i = 0; i < friendCellList.Count; i++){
			// Cells are stacked 110 units apart going down, so cell 0 sits at y 0 and cell 2 at y
			// -220.
			friendCellList[i].gameObject.transform.localPosition = new Vector3(0, -110.0f * i, 0);
		}
		draggablePanel.ResetPosition ();
	}

	void OnClickBack()
	{
		UXAudio.OnBack();
		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	void OnClickAddFriend()
	{
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FRIENDCANDIDATE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	void OnClickHSPFriend()
	{
	}

	void OnClickFriendList()
	{
		curMode = EnumMode.FRIENDS;
		RefreshUI();
	}

	void OnClickRaceList()
	{
		curMode = EnumMode.SURVIVALRACE;
		RefreshUI();
	}
	
}
