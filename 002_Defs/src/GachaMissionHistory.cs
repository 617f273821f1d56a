/*
 * Pairs a mission_id with how many times it was played.
 */
using System;

/// <summary>
/// ガチャミッション実施履歴
/// </summary>
[Serializable]
public sealed class GachaMissionHistory
{
	public long mission_id;
	public int play_times;
}
