/// <summary>
/// Holds four float bonuses, each paired with a Has member for presence. The Builder declares no
/// setters.
/// </summary>
public sealed class ChanceupBonus : PBMessage<ChanceupBonus, ChanceupBonus.Builder>
{
	[PBField(1)] public float PartsGradeBonus => Get<float>();
	public bool HasPartsGradeBonus => Has();
	[PBField(2)] public float CarLevelBonus => Get<float>();
	public bool HasCarLevelBonus => Has();
	[PBField(3)] public float PartsOptionBonus => Get<float>();
	public bool HasPartsOptionBonus => Has();
	[PBField(4)] public float MechenicBonus => Get<float>();
	public bool HasMechenicBonus => Has();

	public sealed class Builder : PBBuilder<ChanceupBonus, Builder>
	{
	}
}
