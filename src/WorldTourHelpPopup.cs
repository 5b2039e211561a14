/*
 * Fills the world tour help popup's labels with localized text. Each label array reads keys
 * numbered from 1, so an array's length decides how many keys are read. Open scales the child
 * tweens from 90% and then calls FadeInAnimationFinished. SetDepth offsets child panel depths by
 * the popup's base panel depth.
 */
using UnityEngine;

public class WorldTourHelpPopup : Popup
{
	#region attribute
	[SerializeField]
	private UILabel leftTitleLabel = null;
	[SerializeField]
	private UILabel[] leftGradeLabel = null;

	[SerializeField]
	private UILabel rightTitleLabel = null;
	[SerializeField]
	private UILabel rightRacePointLabel = null;
	[SerializeField]
	private UILabel rightAppealPointLabel = null;
	[SerializeField]
	private UILabel rightPerformancePointLabel = null;

	[SerializeField]
	private UILabel[] topContextLabel = null;
	[SerializeField]
	private UILabel[] bottomContextLabel = null;
	#endregion

	#region member method
	void Start()
	{
		leftTitleLabel.text = GameData.Instance.GetGameText("world_tour_help_left_title");
		// Keys are 1-based: element 0 reads "world_tour_help_left_grade_1", and so on for each
		// element.
		for (int i = 0; i < leftGradeLabel.Length; i++)
			leftGradeLabel[i].text = GameData.Instance.GetGameText("world_tour_help_left_grade_" + (i + 1));

		rightTitleLabel.text = GameData.Instance.GetGameText("world_tour_help_right_title");
		rightRacePointLabel.text = GameData.Instance.GetGameText("world_tour_help_right_race_point");
		rightAppealPointLabel.text = GameData.Instance.GetGameText("world_tour_help_right_appeal_point");
		rightPerformancePointLabel.text = GameData.Instance.GetGameText("world_tour_help_right_performance_point");

		for (int i = 0; i < topContextLabel.Length; i++)
			topContextLabel[i].text = GameData.Instance.GetGameText("world_tour_help_top_context_" + (i + 1));

		for (int i = 0; i < bottomContextLabel.Length; i++)
			bottomContextLabel[i].text = GameData.Instance.GetGameText("world_tour_help_bottom_context_" + (i + 1));
	}

	public override void Open()
	{
		base.Open();

		// Runs after base.Open, so every active TweenScale underneath starts from 0.9 scale.
		TweenScale[] tweens = GetComponentsInChildren<TweenScale>();
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].from = Vector3.one * 0.9f;
		}

		// Called straight after setting the tweens, without waiting for them to play.
		this.FadeInAnimationFinished();
	}

	public void SetDepth()
	{
		// Same depth scheme as the other popups: active child panels, including this one, are
		// raised by the base depth, then this panel is reset to the base.
		int EventListDepth = GetGameObject().GetComponent<UIPanel>().depth;

		// 각 object layer 조정
		UIPanel[] uiPanels = transform.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel uiPanel in uiPanels)
		{
			uiPanel.depth += EventListDepth;
		}

		GetComponent<UIPanel>().depth = EventListDepth;
	}
	#endregion

	#region callback
	void OnClickClose()
	{
		Close(true);
	}
	#endregion
}
