using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Unity 周りの共通処理
/// Helpers used all over the game: labels, object activation, keyed values, number strings and
/// the application pause and quit notices. Most are also extension methods.
/// </summary>
public static partial class UnityUtility
{
	/// <summary>
	/// 度からラジアンへの変換係数
	/// </summary>
	public const float DEG2RAD = (float)(Math.PI / 180.0);

	/// <summary>
	/// Key comparers handed to the game's dictionaries and sets; they compare by value, so no
	/// default comparer has to be looked up for each new collection.
	/// </summary>
	public static readonly IEqualityComparer<int> IntComparer = EqualityComparer<int>.Default;

	public static readonly IEqualityComparer<string> StringComparer = System.StringComparer.Ordinal;

	/// <summary>
	/// Set by Initializer when the application quits. Objects torn down after that must not call
	/// managers that are already gone.
	/// </summary>
	public static bool IsQuitting { get; set; }

	/// <summary>
	/// アプリ終了時の通知
	/// </summary>
	public static event Action OnApplicationQuit;

	/// <summary>
	/// アプリがバックグラウンドに回った時の通知
	/// </summary>
	public static event Action OnApplicationPause;

	public static void TriggerApplicationQuit()
	{
		if (OnApplicationQuit != null)
		{
			OnApplicationQuit();
		}
	}

	public static void TriggerApplicationPause()
	{
		if (OnApplicationPause != null)
		{
			OnApplicationPause();
		}
	}

	/// <summary>
	/// 権限不足の判定
	/// On Android the game keeps its data in the storage that the file access permission opens;
	/// when that permission is refused, the persistent data path comes back empty and the game
	/// cannot go on.
	/// </summary>
	public static bool IsInvalidPermission()
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		return string.IsNullOrEmpty(Application.persistentDataPath);
#else
		return false;
#endif
	}

	#region テキスト
	public static void SetText(this tk2dTextMesh textMesh, string text)
	{
		if (textMesh == null)
		{
			return;
		}
		if (text == null)
		{
			text = string.Empty;
		}
		// The mesh is rebuilt only when the text really changes.
		if (textMesh.text != text)
		{
			textMesh.text = text;
			textMesh.Commit();
		}
	}

	public static void SetText(this tk2dTextMesh textMesh, int num)
	{
		SetText(textMesh, NumString(num));
	}

	/// <summary>
	/// 数値の文字列化 (カンマ区切りなし)
	/// The plain decimal form; save keys are built with it, so it must match int.ToString().
	/// </summary>
	public static string NumString(this int num)
	{
		return num.ToString(CultureInfo.InvariantCulture);
	}

	public static string NumString(this long num)
	{
		return num.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// 桁数 (0 は 1 桁)
	/// </summary>
	public static int GetDigitLength(int num)
	{
		int length = 1;
		long n = Math.Abs((long)num);
		while (n >= 10)
		{
			n /= 10;
			length++;
		}
		return length;
	}

	/// <summary>
	/// 要素を区切り文字でつなげる。例: {4, 9} と "[", ",", "]" で "[4,9]"
	/// </summary>
	public static string MkString<T>(this IEnumerable<T> list, string start, string separator, string end)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(start);
		if (list != null)
		{
			bool first = true;
			foreach (T item in list)
			{
				if (!first)
				{
					sb.Append(separator);
				}
				sb.Append(item);
				first = false;
			}
		}
		sb.Append(end);
		return sb.ToString();
	}

	public static string MkString<T>(this IEnumerable<T> list, string separator)
	{
		return MkString(list, string.Empty, separator, string.Empty);
	}
	#endregion

	#region オブジェクト
	public static void Active(this GameObject obj)
	{
		Active(obj, true);
	}

	public static void Active(this GameObject obj, bool active)
	{
		if (obj != null && obj.activeSelf != active)
		{
			obj.SetActive(active);
		}
	}

	public static void Deactive(this GameObject obj)
	{
		Active(obj, false);
	}

	/// <summary>
	/// Builds an object from the prefab and returns its component T; with no prefab, or a prefab
	/// without T, nothing is left behind and null is returned.
	/// </summary>
	public static T GetComponent<T>(GameObject prefab) where T : Component
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (obj == null)
		{
			return null;
		}
		T component = obj.GetComponent<T>();
		if (component == null)
		{
			UnityEngine.Object.Destroy(obj);
		}
		return component;
	}

	/// <summary>
	/// パーティクル再生 (ポーズの解除)
	/// Only the active particle systems under the object are played, so hidden effects stay off.
	/// </summary>
	public static void PlayParticles(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Play(false);
		}
	}

	/// <summary>
	/// パーティクルのポーズ
	/// A negative time pauses where the particles are; otherwise they are moved to that time first.
	/// </summary>
	public static void PauseParticles(GameObject obj, float time = -1f)
	{
		if (obj == null)
		{
			return;
		}
		ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			if (time >= 0f)
			{
				particles[i].Simulate(time, false, true);
			}
			particles[i].Pause();
		}
	}

	public static void SafeDispose(IDisposable obj)
	{
		if (obj != null)
		{
			obj.Dispose();
		}
	}
	#endregion

	#region コレクション
	public static bool IsNullOrEmpty(this string str)
	{
		return string.IsNullOrEmpty(str);
	}

	public static bool IsNullOrEmpty(this ICollection collection)
	{
		return collection == null || collection.Count == 0;
	}

	/// <summary>
	/// 値の取得。キーが無い時は defaultValue
	/// </summary>
	public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue defaultValue = default(TValue))
	{
		TValue value;
		if (dic != null && dic.TryGetValue(key, out value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// 値の追加。既にあるキーには書かない
	/// Returns whether the value was added.
	/// </summary>
	public static bool AddValue<TKey, TValue>(Dictionary<TKey, TValue> dic, TKey key, TValue value)
	{
		if (dic == null || dic.ContainsKey(key))
		{
			return false;
		}
		dic.Add(key, value);
		return true;
	}

	/// <summary>
	/// A value equal to defaultValue is not written: GetValue with the same default reads it back
	/// from the missing key, which keeps the saved dictionaries small.
	/// </summary>
	public static bool AddValue<TKey, TValue>(Dictionary<TKey, TValue> dic, TKey key, TValue value, TValue defaultValue)
	{
		if (EqualityComparer<TValue>.Default.Equals(value, defaultValue))
		{
			return false;
		}
		return AddValue(dic, key, value);
	}

	public static TKey[] ToKeyArray<TKey, TValue>(Dictionary<TKey, TValue> dic)
	{
		TKey[] keys = new TKey[dic.Count];
		dic.Keys.CopyTo(keys, 0);
		return keys;
	}

	public static List<TKey> ToKeyList<TKey, TValue>(Dictionary<TKey, TValue> dic)
	{
		return new List<TKey>(dic.Keys);
	}

	public static TValue[] ToValueArray<TKey, TValue>(this Dictionary<TKey, TValue> dic)
	{
		TValue[] values = new TValue[dic.Count];
		dic.Values.CopyTo(values, 0);
		return values;
	}

	/// <summary>
	/// 並びをランダムに入れ替える (Fisher-Yates)
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
	#endregion
}
