/// <summary>
/// Holds one colour preset. It starts with UI diffuse and minor colours. Next comes a first set of
/// diffuse, minor, reflection, fresnel, rim light, spec and tone values. A second set at field
/// numbers 14 to 24 mirrors the first field for field. ColorType, Table and Index close the preset.
/// Colours are ints and shading values are floats. S_Car has ColorTable, ColorType and ColorIndex
/// fields of matching types, though no code here looks up a preset from a car. Its Builder adds no
/// setters.
/// </summary>
public sealed class S_Color : PBMessage<S_Color, S_Color.Builder>
{
	[PBField(1)] public int UIDiffuse => Get<int>();
	[PBField(2)] public int UIMinor => Get<int>();
	[PBField(3)] public float ReflectionIntensity => Get<float>();
	[PBField(4)] public int Diffuse => Get<int>();
	[PBField(5)] public int Minor => Get<int>();
	[PBField(6)] public float ReflectionFresnelPower => Get<float>();
	[PBField(7)] public float ReflectionFresnelMin => Get<float>();
	[PBField(8)] public float RimLightIntensity => Get<float>();
	[PBField(9)] public float RimLightPower => Get<float>();
	[PBField(10)] public float SpecIntensity => Get<float>();
	[PBField(11)] public float SpecPower => Get<float>();
	[PBField(12)] public float ToneExponent => Get<float>();
	[PBField(13)] public float ToneBrightness => Get<float>();
	[PBField(14)] public int SecondDiffuse => Get<int>();
	[PBField(15)] public int SecondMinor => Get<int>();
	[PBField(16)] public float SecondReflectionIntensity => Get<float>();
	[PBField(17)] public float SecondReflectionFresnelPower => Get<float>();
	[PBField(18)] public float SecondReflectionFresnelMin => Get<float>();
	[PBField(19)] public float SecondRimLightIntensity => Get<float>();
	[PBField(20)] public float SecondRimLightPower => Get<float>();
	[PBField(21)] public float SecondSpecIntensity => Get<float>();
	[PBField(22)] public float SecondSpecPower => Get<float>();
	[PBField(23)] public float SecondToneExponent => Get<float>();
	[PBField(24)] public float SecondToneBrightness => Get<float>();
	[PBField(25)] public int ColorType => Get<int>();
	[PBField(26)] public string Table => Get<string>();
	[PBField(27)] public int Index => Get<int>();

	public sealed class Builder : PBBuilder<S_Color, Builder>
	{
	}
}
