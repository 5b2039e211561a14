using System.Collections.Generic;

/// <summary>
/// List of QuestInfo entries in field 1. The builder exposes the same list, count and getter
/// through Msg and can replace the entry at index i. It declares no Add method.
/// </summary>
public sealed class QuestSet : PBMessage<QuestSet, QuestSet.Builder>
{
	[PBField(1)] public IList<QuestInfo> QuestList => Get<IList<QuestInfo>>();
	public int QuestCount => QuestList.Count;
	public QuestInfo GetQuest(int i) => QuestList[i];

	public sealed class Builder : PBBuilder<QuestSet, Builder>
	{
		public IList<QuestInfo> QuestList => Msg.QuestList;
		public int QuestCount => Msg.QuestList.Count;
		public QuestInfo GetQuest(int i) => Msg.QuestList[i];
		/// <summary>
		/// Both overloads replace position i; the builder form calls Build first.
		/// </summary>
		public Builder SetQuest(int i, QuestInfo v) => SetAt(i, v);
		public Builder SetQuest(int i, QuestInfo.Builder v) => SetAt(i, v.Build());
	}
}
