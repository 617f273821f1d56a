// Stands in for ELANManager of the ELAN local-notification plugin for Android: it keeps what is scheduled and what was cancelled; nothing fires.
using System.Collections.Generic;

public static class ELANManager
{
	/// <summary>Notifications sent and not cancelled.</summary>
	public static readonly List<ELANNotification> Scheduled = new List<ELANNotification>();

	/// <summary>Notifications that CancelAllNotifications took back.</summary>
	public static readonly List<ELANNotification> Cancelled = new List<ELANNotification>();

	public static void CancelAllNotifications()
	{
		Cancelled.AddRange(Scheduled);
		Scheduled.Clear();
	}
}
