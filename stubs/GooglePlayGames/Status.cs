// Stands in for Status of Google Play services' Java API (Com.Google.Android.Gms.Common.Api), as the Google Play Games plugin binds it: what Result.getStatus() gives.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}
}
