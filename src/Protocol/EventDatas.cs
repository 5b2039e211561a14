/*
 * Holds a list of EventDataInfo records, with count and index helpers that go straight to the
 * list.
 */
using System.Collections.Generic;

public sealed class EventDatas : PBMessage<EventDatas, EventDatas.Builder>
{
	[PBField(1)] public IList<EventDataInfo> EventDataList => Get<IList<EventDataInfo>>();
	public int EventDataCount => EventDataList.Count;
	public EventDataInfo GetEventData(int i) => EventDataList[i];

	public sealed class Builder : PBBuilder<EventDatas, Builder>
	{
	}
}
