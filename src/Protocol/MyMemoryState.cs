/// <summary>
/// One memory entry with int Count, State and Id in fields 1 to 3; only Id has a builder setter.
/// </summary>
public sealed class MyMemoryState : PBMessage<MyMemoryState, MyMemoryState.Builder>
{
	[PBField(1)] public int Count => Get<int>();
	[PBField(2)] public int State => Get<int>();
	[PBField(3)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<MyMemoryState, Builder>
	{
		public Builder SetId(int v) => Set(v);
	}
}
