/*
 * Shows a name and description tooltip beside an item icon, with an arrow pointing at the icon.
 * Awake finds the child objects and takes the first two sprites and the first two labels in
 * hierarchy order as arrow, frame, name and description. SetData moves the popup under the icon's
 * parent, places it on the icon, fills the text and calls SetPosition. SetPosition puts the
 * content box on one side of the icon according to the RectType flags.
 */
using UnityEngine;

public class GiftItemDescPopup : Popup
{
	/// <summary>
	/// Bit flags: DIR is the low bit and picks the side, while TOP or BOTTOM picks the vertical
	/// offset. MIDDLE is not tested here.
	/// </summary>
	public enum RectType
	{
		DIR = 0x0001,
		TOP = 0x0002,
		MIDDLE = 0x0004,
		BOTTOM = 0x0008
	};

	GameObject contentsObject;
	GameObject panelChild;
	UISprite arrowSprite;
	UISprite itemFrame;
	UILabel nameLabel;
	UILabel descLabel;

	string nameText;
	string descText;

	/// <summary>
	/// Default is TOP with DIR set, the value 3.
	/// </summary>
	RectType recType = (RectType)((int)RectType.TOP | (int)RectType.DIR);

	int iconWidth;
	int iconHeight;

	void Awake()
	{
		panelChild = transform.FindChild("PanelChild").gameObject;
		contentsObject = panelChild.transform.FindChild("ContentsObject").gameObject;
		UISprite[] uiSprites = GetComponentsInChildren<UISprite>();
		arrowSprite = uiSprites[0];
		itemFrame = uiSprites[1];

		UILabel[] uiLabels = contentsObject.GetComponentsInChildren<UILabel>();
		nameLabel = uiLabels[0];
		descLabel = uiLabels[1];
	}

	void Start()
	{
	}

    void Update()
    {
    }

	public void SetData(RectType _recType, Transform _iconTrans, string _nameText, string _descText, int _width, int _height)
	{
		recType = _recType;

		iconWidth = _width;
		iconHeight = _height;

		transform.parent = _iconTrans.parent;
		panelChild.transform.position = _iconTrans.position;

		nameLabel.text = GameData.Instance.GetContentText(_nameText);
		descLabel.text = GameData.Instance.GetContentText(_descText);

		SetPosition(_iconTrans);
	}

	public void SetDepth()
	{
		int originDepth = GetGameObject().GetComponent<UIPanel>().depth;

		UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel each in panels)
		{
			each.depth += originDepth;
		}

		// Unlike the list popup, the root ends 20 above its original depth, which places it above
		// the others.
		this.GetComponent<UIPanel>().depth = originDepth + 20;
	}

	public void ShowDesc(bool isShow)
	{
	}

	void SetPosition(Transform _localPos)
	{
		// An even value means DIR is clear: the box moves 288 to the right and the arrow turns -90
		// degrees. With DIR set, it moves 288 to the left and turns 90. E.g. TOP|DIR = 3 is odd,
		// so the box goes left, and TOP then gives y = -95.
		if((int)recType % 2 == 0)
		{
			Vector3 pos = contentsObject.transform.localPosition;
			pos.x += 288.0f;
			arrowSprite.transform.localPosition = new Vector3(85f, 0, 0);
			arrowSprite.transform.Rotate(0f, 0f, -90f);
			
			if(((int)recType & (int)RectType.TOP) > 0)
			{
				pos.y = -95.0f;
			}
			else if(((int)recType & (int)RectType.BOTTOM) > 0)
			{
				pos.y = 75.0f;
			}
			
			contentsObject.transform.localPosition = pos;
		}
		else
		{
			Vector3 pos = contentsObject.transform.localPosition;
			pos.x -= 288.0f;
			arrowSprite.transform.localPosition = new Vector3 (-85.0f, 0, 0);
			arrowSprite.transform.Rotate(0, 0, 90);
			// Subtracting DIR leaves only the vertical flags, e.g. 3 becomes 2.
			recType = recType - (int)RectType.DIR;
			
			if(((int)recType & (int)RectType.TOP) > 0)
			{
				pos.y = -95.0f;
			}
			else if(((int)recType & (int)RectType.BOTTOM) > 0)
			{
				pos.y = 75.0f;
			}
			
			contentsObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Also removes the popup from the manager's list, which OnClickExit does not do.
	/// </summary>
	public void CloseDesc()
	{
		Close(false);
		PopupManager.GetInstance().RemovePopup(this);
	}

	void OnClickExit()
	{
		Close(false);
	}
}
