using System;

/// <summary>
/// ダンジョン絞込みモデル(Flagを内部に持つ形で実装)
/// </summary>
[Serializable]
public class DungeonFilterModel
{
	/// <summary>
	/// Difficulty uses bits 0 to 5.
	/// </summary>
	public const int DifficultyFlagBegin = 0;	//難易度に関するフラグはこの位置b以降
	public const int DifficultyFlagNumMax = 6;	//難易度に関するフラグの最大数

	/// <summary>
	/// Priority uses bits 10 to 13, so the two groups never overlap.
	/// </summary>
	public const int PriorityFlagBegin = 10;	//優先度に関するフラグはこの位置b以降
	public const int PriorityFlagNumMax = 4;	//優先度に関するフラグの最大数

	private int flag;

	/// <summary>
	/// フラグをセットして、フィルターモデルを作る
	/// </summary>
	/// <param name="flag_"></param>
	public DungeonFilterModel(int flag_)
	{
		this.flag = flag_;
	}

	/// <summary>
	/// フィルターモデルを作る
	/// </summary>
	public DungeonFilterModel()
	{
		this.flag = 0;
	}

	/// <summary>
	/// ゼロ値のジェネレートを生成する
	/// </summary>
	public static DungeonFilterModel Zero
	{
		get
		{
			return new DungeonFilterModel();
		}
	}

	/// <summary>
	/// フラグ
	/// </summary>
	public int Flag
	{
		get
		{
			return this.flag;
		}
		set
		{
			this.flag = value;
		}
	}

	/// <summary>
	/// フラグの中にある難易度に関係するビットのみの値を返す（それ以外のビットは0で返す）
	/// </summary>
	int DifficultyFlag
	{
		get
		{
			// 63 covers bits 0 to 5.
			int DifficultyMask = 63;
			return this.flag & DifficultyMask; 
		}
	}

	/// <summary>
	/// フラグの中にある優先度に関係するビットのみの値を返す（それ以外のビットは0で返す）
	/// </summary>
	int PriorityFlag
	{
		get
		{
			// 15 << 10 is 15360, which covers bits 10 to 13.
			int PriorityMask = 15 << PriorityFlagBegin;
			return this.flag & PriorityMask; 
		}
	}

	/// <summary>
	/// フラグ値をリセットする
	/// </summary>
	public void Clear()
	{
		this.flag = 0;
	}

	/// <summary>
	/// 指定した難易度でフィルターをかけるかどうか
	/// </summary>
	/// <param name="difficulty">難易度id</param>
	public bool GetDifficulty(int difficulty)
	{
		// Reads any bit with no range check, unlike SetDifficulty.
		return ((this.flag & (1 << difficulty)) != 0);
	}

	/// <summary>
	/// 指定した難易度でフィルターをかけるかどうかをセットする
	/// </summary>
	/// <param name="difficulty">絞り込み対象とする難易度id</param>
	/// <param name="filtered">絞り込むか否か</param>
	public void SetDifficulty(int difficulty, bool filtered)
	{
		// Only difficulties 0 to 5 are accepted.
		GameUtility.Assert((0 <= difficulty) && (difficulty < DifficultyFlagNumMax), "DungeonFilterModel", "Out of ranges");

		if (filtered)
		{
			this.flag |=  (1 << difficulty);
		}
		else
		{
			this.flag &= ~(1 << difficulty);
		}
	}

	/// <summary>
	/// 指定した優先度でフィルターをかけるかどうか
	/// </summary>
	/// <param name="priority">優先度（連番。priority type。冒険中、初クリア、報酬受取可能ではない等）</param>
	/// <returns></returns>
	public bool GetPriority(int priority)
	{
		// The priority is offset into the high group; priority 2 reads bit 12.
		return ((this.flag & (1 << (PriorityFlagBegin + priority))) != 0);
	}

	/// <summary>
	/// 指定した優先度でフィルターをかけるかどうかをセットする
	/// </summary>
	/// <param name="priority">絞り込み対象とする優先度</param>
	/// <param name="filtered">絞り込むか否か</param>
	public void SetPriority(int priority, bool filtered)
	{
		// Only priorities 0 to 3 are accepted.
		GameUtility.Assert((0 <= priority) && (priority < PriorityFlagNumMax), "DungeonFilterModel", "Out of ranges");

		if (filtered)
		{
			this.flag |=  (1 << (PriorityFlagBegin + priority));
		}
		else
		{
			this.flag &= ~(1 << (PriorityFlagBegin + priority));
		}
	}

	/// <summary>
	/// 与えた tradeDungeon はこの難易度絞り込みにおいて表示対象かどうか
	/// </summary>
	/// <param name="tradeDungeon"></param>
	/// <returns></returns>
	public bool IsDifficultyFiltered(TradeItemModel tradeDungeon)
	{
		int difficultyFlag = this.DifficultyFlag;
		if (difficultyFlag == 0)
		{
			// 難易度の絞り込みがない場合は表示対象
			return true;
		}

		// Assumes the dungeon master exists for this dungeon id.
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(tradeDungeon.dungeon.dungeon_id, false);
		for (int floor_index = 0, floor_num = dungeon.floors.Length; floor_index < floor_num; ++floor_index)
		{
			FloorMasterModel floor = dungeon.floors[floor_index];
			int floorDifficulty = floor.FloorDifficultyId;
			// Floors with difficulty -1 are skipped and never match.
			if (floorDifficulty == -1)
			{
				continue;
			}

			// A dungeon shows when at least one floor matches, e.g. floors of difficulty 1 and 3
			// show with only bit 3 set.
			if (GetDifficulty(floorDifficulty))
			{
				// あるフロアが条件にマッチすればダンジョンを表示する
				return true;
			}
		}

		// すべてのフロアが条件に合わない。
		return false;
	}

	/// <summary>
	/// 与えた tradeDungeon はこの優先度絞り込みにおいて表示対象かどうか
	/// </summary>
	/// <param name="tradeDungeon"></param>
	/// <returns></returns>
	public bool IsPriorityFiltered(TradeItemModel tradeDungeon)
	{
		int priorityFlag = this.PriorityFlag;
		if (priorityFlag == 0)
		{
			// 優先度の絞り込みがない場合は表示対象
			return true;
		}

		// 一度クリアしたダンジョンは表示しない
		if (GetPriority(0 /* priority_type 1: 初クリア */))
		{
			// Each priority bit acts as an exclusion; the first one that hits hides the dungeon.
			if (UserManager.Instance.IsClearDungeon(tradeDungeon.dungeon.dungeon_id))
			{
				return false;
			}
		}

		// 挑戦可能なダンジョンは表示しない
		if (GetPriority(1 /* priority_type 2: 冒険中 */))
		{
			if (GameUtility.IsDungeonAvailable(tradeDungeon.dungeon.dungeon_id, WWWManager.Instance.Now))
			{
				return false;
			}
		}

		// 公開期間中のダンジョンは表示しない
		if (GetPriority(2 /* priority_type 3: 報酬受取可能 */))
		{
			ReleasedDungeonModel release = TradeManager.Instance.GetReleasedDungeon(tradeDungeon.dungeon.dungeon_id);
			if (release != null)
			{
				DateTime now = WWWManager.Instance.Now;
				// The release window includes its begin and excludes its end.
				if ((release.BeginAt <= now) && (now < release.EndAt))
				{
					return false;
				}
			}
		}

		// 回数制限があり残り回数がないダンジョンは表示しない
		if (GetPriority(3 /* priority_type 4: ;回数制限数残 */))
		{
			// Only limited dungeons with exactly 0 remaining are hidden.
			if (tradeDungeon.IsLimited && (tradeDungeon.RemainCount == 0))
			{
				return false;
			}
		}

		// どの条件にも当てはまらなかったので表示対象
		return true;
	}

	/// <summary>
	/// 与えた tradeDungeon はこのフィルターにおいて表示対象かどうか
	/// </summary>
	/// <param name="tradeDungeon"></param>
	/// <returns></returns>
	public  bool IsFiltered(TradeItemModel tradeDungeon)
	{
		// 難易度と優先度の両方の絞り込みで表示対象の場合のみ true を返す
		return this.IsDifficultyFiltered(tradeDungeon) && this.IsPriorityFiltered(tradeDungeon);
	}
}
