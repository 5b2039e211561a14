/// <summary>
/// Wrapper holding one UpdateData in field 1, with HasUpdateData as its presence check.
/// </summary>
public sealed class MsgUpdateData : PBMessage<MsgUpdateData, MsgUpdateData.Builder>
{
	[PBField(1)] public UpdateData UpdateData => Get<UpdateData>();
	public bool HasUpdateData => Has();

	public sealed class Builder : PBBuilder<MsgUpdateData, Builder>
	{
	}
}
