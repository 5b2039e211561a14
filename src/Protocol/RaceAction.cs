/// <summary>
/// One recorded race action with an int Action code, a float Modifier that has a Has check, Count,
/// a double Offset, ComboCount and a float Charge. The builder sets Action, Modifier, Offset and
/// Charge, but Count and ComboCount have no setter.
/// </summary>
public sealed class RaceAction : PBMessage<RaceAction, RaceAction.Builder>
{
	[PBField(1)] public int Action => Get<int>();
	[PBField(2)] public float Modifier => Get<float>();
	public bool HasModifier => Has();
	[PBField(3)] public int Count => Get<int>();
	[PBField(4)] public double Offset => Get<double>();
	[PBField(5)] public int ComboCount => Get<int>();
	[PBField(6)] public float Charge => Get<float>();

	public static class Types
	{
		public enum EnumRaceAction
		{
			/// <summary>
			/// The drift grades rise with value from DRIFT_MISS at 2 to DRIFT_EXCELLENT at 6,
			/// COUNTON is 1 and BOOSTER is 7. Action holds these values as an int.
			/// </summary>
			BOOSTER = 7,
			COUNTON = 1,
			DRIFT_BAD = 3,
			DRIFT_MISS = 2,
			DRIFT_GOOD = 4,
			DRIFT_GREAT = 5,
			DRIFT_EXCELLENT = 6,
		}
	}

	public sealed class Builder : PBBuilder<RaceAction, Builder>
	{
		public Builder SetAction(int v) => Set(v);
		public Builder SetModifier(float v) => Set(v);
		public Builder SetOffset(double v) => Set(v);
		public Builder SetCharge(float v) => Set(v);
	}
}
