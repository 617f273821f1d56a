using UnityEngine;
using System;

/// <summary>
/// GET response from exploration state
/// </summary>
[System.Serializable]
public class WWWExploreGetStateResultModel : WWWModel
{
	public ExploreGetStateResultModel vals;
}

[System.Serializable]
public class ExploreGetStateResultModel
{
	/// <summary>
	/// One entry per exploration slot.
	/// </summary>
	public ExploreStateModel[] eTab;
}

[System.Serializable]
public class ExploreStateModel
{
	//-- Fields --
	public int seq;
	/// <summary>
	/// exploration time in hours
	/// </summary>
	public int hour;
	public int muid;
	public string hash;
	public string beginAt;
	public string endAt;
	/// <summary>
	/// gift flag (just received)
	/// </summary>
	public int gFlg;

	/// <summary>
	/// Index (Api Index = MasterIndex - 1)
	/// </summary>
	/// <value>The index.</value>
	public int Index {
		// seq is 1-based, so seq 1 maps to index 0.
		get { return this.seq - 1; }
	}

	/// <summary>
	/// Has received gift (to receive)
	/// </summary>
	/// <value><c>true</c> if this instance has received; otherwise, <c>false</c>.</value>
	public bool HasReceived {
		// Any non-zero gFlg counts as received.
		get { return false == (this.gFlg == 0); }
	}
	/// <summary>
	/// Is exploring by hash
	/// 受取り済みは false
	/// </summary>
	/// <value><c>true</c> if this instance is exploring; otherwise, <c>false</c>.</value>
	public bool IsExploring {
		// A slot is exploring only while it has a hash and has not been received.
		get {
			if (this.HasReceived) {
				return false;
			}
			return false == string.IsNullOrEmpty(this.hash);
		}
	}
	/// <summary>
	/// 探索済みかどうか。
	/// </summary>
	/// <value><c>true</c> if this instance has finished; otherwise, <c>false</c>.</value>
	public bool HasFinished {
		// Compares against server time from WWWManager, not the device clock; finished includes
		// the exact end tick.
		get {
			if (this.IsExploring == false) {
				return false;
			}
			DateTime endDate = GameUtility.ParseDate(this.endAt);
			DateTime _now = WWWManager.Instance.Now;
			return endDate.Ticks <= _now.Ticks;
		}
	}
	/// <summary>
	/// muid>0と同義。
	/// muid=0は優しい報酬
	/// </summary>
	/// <value><c>true</c> if this instance has unit; otherwise, <c>false</c>.</value>
	public bool HasUnit {
		get { return 0 < this.muid; }
	}
	/// <summary>
	/// 現在探索可能
	/// </summary>
	/// <value><c>true</c> if this instance now explore; otherwise, <c>false</c>.</value>
	public bool NowExplore {
		get {
			// Returns false when not exploring or already finished, so this is true only while
			// an exploration is still running.
			if (this.IsExploring == false || this.HasFinished) {
				return false;
			}
			return true;
		}
	}
	public DateTime EndAt {
		get {
			// Null or empty endAt gives DateTime.MinValue instead of a parse.
			if (string.IsNullOrEmpty (this.endAt)) {
				return DateTime.MinValue;
			}
			return GameUtility.ParseDate(this.endAt);
		}
	}

	/// <summary>
	/// Gets the time left.
	/// </summary>
	/// <returns>The time left.</returns>
	public TimeSpan GetTimeLeft()
	{
		// Not exploring or already past the end both give zero, so the result is never negative.
		if (this.IsExploring == false) {
			return new TimeSpan(0L);
		}
		DateTime now = WWWManager.Instance.Now;
		DateTime end = GameUtility.ParseDate(this.endAt);
		if (end.Ticks <= now.Ticks) {
			return new TimeSpan(0L);
		}
		return end.Subtract(now);
	}

	/// <summary>
	/// ボーナス受取有無
	/// </summary>
	/// <value><c>true</c> if this instance has bonus; otherwise, <c>false</c>.</value>
	public bool HasBonus {
		// The bonus window runs for the same number of hours as the trip after endAt; e.g. an
		// 8-hour trip ending at 12:00 keeps the bonus until 20:00 inclusive.
		get {
			if (!this.HasFinished) {
				return false;
			}
			DateTime end = GameUtility.ParseDate(this.endAt);
			DateTime bonus = end.AddHours(this.hour);
			return WWWManager.Instance.Now.Ticks <= bonus.Ticks;
		}
	}
	/// <summary>
	/// Gets the bonus time left.
	/// </summary>
	/// <returns>The bonus time left.</returns>
	public TimeSpan GetBonusTimeLeft()
	{
		if (!this.HasFinished) {
			return new TimeSpan(0L);
		}
		DateTime end = GameUtility.ParseDate(this.endAt).AddHours(this.hour);
		DateTime now = WWWManager.Instance.Now;
		// The exact deadline still returns zero-length rather than negative.
		if (end.Ticks < now.Ticks) {
			return new TimeSpan(0L);
		}
		return end.Subtract(now);
	}

	/// <summary>
	/// Can restore (to refresh)
	/// </summary>
	/// <value><c>true</c> if this instance can restore; otherwise, <c>false</c>.</value>
	public bool CanRestore {
		get {
			// Only slots with a unit (muid > 0) that have not been received qualify.
			return this.HasUnit && !this.HasReceived;
		}
	}
	
	/// <summary>
	/// Returns a new instance on each call, so callers may change it freely; seq stays 0, giving
	/// Index -1.
	/// </summary>
	public static ExploreStateModel Empty {
		get {
			return new ExploreStateModel() {
				hour = 0,
				muid = 0,
				hash = string.Empty,
				beginAt = string.Empty,
				endAt = string.Empty,
				gFlg = 0
			};
		}
	}
}
