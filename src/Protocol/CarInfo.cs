/*
 * Describes a car as a protocol message. Each property passes its own name to PBMessage's Get,
 * which finds the field by that name and returns its value, or 0, "" or an empty message when it
 * is unset. Each Has* property drops the "Has" prefix to find the same field. The Builder's
 * methods drop their Set, Add or Clear prefix the same way, so every method name must end in a
 * property or field name.
 */
using System.Collections.Generic;

public sealed class CarInfo : PBMessage<CarInfo, CarInfo.Builder>
{
	[PBField(1)] public int Cartype => Get<int>();
	public bool HasCartype => Has();
	[PBField(2)] public int ColorIndex => Get<int>();
	public bool HasColorIndex => Has();
	[PBField(3)] public int DecalIndex => Get<int>();
	public bool HasDecalIndex => Has();
	/// <summary>
	/// Has and Get find a field by name, so renaming a property also renames its field lookup.
	/// </summary>
	[PBField(4)] public string PlateName => Get<string>();
	public bool HasPlateName => Has();
	[PBField(5)] public int UpgradeLevel => Get<int>();
	public bool HasUpgradeLevel => Has();
	[PBField(6)] public CarAttributes Attributes => Get<CarAttributes>();
	public bool HasAttributes => Has();
	[PBField(7)] public int Carid => Get<int>();
	public bool HasCarid => Has();
	/// <summary>
	/// With no Has property, an unset value reads as false, the same as a false that was set.
	/// </summary>
	[PBField(8)] public bool IsExhibited => Get<bool>();
	[PBField(9)] public bool IsLocked => Get<bool>();
	/// <summary>
	/// The schema lists a repeated field under both CarEffectList and CarEffect, so builder methods
	/// named after the element also find it.
	/// </summary>
	[PBField(10)] public IList<CarEffect> CarEffectList => Get<IList<CarEffect>>();
	[PBField(11)] public int FuelConsume => Get<int>();
	[PBField(12)] public int FuelConsume20404 => Get<int>();
	[PBField(13)] public int CarExp => Get<int>();
	[PBField(14)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];
	[PBField(15)] public CarAttributes MasteryAttr => Get<CarAttributes>();
	[PBField(16)] public int Mastery => Get<int>();
	[PBField(17)] public int MasteryCapacity => Get<int>();
	[PBField(18)] public int SlotNum => Get<int>();
	public bool HasSlotNum => Has();
	[PBField(19)] public string ColorTable => Get<string>();
	public bool HasColorTable => Has();
	[PBField(20)] public int Grade => Get<int>();
	public bool HasGrade => Has();
	[PBField(21)] public int ExpansionLevel => Get<int>();
	public bool HasExpansionLevel => Has();
	[PBField(22)] public int DeltaMastery => Get<int>();
	public bool HasDeltaMastery => Has();
	[PBField(23)] public RewardTypeInfo RewardTypeInfo => Get<RewardTypeInfo>();
	public bool HasRewardTypeInfo => Has();
	[PBField(24)] public CarAttributes FinalAttr => Get<CarAttributes>();
	public bool HasFinalAttr => Has();

	public sealed class Builder : PBBuilder<CarInfo, Builder>
	{
		public Builder SetCartype(int v) => Set(v);
		public Builder SetColorIndex(int v) => Set(v);
		public Builder SetDecalIndex(int v) => Set(v);
		/// <summary>
		/// A null value throws ArgumentNullException named after the field.
		/// </summary>
		public Builder SetPlateName(string v) => Set(v);
		public Builder SetAttributes(CarAttributes v) => Set(v);
		/// <summary>
		/// Builds the given builder first; that builder keeps a copy to go on with.
		/// </summary>
		public Builder SetAttributes(CarAttributes.Builder v) => Set(v.Build());
		public Builder SetCarid(int v) => Set(v);
		public Builder SetIsExhibited(bool v) => Set(v);
		public Builder SetIsLocked(bool v) => Set(v);
		/// <summary>
		/// Replaces the element at the index in the list, and throws on a null value.
		/// </summary>
		public Builder SetCarEffect(int i, CarEffect v) => SetAt(i, v);
		public Builder SetCarEffect(int i, CarEffect.Builder v) => SetAt(i, v.Build());
		/// <summary>
		/// Strips five characters ("Clear") and empties the list rather than removing the field.
		/// </summary>
		public Builder ClearCarEffect() => Clear();
		public Builder AddCarEffect(CarEffect v) => Add(v);
		public Builder AddItemInfo(ItemInfo v) => Add(v);
		public Builder AddItemInfo(ItemInfo.Builder v) => Add(v.Build());
		public Builder SetSlotNum(int v) => Set(v);
		public Builder SetColorTable(string v) => Set(v);
	}
}
