/*
 * Groups the car static data: cars, car levels, two S_Color lists, decals, decal bindings, set
 * effects and set-effect types. Only CarList has count and index helpers; the rest are read as
 * whole lists. ColorList and Color2List share one element type.
 */
using System.Collections.Generic;

public sealed class S_Cars : PBMessage<S_Cars, S_Cars.Builder>
{
	[PBField(1)] public IList<S_Car> CarList => Get<IList<S_Car>>();
	public int CarCount => CarList.Count;
	public S_Car GetCar(int i) => CarList[i];
	[PBField(2)] public IList<S_CarLevel> CarLevelList => Get<IList<S_CarLevel>>();
	[PBField(3)] public IList<S_Color> ColorList => Get<IList<S_Color>>();
	[PBField(4)] public IList<S_Color> Color2List => Get<IList<S_Color>>();
	[PBField(5)] public IList<S_Decal> DecalList => Get<IList<S_Decal>>();
	[PBField(6)] public IList<S_DecalBindInfo> DecalBindInfoList => Get<IList<S_DecalBindInfo>>();
	[PBField(7)] public IList<S_SetEffect> SetEffectList => Get<IList<S_SetEffect>>();
	[PBField(8)] public IList<S_SetEffectType> SetEffectTypeList => Get<IList<S_SetEffectType>>();

	public sealed class Builder : PBBuilder<S_Cars, Builder>
	{
	}
}
