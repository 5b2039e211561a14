/// <summary>
/// Signals the end of a data patch with an int Result and an optional PreDeviceSettingInfo, tested
/// through HasPreDeviceSetting.
/// </summary>
public sealed class MsgDataPatchEnd : PBMessage<MsgDataPatchEnd, MsgDataPatchEnd.Builder>
{
	[PBField(1)] public PreDeviceSettingInfo PreDeviceSetting => Get<PreDeviceSettingInfo>();
	public bool HasPreDeviceSetting => Has();
	[PBField(2)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgDataPatchEnd, Builder>
	{
	}
}
