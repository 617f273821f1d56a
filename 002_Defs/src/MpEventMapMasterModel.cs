/*
 * Holds one multiplayer event's map master data, cached as JSON, and answers lookups over its
 * path, treasure and weather arrays. Each lookup scans its array in order and returns the first
 * match. It returns a sentinel (-1, 0 or null) when the array is null or empty, the argument is
 * out of range, or nothing matches. Path ids and indexes convert through the remainder of the id
 * divided by 1000.
 */
using System;
using UnityEngine;

[Serializable]
public class MpEventMapMasterModel : JsonCacheModel
{
	public static string FileName => "mpMapMaster";

	public override int FileFormatVer => 1;

	public int event_id;

	public string map;

	public MpEventMapMasterPathModel[] map_path;

	public MpWeatherRotationModel[] weather;

	public MpEventMapTreasureModel[] treasure;

	public bool ContainMapPathId(int map_path_id)
	{
		if (UnityUtility.IsNullOrEmpty(map_path))
		{
			return false;
		}
		for (int i = 0; i < map_path.Length; i++)
		{
			if (map_path[i].id == map_path_id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first path whose id modulo 1000 equals index; for example, index 3 matches id
	/// 12003. A negative index yields -1.
	/// </summary>
	public int GetMapPathId(int index)
	{
		if (!UnityUtility.IsNullOrEmpty(map_path) && 0 <= index)
		{
			for (int i = 0; i < map_path.Length; i++)
			{
				if (index == map_path[i].id % 1000)
				{
					return map_path[i].id;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Inverse of GetMapPathId: a listed id 12003 yields 3, while an unlisted or negative id yields
	/// -1.
	/// </summary>
	public int GetIndexFromMapPathId(int mapPathId)
	{
		if (UnityUtility.IsNullOrEmpty(map_path) || mapPathId < 0)
		{
			return -1;
		}
		for (int i = 0; i < map_path.Length; i++)
		{
			if (map_path[i].id == mapPathId)
			{
				return mapPathId % 1000;
			}
		}
		return -1;
	}

	public int GetBossAssetId(int map_path_id)
	{
		if (UnityUtility.IsNullOrEmpty(map_path) || map_path_id <= 0)
		{
			return 0;
		}
		for (int i = 0; i < map_path.Length; i++)
		{
			if (map_path[i].id == map_path_id)
			{
				return map_path[i].BossAid;
			}
		}
		return 0;
	}

	public MpEventMapTreasureModel GetTreasure(int treasureBoxId)
	{
		if (UnityUtility.IsNullOrEmpty(treasure) || treasureBoxId < 0)
		{
			return null;
		}
		for (int i = 0; i < treasure.Length; i++)
		{
			if (treasure[i].id == treasureBoxId)
			{
				return treasure[i];
			}
		}
		return null;
	}

	public MpWeatherRotationModel GetWeatherByDateTime(DateTime dateTime)
	{
		if (UnityUtility.IsNullOrEmpty(weather))
		{
			return null;
		}
		for (int i = 0; i < weather.Length; i++)
		{
			MpWeatherRotationModel mpWeatherRotationModel = weather[i];
			if (GameUtility.IsInPeriod(mpWeatherRotationModel.BeginAt, mpWeatherRotationModel.EndAt, dateTime))
			{
				return mpWeatherRotationModel;
			}
		}
		return null;
	}
}
