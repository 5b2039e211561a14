// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms), which Google Play Games plugs into: calls go to the active platform; with none, they answer "not signed in".
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser
		{
			get { return Active != null ? Active.localUser : NoUser.Instance; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null)
				Active.ReportScore(score, board, callback);
			else if (callback != null)
				callback(false);
		}

		public static void ShowAchievementsUI()
		{
			if (Active != null)
				Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			if (Active != null)
				Active.ShowLeaderboardUI();
		}

		/// <summary>The user when no platform is active: never signed in.</summary>
		class NoUser : ILocalUser
		{
			internal static readonly NoUser Instance = new NoUser();

			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
					callback(false);
			}
		}
	}
}
