/// <summary>
/// Request holding one CarInfo in field 1, set through either SetCarInfo overload.
/// </summary>
public sealed class MsgExhibitCarReq : PBMessage<MsgExhibitCarReq, MsgExhibitCarReq.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgExhibitCarReq, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
		/// <summary>
		/// Builds the CarInfo.Builder before storing it, so either overload leaves a built CarInfo.
		/// </summary>
		public Builder SetCarInfo(CarInfo.Builder v) => Set(v.Build());
	}
}
