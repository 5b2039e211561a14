using System.Collections.Generic;

public sealed class S_Cars : PBMessage<S_Cars, S_Cars.Builder>
{
	[PBField(1)] public IList<S_Car> CarList => Get<IList<S_Car>>();
	public int CarCount => CarList.Count;
	public S_Car GetCar(int i) => CarList[i];

	public sealed class Builder : PBBuilder<S_Cars, Builder>
	{
	}
}
