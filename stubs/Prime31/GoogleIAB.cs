// Stands in for Prime31's GoogleIAB (Google Play in-app billing plugin): billing answers unpaid; a purchase ends as cancelled by the user.
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIAB
	{
		/// <summary>The store's response code for a purchase the user cancelled.</summary>
		private const int ResponseUserCanceled = 1;

		/// <summary>The store's response code for consuming a product that is not owned.</summary>
		private const int ResponseItemNotOwned = 8;

		/// <summary>Purchases bought and not yet consumed: empty, unless a test paid for one.</summary>
		private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

		private static bool nextPurchasePaid;

		private static int orders;

		public static void init(string publicKey)
		{
			GoogleIABManager.BillingSupported();
		}

		public static void enableLogging(bool shouldEnable)
		{
		}

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
		}

		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned), new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku)
		{
			if (!nextPurchasePaid)
			{
				GoogleIABManager.PurchaseFailed("User canceled. (response: " + ResponseUserCanceled + ")", ResponseUserCanceled);
				return;
			}
			nextPurchasePaid = false;
			orders++;
			var purchase = new GooglePurchase
			{
				productId = sku,
				originalJson = "{\"orderId\":\"TEST." + orders + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}",
				signature = "test-signature-" + orders,
				purchaseState = GooglePurchase.GooglePurchaseState.Purchased
			};
			owned.Add(purchase);
			GoogleIABManager.PurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = owned.Find(p => p.productId == sku);
			if (purchase == null)
			{
				GoogleIABManager.ConsumePurchaseFailed("Item not owned. (response: " + ResponseItemNotOwned + ")");
				return;
			}
			owned.Remove(purchase);
			GoogleIABManager.ConsumePurchaseSucceeded(purchase);
		}

		/// <summary>
		/// For tests only (nothing in the game or the start calls it): the next purchaseProduct is paid and
		/// succeeds, instead of being cancelled.
		/// </summary>
		public static void PayNextPurchaseForTest()
		{
			nextPurchasePaid = true;
		}
	}
}
