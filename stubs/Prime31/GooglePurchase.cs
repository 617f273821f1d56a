// Stands in for Prime31's GooglePurchase (Google Play in-app billing plugin): one purchase of a product.
namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			Purchased
		}

		public string productId;

		public string originalJson;

		public string signature;

		public GooglePurchaseState purchaseState;

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", purchaseState: " + purchaseState;
		}
	}
}
