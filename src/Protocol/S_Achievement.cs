/// <summary>
/// Describes one achievement in static data: index, title, icon, condition and its text, reward and
/// bonus values, and SNS title, image and description strings. Only Value1, Value2, BonusIndex and
/// SnsImage have Has companions, so only those can be told apart from a default when absent. Its
/// Builder adds no setters.
/// </summary>
public sealed class S_Achievement : PBMessage<S_Achievement, S_Achievement.Builder>
{
	[PBField(1)] public int Index => Get<int>();
	[PBField(2)] public int RewardIndex => Get<int>();
	[PBField(3)] public string Achievement => Get<string>();
	[PBField(4)] public string Icon => Get<string>();
	[PBField(5)] public int RewardValue => Get<int>();
	[PBField(6)] public int Value1 => Get<int>();
	public bool HasValue1 => Has();
	[PBField(7)] public int Value2 => Get<int>();
	public bool HasValue2 => Has();
	[PBField(8)] public string ConditionDesc => Get<string>();
	[PBField(9)] public int Condition => Get<int>();
	[PBField(10)] public int BonusIndex => Get<int>();
	public bool HasBonusIndex => Has();
	[PBField(11)] public int BonusValue => Get<int>();
	[PBField(12)] public string SnsTitle => Get<string>();
	[PBField(13)] public string SnsImage => Get<string>();
	public bool HasSnsImage => Has();
	[PBField(14)] public string SnsDesc => Get<string>();

	public sealed class Builder : PBBuilder<S_Achievement, Builder>
	{
	}
}
