/*
 * Shows one of the user's decks in the deck list. It draws the unit slots, a formation icon per
 * slot, the deck name, the total cost against the maximum, and the team decoration. Awake finds
 * child objects by fixed hierarchy paths. Setup stores the deck index and callbacks, then fills
 * everything from UserManager. Refresh redraws the same data but does not touch the cursor or the
 * team decoration. The Trigger methods pass touched cells to the stored callbacks, using the
 * cell's UITouchCellController index as the slot.
 */
using System;
using System.Text;
using UnityEngine;


/// <summary>
/// デッキ編成画面のアイテムコントローラ.
/// </summary>
public class UnitDeckListItemController : MonoBehaviour
{
	public int Index
	{
		get
		{
			return this.index;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="index_">デッキ番号.</param>
	/// <param name="onUnitSelected_">デッキにあるユニットがタッチされた時の呼び出し.</param>
	/// <param name="onUnitLongSelected_">デッキにあるユニットが長押しされた時の呼び出し</param>
	/// <param name="onRenameSelected_">デッキ名変更領域がタッチされた時の呼び出し.</param>
	public void Setup( int index_, Action<int> onUnitSelected_, Action<int, UnitModel> onUnitLongSelected_, Action onRenameSelected_ )
	{
		// Every later read of deck data uses this index, so Setup must run before Refresh or the
		// triggers.
		this.index = index_;
		this.onUnitSelected = onUnitSelected_;
		this.onUnitLongSelected = onUnitLongSelected_;
		this.onRenameSelected = onRenameSelected_;

		UserModel user = UserManager.Instance.User;
		DeckModel deck = user.Deck;

		// ユニットアイコンセットアップ
		for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i )
		{
			// Decks is indexed as [deck, slot].
			var unitUid = deck.Decks[this.index, i];
			// A slot with an invalid uid is hidden.
			if ( GameUtility.IsValidUid( unitUid ) )
			{
				// A valid uid whose unit the user no longer holds is hidden as well.
				UnitModel unit = user.GetUnit( unitUid );
				
				if( unit != null )
				{
					this.deckSlots[i].gameObject.SetActive( true );
					this.deckSlots[i].Setup( unit, false );
				}
				else
				{
					// 対象のユニットが見つからなければ無効にする.
					this.deckSlots[i].gameObject.SetActive( false );
				}
			}
			else
			{
				// スロットに存在しなければ無効にする.
				this.deckSlots[ i ].gameObject.SetActive( false );
			}

			// フォーメーションの取得並びにセットアップ.
			int formation = deck.GetPosition(this.index, i);
			// The formation icon is set for every slot, including hidden ones.
			this.formations[i].Setup( formation );
		}

		// カーソル情報.
		SetCursor( this.index == deck.ActiveDeckIndex );
		
		// デッキ名.
		UnityUtility.SetText(this.deckNameLabel, deck.DeckNames[index]);

		// タイトル.
		UnityUtility.SetText( this.deckCostTitle, StringUtility.Menu.Units.UnitDeckListView.Title.TotalCost );

		// 合計コスト.
		StringBuilder sb = this.sb_Setup;
		// Setting Length to 0 empties the reused buffer. For a cost of 35 and CostMax of 50, the
		// label reads "35/50".
		sb.Length = 0;
		sb.Append( user.GetCost( this.index )); 
		sb.Append( "/" );
		sb.Append( user.CostMax );
		UnityUtility.SetText( this.deckCostLabel, sb.ToString() );

		// パーフェクト&アシストのセットアップ.
		this.teamDeco.RefreshDeck( this.index );
	}

	/// <summary>
	/// 選択マークの設定.
	/// </summary>
	public void SetSelected(bool active)
	{
		SetCursor(active);
	}

	/// <summary>
	/// 表示情報の更新.
	/// </summary>
	public void Refresh()
	{
		UserModel user = UserManager.Instance.User;
		DeckModel deck = user.Deck;

		// ユニットアイコンの更新.
		for ( int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i )
		{
			// Uses the same rules as Setup for hiding invalid or missing units.
			var unitUid = deck.Decks[this.index, i];
			if ( GameUtility.IsValidUid( unitUid ) )
			{
				UnitModel unit = user.GetUnit( unitUid );
				
				if( unit != null )
				{
					this.deckSlots[i].gameObject.SetActive( true );
					this.deckSlots[i].Setup( unit, false );
				}
				else
				{
					// 対象のユニットが見つからなければ無効にする.
					this.deckSlots[i].gameObject.SetActive( false );
				}
			}
			else
			{
				// スロットに存在しなければ無効にする.
				this.deckSlots[ i ].gameObject.SetActive( false );
			}

			// 座標情報.
			int position = deck.GetPosition(this.index, i);
			this.formations[i].Setup( position );
		}
		
		// デッキ名.
		UnityUtility.SetText(this.deckNameLabel, deck.DeckNames[index]);
		
		// タイトル.
		UnityUtility.SetText( this.deckCostTitle, StringUtility.Menu.Units.UnitDeckListView.Title.TotalCost );

		// コスト.
		StringBuilder sb = this.sb_Refresh;
		sb.Length = 0;
		sb.Append( user.GetCost( this.index )); 
		sb.Append( "/" );
		sb.Append( user.CostMax );
		UnityUtility.SetText( this.deckCostLabel, sb.ToString() );
	}

	private void Awake()
	{
		// カーソル初期化
		this.cursorObj = this.transform.Find("Anchor/cursor").gameObject;

		// ユニットアイコン
		this.deckSlots = new UnitCellController[ DeckModel.DECK_SLOT_NUM_MAX ];
		// The leader uses LEADER_SLOT_INDEX and the subs are fixed at indices 1 to 3. The loops
		// that walk DECK_SLOT_NUM_MAX entries rely on these four filling the array.
		this.deckSlots[DeckModel.LEADER_SLOT_INDEX] = this.transform.Find("Anchor/Slot/Leader/Unit").GetComponent<UnitCellController>();
		this.deckSlots[1] = this.transform.Find("Anchor/Slot/Sub1/Unit").GetComponent<UnitCellController>();
		this.deckSlots[2] = this.transform.Find("Anchor/Slot/Sub2/Unit").GetComponent<UnitCellController>();
		this.deckSlots[3] = this.transform.Find("Anchor/Slot/Sub3/Unit").GetComponent<UnitCellController>();
		
		// フォーメーション情報.
		this.formations = new FormationItemController[ DeckModel.DECK_SLOT_NUM_MAX ];
		for ( int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i )
		{
			// Each formation icon is looked up under its slot's object, so deckSlots must be
			// filled first.
			this.formations[ i ] = this.deckSlots[ i ].gameObject.GetComponentInChildren<FormationItemController>();
		}
		
		// デッキ名.
		this.deckNameLabel = this.transform.Find("Anchor/NameLabel/NameLabel").gameObject.GetComponent<UIShadowTextController>();

		// コストタイトル.
		this.deckCostTitle = this.transform.Find("Anchor/CostLabel/CostTitleLabel").gameObject.GetComponent<UIShadowTextController>();
		
		// コストラベル.
		this.deckCostLabel = this.transform.Find("Anchor/CostLabel/CostLabel").gameObject.GetComponent<UIShadowTextController>();

		// パーフェクトとアシストのアイコンを取得.
		this.teamDeco = this.transform.Find( "Anchor/Slot/DecoAnchor" ).GetComponent<TeamDecoController>();
	}

	private void Start()
	{
		// Passing true also collects inactive children, so hidden slots get the setting too.
		var items = this.gameObject.GetComponentsInChildren<UITouchCellController>( true );
		if ( items != null )
		{
			for ( int i = 0, max = items.Length; i < max; ++i )
			{
				// Sets CancelCallingIfMoved on every touch cell once, at Start.
				items[ i ].CancelCallingIfMoved = true;
			}
		}
	}

	/// <summary>
	/// 選択マークの変更
	/// </summary>
	/// <param name="active">表示するかどうか.</param>
	private void SetCursor(bool active )
	{
		// 表示状態の変更.
		this.cursorObj.SetActive( active );
	}

	/// <summary>
	/// デッキにあるユニットが選択された時の呼び出し.
	/// </summary>
	/// <param name="obj">選択されたセル.</param>
	private void TriggerDeckSelected( GameObject obj )
	{
		if ( this.onUnitSelected != null)
		{
			UITouchCellController controller = obj.GetComponent<UITouchCellController>();
			// The touched cell's Index is passed as the slot number.
			this.onUnitSelected( controller.Index );
		}
	}

	/// <summary>
	/// デッキにあるユニットが長押しされた時の呼び出し.
	/// </summary>
	/// <param name="obj">長押しされたセル.</param>
	private void TriggerDeckLongSelected( GameObject obj )
	{
		if ( this.onUnitLongSelected != null)
		{
			UITouchCellController controller = obj.GetComponent<UITouchCellController>();
			// The cell's Index must be a valid deckSlots index. The unit model is read from that
			// slot and sent along with this deck's index.
			this.onUnitLongSelected( this.index, this.deckSlots[ controller.Index ].unitModel );
		}
	}

	/// <summary>
	/// デッキ名称変更領域がタッチされた時の呼び出し.
	/// </summary>
	private void TriggerRename( GameObject obj )
	{
		if ( this.onRenameSelected != null )
		{
			this.onRenameSelected();
		}
	}

	/// <summary>
	/// デッキに帯同しているユニットのコントローラ.
	/// </summary>
	private UnitCellController[] deckSlots;
	/// <summary>
	/// デッキのカーソル.
	/// </summary>
	private GameObject cursorObj;
	/// <summary>
	/// デッキ名の表示.
	/// </summary>
	private UIShadowTextController deckNameLabel;
	/// <summary>
	/// デッキトータルコストの表示(タイトル).
	/// </summary>
	private UIShadowTextController deckCostTitle;
	/// <summary>
	/// デッキトータルコストの表示(コスト).
	/// </summary>
	private UIShadowTextController deckCostLabel;
	/// <summary>
	/// パーフェクト＆アシストのアイコン.
	/// </summary>
	private TeamDecoController teamDeco;
	/// <summary>
	/// フォーメーションのアイコン.
	/// </summary>
	private FormationItemController[] formations;

	/// <summary>
	/// 選択時の処理.
	/// </summary>
	private Action<int> onUnitSelected;

	/// <summary>
	/// 長押し時の処理.
	/// </summary>
	private Action<int, UnitModel> onUnitLongSelected;

	/// <summary>
	/// 名称変更領域がタッチされた時の処理.
	/// </summary>
	private Action onRenameSelected;

	/// <summary>
	/// 配列上の数値.
	/// </summary>
	private int index;

	// バッファ用の変数.
	private System.Text.StringBuilder sb_Setup = new System.Text.StringBuilder( 32 );
	/// <summary>
	/// Setup and Refresh each keep their own 32-character buffer.
	/// </summary>
	private System.Text.StringBuilder sb_Refresh = new System.Text.StringBuilder( 32 );
}
