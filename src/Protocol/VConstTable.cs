public sealed class VConstTable : PBMessage<VConstTable, VConstTable.Builder>
{

	public sealed class Builder : PBBuilder<VConstTable, Builder>
	{
	}
}
