// Stands in for Prime31's GoogleSkuInfo (Google Play in-app billing plugin): a product the store offers.
namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId;

		public string price;
	}
}
