/*
 * Draws one achievement row. Awake finds the row's child widgets by name. SetData then fills the
 * title, reward, progress gauge and button state from the master record and from the player's
 * stored state for that achievement. That stored state also sets the sort order and decides which
 * clicks do anything. The reward button sends a claim only while the reward can be claimed. The
 * share buttons run coroutines that start up and log in to Facebook or Twitter, post the
 * achievement text, and on success send the same claim tagged with the share type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AchievementCell : MonoBehaviour
{
	// -----------------------------------------------------------
	private UILabel titleLabel;
	private UILabel descLabel;
	private UILabel countLabel;
	private UISprite iconSprite;
	private UISprite gaugeSprite;

	private GameObject gaugeObject;
	private GameObject shareObject;
	private GameObject rewardButton;

	private UILabel rewardValue;
	private UITexture rewardIconTexture;

	private UILabel shareValueLabelFB;
	private UITexture shareIconTextureFB;
	
	private UILabel shareValueLabelTW;
	private UITexture shareIconTextureTW;

	private S_Achievement sAch;
	private MyMemoryState achState;

	public MyMemoryState myAchState
	{
		get
		{
			return achState != null ? achState : null;
		}
	}
	
	/// <summary>
	/// This is the gauge fill that SetData set, or 0 when the gauge is hidden because the
	/// achievement has no target count. It reads gaugeObject without a check, so Awake must have
	/// run first.
	/// </summary>
	public float achRate
	{
		get
		{
			return (gaugeObject.activeSelf && gaugeSprite != null) ? gaugeSprite.fillAmount : 0.0f;
		}
	}

	public int Index
	{
		get{return sAch.Index;}
	}
	
	// -----------------------------------------------------------
	UIController uiController = new UIController(true);
	
	void Awake()
	{
		// These fourteen names match the GetUI lookups below one for one. A new widget needs its
		// name in both places.
		uiController.LoadUI(gameObject, new string[]{
			"NameLabel"
		,	"DescLabel"
		,	"IconSprite"
		,	"CountLabel"
		,	"GaugeObject"
		,	"ShareObject"
		,	"RewardButton"
		,	"GaugeSprite"
		,	"RewardValueLabel"
		,	"RewardIconTexture"
		,	"ShareValueLabelTW"
		,	"ShareIconTextureTW"
		,	"ShareValueLabelFB"
		,	"ShareIconTextureFB"
		});
		
		titleLabel = uiController.GetUI<UILabel>("NameLabel");
		descLabel = uiController.GetUI<UILabel>("DescLabel");
		iconSprite = uiController.GetUI<UISprite>("IconSprite");

		rewardValue = uiController.GetUI<UILabel>("RewardValueLabel");
		rewardIconTexture = uiController.GetUI<UITexture>("RewardIconTexture");

		countLabel = uiController.GetUI<UILabel>("CountLabel");
		gaugeSprite = uiController.GetUI<UISprite>("GaugeSprite");

		// The three containers are kept as GameObjects because they are only shown, hidden,
		// recoloured or asked for a collider.
		gaugeObject = uiController.GetUI("GaugeObject").gameObject;
		shareObject = uiController.GetUI("ShareObject").gameObject;
		rewardButton = uiController.GetUI("RewardButton").gameObject;
		
		shareValueLabelFB = uiController.GetUI<UILabel>("ShareValueLabelFB");
		shareValueLabelTW = uiController.GetUI<UILabel>("ShareValueLabelTW");
		shareIconTextureFB = uiController.GetUI<UITexture>("ShareIconTextureFB");
		shareIconTextureTW = uiController.GetUI<UITexture>("ShareIconTextureTW");
	}

	private Texture GetIconTexture()
	{
		return ResourceManager.Instance.Load("Image/ItemIcon/" + sAch.RewardIndex, null) as Texture;
	}

	// 実績データ初期化
	public void SetData(S_Achievement _sAch)
	{
		sAch = _sAch;

		// This can be null when the player has no stored state for this achievement. The code
		// below treats null like the Get state: zero progress and a grey reward button that cannot
		// be clicked.
		achState = GameData.Instance.GetMyAchievement(sAch.Index);

		titleLabel.text = GameData.Instance.GetContentText(sAch.Achievement);
		iconSprite.spriteName = sAch.Icon;

		// These three reward items show a comma-grouped amount such as 1,000. Every other reward
		// shows a count such as x3.
		if (sAch.RewardIndex == (int)S_Item.ItemIndex.MAX_GIRLS || sAch.RewardIndex == (int)S_Item.ItemIndex.MAX_STAMINA || sAch.RewardIndex == (int)S_Item.ItemIndex.NEWS_DEFENSE_COUPON)
		{
			rewardValue.text = sAch.RewardValue.ToString("N0");	// コンマ付き
		}else
		{
			rewardValue.text = string.Format("x{0}", sAch.RewardValue);
		}

		// The icon keyed by reward index is tried first. Only if that load returns nothing does
		// the code fall back to the item's own texture. Decal items take their texture from the
		// decal folder and are also resized to 80 by 55 and moved to a fixed spot.
		rewardIconTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + sAch.RewardIndex, null) as Texture;
		if (rewardIconTexture.mainTexture == null)
		{
			S_Item itemType = GameData.Instance.GetItemType(sAch.RewardIndex);
			if (itemType != null)
			{
				if (GameData.Instance.GetIsDecalItem(itemType))
				{
					rewardIconTexture.mainTexture = ResourceManager.Instance.Load("Image/DecalUI/decal_" + itemType.Resources, null) as Texture;
					rewardIconTexture.width = 80;
					rewardIconTexture.height = 55;
					rewardIconTexture.transform.localPosition = new Vector3(-145, 2, 0);
				}
				else
				{
					rewardIconTexture.mainTexture =  GameData.Instance.GetItemTexture(itemType);
				}
			}
		}

		string desc = null;
		// When Value1 exists it is the target: the gauge fills to count over target, so 3 of 10
		// gives 0.3 and the label reads 3/10. If Value2 also exists, it fills the first
		// placeholder of the description through GetValueString, and Value1 fills the second as a
		// plain number.
		int currentCount = achState != null ? achState.Count : 0;
		// 達成要件テキスト
		if (sAch.HasValue1)
		{
			gaugeObject.SetActive(true);

			if (sAch.HasValue2)
			{
				desc = string.Format(GameData.Instance.GetContentText(sAch.ConditionDesc), GetValueString(sAch.Condition, sAch.Value2), sAch.Value1.ToString());
				
				gaugeSprite.fillAmount = currentCount / (float)sAch.Value1;
				countLabel.text = string.Format("{0}/{1}", currentCount, sAch.Value1);
			}else
			{
				desc = string.Format(GameData.Instance.GetContentText(sAch.ConditionDesc), GetValueString(sAch.Condition, sAch.Value1));

				gaugeSprite.fillAmount = currentCount / (float)sAch.Value1;
				countLabel.text = string.Format("{0}/{1}", currentCount, sAch.Value1);
			}
			
		}else if (!sAch.HasValue1)
		{
			// With no target count the gauge is hidden, so achRate reports 0, and Value2 alone
			// fills the description.
			gaugeObject.SetActive(false);
			desc = string.Format(GameData.Instance.GetContentText(sAch.ConditionDesc), GetValueString(sAch.Condition, sAch.Value2));
		}
		
		descLabel.text = desc;
		
		// 該当State表示
		if (achState != null)
		{
			// The state decides whether the reward button or the share group is visible. A state
			// that matches no case leaves both objects as they were before.
			switch (achState.State)
			{
			case (int)E_MemoryState.Get:	// 獲得前
				rewardButton.SetActive(true);
				CommonFunction.SetColor (rewardButton, Color.gray);
				rewardButton.GetComponent<BoxCollider>().enabled = false;
				shareObject.SetActive (false);
				break;

			case (int)E_MemoryState.DisplayRewardButton:	// 獲得済み
				rewardButton.SetActive(true);
				shareObject.SetActive(false);
				break;

			case (int)E_MemoryState.DisplayShareButton:	// シェアボタン
				rewardButton.SetActive(false);
				shareObject.SetActive(true);
				
				// The bonus amount and icon are written only when a bonus exists. Otherwise the
				// share labels and icons keep what they held before.
				if (sAch.HasBonusIndex)
				{
					shareValueLabelFB.text = sAch.BonusValue.ToString("N0");	// コンマ付き
					shareValueLabelTW.text = sAch.BonusValue.ToString("N0");	// コンマ付き
					
					shareIconTextureFB.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + sAch.BonusIndex, null) as Texture;
					shareIconTextureTW.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + sAch.BonusIndex, null) as Texture;
				}
				break;

			case (int)E_MemoryState.GetRewardAndCanShare:	// 獲得済み、報酬はすでに受け取っている、シェアは可能
				rewardButton.SetActive(false);
				shareObject.SetActive(false);
				break;
			}
		}else
		{
			rewardButton.SetActive(true);
			CommonFunction.SetColor (rewardButton, Color.gray);
			rewardButton.GetComponent<BoxCollider>().enabled = false;
			shareObject.SetActive (false);
		}
	}
	
	
	/// <summary>
	/// Turns a condition parameter into display text. For the listed conditions the value is a key
	/// into game text or into a car, parts set or girl record; for any other condition it is
	/// printed as a number. In the world tour case the tier is 5 minus the value, so a value of 1
	/// reads tier text 4. If a car or girl lookup finds nothing, this returns null, which
	/// string.Format renders as empty.
	/// </summary>
	private string GetValueString(int condID, int value)
	{
		string valueText = null;
		switch(condID)
		{
			
		case (int)E_AchievementCondition.TotalClearStageWorldType:	// 世界の平和
			int period = 5 - value;	// 表示上の都合々 1世界目を指定すると、4にはいるように仕様変更：2013/02/03
			valueText = GameData.Instance.GetGameText("world_tour_tier_" + period);
			break;
		
		case (int)E_AchievementCondition.GetTrustGravureRankUpLevel:	// キャラグラビアランクアップ
			valueText = GameData.Instance.GetGameText("name_" + value);
			break;
			
		case (int)E_AchievementCondition.GetCarNum:	// デコカーを収得と言いつつ、購入数実績
			S_Car carType = GameData.Instance.GetCarType(value);
			if (carType == null) break;
			valueText = GameData.Instance.GetCarName(carType.Name);
			break;
			
		case (int)E_AchievementCondition.GetCarPartsNum:	// 部品を収集
			valueText = GameData.Instance.GetContentText("setpartsname_" + value);
			break;
			
		case (int)E_AchievementCondition.DivineServiceCount:	// 布教
			S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(value);
			if (sGirlInfo != null)
			{
				valueText = GameData.Instance.GetContentText(sGirlInfo.Name);
			}
			break;
			
		case (int)E_AchievementCondition.GetScheduleSatisfactionResult:	// 結果を出す
			valueText = GameData.Instance.GetGameText("date_result_" + value);
			break;
			
		default:
			valueText = value.ToString();
			break;
		}
		
		return valueText;
	}

	private void Reflash()
	{

	}

	/// <summary>
	/// This only greys the button. Passing false does not restore the colour, and the collider is
	/// left untouched.
	/// </summary>
	public void SetRewardButton(bool bDim)
	{
		if (bDim)
			CommonFunction.SetColor (rewardButton, Color.gray);
	}

	/// <summary>
	/// Returns true only in the claimable state, which is the same check OnClickGetReward makes
	/// before it sends.
	/// </summary>
	public bool IsAvailableReward()
	{
		if (achState != null && achState.State == (int)E_MemoryState.DisplayRewardButton)
			return true;
		return false;
	}

	/// <summary>
	/// This looks the state up again instead of reading achState, so it reflects changes made since
	/// SetData. A missing state, or one with no case here such as Get, sorts as NotGetAll.
	/// </summary>
	public int GetSortingOrder()
	{
		int sortOrder = (int)E_AchievementListSortOrder.NotGetAll;
		MyMemoryState ach = GameData.Instance.GetMyAchievement(sAch.Index);

		if (ach != null)
		{
			if (ach.State == (int)E_MemoryState.GetRewardAndCanShare)	//報酬受け取り済み、かつシェア済みの場合
			{
				sortOrder = (int)E_AchievementListSortOrder.GetAll;
			}
			else if (ach.State == (int)E_MemoryState.DisplayRewardButton)	//報酬受け取れる(実績は達成条件を満たしたが、報酬はまだ受け取っていない)場合
			{
				sortOrder = (int)E_AchievementListSortOrder.AchievementCanGetReward;
			}
			else if (ach.State == (int)E_MemoryState.DisplayShareButton)	//報酬もらえて無い＆シェアもされていない
			{
				sortOrder = (int)E_AchievementListSortOrder.CanShared;
			}
		}

		return sortOrder;
	}

	/// <summary>
	/// Destroys the three icon UITexture components and drops the references. Do not fill or share
	/// from the cell after this.
	/// </summary>
	public void ClearCell()
	{
		Destroy(rewardIconTexture);
		rewardIconTexture = null;
		Destroy(shareIconTextureFB);
		shareIconTextureFB = null;
		Destroy (shareIconTextureTW);
		shareIconTextureTW = null;
	}

	// -------------------------------------------------------------------------
	// ボタンイベント
	public void OnClickGetReward()
	{
		// この実績をもらう
		if (achState != null && achState.State == (int)E_MemoryState.DisplayRewardButton)
		{
			// The claim carries only this achievement's id. Unlike the share claims below, it sets
			// no share type.
			Session.Instance._.Send(MsgGetMemoryRewardReq.CreateBuilder()
			                        .SetMyMemorySet(MyMemorySet.CreateBuilder().AddMemory(MyMemoryState.CreateBuilder().SetId(achState.Id).Build()).Build())
			                        .Build());
			// StartLoad gets a ten second limit and a delegate that reports a network timeout to
			// GameData.
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate() {
				GameData.Instance.NetworkTimeout(false);
			});
		}
	}
	
	public void OnClickShareFacebook()
	{
		if (achState != null && achState.State == (int)E_MemoryState.DisplayShareButton)
		{
			string message = BuildFeedDescription(sAch);
			// Stopping by name before starting makes a repeated tap restart the flow instead of
			// running two copies. StopCoroutine by name only finds coroutines that were started by
			// name.
			StopCoroutine("IOnClickShareFacebook");
			StartCoroutine("IOnClickShareFacebook");
		}
	}

	private IEnumerator IOnClickShareFacebook()
	{

		// The Init callbacks are empty, so the loop polls IsInitialized each frame instead.
		if (!FB.IsInitialized)
		{
			FB.Init(() =>
			{
			}, isGameShown =>
			{
			}, null);
			
			while (!FB.IsInitialized)
			{
				yield return null;
			}
		}
			
		if (!FB.IsLoggedIn)
		{
			// The flag is set only when the login returns no error and the SDK reports being
			// logged in. On failure the popup appears and the coroutine is stopped; otherwise the
			// wait loop below would never end.
			bool bLogInCompleted = false;
			FB.Login("publish_actions", (result) =>
            {
                	if (result.Error == null)
					{
                    	if (FB.IsLoggedIn)
                    	{
							bLogInCompleted = true;
						}
					}

					if (!bLogInCompleted)
					{
						// failed_dialog表示
						PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, null, GameData.Instance.GetGameText("facebook_feed_failed"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
						StopCoroutine("IOnClickShareFacebook");
					}
				});
			while(!bLogInCompleted)
			{
				yield return null;	
            }
        }

		FB.GetDeepLink(DeepLinkCallback);

		// The post uses the achievement's title and built description. When the achievement has no
		// image of its own, the image comes from a default in game text. GetComplete handles the
		// outcome.
		FB.Feed("", "http://link.example/app", GameData.Instance.GetContentText(sAch.SnsTitle), " ", BuildFeedDescription(sAch), sAch.HasSnsImage ? sAch.SnsImage : GameData.Instance.GetGameText("achievement_share_default_image"), "", "", "", "", 
			null ,this.GetComplete);
    }

	void DeepLinkCallback(FBResult response)
	{
		if (response.Text != null)
		{
			if (response.Error != null) {
			}

			// Parse response.Text for click-data
			int fragmentIndex = new System.Uri(response.Text).Query.IndexOf("request_ids");
			if (fragmentIndex != -1) {
			}
		}
	}

	/// <summary>
	/// A post counts as failed when the SDK reports an error or the response text says it was
	/// cancelled. A claim with the Facebook share type is sent only on success, and only if the
	/// share button state still holds.
	/// </summary>
	private void GetComplete(FBResult result)
	{
        LoadingDialog.Instance.EndLoad();
        if (result.Error != null || result.Text.Contains("\"cancelled\":true"))
		{
			// failed_dialog表示
			PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, string.Empty, GameData.Instance.GetGameText("facebook_feed_failed"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);

		} else
		{
			// sucess_dialog表示
			// FBから帰ってきた時点ではサーバとの通信はしてないので FBが完了している場合のみ ボーナスを与えるリクエストをサーバに送る
			if (achState != null && achState.State == (int)E_MemoryState.DisplayShareButton)
			{
				PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, null, GameData.Instance.GetGameText("facebook_feed_succeeded"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
				//サーバに報酬をもらった通知を行う
				Session.Instance._.Send(MsgGetMemoryRewardReq.CreateBuilder()
					.SetMyMemorySet(MyMemorySet.CreateBuilder().AddMemory(MyMemoryState.CreateBuilder().SetId(achState.Id).Build()).Build())
					.SetNtype((int)E_ShareType.FACEBOOK)
				                        .Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate() {
					GameData.Instance.NetworkTimeout(false);
				});
			}
		}
	}

	
	public void OnClickShareTwitter()
	{
		if (achState != null && achState.State == (int)E_MemoryState.DisplayShareButton)
		{
			StopCoroutine("IOnClickShareTwitter");
			StartCoroutine("IOnClickShareTwitter");
		}
	}
	
	/// <summary>
	/// Static so listeners are added and Init called once per app run and shared by every cell;
	/// those listeners act on twitterCell, the cell that last started a share.
	/// </summary>
	static bool bTwitterInit = false;
	static bool bTwitterAuthenticate = false;
	static System.Action twitterCompleteAction;
	static AchievementCell twitterCell;
	/// <summary>
	/// twitterCell is set first so the shared listeners act on this cell. Listeners are registered
	/// only while bTwitterInit is false, and only the twitter_inited listener sets it to true.
	/// After that the coroutine waits frame by frame for init and then for authentication.
	/// </summary>
	private IEnumerator IOnClickShareTwitter()
	{
		twitterCell = this;
		if (!bTwitterInit)
		{
		
			SPTwitter.instance.addEventListener("twitter_inited", delegate() {
				bTwitterInit = true;
				if (SPTwitter.instance.IsAuthed)
				{
					bTwitterAuthenticate = true;
				}
			});
		
			SPTwitter.instance.addEventListener("authentication_succeeded", delegate() {
				bTwitterAuthenticate = true;
			});
		
			SPTwitter.instance.addEventListener("authentication_failed", delegate() {
				// twitter連携できませんでした
				PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, null, GameData.Instance.GetGameText("twitter_feed_failed"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
				bTwitterAuthenticate = false;
				// Stopping the coroutine on twitterCell ends the authentication wait loop below
				// for whichever cell last started a share.
				twitterCell.StopCoroutine("IOnClickShareTwitter");
			});
		
			SPTwitter.instance.addEventListener("post_succeeded", delegate() {
				// The state is checked again on twitterCell when the post succeeds, so a claim
				// goes out only while that cell still shows its share button.
				if (twitterCell.achState != null && twitterCell.achState.State == (int)E_MemoryState.DisplayShareButton)
				{
					// sucess_dialog表示
					PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, null, GameData.Instance.GetGameText("twitter_feed_succeeded"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
					//サーバに報酬をもらった通知を行う
					Session.Instance._.Send(MsgGetMemoryRewardReq.CreateBuilder()
				   	     	.SetMyMemorySet(MyMemorySet.CreateBuilder().AddMemory(MyMemoryState.CreateBuilder().SetId(twitterCell.achState.Id).Build()).Build())
					        .SetNtype((int)E_ShareType.TWITTER)
				            .Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate() {
						GameData.Instance.NetworkTimeout(false);
					});
				}
			});
		
			SPTwitter.instance.addEventListener("post_failed", delegate() {
				// failed_dialog表示
				PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, null, GameData.Instance.GetGameText("twitter_feed_failed"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
			});
			
		
			SPTwitter.instance.Init();

			while(!bTwitterInit)
			{
				yield return null;	
			}
		}
		
		if (!bTwitterAuthenticate)
		{
			// The listeners above settle this call: success sets bTwitterAuthenticate to true, and
			// failure stops this coroutine.
			SPTwitter.instance.AuthenticateUser();
			while(!bTwitterAuthenticate)
			{
				yield return null;	
			}
		}
		yield return null;
		// WWWの都合でちょっと待ちます。あまりよくないやり方だが、、
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 5.0f, delegate() {
			StopCoroutine("IOnClickShareTwitter");
			PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, null,
			                                                                   GameData.Instance.GetGameText("twitter_feed_failed"),
			                                                                   GameData.Instance.GetGameText("popup_common_ok"),
			                                                                   null, Vector3.zero);
		});

		string imageURL = sAch.HasSnsImage ? sAch.SnsImage : GameData.Instance.GetGameText("achievement_share_default_image");

		WWW www = new WWW(imageURL);

        while (!www.isDone)
        {
             yield return null;
        }
		LoadingDialog.Instance.EndLoad();
		string caption = GameData.Instance.GetContentText(sAch.SnsTitle);

		string description = BuildFeedDescription(sAch);

		// The post is the title and the description on two lines, sent with the downloaded image.
		string postMsg = caption + "\n" + description;

        SPTwitter.instance.Post(postMsg,www.texture);
    }

	/// <summary>
	/// Counts the {0:s} and {1:s} placeholders in the text. With both, Value1 and Value2 go in as
	/// plain numbers. With one, the argument is the display text of Value1 if it exists, otherwise
	/// of Value2. With none, the text comes back unchanged. For example, a text holding only {0:s},
	/// with Value1 of 10 under a default condition, gets 10 in its place.
	/// </summary>
	private string BuildFeedDescription(S_Achievement sAch)
	{
		string description = GameData.Instance.GetContentText(sAch.SnsDesc);
		int count = description.Contains("{0:s}") ? 1 : 0;
		count += description.Contains("{1:s}") ? 1 : 0;
		
		if (count == 2)
		{
			description = string.Format(description, sAch.Value1.ToString(), sAch.Value2.ToString());
		}else if (count == 1)
		{
			if (sAch.HasValue1)
				description = string.Format(description, GetValueString(sAch.Condition, sAch.Value1));
			else
				description = string.Format(description, GetValueString(sAch.Condition, sAch.Value2));
		}

		return description;
	}
}
