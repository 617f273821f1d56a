// Stands in for the Partytrack ad-attribution SDK's Unity class: it takes the calls and sends nothing.
public static class Partytrack
{
	public static void start(int appId, string appKey)
	{
		UnityEngine.Debug.Log("Partytrack: started for app " + appId);
	}

	public static void sendEvent(int eventId)
	{
	}

	public static void sendPayment(string itemName, int itemNum, string currency, double price)
	{
	}
}
