/*
 * Debug page that lists field-item master entries as toggles in one ToggleGroup and, on OK, places
 * the checked entry on the board cell handed to Open. Open records the column and row before
 * opening the base page. Setup rebuilds the toggle rows under the anchor from the items list, and
 * SelectItem maps the checked toggle back to its item by shared index. Commit routes the item by
 * its aim to either GameMainController.SetFieldItem or AwakenItemGenerate. Both Commit and
 * Rollback close the page afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


// =========================================================

public class UIGameDebugSelectItemFromDBController : UIGameDebugPageController
{
	// Editorのように記述できる。
	[SerializeField] private GameObject	itemToggle;
	[SerializeField] private Toggle		visible;
	[SerializeField] private Toggle		forEnemy;
	[SerializeField] private Dropdown	skillPillarLv;
	[SerializeField] private GameObject anchor;

	/// <summary>
	/// SelectItem returns items[i] for toggles[i], so the two lists must stay in the same order for
	/// a checked row to resolve to the right item.
	/// </summary>
	private List<FieldItemMasterModel>	items	= new List<FieldItemMasterModel>();
	private List<Toggle> toggles	= new List<Toggle>();
	private GameMainController gameMain;
	/// <summary>
	/// Board cell set by Open(int, int, Action) and read by Commit; if that overload was never
	/// called, both stay 0.
	/// </summary>
	private int col, row;

	/// <summary>
	/// Reserved ids for slate entries: CreateUIItem labels them by name instead of aim:id:val, and
	/// Commit sends them to CreateSlate with counts 1, 5 and 10.
	/// </summary>
	private const int DUMMY_SLATE01_ID	= 9999997;
	private const int DUMMY_SLATE05_ID	= 9999998;
	private const int DUMMY_SLATE10_ID	= 9999999;

	//-----------------------------------------------------------
	private void Start()
	{
		base.Start();

		// Looked up once here; Commit dereferences gameMain for every normal or awaken item.
		gameMain = FindObjectOfType<GameMainController>();

		Setup();
	}

	//-----------------------------------------------------------
	private void Update( )
	{
	}

	//-----------------------------------------------------------
	public void Open(int _col, int _row, System.Action _close )
	{
		// Stored before the base Open runs so that Commit already has the target cell.
		col = _col;
		row = _row;

		Open( _close, null, null );
	}

	//-----------------------------------------------------------
	public void Setup()
	{
		items.Clear();

		// 以前生成された要素を削除
		foreach ( var tog in toggles )
		{
			// Old rows are destroyed before the lists are cleared, so calling Setup again does not
			// stack duplicate toggles under the anchor.
			Destroy( tog.gameObject );
		}
		
		toggles.Clear();
		items.Clear();

		if ( items == null || items.Count == 0 ){ return; }

		// The template is switched on so that its clones start active, and it is switched off
		// again at the end so the template row itself stays hidden.
		UnityUtility.Active(itemToggle);

		var group		= anchor.GetComponent<ToggleGroup>();
		var rect		= anchor.GetComponent<RectTransform>();
		// pos is the template's local position, and every row is placed below it; size keeps the
		// anchor's width while its height is recomputed.
		var pos			= itemToggle.transform.localPosition;
		var size		= rect.sizeDelta;

		// index counts only non-null items, so skipped entries leave no gap between rows.
		var index		= 0;

		for ( int i = 0; i < items.Count; i++ )
		{
			var item = items[i];
			if ( item == null ){ continue; }
			CreateUIItem( item, group, rect, pos, size, index );
			index++;
		}

		UnityUtility.Deactive(itemToggle);

	}

	//-----------------------------------------------------------
	private void CreateUIItem( FieldItemMasterModel item, ToggleGroup toggleGroup, RectTransform rect, Vector3 pos, Vector2 size, int index )
	{
		var child	= UnityEngine.Object.Instantiate(itemToggle);
		
		child.transform.parent		= anchor.transform;
		// Rows are spaced 30 units apart downward; for example, index 2 sits at pos.y - 60.
		child.transform.localPosition	= new Vector3(pos.x,pos.y-30f*index,pos.z);
		child.transform.localScale	= Vector3.one;

		var txt = child.GetComponentInChildren<Text>();
		if ( item.id == DUMMY_SLATE01_ID ){ txt.text = "Slate01"; }
		else if ( item.id == DUMMY_SLATE05_ID ){ txt.text = "Slate05"; }
		else if ( item.id == DUMMY_SLATE10_ID ){ txt.text = "Slate10"; }
		else{
			// Normal entries show aim, id and value separated by colons.
			txt.text = item.aim.ToString() + ":" + item.id.ToString() + ":" + item.val.ToString();
		}

		var tog		= child.GetComponent<Toggle>();
		// Joining the anchor's ToggleGroup keeps at most one row on at a time, and SelectItem
		// returns the first row it finds on.
		tog.group	= toggleGroup;
		toggles.Add(tog);
		
		// The anchor grows to 60 plus 30 per row so far; after the third row (index 2) it is 150
		// high, and the last call sets the final size.
		rect.sizeDelta	= new Vector2(size.x, 60f + 30f*(index+1));
	}

	//-----------------------------------------------------------
	public FieldItemMasterModel SelectItem
	{
		// Scans toggles in order and returns the item of the first one that is on; returns null
		// when none is on or the list is empty.
		get {

			// どれかが選択中
			for ( int i = 0; i < toggles.Count; i++ )
			{
				var tgl = toggles[i];
				if ( tgl.isOn ){ return items[i]; }
			}

			return null;
		}
	}

 	// OKボタン
	public void Commit()
	{
		// With nothing selected, Commit places nothing and only closes the page.
		var item = SelectItem;
		if ( item != null )
		{
			if ( item.id == DUMMY_SLATE01_ID )
			{
				CreateSlate( 1 );
			}
			else if ( item.id == DUMMY_SLATE05_ID )
			{
				CreateSlate( 5 );
			}
			else if ( item.id == DUMMY_SLATE10_ID )
			{
				CreateSlate( 10 );
			}
			else {
				// Aims not listed below fall through without placing anything, but the page still
				// closes.
				switch( item.aim )
				{
					case FieldItemAim.Atk:
					case FieldItemAim.Def:
					case FieldItemAim.Mov:
					case FieldItemAim.Critical:
					case FieldItemAim.Dodge:
					case FieldItemAim.Recovery:
					case FieldItemAim.SkillTurn:
						// The visible flag is passed as true only for Recovery items and only
						// while the visible toggle is on; every other aim in this group gets
						// false.
						gameMain.SetFieldItem( item.id, visible.isOn && item.aim == FieldItemAim.Recovery, col, row );
						break;
					case FieldItemAim.AwkAtk:
					case FieldItemAim.AwkShield:
					case FieldItemAim.AwkRecovery:
					case FieldItemAim.AwkSkillTurn:
					case FieldItemAim.AwkStun:
						// Awaken items get 1 when the forEnemy toggle is on and 0 otherwise.
						AwakenItemGenerate.CreateFieldAwakenItem( gameMain.FieldRoot, item.id, col, row, forEnemy.isOn ? 1 : 0, 0, 0, true, true );
						break;
					case FieldItemAim.AwkSkillPillar:
						// Skill-pillar items additionally pass the dropdown's selected index as
						// their level.
						AwakenItemGenerate.CreateFieldAwakenItem( gameMain.FieldRoot, item.id, col, row, forEnemy.isOn ? 1 : 0, 0, skillPillarLv.value, true, true );
						break;
				}
			}
		}

		// Close runs whether or not an item was placed.
		Close();
	}
	
	// キャンセルボタン
	public void Rollback()
	{
		Close();
	}

	//-----------------------------------------------------------
	private FieldItemMasterModel CreateDummySlateModel( int id )
	{
		var model	= new FieldItemMasterModel
		{
			id		= id,
			term	= 0,
			type	= FieldItemType.Mul,
			val		= 0,
			aim		= FieldItemAim.Num
		};

		return model;
	}

	//-----------------------------------------------------------
	private void CreateSlate( int slateCnt )
	{
		// 一応重複禁止にしておく
		if ( gameMain.FieldRoot.ExistSlate() ){ return; }
	}
}
