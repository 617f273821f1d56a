// Stands in for the storage of Easy Save 2: a save file (or PlayerPrefs key) holds tagged values, each as JSON, encrypted with the settings' password if they say so.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A file is a JSON object from tag to {"e": encrypted, "v": text}. A path without "?tag=" names a file that
/// holds one value under the empty tag. Relative file paths are under Application.persistentDataPath; with
/// SaveLocation.PlayerPrefs the file's text is the PlayerPrefs string of that name.
/// </summary>
internal static class ES2Store
{
	private const string TagMark = "?tag=";

	public static ES2Settings Default(ES2Settings settings)
	{
		return settings ?? new ES2Settings();
	}

	/// <summary>Splits "file?tag=x" into its file and tag ("" when there is no tag).</summary>
	public static string Split(string path, out string tag)
	{
		int i = path.IndexOf(TagMark, StringComparison.Ordinal);
		if (i < 0)
		{
			tag = string.Empty;
			return path;
		}
		tag = path.Substring(i + TagMark.Length);
		return path.Substring(0, i);
	}

	public static bool FileExists(string file, ES2Settings settings)
	{
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
		{
			return PlayerPrefs.HasKey(file);
		}
		return File.Exists(FullPath(file));
	}

	/// <summary>The tags of a file, or null when there is no such file.</summary>
	public static JObject Read(string file, ES2Settings settings)
	{
		if (!FileExists(file, settings))
		{
			return null;
		}
		string text = settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs ? PlayerPrefs.GetString(file) : File.ReadAllText(FullPath(file));
		return string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
	}

	public static void Write(string file, JObject tags, ES2Settings settings)
	{
		string text = tags.ToString(Formatting.None);
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
		{
			PlayerPrefs.SetString(file, text);
			PlayerPrefs.Save();
			return;
		}
		string full = FullPath(file);
		Directory.CreateDirectory(Path.GetDirectoryName(full));
		File.WriteAllText(full, text);
	}

	public static void DeleteFile(string file, ES2Settings settings)
	{
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
		{
			PlayerPrefs.DeleteKey(file);
			PlayerPrefs.Save();
		}
		else if (File.Exists(FullPath(file)))
		{
			File.Delete(FullPath(file));
		}
	}

	/// <summary>A value as it is kept under its tag.</summary>
	public static JObject Entry<T>(T value, ES2Settings settings)
	{
		string json = JsonConvert.SerializeObject(value, UnityFieldContractResolver.Settings);
		if (!settings.encrypt)
		{
			return new JObject { ["e"] = false, ["v"] = json };
		}
		return new JObject { ["e"] = true, ["v"] = Encrypt(json, settings.encryptionPassword) };
	}

	/// <summary>The value kept under a tag; throws when the tag is missing or the password does not open it.</summary>
	public static T Value<T>(JObject tags, string tag, ES2Settings settings)
	{
		if (tags == null || !(tags[tag] is JObject entry))
		{
			throw new KeyNotFoundException("Easy Save: no data under the tag \"" + tag + "\"");
		}
		string json = (string)entry["v"];
		if ((bool)entry["e"])
		{
			json = Decrypt(json, settings.encryptionPassword);
		}
		return JsonConvert.DeserializeObject<T>(json, UnityFieldContractResolver.Settings);
	}

	private static string FullPath(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	/// <summary>AES-256-CBC with a random IV, then an HMAC-SHA256 over IV and text; both keys come from the password.</summary>
	private static string Encrypt(string plain, string password)
	{
		Keys(password, out byte[] key, out byte[] macKey);
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
			byte[] body = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(body, 0);
			cipher.CopyTo(body, aes.IV.Length);
			byte[] mac = HMACSHA256.HashData(macKey, body);
			byte[] all = new byte[body.Length + mac.Length];
			body.CopyTo(all, 0);
			mac.CopyTo(all, body.Length);
			return Convert.ToBase64String(all);
		}
	}

	private static string Decrypt(string data, string password)
	{
		Keys(password, out byte[] key, out byte[] macKey);
		byte[] all = Convert.FromBase64String(data);
		const int ivLength = 16, macLength = 32;
		if (all.Length < ivLength + macLength)
		{
			throw new CryptographicException("Easy Save: the data is too short");
		}
		byte[] body = new byte[all.Length - macLength];
		Array.Copy(all, body, body.Length);
		byte[] mac = new byte[macLength];
		Array.Copy(all, body.Length, mac, 0, macLength);
		if (!CryptographicOperations.FixedTimeEquals(mac, HMACSHA256.HashData(macKey, body)))
		{
			throw new CryptographicException("Easy Save: the password does not open this data");
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] iv = new byte[ivLength];
			Array.Copy(body, iv, ivLength);
			byte[] cipher = new byte[body.Length - ivLength];
			Array.Copy(body, ivLength, cipher, 0, cipher.Length);
			return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
		}
	}

	private static void Keys(string password, out byte[] key, out byte[] macKey)
	{
		byte[] hash = SHA512.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty));
		key = new byte[32];
		macKey = new byte[32];
		Array.Copy(hash, 0, key, 0, 32);
		Array.Copy(hash, 32, macKey, 0, 32);
	}
}
