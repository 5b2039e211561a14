/*
 * Holds five separate lists of S_TouchAction: TouchN, Touch, TouchFL, Surprise and TouchFH. Each
 * list has its own count and indexer, and all of them go straight to their lists. The Builder
 * declares no setters.
 */
using System.Collections.Generic;

public sealed class GirlTouchAction : PBMessage<GirlTouchAction, GirlTouchAction.Builder>
{
	/// <summary>
	/// GetTouchN(i) is TouchNList[i], so it works only for 0 to TouchNCount minus one. The same
	/// holds for each of the other four lists.
	/// </summary>
	[PBField(1)] public IList<S_TouchAction> TouchNList => Get<IList<S_TouchAction>>();
	public int TouchNCount => TouchNList.Count;
	public S_TouchAction GetTouchN(int i) => TouchNList[i];
	[PBField(2)] public IList<S_TouchAction> TouchList => Get<IList<S_TouchAction>>();
	public int TouchCount => TouchList.Count;
	public S_TouchAction GetTouch(int i) => TouchList[i];
	[PBField(3)] public IList<S_TouchAction> TouchFLList => Get<IList<S_TouchAction>>();
	public int TouchFLCount => TouchFLList.Count;
	public S_TouchAction GetTouchFL(int i) => TouchFLList[i];
	[PBField(4)] public IList<S_TouchAction> SurpriseList => Get<IList<S_TouchAction>>();
	public int SurpriseCount => SurpriseList.Count;
	public S_TouchAction GetSurprise(int i) => SurpriseList[i];
	[PBField(5)] public IList<S_TouchAction> TouchFHList => Get<IList<S_TouchAction>>();
	public int TouchFHCount => TouchFHList.Count;
	public S_TouchAction GetTouchFH(int i) => TouchFHList[i];

	public sealed class Builder : PBBuilder<GirlTouchAction, Builder>
	{
	}
}
