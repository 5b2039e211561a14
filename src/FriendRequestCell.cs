/*
 * One row of the invitation list. FriendRequest gives it a FriendInfo through SetFriendInfo and
 * fills its public labels and icons. The row itself sends accept or refuse requests, opens the
 * friend's showroom, and runs a once-a-second last-login timer that OnDestroy cancels.
 */
using UnityEngine;
using Google.ProtocolBuffers;

public class FriendRequestCell : MonoBehaviour {
	[SerializeField] public UITexture heroineIcon;
	[SerializeField] public UITexture carIcon;
	[SerializeField] public UILabel visitLable;
	[SerializeField] public UILabel acceptLable;

	[SerializeField] public UILabel nameLable;
	[SerializeField] public UILabel connectLable;
	[SerializeField] public UILabel gradeLable;

	public FriendInfo finfo;

	//-----------------------------------------------------------
	public void SetFriendInfo(FriendInfo f) {
		this.finfo = f;
	}
	
	//-----------------------------------------------------------
	private void Start() {
		this.visitLable.text = GameData.Instance.GetGameText("friend_visit");
		this.acceptLable.text = GameData.Instance.GetGameText("friend_accept");
	}
	//-----------------------------------------------------------
	public void OnClickVisit() {
		MainsceneUIManager.GetInstance().GoToFriendShowRoom(this.finfo.Visit);
	}

	public void OnClickAccept() {
		// Accepting sends the whole stored FriendInfo and waits under a network loading dialog; a
		// timeout calls NetworkTimeout(false).
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 0);
		var r = MsgAcceptFriendReq.CreateBuilder()
			.SetFriend(finfo)
			.Build();
		Session.Instance._.Send(r);
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate() {GameData.Instance.NetworkTimeout(false);});
	}
	
	public void OnClickDelete() {
		// Refusing asks for confirmation with the displayed name in the message. The invitation
		// delete request is only sent if the popup returns true.
		PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, string.Format(GameData.Instance.GetGameText("friend_popup_request_refusal_context"), this.nameLable.text), GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b) {
			if(b) {
				var r = MsgDelInvitationReq.CreateBuilder()
					.SetFriend(this.finfo)
					.Build();
				Session.Instance._.Send(r);
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate() {GameData.Instance.NetworkTimeout(false);});
			}
		}, Vector3.zero);
	}
	
	//-----------------------------------------------------------
	public void InvokeRepeatingCell() {
		// Runs ExpireTimeCheck at once and then every second. FriendRequest.LoadData cancels it
		// before deciding whether to restart it.
		this.InvokeRepeating("ExpireTimeCheck", 0f, 1);
	}
	
	public void CancelInvokeCell() {
		this.CancelInvoke("ExpireTimeCheck");
	}
	
	//-----------------------------------------------------------
	void ExpireTimeCheck()
	{
		// Seconds since last login, by the server clock. A negative gap shows zero minutes and
		// seconds. Otherwise the largest non-zero unit picks the format; for example, 4000 seconds
		// gives hour 1 and minute 6.
		double time = Session.Instance.GetServerTime() - this.finfo.LastLoginTime;
		
		if(time < 0)
		{
			this.connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_min"), "00", "00");
		}
		else
		{
			// Each unit is taken from what the larger units leave, so hour runs 0 to 23 and minute
			// and second run 0 to 59.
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
	private void OnDestroy() {
		this.CancelInvokeCell();
	}
}
