/// <summary>
/// Message declaring no fields; its builder is empty as well.
/// </summary>
public sealed class MsgToMainStage : PBMessage<MsgToMainStage, MsgToMainStage.Builder>
{
	public sealed class Builder : PBBuilder<MsgToMainStage, Builder>
	{
	}
}
