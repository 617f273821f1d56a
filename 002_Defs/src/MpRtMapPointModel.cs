/*
 * Holds one map point's server state and tracks its open and boss-clear progress as bits in
 * statusFlag. The Request methods set the pending Opening or BossClearing bit, and the Is
 * properties read combinations of pending and finished bits. Merge copies changed server fields
 * into an instance with the same map_path_id and never touches statusFlag, so flags set locally
 * are kept across a merge. SaveClass wraps an array of points for serialization.
 */
using System;

[Serializable]
public class MpRtMapPointModel {
	//整数 マップ時ポイントID
	public int map_path_id;
	//配列 マスに留まっているメッセージ
	public MpRtMsgModel[] messages;
	//整数 進行度
	public int progress;
	//文字列 名称
	public string name;
	//正数 挑戦成功数
	public int succeeded;
	//正数 挑戦失敗数
	public int failed;
	//0 or 整数(挑戦者数) 挑戦中
	public int is_challenging;
	//0 or 整数(解放回数) 解放回数
	public int unlocked;
	//解放したユーザID
	public int unlocked_by;
	//解放した日時 YYYY-MM-DD hh:mm:ss
	public string unlocked_at;
	//開通・クリア状態
	public int statusFlag;


	public bool Unlocked { get { return 0 < unlocked; } }
	/// <summary>
	/// True once succeeded reaches Defs.Coop.FortressClearNumMax; if that max were 3, counts of 3
	/// or 4 give true and 2 gives false.
	/// </summary>
	public bool BossCompleted { get { return Defs.Coop.FortressClearNumMax <= succeeded; } }

	/// <summary>
	/// Pending only: true while Opening is set and Opened is not yet set. IsClearing below applies
	/// the same rule to the boss bits.
	/// </summary>
	public bool IsOpening { get { return !IsStatusFlagged(Defs.Coop.PointStatusFlag.Opened) && IsStatusFlagged(Defs.Coop.PointStatusFlag.Opening); } }
	/// <summary>
	/// The two bits are OR-ed into one mask and tested for any overlap, so this is true when either
	/// bit is set, not only when both are.
	/// </summary>
	public bool IsOpenedOrOpening { get { return IsStatusFlagged(Defs.Coop.PointStatusFlag.Opened | Defs.Coop.PointStatusFlag.Opening); } }

	public bool IsClearing { get { return !IsStatusFlagged(Defs.Coop.PointStatusFlag.BossCleared) && IsStatusFlagged(Defs.Coop.PointStatusFlag.BossClearing); } }
	public bool IsCleared { get { return IsStatusFlagged(Defs.Coop.PointStatusFlag.BossCleared); } }
	public bool IsClearingOrCleared { get { return IsStatusFlagged(Defs.Coop.PointStatusFlag.BossClearing | Defs.Coop.PointStatusFlag.BossCleared); } }

	public void RequestOpen()
	{
		SetStatusFlag(Defs.Coop.PointStatusFlag.Opening);
	}
	public void RequestDungeonClear()
	{
		SetStatusFlag(Defs.Coop.PointStatusFlag.BossClearing);
	}

	public bool IsStatusFlagged(Defs.Coop.PointStatusFlag flag)
	{
		return 0 != (this.statusFlag & (int)flag);
	}
	public void SetStatusFlag(Defs.Coop.PointStatusFlag flag)
	{
		this.statusFlag |= (int)flag;
	}
	public void RemoveStatusFlag(Defs.Coop.PointStatusFlag flag)
	{
		this.statusFlag &= ~(int)flag;
	}
	/// <summary>
	/// Returns false for a null or different point; otherwise each differing field is copied over,
	/// and the result is true only if at least one field changed.
	/// </summary>
	public bool Merge(MpRtMapPointModel other)
	{
		if (other == null || other.map_path_id != this.map_path_id) {
			return false;
		}

		bool load_succeeded = false;

		if (!ArrayUtility.ArrayClassEquals(this.messages, other.messages)) {
			this.messages = other.messages;
			load_succeeded = true;
		}
		if (this.progress != other.progress) {
			this.progress = other.progress;
			load_succeeded = true;
		}
		if (this.name != other.name) {
			this.name = other.name;
			load_succeeded = true;
		}
		if (this.succeeded != other.succeeded) {
			this.succeeded = other.succeeded;
			load_succeeded = true;
		}
		if (this.failed != other.failed) {
			this.failed = other.failed;
			load_succeeded = true;
		}
		if (this.is_challenging != other.is_challenging) {
			this.is_challenging = other.is_challenging;
			load_succeeded = true;
		}
		if (this.unlocked != other.unlocked) {
			this.unlocked = other.unlocked;
			load_succeeded = true;
		}
		if (this.unlocked_by != other.unlocked_by) {
			this.unlocked_by = other.unlocked_by;
			load_succeeded = true;
		}
		if (this.unlocked_at != other.unlocked_at) {
			this.unlocked_at = other.unlocked_at;
			load_succeeded = true;
		}

		return load_succeeded;
	}

	[Serializable]
	public class SaveClass {
		public MpRtMapPointModel[] points;
	}
}
