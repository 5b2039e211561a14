/// <summary>
/// One preset pairing a car and a girl by int under an int PresetType; the builder can set all
/// three fields.
/// </summary>
public sealed class RacePreset : PBMessage<RacePreset, RacePreset.Builder>
{
	[PBField(1)] public int PresetType => Get<int>();
	[PBField(2)] public int Carid => Get<int>();
	[PBField(3)] public int Girlid => Get<int>();

	public static class Types
	{
		public enum PresetType
		{
			/// <summary>
			/// The values step by ten, from 11 to 61.
			/// </summary>
			betaNormal = 11,
			betaJunior = 21,
			betaBeginner = 31,
			betaExpert = 41,
			betaMaster = 51,
			betaChampion = 61,
		}
	}

	public sealed class Builder : PBBuilder<RacePreset, Builder>
	{
		public Builder SetPresetType(int v) => Set(v);
		public Builder SetCarid(int v) => Set(v);
		public Builder SetGirlid(int v) => Set(v);
	}
}
