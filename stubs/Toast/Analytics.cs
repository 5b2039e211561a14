// Stand-in for the Toast SDK (Toast.Analytics): game analytics; there is no analytics server here, so every trace is accepted and dropped.
namespace Toast.Analytics
{
	public class GameAnalyticsCampaignListener
	{
	}

	/// <summary>Calls before initializeSdk throw, as the SDK's do; after it they are accepted and dropped.</summary>
	public class GameAnalytics
	{
		static bool started;

		static void Started()
		{
			if (!started)
				throw new UnityEngine.UnityException("GameAnalytics is not initialized");
		}

		/// <summary>0 means started.</summary>
		public static int initializeSdk(string appId, string companyId, string appVersion, bool useLoggingUserId)
		{
			started = true;
			return 0;
		}

		public static void setCampaignListener(GameAnalyticsCampaignListener listener) { Started(); }
		public static void setUserId(string userId, bool useCampaignOrPromotion) { Started(); }
		public static void traceActivation() { Started(); }
		public static void traceDeactivation() { Started(); }
		public static void traceFriendCount(int friendCount) { Started(); }
		public static void tracePurchase(string itemCode, float payment, float unitCost, string currency, int level) { Started(); }
		public static void traceMoneyConsumption(string usageCode, string type, int amount, int level) { Started(); }
		public static void traceMoneyAcquisition(string usageCode, string type, int amount, int level) { Started(); }
		public static void traceLevelUp(int level) { Started(); }

		/// <summary>There are no promotions.</summary>
		public static bool isPromotionAvailable()
		{
			Started();
			return false;
		}

		public static void launchPromotionPage() { Started(); }
	}
}
