// Stands in for ELANNotification of the ELAN local-notification plugin for Android: send() schedules it with ELANManager.
public class ELANNotification
{
	public string message;

	public string title;

	public int repetition;

	/// <summary>Seconds from now until it fires.</summary>
	public long delay;

	public bool useSound;

	public bool useVibration;

	public void send()
	{
		ELANManager.Scheduled.Add(this);
	}
}
