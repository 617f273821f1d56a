/*
 * Classifies dungeons and floors by their floor limitation records and by the player's clear
 * counts. GetDungeonFloorType checks extra and challenge ids first, then the dungeon master, and
 * marks a dungeon limited when any of its floors has a limitation record; IsDungeonLimited builds
 * on it. The limit-over checks and the UI setup compare a limitation's times with the user's clear
 * count for that floor.
 */
using Defs;
using UnityEngine;

public static class DungeonUtility
{
	/// <summary>
	/// ダンジョンの種類を調べる
	/// </summary>
	public static FloorType GetDungeonFloorType(int dungeonId)
	{
        // Extra and challenge dungeons are classified before the master lookup, so they need no
        // dungeon master entry.
        if( GameUtility.IsExtraDungeon(dungeonId) ) {
            return FloorType.Extra;
        }

        if( GameUtility.IsChallengeDungeon(dungeonId) ) {
            return FloorType.Normal;
        }

		var md = MasterManager.Instance.GetDungeon(dungeonId, false);
		if (md == null)
		{
			// A missing dungeon is reported and then treated as Normal.
			GameUtility.FatalError("GameUtility", "Dungeon not found:" + dungeonId);
			return FloorType.Normal;
		}

        // The first limited floor decides the result. The technical flag only picks between the
        // plain and technical variants.
        for( int f = 0, m = md.floors.Length; f < m; ++f ) {
            FloorMasterModel fm = md.floors[f];
            if( IsFloorLimited(fm.id) ) {//何かのステージが制限付き
                return (md.IsTech ? FloorType.LimitedTechnical : FloorType.Limited);
            }
        }

        return (md.IsTech ? FloorType.Technical : FloorType.Normal);
	}

    /// <summary>
    /// 制限付きフロアかどうか
    /// </summary>
    public static bool IsFloorLimited(int floorId)
    {
        var floorLimitation = MasterManager.Instance.GetFloorLimitation(floorId);
        if ( floorLimitation == null )
        {
            return false;
        }
        
        return true;
    }

	/// <summary>
	/// 制限付きダンジョンかどうか
	/// </summary>
	public static bool IsDungeonLimited(int dungeonId)
	{
		var ft = GetDungeonFloorType(dungeonId);
		return ft == FloorType.Limited || ft == FloorType.LimitedTechnical;
	}

    public static bool IsFloorLimitOver(FloorLimitation floorLimitation)
    {
        if ( floorLimitation == null )
        {
            return false;
        }
        // The limit is over once clears reach the allowed times; for example, times 3 with 3
        // clears gives true. A null limitation is never over.
        return floorLimitation.times <= UserManager.Instance.GetFloorClearTimes(floorLimitation.floor_id);
    }

    public static bool IsFloorLimitOver(int floorId)
    {
        return IsFloorLimitOver(MasterManager.Instance.GetFloorLimitation(floorId));
    }

    public static class UI
    {
        /// <summary>
        /// 条件のセットアップ
        /// </summary>
        public static void SetupLimitedCondition(LimitedConditionController limitedCondition, int floorId)
        {
            if ( limitedCondition == null )
            {
                return;
            }
            var floorLimitation = MasterManager.Instance.GetFloorLimitation(floorId);
            if (floorLimitation != null)
            {
                // Remaining clears: for example, times 3 with 1 clear passes 2. A floor without a
                // limitation shows the no-condition state.
                int clearCount = floorLimitation.times - UserManager.Instance.GetFloorClearTimes(floorId);
                limitedCondition.Setup(floorLimitation.LimitationType, floorLimitation.times, clearCount);
            }
            else
            {
                limitedCondition.SetupNone();
            }
        }
    }
}
