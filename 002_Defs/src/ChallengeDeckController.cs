/*
 * Shows the deck for a challenge floor as a row of unit cells with formation marks. Awake pairs
 * each cell object and mark object with its component by index. Setup fills the cells from the
 * user's active deck when trial is 1, and otherwise from the floor's preset units. Cells with no
 * unit are deactivated.
 */
using UnityEngine;

public class ChallengeDeckController : MonoBehaviour {


	public GameObject[] cellObjs;
	private UnitPropertyController[] cells;

	public GameObject[] formationMarkObjs;
	private FormationItemController[] formationMarks;

	
	#region Unity Functions

	// Use this for initialization
	void Awake() {
		
		// cells and formationMarks are index-aligned with cellObjs and formationMarkObjs. Setup
		// needs a mark for every cell it fills.
		this.cells = new UnitPropertyController[this.cellObjs.Length];
		for (var i=0; i<this.cellObjs.Length; i++) {
			this.cells[i] = this.cellObjs[i].GetComponent<UnitPropertyController>();
		}

		this.formationMarks = new FormationItemController[this.formationMarkObjs.Length];
		for (var i=0; i<this.formationMarks.Length; i++) {
			this.formationMarks[i] = this.formationMarkObjs[i].GetComponent<FormationItemController>();
		}
	}
	
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	#endregion

	public void Setup( FloorMasterModel floorMasterModel, int trial ) {

		// A trial of 1 uses the player's own active deck, and any other value uses the floor's
		// predefined units.
		if (trial == 1) {
			var deck = UserManager.Instance.User.Deck;
			var decks = deck.ActiveDeck;
			// The loop runs over the active deck's length, so the deck must not be longer than
			// cellObjs, and cells beyond the deck keep their previous state.
			for (var i=0; i<decks.Length; i++) {
				var cell = this.cellObjs[i];

				var unitId = decks[i];
				// An id below 1 marks an empty slot.
				if (unitId < 1) {
					UnityUtility.Deactive(cell);
					continue;
				}
				cell.SetActive(true);

				var unitModel = UserManager.Instance.User.GetUnit(unitId);
				this.cells[i].Setup(unitModel, false);

				this.formationMarks[i].Setup( deck.GetPosition(deck.ActiveDeckIndex, i) );
			}
		}
		else {
			var decks = floorMasterModel.c_data.decks;

			// Here the loop covers every cell and hides those past the end of the floor's deck.
			for (var i=0; i<this.cells.Length; i++) {
				var cell = this.cellObjs[i];

				if ( i >= decks.Length ) {
					UnityUtility.Deactive(cell);
					continue;
				}
				
				GameUnitMasterModel gameUnitMasterModel = decks[i];
				// An entry whose id is INVALID_UID is an empty slot.
				if ( gameUnitMasterModel.id == GameUtility.INVALID_UID )
				{
					UnityUtility.Deactive( cell );
					continue;
				}
				cell.SetActive(true);

				var unitModel = UnitModel.GetUnitModel( gameUnitMasterModel );
				this.cells[i].Setup(unitModel, false);

				this.formationMarks[i].Setup(gameUnitMasterModel.pos);
			}
		}
	}
}
