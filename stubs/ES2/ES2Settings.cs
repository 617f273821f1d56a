// Stands in for ES2Settings of Easy Save 2: where a save goes (file or PlayerPrefs) and the key it is encrypted with.
public class ES2Settings
{
	public enum SaveLocation
	{
		File,
		PlayerPrefs
	}

	public bool encrypt;

	public string encryptionPassword;

	public SaveLocation saveLocation = SaveLocation.File;
}
