/*
 * Drives one row of the friend list. It holds the friend's FriendInfo, given through
 * SetFriendInfo, and turns clicks into server requests (give a point, delete the friend) or a
 * showroom visit. Two separate once-a-second timers refresh labels from server time, and each has
 * its own start and cancel methods. One shows the time since the friend's last login. The other
 * counts down the gift cooldown and turns the point button back on when it ends. OnDestroy cancels
 * both timers.
 */
using UnityEngine;
using Google.ProtocolBuffers;

public class FriendListCell : MonoBehaviour {
	[SerializeField] public UITexture heroineIcon;
	[SerializeField] public UITexture carIcon;
	[SerializeField] public UILabel visitLable;
	[SerializeField] public UILabel battleLable;
	[SerializeField] public UILabel pointLable;
	[SerializeField] public BoxCollider pointObject;
	[SerializeField] public GameObject pointButton;
	[SerializeField] public GameObject pointButtonOff;

	[SerializeField] public UILabel nameLable;
	[SerializeField] public UILabel connectLable;
	[SerializeField] public UILabel gradeLable;

	/// <summary>
	/// Set by SetFriendInfo; every click handler and both timers read it, so it must be set before
	/// any of them runs.
	/// </summary>
	public FriendInfo finfo;

	//-----------------------------------------------------------
	public void SetFriendInfo(FriendInfo f) {
		this.finfo = f;
	}

	//-----------------------------------------------------------
	private void Start() {
		this.visitLable.text = GameData.Instance.GetGameText("friend_visit");
		this.battleLable.text = GameData.Instance.GetGameText("friend_battle");
		this.pointLable.text = string.Empty;
	}
	//-----------------------------------------------------------
	public void OnClickVisit() {
		MainsceneUIManager.GetInstance().GoToFriendShowRoom(this.finfo.Visit);
	}

	public void OnClickBattle() {
	}
	
	public void OnClickPoint() {
		// The give limit is a server constant. Once the user's GiveCount reaches it, no request is
		// sent and a notice is shown instead.
		int max			= (int)GameData.Instance.GetVConst("maxGiveCount");
		if(GameData.Instance.user.UserInfo.GiveCount < max) {
			// The request carries only the friend's UserId, wrapped in a new FriendInfo, not the
			// whole stored record.
			var r = MsgGiveToFriendReq.CreateBuilder()
				.SetFriend(FriendInfo.CreateBuilder().SetUserId(this.finfo.UserId))
				.Build();
			Session.Instance._.Send(r);
			// A network loading dialog covers the wait for the reply; if it times out (limit
			// argument 10), NetworkTimeout(false) is called.
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate() {GameData.Instance.NetworkTimeout(false);});
		}
		else {
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_list_over_point_context"), 2);
		}
	}

	public void OnClickDelete() {
		// Asks for confirmation first, with the displayed name formatted into the message. The
		// delete request, which sends the full FriendInfo, is only built when the popup returns
		// true.
		PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, string.Format(GameData.Instance.GetGameText("friend_popup_list_del_context"), this.nameLable.text), GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b) {
			if(b) {
				var r = MsgDelFriendReq.CreateBuilder()
					.SetFriend(this.finfo)
					.Build();
				Session.Instance._.Send(r);
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate() {GameData.Instance.NetworkTimeout(false);});
			}
		}, Vector3.zero);
	}
	
	//-----------------------------------------------------------
	//시간 체크
	//-----------------------------------------------------------
	public void InvokeRepeatingCell() {
		this.InvokeRepeating("ExpireTimeCheck", 0f, 1);
	}

	public void CancelInvokeCell() {
		this.CancelInvoke("ExpireTimeCheck");
	}
	
	//-----------------------------------------------------------
	void ExpireTimeCheck()
	{
		// Seconds since the friend's last login, by the server clock. A negative gap, with the
		// login stamp ahead of the server time, is shown as zero minutes and seconds.
		double time = Session.Instance.GetServerTime() - this.finfo.LastLoginTime;
		
		if(time < 0)
		{
			this.connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_min"), "00", "00");
		}
		else
		{
			// Each unit is taken from what the larger units leave. For 90061 seconds: day 1, hour
			// 1 (3661 / 3600), minute 1 (61 / 60), second 1. Because day is not zero, only days
			// and hours are shown.
			int day			= (int)(time / (24 * 3600));
			int hour		= (int)((time - (day * 24 * 3600)) / 3600);
			int minute		= (int)((time - (day * 24 * 3600) - (hour * 3600)) / 60);
			int second		= (int)(time - (day * 24 * 3600) - (hour * 3600) - (minute * 60));
			
			if(day != 0)
			{
				this.connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_day"), day.ToString(), hour.ToString());
			}
			else if(hour != 0) 
			{
				this.connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_hour"), hour.ToString(), minute.ToString());
			}
			else 
			{
				this.connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_min"), minute.ToString(), second.ToString());
			}
		}
	}
	
	//-----------------------------------------------------------
	//포인팅 타임 체크
	//-----------------------------------------------------------
	public void InvokeRepeatingPoint() {
		this.InvokeRepeating("ExpireTimeCheckPoint", 0f, 1);
	}
	
	public void CancelInvokePoint() {
		this.CancelInvoke("ExpireTimeCheckPoint");
	}
	
	//-----------------------------------------------------------
	void ExpireTimeCheckPoint()
	{
		// Seconds left until the gift cooldown ends. Once this goes negative, the timer stops
		// itself, the point button and its collider come back on, and the off state is hidden.
		double time = this.finfo.GiftCoolTime - Session.Instance.GetServerTime();
		
		if(time < 0)
		{
			this.CancelInvokePoint();
			pointButton.SetActive(true);
			pointButtonOff.SetActive(false);
			pointObject.enabled = true;
		}
		else
		{
			int day			= (int)(time / (24 * 3600));
			int hour		= (int)((time - (day * 24 * 3600)) / 3600);
			int minute		= (int)((time - (day * 24 * 3600) - (hour * 3600)) / 60);
			int second		= (int)(time - (day * 24 * 3600) - (hour * 3600) - (minute * 60));
			
			if(day != 0)
			{
				this.pointLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_day"), day.ToString(), hour.ToString());
			}
			else if(hour != 0) 
			{
				this.pointLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_hour"), hour.ToString(), minute.ToString());
			}
			else 
			{
				this.pointLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), minute.ToString(), second.ToString());
			}			
		}
	}
	
	//-----------------------------------------------------------
	private void OnDestroy() {
		this.CancelInvokeCell();
		this.CancelInvokePoint();
	}
}
