// Stands in for Firebase Cloud Messaging's FirebaseMessaging (Firebase.Messaging): it takes subscriptions and topics; no token or message arrives.
using System;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

		public static void Subscribe(string topic)
		{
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
