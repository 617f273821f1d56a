/*
 * MpSendBase keeps a message id and a send time, and its subclasses add their own fields on top.
 * Recycle and Dispose put every field back to zero, MinValue or empty strings so that an instance
 * can be used again. ToJson appends one JSON object per call to a StringBuilder that the caller
 * passes in. MpMsgSettings also mirrors its time as ticks, because Unity serialization keeps only
 * that tick count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

/// <summary>
/// 送信データの基底クラス.
/// </summary>
[System.Serializable]
public abstract class MpSendBase : IRecyclable, IDisposable
{
	public int		m_id;			// 送信したメッセージなどの番号.
	public DateTime	m_lasttime;     // 送信した時間.
	/// <summary>
	/// 送信日時を返す.
	/// </summary>
	public string lastTimeString
	{
		// The text is produced by GameUtility from m_lasttime. A reset instance therefore formats
		// DateTime.MinValue.
		get { return GameUtility.DateTimeToYYMMDDhhmmss( m_lasttime ); }
	}
	/// <summary>
	/// 保存用のJSON形式に変換.
	/// </summary>
	public virtual void	ToJson( StringBuilder sb )
	{

	}
	/// <summary>
	/// リサイクル.
	/// </summary>
	public virtual IRecyclable Recycle()
	{
		// Zero and DateTime.MinValue are the values that IsEmpty and Invalid in MpMsgSettings
		// treat as "no message". Returning this lets a caller reuse the same instance.
		m_id = 0;
		m_lasttime = DateTime.MinValue;
		return this;
	}
	/// <summary>
	/// オブジェクトの後始末処理。明示的な開放命令.
	/// </summary>
	public virtual void Dispose()
	{
		m_id = 0;
		m_lasttime = DateTime.MinValue;
	}
	/// <summary>
	/// コピー用関数.
	/// </summary>
	public void CopyTo( MpSendBase c )
	{
		// Only the base fields are copied, and c must not be null. Subclass fields need their own
		// CopyTo, as in MpMsgSettings.
		c.m_id = m_id;
		c.m_lasttime = m_lasttime;
	}
}


/// <summary>
/// トレーナー間メッセージの設定.
/// </summary>
[System.Serializable]
public class MpMsgSettings : MpSendBase, ISerializationCallbackReceiver
{
	// id : cat_pl_messages.message_id
	public int	m_map_pos;	// このメッセージが送信されたときのマップのパスの位置情報.
	/// <summary>
	/// Unity's serializer does not store DateTime, so the time is saved through this tick count.
	/// OnBeforeSerialize fills it, and OnAfterDeserialize rebuilds m_lasttime from it.
	/// </summary>
	[HideInInspector]
	public long	m_lasttime_ticks;// m_lasttimeのシリアライズ用.

	/// <summary>
	/// コンストラクタ　.
	/// </summary>
	public MpMsgSettings()
	{
		
	}
	public override void	ToJson( StringBuilder sb )
	{
		// For id 3 and map position 7 this starts {"message_id":3,"map_path_id":7,"time": followed
		// by lastTimeString.
		sb.Append("{");
		sb.AppendFormat( "\"{0}\":{1}", "message_id", m_id );
		sb.Append(",");
		sb.AppendFormat( "\"{0}\":{1}", "map_path_id", m_map_pos );
		sb.Append(",");
		sb.AppendFormat( "\"{0}\":{1}", "time", lastTimeString );
		sb.Append("}");
	}
	/// <summary>
	/// コピー用関数.
	/// </summary>
	public void CopyTo( MpMsgSettings c )
	{
		// The base part (id and time) is copied first, then the map position.
		base.CopyTo(c);
		c.m_map_pos = m_map_pos;
	}
	/// <summary>
	/// リサイクル.
	/// </summary>
	public override IRecyclable Recycle()
	{
		base.Recycle();
		m_map_pos = 0;
		return this;
	}
	/// <summary>
	/// オブジェクトの後始末処理。明示的な開放命令.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		m_map_pos = 0;
	}
	/// <summary>
	/// メッセージが空かどうか.
	/// </summary>
	public bool IsEmpty()
	{
		// Only the id is checked here. Invalid also checks the time and the map position.
		return m_id==0;
	}
	/// <summary>
	/// 存在しないか期限切れか.
	/// </summary>
	public bool Invalid()
	{
		// One unset field is enough. For example, id 5 with map position 0 is invalid even when
		// the time is set.
		return m_lasttime == DateTime.MinValue || m_id==0 || m_map_pos == 0;
	}

	/// <summary>
	/// エディタでの変更を適用させる.
	/// </summary>
	public void	OnBeforeSerialize()
	{
		// This must run before Unity writes the object, so the saved ticks match the current time.
		m_lasttime_ticks = m_lasttime.Ticks;
	}
	/// <summary>
	/// エディタでの変更を適用させる.
	/// </summary>
	public void	OnAfterDeserialize()
	{
		// The time is rebuilt from ticks after load. A value of 0 ticks gives DateTime.MinValue,
		// which Invalid then rejects.
		m_lasttime = new DateTime( m_lasttime_ticks );
	}

	[System.Serializable]
	public class SaveClass
	{
		public MpMsgSettings[]	msgs;

		public SaveClass()
		{

		}
	}
}

/// <summary>
/// スタンプの設定.
/// </summary>
public class MpStampSettings : MpSendBase
{
	/// <summary>
	/// コンストラクタ　.
	/// </summary>
	public MpStampSettings()
	{
		
	}

	public override void	ToJson( StringBuilder sb )
	{
		sb.Append("{");
		sb.AppendFormat( "\"{0}\":{1}", "id", m_id );
		sb.Append(",");
		sb.AppendFormat( "\"{0}\":\"{1}\"", "time", lastTimeString );
		sb.Append(",");
		// The stamp's type comes from the master data by id. It falls back to 0 when no master
		// record exists for that id.
		MpStampMasterModel	stampMst	= MasterManager.Instance.GetMpStampModel(m_id);
		sb.AppendFormat( "\"{0}\":{1}", "type", (stampMst!=null)?stampMst.type:0 );
		sb.Append("}");
	}

	/// <summary>
	/// リサイクル.
	/// </summary>
	public override IRecyclable Recycle()
	{
		base.Recycle();
		return this;
	}
	/// <summary>
	/// オブジェクトの後始末処理。明示的な開放命令.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
	}
}

/// <summary>
/// チッカーの設定
/// </summary>
public class MpTickerSettings : MpSendBase
{
	/// <summary>
	/// ToJson reads indexes 0 to 3, so this array must keep at least four entries.
	/// </summary>
	public string[] prms	= new string[4];
	/// <summary>
	/// コンストラクタ　.
	/// </summary>
	public MpTickerSettings()
	{
		
	}
	/// <summary>
	/// リサイクル.
	/// </summary>
	public override IRecyclable Recycle()
	{
		base.Recycle();
		// Recycle empties every parameter, so text from a previous use does not show up in the
		// next ToJson.
		for( int i=0; i<prms.Length; ++i ){
			prms[i]	= string.Empty;
		}
		return this;
	}
	public override void	ToJson( StringBuilder sb )
	{
		sb.Append("{");
		sb.AppendFormat( "\"{0}\":{1}", "id", m_id );
		sb.Append(",");
		// The parameters become a nested object keyed "0" to "3". For example, {"a","b","",""}
		// gives "prm":{"0":"a","1":"b","2":"","3":""}.
		sb.AppendFormat( "\"{0}\":{1}", "prm", string.Format(
			"{{\"0\":\"{0}\",\"1\":\"{1}\",\"2\":\"{2}\",\"3\":\"{3}\"}}",
			prms[0],
			prms[1],
			prms[2],
			prms[3]
			));
		sb.Append(",");
		sb.AppendFormat( "\"{0}\":{1}", "time", lastTimeString );
		sb.Append("}");
	}
	/// <summary>
	/// オブジェクトの後始末処理。明示的な開放命令.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		for( int i=0; i<prms.Length; ++i ){
			prms[i]	= string.Empty;
		}
	}
}
