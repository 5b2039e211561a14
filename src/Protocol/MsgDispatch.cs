using System;
using System.Collections.Generic;
using Google.ProtocolBuffers;

/// <summary>
/// Tags of the protocol's messages, both ways (a message's tag is its place in the table below),
/// parsing of incoming frames into the matching OnDispatch overload, and sending through _send.
/// </summary>
public class MsgDispatch
{
	private sealed class Entry
	{
		public Type type;
		public Func<CodedInputStream, IMessageLite> parse;
		public Action<MsgDispatch, IMessageLite> call;
	}

	private static readonly List<Entry> entries = new List<Entry>();
	private static readonly Dictionary<Type, int> tags = new Dictionary<Type, int>();

	/// <summary>Sends a message with its tag; Session points it at its connection.</summary>
	public Func<int, IMessageLite, bool> _send;

	/// <summary>Every parsed incoming message, before its OnDispatch.</summary>
	public event Action<IMessageLite> OnMsg;

	static MsgDispatch()
	{
		On<MsgAcceptFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgAcceptFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgAddFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgAddFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgAuthAns>((d, m) => d.OnDispatch(m));
		On<MsgAuthReq>((d, m) => d.OnDispatch(m));
		On<MsgBattleCancelAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleClearAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleClearReq>((d, m) => d.OnDispatch(m));
		On<MsgBattleGo>((d, m) => d.OnDispatch(m));
		On<MsgBattleMatchAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleMatchReq>((d, m) => d.OnDispatch(m));
		On<MsgBattleMatchResult>((d, m) => d.OnDispatch(m));
		On<MsgBattleReady>((d, m) => d.OnDispatch(m));
		On<MsgBattleResultAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleResultReq>((d, m) => d.OnDispatch(m));
		On<MsgBattleStartAns>((d, m) => d.OnDispatch(m));
		On<MsgBattleStartReq>((d, m) => d.OnDispatch(m));
		On<MsgBuyCarAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyCarReq>((d, m) => d.OnDispatch(m));
		On<MsgBuyCoinAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyEventRaceTicketAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyEventRaceTicketReq>((d, m) => d.OnDispatch(m));
		On<MsgBuyFuelAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyFuelReq>((d, m) => d.OnDispatch(m));
		On<MsgBuyItemAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyProductAns>((d, m) => d.OnDispatch(m));
		On<MsgBuyProductReq>((d, m) => d.OnDispatch(m));
		On<MsgCarListAns>((d, m) => d.OnDispatch(m));
		On<MsgCarListReq>((d, m) => d.OnDispatch(m));
		On<MsgCarSlotCostAns>((d, m) => d.OnDispatch(m));
		On<MsgCarSlotCostReq>((d, m) => d.OnDispatch(m));
		On<MsgCarSlotOpenAns>((d, m) => d.OnDispatch(m));
		On<MsgCarSlotOpenReq>((d, m) => d.OnDispatch(m));
		On<MsgChangeParts>((d, m) => d.OnDispatch(m));
		On<MsgChangeRacePresetAns>((d, m) => d.OnDispatch(m));
		On<MsgChangeRacePresetReq>((d, m) => d.OnDispatch(m));
		On<MsgCheatAns>((d, m) => d.OnDispatch(m));
		On<MsgCheatReq>((d, m) => d.OnDispatch(m));
		On<MsgCheckMailBoxAns>((d, m) => d.OnDispatch(m));
		On<MsgCheckMailBoxReq>((d, m) => d.OnDispatch(m));
		On<MsgCollectFamiliarityAns>((d, m) => d.OnDispatch(m));
		On<MsgCollectFamiliarityReq>((d, m) => d.OnDispatch(m));
		On<MsgCombineCarAns>((d, m) => d.OnDispatch(m));
		On<MsgCombineCarReq>((d, m) => d.OnDispatch(m));
		On<MsgCombinePartsAns>((d, m) => d.OnDispatch(m));
		On<MsgCombinePartsReq>((d, m) => d.OnDispatch(m));
		On<MsgCreateBattleAns>((d, m) => d.OnDispatch(m));
		On<MsgCustomizeCarAns>((d, m) => d.OnDispatch(m));
		On<MsgCustomizeCarReq>((d, m) => d.OnDispatch(m));
		On<MsgData>((d, m) => d.OnDispatch(m));
		On<MsgDataPatchEnd>((d, m) => d.OnDispatch(m));
		On<MsgDateProposeAns>((d, m) => d.OnDispatch(m));
		On<MsgDateProposeReq>((d, m) => d.OnDispatch(m));
		On<MsgDateResultAns>((d, m) => d.OnDispatch(m));
		On<MsgDateStartAns>((d, m) => d.OnDispatch(m));
		On<MsgDateStartReq>((d, m) => d.OnDispatch(m));
		On<MsgDateStopReq>((d, m) => d.OnDispatch(m));
		On<MsgDelFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgDelFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgDelInvitationAns>((d, m) => d.OnDispatch(m));
		On<MsgDelInvitationReq>((d, m) => d.OnDispatch(m));
		On<MsgDeleteGirlItemAns>((d, m) => d.OnDispatch(m));
		On<MsgDeleteParts>((d, m) => d.OnDispatch(m));
		On<MsgDeliveryPromotionAns>((d, m) => d.OnDispatch(m));
		On<MsgDisassembleCarAns>((d, m) => d.OnDispatch(m));
		On<MsgDisassembleCarReq>((d, m) => d.OnDispatch(m));
		On<MsgDisconnect>((d, m) => d.OnDispatch(m));
		On<MsgDownloadTrackAns>((d, m) => d.OnDispatch(m));
		On<MsgDownloadTrackReq>((d, m) => d.OnDispatch(m));
		On<MsgDrawCarAns>((d, m) => d.OnDispatch(m));
		On<MsgEndData>((d, m) => d.OnDispatch(m));
		On<MsgEquipPartsReq>((d, m) => d.OnDispatch(m));
		On<MsgError>((d, m) => d.OnDispatch(m));
		On<MsgEventRaceRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgEventRaceRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgExhibitCarAns>((d, m) => d.OnDispatch(m));
		On<MsgExhibitCarReq>((d, m) => d.OnDispatch(m));
		On<MsgExpandSlotAns>((d, m) => d.OnDispatch(m));
		On<MsgExpandSlotReq>((d, m) => d.OnDispatch(m));
		On<MsgFMBoostAns>((d, m) => d.OnDispatch(m));
		On<MsgFMBoostInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgFMBoostInfoReq>((d, m) => d.OnDispatch(m));
		On<MsgFMBoostReq>((d, m) => d.OnDispatch(m));
		On<MsgFirstSelectAns>((d, m) => d.OnDispatch(m));
		On<MsgFriendCandidateListAns>((d, m) => d.OnDispatch(m));
		On<MsgFriendCandidateListReq>((d, m) => d.OnDispatch(m));
		On<MsgFriendListAns>((d, m) => d.OnDispatch(m));
		On<MsgFriendListReq>((d, m) => d.OnDispatch(m));
		On<MsgGetDailyQuestRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetDailyQuestRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgGetGirlMemoryRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetGirlMemoryRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgGetMailItemAns>((d, m) => d.OnDispatch(m));
		On<MsgGetMailItemReq>((d, m) => d.OnDispatch(m));
		On<MsgGetMemoryRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetMemoryRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgGetPriceAns>((d, m) => d.OnDispatch(m));
		On<MsgGetPriceReq>((d, m) => d.OnDispatch(m));
		On<MsgGetQuestRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgGetQuestRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgGetWRaceInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgGetWRaceInfoReq>((d, m) => d.OnDispatch(m));
		On<MsgGiftPartsAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionCritClearAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionCritClearReq>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlExpansionInfoReq>((d, m) => d.OnDispatch(m));
		On<MsgGirlRarityExpandAns>((d, m) => d.OnDispatch(m));
		On<MsgGirlRarityExpandReq>((d, m) => d.OnDispatch(m));
		On<MsgGiveToFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgGiveToFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgInvestigateGirlAns>((d, m) => d.OnDispatch(m));
		On<MsgInviteFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgInviteFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgJoinInAns>((d, m) => d.OnDispatch(m));
		On<MsgJoinInReq>((d, m) => d.OnDispatch(m));
		On<MsgListSocialFriendsAns>((d, m) => d.OnDispatch(m));
		On<MsgListSocialFriendsReq>((d, m) => d.OnDispatch(m));
		On<MsgLoadScript>((d, m) => d.OnDispatch(m));
		On<MsgLockCarAns>((d, m) => d.OnDispatch(m));
		On<MsgLockCarReq>((d, m) => d.OnDispatch(m));
		On<MsgLoginAns>((d, m) => d.OnDispatch(m));
		On<MsgLoginRedirectAns>((d, m) => d.OnDispatch(m));
		On<MsgLoginReq>((d, m) => d.OnDispatch(m));
		On<MsgMasteryExpandAns>((d, m) => d.OnDispatch(m));
		On<MsgMasteryUpAns>((d, m) => d.OnDispatch(m));
		On<MsgNewPart>((d, m) => d.OnDispatch(m));
		On<MsgNicknameAvailableCkeckAns>((d, m) => d.OnDispatch(m));
		On<MsgNicknameAvailableCkeckReq>((d, m) => d.OnDispatch(m));
		On<MsgNotifyEvent>((d, m) => d.OnDispatch(m));
		On<MsgNotifyGirlInfo>((d, m) => d.OnDispatch(m));
		On<MsgNotifyReq>((d, m) => d.OnDispatch(m));
		On<MsgOpenWorldTourAns>((d, m) => d.OnDispatch(m));
		On<MsgOpenWorldTourReq>((d, m) => d.OnDispatch(m));
		On<MsgPingAns>((d, m) => d.OnDispatch(m));
		On<MsgPingReq>((d, m) => d.OnDispatch(m));
		On<MsgPopup>((d, m) => d.OnDispatch(m));
		On<MsgPrevLoginInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgPrevLoginInfoReq>((d, m) => d.OnDispatch(m));
		On<MsgRTMatchReq>((d, m) => d.OnDispatch(m));
		On<MsgRaceAction>((d, m) => d.OnDispatch(m));
		On<MsgRaceRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgRaceRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgRaceZoneListAns>((d, m) => d.OnDispatch(m));
		On<MsgRecommendFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgRecommendFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgReconnectAns>((d, m) => d.OnDispatch(m));
		On<MsgReconnectReq>((d, m) => d.OnDispatch(m));
		On<MsgRefreshEventRaceAns>((d, m) => d.OnDispatch(m));
		On<MsgRefreshEventRaceReq>((d, m) => d.OnDispatch(m));
		On<MsgReloginAns>((d, m) => d.OnDispatch(m));
		On<MsgReloginReq>((d, m) => d.OnDispatch(m));
		On<MsgResetGirlCooltimeAns>((d, m) => d.OnDispatch(m));
		On<MsgScrapCarAns>((d, m) => d.OnDispatch(m));
		On<MsgScriptProgressAns>((d, m) => d.OnDispatch(m));
		On<MsgSearchFriendAns>((d, m) => d.OnDispatch(m));
		On<MsgSearchFriendReq>((d, m) => d.OnDispatch(m));
		On<MsgSelectPassengerAns>((d, m) => d.OnDispatch(m));
		On<MsgSelectPassengerReq>((d, m) => d.OnDispatch(m));
		On<MsgSellCarAns>((d, m) => d.OnDispatch(m));
		On<MsgSellCarReq>((d, m) => d.OnDispatch(m));
		On<MsgSellGirlItemReq>((d, m) => d.OnDispatch(m));
		On<MsgSellPartsReq>((d, m) => d.OnDispatch(m));
		On<MsgSetCurrentCarAns>((d, m) => d.OnDispatch(m));
		On<MsgSetCurrentCarReq>((d, m) => d.OnDispatch(m));
		On<MsgSetMainGirlAns>((d, m) => d.OnDispatch(m));
		On<MsgSetMainGirlReq>((d, m) => d.OnDispatch(m));
		On<MsgSetNicknameAns>((d, m) => d.OnDispatch(m));
		On<MsgSetNicknameReq>((d, m) => d.OnDispatch(m));
		On<MsgSetOptionAns>((d, m) => d.OnDispatch(m));
		On<MsgSetOptionReq>((d, m) => d.OnDispatch(m));
		On<MsgSetQuestStateAns>((d, m) => d.OnDispatch(m));
		On<MsgSetQuestStateReq>((d, m) => d.OnDispatch(m));
		On<MsgSignInAns>((d, m) => d.OnDispatch(m));
		On<MsgSignInReq>((d, m) => d.OnDispatch(m));
		On<MsgStartData>((d, m) => d.OnDispatch(m));
		On<MsgStopMatchAns>((d, m) => d.OnDispatch(m));
		On<MsgStopMatchReq>((d, m) => d.OnDispatch(m));
		On<MsgSyncTime>((d, m) => d.OnDispatch(m));
		On<MsgToMainStage>((d, m) => d.OnDispatch(m));
		On<MsgUpdateCompletionAns>((d, m) => d.OnDispatch(m));
		On<MsgUpdateCompletionReq>((d, m) => d.OnDispatch(m));
		On<MsgUpdateData>((d, m) => d.OnDispatch(m));
		On<MsgUpdateGirlMemoryAns>((d, m) => d.OnDispatch(m));
		On<MsgUpdateGirlMemoryReq>((d, m) => d.OnDispatch(m));
		On<MsgUpdateMyGirlInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgUpdateMyGirlInfoReq>((d, m) => d.OnDispatch(m));
		On<MsgUpdateRaceZoneAns>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeCarAns>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeCarReq>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeInfoAns>((d, m) => d.OnDispatch(m));
		On<MsgUpgradeInfoReq>((d, m) => d.OnDispatch(m));
		On<MsgUploadTrackAns>((d, m) => d.OnDispatch(m));
		On<MsgUploadTrackReq>((d, m) => d.OnDispatch(m));
		On<MsgUseCouponAns>((d, m) => d.OnDispatch(m));
		On<MsgUseCouponReq>((d, m) => d.OnDispatch(m));
		On<MsgUseItemAns>((d, m) => d.OnDispatch(m));
		On<MsgUseItemReq>((d, m) => d.OnDispatch(m));
		On<MsgUseNitroAns>((d, m) => d.OnDispatch(m));
		On<MsgUserData>((d, m) => d.OnDispatch(m));
		On<MsgVisitAns>((d, m) => d.OnDispatch(m));
		On<MsgVisitReq>((d, m) => d.OnDispatch(m));
		On<MsgWRaceRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgWRaceRewardReq>((d, m) => d.OnDispatch(m));
		On<MsgWorldTourRewardAns>((d, m) => d.OnDispatch(m));
		On<MsgWorldTourRewardReq>((d, m) => d.OnDispatch(m));
	}

	private static void On<T>(Action<MsgDispatch, T> call) where T : IMessageLite, new()
	{
		tags[typeof(T)] = entries.Count + 1;
		entries.Add(new Entry {
			type = typeof(T),
			parse = s => new T().WeakToBuilder().WeakMergeFrom(s).WeakBuild(),
			call = (d, m) => call(d, (T)m)
		});
	}

	public static int TagOf(Type type)
	{
		int tag;
		return tags.TryGetValue(type, out tag) ? tag : 0;
	}

	public static Type TypeOf(int tag)
	{
		return tag > 0 && tag <= entries.Count ? entries[tag - 1].type : null;
	}

	public int GetMsgId(IMessageLite msg)
	{
		return TagOf(msg.GetType());
	}

	public bool Send(IMessageLite msg)
	{
		return _send != null && _send(GetMsgId(msg), msg);
	}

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
		if (tag <= 0 || tag > entries.Count)
			return false;
		Entry e = entries[tag - 1];
		IMessageLite msg = e.parse(CodedInputStream.CreateInstance(buff, offset, size));
		if (OnMsg != null)
			OnMsg(msg);
		if (!canDispatch(msg))
			return false;
		e.call(this, msg);
		return true;
	}

	public virtual void OnDispatch(MsgAcceptFriendAns msg) { }
	public virtual void OnDispatch(MsgAcceptFriendReq msg) { }
	public virtual void OnDispatch(MsgAddFriendAns msg) { }
	public virtual void OnDispatch(MsgAddFriendReq msg) { }
	public virtual void OnDispatch(MsgAuthAns msg) { }
	public virtual void OnDispatch(MsgAuthReq msg) { }
	public virtual void OnDispatch(MsgBattleCancelAns msg) { }
	public virtual void OnDispatch(MsgBattleClearAns msg) { }
	public virtual void OnDispatch(MsgBattleClearReq msg) { }
	public virtual void OnDispatch(MsgBattleGo msg) { }
	public virtual void OnDispatch(MsgBattleMatchAns msg) { }
	public virtual void OnDispatch(MsgBattleMatchReq msg) { }
	public virtual void OnDispatch(MsgBattleMatchResult msg) { }
	public virtual void OnDispatch(MsgBattleReady msg) { }
	public virtual void OnDispatch(MsgBattleResultAns msg) { }
	public virtual void OnDispatch(MsgBattleResultReq msg) { }
	public virtual void OnDispatch(MsgBattleStartAns msg) { }
	public virtual void OnDispatch(MsgBattleStartReq msg) { }
	public virtual void OnDispatch(MsgBuyCarAns msg) { }
	public virtual void OnDispatch(MsgBuyCarReq msg) { }
	public virtual void OnDispatch(MsgBuyCoinAns msg) { }
	public virtual void OnDispatch(MsgBuyEventRaceTicketAns msg) { }
	public virtual void OnDispatch(MsgBuyEventRaceTicketReq msg) { }
	public virtual void OnDispatch(MsgBuyFuelAns msg) { }
	public virtual void OnDispatch(MsgBuyFuelReq msg) { }
	public virtual void OnDispatch(MsgBuyItemAns msg) { }
	public virtual void OnDispatch(MsgBuyProductAns msg) { }
	public virtual void OnDispatch(MsgBuyProductReq msg) { }
	public virtual void OnDispatch(MsgCarListAns msg) { }
	public virtual void OnDispatch(MsgCarListReq msg) { }
	public virtual void OnDispatch(MsgCarSlotCostAns msg) { }
	public virtual void OnDispatch(MsgCarSlotCostReq msg) { }
	public virtual void OnDispatch(MsgCarSlotOpenAns msg) { }
	public virtual void OnDispatch(MsgCarSlotOpenReq msg) { }
	public virtual void OnDispatch(MsgChangeParts msg) { }
	public virtual void OnDispatch(MsgChangeRacePresetAns msg) { }
	public virtual void OnDispatch(MsgChangeRacePresetReq msg) { }
	public virtual void OnDispatch(MsgCheatAns msg) { }
	public virtual void OnDispatch(MsgCheatReq msg) { }
	public virtual void OnDispatch(MsgCheckMailBoxAns msg) { }
	public virtual void OnDispatch(MsgCheckMailBoxReq msg) { }
	public virtual void OnDispatch(MsgCollectFamiliarityAns msg) { }
	public virtual void OnDispatch(MsgCollectFamiliarityReq msg) { }
	public virtual void OnDispatch(MsgCombineCarAns msg) { }
	public virtual void OnDispatch(MsgCombineCarReq msg) { }
	public virtual void OnDispatch(MsgCombinePartsAns msg) { }
	public virtual void OnDispatch(MsgCombinePartsReq msg) { }
	public virtual void OnDispatch(MsgCreateBattleAns msg) { }
	public virtual void OnDispatch(MsgCustomizeCarAns msg) { }
	public virtual void OnDispatch(MsgCustomizeCarReq msg) { }
	public virtual void OnDispatch(MsgData msg) { }
	public virtual void OnDispatch(MsgDataPatchEnd msg) { }
	public virtual void OnDispatch(MsgDateProposeAns msg) { }
	public virtual void OnDispatch(MsgDateProposeReq msg) { }
	public virtual void OnDispatch(MsgDateResultAns msg) { }
	public virtual void OnDispatch(MsgDateStartAns msg) { }
	public virtual void OnDispatch(MsgDateStartReq msg) { }
	public virtual void OnDispatch(MsgDateStopReq msg) { }
	public virtual void OnDispatch(MsgDelFriendAns msg) { }
	public virtual void OnDispatch(MsgDelFriendReq msg) { }
	public virtual void OnDispatch(MsgDelInvitationAns msg) { }
	public virtual void OnDispatch(MsgDelInvitationReq msg) { }
	public virtual void OnDispatch(MsgDeleteGirlItemAns msg) { }
	public virtual void OnDispatch(MsgDeleteParts msg) { }
	public virtual void OnDispatch(MsgDeliveryPromotionAns msg) { }
	public virtual void OnDispatch(MsgDisassembleCarAns msg) { }
	public virtual void OnDispatch(MsgDisassembleCarReq msg) { }
	public virtual void OnDispatch(MsgDisconnect msg) { }
	public virtual void OnDispatch(MsgDownloadTrackAns msg) { }
	public virtual void OnDispatch(MsgDownloadTrackReq msg) { }
	public virtual void OnDispatch(MsgDrawCarAns msg) { }
	public virtual void OnDispatch(MsgEndData msg) { }
	public virtual void OnDispatch(MsgEquipPartsReq msg) { }
	public virtual void OnDispatch(MsgError msg) { }
	public virtual void OnDispatch(MsgEventRaceRewardAns msg) { }
	public virtual void OnDispatch(MsgEventRaceRewardReq msg) { }
	public virtual void OnDispatch(MsgExhibitCarAns msg) { }
	public virtual void OnDispatch(MsgExhibitCarReq msg) { }
	public virtual void OnDispatch(MsgExpandSlotAns msg) { }
	public virtual void OnDispatch(MsgExpandSlotReq msg) { }
	public virtual void OnDispatch(MsgFMBoostAns msg) { }
	public virtual void OnDispatch(MsgFMBoostInfoAns msg) { }
	public virtual void OnDispatch(MsgFMBoostInfoReq msg) { }
	public virtual void OnDispatch(MsgFMBoostReq msg) { }
	public virtual void OnDispatch(MsgFirstSelectAns msg) { }
	public virtual void OnDispatch(MsgFriendCandidateListAns msg) { }
	public virtual void OnDispatch(MsgFriendCandidateListReq msg) { }
	public virtual void OnDispatch(MsgFriendListAns msg) { }
	public virtual void OnDispatch(MsgFriendListReq msg) { }
	public virtual void OnDispatch(MsgGetDailyQuestRewardAns msg) { }
	public virtual void OnDispatch(MsgGetDailyQuestRewardReq msg) { }
	public virtual void OnDispatch(MsgGetGirlMemoryRewardAns msg) { }
	public virtual void OnDispatch(MsgGetGirlMemoryRewardReq msg) { }
	public virtual void OnDispatch(MsgGetMailItemAns msg) { }
	public virtual void OnDispatch(MsgGetMailItemReq msg) { }
	public virtual void OnDispatch(MsgGetMemoryRewardAns msg) { }
	public virtual void OnDispatch(MsgGetMemoryRewardReq msg) { }
	public virtual void OnDispatch(MsgGetPriceAns msg) { }
	public virtual void OnDispatch(MsgGetPriceReq msg) { }
	public virtual void OnDispatch(MsgGetQuestRewardAns msg) { }
	public virtual void OnDispatch(MsgGetQuestRewardReq msg) { }
	public virtual void OnDispatch(MsgGetWRaceInfoAns msg) { }
	public virtual void OnDispatch(MsgGetWRaceInfoReq msg) { }
	public virtual void OnDispatch(MsgGiftPartsAns msg) { }
	public virtual void OnDispatch(MsgGirlExpansionCritClearAns msg) { }
	public virtual void OnDispatch(MsgGirlExpansionCritClearReq msg) { }
	public virtual void OnDispatch(MsgGirlExpansionInfoAns msg) { }
	public virtual void OnDispatch(MsgGirlExpansionInfoReq msg) { }
	public virtual void OnDispatch(MsgGirlRarityExpandAns msg) { }
	public virtual void OnDispatch(MsgGirlRarityExpandReq msg) { }
	public virtual void OnDispatch(MsgGiveToFriendAns msg) { }
	public virtual void OnDispatch(MsgGiveToFriendReq msg) { }
	public virtual void OnDispatch(MsgInvestigateGirlAns msg) { }
	public virtual void OnDispatch(MsgInviteFriendAns msg) { }
	public virtual void OnDispatch(MsgInviteFriendReq msg) { }
	public virtual void OnDispatch(MsgJoinInAns msg) { }
	public virtual void OnDispatch(MsgJoinInReq msg) { }
	public virtual void OnDispatch(MsgListSocialFriendsAns msg) { }
	public virtual void OnDispatch(MsgListSocialFriendsReq msg) { }
	public virtual void OnDispatch(MsgLoadScript msg) { }
	public virtual void OnDispatch(MsgLockCarAns msg) { }
	public virtual void OnDispatch(MsgLockCarReq msg) { }
	public virtual void OnDispatch(MsgLoginAns msg) { }
	public virtual void OnDispatch(MsgLoginRedirectAns msg) { }
	public virtual void OnDispatch(MsgLoginReq msg) { }
	public virtual void OnDispatch(MsgMasteryExpandAns msg) { }
	public virtual void OnDispatch(MsgMasteryUpAns msg) { }
	public virtual void OnDispatch(MsgNewPart msg) { }
	public virtual void OnDispatch(MsgNicknameAvailableCkeckAns msg) { }
	public virtual void OnDispatch(MsgNicknameAvailableCkeckReq msg) { }
	public virtual void OnDispatch(MsgNotifyEvent msg) { }
	public virtual void OnDispatch(MsgNotifyGirlInfo msg) { }
	public virtual void OnDispatch(MsgNotifyReq msg) { }
	public virtual void OnDispatch(MsgOpenWorldTourAns msg) { }
	public virtual void OnDispatch(MsgOpenWorldTourReq msg) { }
	public virtual void OnDispatch(MsgPingAns msg) { }
	public virtual void OnDispatch(MsgPingReq msg) { }
	public virtual void OnDispatch(MsgPopup msg) { }
	public virtual void OnDispatch(MsgPrevLoginInfoAns msg) { }
	public virtual void OnDispatch(MsgPrevLoginInfoReq msg) { }
	public virtual void OnDispatch(MsgRTMatchReq msg) { }
	public virtual void OnDispatch(MsgRaceAction msg) { }
	public virtual void OnDispatch(MsgRaceRewardAns msg) { }
	public virtual void OnDispatch(MsgRaceRewardReq msg) { }
	public virtual void OnDispatch(MsgRaceZoneListAns msg) { }
	public virtual void OnDispatch(MsgRecommendFriendAns msg) { }
	public virtual void OnDispatch(MsgRecommendFriendReq msg) { }
	public virtual void OnDispatch(MsgReconnectAns msg) { }
	public virtual void OnDispatch(MsgReconnectReq msg) { }
	public virtual void OnDispatch(MsgRefreshEventRaceAns msg) { }
	public virtual void OnDispatch(MsgRefreshEventRaceReq msg) { }
	public virtual void OnDispatch(MsgReloginAns msg) { }
	public virtual void OnDispatch(MsgReloginReq msg) { }
	public virtual void OnDispatch(MsgResetGirlCooltimeAns msg) { }
	public virtual void OnDispatch(MsgScrapCarAns msg) { }
	public virtual void OnDispatch(MsgScriptProgressAns msg) { }
	public virtual void OnDispatch(MsgSearchFriendAns msg) { }
	public virtual void OnDispatch(MsgSearchFriendReq msg) { }
	public virtual void OnDispatch(MsgSelectPassengerAns msg) { }
	public virtual void OnDispatch(MsgSelectPassengerReq msg) { }
	public virtual void OnDispatch(MsgSellCarAns msg) { }
	public virtual void OnDispatch(MsgSellCarReq msg) { }
	public virtual void OnDispatch(MsgSellGirlItemReq msg) { }
	public virtual void OnDispatch(MsgSellPartsReq msg) { }
	public virtual void OnDispatch(MsgSetCurrentCarAns msg) { }
	public virtual void OnDispatch(MsgSetCurrentCarReq msg) { }
	public virtual void OnDispatch(MsgSetMainGirlAns msg) { }
	public virtual void OnDispatch(MsgSetMainGirlReq msg) { }
	public virtual void OnDispatch(MsgSetNicknameAns msg) { }
	public virtual void OnDispatch(MsgSetNicknameReq msg) { }
	public virtual void OnDispatch(MsgSetOptionAns msg) { }
	public virtual void OnDispatch(MsgSetOptionReq msg) { }
	public virtual void OnDispatch(MsgSetQuestStateAns msg) { }
	public virtual void OnDispatch(MsgSetQuestStateReq msg) { }
	public virtual void OnDispatch(MsgSignInAns msg) { }
	public virtual void OnDispatch(MsgSignInReq msg) { }
	public virtual void OnDispatch(MsgStartData msg) { }
	public virtual void OnDispatch(MsgStopMatchAns msg) { }
	public virtual void OnDispatch(MsgStopMatchReq msg) { }
	public virtual void OnDispatch(MsgSyncTime msg) { }
	public virtual void OnDispatch(MsgToMainStage msg) { }
	public virtual void OnDispatch(MsgUpdateCompletionAns msg) { }
	public virtual void OnDispatch(MsgUpdateCompletionReq msg) { }
	public virtual void OnDispatch(MsgUpdateData msg) { }
	public virtual void OnDispatch(MsgUpdateGirlMemoryAns msg) { }
	public virtual void OnDispatch(MsgUpdateGirlMemoryReq msg) { }
	public virtual void OnDispatch(MsgUpdateMyGirlInfoAns msg) { }
	public virtual void OnDispatch(MsgUpdateMyGirlInfoReq msg) { }
	public virtual void OnDispatch(MsgUpdateRaceZoneAns msg) { }
	public virtual void OnDispatch(MsgUpgradeCarAns msg) { }
	public virtual void OnDispatch(MsgUpgradeCarReq msg) { }
	public virtual void OnDispatch(MsgUpgradeInfoAns msg) { }
	public virtual void OnDispatch(MsgUpgradeInfoReq msg) { }
	public virtual void OnDispatch(MsgUploadTrackAns msg) { }
	public virtual void OnDispatch(MsgUploadTrackReq msg) { }
	public virtual void OnDispatch(MsgUseCouponAns msg) { }
	public virtual void OnDispatch(MsgUseCouponReq msg) { }
	public virtual void OnDispatch(MsgUseItemAns msg) { }
	public virtual void OnDispatch(MsgUseItemReq msg) { }
	public virtual void OnDispatch(MsgUseNitroAns msg) { }
	public virtual void OnDispatch(MsgUserData msg) { }
	public virtual void OnDispatch(MsgVisitAns msg) { }
	public virtual void OnDispatch(MsgVisitReq msg) { }
	public virtual void OnDispatch(MsgWRaceRewardAns msg) { }
	public virtual void OnDispatch(MsgWRaceRewardReq msg) { }
	public virtual void OnDispatch(MsgWorldTourRewardAns msg) { }
	public virtual void OnDispatch(MsgWorldTourRewardReq msg) { }
}
