/// <summary>Familiarity levels (GameData.GetFamiliarityLevel) by what the girl then does.</summary>
public enum GirlFamiliarityLevel
{
	Dance = FAMILIARITY_LV.LV3,
}
