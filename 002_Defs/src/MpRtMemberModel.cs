/*
 * Holds one room member's state plus the message, stamp and ticker entries queued for sending,
 * with those settings objects taken from and handed back to MpFactory. Recycle resets a pooled
 * instance and Dispose returns the settings objects. msgJson, stampJson and tickerJson serialize
 * the queue; the stamp and ticker getters record the newest time they emitted, and SucceedSendTime
 * drops entries at or before the last succeeded send.
 */
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class MpRtMemberModel : IRecyclable, IDisposable
{
	private MpStampSettings m_stamp				= null;

	/// <summary>
	/// -1 means no detail loaded yet; any value from 0 up makes isDetailLoaded true.
	/// </summary>
	private int							complete = -1;
	private MpMsgSettings[]				m_msgs = new MpMsgSettings[] { null, null, null };
	private List<MpTickerSettings>		m_tickers = new List<MpTickerSettings>(64);
	private SendTimeManager				m_msg_date = new SendTimeManager();
	/// <summary>
	/// Scratch buffer shared by all three JSON getters; each clears it first, so the getters must
	/// not run at the same time.
	/// </summary>
	private StringBuilder				sb_json_work = new StringBuilder(64);
	
	private SendTimeManager				m_stamp_date = new SendTimeManager();
	private ReadTickerManager			m_ticker_date = new ReadTickerManager();

	public	int							uid;
	public	string						name;
	public	int							pcol_id;
	public	int							map_path_id;
	public	MpConnectionRate 			netmode;
	public	MpRtUserStampStructModel	stamp;
	public	string						updatedat;
	public	string						battle_time;
	public	MpRtYellModel				yell;
	public	int							area;
	public	int							hp_per;

	public int Complete {
		get { return complete; }
		set { complete = value; }
	}
	public bool isDetailLoaded {
		get { return 0 <= complete; }
	}
	public bool InBattle {
		get { return !string.IsNullOrEmpty(battle_time); }
	}
	public string Name {
		get {
			return UnityUtility.IsNullOrEmpty(name) ? "ルームメンバー" : name;
		}
	}
	public MpStampSettings StampToSend {
		get { return m_stamp; }
	}

	/// <summary>
	/// Resets every field for reuse, recycles the message slots and stamp in place or fills empty
	/// ones from the factory, and empties the ticker list; hp_per resets to 100, not 0.
	/// </summary>
	public IRecyclable Recycle()
	{
		uid = 0;
		name = string.Empty;
		pcol_id = 0;
		map_path_id = 0;
		netmode = MpConnectionRate.High;
		stamp.SetEmpty();
		yell = null;
		area = 0;
		hp_per = 100;
		updatedat = string.Empty;
		battle_time = string.Empty;
		complete = -1;

		if (!UnityUtility.IsNullOrEmpty(m_msgs)) {
			for (int i = 0; i < m_msgs.Length; ++i) {
				if (m_msgs[i] == null) {
					m_msgs[i] = MpFactory.Instance.msg_setting;
				} else {
					m_msgs[i].Recycle();
				}
			}
		}

		if (m_stamp == null) {
			m_stamp = MpFactory.Instance.stamp_setting;
		} else {
			m_stamp.Recycle();
		}

		if (!UnityUtility.IsNullOrEmpty(m_tickers)) {
			m_tickers.Clear();
		}

		return this;
	}
	
	/// <summary>
	/// Each non-null settings object is disposed, assigned back to the factory and nulled, so a
	/// later Recycle or SetMsg fills the slot with a fresh one.
	/// </summary>
	public void Dispose()
	{
		if (!UnityUtility.IsNullOrEmpty(m_msgs)) {
			for (int i = 0; i < m_msgs.Length; ++i) {
				if (m_msgs[i] != null) {
					m_msgs[i].Dispose();
					MpFactory.Instance.msg_setting = m_msgs[i];
					m_msgs[i] = null;
				}
			}
		}

		if (m_stamp != null) {
			m_stamp.Dispose();
			MpFactory.Instance.stamp_setting = m_stamp;
			m_stamp = null;
		}

		if (!UnityUtility.IsNullOrEmpty(m_tickers)) {
			for (int i = 0; i < m_tickers.Count; ++i) {
				if (m_tickers[i] != null) {
					m_tickers[i].Dispose();
					MpFactory.Instance.ticker_setting = m_tickers[i];
					m_tickers[i] = null;
				}
			}
			m_tickers.Clear();
		}
	}

	/// <summary>
	/// Copies the shared fields into dest; name is overwritten only when keepDetail is false or
	/// dest has no detail loaded, so by default a loaded name is kept.
	/// </summary>
	public void CopyTo(MpRtMemberModel dest, bool keepDetail = true)
	{
		dest.uid = this.uid;
		dest.pcol_id = this.pcol_id;
		dest.map_path_id = this.map_path_id;
		dest.stamp = this.stamp;
		dest.area = this.area;
		dest.hp_per = this.hp_per;

		dest.netmode = this.netmode;
		dest.battle_time = this.battle_time;
		dest.yell = this.yell;

		if (this.uid != WWWManager.Instance.Uid) {
			// connectionRate wraps netmode, so this replaces the value set above; for the local
			// user the rate comes from GameManager.Instance.MpRate instead, true giving High.
			dest.connectionRate = this.connectionRate;
		} else {
			dest.connectionRate = GameManager.Instance.MpRate ? MpConnectionRate.High : MpConnectionRate.Low;
		}

		dest.pcol_id = this.pcol_id;
		dest.updatedat = this.updatedat;
		if (!keepDetail || !dest.isDetailLoaded) {
			dest.name = this.name;
		}
	}
	/// <summary>
	/// Uses no member fields: it moves GameManager's map path to the event map's first entry when
	/// the current one is 0 or not on that map.
	/// </summary>
	public void FixPosition()
	{
		MpEventMapMasterModel master = MasterManager.Instance.GetMapMaster(MpManager.Instance.event_id);
		if (master != null) {
			if (GameManager.Instance.MapPathId == 0 || !master.ContainMapPathId(GameManager.Instance.MapPathId)) {
				GameManager.Instance.MapPathId = master.GetMapPathId(0);
			}
		}
	}

	/// <summary>
	/// The stamp and any tickers whose time is at or before the last succeeded send are released;
	/// message slots are left as they are.
	/// </summary>
	public void SucceedSendTime()
	{
		m_stamp_date.FlushSucceedTime();
		if (m_stamp != null && m_stamp.m_lasttime <= m_stamp_date.m_last_succeed) {
			m_stamp.Dispose();
			m_stamp = null;
		}

		m_msg_date.FlushSucceedTime();
		m_ticker_date.FlushSucceedTime();
		if (!UnityUtility.IsNullOrEmpty(m_tickers)) {
			// Runs backward so RemoveAt never shifts an unvisited entry into the current index.
			for (int i = m_tickers.Count-1; 0 <= i; --i) {
				if (m_tickers[i] != null && m_tickers[i].m_lasttime <= m_ticker_date.m_last_succeed) {
					m_tickers[i].Dispose();
					MpFactory.Instance.ticker_setting = m_tickers[i];
					m_tickers[i] = null;
					m_tickers.RemoveAt(i);
				}
			}
		}
	}

	public MpConnectionRate connectionRate {
		get { return this.netmode; }
		set { this.netmode = value; }
	}

	/// <summary>
	/// Emits a JSON array of the valid slots; with slots 0 and 2 valid the result is [slot0,slot2],
	/// and with none valid it is [].
	/// </summary>
	public string msgJson {
		get {
			if (UnityUtility.IsNullOrEmpty(m_msgs)) {
				return "[]";
			}
			int save_num = 0;
			sb_json_work.Length = 0;
			for (int i = 0; i < m_msgs.Length; ++i) {
				if (m_msgs[i] == null || m_msgs[i].Invalid()) {
					continue;
				}
				if (save_num == 0) {
					sb_json_work.Append("[");
				} else {
					sb_json_work.Append(",");
				}
				m_msgs[i].ToJson(sb_json_work);
				++save_num;
			}
			if (save_num == 0) {
				return "[]";
			}
			sb_json_work.Append("]");
			return sb_json_work.ToString();
		}
	}

	public bool SetMsg(int idx_0_to_2, int id, int map_position, DateTime lastDateTime)
	{
		if (idx_0_to_2 < 0 || 2 < idx_0_to_2) {
			return false;
		}
		if (m_msgs[idx_0_to_2] == null) {
			m_msgs[idx_0_to_2] = MpFactory.Instance.msg_setting;
		} else {
			m_msgs[idx_0_to_2].Recycle();
		}
		m_msgs[idx_0_to_2].m_id = id;
		m_msgs[idx_0_to_2].m_lasttime = lastDateTime;
		m_msgs[idx_0_to_2].m_map_pos = map_position;
		return true;
	}

	public MpMsgSettings[] GetMsgs() {
		return m_msgs;
	}

	public MpMsgSettings GetMsg(int idx_0_to_2) {
		if (m_msgs == null) {
			return null;
		}
		if (idx_0_to_2 < 0 || m_msgs.Length <= idx_0_to_2) {
			return null;
		}
		return m_msgs[idx_0_to_2];
	}
	public bool NoStampToSend {
		// True when there is no stamp, its time was never set (DateTime.MinValue), or it is no
		// later than the last succeeded send.
		get { return m_stamp == null || m_stamp.m_lasttime == DateTime.MinValue || m_stamp.m_lasttime <= m_stamp_date.m_last_succeed; }
	}
	public string stampJson {
		get {
			sb_json_work.Length = 0;
			if (this.NoStampToSend) {
				return "[]";
			}
			m_stamp.ToJson(sb_json_work);
			// Reading this property has a side effect: it records the emitted stamp's time as
			// reserved in m_stamp_date.
			m_stamp_date.m_last_reserved = m_stamp.m_lasttime;
			return sb_json_work.ToString();
		}
	}

	public void SetStamp(int id, DateTime lastDateTime)
	{
		if (m_stamp == null) {
			m_stamp = MpFactory.Instance.stamp_setting;
		} else {
			m_stamp.Recycle();
		}
		m_stamp.m_id = id;
		m_stamp.m_lasttime = lastDateTime;
	}

	public string tickerJson {
		get {
			if (UnityUtility.IsNullOrEmpty(m_tickers)) {
				return "[]";
			}
			int save_num = 0;
			sb_json_work.Length = 0;
			for (int i = 0; i < m_tickers.Count; ++i) {
				if (m_tickers[i] == null || m_tickers[i].m_lasttime == DateTime.MinValue || m_tickers[i].m_lasttime <= m_ticker_date.m_last_succeed) {
					continue;
				}
				// Keeps the reserved time at the newest emitted ticker; emitting t2 and then an
				// older t1 still leaves t2.
				if (m_ticker_date.m_last_reserved < m_tickers[i].m_lasttime) {
					m_ticker_date.m_last_reserved = m_tickers[i].m_lasttime;
				}
				if (save_num == 0) {
					sb_json_work.Append("[");
				} else {
					sb_json_work.Append(",");
				}
				m_tickers[i].ToJson(sb_json_work);
				++save_num;
			}
			if (save_num == 0) {
				return "[]";
			}
			sb_json_work.Append("]");
			return sb_json_work.ToString();
		}
	}

	/// <summary>
	/// Each call appends a new factory entry, so the same id can be queued more than once; the only
	/// false result is for a null list.
	/// </summary>
	public bool AddTicker(int id, string prm1, string prm2, string prm3, string prm4, DateTime lastDateTime)
	{
		if (m_tickers == null) {
			return false;
		}

		MpTickerSettings set = MpFactory.Instance.ticker_setting;
		set.m_id = id;
		set.m_lasttime = lastDateTime;
		set.prms[0] = StringUtility.ValidateJsonEscape(prm1);
		set.prms[1] = StringUtility.ValidateJsonEscape(prm2);
		set.prms[2] = StringUtility.ValidateJsonEscape(prm3);
		set.prms[3] = StringUtility.ValidateJsonEscape(prm4);
		m_tickers.Add(set);
		return true;
	}
}
