/*
 * Holds a list of CharProperty entries, with a count and an index accessor that go straight to the
 * list.
 */
using System.Collections.Generic;

public sealed class CharPropertySet : PBMessage<CharPropertySet, CharPropertySet.Builder>
{
	[PBField(1)] public IList<CharProperty> PropertyList => Get<IList<CharProperty>>();
	public int PropertyCount => PropertyList.Count;
	public CharProperty GetProperty(int i) => PropertyList[i];

	public sealed class Builder : PBBuilder<CharPropertySet, Builder>
	{
	}
}
