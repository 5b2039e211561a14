/// <summary>
/// Message carrying a Title and a Message string; the builder has no setters.
/// </summary>
public sealed class MsgPopup : PBMessage<MsgPopup, MsgPopup.Builder>
{
	[PBField(1)] public string Title => Get<string>();
	[PBField(2)] public string Message => Get<string>();

	public sealed class Builder : PBBuilder<MsgPopup, Builder>
	{
	}
}
