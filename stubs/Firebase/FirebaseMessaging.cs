// Stands in for Firebase Cloud Messaging's FirebaseMessaging (Firebase.Messaging): it takes subscriptions and topics; no token or message arrives.
using System;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add { UnityEngine.Debug.Log("FirebaseMessaging: waiting for a push token"); }
			remove { }
		}

		public static void Subscribe(string topic)
		{
			UnityEngine.Debug.Log("FirebaseMessaging: subscribed to " + topic);
		}

		public static void Unsubscribe(string topic)
		{
		}
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
	}
}
