/*
 * Shows pending friend invitations as a scrolling list of FriendRequestCell rows. The list is
 * rebuilt from a MsgFriendListAns: at Start from the cached GameData.Instance.friendList, and
 * later through a GameEvent callback. A removal event drops the single row with a matching UserId.
 * After each change, if the object is active, LoadData fills each row's labels and icons one row
 * after another. Update shows or hides rows by their position in the scroll view, and OnDestroy
 * destroys the rows and unsubscribes.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Google.ProtocolBuffers;

//-----------------------------------------------------------
// 친구 요청
//-----------------------------------------------------------
public class FriendRequest : MonoBehaviour {
	//-----------------------------------------------------------
	[SerializeField] private UILabel friendLable;
	[SerializeField] private UILabel countLable;

	[SerializeField] private GameObject[] sortButton;
	[SerializeField] private GameObject[] sortButtonOff;
	
	[SerializeField] private GameObject countBubble;
	[SerializeField] private UILabel countBubbleLable;

	[SerializeField] private UIScrollView scrollView;
	
	
	/// <summary>
	/// Only used to highlight the sort buttons. The sort in effect is sortType, which starts as
	/// None, so rows keep server order until a sort button is pressed.
	/// </summary>
	private int sortIndex			= -1;
	private List<FriendRequestCell> cellList;

    private enum SortType { None, Level, Connect };
	private SortType sortType;

	private int maxFriendCount		= 0;
	
	//-----------------------------------------------------------
	void Start() {
		this.friendLable.text = GameData.Instance.GetGameText("friend");

		this.countLable.text = string.Format(GameData.Instance.GetGameText("friend_count"), "0", "0");

		this.cellList = new List<FriendRequestCell>();
		if(GameData.Instance.friendList != null) {
			this.FriendRequestCallback(GameData.Instance.friendList);
		} 

		// These are static events, so OnDestroy must remove both handlers; otherwise the events
		// keep calling this destroyed component.
		GameEvent.friendRequestCallback += new GameEvent.FriendRequestCallback(this.FriendRequestCallback);
		GameEvent.friendRequestRemoveCallback += new GameEvent.FriendRequestRemoveCallback(this.FriendRequestRemoveCallback);
	}

	public void FriendRequestCallback(MsgFriendListAns msg) {
		if(this.gameObject.activeSelf) {
			// Running loads are stopped before their cells are destroyed. StartCoroutine is only
			// used while active because Unity cannot start coroutines on an inactive object.
			this.StopAllCoroutines();
		}

		if(this.cellList.Count > 0) { 
			foreach(FriendRequestCell cell in this.cellList) {
				GameObject.Destroy(cell.gameObject);
			}
			this.cellList.Clear(); 
		}

		for(int i = 0; i < msg.InvitationsCount; i++) {
			GameObject go = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/FriendRequestCell")) as GameObject;
			go.transform.parent			= this.scrollView.transform;
			go.transform.localScale		= Vector3.one;
			// Rows are stacked 128 units apart starting at y 160: row 0 at 160, row 1 at 32, row 2
			// at -96.
			go.transform.localPosition	= new Vector3(0, 160 - (128 * i), 0);
			
			FriendRequestCell cell	= go.GetComponent<FriendRequestCell>();
			cell.SetFriendInfo(msg.GetInvitations(i));
			this.cellList.Add(cell);			
		}
		this.scrollView.ResetPosition();
		this.maxFriendCount			= msg.MaxFriend;

		// The label shows the row count against the server's MaxFriend. The bubble shows the same
		// count, capped as "+99" and hidden at zero.
		this.countLable.text		= "(" + this.cellList.Count + "/" + this.maxFriendCount + ")";

		if(this.cellList.Count > 99) {
			this.countBubble.SetActive(true);
			this.countBubbleLable.text = "+99";
		}
		else if(this.cellList.Count <= 0) {
			this.countBubble.SetActive(false);
		}
		else {
			this.countBubble.SetActive(true);
			this.countBubbleLable.text = this.cellList.Count.ToString();
		}

		if(this.gameObject.activeSelf) {
			StartCoroutine(this.LoadData());
		}
	}

	#region FriendRequestRemove
	private bool UserIdEqual(UserId a, UserId b) {
		return a.Charid.Equals(b.Charid) && a.Sid.Equals(b.Sid);
	}
	public void FriendRequestRemoveCallback(UserId userId) {
		if(this.gameObject.activeSelf) {
			this.StopAllCoroutines();
		}

		if(this.cellList != null && this.cellList.Count > 0) {
			foreach(FriendRequestCell cell in this.cellList) {
				// Only the first matching row is removed. The break is needed because the list was
				// just changed inside its own foreach, and continuing would throw.
				if(this.UserIdEqual(cell.finfo.UserId, userId)) {
					this.cellList.Remove(cell);
					GameObject.Destroy(cell.gameObject);

					this.CellListSort();

					this.countLable.text = "(" + this.cellList.Count + "/" + this.maxFriendCount + ")";

					if(this.cellList.Count > 99) {
						this.countBubble.SetActive(true);
						this.countBubbleLable.text = "+99";
					}
					else if(this.cellList.Count <= 0) {
						this.countBubble.SetActive(false);
					}
					else {
						this.countBubble.SetActive(true);
						this.countBubbleLable.text = this.cellList.Count.ToString();
					}
					
					break;
				}
			}
		}

		if(this.gameObject.activeSelf) {
			StartCoroutine(LoadData());
		}
	}
	#endregion

	//-----------------------------------------------------------
	// 정렬 버튼
	//-----------------------------------------------------------
	public void TabSort(int _sortIndex) {
		this.sortIndex		= _sortIndex;
		// Index 0 is the level button and 1 the connect button; any other index turns both off.
		for(int i = 0; i < 2; i++) {
			if(i == sortIndex) {
				this.sortButton[i].SetActive(true);
				this.sortButtonOff[i].SetActive(false);
			}
			else {
				this.sortButton[i].SetActive(false);
				this.sortButtonOff[i].SetActive(true);
			}
		}
	}
	//-----------------------------------------------------------
	// 데이터 설정
	//-----------------------------------------------------------
	public void SetData() {
	}

	public void StartCoroutineLoadData() {
		if(this.gameObject.activeSelf) {
			StartCoroutine(LoadData());
		}
	}

	public IEnumerator LoadData() {
		if(this.cellList != null) {
			foreach(FriendRequestCell cell in this.cellList) {
				// Rows load one at a time; each waits for its car render to finish before the next
				// row starts.
				yield return StartCoroutine(LoadData(cell));
			}
		}
		yield return null;
	}

	public IEnumerator LoadData(FriendRequestCell cell) {
		// Rows with both icons already set are skipped, so repeated passes only touch new rows. A
		// row with MainGirl 0 never gets a heroine icon, so it is redone on every pass.
		if(cell.heroineIcon.mainTexture == null || cell.carIcon.mainTexture == null) {
			// Any running timer is cancelled before the row may start a new one, so repeated
			// passes do not stack last-login timers.
			cell.CancelInvokeCell();
			
			cell.nameLable.text			= "Lv." + cell.finfo.Charlevel + " " + cell.finfo.Charname;
			cell.gradeLable.text		= GameData.Instance.GetCarType(cell.finfo.CarInfo.Cartype).Grade.ToString();
			
			if(cell.finfo.MainGirl != 0) {
				cell.heroineIcon.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + cell.finfo.MainGirl) as Texture;
			}
			

			// State 1 shows the connected text. Any other state shows the time since last login,
			// refreshed every second by the cell.
			if(cell.finfo.State == 1) {
				cell.connectLable.text	= "[5eea2f]" + GameData.Instance.GetGameText("friend_connection");
			}
			else {
				cell.InvokeRepeatingCell();
			}

			cell.carIcon.uvRect			= new Rect(0.02f, 0.02f, 0.96f, 0.98f);
			// The texture is only applied when it is not null, so a failed render leaves the car
			// icon empty and the row is retried on the next pass.
			yield return StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(cell.finfo.CarInfo,delegate(Texture tex) {
				if(tex != null) {
					cell.carIcon.mainTexture = tex;
				}
			}, cell.carIcon.width, cell.carIcon.height, 0.08627451f, 0.47843137f));
		}
		yield return null;
	}

	//-----------------------------------------------------------
	// 리스트 정렬
	//-----------------------------------------------------------
	public void CellListSort() {
		if(this.gameObject.activeSelf) {
			this.StopAllCoroutines();
		}
		
		switch(this.sortType) {
			case SortType.Connect :
				// Connect sorting puts the latest login first and Level sorting, with swapped
				// parameters, orders by level descending.
				this.cellList.Sort(delegate(FriendRequestCell a, FriendRequestCell b) {
					int abc		= b.finfo.LastLoginTime.CompareTo(a.finfo.LastLoginTime);
					return abc;
				});
				break;
			case SortType.Level :
				this.cellList.Sort(delegate(FriendRequestCell b, FriendRequestCell a) {
					int abc		= a.finfo.Charlevel.CompareTo(b.finfo.Charlevel);
					return abc;
				});
				break;
		}

		// Positions are reassigned from the sorted order, using the same 160 - 128 * i rule as
		// when rows are built.
		int i = 0;
		foreach(FriendRequestCell cell in this.cellList) {
			cell.transform.localPosition	= new Vector3(0, 160 - (128 * i), 0);
			i++;
		}
		this.scrollView.ResetPosition();

		if(this.gameObject.activeSelf) {
			StartCoroutine(this.LoadData());
		}
	}

	//-----------------------------------------------------------
	//정렬 탭버튼
	//-----------------------------------------------------------
	public void OnPressLevel() {
		// Pressing the active sort again does nothing. Otherwise the button state, sortType and
		// row order change together.
		if(this.sortType != SortType.Level) {
			this.TabSort(0);
			this.sortType			= SortType.Level;
			this.CellListSort();
		}
	}
	
	public void OnPressConnect() {
		if(this.sortType != SortType.Connect) {
			this.TabSort(1);
			this.sortType			= SortType.Connect;
			this.CellListSort();
		}
	}

	//-----------------------------------------------------------	
	private void OnDestroy() {
		if(this.cellList != null) {
			foreach(FriendRequestCell cell in this.cellList) {
				GameObject.Destroy(cell.gameObject);
			}
			this.cellList.Clear();
		}
				
		GameEvent.friendRequestCallback -= this.FriendRequestCallback;
		GameEvent.friendRequestRemoveCallback -= this.FriendRequestRemoveCallback;
	}

// 위치 체크후 ACTIVE 비활성화 해줌
	void Update() {
		if(this.cellList == null) {
			return;
		}
			float scrolly = this.scrollView.transform.localPosition.y;
			foreach(FriendRequestCell cell in this.cellList) {
				float localposy = cell.gameObject.transform.localPosition.y;
				// A row stays active only while its y plus the scroll offset lies strictly between
				// -700 and 600. A row at -96 with offset 0 stays on; one at -800 with offset 50
				// sums to -750 and is turned off.
				if(localposy + scrolly > -700 && localposy + scrolly < 600) {
					if(!cell.gameObject.activeSelf) {
						cell.gameObject.SetActive(true);
					}
				}
				else {
					if(cell.gameObject.activeSelf) {
						cell.gameObject.SetActive(false);
					}
				}
			}

	}
}
