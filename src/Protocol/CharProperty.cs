/// <summary>
/// Holds one named property with an int, a double and a string value side by side. Nothing here
/// says which of the three a given name uses.
/// </summary>
public sealed class CharProperty : PBMessage<CharProperty, CharProperty.Builder>
{
	[PBField(1)] public string PropertyName => Get<string>();
	[PBField(2)] public int Nvalue => Get<int>();
	[PBField(3)] public double Tvalue => Get<double>();
	[PBField(4)] public string Svalue => Get<string>();

	public sealed class Builder : PBBuilder<CharProperty, Builder>
	{
	}
}
