/*
 * Fills a part tooltip from an item record. SetData looks up the part definition through GameData
 * and writes its name, texture, star grade, set marker, signed stat changes, performance score,
 * set effect and equip restriction into the serialized widgets. It does nothing for a null item.
 * The level row is always reset to level 1 with an empty gauge rather than read from the item.
 */
using UnityEngine;

public class TooltipLinkPopup_PartsInfo : MonoBehaviour {
	[SerializeField]
	private UILabel nameLabel;
	
	[SerializeField]
	private UISprite[] starSpriteList;

	[SerializeField]
	private UITexture partTexture;

	[SerializeField]
	private UILabel performanceLabel;

	[SerializeField]
	private UISprite setSprite;
	
	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UILabel maxLabel;

	[SerializeField]
	private UILabel percentageLabel;
	
	[SerializeField]
	private UISprite gaugeSprite;

	[SerializeField]
	private UILabel maxSpeedLabel;
	
	[SerializeField]
	private UILabel maxAccLabel;
	
	[SerializeField]
	private UILabel cornerSpeedLabel;
	
	[SerializeField]
	private UILabel cornerAccLabel;

	[SerializeField]
	private SetEffectViewer setEffectViewer;

	[SerializeField]
	private UILabel restrictLabel;

	[SerializeField]
	private UISprite restrictSprite;

	public void SetData(ItemInfo itemInfo) {
		if(null == itemInfo) {
			return;
		}

		S_Part item = GameData.Instance.GetParts(itemInfo.Itemtype);
		nameLabel.text = GameData.Instance.GetContentText(item.Name);
		
		partTexture.mainTexture = GameData.Instance.GetItemTexture(itemInfo);

		setSprite.enabled = 0 < item.Setid;

		// Every star is hidden first, so showing a lower grade after a higher one leaves no stale
		// stars behind.
		for(int i = 0; i < starSpriteList.Length; i++) {
			starSpriteList[i].enabled = false;
		}
		
		// The grade sets how many stars are shown, so the list must hold at least that many
		// sprites.
		int numStar = item.Grade;
		float gapX = (starSpriteList[0].width + 3);
		Vector3 starStartPos = starSpriteList[0].transform.localPosition;
		// This centres the row around zero. For a width of 20 and a grade of 3, the gap is 23 and
		// the first x is -(23*3)*0.5 + 10 = -24.5, followed by -1.5 and 21.5.
		starStartPos.x = -(gapX * numStar) * 0.5f + starSpriteList[0].width * 0.5f;
		for(int j = 0; j < numStar; j++) {
			starSpriteList[j].enabled = true;
			starSpriteList[j].transform.localPosition = starStartPos;
			starStartPos.x += gapX;
		}

		levelLabel.text = "LV1";
		maxLabel.text = "/" + item.LevelMax.ToString();
		percentageLabel.text = "0%";
		gaugeSprite.fillAmount = 0;

		CarAttributes attribute = item.Attributes;
		int attribMaxSpd = attribute.AttribMaxSpd;
		int attribAcc = attribute.AttribAcc;
		int attribStability = attribute.AttribStability;
		int attribDrift = attribute.AttribDrift;

		// The format "+0;-0" always shows a sign. 5 gives "+5", -3 gives "-3", and 0 falls in the
		// first section and gives "+0".
		maxSpeedLabel.text = attribMaxSpd.ToString("+0;-0");
		maxAccLabel.text = attribAcc.ToString("+0;-0");
		cornerSpeedLabel.text = attribStability.ToString("+0;-0");
		cornerAccLabel.text = attribDrift.ToString("+0;-0");

		Color blueColor = new Color(168.0f/255, 246.0f/255, 17.0f/255, 255.0f/255);
		Color redColor = new Color(234.0f/255, 96.0f/255, 96.0f/255, 255.0f/255);
		
		// Zero and positive values take the first colour and negatives take the second, matching
		// the sign shown in the text.
		maxSpeedLabel.color = (0 <= attribMaxSpd) ? blueColor : redColor;
		maxAccLabel.color = (0 <= attribAcc) ? blueColor : redColor;
		cornerSpeedLabel.color = (0 <= attribStability) ? blueColor : redColor;
		cornerAccLabel.color = (0 <= attribDrift) ? blueColor : redColor;

		performanceLabel.text = CommonFunction.CalculatePerformance(attribute).ToString();

		// The set effect viewer is fed the part's set id only when one exists; otherwise its
		// object is deactivated.
		if(true == item.HasSetid) {
			setEffectViewer.SetData(-1, item.Setid, 3);
		} else {
			setEffectViewer.gameObject.SetActive(false);
		}

		// The part's grade is inserted into the localized restriction template.
		restrictLabel.text = string.Format(GameData.Instance.GetGameText("parts_equip_restriction"), item.Grade);
	}
}
