using System.Collections.Generic;

/// <summary>Static data file S_GirlTable.pb: the girls, their items, attributes, unlock conditions and date places.</summary>
public sealed class S_GirlTable : PBMessage<S_GirlTable, S_GirlTable.Builder>
{
	[PBField(1)] public IList<S_GirlInfo> GirlInfoList => Get<IList<S_GirlInfo>>();
	[PBField(2)] public IList<S_GirlItemInfo> GirlItemInfoList => Get<IList<S_GirlItemInfo>>();
	[PBField(3)] public IList<S_GirlAttrType> GirlAttrTypeList => Get<IList<S_GirlAttrType>>();
	[PBField(4)] public IList<S_GirlUnlockCrit> GirlUnlockCritList => Get<IList<S_GirlUnlockCrit>>();
	[PBField(5)] public IList<S_DatingPlace> DatingPlaceList => Get<IList<S_DatingPlace>>();

	public sealed class Builder : PBBuilder<S_GirlTable, Builder>
	{
	}
}
