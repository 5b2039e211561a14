/*
 * Shows the friend list as a vertical column of FriendListCell objects under a scroll view, built
 * from the MsgFriendListAns cached in GameData or pushed through GameEvent. Four events rebuild,
 * remove, add or update cells. Each handler stops running coroutines, changes cellList, refreshes
 * the count label and restarts LoadData, which fills each cell's name, grade, icons and
 * point-button state one cell at a time. Sorting by level or last login reorders cellList and
 * re-lays the cells 128 units apart, and Update hides cells outside the visible band every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendList : MonoBehaviour
{
	private enum SortType
	{
		None,
		Level,
		Connect
	}

	// 친구 라벨
	[SerializeField] private UILabel friendLable;

	// 숫자 라벨
	[SerializeField] private UILabel countLable;

	// 오늘 라벨
	[SerializeField] private UILabel todayLable;

	// 정렬 버튼
	[SerializeField] private GameObject[] sortButton;

	// 정렬 버튼이 눌리지 않았을 때
	[SerializeField] private GameObject[] sortButtonOff;

	// 스크롤 뷰
	[SerializeField] private UIScrollView scrollView;

	// 셀 리스트
	private List<FriendListCell> cellList;

	// 선택된 정렬 인덱스
	private int sortIndex = -1;

	// 정렬 타입
	private FriendList.SortType sortType = FriendList.SortType.Connect;

	private void Start()
	{
		this.friendLable.text = GameData.Instance.GetGameText("friend");
		GameEvent.friendListCallback += new GameEvent.FriendListCallback(this.FriendListCallback);
		GameEvent.friendListRemoveCallback += new GameEvent.FriendListRemoveCallback(this.FriendListRemoveCallback);
		GameEvent.friendListAddCallback += new GameEvent.FriendListAddCallback(this.FriendListAddCallback);
		GameEvent.friendPointResetCallback += new GameEvent.FriendListAddCallback(this.FriendPointResetCallback);
		this.cellList = new List<FriendListCell>();
		// Remaining gifts today are the maxGiveCount constant minus the user's GiveCount; for
		// example, a constant of 30 with 12 already given shows 18.
		int maxGiveCount = (int)GameData.Instance.GetVConst("maxGiveCount", 0, 0.0);
		int remainGiveCount = maxGiveCount - GameData.Instance.user.UserInfo.GiveCount;
		this.todayLable.text = string.Format(GameData.Instance.GetGameText("friend_today"), remainGiveCount.ToString());
		// A list already cached in GameData is shown at once; otherwise cells appear only when
		// friendListCallback fires.
		if (GameData.Instance.friendList != null)
		{
			this.FriendListCallback(GameData.Instance.friendList);
		}
		this.sortType = FriendList.SortType.Connect;
	}

	// 친구 목록 받음
	public void FriendListCallback(MsgFriendListAns msg)
	{
		// Coroutines are stopped before cellList changes because LoadData walks cellList with
		// foreach, and a List modified during enumeration throws on the next step.
		if (base.gameObject.activeSelf)
		{
			base.StopAllCoroutines();
		}
		GameData.Instance.TraceFriendCount(msg.FriendsCount);
		// The list is rebuilt from scratch: old cell objects are destroyed and cleared before one
		// new cell per friend is created.
		if (this.cellList.Count > 0)
		{
			foreach (FriendListCell cell in this.cellList)
			{
				if (cell.gameObject != null)
				{
					UnityEngine.Object.Destroy(cell.gameObject);
				}
			}
			this.cellList.Clear();
		}
		for (int i = 0; i < msg.FriendsCount; i++)
		{
			GameObject cellObject = ResourceManager.Instance.Load("Prefabs/Popup/FriendListCell") as GameObject;
			cellObject = (GameObject)GameObjectBrivavel.Instantiate(cellObject);
			if (!(cellObject == null))
			{
				cellObject.transform.parent = this.scrollView.transform;
				cellObject.transform.localScale = Vector3.one;
				// Cells start at y 160 and step down 128 per index, so the fourth friend (i 3)
				// sits at y -224.
				cellObject.transform.localPosition = new Vector3(0f, 160 - 128 * i, 0f);
				FriendListCell cell = cellObject.GetComponent<FriendListCell>();
				if (!(cell == null))
				{
					cell.SetFriendInfo(msg.GetFriends(i));
					this.cellList.Add(cell);
				}
			}
		}

		this.scrollView.ResetPosition();
		this.countLable.text = string.Concat(new object[]
		{
			"(",
			this.cellList.Count,
			"/",
			GameData.Instance.friendList.MaxFriend,
			")"
		});
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
		// The connect button is highlighted, and CellListSort then orders and positions the new
		// cells by sortType.
		this.TabSort(1);
		this.CellListSort();
	}

	// 친구 목록 삭제 콜백
	public void FriendListRemoveCallback(UserId userId)
	{
		if (base.gameObject.activeSelf)
		{
			base.StopAllCoroutines();
		}
		if (this.cellList != null && this.cellList.Count > 0)
		{
			using (List<FriendListCell>.Enumerator enumerator = this.cellList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					FriendListCell cell = enumerator.Current;
					// After the match is removed and destroyed, the loop must break, because the
					// enumerator would throw if advanced over the changed list; at most one cell
					// is removed per call.
					if (this.UserIdEqual(cell.finfo.UserId, userId))
					{
						this.cellList.Remove(cell);
						UnityEngine.Object.Destroy(cell.gameObject);
						this.CellListSort();
						break;
					}
				}
			}
		}
		// The count label reads like (3/50): the current cell count over the MaxFriend value of
		// the cached friend list.
		this.countLable.text = string.Concat(new object[]
		{
			"(",
			this.cellList.Count,
			"/",
			GameData.Instance.friendList.MaxFriend,
			")"
		});
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
	}

	public void FriendPointResetCallback(FriendInfo fInfo)
	{
		if (base.gameObject.activeSelf)
		{
			base.StopAllCoroutines();
		}
		int maxGiveCount = (int)GameData.Instance.GetVConst("maxGiveCount", 0, 0.0);
		int remainGiveCount = maxGiveCount - GameData.Instance.user.UserInfo.GiveCount;
		this.todayLable.text = string.Format(GameData.Instance.GetGameText("friend_today"), remainGiveCount.ToString());
		if (this.cellList != null && this.cellList.Count > 0)
		{
			foreach (FriendListCell cell in this.cellList)
			{
				if (this.UserIdEqual(cell.finfo.UserId, fInfo.UserId))
				{
					// The pushed FriendInfo is merged over the cell's stored copy through the
					// protobuf builder, so fields set in fInfo overwrite the stored ones.
					cell.finfo = cell.finfo.ToBuilder().MergeFrom(fInfo).Build();
					// A positive remainder means the gift cooldown is still running. For example,
					// with GiftCoolTime 1000 and server time 940, the 60 seconds left switch the
					// point button to its off state and call InvokeRepeatingPoint.
					double remainExpireSec = cell.finfo.GiftCoolTime - Session.Instance.GetServerTime();
					if (remainExpireSec > 0.0)
					{
						cell.InvokeRepeatingPoint();
						cell.pointObject.enabled = false;
						cell.pointButton.SetActive(false);
						cell.pointButtonOff.SetActive(true);
					}
					else
					{
						cell.pointObject.enabled = true;
						cell.pointButton.SetActive(true);
						cell.pointButtonOff.SetActive(false);
					}
				}
			}
		}
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
	}

	// 친구 추가 
	public void FriendListAddCallback(FriendInfo fInfo)
	{
		if (base.gameObject.activeSelf)
		{
			base.StopAllCoroutines();
		}
		GameObject cellObject = ResourceManager.Instance.Load("Prefabs/Popup/FriendListCell") as GameObject;
		cellObject = (GameObject)GameObjectBrivavel.Instantiate(cellObject);
		cellObject.transform.parent = this.scrollView.transform;
		cellObject.transform.localScale = Vector3.one;
		// The new cell goes one slot below the current last cell, using the count before it is
		// added; it is not sorted into place until the next CellListSort.
		cellObject.transform.localPosition = new Vector3(0f, 160 - 128 * this.cellList.Count, 0f);
		FriendListCell cell = cellObject.GetComponent<FriendListCell>();
		cell.SetFriendInfo(fInfo);
		this.cellList.Add(cell);
		PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, string.Format(GameData.Instance.GetGameText("friend_popup_request_secuss_context"), fInfo.Charname), GameData.Instance.GetGameText("popup_common_ok"), delegate
		{
		}, Vector3.zero);
		this.countLable.text = string.Concat(new object[]
		{
			"(",
			this.cellList.Count,
			"/",
			GameData.Instance.friendList.MaxFriend,
			")"
		});
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
	}

	// UserId가 서로 같은지 검사
	private bool UserIdEqual(UserId a, UserId b)
	{
		// Two ids match only when both Charid and Sid are equal.
		return a.Charid.Equals(b.Charid) && a.Sid.Equals(b.Sid);
	}

	/// <summary>
	/// Index 0 is the level button and 1 the connect button; the chosen one shows its on object and
	/// the other its off object.
	/// </summary>
	public void TabSort(int _sortIndex)
	{
		this.sortIndex = _sortIndex;
		for (int i = 0; i < 2; i++)
		{
			if (i == this.sortIndex)
			{
				this.sortButton[i].SetActive(true);
				this.sortButtonOff[i].SetActive(false);
			}
			else
			{
				this.sortButton[i].SetActive(false);
				this.sortButtonOff[i].SetActive(true);
			}
		}
	}

	public void SetData()
	{
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
	}

	public void StartCoroutineLoadData()
	{
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
	}

	/// <summary>
	/// Cells are processed one after another: each nested coroutine, including its car render,
	/// finishes before the next cell starts.
	/// </summary>
	public IEnumerator LoadData()
	{
		if (this.cellList != null)
		{
			foreach (FriendListCell cell in this.cellList)
			{
				yield return StartCoroutine(this.LoadData(cell));
			}
		}
		yield return null;
	}

	public IEnumerator LoadData(FriendListCell cell)
	{
		// Cells with both icon textures already set are skipped, so restarting LoadData after a
		// sort or update only fills cells not yet loaded.
		if (cell.heroineIcon.mainTexture == null || cell.carIcon.mainTexture == null)
		{
			cell.CancelInvokeCell();
			cell.CancelInvokePoint();
			cell.nameLable.text = string.Concat(new object[]
			{
				"Lv.",
				cell.finfo.Charlevel,
				" ",
				cell.finfo.Charname
			});
			cell.gradeLable.text = GameData.Instance.GetCarType(cell.finfo.CarInfo.Cartype).Grade.ToString();
			if (cell.finfo.MainGirl != 0)
			{
				cell.heroineIcon.mainTexture = (ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + cell.finfo.MainGirl) as Texture);
			}
			// State 1 shows the connection text with an NGUI color tag; any other state calls
			// InvokeRepeatingCell instead.
			if (cell.finfo.State == 1)
			{
				cell.connectLable.text = "[5eea2f]" + GameData.Instance.GetGameText("friend_connection");
			}
			else
			{
				cell.InvokeRepeatingCell();
			}
			double remainExpireSec = cell.finfo.GiftCoolTime - Session.Instance.GetServerTime();
			if (remainExpireSec > 0.0)
			{
				cell.InvokeRepeatingPoint();
				cell.pointObject.enabled = false;
				cell.pointButton.SetActive(false);
				cell.pointButtonOff.SetActive(true);
			}
			else
			{
				cell.pointObject.enabled = true;
				cell.pointButton.SetActive(true);
				cell.pointButtonOff.SetActive(false);
			}
			cell.carIcon.uvRect = new Rect(0.02f, 0.02f, 0.96f, 0.98f);

			// The car is rendered into a texture sized to the icon widget. The callback assigns it
			// only when a texture comes back, so a null result leaves the icon empty and the cell
			// is revisited on the next pass.
			yield return StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(cell.finfo.CarInfo, delegate(Texture tex)
			{
				if (tex != null)
				{
					cell.carIcon.mainTexture = tex;
				}
			}, cell.carIcon.width, cell.carIcon.height, 22f / 255f, 122f / 255f));
		}
		yield return null;
	}

	public void CellListSort()
	{
		if (base.gameObject.activeSelf)
		{
			base.StopAllCoroutines();
		}
		// Connect sorts by LastLoginTime descending, so the latest login comes first; Level sorts
		// by Charlevel descending; None leaves the order unchanged.
		switch (this.sortType)
		{
		case FriendList.SortType.Connect:
			this.cellList.Sort(delegate(FriendListCell a, FriendListCell b)
			{
				return b.finfo.LastLoginTime.CompareTo(a.finfo.LastLoginTime);
			});
			break;
		case FriendList.SortType.Level:
			this.cellList.Sort(delegate(FriendListCell a, FriendListCell b)
			{
				return b.finfo.Charlevel.CompareTo(a.finfo.Charlevel);
			});
			break;
		}
		// Positions are reassigned from the sorted order using the same layout as creation: 160
		// minus 128 per index.
		int index = 0;
		foreach (FriendListCell cell in this.cellList)
		{
			cell.transform.localPosition = new Vector3(0f, 160 - 128 * index, 0f);
			index++;
		}
		this.scrollView.ResetPosition();
		this.countLable.text = string.Concat(new object[]
		{
			"(",
			this.cellList.Count,
			"/",
			GameData.Instance.friendList.MaxFriend,
			")"
		});
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.LoadData());
		}
	}

	// 레벨순 클릭
	public void OnPressLevel()
	{
		// Pressing the already active sort does nothing, so the list is not re-sorted or reloaded.
		if (this.sortType != FriendList.SortType.Level)
		{
			this.TabSort(0);
			this.sortType = FriendList.SortType.Level;
			this.CellListSort();
		}
	}

	// 연결순 클릭
	public void OnPressConnect()
	{
		if (this.sortType != FriendList.SortType.Connect)
		{
			this.TabSort(1);
			this.sortType = FriendList.SortType.Connect;
			this.CellListSort();
		}
	}

	private void OnDestroy()
	{
		if (this.cellList != null)
		{
			foreach (FriendListCell cell in this.cellList)
			{
				UnityEngine.Object.Destroy(cell.gameObject);
			}
			this.cellList.Clear();
		}
		// Each subscription made in Start is removed here, so the static events stop calling this
		// destroyed component.
		GameEvent.friendListCallback -= new GameEvent.FriendListCallback(this.FriendListCallback);
		GameEvent.friendListRemoveCallback -= new GameEvent.FriendListRemoveCallback(this.FriendListRemoveCallback);
		GameEvent.friendListAddCallback -= new GameEvent.FriendListAddCallback(this.FriendListAddCallback);
		GameEvent.friendPointResetCallback -= new GameEvent.FriendListAddCallback(this.FriendPointResetCallback);
	}

	// 스크롤을 할 때 보이는 곳 위아래만 보이게 가림 (영역밖 오브젝트 비활성화)
	private void Update()
	{
		if (this.cellList == null)
		{
			return;
		}
		float scrollY = this.scrollView.transform.localPosition.y;
		foreach (FriendListCell cell in this.cellList)
		{
			float cellY = cell.gameObject.transform.localPosition.y;
			// Only cells whose position plus the scroll offset lies between -700 and 600 stay
			// active. For example, a cell at y -864 is hidden at scroll 0 and shown once the
			// scroll view's y reaches 165.
			if (cellY + scrollY > -700f && cellY + scrollY < 600f)
			{
				if (!cell.gameObject.activeSelf)
				{
					cell.gameObject.SetActive(true);
				}
			}
			else if (cell.gameObject.activeSelf)
			{
				cell.gameObject.SetActive(false);
			}
		}
	}
}
