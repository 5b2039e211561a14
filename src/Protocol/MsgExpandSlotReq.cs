/// <summary>
/// Request with an int SlotType in field 1 and a MyGirlInfo in field 2, both settable through the
/// builder.
/// </summary>
public sealed class MsgExpandSlotReq : PBMessage<MsgExpandSlotReq, MsgExpandSlotReq.Builder>
{
	[PBField(1)] public int SlotType => Get<int>();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgExpandSlotReq, Builder>
	{
		public Builder SetSlotType(int v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		/// <summary>
		/// Builds the given MyGirlInfo.Builder before storing the result.
		/// </summary>
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
