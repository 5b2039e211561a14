using System.Collections.Generic;

/// <summary>
/// List of RaceAction entries plus an int ComboCount. The builder appends one action per AddAction
/// call, which takes a message or a builder, and can read back and set ComboCount while building.
/// </summary>
public sealed class RaceActionList : PBMessage<RaceActionList, RaceActionList.Builder>
{
	[PBField(1)] public IList<RaceAction> ActionList => Get<IList<RaceAction>>();
	public int ActionCount => ActionList.Count;
	public RaceAction GetAction(int i) => ActionList[i];
	[PBField(2)] public int ComboCount => Get<int>();

	public sealed class Builder : PBBuilder<RaceActionList, Builder>
	{
		public Builder AddAction(RaceAction v) => Add(v);
		public Builder AddAction(RaceAction.Builder v) => Add(v.Build());
		public int ComboCount => Msg.ComboCount;
		public Builder SetComboCount(int v) => Set(v);
	}
}
