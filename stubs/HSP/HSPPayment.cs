// Stand-in for the HSP platform SDK (HSPPayment, HSPItemDelivery): store purchases and the delivery of what was paid for. Nothing is ever paid here: every purchase answers unpaid and delivery has nothing to deliver.
using System.Collections.Generic;

public class HSPPayment
{
	/// <summary>Result code of a purchase that was not paid.</summary>
	public const int NotPaidCode = 2;

	public interface HSPPurchaseCB
	{
		void OnPurchase(HSPResult result);
	}

	public interface HSPGoogleProductInfoCB
	{
		void onProductInfos(List<GoogleProductInfo> googleProductInfoList);
	}

	/// <summary>Answers unpaid: nothing is ever paid here.</summary>
	public static void Purchase(string productId, HSPPurchaseCB callback)
	{
		if (callback != null)
			callback.OnPurchase(new HSPResult(NotPaidCode, "not paid"));
	}

	/// <summary>No store is reachable, so no product has a known price.</summary>
	public static void LoadGoogleIabProductInfos(List<string> productIdList, HSPGoogleProductInfoCB callback)
	{
		if (callback != null)
			callback.onProductInfos(new List<GoogleProductInfo>());
	}
}

public class GoogleProductInfo
{
	public string mProductId;
	public string mPrice;
}

public class HSPItemDelivery
{
	public interface HSPRequestItemDeliveryCB
	{
		void OnRequestItemDelivery(HSPResult hspResult, long transactionId, List<HSPItemInfo> itemInfoList, string receipt);
	}

	public class HSPItemInfo
	{
		readonly string itemId;
		readonly long itemSequence;

		public HSPItemInfo(string itemId, long itemSequence)
		{
			this.itemId = itemId;
			this.itemSequence = itemSequence;
		}

		public string GetItemId() { return itemId; }
		public long GetItemSequence() { return itemSequence; }
		public int GetQuantity() { return 1; }
		public string GetStoreId() { return string.Empty; }
		public long GetSentMemberNo() { return 0; }
	}

	/// <summary>Answers with the paid items not yet delivered: none, as nothing is paid.</summary>
	public static void RequestItemDelivery(HSPRequestItemDeliveryCB callback)
	{
		if (callback != null)
			callback.OnRequestItemDelivery(new HSPResult(), 0, new List<HSPItemInfo>(), string.Empty);
	}

	/// <summary>Marks the listed items of the transaction delivered: there are none to mark.</summary>
	public static void FinishItemDelivery(long transactionId, List<long> itemSequences)
	{
	}
}
