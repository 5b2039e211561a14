/*
 * Defines one girl in static data. It covers rarity, names, attributes, skills, assigned vehicle
 * and effect, five present entries and profile text. It also holds expansion criteria sets, a
 * touch action and familiarity sections. Only the expansion criteria sets have count and index
 * helpers. BiasIcon, AssignedVehicle, GirlTouchAction, HeightValue, BiasName and Birthday have Has
 * companions. Its Builder adds no setters.
 */
using System.Collections.Generic;

public sealed class S_GirlInfo : PBMessage<S_GirlInfo, S_GirlInfo.Builder>
{
	[PBField(1)] public int Rarity => Get<int>();
	[PBField(2)] public int BiasIcon => Get<int>();
	public bool HasBiasIcon => Has();
	[PBField(3)] public string Name => Get<string>();
	[PBField(4)] public int AttrType => Get<int>();
	[PBField(5)] public int Skills => Get<int>();
	[PBField(6)] public int SkillFactor => Get<int>();
	[PBField(7)] public int AssignedVehicle => Get<int>();
	public bool HasAssignedVehicle => Has();
	[PBField(8)] public int AssignedEffect => Get<int>();
	/// <summary>
	/// The five present slots interleave name and icon strings, so slot n sits at fields 2n+7 and
	/// 2n+8. For example, slot 3 is PresentName3 at field 13 and PresentIcon3 at field 14.
	/// </summary>
	[PBField(9)] public string PresentName1 => Get<string>();
	[PBField(10)] public string PresentIcon1 => Get<string>();
	[PBField(11)] public string PresentName2 => Get<string>();
	[PBField(12)] public string PresentIcon2 => Get<string>();
	[PBField(13)] public string PresentName3 => Get<string>();
	[PBField(14)] public string PresentIcon3 => Get<string>();
	[PBField(15)] public string PresentName4 => Get<string>();
	[PBField(16)] public string PresentIcon4 => Get<string>();
	[PBField(17)] public string PresentName5 => Get<string>();
	[PBField(18)] public string PresentIcon5 => Get<string>();
	[PBField(19)] public string Age => Get<string>();
	[PBField(20)] public string Occupation => Get<string>();
	[PBField(21)] public int Id => Get<int>();
	[PBField(22)] public int SpecialDate => Get<int>();
	[PBField(23)] public IList<S_GirlExpansionCritSet> SGirlExpansionCritSetList => Get<IList<S_GirlExpansionCritSet>>();
	public int SGirlExpansionCritSetCount => SGirlExpansionCritSetList.Count;
	public S_GirlExpansionCritSet GetSGirlExpansionCritSet(int i) => SGirlExpansionCritSetList[i];
	[PBField(24)] public string Appellation => Get<string>();
	[PBField(25)] public int AttrBias => Get<int>();
	/// <summary>
	/// Attr0 to Attr3 are four separate floats at fields 26 to 29, while AttrType and AttrBias
	/// above are ints.
	/// </summary>
	[PBField(26)] public float Attr0 => Get<float>();
	[PBField(27)] public float Attr1 => Get<float>();
	[PBField(28)] public float Attr2 => Get<float>();
	[PBField(29)] public float Attr3 => Get<float>();
	[PBField(30)] public GirlTouchAction GirlTouchAction => Get<GirlTouchAction>();
	public bool HasGirlTouchAction => Has();
	/// <summary>
	/// Height appears twice: HeightValue as a float with a Has companion, and Height as a string.
	/// Nothing here keeps the two in step.
	/// </summary>
	[PBField(31)] public float HeightValue => Get<float>();
	public bool HasHeightValue => Has();
	[PBField(32)] public string Height => Get<string>();
	[PBField(33)] public int MainPage => Get<int>();
	[PBField(34)] public string Weight => Get<string>();
	[PBField(35)] public string BodyShapes => Get<string>();
	[PBField(36)] public string BiasName => Get<string>();
	public bool HasBiasName => Has();
	[PBField(37)] public int FamiliaritySection1 => Get<int>();
	[PBField(38)] public int FamiliaritySection2 => Get<int>();
	[PBField(39)] public int FamiliaritySection3 => Get<int>();
	[PBField(40)] public string Birthday => Get<string>();
	public bool HasBirthday => Has();
	[PBField(41)] public string Desc => Get<string>();

	public sealed class Builder : PBBuilder<S_GirlInfo, Builder>
	{
	}
}
