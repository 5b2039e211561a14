/*
 * Describes one girl. It holds her standing as ints, unlock and expansion criteria lists, and
 * dress and accessory slots as long values. Visit outfits are whole GirlItemInfo messages, several
 * time values are doubles, and there are also dating states and a boost. Many fields have a Has
 * check and others do not, so presence can be tested only where such a check exists. Coded ints
 * such as State and Emotion need a cast to compare with the nested enums.
 */
using System.Collections.Generic;

/// <summary>
/// Fields run from 1 to 35 in declaration order with no gaps.
/// </summary>
public sealed class MyGirlInfo : PBMessage<MyGirlInfo, MyGirlInfo.Builder>
{
	[PBField(1)] public int Rarity => Get<int>();
	public bool HasRarity => Has();
	[PBField(2)] public int Girlid => Get<int>();
	[PBField(3)] public int Familiarity => Get<int>();
	[PBField(4)] public int Emotion => Get<int>();
	public bool HasEmotion => Has();
	/// <summary>
	/// For this list the builder offers only ClearUnlockCritOverride, with no add or set.
	/// </summary>
	[PBField(5)] public IList<S_GirlUnlockCrit> UnlockCritOverrideList => Get<IList<S_GirlUnlockCrit>>();
	public int UnlockCritOverrideCount => UnlockCritOverrideList.Count;
	public S_GirlUnlockCrit GetUnlockCritOverride(int i) => UnlockCritOverrideList[i];
	[PBField(6)] public int UnlockCritFlag => Get<int>();
	[PBField(7)] public IList<GirlExpansionCritInfo> GirlExpansionCritInfoList => Get<IList<GirlExpansionCritInfo>>();
	public int GirlExpansionCritInfoCount => GirlExpansionCritInfoList.Count;
	public GirlExpansionCritInfo GetGirlExpansionCritInfo(int i) => GirlExpansionCritInfoList[i];
	/// <summary>
	/// The slot fields 8 and 10 to 14 are longs, each with a Has check, and the builder has a
	/// setter for every one of them.
	/// </summary>
	[PBField(8)] public long SpecialDressSlot => Get<long>();
	public bool HasSpecialDressSlot => Has();
	/// <summary>
	/// The visibility flag has a builder setter but, unlike the slot beside it, no Has check.
	/// </summary>
	[PBField(9)] public bool SpecialDressVisibleCheck => Get<bool>();
	[PBField(10)] public long DressSlot => Get<long>();
	public bool HasDressSlot => Has();
	[PBField(11)] public long AccessorySlot1 => Get<long>();
	public bool HasAccessorySlot1 => Has();
	[PBField(12)] public long AccessorySlot2 => Get<long>();
	public bool HasAccessorySlot2 => Has();
	[PBField(13)] public long AccessorySlot3 => Get<long>();
	public bool HasAccessorySlot3 => Has();
	[PBField(14)] public long AccessorySlot4 => Get<long>();
	public bool HasAccessorySlot4 => Has();
	[PBField(15)] public int NextCoin => Get<int>();
	[PBField(16)] public int State => Get<int>();
	public bool HasState => Has();
	[PBField(17)] public int Dress => Get<int>();
	[PBField(18)] public int AccessaryFlag => Get<int>();
	/// <summary>
	/// NextFamiliarityTime, DateCoolTime and RaceCoolTime are doubles with no Has checks and no
	/// builder setters.
	/// </summary>
	[PBField(19)] public double NextFamiliarityTime => Get<double>();
	[PBField(20)] public double DateCoolTime => Get<double>();
	[PBField(21)] public int ItemFlag => Get<int>();
	[PBField(22)] public double RaceCoolTime => Get<double>();
	/// <summary>
	/// Location is the only field from 15 to 26 with a builder setter.
	/// </summary>
	[PBField(23)] public int Location => Get<int>();
	[PBField(24)] public int DateCoolTimeResetCost => Get<int>();
	[PBField(25)] public int GirlItemSlotNum => Get<int>();
	/// <summary>
	/// Dating states are read by index here; the builder can only clear them.
	/// </summary>
	[PBField(26)] public IList<DatingState> DatingStateList => Get<IList<DatingState>>();
	public int DatingStateCount => DatingStateList.Count;
	public DatingState GetDatingState(int i) => DatingStateList[i];
	/// <summary>
	/// Optional boost; the builder can clear it but declares no setter.
	/// </summary>
	[PBField(27)] public FmBoostInfo FmBoost => Get<FmBoostInfo>();
	public bool HasFmBoost => Has();
	/// <summary>
	/// Visit fields 28 to 33 hold whole GirlItemInfo messages with Has checks, whereas the matching
	/// slot fields 8 and 10 to 14 hold longs.
	/// </summary>
	[PBField(28)] public GirlItemInfo VisitDress => Get<GirlItemInfo>();
	public bool HasVisitDress => Has();
	[PBField(29)] public GirlItemInfo VisitSpecialDress => Get<GirlItemInfo>();
	public bool HasVisitSpecialDress => Has();
	[PBField(30)] public GirlItemInfo VisitAccessory1 => Get<GirlItemInfo>();
	public bool HasVisitAccessory1 => Has();
	[PBField(31)] public GirlItemInfo VisitAccessory2 => Get<GirlItemInfo>();
	public bool HasVisitAccessory2 => Has();
	[PBField(32)] public GirlItemInfo VisitAccessory3 => Get<GirlItemInfo>();
	public bool HasVisitAccessory3 => Has();
	[PBField(33)] public GirlItemInfo VisitAccessory4 => Get<GirlItemInfo>();
	public bool HasVisitAccessory4 => Has();
	/// <summary>
	/// DeltaFamiliarity and BonusFamiliarity are separate from Familiarity in field 3 and, unlike
	/// it, have Has checks.
	/// </summary>
	[PBField(34)] public int DeltaFamiliarity => Get<int>();
	public bool HasDeltaFamiliarity => Has();
	[PBField(35)] public int BonusFamiliarity => Get<int>();
	public bool HasBonusFamiliarity => Has();

	public enum GIRLSTATUS
	{
		// An owned girl, the state Types.EnumGirlState.ENABLED
		MYPOSSIBLEGIRL = 7,
	}

	public static class Types
	{
		/// <summary>
		/// Values are not in declaration order, and 3 and 6 have no name, so casting either of
		/// those to this enum prints the bare number.
		/// </summary>
		public enum EnumGirlState
		{
			UNLOCKED = 0,
			GROWNUP = 1,
			ADULT = 2,
			ENABLED = 7,
			LOCKED_CASH = 4,
			LOCKED_MISSION = 5,
		}

		/// <summary>
		/// Only the zero value has a name.
		/// </summary>
		public enum GIRL_EMOTION
		{
			GIRL_EMOTION_PEEVISH = 0,
		}
	}

	/// <summary>
	/// The builder sets Girlid, the slot longs, the visibility flag and Location. It can read, add
	/// to and clear the expansion criteria, and it clears the override list, the dating states and
	/// the boost.
	/// </summary>
	public sealed class Builder : PBBuilder<MyGirlInfo, Builder>
	{
		public Builder SetGirlid(int v) => Set(v);
		public Builder ClearUnlockCritOverride() => Clear();
		/// <summary>
		/// The count and getter read the list through Msg; an index outside 0 to count - 1 goes
		/// straight to the list indexer.
		/// </summary>
		public int GirlExpansionCritInfoCount => Msg.GirlExpansionCritInfoList.Count;
		public GirlExpansionCritInfo GetGirlExpansionCritInfo(int i) => Msg.GirlExpansionCritInfoList[i];
		public Builder AddGirlExpansionCritInfo(GirlExpansionCritInfo v) => Add(v);
		public Builder AddGirlExpansionCritInfo(GirlExpansionCritInfo.Builder v) => Add(v.Build());
		public Builder ClearGirlExpansionCritInfo() => Clear();
		public Builder SetSpecialDressSlot(long v) => Set(v);
		public Builder SetSpecialDressVisibleCheck(bool v) => Set(v);
		public Builder SetDressSlot(long v) => Set(v);
		public Builder SetAccessorySlot1(long v) => Set(v);
		public Builder SetAccessorySlot2(long v) => Set(v);
		public Builder SetAccessorySlot3(long v) => Set(v);
		public Builder SetAccessorySlot4(long v) => Set(v);
		public Builder SetLocation(int v) => Set(v);
		public Builder ClearDatingState() => Clear();
		public Builder ClearFmBoost() => Clear();
	}
}
