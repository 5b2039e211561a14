/*
 * Shows a timed notice with a message and an icon, with a background sized to fit the text.
 * SetContents fills in the label, icon and layout, and Start records when the notice appeared.
 * Update starts closing once the duration passes or on a click or new touch: it fades alpha to
 * zero over 0.3 seconds, then invokes Close.
 */
using UnityEngine;

public class DateNotice : Popup {
	
	public GameObject noticeObject;
	public UILabel messageLabel;
	public UISprite iconSprite;
	
	private float noticeDuration;
	
	private float startTime;
	private bool noticeClosing= false;
	
	public void SetContents(string message, float duration, Vector3 pos, int iconType) {
		noticeObject.transform.localPosition = pos;
		
		messageLabel.text= message;	
		noticeDuration= duration;
		// An iconType matching no case leaves the sprite name unchanged.
		switch(iconType)
		{
			case (int)EnumDateNoticeIcon.Alert: 
				iconSprite.spriteName= "ico_alert";
				break;
			case (int)EnumDateNoticeIcon.Good:
				iconSprite.spriteName= "ico_good";
				break;
			case (int)EnumDateNoticeIcon.Bad:
				iconSprite.spriteName= "ico_bad";
				break;
		}
		iconSprite.MakePixelPerfect();
		
		messageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		
		var back= noticeObject.transform.FindChild("Background");
		
		if(back != null)
		{
			var backSprite= back.gameObject.GetComponent<UISprite>();
			
			if(backSprite != null)
			{
				var messageWidth= (int)messageLabel.printedSize.x;
				
				// The background is the text width plus 90 of padding, so a 200-wide message gives
				// a 290-wide background.
				var backWidth= messageWidth + 90;
				backSprite.width= backWidth;
				
				// Puts the icon's left edge 13 in from the background's left edge; with width 290
				// and a 30-wide icon, x = -145 + 15 + 13 = -117.
				iconSprite.transform.localPosition = new Vector3((int)(backWidth*-0.5f + iconSprite.width*0.5f + 13), iconSprite.transform.localPosition.y, 0);
					
				// Centres the label just right of the icon: -117 + 15 + 100 = -2 for a 200-wide
				// message.
				messageLabel.transform.localPosition = new Vector3((int)(iconSprite.transform.localPosition.x + iconSprite.width*0.5f + messageWidth*0.5f), messageLabel.transform.localPosition.y, 0);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		startTime= Time.time;
	}
	
	private void CloseNotice()
	{
		noticeClosing= true;
		TweenAlpha tweenAlpha= TweenAlpha.Begin(this.gameObject, 0.3f, 0f);
		// Clearing first leaves Close as the only handler when the fade ends.
		tweenAlpha.onFinished.Clear();
		tweenAlpha.onFinished.Add(new EventDelegate(this, "Close"));
	}
	
	// Update is called once per frame
	void Update () {
		if(!noticeClosing)
		{
			float curTime= Time.time - startTime;
			
			if(curTime >= noticeDuration)
			{
				CloseNotice();
			}
			
			if(Input.GetMouseButtonDown(0))
			{
				CloseNotice();
			}
			else
			{
				for ( int i = 0;  i < Input.touchCount;  ++i ) {
					if ( Input.GetTouch(i).phase == TouchPhase.Began ) {
						CloseNotice();
						break;
					}
				}	
			}
		}
	}
}
