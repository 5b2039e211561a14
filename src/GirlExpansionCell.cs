/*
 * Displays one expansion condition for a girl: whether the player has met it, a progress gauge,
 * the localized condition text and a button that completes it instantly for cash. SetData pairs
 * the static condition with the player's matching progress entry by Critid. OnClickClear asks for
 * confirmation before sending the clear request to the server.
 */
using UnityEngine;

public class GirlExpansionCell : MonoBehaviour
{
	[SerializeField]
	private UISprite backgroundSprite;
	[SerializeField]
	private UISprite clearBackgroundSprite;
	[SerializeField]
	private GameObject clearButton;
	[SerializeField]
	private UISprite completeSprite;

	[SerializeField]
	private UILabel clearCashLabel;

	[SerializeField]
	private UISprite iconSprite;
	[SerializeField]
	private UILabel conditionLabel;
	[SerializeField]
	private UILabel gaugeLabel;
	[SerializeField]
	private UISprite gaugeSprite;

	private MyGirlInfo myGirlInfo = null;
	private S_GirlExpansionCrit sGirlExpansionCrit = null;

	/// <summary>
	/// Set by SetData and read through GetIsCleared; it stays false until SetData runs with both
	/// arguments non-null.
	/// </summary>
	private bool isCleared = false;
	private int clearCash = 0;

	public void SetData(MyGirlInfo _myGirlInfo, S_GirlExpansionCrit _sGirlExpansionCrit)
	{
		this.myGirlInfo = _myGirlInfo;
		this.sGirlExpansionCrit = _sGirlExpansionCrit;

		if(this.myGirlInfo != null && this.sGirlExpansionCrit != null)
		{
			GirlExpansionCritInfo girlExpansionCritInfo = null;
			int girlExpansionCritInfoCount = this.myGirlInfo.GirlExpansionCritInfoCount;
			// Linear search by Critid; if no entry matches, progress counts as 0.
			for(int i = 0; i < girlExpansionCritInfoCount; ++i)
			{
				GirlExpansionCritInfo _girlExpansionCritInfo = this.myGirlInfo.GetGirlExpansionCritInfo(i);
				if(this.sGirlExpansionCrit.Critid == _girlExpansionCritInfo.Critid)
				{
					girlExpansionCritInfo = _girlExpansionCritInfo;
					break;
				}
			}

			int currentValue = 0;
			if(girlExpansionCritInfo != null)
			{
				currentValue = girlExpansionCritInfo.CurrentValue;
			}

			// The condition is met once progress reaches Param1; for example, 5 of 5 is cleared
			// while 4 of 5 is not.
			isCleared = currentValue >= this.sGirlExpansionCrit.Param1;
			if(isCleared == true)
			{
				this.backgroundSprite.enabled = false;
				this.clearBackgroundSprite.enabled = true;
				this.completeSprite.enabled = true;
				clearButton.SetActive(false);
			}
			else
			{
				this.backgroundSprite.enabled = true;
				this.clearBackgroundSprite.enabled = false;
				this.completeSprite.enabled = false;

				// The instant-clear button appears only for an unmet condition whose static data
				// has HasClearCash set and a positive ClearCash.
				if(this.sGirlExpansionCrit.HasClearCash == false || this.sGirlExpansionCrit.ClearCash <= 0)
				{
					clearButton.SetActive(false);
				}
				else
				{
					clearButton.SetActive(true);
				}
			}

			// PIECE: 즉시완료 캐시
			this.clearCash = girlExpansionCritInfo != null ? girlExpansionCritInfo.ClearCash : this.sGirlExpansionCrit.ClearCash;
			// The cost comes from the player's progress entry when one exists and from the static
			// data otherwise; N0 adds group separators, so 12000 shows as 12,000.
			this.clearCashLabel.text = this.clearCash.ToString("N0");

			// PIECE: 아이콘
			this.iconSprite.spriteName = this.sGirlExpansionCrit.IconType;

			// PIECE: 조건텍스트
			string condition = string.Empty;

			switch(this.sGirlExpansionCrit.CritType)
			{
			// Types 6 to 8 refer to an item through Param2: its name plus a particle chosen by
			// HasLastCharacter fills the first slot and Param1 fills the second; if the item is
			// not found, the text stays empty.
			case 6:
			case 7:
			case 8:
				S_GirlItemInfo sItemInfo = GameData.Instance.GetSGirlItemInfo(this.sGirlExpansionCrit.Param2);
				if(sItemInfo != null)
				{
					string sItemName = GameData.Instance.GetContentText(sItemInfo.Name);
					string postposition = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(sItemName) == true ? "internal_text_1" : "internal_text_2");
					condition = string.Format(GameData.Instance.GetContentText("girlExpansionCrit_" + this.sGirlExpansionCrit.CritType), sItemName + postposition, this.sGirlExpansionCrit.Param1);
				}
				break;

			// Other types look up the text key girlExpansionCrit_ followed by the type number,
			// such as girlExpansionCrit_3, and pass Param2 only when HasParam2 is set.
			default:
				if(this.sGirlExpansionCrit.HasParam2 == true)
				{
					condition = string.Format(GameData.Instance.GetContentText("girlExpansionCrit_" + this.sGirlExpansionCrit.CritType), this.sGirlExpansionCrit.Param1, this.sGirlExpansionCrit.Param2);
				}
				else
				{
					condition = string.Format(GameData.Instance.GetContentText("girlExpansionCrit_" + this.sGirlExpansionCrit.CritType), this.sGirlExpansionCrit.Param1);
				}
				break;
			}

			condition = CommonFunction.ReservedWordStringToNormalString(condition, this.myGirlInfo.Girlid);
			this.conditionLabel.text = condition;

			// PIECE: 게이지 텍스트, 게이지
			this.gaugeLabel.text = currentValue + "/" + this.sGirlExpansionCrit.Param1;
			// The fill is capped at 1, so progress 15 against a Param1 of 10 shows a full gauge
			// while the label still reads 15/10.
			this.gaugeSprite.fillAmount = Mathf.Min(1.0f, (float)currentValue / (float)this.sGirlExpansionCrit.Param1);
		}
	}

	public bool GetIsCleared()
	{
		return isCleared;
	}

	private void OnClickClear()
	{
		if(this.myGirlInfo != null && this.sGirlExpansionCrit != null)
		{
			Popup popup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("girl_expansion_crit_confirm"), EnumCost.CASH, this.clearCash, (bool bRet) =>
			{
				if(bRet == true)
				{
					// Sent only after the player confirms. The girl info carries only the girl ID,
					// and the loading dialog is given a 10 second limit with a callback that
					// reports a network timeout.
					Session.Instance.Client.Send(MsgGirlExpansionCritClearReq.CreateBuilder().SetCritid(this.sGirlExpansionCrit.Critid)
					                             .SetGirlInfo(MyGirlInfo.CreateBuilder().SetGirlid(this.myGirlInfo.Girlid).Build()).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, ()=>
					{
						GameData.Instance.NetworkTimeout();
					});
				}
			});
		}
	}
}
