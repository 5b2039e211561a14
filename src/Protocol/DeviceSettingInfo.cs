/// <summary>
/// Holds ten numbered display settings. Booleans cover reflections, RGBM, motion blur and car
/// shadow. Ints cover anti-aliasing, MaxFPS and resolution, and a float gives the blur rate. Only
/// FourFingerCheat has a Has member, and the Builder declares no setters.
/// </summary>
public sealed class DeviceSettingInfo : PBMessage<DeviceSettingInfo, DeviceSettingInfo.Builder>
{
	[PBField(1)] public bool RealtimeReflection => Get<bool>();
	[PBField(2)] public bool FourFingerCheat => Get<bool>();
	public bool HasFourFingerCheat => Has();
	[PBField(3)] public int AntiAliasing => Get<int>();
	[PBField(4)] public bool RGBM => Get<bool>();
	[PBField(5)] public bool EnableMotionBlur => Get<bool>();
	[PBField(6)] public float MotionBlurRate => Get<float>();
	[PBField(7)] public int MaxFPS => Get<int>();
	[PBField(8)] public int Resolution => Get<int>();
	[PBField(9)] public bool SkyBoxReflection => Get<bool>();
	[PBField(10)] public bool CarShadow => Get<bool>();

	public sealed class Builder : PBBuilder<DeviceSettingInfo, Builder>
	{
	}
}
