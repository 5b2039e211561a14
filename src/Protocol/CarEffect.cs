/// <summary>
/// Holds one effect entry: EId, EType and ESet ints, an optional nested CarAttributes checked
/// through HasEAttr, and an ECarEffectId. CarInfo keeps a list of these.
/// </summary>
public sealed class CarEffect : PBMessage<CarEffect, CarEffect.Builder>
{
	[PBField(1)] public int EId => Get<int>();
	[PBField(2)] public int EType => Get<int>();
	[PBField(3)] public int ESet => Get<int>();
	[PBField(4)] public CarAttributes EAttr => Get<CarAttributes>();
	public bool HasEAttr => Has();
	[PBField(5)] public int ECarEffectId => Get<int>();

	public sealed class Builder : PBBuilder<CarEffect, Builder>
	{
	}
}
