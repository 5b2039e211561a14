/// <summary>States of a race of a zone (RaceInfo.State).</summary>
public enum RS_RACE_STATE
{
	/// <summary>Shown on the map but not open yet.</summary>
	RSRACE_ST_COMING_SOON = 13,
}
