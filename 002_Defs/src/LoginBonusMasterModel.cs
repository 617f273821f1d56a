using System;

/// <summary>
/// ログインボーナスマスター
/// </summary>
[Serializable]
public sealed class LoginBonusMasterModel
{
	/// <summary>
	/// 通常ボーナス
	/// </summary>
	public Bonuses normal;
	/// <summary>
	/// スタートダッシュ
	/// </summary>
	public Bonuses startDash;
	/// <summary>
	/// イベント
	/// </summary>
	public Bonuses events;

	/// <summary>
	/// イベント存在チェック
	/// </summary>
	public bool EventExists
	{
		get
		{
			// Only the event block is tested; a null events field means no event bonus is active.
			return this.events != null;
		}
	}

	/// <summary>
	/// タイプからボーナスの取得
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <returns>ボーナス</returns>
	public Bonuses GetBonuses(LoginBonusType type)
	{
		// Types other than the three listed fall through to null, so callers must handle a null
		// result.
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
	/// ボーナス
	/// </summary>
	[Serializable]
	public sealed class Bonuses
	{
		/// <summary>
		/// ID
		/// </summary>
		public int id;
		/// <summary>
		/// タイプ０：normal １：startDash ２：event
		/// </summary>
		public int type;
		/// <summary>
		/// メッセージ(ShortString)
		/// </summary>
		public string message;
		/// <summary>
		/// 開始日時
		/// </summary>
		public string beginAt;
		/// <summary>
		/// 終了日時
		/// </summary>
		public string endAt;
		/// <summary>
		/// 受け取り一覧
		/// </summary>
		public Item[] items;
		/// <summary>
		/// 全受け取り後に受け取れる商品一覧
		/// </summary>
		public CompleteItem[] complete;

		/// <summary>
		/// アイテムの数
		/// </summary>
		public int ItemCount
		{
			get
			{
				return (this.items != null) ? this.items.Length : 0;
			}
		}

		/// <summary>
		/// 完了アイテムの数
		/// </summary>
		public int CompleteItemCount
		{
			get
			{
				return (this.complete != null) ? this.complete.Length : 0;
			}
		}

		/// <summary>
		/// 終了時刻があるイベントかどうか
		/// </summary>
		public bool HasEndDate
		{
			get { return !string.IsNullOrEmpty(this.endAt); }
		}

		/// <summary>
		/// イベントの終了時刻(日時指定がない場合は常にMinValue)
		/// </summary>
		public DateTime EndAt
		{
			get { return GameUtility.ParseDate(this.endAt); }
		}

		/// <summary>
		/// 受け取った回数からアイテムのインデックスを算出する
		/// </summary>
		/// <param name="receivedNo">受け取った総数</param>
		/// <returns>表示するアイテムのインデックス</returns>
		public int GetItemIndex(int receivedNo)
		{
			if(this.items == null || 0 >= this.items.Length) { return 0; }
			// The received count wraps around the item list; with 7 items a count of 9 gives index
			// 2. A null or empty list gives 0.
			return receivedNo % this.items.Length;
		}

		/// <summary>
		/// アイテムを取得
		/// </summary>
		/// <param name="itemIndex">指定アイテムのインデックス</param>
		/// <returns>アイテム</returns>
		public Item GetItem(int itemIndex)
		{
			if(this.items == null || 0 >= this.items.Length) { return null; }
			return this.items[itemIndex];
		}

		/// <summary>
		/// 指定アイテムの次のアイテムを取得
		/// </summary>
		/// <param name="itemIndex">指定アイテムのインデックス</param>
		/// <returns>次のアイテム(最後のアイテムの次がいる場合は1番目のアイテムを返す　ただしアイテムがない場合はnull)</returns>
		public Item GetNextItem(int itemIndex)
		{
			if(this.items == null || 0 >= this.items.Length) { return null; }
			// After the last item the sequence wraps to the first; with 5 items, index 4 returns
			// item 0.
			if(itemIndex == this.items.Length - 1)
			{
				return this.items[0];
			}
			return this.items[itemIndex + 1];
		}

		/// <summary>
		/// シート数を取得
		/// </summary>
		public int GetSheetCount()
		{
			if(this.items == null || 0 >= this.items.Length) { return 0; }
			// The sheet count is read from the last item's sheet number, so this relies on items
			// being ordered by ascending sheet.
			return this.items[this.items.Length - 1].sheet;
		}

		/// <summary>
		/// シートのアイテム数を取得する
		/// </summary>
		public int GetItemCount(int sheet)
		{
			if(this.items == null || 0 >= this.items.Length) { return 0; }

			var num = 0;
			// Counts the items on the given sheet; a sheet no item uses gives 0.
			foreach(var item in this.items)
			{
				if(item.sheet == sheet)
				{
					num++;
				}
			}

			return num;
		}

		/// <summary>
		/// 指定アイテムの残り日数を取得
		/// </summary>
		/// <param name="itemIndex">指定アイテムのインデックス</param>
		/// <returns>残り日数</returns>
		public int GetRemainDays(int itemIndex)
		{
			if(this.items == null) { return 0; }
			// The remaining count includes the given item; with 7 items, index 4 gives 3.
			return this.items.Length - itemIndex;
		}

		/// <summary>
		/// 最後のアイテムか
		/// </summary>
		/// <param name="itemIndex">指定アイテムのインデックス</param>
		/// <returns>最後かどうか</returns>
		public bool IsLastItem(int itemIndex)
		{
			return itemIndex == this.items.Length - 1;
		}

		/// <summary>
		/// 受け取った回数から完了アイテムのインデックスを算出する
		/// </summary>
		/// <param name="receivedCompNo">完了アイテム受け取り総数</param>
		/// <returns>表示する完了アイテムのインデックス</returns>
		public int GetCompleteIndex(int receivedCompNo)
		{
			if(this.complete == null || 0 >= this.complete.Length)
			{
				return 0;
			}
			// The complete count wraps the same way; with 3 complete items a count of 4 gives
			// index 1.
			return receivedCompNo % this.complete.Length;
		}

		/// <summary>
		/// 指定完了アイテムが最後のアイテムかどうか
		/// </summary>
		/// <param name="completeIndex">指定完了アイテムのインデックス</param>
		/// <returns>最後かどうか</returns>
		public bool IsLastCompleteItem(int completeIndex)
		{
			if(this.complete == null || 0 >= this.complete.Length)
			{
				return false;
			}
			return completeIndex == this.complete.Length - 1;
		}

		/// <summary>
		/// 指定の完了アイテムを取得
		/// </summary>
		public CompleteItem GetCompleteItem(int completeIndex)
		{
			if(this.complete == null || 0 >= this.complete.Length)
			{
				return null;
			}
			return this.complete[completeIndex];
		}

		/// <summary>
		/// 全アイテムを受け取ったかどうか
		/// </summary>
		/// <param name="receivedCompNo">アイテム受け取り総数</param>
		/// <returns>完了</returns>
		public bool HasAllCompleted(int receivedCompNo)
		{
			if(this.complete == null)
			{
				return false;
			}
			// True once the count reaches the number of complete items. A null list never counts
			// as completed, while an empty list does at a count of 0.
			return this.complete.Length <= receivedCompNo;
		}
		
		// @name 指定したアイテムのシート番号を返す
		public int GetSheetNo( int itemIndex )
		{
			if ( items == null || items.Length <= 0 )
				return 0 ;

			return items[itemIndex].sheet;
		}
		
		// @name 指定したシートの先頭アイテム番号を返す
		public int GetFirstItemNoOfSheet( int sheetNo )
		{
			if ( items == null )
				return 0 ;

			// Returns the no of the first item in array order on that sheet, or 0 when no item
			// uses it.
			for ( int i = 0, cnt = items.Length; i < cnt; i++ )
			{
				Item item = items[i];
				if ( item.sheet == sheetNo ) {
					return item.no ;
				}
			}

			return 0 ;
		}
		
		// @name 指定したシートの最後アイテム番号を返す
		public int GetLastItemNoOfSheet( int sheetNo )
		{
			if ( items == null )
				return 0 ;
			
			Item item_no = null ;
			// Keeps the last match and stops at the first higher sheet, which relies on ascending
			// sheet order.
			for ( int i = 0, cnt = items.Length; i < cnt; i++ )
			{
				Item item = items[i];
				if ( item.sheet == sheetNo ) {
					item_no = item ;
				}
				else if ( sheetNo < item.sheet ) {
					break ;
				}
			}

			// 0 when the sheet has no items.
			if ( item_no == null )
				return 0 ;
			
			return item_no.no ;
		}
		
		/// <summary>
		/// ログインボーナス１ページの受け取り用アイテム
		/// </summary>
		[Serializable]
		public sealed class Item
		{
			/// <summary>
			/// 受け取り回数
			/// </summary>
			public int no;
			
			/// <summary>
			/// シート番号
			/// </summary>
			public int sheet;
			/// <summary>
			/// 報酬内容本体
			/// </summary>
			public PurchaseBonusData content;
		}

		/// <summary>
		/// 完了アイテム
		/// </summary>
		[Serializable]
		public sealed class CompleteItem
		{
			/// <summary>
			/// 完了アイテム受け取り回数
			/// </summary>
			public int no;
			/// <summary>
			/// メッセージ(FullString)
			/// </summary>
			public string message;
			/// <summary>
			/// アイテム
			/// </summary>
			public PurchaseBonusData content;
		}
	}
}
