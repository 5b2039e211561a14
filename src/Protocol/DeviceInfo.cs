/// <summary>
/// Holds five strings for a device and its graphics device. The Builder has a setter for each, and
/// each setter returns the Builder, so all five can be set in one chained expression before Build.
/// </summary>
public sealed class DeviceInfo : PBMessage<DeviceInfo, DeviceInfo.Builder>
{
	[PBField(1)] public string DevId => Get<string>();
	[PBField(2)] public string DevName => Get<string>();
	[PBField(3)] public string DevModel => Get<string>();
	[PBField(4)] public string GraphicDevId => Get<string>();
	[PBField(5)] public string GraphicDevName => Get<string>();

	public sealed class Builder : PBBuilder<DeviceInfo, Builder>
	{
		public Builder SetDevId(string v) => Set(v);
		public Builder SetDevName(string v) => Set(v);
		public Builder SetDevModel(string v) => Set(v);
		public Builder SetGraphicDevId(string v) => Set(v);
		public Builder SetGraphicDevName(string v) => Set(v);
	}
}
