/// <summary>
/// Request with three scalar fields set by matching builder setters: a 64-bit Itemid, then int
/// Equipindex and Equipcarid.
/// </summary>
public sealed class MsgEquipPartsReq : PBMessage<MsgEquipPartsReq, MsgEquipPartsReq.Builder>
{
	[PBField(1)] public long Itemid => Get<long>();
	[PBField(2)] public int Equipindex => Get<int>();
	[PBField(3)] public int Equipcarid => Get<int>();

	public sealed class Builder : PBBuilder<MsgEquipPartsReq, Builder>
	{
		/// <summary>
		/// Takes a long, matching field 1; the other two setters take int.
		/// </summary>
		public Builder SetItemid(long v) => Set(v);
		public Builder SetEquipindex(int v) => Set(v);
		public Builder SetEquipcarid(int v) => Set(v);
	}
}
