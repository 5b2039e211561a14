// Stand-in for Google Play Games (GooglePlayGames), plugged into the engine stand-in's UnityEngine.Social: nobody can sign in here, so sign-in, achievements, scores and real-time rooms all answer "not signed in" and nothing is shown.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;

		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		readonly RealTimeMultiplayerClient realTime = new RealTimeMultiplayerClient();
		InvitationReceivedDelegate invitationDelegate;

		/// <summary>
		/// In this stub it is a plain property that changes nothing, whereas the Google Play Games
		/// plugin uses it to switch its debug logging.
		/// </summary>
		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		/// <summary>Makes this the platform behind UnityEngine.Social.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		public RealTimeMultiplayerClient RealTime
		{
			get { return realTime; }
		}

		/// <summary>Kept for invitations; none ever arrive here.</summary>
		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg)
		{
			invitationDelegate = deleg;
		}

		public void SignOut()
		{
		}

		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI()
		{
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		public string userName { get { return string.Empty; } }
		public string id { get { return string.Empty; } }
		public bool isFriend { get { return false; } }
		public bool underage { get { return false; } }

		public bool authenticated
		{
			get { return false; }
		}

		/// <summary>Sign-in cannot happen here: the answer is always false.</summary>
		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		public string ParticipantId { get; private set; }
		public string DisplayName { get; private set; }
	}

	public class Invitation
	{
		public string InvitationId { get; private set; }
		public Participant Inviter { get; private set; }
	}

	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersConnected(string[] participantIds);
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	/// <summary>Real-time rooms; without a signed-in player no room can be made or joined.</summary>
	public class RealTimeMultiplayerClient
	{
		public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			// Here the listener gets OnRoomConnected(false) before the call returns, and never
			// gets OnRoomSetupProgress; the Google Play Games plugin first shows its invitation
			// screen and reports later. The two accept methods below answer the same way.
			listener.OnRoomConnected(false);
		}

		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			listener.OnRoomConnected(false);
		}

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			listener.OnRoomConnected(false);
		}

		public void DeclineInvitation(string invitationId)
		{
		}

		public void LeaveRoom()
		{
		}

		public void SendMessage(bool reliable, string participantId, byte[] data)
		{
		}

		public Participant GetSelf()
		{
			return null;
		}

		public Participant GetParticipant(string participantId)
		{
			return null;
		}

		public List<Participant> GetConnectedParticipants()
		{
			return new List<Participant>();
		}
	}
}
