/*
 * Holds one friend-search row: the FriendInfo it shows, its labels and icons, and buttons to visit
 * the user's showroom or send a friend request. FriendSearch fills it in and controls its
 * once-per-second timer, which rewrites the connect label with the time since the user last logged
 * in.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 친구 검색에서 활용하는 셀.
/// </summary>
public class FriendSearchCell : MonoBehaviour {
	
	[SerializeField]
	public UITexture heroineIcon;			// 헤로인 이미지
	
	[SerializeField]
	public UITexture carIcon;				// 자동차 이미지
	
	[SerializeField]
	public UILabel visitLable;				// 유저 방문 버튼 라벨
	
	[SerializeField]
	public UILabel requestLable;			// 친구 신청 버튼 라벨

	[SerializeField]
	public UILabel nameLable;				// 닉네임 라벨

	[SerializeField]
	public UILabel connectLable;			// 마지막 접속 시간 출력 라벨

	[SerializeField]
	public UILabel gradeLable;				// 그레이드 출력

	public FriendInfo finfo;
	private FriendSearch friendSearch;
	
	/// <summary>
	/// Only stores the data and the owning list; the labels and textures are filled in later by a
	/// LoadData coroutine.
	/// </summary>
	public void SetFriendInfo (FriendInfo f, FriendSearch _friendSearch)
	{
		friendSearch = _friendSearch;
		finfo = f;
	}
	
	void Start () 
	{
		visitLable.text = GameData.Instance.GetGameText("friend_visit");
		requestLable.text = GameData.Instance.GetGameText("friend_request");
	}

	// 해당 유저 쇼룸 방문
	public void OnClickVisit()
	{
		MainsceneUIManager.GetInstance().GoToFriendShowRoom(finfo.Visit);
	}
	
	// 해당 유저 친구 신청
	public void OnClickRequest()
	{
		// Sends a friend invite that holds only the target UserId while a network loading dialog
		// is shown, with a 10-second timeout that reports a network timeout.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 0.0f);
		var builder = MsgInviteFriendReq.CreateBuilder();
		builder.SetFriend(FriendInfo.CreateBuilder().SetUserId(finfo.UserId));
		Session.Instance._.Send(builder.Build());
		
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
		{
			GameData.Instance.NetworkTimeout(false);
		});
	}
	
	// 텍스쳐 로드 호출
	public IEnumerator LoadData()
	{
		if(heroineIcon.mainTexture == null || carIcon.mainTexture == null)
		{
			nameLable.text = "Lv." + finfo.Charlevel + " " + finfo.Charname;
			gradeLable.text =  GameData.Instance.GetCarType(finfo.CarInfo.Cartype).Grade.ToString();
			// Loads the portrait only when a MainGirl value is present and non-zero; otherwise the
			// portrait texture stays as it was.
			if(finfo.HasMainGirl)
			{
				if(finfo.MainGirl != 0)
				{
					heroineIcon.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + finfo.MainGirl) as Texture;
				}
			}
			
			carIcon.uvRect = new Rect(0.02f, 0.02f, 0.96f, 0.98f);
			yield return StartCoroutine(OpponentCarWindow.Instance.IRenderCarToTexture(finfo.CarInfo, (tex) =>
			{
				if(tex != null)
				{
					carIcon.mainTexture = tex;
				}
			}, (int)carIcon.width, (int)carIcon.height, Color.clear, 0.10980392f, 0.48235294f));
		}
		yield return null;
	}

	// 타임 반복 호출 처리
	public void InvokeRepeatingCell()
	{
		// Runs ExpireTimeCheck right away and then every second until CancelInvokeCell or
		// OnDestroy.
		InvokeRepeating("ExpireTimeCheck", 0, 1.0f);
	}

	// 타임 반복 호출 처리
	public void CancelInvokeCell()
	{
		CancelInvoke("ExpireTimeCheck");
	}

	// 반복 호출 처리
	void ExpireTimeCheck()
	{
		// 만료일
		double lastLoginTick = Session.Instance.GetServerTime() - finfo.LastLoginTime;

		// A negative gap, where the server time is earlier than the last login, is shown as zero
		// minutes and seconds.
		if(lastLoginTick < 0)
		{
			connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_min"), "00", "00");
		}
		else
		{
			// Splits the gap in seconds into days, hours, minutes and seconds. For example, 90061
			// gives 1 day, 1 hour, 1 minute, 1 second, which is shown as days and hours.
			int day = (int) (lastLoginTick / 86400);
			int hour = (int) ((lastLoginTick - day * 86400) / 3600);
			int min = (int) ((lastLoginTick - day * 86400 - hour * 3600) / 60);
			int sec = (int) (lastLoginTick - day * 86400 - hour * 3600 - min * 60);
			if(day != 0)
			{
				connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_day"), day.ToString(), hour.ToString());
			}
			else if(hour != 0)
			{
				connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_hour"), hour.ToString(), min.ToString());
			}
			else
			{
				connectLable.text = "[999999]" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_min"), min.ToString(), sec.ToString());
			}
		}
	}
	
	void OnDestroy()
	{
		CancelInvokeCell();
	}
}
