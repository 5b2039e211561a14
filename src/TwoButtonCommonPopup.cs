/*
 * Generic two-button confirmation popup. SetData picks one of four title styles, fills the message
 * and button texts, and stores a callback. OK reports true, while Cancel and the back button
 * report false, and each of them then closes the popup. SetDepth shifts the child panel depths by
 * the popup's own panel depth.
 */
using UnityEngine;

public class TwoButtonCommonPopup : Popup {

	public enum TITLE_TYPE{
		NONE = 0,
		TEXT,
		ICON,
		STAR_BAR
	};

	private System.Action<bool> callback;

	[SerializeField]
	private GameObject contentsObject;

	[SerializeField]
	private UISprite iconSprite;
	
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel messageLabel;

	[SerializeField]
	private UILabel okButtonLabel;

	[SerializeField]
	private UILabel cancelButtonLabel;

	[SerializeField]
	private StarBar starBar;

	public void SetDepth()
	{
		// GetComponentsInChildren also returns this object's own panel, so its depth is offset as
		// well. The final line restores it: a parent at depth 10 with a child at 2 ends with the
		// child at 12 and the parent at 10.
		int parantDepth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] childDepth = transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel child in childDepth)
			child.depth += parantDepth;

		this.GetComponent<UIPanel>().depth = parantDepth;
	}

	/// <summary>
	/// The meaning of title depends on type: label text, a sprite name, or a star count. The star
	/// count goes through int.Parse, which throws on non-numeric text.
	/// </summary>
	public void SetData(TITLE_TYPE type, string title, string message, string ok, string cancel, System.Action<bool> _callback){
		switch(type){
		case TITLE_TYPE.NONE:
			this.titleLabel.gameObject.SetActive(false);		
			this.iconSprite.gameObject.SetActive(false);
			this.starBar.gameObject.SetActive(false);
			break;
		case TITLE_TYPE.TEXT :
			this.iconSprite.gameObject.SetActive(false);
			this.titleLabel.text = title;
			this.starBar.gameObject.SetActive(false);
			break;
		case TITLE_TYPE.ICON :
			this.titleLabel.gameObject.SetActive(false);
			this.iconSprite.spriteName = title;
			this.starBar.gameObject.SetActive(false);
			break;
		case TITLE_TYPE.STAR_BAR :
			this.titleLabel.gameObject.SetActive(false);
			this.iconSprite.gameObject.SetActive(false);
			this.starBar.gameObject.SetActive(true);
			this.starBar.SetNumStar(int.Parse(title));
			break;
		}


		this.messageLabel.text = message;
		this.okButtonLabel.text = ok;
		this.cancelButtonLabel.text = cancel;
		// The stored callback is invoked at most once per button press, and a null callback is
		// simply skipped.
		this.callback = _callback;
	}

	public void SetPostion(Vector3 pos){
		contentsObject.gameObject.transform.localPosition = pos;
	}

	private void OnClickOk(){
		if(null != this.callback){
			this.callback(true);
		}

		Close(true);
	}

	private void OnClickCancel(){
		if(null != this.callback){
			this.callback(false);
		}
		Close(true);
	}

	/// <summary>
	/// Back reports false just like Cancel, but passes false to Close instead of true.
	/// </summary>
	public override void OnClickBackButton() {
		if(null != this.callback){
			this.callback(false);
		}
		Close(false);
	}
}
