// Stand-in for the HSP platform SDK (HSPPayment, HSPItemDelivery): store purchases and the delivery of what was paid for. Nothing is ever paid here: every purchase answers unpaid and delivery has nothing to deliver, unless a test itself records a paid purchase.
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

	// Products a test has recorded as paid; for tests only, the game never sets these.
	static readonly List<string> paidForTest = new List<string>();

	/// <summary>For tests only: records that the next purchase of this product is paid.</summary>
	public static void RecordPaidPurchaseForTest(string productId)
	{
		lock (paidForTest)
			paidForTest.Add(productId);
	}

	/// <summary>Answers unpaid, unless a test recorded this product as paid: then it succeeds and the item waits for delivery.</summary>
	public static void Purchase(string productId, HSPPurchaseCB callback)
	{
		bool paid;
		lock (paidForTest)
			paid = paidForTest.Remove(productId);
		if (paid)
			HSPItemDelivery.Add(productId);
		if (callback != null)
			callback.OnPurchase(paid ? new HSPResult() : new HSPResult(NotPaidCode, "not paid"));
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

	static readonly List<HSPItemInfo> pending = new List<HSPItemInfo>();
	static long nextSequence = 1;
	static long transactionId = 1;

	internal static void Add(string productId)
	{
		lock (pending)
			pending.Add(new HSPItemInfo(productId, nextSequence++));
	}

	/// <summary>Answers with the paid items not yet delivered: none, unless a test recorded a paid purchase.</summary>
	public static void RequestItemDelivery(HSPRequestItemDeliveryCB callback)
	{
		List<HSPItemInfo> items;
		lock (pending)
			items = new List<HSPItemInfo>(pending);
		if (callback != null)
			callback.OnRequestItemDelivery(new HSPResult(), transactionId, items, string.Empty);
	}

	/// <summary>Marks the listed items of the transaction delivered; they are not offered again.</summary>
	public static void FinishItemDelivery(long transactionId, List<long> itemSequences)
	{
		lock (pending)
		{
			if (transactionId != HSPItemDelivery.transactionId)
				return;
			pending.RemoveAll(i => itemSequences.Contains(i.GetItemSequence()));
			if (pending.Count == 0)
				HSPItemDelivery.transactionId++;
		}
	}
}
