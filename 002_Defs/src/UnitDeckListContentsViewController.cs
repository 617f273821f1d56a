/*
 * Shows one deck from the user's deck table: per-slot unit properties or an edit button, formation
 * marks, spawned unit animations, a frame tinted per deck, the deck name and a used/max cost
 * label. SetIndex picks the row of DeckModel.Decks, and Setup stores the owner's callbacks and
 * sets isInit, which OnEnable needs before it will refresh. Awake caches the child components that
 * DoRefresh writes to. currentUnitAnims records which unit Id each slot's animation shows, so
 * SetUnitAnims only rebuilds slots that changed. Slot taps and long presses go back to the owner
 * through editAction and showDetailView.
 */
using System;
using System.Text;
using UnityEngine;

public class UnitDeckListContentsViewController : MonoBehaviour
{
		private const string TAG = "UnitDeckListContentsViewController";
		[SerializeField]
		GameObject frameObj;
		tk2dSlicedSprite frame;
		[SerializeField]
		GameObject[] unitPropertiesObj;
		UnitPropertyController[] unitProperties;
		[SerializeField]
		GameObject[] unitBattleIconsObj;
		/// <summary>
		/// unitAnims holds each slot's spawned animation object and currentUnitAnims the unit Id it
		/// shows (-1 for none). Both are indexed by slot and sized to the deck's slot count, so
		/// they must be kept in step.
		/// </summary>
		GameObject[] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX];
		int[] currentUnitAnims = new int[DeckModel.DECK_SLOT_NUM_MAX];
		[SerializeField]
		GameObject[] deckEditButtonObjs;
		[SerializeField]
		GameObject[] formationMarkObjs;
		FormationItemController[] formationMarks;
		UIShadowTextController deckNameLabel;
		UIShadowTextController deckCostTitle;
		UIShadowTextController deckCostLabel;
		/// <summary>
		/// Set only by Setup; until then OnEnable neither refreshes nor spawns animations.
		/// </summary>
		bool isInit;
		UnitFactory unitFactory;
		/// <summary>
		/// Row index into DeckModel.Decks; values outside 0..DECK_NUM_MAX-1 turn DoRefresh and
		/// SetUnitAnims into no-ops.
		/// </summary>
		int deckIndex;
		Action<int> editAction;
		Action<UnitModel, Action> showDetailView;
		// string工で作ると都度cpu 使うので使いまわす
		StringBuilder sb_DoRefresh = new StringBuilder(32);

		public void SetIndex(int index)
		{
				deckIndex = index;
		}

		public void Setup(Action<int> _editAction, Action<UnitModel, Action> _showDetailView)
		{
				isInit = true;
				editAction = _editAction;
				showDetailView = _showDetailView;
		}

		/// <summary>
		/// For each slot, a slot holding INVALID_UID loses its animation, and any other slot gets
		/// one for its unit. CreateUnitAnim returns early when the slot already shows that unit Id,
		/// so calling this again after a refresh is cheap.
		/// </summary>
		public void SetUnitAnims()
		{
				if (deckIndex < 0 || DeckModel.DECK_NUM_MAX <= deckIndex) {
						return;
				}

				UserManager user_manager = UserManager.Instance;
				DeckModel deck_model = user_manager.User.Deck;

				for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i) {
						int uid = deck_model.Decks[deckIndex, i];
						if (uid != GameUtility.INVALID_UID) {
								UnitModel unit_model = user_manager.User.GetUnit(uid);
								CreateUnitAnim(unit_model, i);
						} else {
								DestroyUnitAnim(i);
						}
				}
		}

		/// <summary>
		/// Destroys every slot's animation and resets each tracked Id to -1.
		/// </summary>
		public void DestroyUnitAnim()
		{
				for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i) {
						DestroyUnitAnim(i);
				}
		}

		/// <summary>
		/// For each slot, an empty one (INVALID_UID) shows the edit button and hides the properties
		/// and formation mark. A filled one shows properties, with the guild HP and Atk buffs
		/// applied when the user has joined a guild, plus the slot's formation position. The
		/// deck-level frame color, name and cost follow. Example: cost 35 with CostMax 50 yields
		/// "35/50".
		/// </summary>
		public void DoRefresh()
		{
				if (deckIndex >= DeckModel.DECK_NUM_MAX || deckIndex < 0) {
						return;
				}

				UserModel user = UserManager.Instance.User;
				DeckModel deck = user.Deck;
				int[,] decks = deck.Decks;

				for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i) {
						int uid = decks [deckIndex, i];
						if (uid == GameUtility.INVALID_UID) {
								deckEditButtonObjs [i].SetActive (true);
								unitPropertiesObj [i].SetActive (false);
								formationMarkObjs [i].SetActive (false);
						} else {
								deckEditButtonObjs [i].SetActive (false);
								unitPropertiesObj [i].SetActive (true);
								UnitModel model = user.GetUnit (uid);
								var gm = GuildManager.Instance;
								if (gm.HasJoined) {
										unitProperties [i].SetupWithBuff (model, gm.GetBuff (GameUtility.NurtureType.HP), gm.GetBuff (GameUtility.NurtureType.Atk));
								} else {
										unitProperties [i].Setup (model, false, false);
								}
								unitProperties [i].SetAlpha (1f);
								formationMarkObjs [i].SetActive (true);
								formationMarks [i].Setup (deck.GetPosition (deckIndex, i));
						}
				}
				frame.color = GameUtility.GetDeckColor (deckIndex);
				UnityUtility.SetText (deckNameLabel, deck.DeckNames [deckIndex]);
				UnityUtility.SetText (deckCostTitle, StringUtility.Menu.Units.UnitDeckListView.Title.TotalCost);
				// Clearing the length empties the reused builder so the previous refresh's text is
				// not kept.
				sb_DoRefresh.Length = 0;
				sb_DoRefresh.Append (user.GetCost (deckIndex));
				sb_DoRefresh.Append ("/");
				sb_DoRefresh.Append (user.CostMax);
				UnityUtility.SetText (deckCostLabel, sb_DoRefresh.ToString ());
		}

		/// <summary>
		/// Child labels are found by fixed paths. If a path no longer matches, Find returns null
		/// and the GetComponent call throws.
		/// </summary>
		void Awake()
		{
				var parts_root = transform.Find ("NameLabel/NameLabel");
				deckNameLabel = parts_root.GetComponent<UIShadowTextController> ();
				parts_root = transform.Find ("CostLabel/CostTitleLabel");
				deckCostTitle = parts_root.GetComponent<UIShadowTextController> ();
				parts_root = transform.Find ("CostLabel/CostLabel");
				deckCostLabel = parts_root.GetComponent<UIShadowTextController> ();
				frame = frameObj.GetComponent<tk2dSlicedSprite> ();
				unitProperties = new UnitPropertyController[unitPropertiesObj.Length];
				for (int i = 0; i < unitPropertiesObj.Length; ++i) {
						unitProperties [i] = unitPropertiesObj [i].GetComponent<UnitPropertyController> ();
				}
				// -1 is the "no animation" marker that DestroyUnitAnim writes and CreateUnitAnim
				// compares against unit Ids.
				for (int i = 0; i < currentUnitAnims.Length; ++i) {
						currentUnitAnims [i] = -1;
				}
				formationMarks = new FormationItemController[formationMarkObjs.Length];
				for (int i = 0; i < formationMarks.Length; ++i) {
						formationMarks [i] = formationMarkObjs [i].GetComponent<FormationItemController> ();
				}
				unitFactory = UnitFactory.Instance;
		}

		/// <summary>
		/// Refreshes the data before spawning animations whenever the object is re-enabled after
		/// Setup.
		/// </summary>
		void OnEnable ()
		{
				if (isInit) {
						DoRefresh ();
						SetUnitAnims ();
				}
		}

		/// <summary>
		/// If the slot already shows this Id, nothing happens; otherwise the old animation is
		/// destroyed first. When the factory has no cached entry for the Id, or creation returns
		/// null, the slot stays empty with marker -1, so a later SetUnitAnims call can retry. The
		/// Id is recorded only after creation succeeds, and the animation is flipped when the
		/// unit's Dir is 1.
		/// </summary>
		void CreateUnitAnim(UnitModel model, int slot)
		{
				int unit_id = model.Id;
				if (currentUnitAnims [slot] == unit_id) {
						return;
				}
				DestroyUnitAnim (slot);
				if (unitFactory.CachedKey (unit_id) == false) {
						return;
				}
				unitAnims [slot] = unitFactory.CreateUnitAnim (unit_id, true, unitBattleIconsObj [slot], GameUtility.MENU_UNIT_ANIM_SCALE);
				if (unitAnims [slot] == null) {
						return;
				}
				var anim_controller = unitAnims [slot].GetComponent<AnimationController> ();
				anim_controller.Flip = model.Dir == 1;

				currentUnitAnims [slot] = unit_id;
		}

		/// <summary>
		/// unitFactory is set in Awake. Before that the method returns without touching either
		/// array.
		/// </summary>
		void DestroyUnitAnim(int slot)
		{
				if (unitFactory == null) {
						return;
				}
				if (unitAnims [slot] != null) {
						unitFactory.DestroyUnitAnim (unitAnims [slot]);
						unitAnims [slot] = null;
				}
				currentUnitAnims [slot] = -1;
		}

		/// <summary>
		/// Finds which slot of the active deck holds the tapped cell's unit uid; if several match,
		/// the last one wins. Passes -1 when the object has no UnitCellController or the uid is not
		/// found.
		/// </summary>
		void RecievedCellMessage(GameObject obj)
		{
				int index = -1;
				UnitCellController cell = obj.GetComponent<UnitCellController> ();
				if (cell != null) {
						int uid = cell.unitModel.Uid;
						int[] uids = UserManager.Instance.User.Deck.ActiveDeck;
						for (int i = 0; i < uids.Length; ++i) {
								if (uids [i] == uid) {
										index = i;
								}
						}
				}
				EditMessage (index);
		}

		/// <summary>
		/// Uses the touched cell's Index, or -1 when the object has no UITouchCellController.
		/// </summary>
		void DeckEditMessage(GameObject obj)
		{
				int index = -1;
				UITouchCellController ctrl = obj.GetComponent<UITouchCellController> ();
				if (ctrl != null) {
						index = ctrl.Index;
				}
				EditMessage (index);
		}

		private void EditMessage(int slot)
		{
				if (editAction != null) {
						editAction (slot);
				}
		}

		/// <summary>
		/// Ignored during the tutorial. The new name goes to the active deck (ActiveDeckIndex, not
		/// deckIndex), and then this view refreshes.
		/// </summary>
		void TriggerRename(GameObject obj)
		{
				if (GameManager.Instance.IsPlayTutorial) {
						return;
				}

				SoundManager.Instance.PlayOK ();

				MenuUtility.TryChangeDeckName (delegate(string deckName) {
						DeckModel deck = UserManager.Instance.User.Deck;
						deck.SetDeckName (deck.ActiveDeckIndex, deckName);
						DoRefresh ();
				});
		}

		/// <summary>
		/// A long press opens the owner's detail view; when it closes, the cell's favorite flag is
		/// re-read from MenuManager.
		/// </summary>
		void RecievedCellLongMessage(GameObject obj)
		{
				UnitCellController unit_cell = obj.GetComponent<UnitCellController> ();
				if (unit_cell == null) {
						return;
				}

				showDetailView (unit_cell.unitModel, delegate {
						unit_cell.Favorite = MenuManager.Instance.FavoriteUnitContains (unit_cell.unitModel.Uid);
				});
		}
}
