/*
 * Shows one owned girl as a selectable cell in a gift-recipient list and reports her ID through a
 * callback when she is chosen. SetData fills the name, stars, bias icon, heart gauge and emotion
 * sprite from GameData lookups and stores the callback. SetGirlTexture is called later, once an
 * image has arrived. The getters feed the list's sorting: performance and grade return
 * int.MaxValue for a no-passenger cell, which places such cells first in a descending sort.
 * Selecting a girl either goes through at once or waits for a confirmation popup, then clears the
 * texture, closes all popups and invokes the callback.
 */
using UnityEngine;

public class GiftGirlCell : MonoBehaviour 
{
	#region SERIALIZABLE VARIABLES
	[SerializeField] UILabel girlNameLabel;
	[SerializeField] UISprite familiarityBGSprite;
	[SerializeField] UILabel familiarityLabel;
	[SerializeField] UISprite girlBGSprite;
	[SerializeField] UITexture girlTexture;
	[SerializeField] StarBar gradeBar;
	[SerializeField] UISprite emotionSprite;
	[SerializeField] UILabel noticeLabel;
	[SerializeField] GameObject selectButton;
	[SerializeField] HeartGauge heartGaugeObject;
	[SerializeField] UISprite biasIcon;
	#endregion

	public GameObject target;
	public string functionName;
	System.Action<int> iCallback;

	/// <summary>
	/// Stays -1 until SetData runs; every getter and the click handler look data up by this ID, so
	/// SetData must come first.
	/// </summary>
	int girlID = -1;
	/// <summary>
	/// When true, the performance and grade getters return int.MaxValue instead of real values.
	/// </summary>
	bool isNoPassengerCell = false;

	void Start()
	{
	}

	public string GetGirlName()
	{
		return girlNameLabel.text;
	}

	public int GetCellGirlID()
	{
		return girlID;
	}

	public float GetBonusPercentage()
	{
		// Familiarity level is raised to at least 2 before the bonus is fetched, so level 0 or 1
		// is scored as level 2, while level 3 stays 3.
		CarAttributes passengerBonus = GameData.Instance.GetPassengerBonus(girlID, Mathf.Max(2, GameData.Instance.GetFamiliarityLevel(girlID)), 1);
		return CommonFunction.CalculatePerformance(passengerBonus);
	}

	public int GetGirlPerformance()
	{
		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		CarAttributes itemBonus = GameData.Instance.GetItemBonus(girlID);
		CarAttributes passengerBonus = GameData.Instance.GetPassengerBonus(girlInfo.Girlid, GameData.Instance.user.UserInfo.Currentcar);
		// Adds the item bonus to the passenger bonus with the user's current car, each first
		// reduced to a single performance number.
		int result = CommonFunction.CalculatePerformance(itemBonus) + CommonFunction.CalculatePerformance(passengerBonus);
		return isNoPassengerCell ? int.MaxValue : result;
	}

	public int GetGirlGrade()
	{
		return isNoPassengerCell ? int.MaxValue : GameData.Instance.GetSGirlInfo(girlID).Rarity;
	}

	public bool GetIsNoPassengerCell()
	{
		return isNoPassengerCell;
	}

	/// <summary>
	/// mapIndex picks the background sprite, e.g. 1 gives selectgirl_city1. Call once per cell
	/// before the getters or a click are used.
	/// </summary>
	public void SetData(int _girlID, int mapIndex, System.Action<int> _iCallback)
	{
		girlID = _girlID;

		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
		CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		S_Car sCar = GameData.Instance.GetCarType(carInfo.Cartype);

		if (sGirlInfo.HasBiasIcon)
		{
			biasIcon.enabled = true;
			// Sprite name is built from the girl's value, e.g. a value of 3 gives biasicon_3.
			biasIcon.spriteName = string.Format("biasicon_{0}", sGirlInfo.BiasIcon);
		}

		heartGaugeObject.SetFamiliarity(girlID, girlInfo.Familiarity);

		int familiarityLevel = GameData.Instance.GetFamiliarityLevel(girlID);
		girlNameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);
		girlBGSprite.spriteName = "selectgirl_city" + mapIndex.ToString();
		gradeBar.SetNumStar(sGirlInfo.Rarity);
		// NORMAL and SAD hide the emotion sprite, while CHEER and EXTREME_CHEER show emotion1 and
		// emotion2; any other value leaves the sprite unchanged.
		switch ((EnumEmotion)girlInfo.Emotion)
		{
		case EnumEmotion.NORMAL:
		case EnumEmotion.SAD:
			emotionSprite.enabled = false;
			break;
		case EnumEmotion.CHEER:
			emotionSprite.enabled = true;
			emotionSprite.spriteName = "emotion1";
			break;
		case EnumEmotion.EXTREME_CHEER:
			emotionSprite.enabled = true;
			emotionSprite.spriteName = "emotion2";
			break;
		}

		this.iCallback = _iCallback;
	}

	public void SetGirlTexture(Texture texture)
	{
		girlTexture.enabled = true;
		girlTexture.mainTexture = texture;
	}

	/// <summary>
	/// Girls below familiarity level 4 with rarity above 1 are handed over at once. Every other
	/// girl needs OK on the confirmation popup, and Cancel does nothing.
	/// </summary>
	void OnClickSelect()
	{
		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);

		//0829 패밀리어리티 레벨4 미만 && 등급이 1 초과일때		
		if(GameData.Instance.GetFamiliarityLevel(girlInfo.Girlid) < (int)FAMILIARITY_LV.LV4 
		   && girlInfo.Rarity > 1)
		{
			// The texture reference is dropped before the popups close and the callback runs.
			ReleaseData();
			
			PopupManager.GetInstance().CloseAllPopup();
			
			this.iCallback(girlID);
		}
		else
		{
			PopupManager.GetInstance().AddTwoButtonCommonMPopup(
				TwoButtonCommonPopup.TITLE_TYPE.ICON,
				"ico_alert",
				GameData.Instance.GetGameText("poor_guy_but_rich"),
				GameData.Instance.GetGameText("popup_common_ok"),
				GameData.Instance.GetGameText("popup_common_cancel"),
				delegate(bool b) 
				{
					if(b)
					{
						ReleaseData();
						
						PopupManager.GetInstance().CloseAllPopup();
						
						this.iCallback(girlID);
					}
				});
		}
	}

	/// <summary>
	/// Drops the cell's reference to its downloaded texture; OnDestroy does the same when the cell
	/// is destroyed.
	/// </summary>
	void ReleaseData()
	{
		girlTexture.mainTexture = null;
	}

	void OnDestroy()
	{
		girlTexture.mainTexture = null;
	}
}
