// Stands in for Prime31's GoogleIABManager (Google Play in-app billing plugin): the billing events, raised on a later frame as the store's answers come.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GoogleIABManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;

		/// <summary>
		/// Nothing in this stub raises billingNotSupportedEvent; the plugin raises it when billing
		/// is not available.
		/// </summary>
		public static event Action<string> billingNotSupportedEvent;

		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

		/// <summary>
		/// Nothing here raises queryInventoryFailedEvent either, so an inventory query always ends
		/// in queryInventorySucceededEvent.
		/// </summary>
		public static event Action<string> queryInventoryFailedEvent;

		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

		public static event Action<GooglePurchase> purchaseSucceededEvent;

		public static event Action<string, int> purchaseFailedEvent;

		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

		public static event Action<string> consumePurchaseFailedEvent;

		private static GoogleIABManager instance;

		private readonly Queue<Action> answers = new Queue<Action>();

		private void Update()
		{
			int count = answers.Count;
			for (int i = 0; i < count; i++)
			{
				answers.Dequeue()();
			}
		}

		/// <summary>Queues an answer of the store; it is raised on the next frame, as the store answers from its own thread.</summary>
		private static void Answer(Action answer)
		{
			if (instance == null)
			{
				var go = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GoogleIABManager>();
			}
			instance.answers.Enqueue(answer);
		}

		internal static void BillingSupported()
		{
			Answer(() => billingSupportedEvent?.Invoke());
		}

		internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Answer(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
		}

		internal static void PurchaseSucceeded(GooglePurchase purchase)
		{
			Answer(() =>
			{
				purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
				purchaseSucceededEvent?.Invoke(purchase);
			});
		}

		internal static void PurchaseFailed(string error, int response)
		{
			Answer(() => purchaseFailedEvent?.Invoke(error, response));
		}

		internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			Answer(() => consumePurchaseSucceededEvent?.Invoke(purchase));
		}

		internal static void ConsumePurchaseFailed(string error)
		{
			Answer(() => consumePurchaseFailedEvent?.Invoke(error));
		}
	}
}
