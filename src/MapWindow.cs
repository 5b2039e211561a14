/*
 * Shows a track's minimap with start and end markers, its length and drift share, and three rows
 * of texts picked from the track's attributes. Start fills the fixed captions and hides the
 * markers. SetMapInfo renders the minimap, places the markers, writes the numbers and then fills
 * the text rows through SetMapDetailWindow. The two click handlers show and hide the detail panel
 * through ShowMapDetailWindow.
 */
using UnityEngine;

public class MapWindow : MonoBehaviour
{
	[SerializeField] private UISprite mapStartSprite;
	[SerializeField] private UISprite mapEndSprite;
	[SerializeField] private UITexture mapTexture;
	[SerializeField] private UISprite mapDetailButtonSprite;
	[SerializeField] private UILabel totalLengthTagLabel;
	[SerializeField] private UILabel driftPercentTagLabel;
	[SerializeField] private UILabel mapDescTagLabel;
	[SerializeField] private UILabel totalLengthLabel;
	[SerializeField] private UILabel driftPercentLabel;
	[SerializeField] private UILabel mapDesc1Label;
	[SerializeField] private UILabel mapDesc2Label;
	[SerializeField] private UILabel mapDesc3Label;
	[SerializeField] private GameObject mapDetailObject;
	[SerializeField] private UILabel trackDescTagLabel;
	[SerializeField] private UILabel trackAttrTagLabel;
	[SerializeField] private UILabel trackDesc1Label;
	[SerializeField] private UILabel trackDesc2Label;
	[SerializeField] private UILabel trackDesc3Label;
	[SerializeField] private UILabel trackAttr1Label;
	[SerializeField] private UILabel trackAttr2Label;
	[SerializeField] private UILabel trackAttr3Label;

	void Start()
	{
		// set text
		totalLengthTagLabel.text = GameData.Instance.GetGameText("map_window_total_length");
		driftPercentTagLabel.text = GameData.Instance.GetGameText("map_window_drift_percent");
		mapDescTagLabel.text = GameData.Instance.GetGameText("map_window_map_desc");
		trackDescTagLabel.text = GameData.Instance.GetGameText("map_window_track_desc");
		trackAttrTagLabel.text = GameData.Instance.GetGameText("map_window_track_attr");

		// minimap init
		mapStartSprite.enabled = false; 
		mapEndSprite.enabled = false;
	}

	public void SetMapInfo(TrackInfo trackInfo)
	{
		Vector2 start, end;
		// A new TrackData is built from trackInfo on each call. The renderer draws it into a
		// texture the size of the widget on a transparent background and returns the start and end
		// points through start and end.
		TrackData trackData = ScriptableObject.CreateInstance<TrackData>();
		trackData.Set(trackInfo);
		mapTexture.mainTexture = TrackMinimapRenderer.Instance.GetRenderTexture(trackData, mapTexture.width, mapTexture.height, Color.clear, out start, out end);
		mapTexture.color = Color.white;

		// 이동량 0을 방지하기 위해
		if (!float.IsNaN(start.x) && !float.IsNaN(start.y))
		{
			// Reached only when start is a real point. Otherwise the markers keep their earlier
			// state, which is hidden if nothing has enabled them since Start.
			mapStartSprite.enabled = true;
			mapEndSprite.enabled = true;
			// Points are scaled by half the widget size around its local origin. With a 200-wide
			// texture, a start.x of 0.5 puts the marker 50 units to the right, and 1 puts it 100
			// units away.
			mapStartSprite.transform.localPosition = new Vector3(start.x * mapTexture.width * 0.5f, start.y * mapTexture.height * 0.5f, 0);
			mapEndSprite.transform.localPosition = new Vector3(end.x * mapTexture.width * 0.5f, end.y * mapTexture.height * 0.5f, 0);
		}
		// TotalLength is divided by 1000 for the Km label, so 1250 shows as 1.25 Km. DriftRate is
		// a fraction, so 0.35 shows as 35.0%.
		float totalLength = trackInfo.Attrs.TotalLength;
		float driftPercent = trackInfo.Attrs.DriftRate * 100;
		totalLengthLabel.text = (totalLength / 1000.0f).ToString("F2") + " Km";
		driftPercentLabel.text = driftPercent.ToString("F1") + "%";
		SetMapDetailWindow(trackInfo);
	}

	/// <summary>
	/// Fills three rows, each written to a map description label and to a matching track
	/// description and attribute label. Row 1 comes from DriftRate, row 2 from TotalLength and row
	/// 3 from the drift corner count.
	/// </summary>
	private void SetMapDetailWindow(TrackInfo trackInfo)
	{
		bool isMapDesc2Empty = false;
		// A rate of 0.4 and above is long and a rate above 0.3 is normal. A rate of exactly 0.3
		// falls to short.
		if (trackInfo.Attrs.DriftRate >= 0.4f)
		{
			mapDesc1Label.text = GameData.Instance.GetGameText("track_desc_long_drift");
			trackDesc1Label.text = GameData.Instance.GetGameText("track_desc_long_drift");
			trackAttr1Label.text = GameData.Instance.GetGameText("track_attr_long_drift");
		}
		else if (trackInfo.Attrs.DriftRate > 0.3f)
		{
			mapDesc1Label.text = GameData.Instance.GetGameText("track_desc_normal_drift");
			trackDesc1Label.text = GameData.Instance.GetGameText("track_desc_normal_drift");
			trackAttr1Label.text = GameData.Instance.GetGameText("track_attr_normal_drift");
		}
		else
		{
			mapDesc1Label.text = GameData.Instance.GetGameText("track_desc_short_drift");
			trackDesc1Label.text = GameData.Instance.GetGameText("track_desc_short_drift");
			trackAttr1Label.text = GameData.Instance.GetGameText("track_attr_short_drift");
		}

		// A length of 1300 or more is long and 1000 or less is short. Anything in between leaves
		// row 2 unwritten and flags it, so the corner text moves up into it.
		if (trackInfo.Attrs.TotalLength >= 1300)
		{
			mapDesc2Label.text = GameData.Instance.GetGameText("track_desc_long_distance");
			trackDesc2Label.text = GameData.Instance.GetGameText("track_desc_long_distance");
			trackAttr2Label.text = GameData.Instance.GetGameText("track_attr_long_distance");
		}
		else if (trackInfo.Attrs.TotalLength <= 1000)
		{
			mapDesc2Label.text = GameData.Instance.GetGameText("track_desc_short_distance");
			trackDesc2Label.text = GameData.Instance.GetGameText("track_desc_short_distance");
			trackAttr2Label.text = GameData.Instance.GetGameText("track_attr_short_distance");
		}
		else
			isMapDesc2Empty = true;

		// The corner text goes to row 3 by default. When row 2 is free, row 3 is cleared and row
		// 2's labels are used instead, so no gap is left between rows.
		UILabel mapDescLabel = mapDesc3Label;
		UILabel trackDescLabel = trackDesc3Label;
		UILabel trackAttrLabel = trackAttr3Label;

		// 이거.. 무식한 코딩. ㅜㅜ
		if (isMapDesc2Empty)
		{
			trackDescLabel = trackDesc2Label;
			trackAttrLabel = trackAttr2Label;
			mapDescLabel = mapDesc2Label;

			mapDesc3Label.text = string.Empty;
			trackDesc3Label.text = string.Empty;
			trackAttr3Label.text = string.Empty;
		}

		// Integer division counts two DriftInfo entries per corner, so 13 entries give 6 corners.
		// A count of 5 or 6 blanks the target row, which with a mid length leaves rows 2 and 3
		// both empty.
		int driftCornerCount = trackInfo.DriftInfoCount / 2;
		if (driftCornerCount >= 7)
		{
			mapDescLabel.text = GameData.Instance.GetGameText("track_desc_many_drift");
			trackDescLabel.text = GameData.Instance.GetGameText("track_desc_many_drift");
			trackAttrLabel.text = GameData.Instance.GetGameText("track_attr_many_drift");
		}
		else if (driftCornerCount <= 4)
		{
			mapDescLabel.text = GameData.Instance.GetGameText("track_desc_few_drift");
			trackDescLabel.text = GameData.Instance.GetGameText("track_desc_few_drift");
			trackAttrLabel.text = GameData.Instance.GetGameText("track_attr_few_drift");
		}
		else
		{
			mapDescLabel.text = string.Empty;
			trackDescLabel.text = string.Empty;
			trackAttrLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// The button sprite is flipped horizontally only while the panel is hidden.
	/// </summary>
	void ShowMapDetailWindow(bool isShow)
	{
		mapDetailObject.SetActive(isShow);
		mapDetailButtonSprite.flip = (isShow == false) ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
	}

	void OnClickMapDetail()
	{
		ShowMapDetailWindow(!mapDetailObject.activeSelf);
	}

	void OnClickMapDetailWindowClose()
	{
		ShowMapDetailWindow(false);
	}
}
