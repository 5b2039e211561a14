/*
 * Hosts the friend popup's four tabs, each with a view and on/off button art, and drives three tab
 * components: list, requests and search. TabActive stops coroutines on the tab being left, shows
 * the chosen view, and starts the loader of the new tab. The fourth tab has no component, so
 * nothing is stopped or started for it. Start fills the tab labels, shows the invitation count and
 * hides the fourth tab when its system flag is off.
 */
using UnityEngine;
using Google.ProtocolBuffers;

//-----------------------------------------------------------
// 친구리스트 팝업
//-----------------------------------------------------------
public class FriendListPopup : Popup {
	[SerializeField] private GameObject[] view;

	[SerializeField] private GameObject[] tabButton;
	[SerializeField] private GameObject[] tabButtonOn;
	[SerializeField] private GameObject[] tabButtonOff;
	[SerializeField] private UILabel[] tabButtonLable;

	[SerializeField] private GameObject count;
	[SerializeField] private UILabel countLable;

	[SerializeField] private FriendList					friendList;
	[SerializeField] private FriendRequest				friendRequest;
	[SerializeField] private FriendSearch				friendSearch;
	
    /// <summary>
    /// Index of the shown tab, 0 to 3. tabType mirrors it after each TabActive and stops the
    /// OnPress handlers from reselecting the current tab.
    /// </summary>
    private int focusIndex = 0;
	private enum TabType { FriendList = 0, FriendRequest = 1, FriendSearch = 2, FriendInvitation = 3 };
	
	private TabType tabType;
	//-----------------------------------------------------------
	void Start() {
		for(int i = 0; i < 4; i++) {
			tabButtonLable[i].text = GameData.Instance.GetGameText("friend_tab_" + (i + 1));
		}

		if(GameData.Instance.user.NotifyInfo.InvitationCount > 0) {
			this.count.SetActive(true);
			int c = GameData.Instance.user.NotifyInfo.InvitationCount;
			// Counts above 99 are shown as "+99". With no invitations, the bubble is left as it
			// was set in the scene.
			if(c > 99) {
				this.countLable.text = "+99";
			}
			else {
				this.countLable.text = c.ToString();
			}
		}
		// When bit 512 of SystemOpenFlag is clear, the fourth tab's button is hidden.
		if((GameData.Instance.user.UserInfo.SystemOpenFlag & 512L) == 0) {
			this.tabButton[3].SetActive(false);
		}
	}

	public void SetDepth() {
		// Offsets every child UIPanel by the popup's depth. GetComponentsInChildren also returns
		// the panel on this object, so that panel's depth is set back afterwards. For example, at
		// depth 10 a child panel at 2 ends at 12.
		int depth = this.GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] panel = this.transform.GetComponentsInChildren<UIPanel>(true);
		foreach(UIPanel p in panel) {
			p.depth += depth;
		}
		this.GetComponent<UIPanel>().depth = depth;
	}
	//-----------------------------------------------------------
	public void SetData() {
		this.friendList.SetData();
		this.friendRequest.SetData();
		this.friendSearch.SetData();
	}

	//-----------------------------------------------------------
	//탭 눌려졌을 때
	//-----------------------------------------------------------
	public void TabActive(int activeIndex) {
		// Coroutines of the tab being left are stopped before switching, so its icon loading does
		// not keep running while that tab is hidden.
		switch(focusIndex) {
			case 0:
				this.friendList.StopAllCoroutines();
				break;
			case 1:
				this.friendRequest.StopAllCoroutines();
				break;
			case 2:
				this.friendSearch.StopAllCoroutines();
				break;
		}

        this.focusIndex = activeIndex;
		if(this.focusIndex == 1) {
			this.count.gameObject.transform.localPosition = new Vector3(-184.5f, 274.5f, 0);
		}
		else {
			this.count.gameObject.transform.localPosition = new Vector3(-184.5f, 257.5f, 0);
		}
		
		for(int i = 0; i < 4; i++) {
			//액티브 탭버튼 라벨
			if(i == focusIndex) {
				view[i].SetActive(true);
				tabButtonOn[i].SetActive(true);
				tabButtonOff[i].SetActive(false);
				tabButtonLable[i].transform.localPosition = new Vector3(-0.5f, -6, 0);
			}
			else {
				view[i].SetActive(false);
				tabButtonOn[i].SetActive(false);
				tabButtonOff[i].SetActive(true);
				tabButtonLable[i].transform.localPosition = new Vector3(-0.5f, -12, 0);
			}
		}
		
        switch(this.focusIndex) {
			case 0:
				this.friendList.StartCoroutineLoadData();
				break;
			case 1:
				this.friendRequest.StartCoroutineLoadData();
				break;
			case 2:
				this.friendSearch.StartCoroutineLoadData();
				break;
        }
        this.tabType = (TabType)this.focusIndex;
    }
	
	public void OnPress1() {
		UXAudio.OnTab();
		if(this.tabType != 0) { 
			TabActive(0);
		}
	}

	public void OnPress2() {
		UXAudio.OnTab();
		if(this.tabType != TabType.FriendRequest) { 
			TabActive(1);
		}
	}

	public void OnPress3() {
		UXAudio.OnTab();
		if(this.tabType != TabType.FriendSearch) { 
			TabActive(2);
		}
	}

	public void OnPress4() {
		UXAudio.OnTab();
		if(this.tabType != TabType.FriendInvitation) { 
			TabActive(3);
		}
	}

	//-----------------------------------------------------------
	// 팝업 닫기
	//-----------------------------------------------------------
	public void OnClickCancel() {
		UXAudio.OnClose();
		Close(true);
	}

}//end of class
