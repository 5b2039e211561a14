using UnityEngine;

public class ExGiftToGirlPopup : Popup
{
	private bool isCloseButtonClicked;

	// 선물 이름 라벨
	[SerializeField] private UILabel giftNameLabel;

	// 호감도 게이지 오브젝트
	[SerializeField] private HeartGauge heartGauge;

	// 선물 아이콘 오브젝트
	private UITexture giftIconTexture;

	// 팝업 닫기 버튼을 눌렀는지 여부를 반환하는 메서드
	public bool GetIsCloseButtonClicked()
	{
		return this.isCloseButtonClicked;
	}

	private void Awake()
	{
		this.giftIconTexture = GetComponentInChildren<UITexture>();
	}

	// 팝업을 세팅해주는 메서드
	public void SetPopup(int girlID, long presentID, int presentCount, int startFamiliarity, int endFamiliarity)
	{
		// The fixed depth of 3999 keeps this panel drawn above other UI panels that use lower
		// depths.
		GetComponent<UIPanel>().depth = 3999;
		this.useDamping = false;
		this.isCloseButtonClicked = false;
		S_Item itemType = GameData.Instance.GetItemType((int)presentID);
		ItemInfo itemInfo = GameData.Instance.GetItemInfo((int)presentID);

		// 선물 아이콘 세팅
		this.giftIconTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlItemIcon/" + itemType.ItemIcon) as Texture;

		// 선물 이름 세팅
		this.giftNameLabel.text = GameData.Instance.GetContentText(itemType.Name);

		// 호감도 게이지 세팅
		this.heartGauge.SetFamiliarityWithAnimation(1.0f, girlID, startFamiliarity, endFamiliarity);
	}

	// 백 버튼을 눌렀을 때
	public override void OnClickBackButton()
	{
		OnClickClose();
	}

	// 팝업 닫기
	public override void Close(bool byScript = true)
	{
		base.Close(byScript);
		// The icon object is destroyed before UnloadUnusedAssets so the loaded gift texture has no
		// remaining reference and can be released.
		DestroyTexture();
		
		Resources.UnloadUnusedAssets();
		this.isCloseButtonClicked = true;
	}

	// 닫기 버튼을 눌렀을 때
	private void OnClickClose()
	{
		// Both this path and Close call DestroyTexture, and the second call only resets the field
		// because it is already null.
		DestroyTexture();
		this.isCloseButtonClicked = true;
		Close(false);
	}

	// 텍스쳐 파괴
	private void DestroyTexture()
	{
		if (this.giftIconTexture != null)
		{
			Destroy(this.giftIconTexture.gameObject);
		}
		this.giftIconTexture = null;
	}
}
