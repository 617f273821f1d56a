using System;

/// <summary>
/// ログインボーナスユーザーモデル
/// </summary>
[Serializable]
public sealed class LoginBonusUserModel
{
	/// <summary>
	/// 通常
	/// </summary>
	public UserData normal;
	/// <summary>
	/// スタートダッシュ
	/// </summary>
	public UserData startDash;
	/// <summary>
	/// イベント
	/// </summary>
	public UserData events;

	/// <summary>
	/// スタートダッシュ取得
	/// </summary>
	public bool IsStartDash
	{
		get
		{
			return this.startDash != null;
		}
	}

	/// <summary>
	/// タイプからユーザーデータの取得
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <returns>ユーザーデータ</returns>
	public UserData GetUserData(LoginBonusType type)
	{
		// Types other than the three listed fall through to null.
		switch(type)
		{
		case LoginBonusType.Normal:
			return this.normal;
		case LoginBonusType.StartDash:
			return this.startDash;
		case LoginBonusType.Event:
			return this.events;
		}
		return null;
	}

	/// <summary>
	/// ユーザーのボーナスデータ
	/// </summary>
	[Serializable]
	public sealed class UserData
	{
		/// <summary>
		/// 本日受取済みか
		/// </summary>
		public int isReceivedToday;
		/// <summary>
		/// 受取記録
		/// </summary>
		public BonusRecords latest;

		/// <summary>
		/// 受け取った回数（連続ログイン日数）
		/// </summary>
		public int ReceivedNo
		{
			// With no record yet, counts read as 0 and times as an empty string.
			get { return this.latest != null ? this.latest.received_no : 0; }
		}

		/// <summary>
		/// 受け取った時間（レイアウトが進んだどうか比較するのため使う
		/// </summary>
		public string ReceivedAt
		{
			get { return this.latest != null ? this.latest.received_at : string.Empty; }
		}

		/// <summary>
		/// 完了アイテムを最後に受け取った回
		/// </summary>
		public int ReceivedCompNo
		{
			get { return this.latest != null ? this.latest.complete_received_no : 0; }
		}

		/// <summary>
		/// 完了アイテムを最後に受け取った時間（レイアウトが進んだどうか比較するのため使う）
		/// </summary>
		public string ReceivedCompAt
		{
			get { return this.latest != null ? this.latest.complete_received_at : string.Empty; }
		}

		/// <summary>
		/// 本日受取済み判定
		/// </summary>
		public bool HasReceivedToday
		{
			// Any nonzero value counts as received.
			get { return this.isReceivedToday != 0; }
		}

		/// <summary>
		/// ボーナスのアイテムファイルを総数を追加する
		/// </summary>
		/// <param name="bonuses">ボーナスデータ</param>
		public void ReceiveToday(LoginBonusMasterModel.Bonuses bonuses)
		{
			// Only the first call while isReceivedToday is 0 advances the counts, so repeated
			// calls on the same day do nothing.
			if(this.isReceivedToday == 0)
			{
				this.isReceivedToday = 1;
				if(this.latest == null)
				{
					this.latest = new BonusRecords();
				}
				this.latest.received_no++;

				// A full cycle ends every ItemCount receipts; with 7 items, the 7th and 14th
				// receipts each advance complete_received_no.
				if(this.latest.received_no % bonuses.ItemCount == 0)
				{
					this.latest.complete_received_no++;
				}
			}
		}

		/// <summary>
		/// 受け取った記録
		/// </summary>
		[Serializable]
		public class BonusRecords
		{
			/// <summary>
			/// ログインボーナスの叩いた回数を保存
			/// </summary>
			public int received_no;
			/// <summary>
			/// 叩いた時間
			/// </summary>
			public string received_at;
			/// <summary>
			/// 完了アイテムを受け取った総数
			/// </summary>
			public int complete_received_no;
			/// <summary>
			/// 完了アイテムを受け取った時間
			/// </summary>
			public string complete_received_at;
		}
	}
}
