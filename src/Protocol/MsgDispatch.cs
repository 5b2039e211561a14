/*
 * Maps every protocol message type to a numeric tag and back, turns an incoming tagged frame into
 * a typed message, and sends outgoing messages with their tag. The static constructor fills two
 * shared tables once, entries indexed by tag minus one and tags keyed by type, and every other
 * member only reads them. Incoming data flows Dispatch, then the entry's parse, then the OnMsg
 * event, then canDispatch, then the entry's call, which lands in the matching virtual OnDispatch
 * overload that a subclass overrides. Outgoing data flows Send, then GetMsgId, then the _send
 * delegate, which must be assigned before Send can return true.
 */
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers;

/// <summary>
/// Tags of the protocol's messages, both ways (a message's tag is its place in the table below),
/// parsing of incoming frames into the matching OnDispatch overload, and sending through _send.
/// </summary>
public class MsgDispatch
{
	/// <summary>
	/// One registered message type: how to parse its bytes and how to hand the parsed object to its
	/// handler. Instances are created only in On, and nothing in this class changes them afterward.
	/// </summary>
	private sealed class Entry
	{
		/// <summary>
		/// The concrete message type, returned by TypeOf for this entry's tag.
		/// </summary>
		public Type type;
		/// <summary>
		/// Builds a typed message from a stream positioned at the frame body; Dispatch calls it
		/// once for each incoming frame.
		/// </summary>
		public Func<CodedInputStream, IMessageLite> parse;
		/// <summary>
		/// Casts the parsed message back to its concrete type and calls the registered handler,
		/// doing nothing when none was registered.
		/// </summary>
		public Action<MsgDispatch, IMessageLite> call;
	}

	/// <summary>
	/// Registration order is tag order: the entry for tag n sits at index n minus 1, so index 0
	/// holds MsgAcceptFriendAns, tag 1.
	/// </summary>
	private static readonly List<Entry> entries = new List<Entry>();
	/// <summary>
	/// Reverse lookup from type to tag, written in the same step as entries so the two tables
	/// always agree.
	/// </summary>
	private static readonly Dictionary<Type, int> tags = new Dictionary<Type, int>();

	/// <summary>Sends a message with its tag; Session points it at its connection.</summary>
	public Func<int, IMessageLite, bool> _send;

	/// <summary>Every parsed incoming message, before its OnDispatch.</summary>
	public event Action<IMessageLite> OnMsg;

	/// <summary>
	/// Runs once, before the first use of any MsgDispatch member, so both tables are complete
	/// before any Send, Dispatch, TagOf or TypeOf reads them. It makes 207 registrations, giving
	/// tags 1 through 207.
	/// </summary>
	static MsgDispatch()
	{
		// Each line fixes a tag by its position: this one is tag 1, the next tag 2 and so on, so
		// MsgDateStopReq ends up at 58 and MsgDisconnect at 68. Inserting, removing or reordering
		// a line shifts the tag of every message after it.
		On<MsgAcceptFriendAns>((d, m) => d.OnDispatch(m));
		// Registered with no handler: it still takes a tag for Send, and an incoming one is parsed
		// and passed to OnMsg but goes no further.
		On<MsgAcceptFriendReq>();
		On<MsgAddFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgAddFriendReq>();
		On<MsgAuthAns>((d, m) => d.OnDispatch(m));
		On<MsgAuthReq>();
		On<MsgBattleCancelAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleClearAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleClearReq>();
		On<MsgBattleGo>((d, m) => d.OnDispatch(m));
		On<MsgBattleMatchAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleMatchReq>();
		On<MsgBattleMatchResult>((d, m) => d.OnDispatch(m));
		On<MsgBattleReady>((d, m) => d.OnDispatch(m));
		On<MsgBattleResultAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleResultReq>();
		On<MsgBattleStartAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleStartReq>();
		On<MsgBuyCarAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyCarReq>();
		On<MsgBuyCoinAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyEventRaceTicketAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyEventRaceTicketReq>();
		On<MsgBuyFuelAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyFuelReq>();
		On<MsgBuyItemAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyProductAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyProductReq>();
		On<MsgCarListAns>((d, m) => d.OnDispatch(m));
		On<MsgCarListReq>();
		On<MsgCarSlotCostAns>((d, m) => d.OnDispatch(m));
		On<MsgCarSlotCostReq>();
		On<MsgCarSlotOpenAns>((d, m) => d.OnDispatch(m));
		On<MsgCarSlotOpenReq>();
		On<MsgChangeParts>((d, m) => d.OnDispatch(m));
		On<MsgChangeRacePresetAns>((d, m) => d.OnDispatch(m));
		On<MsgChangeRacePresetReq>();
		On<MsgCheatAns>((d, m) => d.OnDispatch(m));
		On<MsgCheatReq>();
		On<MsgCheckMailBoxAns>((d, m) => d.OnDispatch(m));
		On<MsgCheckMailBoxReq>();
		On<MsgCollectFamiliarityAns>((d, m) => d.OnDispatch(m));
		On<MsgCollectFamiliarityReq>();
		On<MsgCombineCarAns>((d, m) => d.OnDispatch(m));
		On<MsgCombineCarReq>();
		On<MsgCombinePartsAns>((d, m) => d.OnDispatch(m));
		On<MsgCombinePartsReq>();
		On<MsgCreateBattleAns>((d, m) => d.OnDispatch(m));
		On<MsgCustomizeCarAns>((d, m) => d.OnDispatch(m));
		On<MsgCustomizeCarReq>();
		On<MsgData>((d, m) => d.OnDispatch(m));
		On<MsgDataPatchEnd>((d, m) => d.OnDispatch(m));
		On<MsgDateProposeAns>((d, m) => d.OnDispatch(m));
		On<MsgDateProposeReq>();
		On<MsgDateResultAns>((d, m) => d.OnDispatch(m));
		On<MsgDateStartAns>((d, m) => d.OnDispatch(m));
		On<MsgDateStartReq>();
		On<MsgDateStopReq>();
		On<MsgDelFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgDelFriendReq>();
		On<MsgDelInvitationAns>((d, m) => d.OnDispatch(m));
		On<MsgDelInvitationReq>();
		On<MsgDeleteGirlItemAns>((d, m) => d.OnDispatch(m));
		On<MsgDeleteParts>((d, m) => d.OnDispatch(m));
		On<MsgDeliveryPromotionAns>((d, m) => d.OnDispatch(m));
		On<MsgDisassembleCarAns>((d, m) => d.OnDispatch(m));
		On<MsgDisassembleCarReq>();
		On<MsgDisconnect>((d, m) => d.OnDispatch(m));
		On<MsgDownloadTrackAns>((d, m) => d.OnDispatch(m));
		On<MsgDownloadTrackReq>();
		On<MsgDrawCarAns>((d, m) => d.OnDispatch(m));
		On<MsgEndData>((d, m) => d.OnDispatch(m));
		On<MsgEquipPartsReq>();
		On<MsgError>((d, m) => d.OnDispatch(m));
		On<MsgEventRaceRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgEventRaceRewardReq>();
		On<MsgExhibitCarAns>((d, m) => d.OnDispatch(m));
		On<MsgExhibitCarReq>();
		On<MsgExpandSlotAns>((d, m) => d.OnDispatch(m));
		On<MsgExpandSlotReq>();
		On<MsgFMBoostAns>((d, m) => d.OnDispatch(m));
		On<MsgFMBoostInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgFMBoostInfoReq>();
		On<MsgFMBoostReq>();
		On<MsgFirstSelectAns>((d, m) => d.OnDispatch(m));
		On<MsgFriendCandidateListAns>((d, m) => d.OnDispatch(m));
		On<MsgFriendCandidateListReq>();
		On<MsgFriendListAns>((d, m) => d.OnDispatch(m));
		On<MsgFriendListReq>();
		On<MsgGetDailyQuestRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetDailyQuestRewardReq>();
		On<MsgGetGirlMemoryRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetGirlMemoryRewardReq>();
		On<MsgGetMailItemAns>((d, m) => d.OnDispatch(m));
		On<MsgGetMailItemReq>();
		On<MsgGetMemoryRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetMemoryRewardReq>();
		On<MsgGetPriceAns>((d, m) => d.OnDispatch(m));
		On<MsgGetPriceReq>();
		On<MsgGetQuestRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetQuestRewardReq>();
		On<MsgGetWRaceInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgGetWRaceInfoReq>();
		On<MsgGiftPartsAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionCritClearAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionCritClearReq>();
		On<MsgGirlExpansionInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionInfoReq>();
		On<MsgGirlRarityExpandAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlRarityExpandReq>();
		On<MsgGiveToFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgGiveToFriendReq>();
		On<MsgInvestigateGirlAns>((d, m) => d.OnDispatch(m));
		On<MsgInviteFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgInviteFriendReq>();
		On<MsgJoinInAns>((d, m) => d.OnDispatch(m));
		On<MsgJoinInReq>();
		On<MsgListSocialFriendsAns>((d, m) => d.OnDispatch(m));
		On<MsgListSocialFriendsReq>();
		On<MsgLoadScript>((d, m) => d.OnDispatch(m));
		On<MsgLockCarAns>((d, m) => d.OnDispatch(m));
		On<MsgLockCarReq>();
		On<MsgLoginAns>((d, m) => d.OnDispatch(m));
		On<MsgLoginRedirectAns>((d, m) => d.OnDispatch(m));
		On<MsgLoginReq>();
		On<MsgMasteryExpandAns>((d, m) => d.OnDispatch(m));
		On<MsgMasteryUpAns>((d, m) => d.OnDispatch(m));
		On<MsgNewPart>((d, m) => d.OnDispatch(m));
		On<MsgNicknameAvailableCkeckAns>((d, m) => d.OnDispatch(m));
		On<MsgNicknameAvailableCkeckReq>();
		On<MsgNotifyEvent>((d, m) => d.OnDispatch(m));
		On<MsgNotifyGirlInfo>((d, m) => d.OnDispatch(m));
		On<MsgNotifyReq>();
		On<MsgOpenWorldTourAns>((d, m) => d.OnDispatch(m));
		// Unlike most requests this one has a handler, so an incoming MsgOpenWorldTourReq reaches
		// its OnDispatch overload.
		On<MsgOpenWorldTourReq>((d, m) => d.OnDispatch(m));
		On<MsgPingAns>((d, m) => d.OnDispatch(m));
		// Also handled when received; it holds tag 137, and MsgPingAns just above holds tag 136.
		On<MsgPingReq>((d, m) => d.OnDispatch(m));
		On<MsgPopup>((d, m) => d.OnDispatch(m));
		On<MsgPrevLoginInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgPrevLoginInfoReq>();
		On<MsgRTMatchReq>();
		On<MsgRaceAction>((d, m) => d.OnDispatch(m));
		On<MsgRaceRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgRaceRewardReq>();
		On<MsgRaceZoneListAns>((d, m) => d.OnDispatch(m));
		On<MsgRecommendFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgRecommendFriendReq>();
		On<MsgReconnectAns>((d, m) => d.OnDispatch(m));
		On<MsgReconnectReq>();
		On<MsgRefreshEventRaceAns>((d, m) => d.OnDispatch(m));
		On<MsgRefreshEventRaceReq>();
		On<MsgReloginAns>((d, m) => d.OnDispatch(m));
		On<MsgReloginReq>();
		On<MsgResetGirlCooltimeAns>((d, m) => d.OnDispatch(m));
		On<MsgScrapCarAns>((d, m) => d.OnDispatch(m));
		On<MsgScriptProgressAns>((d, m) => d.OnDispatch(m));
		On<MsgSearchFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgSearchFriendReq>();
		On<MsgSelectPassengerAns>((d, m) => d.OnDispatch(m));
		On<MsgSelectPassengerReq>();
		On<MsgSellCarAns>((d, m) => d.OnDispatch(m));
		On<MsgSellCarReq>();
		On<MsgSellGirlItemReq>();
		On<MsgSellPartsReq>();
		On<MsgSetCurrentCarAns>((d, m) => d.OnDispatch(m));
		On<MsgSetCurrentCarReq>();
		On<MsgSetMainGirlAns>((d, m) => d.OnDispatch(m));
		On<MsgSetMainGirlReq>();
		On<MsgSetNicknameAns>((d, m) => d.OnDispatch(m));
		On<MsgSetNicknameReq>();
		On<MsgSetOptionAns>((d, m) => d.OnDispatch(m));
		On<MsgSetOptionReq>();
		On<MsgSetQuestStateAns>((d, m) => d.OnDispatch(m));
		On<MsgSetQuestStateReq>();
		On<MsgSignInAns>((d, m) => d.OnDispatch(m));
		On<MsgSignInReq>();
		On<MsgStartData>((d, m) => d.OnDispatch(m));
		On<MsgStopMatchAns>((d, m) => d.OnDispatch(m));
		On<MsgStopMatchReq>();
		On<MsgSyncTime>((d, m) => d.OnDispatch(m));
		On<MsgToMainStage>((d, m) => d.OnDispatch(m));
		On<MsgUpdateCompletionAns>((d, m) => d.OnDispatch(m));
		On<MsgUpdateCompletionReq>();
		On<MsgUpdateData>((d, m) => d.OnDispatch(m));
		On<MsgUpdateGirlMemoryAns>((d, m) => d.OnDispatch(m));
		On<MsgUpdateGirlMemoryReq>();
		On<MsgUpdateMyGirlInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgUpdateMyGirlInfoReq>();
		On<MsgUpdateRaceZoneAns>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeCarAns>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeCarReq>();
		On<MsgUpgradeInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeInfoReq>();
		On<MsgUploadTrackAns>((d, m) => d.OnDispatch(m));
		On<MsgUploadTrackReq>();
		On<MsgUseCouponAns>((d, m) => d.OnDispatch(m));
		On<MsgUseCouponReq>();
		On<MsgUseItemAns>((d, m) => d.OnDispatch(m));
		On<MsgUseItemReq>();
		On<MsgUseNitroAns>((d, m) => d.OnDispatch(m));
		On<MsgUserData>((d, m) => d.OnDispatch(m));
		On<MsgVisitAns>((d, m) => d.OnDispatch(m));
		On<MsgVisitReq>();
		On<MsgWRaceRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgWRaceRewardReq>();
		On<MsgWorldTourRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgWorldTourRewardReq>();
	}

	/// <summary>Gives T the next tag; an incoming T goes to call (none for a request only the server gets).</summary>
	private static void On<T>(Action<MsgDispatch, T> call = null) where T : IMessageLite, new()
	{
		// The tag is computed before the entry is added, so tags start at 1 and 0 stays free as
		// TagOf's not-found value. Registering the same type twice would leave two entries, with
		// TagOf returning the later tag.
		tags[typeof(T)] = entries.Count + 1;
		// parse starts from a fresh default T, merges the stream into its builder and builds, so
		// no state carries over between frames. call wraps the null check, letting Dispatch invoke
		// every entry's call the same way whether or not a handler exists.
		entries.Add(new Entry {
			type = typeof(T),
			parse = s => new T().WeakToBuilder().WeakMergeFrom(s).WeakBuild(),
			call = (d, m) => { if (call != null) call(d, (T)m); }
		});
	}

	/// <summary>
	/// Tag for a message type, or 0 when the type was never registered.
	/// </summary>
	public static int TagOf(Type type)
	{
		int tag;
		// For example, typeof(MsgError) gives 74, and a type absent from the table gives 0.
		return tags.TryGetValue(type, out tag) ? tag : 0;
	}

	/// <summary>
	/// Inverse of TagOf: the registered type for a tag, or null for 0, negative values or anything
	/// above the entry count.
	/// </summary>
	public static Type TypeOf(int tag)
	{
		// With 207 entries, tag 207 yields MsgWorldTourRewardReq and tag 208 yields null.
		return tag > 0 && tag <= entries.Count ? entries[tag - 1].type : null;
	}

	/// <summary>
	/// Uses the runtime type of msg, so the tag comes from the concrete class, not the declared
	/// IMessageLite.
	/// </summary>
	public int GetMsgId(IMessageLite msg)
	{
		return TagOf(msg.GetType());
	}

	/// <summary>
	/// Returns false without calling anything when _send is unset; otherwise returns whatever _send
	/// reports.
	/// </summary>
	public bool Send(IMessageLite msg)
	{
		// An unregistered type is passed on with tag 0, since GetMsgId falls back to TagOf's
		// not-found value.
		return _send != null && _send(GetMsgId(msg), msg);
	}

	/// <summary>
	/// Hook a subclass can override to keep a parsed message from reaching its handler; the base
	/// version lets every message through.
	/// </summary>
	protected virtual bool canDispatch(IMessageLite msg)
	{
		return true;
	}

	/// <summary>
	/// Parses the frame body that follows the MsgHead and calls the OnDispatch overload of its type.
	/// MsgHead carries no field, so it encodes to no bytes and the body starts at offset.
	/// </summary>
	public bool Dispatch(int tag, byte[] buff, int offset, int size)
	{
		// An out-of-range tag returns false before buff is touched, so nothing is parsed and OnMsg
		// is not raised.
		if (tag <= 0 || tag > entries.Count)
			return false;
		// Tag 68, for example, selects entries[67], the MsgDisconnect entry, whose call ends in
		// OnDispatch(MsgDisconnect).
		Entry e = entries[tag - 1];
		// Only size bytes starting at offset are read; a malformed body makes parsing throw, and
		// the exception leaves Dispatch before OnMsg runs.
		IMessageLite msg = e.parse(CodedInputStream.CreateInstance(buff, offset, size));
		// Listeners see every parsed message, including request-only types and messages that
		// canDispatch later refuses.
		if (OnMsg != null)
			OnMsg(msg);
		// A refused message has already been parsed and reported to OnMsg; only its handler is
		// skipped, and the false return tells the caller so.
		if (!canDispatch(msg))
			return false;
		// For types registered without a handler this does nothing, yet Dispatch still returns
		// true.
		e.call(this, msg);
		return true;
	}

	/// <summary>
	/// Empty defaults, one per handled type; a subclass overrides the ones it needs. Each
	/// registration lambda picks one of these overloads by the message's static type, so a newly
	/// handled message needs both an On line with a handler and a matching overload here, or that
	/// lambda has no overload to call.
	/// </summary>
	public virtual void OnDispatch(MsgAcceptFriendAns msg) { }
	public virtual void OnDispatch(MsgAddFriendAns msg) { }
	public virtual void OnDispatch(MsgAuthAns msg) { }
	public virtual void OnDispatch(MsgBattleCancelAns msg) { }
	public virtual void OnDispatch(MsgBattleClearAns msg) { }
	public virtual void OnDispatch(MsgBattleGo msg) { }
	public virtual void OnDispatch(MsgBattleMatchAns msg) { }
	public virtual void OnDispatch(MsgBattleMatchResult msg) { }
	public virtual void OnDispatch(MsgBattleReady msg) { }
	public virtual void OnDispatch(MsgBattleResultAns msg) { }
	public virtual void OnDispatch(MsgBattleStartAns msg) { }
	public virtual void OnDispatch(MsgBuyCarAns msg) { }
	public virtual void OnDispatch(MsgBuyCoinAns msg) { }
	public virtual void OnDispatch(MsgBuyEventRaceTicketAns msg) { }
	public virtual void OnDispatch(MsgBuyFuelAns msg) { }
	public virtual void OnDispatch(MsgBuyItemAns msg) { }
	public virtual void OnDispatch(MsgBuyProductAns msg) { }
	public virtual void OnDispatch(MsgCarListAns msg) { }
	public virtual void OnDispatch(MsgCarSlotCostAns msg) { }
	public virtual void OnDispatch(MsgCarSlotOpenAns msg) { }
	public virtual void OnDispatch(MsgChangeParts msg) { }
	public virtual void OnDispatch(MsgChangeRacePresetAns msg) { }
	public virtual void OnDispatch(MsgCheatAns msg) { }
	public virtual void OnDispatch(MsgCheckMailBoxAns msg) { }
	public virtual void OnDispatch(MsgCollectFamiliarityAns msg) { }
	public virtual void OnDispatch(MsgCombineCarAns msg) { }
	public virtual void OnDispatch(MsgCombinePartsAns msg) { }
	public virtual void OnDispatch(MsgCreateBattleAns msg) { }
	public virtual void OnDispatch(MsgCustomizeCarAns msg) { }
	public virtual void OnDispatch(MsgData msg) { }
	public virtual void OnDispatch(MsgDataPatchEnd msg) { }
	public virtual void OnDispatch(MsgDateProposeAns msg) { }
	public virtual void OnDispatch(MsgDateResultAns msg) { }
	public virtual void OnDispatch(MsgDateStartAns msg) { }
	public virtual void OnDispatch(MsgDelFriendAns msg) { }
	public virtual void OnDispatch(MsgDelInvitationAns msg) { }
	public virtual void OnDispatch(MsgDeleteGirlItemAns msg) { }
	public virtual void OnDispatch(MsgDeleteParts msg) { }
	public virtual void OnDispatch(MsgDeliveryPromotionAns msg) { }
	public virtual void OnDispatch(MsgDisassembleCarAns msg) { }
	public virtual void OnDispatch(MsgDisconnect msg) { }
	public virtual void OnDispatch(MsgDownloadTrackAns msg) { }
	public virtual void OnDispatch(MsgDrawCarAns msg) { }
	public virtual void OnDispatch(MsgEndData msg) { }
	public virtual void OnDispatch(MsgError msg) { }
	public virtual void OnDispatch(MsgEventRaceRewardAns msg) { }
	public virtual void OnDispatch(MsgExhibitCarAns msg) { }
	public virtual void OnDispatch(MsgExpandSlotAns msg) { }
	public virtual void OnDispatch(MsgFMBoostAns msg) { }
	public virtual void OnDispatch(MsgFMBoostInfoAns msg) { }
	public virtual void OnDispatch(MsgFirstSelectAns msg) { }
	public virtual void OnDispatch(MsgFriendCandidateListAns msg) { }
	public virtual void OnDispatch(MsgFriendListAns msg) { }
	public virtual void OnDispatch(MsgGetDailyQuestRewardAns msg) { }
	public virtual void OnDispatch(MsgGetGirlMemoryRewardAns msg) { }
	public virtual void OnDispatch(MsgGetMailItemAns msg) { }
	public virtual void OnDispatch(MsgGetMemoryRewardAns msg) { }
	public virtual void OnDispatch(MsgGetPriceAns msg) { }
	public virtual void OnDispatch(MsgGetQuestRewardAns msg) { }
	public virtual void OnDispatch(MsgGetWRaceInfoAns msg) { }
	public virtual void OnDispatch(MsgGiftPartsAns msg) { }
	public virtual void OnDispatch(MsgGirlExpansionCritClearAns msg) { }
	public virtual void OnDispatch(MsgGirlExpansionInfoAns msg) { }
	public virtual void OnDispatch(MsgGirlRarityExpandAns msg) { }
	public virtual void OnDispatch(MsgGiveToFriendAns msg) { }
	public virtual void OnDispatch(MsgInvestigateGirlAns msg) { }
	public virtual void OnDispatch(MsgInviteFriendAns msg) { }
	public virtual void OnDispatch(MsgJoinInAns msg) { }
	public virtual void OnDispatch(MsgListSocialFriendsAns msg) { }
	public virtual void OnDispatch(MsgLoadScript msg) { }
	public virtual void OnDispatch(MsgLockCarAns msg) { }
	public virtual void OnDispatch(MsgLoginAns msg) { }
	public virtual void OnDispatch(MsgLoginRedirectAns msg) { }
	public virtual void OnDispatch(MsgMasteryExpandAns msg) { }
	public virtual void OnDispatch(MsgMasteryUpAns msg) { }
	public virtual void OnDispatch(MsgNewPart msg) { }
	public virtual void OnDispatch(MsgNicknameAvailableCkeckAns msg) { }
	public virtual void OnDispatch(MsgNotifyEvent msg) { }
	public virtual void OnDispatch(MsgNotifyGirlInfo msg) { }
	public virtual void OnDispatch(MsgOpenWorldTourAns msg) { }
	public virtual void OnDispatch(MsgOpenWorldTourReq msg) { }
	public virtual void OnDispatch(MsgPingAns msg) { }
	public virtual void OnDispatch(MsgPingReq msg) { }
	public virtual void OnDispatch(MsgPopup msg) { }
	public virtual void OnDispatch(MsgPrevLoginInfoAns msg) { }
	public virtual void OnDispatch(MsgRaceAction msg) { }
	public virtual void OnDispatch(MsgRaceRewardAns msg) { }
	public virtual void OnDispatch(MsgRaceZoneListAns msg) { }
	public virtual void OnDispatch(MsgRecommendFriendAns msg) { }
	public virtual void OnDispatch(MsgReconnectAns msg) { }
	public virtual void OnDispatch(MsgRefreshEventRaceAns msg) { }
	public virtual void OnDispatch(MsgReloginAns msg) { }
	public virtual void OnDispatch(MsgResetGirlCooltimeAns msg) { }
	public virtual void OnDispatch(MsgScrapCarAns msg) { }
	public virtual void OnDispatch(MsgScriptProgressAns msg) { }
	public virtual void OnDispatch(MsgSearchFriendAns msg) { }
	public virtual void OnDispatch(MsgSelectPassengerAns msg) { }
	public virtual void OnDispatch(MsgSellCarAns msg) { }
	public virtual void OnDispatch(MsgSetCurrentCarAns msg) { }
	public virtual void OnDispatch(MsgSetMainGirlAns msg) { }
	public virtual void OnDispatch(MsgSetNicknameAns msg) { }
	public virtual void OnDispatch(MsgSetOptionAns msg) { }
	public virtual void OnDispatch(MsgSetQuestStateAns msg) { }
	public virtual void OnDispatch(MsgSignInAns msg) { }
	public virtual void OnDispatch(MsgStartData msg) { }
	public virtual void OnDispatch(MsgStopMatchAns msg) { }
	public virtual void OnDispatch(MsgSyncTime msg) { }
	public virtual void OnDispatch(MsgToMainStage msg) { }
	public virtual void OnDispatch(MsgUpdateCompletionAns msg) { }
	public virtual void OnDispatch(MsgUpdateData msg) { }
	public virtual void OnDispatch(MsgUpdateGirlMemoryAns msg) { }
	public virtual void OnDispatch(MsgUpdateMyGirlInfoAns msg) { }
	public virtual void OnDispatch(MsgUpdateRaceZoneAns msg) { }
	public virtual void OnDispatch(MsgUpgradeCarAns msg) { }
	public virtual void OnDispatch(MsgUpgradeInfoAns msg) { }
	public virtual void OnDispatch(MsgUploadTrackAns msg) { }
	public virtual void OnDispatch(MsgUseCouponAns msg) { }
	public virtual void OnDispatch(MsgUseItemAns msg) { }
	public virtual void OnDispatch(MsgUseNitroAns msg) { }
	public virtual void OnDispatch(MsgUserData msg) { }
	public virtual void OnDispatch(MsgVisitAns msg) { }
	public virtual void OnDispatch(MsgWRaceRewardAns msg) { }
	public virtual void OnDispatch(MsgWorldTourRewardAns msg) { }
}
