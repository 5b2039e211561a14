/*
 * Drives the friend-invitation tab. On Start it fills the static labels, lays out one reward cell
 * per RecommendRewardInfo and marks the cells earned by the user's RecommendedCount. OnClickOk
 * checks the nickname in nicknameLable, sends a recommend request and starts a network loading
 * dialog. Results come back through two GameEvent subscriptions made in Start and removed in
 * OnDestroy: user-data changes recount the cells, and the recommend result code picks a notice.
 */
using System;
using UnityEngine;

public class FriendInvitation : MonoBehaviour
{
	// 타이틀 태그 라벨
	[SerializeField] private UILabel titleTagLable;

	// 개수 라벨
	[SerializeField] private UILabel countLable;

	// 정보1 타이틀 태그 라벨
	[SerializeField] private UILabel info1TitleTagLable;

	// 내용1 태그 라벨
	[SerializeField] private UILabel context1TagLable;

	// 내용2 태그 라벨
	[SerializeField] private UILabel context2TagLable;

	// 내용3 태그 라벨
	[SerializeField] private UILabel context3TagLable;

	// 확인 버튼 라벨
	[SerializeField] private UILabel okButtonLable;

	// 닉 네임 라벨
	[SerializeField] private UILabel nicknameLable;

	// 더미 버튼
	[SerializeField] private BoxCollider dummyButton;
	[SerializeField] private UILabel info2TitleTagLable;

	// 페이스북 버튼 스프라이트
#pragma warning disable 0649
	[SerializeField] private UISprite socialButtonSprite;
#pragma warning restore 0649

	// 페이스북 버튼 라벨
#pragma warning disable 0649
	[SerializeField] private UILabel socialButtonLabel;
#pragma warning restore 0649

	// 셀에 아이콘 텍스쳐
	[SerializeField] private UITexture[] cellIconTexture;

	// 셀에 개수 라벨
	[SerializeField] private UILabel[] cellCountLable;

	// 서열 내용 라벨
	[SerializeField] private UILabel[] cellContextLable;

	// 셀에다가 회색 가리기
	[SerializeField] private GameObject[] cellDimmedSprite;

	// 셀에다 체크 표시 내놔라
	[SerializeField] private GameObject[] cellCompleteSprite;

	private void Start()
	{
		this.titleTagLable.text = GameData.Instance.GetGameText("friend_tab_4");
		this.info1TitleTagLable.text = GameData.Instance.GetGameText("friend_popup_nick_title");
		this.context1TagLable.text = GameData.Instance.GetGameText("friend_popup_context1");
		this.context2TagLable.text = GameData.Instance.GetGameText("friend_popup_context2");
		this.context3TagLable.text = GameData.Instance.GetGameText("friend_popup_context3");
		this.okButtonLable.text = GameData.Instance.GetGameText("popup_common_ok");
		this.info2TitleTagLable.text = GameData.Instance.GetGameText("friend_popup_invitation_Title");
		this.socialButtonLabel.text = GameData.Instance.GetGameText("friend_popup_facebook");
		
		// Both handlers are removed in OnDestroy; without that, the events would keep calling into
		// a destroyed component.
		GameEvent.Instance.onUserdataChange += new GameEvent.OnUserdataChange(this.FriendInvitationReflashCallback);
		GameEvent.friendRecommendedCountResetCallback += new GameEvent.FriendRecommendedCountResetCallback(this.FriendRecommendedCountResetCallback);
		// The reward count comes from the user's RecommendRewardSet and indexes the cell arrays
		// directly, so each array needs at least that many slots; null slots are skipped element
		// by element.
		for (int i = 0; i < GameData.Instance.user.RecommendRewardSet.RecommendRewardInfoCount; i++)
		{
			RecommendRewardInfo recommendRewardInfo = GameData.Instance.user.RecommendRewardSet.GetRecommendRewardInfo(i);
			if (this.cellIconTexture[i] != null)
			{
				this.cellIconTexture[i].mainTexture = (ResourceManager.Instance.Load("Image/ItemIcon/" + recommendRewardInfo.ItemInfo.Itemtype, null) as Texture);
			}
			if (this.cellCountLable[i] != null)
			{
				this.cellCountLable[i].text = recommendRewardInfo.RecommendNum.ToString();
			}
			if (this.cellContextLable[i] != null)
			{
				// The first reward cell uses the always-given text and every later one uses the
				// plain give text, both formatted with the reward name.
				if (i == 0)
				{
					this.cellContextLable[i].text = string.Format(GameData.Instance.GetGameText("friend_popup_give_always"), recommendRewardInfo.RewardName);
				}
				else
				{
					this.cellContextLable[i].text = string.Format(GameData.Instance.GetGameText("friend_popup_give"), recommendRewardInfo.RewardName);
				}
			}
		}
		this.countLable.text = string.Format(GameData.Instance.GetGameText("friend_popup_invitation_count"), GameData.Instance.user.UserInfo.RecommendedCount);
		this.SetCell(GameData.Instance.user.UserInfo.RecommendedCount);
	}

	// 셀 세팅
	private void SetCell(int count)
	{
		// Maps the invite count to a number of completed cells: 0 gives none, 1–4 one, 5–9 two,
		// 10–14 three, 15–19 four and 20–29 five. For example, 12 invites marks the first three
		// cells. Cells are only switched on here, never off, so a lower count on a later call
		// leaves earlier marks in place.
		int completeCount = 0;
		// Counts of 30 or more mark every reward cell.
		if (count < 1)
		{
			// nothing
		}
		else if (count < 5)
		{
			completeCount = 1;
		}
		else if (count < 10)
		{
			completeCount = 2;
		}
		else if (count < 15)
		{
			completeCount = 3;
		}
		else if (count < 20)
		{
			completeCount = 4;
		}
		else if (count < 30)
		{
			completeCount = 5;
		}
		else
		{
			completeCount = GameData.Instance.user.RecommendRewardSet.RecommendRewardInfoCount;
		}
		for (int i = 0; i < completeCount; i++)
		{
			if (this.cellDimmedSprite[i] != null && !this.cellDimmedSprite[i].activeSelf)
			{
				this.cellDimmedSprite[i].SetActive(true);
			}
			if (this.cellCompleteSprite[i] != null && !this.cellCompleteSprite[i].activeSelf)
			{
				this.cellCompleteSprite[i].SetActive(true);
			}
		}
	}

	// 확인 버튼 클릭
	public void OnClickOk()
	{
		// A nickname must be non-empty and 2 to 12 characters long before a request is sent; for
		// example, a one-letter name shows the two-character notice and sends nothing.
		if (this.nicknameLable.text == null || this.nicknameLable.text.Equals(string.Empty))
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_invitation_no_nick_context"), 2f);
		}
		else if (this.nicknameLable.text.Length < 2 || this.nicknameLable.text.Length > 12)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_invitation_two_nick_context"), 2f);
		}
		else
		{
			Session.Instance._.Send(MsgRecommendFriendReq.CreateBuilder().SetCharname(this.nicknameLable.text).Build());
			// The loading dialog is started with a 10-second value and a callback that calls
			// NetworkTimeout(false).
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, new Action(delegate
			{
				GameData.Instance.NetworkTimeout(false);
			}), null);
		}
	}

	// 페이스북 버튼 클릭
	public void OnClickSocial()
	{
		// Only plays the touch sound; nothing else happens here.
		UXAudio.OnTouchSelect();
	}

	// 페이스북 버튼 클릭
	public void OnClickDummy()
	{
		// Players whose login type is not FACEBOOK get the not-first notice. Others get a
		// two-button popup whose confirm choice opens the option popup and whose cancel does
		// nothing.
		if (HSPCore.GetInstance().GetLoginType() != HSPCore.HSPLoginType.FACEBOOK)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_invitation_not_first_context"), 2f);
		}
		else
		{
			PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("friend_popup_invitation_login_context"), GameData.Instance.GetGameText("entry_button_title_04"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b)
			{
				if (b)
				{
					PopupManager.GetInstance().AddOptionPopup(false);
				}
			}, Vector3.zero);
		}
	}

	// 친구 초대 데이터 갱신 콜백
	public void FriendInvitationReflashCallback()
	{
		// The dummy button's collider is enabled only while bit value 16 of Completion is set; the
		// count label and cells are then refreshed from RecommendedCount.
		if ((GameData.Instance.user.UserInfo.Completion & 16L) == 0L)
		{
			this.dummyButton.enabled = false;
		}
		else
		{
			this.dummyButton.enabled = true;
		}
		this.countLable.text = string.Format(GameData.Instance.GetGameText("friend_popup_invitation_count"), GameData.Instance.user.UserInfo.RecommendedCount.ToString());
		this.SetCell(GameData.Instance.user.UserInfo.RecommendedCount);
	}

	// 친구 초대 코드 입력 결과
	public void FriendRecommendedCountResetCallback(int result)
	{
		// Result 13 shows the existence-user notice and 14 the not-first notice, both without a
		// refresh. Any other code shows the no-user notice and refreshes the count and cells.
		if (result != 13)
		{
			if (result != 14)
			{
				PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_invitation_no_user_context"), 2f);
				this.FriendInvitationReflashCallback();
				return;
			}
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_invitation_not_first_context"), 2f);
		}
		else
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("friend_popup_invitation_existence_user_context"), 2f);
		}
	}

	private void OnDestroy()
	{
		GameEvent.Instance.onUserdataChange -= new GameEvent.OnUserdataChange(this.FriendInvitationReflashCallback);
		GameEvent.friendRecommendedCountResetCallback -= new GameEvent.FriendRecommendedCountResetCallback(this.FriendRecommendedCountResetCallback);
	}
}
