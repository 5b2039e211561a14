/// <summary>
/// Holds one event record: a double EventTime, an EventType int and an EventVar int.
/// </summary>
public sealed class EventDataInfo : PBMessage<EventDataInfo, EventDataInfo.Builder>
{
	[PBField(1)] public double EventTime => Get<double>();
	[PBField(2)] public int EventType => Get<int>();
	[PBField(3)] public int EventVar => Get<int>();

	public sealed class Builder : PBBuilder<EventDataInfo, Builder>
	{
	}
}
