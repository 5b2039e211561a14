/// <summary>
/// Message declaring no fields, with an empty builder.
/// </summary>
public sealed class PreDeviceSettingInfo : PBMessage<PreDeviceSettingInfo, PreDeviceSettingInfo.Builder>
{
	public sealed class Builder : PBBuilder<PreDeviceSettingInfo, Builder>
	{
	}
}
