/// <summary>One player level of S_PlayerLevelTable: the experience it takes.</summary>
public sealed class S_PlayerLevel : PBMessage<S_PlayerLevel, S_PlayerLevel.Builder>
{
	[PBField(1)] public int Level => Get<int>();
	[PBField(2)] public int Exp => Get<int>();

	public sealed class Builder : PBBuilder<S_PlayerLevel, Builder>
	{
		public Builder SetLevel(int v) => Set(v);
		public Builder SetExp(int v) => Set(v);
	}
}
