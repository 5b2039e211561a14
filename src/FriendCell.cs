/*
 * Shows a friend's summary row and handles its delete and visit buttons; FriendRaceCell reuses it
 * with the sponsor and reward buttons hidden.
 */
using UnityEngine;
using Google.ProtocolBuffers;
using System;

public class FriendCell : MonoBehaviour
{
	public FriendInfo finfo;
	public UILabel friendRank;
	public UILabel totalFM;
	
	public UISprite girlImg;
	public UISprite carImg;
	public UILabel carGrade;
	public UILabel carType;
	public UILabel carStat;
	
	public UISprite snsIcon;
	
	public UILabel level;
	public UILabel ID;
	public UILabel nick;
	
	public UIButton AssistBtn;
	public UIButton SponsorBtn;
	public UIButton DelBtn;
	public UIButton VisitBtn;
	
	static Action eom;
	void Awake()
	{
		
	}
	
	private string SText(string v)
	{
		// Strings shorter than 10 characters pass unchanged; longer ones keep 8 characters plus
		// "..", so a 12-character name becomes 10 characters. v must not be null.
		if(v.Length < 10)
			return v;
		return v.Substring(0,8)+"..";
	}
	public void SetFriendInfo(FriendInfo f)
	{
		finfo = f;
		ID.text = SText(finfo.Charname);
		nick.text = SText(finfo.Charname);
		level.text = "Lv"+finfo.Charlevel;
		totalFM.text = finfo.TotalFamiliarity.ToString();
		carType.text = finfo.CarInfo.Cartype.ToString();
		carGrade.text = finfo.CarInfo.UpgradeLevel.ToString();
		carStat.text = CommonFunction.CalculatePerformance(finfo.CarInfo.Attributes).ToString();
	}
	
	void OnClickDel() {
		// The delete request carries only the friend's user id; the loading dialog then waits up
		// to 10 s with a callback that calls NetworkTimeout(false).
		Session.Instance._.Send(MsgDelFriendReq.CreateBuilder()
                .SetFriend(FriendInfo.CreateBuilder()
                           .SetUserId(finfo.UserId).Build()).Build());
		LoadingDialog.Instance.StartLoad(
			LoadingDialog.LOADINGTYPE.NETWORK, 10f, 
			()=>{
				GameData.Instance.NetworkTimeout(false);
			});
		
	}
	
	void OnClickVisit() {
		// The scene switch is requested before finfo is handed to the friend garage.
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FRIENDGARAGE);
		SSFriendGarage.Instance.finfo = finfo;
	}
	
	void OnClickSponsor() {

	}
}

public class FriendRaceCell : FriendCell
{
	public UIButton rewardBtn;
	
	void Awake()
	{
		// Hides both buttons as soon as the cell wakes.
		SponsorBtn.gameObject.SetActive(false);
		rewardBtn.gameObject.SetActive(false);
	}
	void OnClickSponsor() {

	}
	
	void OnClickGetReward() {

	}
}
