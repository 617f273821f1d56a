using System;
using UnityEngine;

/// <summary>
/// 補間関数とバトル用の乱数
/// The battle draws its random numbers here, one stream per use (Rkey), so that a resumed battle
/// can draw the same numbers again: SaveSd snapshots the streams with the rest of the resume data,
/// SaveDiskSd writes that snapshot to disk and LoadSd puts it back.
/// </summary>
public static class Mathfx
{
	/// <summary>
	/// 乱数の用途。用途ごとに別の系列を引く
	/// </summary>
	public enum Rkey
	{
		Generic,
		AI,
		Attacks,
		Skill,
		Ability,
		Soul,
		FieldItem,
		FieldObject,
		Gimmick,
		Assault,
		BossSkill,
		BossFirst,
		BossRandom,
		BossForm,
		Num,
	}

	/// <summary>Current state of each stream (never 0).</summary>
	private static readonly uint[] sd = new uint[(int)Rkey.Num];

	/// <summary>The states at the last SaveSd.</summary>
	private static readonly uint[] resumeSd = new uint[(int)Rkey.Num];

	static Mathfx()
	{
		uint seed = (uint)DateTime.Now.Ticks;
		for (int i = 0; i < sd.Length; i++)
		{
			sd[i] = Seed(seed, i);
			resumeSd[i] = sd[i];
		}
	}

	private static uint Seed(uint seed, int index)
	{
		uint s = seed ^ (0x9E3779B9u * (uint)(index + 1));
		return (s != 0) ? s : 0x6D2B79F5u;
	}

	/// <summary>
	/// 0 以上 int.MaxValue 以下の乱数 (xorshift)
	/// </summary>
	public static int Rand(Rkey key)
	{
		uint x = sd[(int)key];
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		sd[(int)key] = x;
		return (int)(x & 0x7FFFFFFFu);
	}

	/// <summary>
	/// min 以上 max 未満の乱数。max が min 以下なら min
	/// </summary>
	public static int Range(Rkey key, int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		long span = (long)max - min;
		return (int)(min + Rand(key) % span);
	}

	/// <summary>
	/// 乱数の状態を中断データとして保存する
	/// </summary>
	public static void SaveSd()
	{
		Array.Copy(sd, resumeSd, sd.Length);
	}

	/// <summary>
	/// 保存した状態をディスクに書き出す
	/// </summary>
	public static void SaveDiskSd()
	{
		int[] rsds = new int[resumeSd.Length];
		for (int i = 0; i < rsds.Length; i++)
		{
			rsds[i] = (int)resumeSd[i];
		}
		SaveManager.Instance.SaveRs(rsds);
	}

	/// <summary>
	/// ディスクの状態から再開する。書かれていない系列は今の状態のまま
	/// </summary>
	public static void LoadSd()
	{
		int[] rsds = SaveManager.Instance.LoadRs();
		int count = Math.Min(rsds.Length, sd.Length);
		for (int i = 0; i < count; i++)
		{
			if (rsds[i] != 0)
			{
				sd[i] = (uint)rsds[i];
			}
		}
		Array.Copy(sd, resumeSd, sd.Length);
	}

	#region 補間
	/// <summary>
	/// x を min..max の範囲で 0..1 にして、両端がなめらかな S 字で返す
	/// </summary>
	public static float SmoothStep(float x, float min, float max)
	{
		if (max <= min)
		{
			return (x < min) ? 0f : 1f;
		}
		float t = Mathf.Clamp01((x - min) / (max - min));
		return t * t * (3f - 2f * t);
	}

	/// <summary>
	/// 正弦の四分の一で減速しながら start から end へ。value は 0..1 に収める
	/// </summary>
	public static float Sinerp(float start, float end, float value)
	{
		float t = Mathf.Clamp01(value);
		return Mathf.Lerp(start, end, (float)Math.Sin(t * Math.PI * 0.5));
	}

	/// <summary>
	/// end を行き過ぎて揺れ戻りながら収まる補間 (減衰するばね)。value 1 で end ちょうど
	/// </summary>
	public static float Berp(float start, float end, float value)
	{
		float t = Mathf.Clamp01(value);
		float k = 1f - (1f - t) * (float)(Math.Exp(-4.0 * t) * Math.Cos(3.0 * Math.PI * t));
		return start + (end - start) * k;
	}

	/// <summary>
	/// 弾み: x が 0.2 進むごとに地面 (0) に着き、跳ねる高さは 1 - x。x 1 で 0
	/// </summary>
	public static float Bounce(float x)
	{
		float t = Mathf.Clamp01(x);
		return Math.Abs((float)Math.Sin(5.0 * Math.PI * t)) * (1f - t);
	}
	#endregion
}
