/// <summary>
/// Read-only record pairing a CarEffect with four int values and an Id; each property reads its own
/// field through Get, and the Builder declares no setters.
/// </summary>
public sealed class S_SetEffect : PBMessage<S_SetEffect, S_SetEffect.Builder>
{
	[PBField(1)] public CarEffect CarEffect => Get<CarEffect>();
	[PBField(2)] public int CarEffectValue2 => Get<int>();
	[PBField(3)] public int SetEffectValue2 => Get<int>();
	[PBField(4)] public int SetEffectValue3 => Get<int>();
	[PBField(5)] public int SetEffectValue4 => Get<int>();
	[PBField(6)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<S_SetEffect, Builder>
	{
	}
}
