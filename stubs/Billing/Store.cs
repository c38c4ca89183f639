// Stand-in for the platform store's in-app billing (Google Play Billing / App Store purchases) that the game's
// IAPManager sells through. It is always reachable, lists no product prices, and answers every purchase as not paid
// (cancelled): nothing is ever charged. Only a test's own call (SetNextPurchasePaidForTests) lets the next purchase
// be paid.
using System;
using UnityEngine;

namespace Billing
{
	public enum PurchaseState { Paid, Cancelled }

	public class ProductInfo
	{
		public string productId;
		public long priceMicros;
		public string currencyCode;
	}

	public static class Store
	{
		static bool s_NextPurchasePaid;

		public static void Initialize(string[] productIds, Action<bool> onInitialized)
		{
			if (onInitialized != null) onInitialized(true);
		}

		//! The store's listing of a product; this stand-in lists none.
		public static ProductInfo GetProductInfo(string productId)
		{
			return null;
		}

		public static void Purchase(string productId, Action<string, PurchaseState> onFinished)
		{
			PurchaseState state = s_NextPurchasePaid ? PurchaseState.Paid : PurchaseState.Cancelled;
			s_NextPurchasePaid = false;
			Debug.Log("Store stand-in: purchase of " + productId + " " + (state == PurchaseState.Paid ? "paid (set by a test)" : "not paid"));
			if (onFinished != null) onFinished(productId, state);
		}

		//! For tests only: the next purchase is paid (true) or, as always otherwise, not paid.
		public static void SetNextPurchasePaidForTests(bool paid)
		{
			s_NextPurchasePaid = paid;
		}
	}
}
