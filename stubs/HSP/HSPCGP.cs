// Stand-in for the HSP platform SDK (HSPCGP): cross promotion, of which there is none here.
namespace HSPCGP
{
	public enum HSPPromotionState
	{
		HSPPromotionStatePromotionNone,
		HSPPromotionStatePromotion,
		HSPPromotionStateClosed,
		HSPPromotionStateNagle,
	}

	public interface HSPCheckPromotionCB
	{
		void OnCheckPromotion(HSPPromotionState promotionState, HSPResult result);
	}

	/// <summary>A promotion's texts and links; all empty, as there is no promotion.</summary>
	public class HSPPromotionInfo
	{
		public string GetPromotionId() { return string.Empty; }
		public string GetTypeCode() { return string.Empty; }
		public string GetEventUrl(bool landscape) { return string.Empty; }
		public string GetButtonUrl(bool landscape) { return string.Empty; }
		public string GetBubbleText(bool landscape) { return string.Empty; }
		public string GetRewardCode(bool landscape) { return string.Empty; }
		public string GetRewardValue(bool landscape) { return string.Empty; }
		public string GetPromotionBannerLandUrl(bool landscape) { return string.Empty; }
		public string GetPromotionBannerPortUrl(bool landscape) { return string.Empty; }
	}

	public class HSPCGP
	{
		public static HSPPromotionInfo GetPromotionInfo()
		{
			return new HSPPromotionInfo();
		}
	}
}
