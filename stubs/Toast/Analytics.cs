// Stand-in for the Toast SDK (Toast.Analytics): game analytics; there is no analytics server here, so every trace is accepted and dropped.
namespace Toast.Analytics
{
	public class GameAnalyticsCampaignListener
	{
	}

	public class GameAnalytics
	{
		/// <summary>0 means started.</summary>
		public static int initializeSdk(string appId, string companyId, string appVersion, bool useLoggingUserId)
		{
			return 0;
		}

		public static void setCampaignListener(GameAnalyticsCampaignListener listener) { }
		public static void setUserId(string userId, bool useCampaignOrPromotion) { }
		public static void traceActivation() { }
		public static void traceDeactivation() { }
		public static void traceFriendCount(int friendCount) { }
		public static void tracePurchase(string itemCode, float payment, float unitCost, string currency, int level) { }
		public static void traceMoneyConsumption(string usageCode, string type, int amount, int level) { }
		public static void traceMoneyAcquisition(string usageCode, string type, int amount, int level) { }
		public static void traceLevelUp(int level) { }

		/// <summary>There are no promotions.</summary>
		public static bool isPromotionAvailable()
		{
			return false;
		}

		public static void launchPromotionPage() { }
	}
}
