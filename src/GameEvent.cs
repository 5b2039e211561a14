using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's events: the network handlers raise them when data changes or an answer arrives,
/// and open screens and popups subscribe to redraw. An event that is raised without a check
/// starts with an empty handler, so raising it with no subscriber does nothing.
/// </summary>
public class GameEvent
{
	public delegate void OnUserdataChange();
	public delegate void PrevLoginInfo(MsgPrevLoginInfoAns msg);
	public delegate void FriendListCallback(MsgFriendListAns msg);
	public delegate void FriendListAddCallback(FriendInfo fInfo);
	public delegate void FriendListRemoveCallback(UserId userId);
	public delegate void FriendRequestCallback(MsgFriendListAns msg);
	public delegate void FriendRequestRemoveCallback(UserId userId);
	public delegate void FriendRecommendedCountResetCallback(int result);
	public delegate void OnNetworkReqAnswer(int msgId, int result, string param = null);

	private static readonly GameEvent instance = new GameEvent();

	public static GameEvent Instance
	{
		get { return instance; }
	}

	public OnUserdataChange onUserdataChange = delegate { };
	public Action onGirldataChange = delegate { };
	public Action onBattleMapChange = delegate { };
	public Action onAchievementChange = delegate { };
	public Action<string> onNetworkEvent = delegate { };
	public Action<string, int> onLoadingProgress = delegate { };
	public OnNetworkReqAnswer onNetworkReqAnswer = delegate { };
	public Action<MsgSetCurrentCarAns, int> onSetCurrentCarAns = delegate { };
	/// <summary>Null while no screen listens, which the sender checks.</summary>
	public Action<EventCheckerType> onAttendRenewListener;

	public static Action onMailBoxChange = delegate { };
	public static Action onFriendChange = delegate { };
	public static Action onGirlMemoryChange = delegate { };
	public static Action onReconnect = delegate { };
	public static Action onRefreshEventRace = delegate { };
	public static Action onChangeRacePresetAns = delegate { };
	public static Action<int> onTourNumChange = delegate { };
	public static Action<GameObject, Vector3, float> onCarPos = delegate { };
	public static Action<MsgFMBoostAns> onFMBoostAns = delegate { };
	public static Action<MsgFMBoostInfoAns> onFMBoostInfoAns = delegate { };
	public static Action<MsgNicknameAvailableCkeckAns> onNicknameAvailableCkeckAns = delegate { };
	public static Action<MsgSetNicknameAns> onSetNicknameAns = delegate { };
	public static Action<MsgDisassembleCarAns> onDisassembleCarAns = delegate { };
	public static Action<MsgBattleMatchAns> battleMatchAnsCallback = delegate { };
	public static Action<MsgBattleMatchResult> battleMatchResultCallback = delegate { };
	public static Action<bool> hspLoginCallback = delegate { };
	public static Action<bool> hspLogoutCallback = delegate { };
	public static Action<bool> toastTermsAgreeCallback = delegate { };
	public static Action<IList<FriendInfo>> friendCandidateListCallback = delegate { };
	public static Action<UserId, int> friendSearchRemoveCallback = delegate { };
	public static FriendListCallback friendListCallback = delegate { };
	public static FriendListAddCallback friendListAddCallback = delegate { };
	public static FriendListAddCallback friendPointResetCallback = delegate { };
	public static FriendListRemoveCallback friendListRemoveCallback = delegate { };
	public static FriendRequestCallback friendRequestCallback = delegate { };
	public static FriendRequestRemoveCallback friendRequestRemoveCallback = delegate { };
	public static FriendRecommendedCountResetCallback friendRecommendedCountResetCallback = delegate { };
	/// <summary>The answer to the previous-login query; a login flow puts its own handler in.</summary>
	public static PrevLoginInfo prevLoginInfo = _PrevLoginInfo;

	/// <summary>The handler of prevLoginInfo while no login flow waits for the answer.</summary>
	public static void _PrevLoginInfo(MsgPrevLoginInfoAns msg)
	{
	}
}
