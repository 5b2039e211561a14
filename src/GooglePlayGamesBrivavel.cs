/*
 * Wraps Google Play Games for sign-in, achievements, leaderboards and two-player real-time rooms,
 * through one lazily created instance. Init activates the platform and reads an XML resource that
 * maps readable names to Play Games ids, which the achievement and score calls look up. Room calls
 * require a successful sign-in; otherwise they only start sign-in and return, so the caller must
 * retry. The instance is its own room listener. On connection it records both participant ids,
 * picks a boss and sends its account id. Incoming bytes are deserialized into GPGPacket subclasses
 * and passed on to Session or BattleManager.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;


/// <summary>
/// GPGS plugin usage : 
/// 1. Login
/// GooglePlayGamesBrivavel.Instance.SignIn();
/// GooglePlayGamesBrivavel.Instance.SignOut();
///
/// 2. Achievement
/// GooglePlayGamesBrivavel.Instance.IncrementAchievement(name, steps);
/// GooglePlayGamesBrivavel.Instance.ShowAchievementsUI();
/// 
/// 3. LeaderBoard
/// GooglePlayGamesBrivavel.Instance.ReportScore(name, score);
/// GooglePlayGamesBrivavel.Instance.ShowLeaderboardUI();
/// 
/// 3. RealTimeMultiplayer
/// GooglePlayGamesBrivavel.Instance.CreateWithInvitationScreen();
/// GooglePlayGamesBrivavel.Instance.AcceptFromInbox(); : waitingpopup
/// GooglePlayGamesBrivavel.Instance.AcceptInvitation(invitationId); quest.invitationId
/// 
/// PlayGamesPlatform.Instance.RealTime.LeaveRoom();
/// 
/// -> 한계점
/// Max 2 user in room!!
/// </summary>
public class GooglePlayGamesBrivavel : RealTimeMultiplayerListener
{
    /// <summary>
    /// Created and initialised on the first read of Instance.
    /// </summary>
    private static GooglePlayGamesBrivavel instance;

    /// <summary>
    /// Both ids are empty until OnRoomConnected fills them. SendMessage always targets the opponent
    /// id.
    /// </summary>
    private string mMyParticipantId = string.Empty;
    private string mOpponenetParticipantId = string.Empty;
    private Dictionary<string, string> resourceName2Id;
    private Invitation currentInvitation;
    private bool shouldAutoAccept;
    private bool isSetupDone;
    /// <summary>
    /// Set only by a successful Authenticate callback and cleared by SignOut.
    /// </summary>
    public bool isAuthenticateSuccess;
    /// <summary>
    /// The waiting popup from CreateWithInvitationScreen, closed when the room reports its result.
    /// </summary>
    private Popup waitingPopup;
    /// <summary>
    /// True on the device whose own id is first in the connected participant list. It decides which
    /// account id becomes the match id.
    /// </summary>
    private bool isBoss;

    public static GooglePlayGamesBrivavel Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new GooglePlayGamesBrivavel();
                instance.Init();
            }

            return instance;
        }
    }

    public void Init()
    {
        // The guard keeps repeated calls from activating the platform again and from re-adding
        // keys, which Dictionary.Add would reject.
        if(!isSetupDone)
        {
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

            resourceName2Id = new Dictionary<string, string>();
            TextAsset googlePlayData = Resources.Load( "GameData/googlePlayGameData" ) as TextAsset;

            XmlDocument doc = new XmlDocument();
            // If the resource is not found, the as-cast yields null and reading text throws.
            doc.LoadXml( googlePlayData.text );

            XmlNodeList datas = doc.GetElementsByTagName("string");

            foreach (XmlElement node in datas)
	        {
                 // Each string element's name attribute maps to its first child's text. Duplicate
                 // names throw.
                 resourceName2Id.Add(node.GetAttribute("name"), node.FirstChild.Value);
	        }

            isSetupDone = true;
        }
    }

    public void SignIn()
    {
        Social.localUser.Authenticate((bool success)=> 
        {
            if(success)
            {
                isAuthenticateSuccess = true;
                // Invitations are handled only after a successful sign-in.
                PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
            }
        });
    }

    public void SignOut()
    {
        isAuthenticateSuccess = false;
        ((PlayGamesPlatform)Social.Active).SignOut();
    }

    // for achievement
    public void IncrementAchievement(string achievementName, int steps = 1, Action<bool> callback = null)
    {
        // Unknown names return silently and the callback is never invoked. The same applies to
        // ReportScore.
        if(resourceName2Id == null) return;
        if(!resourceName2Id.ContainsKey(achievementName)) return;

        string id = resourceName2Id[achievementName];
        ((PlayGamesPlatform)Social.Active).IncrementAchievement( id, steps, callback );
    }

    public void ReportScore(string leaderboardName, long score = 0, Action<bool> callback = null)
    {
        if (resourceName2Id == null) return;
        if (!resourceName2Id.ContainsKey(leaderboardName)) return;

        string id = resourceName2Id[leaderboardName];
        Social.ReportScore(score, id, callback);
    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

    // realtime multiplayer functions
    public void CreateQuickGame()
    {
    }

    public void CreateWithInvitationScreen()
    {
        if(!isAuthenticateSuccess)
        {
            SignIn();
            return;
        }

        // The popup's cancel button leaves the room being created.
        waitingPopup = PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, string.Empty ,
            GameData.Instance.GetGameText("GPG_RTMP_waiting_text"), GameData.Instance.GetGameText("popup_common_cancel"), 

            () => { GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom(); }, Vector3.zero);

        // Requests exactly one opponent, with a minimum and maximum of 1 and variant 0, which
        // matches the two-player limit.
        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, GooglePlayGamesBrivavel.Instance);
    }

    public void AcceptFromInbox()
    {
        if(!isAuthenticateSuccess)
        {
            SignIn();
            return;
        }
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(GooglePlayGamesBrivavel.Instance);
    }

    public void AcceptInvitation(string invitationId)
    {
        if(!isAuthenticateSuccess)
        {
            SignIn();
            return;
        }
        PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, GooglePlayGamesBrivavel.Instance);
    }

    public string MyParticipantId
    {
        get
        {
            return mMyParticipantId;
        }
    }

    public string OpponentParticipantId
    {
        get
        {
            return mOpponenetParticipantId;
        }
    }

    public void OnRoomConnected(bool success)
    {
        if(waitingPopup != null)
        {
            waitingPopup.Close();
        }

        if(success)
        {
            PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("GPG_RTMP_room_success"), 1f);

            mMyParticipantId = GetSelf().ParticipantId;
            // Both devices apply the same rule to the participant list, so exactly one of them
            // should see itself at index 0.
            isBoss = GetRacers()[0].ParticipantId == mMyParticipantId;
            // Keeps the last participant that is not self. With two players that is the only
            // opponent.
            for (int i = 0; i < GetRacers().Count; ++i)
            {
                if (GetRacers()[i].ParticipantId != mMyParticipantId)
                {
                    mOpponenetParticipantId = GetRacers()[i].ParticipantId;
                }
            }

            GPGP_MyAccount account = new GPGP_MyAccount();
            account.myAccount = Session.Instance.sessionInfo.Accountid;
            // Sent reliably so the opponent can build the match request.
            SendMessage(account, true);
        }
        else
        {
            PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("GPG_RTMP_room_fail"), 1f);
        }
    }

    public void OnLeftRoom()
    {
        PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("GPG_RTMP_room_fail"), 1f);
    }

    public void OnPeersConnected(string[] peers)
    {
    }

    public void OnPeersDisconnected(string[] peers)
    {
    }

    public void OnRoomSetupProgress(float percent)
    {
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // The binder limits deserialization to GPGPacket types. Malformed data or other types
        // raise SerializationException, and the message is then dropped.
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new PacketBinder();
        MemoryStream ms = new MemoryStream(data);
        object obj;
        try
        {
            obj = formatter.Deserialize(ms);
        }
        catch (SerializationException)
        {
            return;
        }

        if(obj is GPGP_MyAccount)
        {
            // Both sides send the boss's account id. For example, if A is boss, A answers B's
            // packet with A's id, and B answers A's packet with A's id as well.
            Session.Instance._.Send(MsgRTMatchReq.CreateBuilder()
                .SetMatchid(isBoss ? Session.Instance.sessionInfo.Accountid : (obj as GPGP_MyAccount).myAccount).BuildPartial());
        }
        else if(obj is GPGP_DriftAction)
        {
            if(BattleManager.Instance != null)
            {
                // The packet carries the grade as an int, which is cast back to GRADE_TYPE here.
                BattleManager.Instance.OnEnemyDriftResult((GRADE_TYPE)((obj as GPGP_DriftAction).grade));
            }
        }
        else if (obj is GPGP_PerfectStartAction)
        {
            if (BattleManager.Instance != null)
            {
                BattleManager.Instance.OnEnemyPerfectStart();
            }
        }
        else if (obj is GPGP_UseBoosterAction)
        {
            if (BattleManager.Instance != null)
            {
                BattleManager.Instance.OnEnemyUseBooster();
            }
        }
    }

    private Participant GetSelf()
    {
        return PlayGamesPlatform.Instance.RealTime.GetSelf();
    }

    private List<Participant> GetRacers()
    {
        return PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
    }

    private Participant GetParticipant(string participantId)
    {
        return PlayGamesPlatform.Instance.RealTime.GetParticipant(participantId);
    }

    public void OnInvitationReceived(Invitation inv, bool _shouldAutoAccept)
    {
        currentInvitation = inv;
        shouldAutoAccept = _shouldAutoAccept;

        // An auto-accepted invitation joins at once. Otherwise a two-button popup lets the player
        // accept or decline.
        if (shouldAutoAccept)
        {
            AcceptInvitation(currentInvitation.InvitationId);
        }
        else
        {
            PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.TEXT, string.Empty, 
                string.Format(GameData.Instance.GetGameText("GPG_RTMP_invite_text"), currentInvitation.Inviter.DisplayName),
                GameData.Instance.GetGameText("accept"), GameData.Instance.GetGameText("decline"), 
                (bool b) => {
                    if(b) AcceptInvitation(currentInvitation.InvitationId);
                    else DeclineInvitation();
                }, Vector3.zero);
        }
    }

    public Invitation Invitation
    {
        get
        {
            return currentInvitation;
        }
    }

    public bool ShouldAutoAccept
    {
        get
        {
            return shouldAutoAccept;
        }
    }

    /// <summary>
    /// Clear runs even when there was no invitation to decline.
    /// </summary>
    public void DeclineInvitation()
    {
        if (currentInvitation != null)
        {
            PlayGamesPlatform.Instance.RealTime.DeclineInvitation(currentInvitation.InvitationId);
        }
        Clear();
    }

    public void Clear()
    {
        currentInvitation = null;
        shouldAutoAccept = false;
    }

    /// <summary>
    /// Serializes without a binder and sends only to the opponent id, so it must follow
    /// OnRoomConnected.
    /// </summary>
    public void SendMessage(GPGPacket packet, bool isReliable)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        formatter.Serialize(ms, packet);
        byte[] gpgPacket = ms.ToArray();

        PlayGamesPlatform.Instance.RealTime.SendMessage(isReliable, mOpponenetParticipantId, gpgPacket);
    }

    public void LeaveRoom()
    {
        if(GooglePlayGames.PlayGamesPlatform.Instance != null 
            && GooglePlayGames.PlayGamesPlatform.Instance.RealTime != null)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }
    }

    // only packet types may be created from received data
    private sealed class PacketBinder : SerializationBinder
    {
        /// <summary>
        /// Looks the name up only in the assembly that defines GPGPacket and ignores assemblyName.
        /// A missing type or a non-GPGPacket type throws, and that exception is caught in
        /// OnRealTimeMessageReceived.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type packetType = typeof(GPGPacket).Assembly.GetType(typeName);
            if (packetType == null || !typeof(GPGPacket).IsAssignableFrom(packetType))
            {
                throw new SerializationException("Unexpected packet type: " + typeName);
            }
            return packetType;
        }
    }
}

/// <summary>
/// Common base for packets. Each subclass needs its own Serializable attribute because the
/// attribute is not inherited.
/// </summary>
[Serializable]
public abstract class GPGPacket
{
}

[Serializable]
public class GPGP_MyAccount : GPGPacket
{
    public string myAccount;
}

[Serializable]
public class GPGP_DriftAction : GPGPacket
{
    public int grade;
}
