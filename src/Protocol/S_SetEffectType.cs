/// <summary>
/// Read-only record of four float attributes, AttribAcc through AttribStability, keyed by an int
/// Id; its Builder declares no setters of its own.
/// </summary>
public sealed class S_SetEffectType : PBMessage<S_SetEffectType, S_SetEffectType.Builder>
{
	[PBField(1)] public float AttribAcc => Get<float>();
	[PBField(2)] public float AttribDrift => Get<float>();
	[PBField(3)] public float AttribMaxSpd => Get<float>();
	[PBField(4)] public float AttribStability => Get<float>();
	[PBField(5)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<S_SetEffectType, Builder>
	{
	}
}
