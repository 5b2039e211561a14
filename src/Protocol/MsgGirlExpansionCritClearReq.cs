/// <summary>
/// Request carrying an int Critid and a MyGirlInfo; the girl setter accepts a finished message or a
/// builder, which it builds first.
/// </summary>
public sealed class MsgGirlExpansionCritClearReq : PBMessage<MsgGirlExpansionCritClearReq, MsgGirlExpansionCritClearReq.Builder>
{
	[PBField(1)] public int Critid => Get<int>();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgGirlExpansionCritClearReq, Builder>
	{
		public Builder SetCritid(int v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
