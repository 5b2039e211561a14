/*
 * Holds one decal's Id and its list of ModelHigh strings. GetModelHigh(i) needs 0 <= i <
 * ModelHighCount.
 */
using System.Collections.Generic;

public sealed class S_Decal : PBMessage<S_Decal, S_Decal.Builder>
{
	[PBField(1)] public IList<string> ModelHighList => Get<IList<string>>();
	public int ModelHighCount => ModelHighList.Count;
	public string GetModelHigh(int i) => ModelHighList[i];
	[PBField(2)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<S_Decal, Builder>
	{
	}
}
