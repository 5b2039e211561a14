/*
 * Named entry with a repeated list of doubles, read by index through GetValue, and an optional
 * Text with a presence test; the Builder sets only Name and Text.
 */
using System.Collections.Generic;

/// <summary>One tunable constant of VConstTable: numbers, or a text.</summary>
public sealed class VConst : PBMessage<VConst, VConst.Builder>
{
	[PBField(1)] public string Name => Get<string>();
	[PBField(2)] public IList<double> ValueList => Get<IList<double>>();
	public int ValueCount => ValueList.Count;
	public double GetValue(int i) => ValueList[i];
	[PBField(3)] public string Text => Get<string>();
	public bool HasText => Has();

	public sealed class Builder : PBBuilder<VConst, Builder>
	{
		public Builder SetName(string v) => Set(v);
		public Builder SetText(string v) => Set(v);
	}
}
