using UnityEngine;

/// <summary>
/// Shows a girl's current mood as an icon; clicking it opens or closes a hint about the mood.
/// A girl in the normal mood (0) shows no button.
/// </summary>
public class EmotionButton : MonoBehaviour
{
	[SerializeField] private UISprite emotionSprite;
	[SerializeField] private GameObject hintObject;
	[SerializeField] private UILabel hintLabel;

	private int girlID = -1;

	public void SetData(int _girlID)
	{
		girlID = _girlID;
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		int emotion = myGirlInfo != null ? myGirlInfo.Emotion : 0;

		gameObject.SetActive(emotion != 0);
		if (hintObject != null)
			hintObject.SetActive(false);
		if (emotion == 0)
			return;

		if (emotionSprite != null)
			emotionSprite.spriteName = "emotion" + emotion;
		// Mood 1 is the peevish one, which takes the passenger bonus away.
		if (hintLabel != null && emotion == 1)
			hintLabel.text = GameData.Instance.GetGameText("peevish_condition");
	}

	public void SetHintPos(Vector3 pos)
	{
		if (hintObject != null)
			hintObject.transform.localPosition = pos;
	}

	private void OnClick()
	{
		if (hintObject != null)
			hintObject.SetActive(!hintObject.activeSelf);
	}
}
