using UnityEngine;

/// <summary>
/// After a lost boss race, suggests making the car stronger; shown at most once a day.
/// </summary>
public class ReinforcePopup : Popup
{
	public void SetPopup()
	{
		// The day of the year it was shown; the map checks it before showing it again.
		PlayerPrefs.SetInt("LastToday", System.DateTime.Now.DayOfYear);
	}

	/// <summary>
	/// Goes to the garage, where cars are upgraded.
	/// </summary>
	private void OnClickGo()
	{
		Close(false);
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
	}

	private void OnClickClose()
	{
		Close(false);
	}
}
