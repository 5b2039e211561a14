/*
 * Holds an Id and a list of float AttrBias values. GetAttrBias(i) indexes that list directly and
 * has no count helper beside it.
 */
using System.Collections.Generic;

public sealed class S_GirlAttrType : PBMessage<S_GirlAttrType, S_GirlAttrType.Builder>
{
	[PBField(1)] public IList<float> AttrBiasList => Get<IList<float>>();
	public float GetAttrBias(int i) => AttrBiasList[i];
	[PBField(2)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<S_GirlAttrType, Builder>
	{
	}
}
