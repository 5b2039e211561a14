/// <summary>
/// Answer with an int Result, session info and device settings, plus a host, port and Shardid that
/// each come with a Has flag; the builder has no setters.
/// </summary>
public sealed class MsgLoginAns : PBMessage<MsgLoginAns, MsgLoginAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public SessionInfo SessionInfo => Get<SessionInfo>();
	public bool HasSessionInfo => Has();
	[PBField(3)] public DeviceSettingInfo DeviceSetting => Get<DeviceSettingInfo>();
	[PBField(4)] public string Host => Get<string>();
	public bool HasHost => Has();
	[PBField(5)] public int Port => Get<int>();
	public bool HasPort => Has();
	[PBField(6)] public int Shardid => Get<int>();
	public bool HasShardid => Has();

	public sealed class Builder : PBBuilder<MsgLoginAns, Builder>
	{
	}
}
