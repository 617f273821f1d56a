/*
 * Shows one team deck. For each slot in Characters it reads the unit uid from the user's deck
 * table, then either sets the slot up or hides it. Set-up slots get their formation mark placed
 * and the detail-view callback handed over. The decoration lines are then coloured by deck index.
 * Characters, formationMarkObjs and the deck table columns are matched by index, so
 * formationMarkObjs needs at least as many entries as Characters.
 */
using UnityEngine;
using System;

public class TeamDeckViewController : MonoBehaviour {
	int deckIndex;
	[SerializeField]
	GameObject[] Characters;
	UnitPropertyController[] unitProperties;
	[SerializeField]
	GameObject[] formationMarkObjs;
	FormationItemController[] formationMarks;
	// 配置線模様の四角たち
	[SerializeField]
	GameObject[] decoLineObjs;
	tk2dSlicedSprite[] decoLines;

	private Action<UnitModel> whenShowUnitDetailView = null;

	// Use this for initialization
	void Awake ()
	{
		// Index i here is both the slot in Characters and the column that RefreshDeck reads from
		// the deck table.
		unitProperties = new UnitPropertyController[this.Characters.Length];
		for(int i = 0; i < unitProperties.Length; i++) {
			unitProperties[i] = this.Characters[i].GetComponent<UnitPropertyController>();
		}

		formationMarks = new FormationItemController[this.formationMarkObjs.Length];
		for(int i = 0; i < formationMarks.Length; i++) {
			formationMarks[i] = this.formationMarkObjs[i].GetComponent<FormationItemController>();
		}

		this.decoLines = new tk2dSlicedSprite[this.decoLineObjs.Length];
		for(int i = 0; i < this.decoLineObjs.Length; i++) {
			this.decoLines[i] = this.decoLineObjs[i].GetComponent<tk2dSlicedSprite>();
		}
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}


	public void SetUnitDetailViewDelegate(Action<UnitModel> _whenShowUnitDetailView)
	{
		// Only stored here; the unit views receive it on the next RefreshDeck, so set it before
		// SetDeck.
		this.whenShowUnitDetailView = _whenShowUnitDetailView;
	}

	public void SetViewCamera(Camera viewCamera)
	{
		for(int i = 0; i < this.Characters.Length; i++) {
			var ch = this.Characters[i];
			// Each character object needs a UITouchCellController.
			var touchCell = ch.GetComponent<UITouchCellController>();
			touchCell.viewCamera = viewCamera;
		}
	}

	public void SetDeck(int index)
	{
		this.deckIndex = index;

		RefreshDeck();
	}

	// 外部でユニットが編成されて情報更新が必要になったときはこれを呼ぶ
	public void RefreshDeck()
	{
		// A deck index outside the table is ignored and the view is left unchanged.
		if( deckIndex < 0 || deckIndex >= DeckModel.DECK_NUM_MAX) return;

		UserManager manager = UserManager.Instance;
		DeckModel deckModel = manager.User.Deck;
		int[,] decks = deckModel.Decks;

		for(int i = 0; i < this.Characters.Length; i++) {
			var ch = this.Characters[i];
			// Empty slots hold GameUtility.INVALID_UID and are hidden.
			int deck_unitUid = decks[deckIndex, i];
			// ユニットデータあり
			if( deck_unitUid != GameUtility.INVALID_UID ) {
				ch.SetActive(true);

				// 初期化
				UnitModel temp_um = UserManager.Instance.User.GetUnit(deck_unitUid);
				this.unitProperties[i].Setup(temp_um, false);
				this.unitProperties[i].UpdateBadges();

				// ビュワー
				var view = ch.GetComponent<TeamUnitViewController>();
				view.SetUnitDetailViewDelegate(temp_um, this.whenShowUnitDetailView);

				// 位置情報
				this.formationMarks[i].Setup( deckModel.GetPosition(deckIndex, i) );
			} 
			// ユニットデータなし
			else {
				ch.SetActive(false);
			}
		}

		// The colour depends only on deckIndex.
		SetDecoColor();
	}
	
	public void UpdateBadges()
	{
		// Includes slots hidden as empty.
		for(int i = 0; i < unitProperties.Length; i++)
		{
			unitProperties[i].UpdateBadges();
		}
	}

	private void SetDecoColor()
	{
		for(int i = 0; i < this.decoLines.Length; i++) {
			var line = this.decoLines[i];
			line.color = GameUtility.GetDeckLineColor(deckIndex);
		}
	}
}
