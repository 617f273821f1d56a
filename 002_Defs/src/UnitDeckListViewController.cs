/*
 * Runs the deck list screen, which holds two interchangeable windows, a detailed list and a simple
 * list, both created once in Awake under WindowRoot. MenuManager.DeckViewSimple decides which one
 * is active and which one receives Initialize, Finish, Refresh and page messages. The windows
 * report back through EditMessage and the ShowDetailView wrappers, and EditMessage pushes the deck
 * edit view. Unit asset bundles load through an AssetBundleHelper created on the first Initialize;
 * each arrival updates the detail window's animations and any open formation dialog. Switching
 * modes first plays the active window's Finish, whose callback flips the flag and initializes the
 * other window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UnitDeckListViewController : UIViewController, IContentsHeaderView
{
		private const string TAG = "UnitDeckListViewController";
		[SerializeField]
		GameObject headerPrefab;
		/// <summary>
		/// Created by CreateHeader on the first Initialize and null before that, which Finish
		/// checks.
		/// </summary>
		private ContentsHeaderViewController headerView;
		[SerializeField]
		GameObject UnitDeckEditPrefab;
		[SerializeField]
		GameObject guildBuffHpLabelObj;
		private UIShadowTextController guildBuffHpLabel;
		[SerializeField]
		GameObject guildBuffAtkLabelObj;
		private UIShadowTextController guildBuffAtkLabel;
		[SerializeField]
		GameObject guildBuffCritLabelObj;
		private UIShadowTextController guildBuffCritLabel;
		[SerializeField]
		GameObject formationButtonObj;
		tk2dUIButton formationButton;
		tk2dUIButton switchButton;
		tk2dBaseSprite switchButtonSprite;
		[SerializeField]
		GameObject detailWindowPrefab;
		UnitDeckDetailListWindowController detailWindow;
		[SerializeField]
		GameObject simpleWindowPrefab;
		UnitDeckSimpleListWindowController simpleWindow;
		GameObject windowRoot;
		AlphaAnimationController alphaAnimation;
		CutinController cutin;
		[SerializeField]
		GameObject arrorAnchor;

		UnitDetailViewDelegate unitDetailView;

		/// <summary>
		/// Guards Init so the header and the asset helper are created only once.
		/// </summary>
		bool isInitialized;
		AssetBundleHelper assetHelper;
		/// <summary>
		/// Set while a formation dialog is open, run for each loaded unit bundle, and cleared when
		/// the dialog closes.
		/// </summary>
		Action assetBundleCallback;
		/// <summary>
		/// Holds the mode-change action handed to the closing window in TriggerSwitch.
		/// </summary>
		Action onChange;

		// string工で作ると都度cpu 使うので使いまわす
		StringBuilder sb_GetSpriteName = new StringBuilder(32);

		public AssetBundleHelper AssetHelper {
				get {
						return assetHelper;
				}
		}

		/// <summary>
		/// Serialized group of captions. Setup fills the guild enhance labels from
		/// GUILD_NURTURE_TYPE entries 0, 1 and 2, in HP, Atk, Crit order.
		/// </summary>
		[Serializable]
		class TextLabel
		{
				[SerializeField]
				GuildEnhance guildEnhance;

				public void Setup()
				{
						guildEnhance.Setup ();
				}

				[Serializable]
				class GuildEnhance
				{
						[SerializeField]
						UIShadowTextController hp;
						[SerializeField]
						UIShadowTextController atk;
						[SerializeField]
						UIShadowTextController crit;

						public void Setup()
						{
								hp.Text = StringUtility.GUILD_NURTURE_TYPE [0];
								atk.Text = StringUtility.GUILD_NURTURE_TYPE [1];
								crit.Text = StringUtility.GUILD_NURTURE_TYPE [2];
						}
				}
		}

		[SerializeField]
		TextLabel textLabel;

		/// <summary>
		/// Both windows are instantiated at the local origin of WindowRoot, and the one that does
		/// not match DeckViewSimple is deactivated. Only the detail window receives the page
		/// callbacks that stop and restart bundle loading.
		/// </summary>
		protected override void Awake ()
		{
				base.Awake ();

				windowRoot = transform.Find ("Anchor/WindowRoot").gameObject;

				cutin = transform.Find ("BottomAnchor/CutinRoot").GetComponent<CutinController> ();
				{
						var childTransform = transform.Find ("BottomAnchor/CutinRoot/SwitchButton");
						switchButton = childTransform.GetComponent<tk2dUIButton> ();
						switchButtonSprite = childTransform.GetComponent<tk2dBaseSprite> ();
				}

				unitDetailView = new UnitDetailViewDelegate (gameObject.transform);

				guildBuffHpLabel = guildBuffHpLabelObj.GetComponent<UIShadowTextController> ();
				guildBuffAtkLabel = guildBuffAtkLabelObj.GetComponent<UIShadowTextController> ();
				guildBuffCritLabel = guildBuffCritLabelObj.GetComponent<UIShadowTextController> ();
				formationButton = formationButtonObj.GetComponent<tk2dUIButton> ();

				alphaAnimation = GetComponent<AlphaAnimationController> ();

				GameObject unitDeckDetailListWindowObj = UnityEngine.Object.Instantiate (detailWindowPrefab) as GameObject;
				unitDeckDetailListWindowObj.transform.parent = windowRoot.transform;
				unitDeckDetailListWindowObj.transform.localPosition = Vector3.zero;
				detailWindow = unitDeckDetailListWindowObj.GetComponent<UnitDeckDetailListWindowController> ();
				detailWindow.Setup (EditMessage, ShowDetailViewOnDetail, PlayNextPage, StopNextPage);

				if (MenuManager.Instance.DeckViewSimple) {
						detailWindow.gameObject.SetActive (false);
				}

				GameObject UnitDeckSimpleListWindowObj = UnityEngine.Object.Instantiate (simpleWindowPrefab) as GameObject;
				UnitDeckSimpleListWindowObj.transform.parent = windowRoot.transform;
				UnitDeckSimpleListWindowObj.transform.localPosition = Vector3.zero;
				simpleWindow = UnitDeckSimpleListWindowObj.GetComponent<UnitDeckSimpleListWindowController> ();
				simpleWindow.Setup (this, EditMessage, ShowDetailViewOnSimple);

				if (!MenuManager.Instance.DeckViewSimple) {
						simpleWindow.gameObject.SetActive (false);
				}
		}

		protected override void Start ()
		{
				base.Start ();

				textLabel.Setup ();
		}

		void Init()
		{
				isInitialized = true;
				CreateHeader ();
				// assetHelper stays null until this first Initialize, which is why Finish checks
				// it.
				assetHelper = AssetBundleHelper.Create (gameObject);
		}

		private void CreateHeader()
		{
				GameObject newTab = UnityEngine.Object.Instantiate (headerPrefab) as GameObject;
				newTab.transform.parent = gameObject.transform;
				newTab.transform.localPosition = Vector3.zero;
				headerView = newTab.GetComponent<ContentsHeaderViewController> ();
				headerView.Build (this, ContentsHeaderViewController.ChangeType.Pop);
				headerView.SetOffset (
						Defs.Menu.ContentsHeaderCameraOffsetX,
						Defs.Menu.ContentsHeaderCameraOffsetY,
						-50f,
						-415f
				);
				headerView.SetTilte ("mme_f_mhs", false, null);
				headerView.SetChangeButtonSprite ("mme_b_hensyu");
		}

		/// <summary>
		/// The steps run in order: first-time Init, header shown, switch sprite set, tutorial
		/// locks, the active window initialized with AfterInitialize as its completion, guild buffs
		/// filled, then the cut-in. During the tutorial, tabs and back are locked, and the switch
		/// and formation buttons are disabled.
		/// </summary>
		protected override void Initialize (int arg, bool animated)
		{
				base.Initialize (arg, animated);

				if (!isInitialized) {
						Init ();
				}
				headerView.Show (animated);
				SetChangeButton ();

				GameManager game_manager = GameManager.Instance;
				if (game_manager.IsPlayTutorial) {
						game_manager.OnTabLockAll ();
						game_manager.OnBackLock ();
						// Arriving here in the DeckEditDone state advances the tutorial to
						// DeckEditDone2.
						if (game_manager.IsTutorialState (GameUtility.TutorialStateNew.DeckEditDone)) {
								game_manager.FinishTutorial (GameUtility.TutorialStateNew.DeckEditDone2);
						}
						switchButton.Disable = true;
						formationButton.Disable = true;
				} else {
						switchButton.Disable = false;
						formationButton.Disable = false;
				}

				if (MenuManager.Instance.DeckViewSimple) {
						simpleWindow.Initialize (animated, AfterInitialize);
				} else {
						detailWindow.Initialize (this, animated, AfterInitialize);
				}
				SetGuildBuff ();

				// When animated, the bottom cut-in enters from (0, -300) over 0.2 and the view
				// fades in from alpha 0; otherwise both snap to their shown state.
				if (animated) {
						cutin.StartCutin (new Vector3 (0, -300), 0.2f, null);
						alphaAnimation.SetAlpha (0);
						alphaAnimation.StartAppear (null);
				} else {
						cutin.ResetPosition ();
						alphaAnimation.SetAlpha (1);
				}
		}

		/// <summary>
		/// Hides the header if it exists, closes any open unit detail, finishes the active window
		/// with FinishHideAnimation as its completion, and stops bundle loading.
		/// </summary>
		protected override void Finish(bool animated)
		{
				base.Finish (animated);

				if (headerView != null) {
						headerView.Hide (animated);
				}
				onChange = null;
				unitDetailView.Close ();

				if (MenuManager.Instance.DeckViewSimple) {
						simpleWindow.Finish (animated, FinishHideAnimation);
				} else {
						detailWindow.Finish (animated, FinishHideAnimation);
				}

				if (animated) {
						cutin.StartCutout (new Vector3 (0, -300), 0.2f, null);
						alphaAnimation.StartDisappear (null);
				}

				if (assetHelper != null) {
						assetHelper.Stop ();
				}
		}

		/// <summary>
		/// Buff texts are filled whether or not the user is in a guild; their formatting comes from
		/// GameUtility.
		/// </summary>
		private void SetGuildBuff()
		{
				var gm = GuildManager.Instance;
				guildBuffHpLabel.Text = GameUtility.GetHpBuffString (gm.GetBuff (GameUtility.NurtureType.HP));
				guildBuffAtkLabel.Text = GameUtility.GetAtkBuffString (gm.GetBuff (GameUtility.NurtureType.Atk));
				guildBuffCritLabel.Text = GameUtility.GetCritBuffString (gm.GetBuff (GameUtility.NurtureType.Crit));
		}

		/// <summary>
		/// Collects the unit Ids (not the uids) of the deck's filled slots. Example: slots holding
		/// two units and one INVALID_UID give a list of two Ids. The load callback only updates
		/// animations in detail mode and forwards to assetBundleCallback when it is set.
		/// </summary>
		public void StartUnitAnimLoading(int deckIndex)
		{
				UserManager user_manager = UserManager.Instance;
				DeckModel deck_model = user_manager.User.Deck;
				int[,] decks = deck_model.Decks;

				List<int> ids = new List<int> ();
				for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i) {
						int uid = decks [deckIndex, i];
						if (uid == GameUtility.INVALID_UID) {
								continue;
						}

						UnitModel unit_model = user_manager.User.GetUnit (uid);
						ids.Add (unit_model.Id);
				}
				assetHelper.LoadUnitAssetBundle (ids,
						delegate(int id) {
								lock (this) {
										// After Finish, a late bundle arrival leaves the windows
										// untouched.
										if (HasFinished) {
												return;
										}
										if (!MenuManager.Instance.DeckViewSimple) {
												detailWindow.SetUnitAnim ();
										}
										if (assetBundleCallback != null) {
												assetBundleCallback ();
										}
								}
						}
				);
		}

		/// <summary>
		/// Given to the detail window; halts bundle loading.
		/// </summary>
		private void PlayNextPage()
		{
				assetHelper.Stop();
		}

		/// <summary>
		/// Given to the detail window; restarts loading for the active deck.
		/// </summary>
		private void StopNextPage()
		{
				StartUnitAnimLoading(UserManager.Instance.User.deck.ActiveDeckIndex);
		}

		/*
		 * "mme_frame_a1_"
		 */
		private string GetSpriteName(int index, bool active)
		{
				sb_GetSpriteName.Length = 0;
				sb_GetSpriteName.Append ("mme_frame_");
				byte[] bytes = { (byte)(0x61 + index) };
				sb_GetSpriteName.Append (Encoding.ASCII.GetString (bytes));
				sb_GetSpriteName.Append ("1_");
				if (active) {
						sb_GetSpriteName.Append ("b");
				} else {
						sb_GetSpriteName.Append ("a");
				}
				return sb_GetSpriteName.ToString ();
		}

		/// <summary>
		/// Back handling is decided entirely by the unit detail view delegate.
		/// </summary>
		public override bool BackMessage (bool goToTop = false)
		{
				return unitDetailView.BackMessage ();
		}

		/// <summary>
		/// Page messages reach only the simple window; in detail mode they are ignored.
		/// </summary>
		public void TopMessage(bool page)
		{
				if (MenuManager.Instance.DeckViewSimple) {
						simpleWindow.TopMessage (page);
				}
		}

		public void BottomMessage(bool page)
		{
				if (MenuManager.Instance.DeckViewSimple) {
						simpleWindow.BottomMessage (page);
				}
		}

		/// <summary>
		/// Always false in simple mode; otherwise reflects the detail window's page animation, and
		/// input handlers return while it plays.
		/// </summary>
		bool DeckPagePlaying {
				get {
						return MenuManager.Instance.DeckViewSimple ? false : detailWindow.DeckPage.Playing;
				}
		}

		/// <summary>
		/// Ignored while the view or a page turn is animating, during the tutorial, or for a null
		/// unit.
		/// </summary>
		void ShowDetailView(UnitModel unit, Action whenEnd)
		{
				if (IsAnimation () || DeckPagePlaying) {
						return;
				}
				if (GameManager.Instance.IsPlayTutorial) {
						return;
				}

				if (unit == null) {
						return;
				}

				unitDetailView.Open (unit, whenEnd, true, false);
		}

		/// <summary>
		/// When the detail view closes, this reloads the active deck's animations and refreshes the
		/// detail window.
		/// </summary>
		void ShowDetailViewOnDetail(UnitModel unit, Action whenEnd)
		{
				ShowDetailView (unit, delegate {
						int deckIndex = UserManager.Instance.User.deck.ActiveDeckIndex;
						StartUnitAnimLoading(deckIndex);
						Refresh(deckIndex);
				});
		}
		
		/// <summary>
		/// When the detail view closes, this refreshes the simple window at the deck index the
		/// window passed in.
		/// </summary>
		void ShowDetailViewOnSimple(int deckIndex, UnitModel unit)
		{
				ShowDetailView (unit, delegate {
						Refresh(deckIndex);
				});
		}

		/// <summary>
		/// The header's change button ignores its index and opens the edit view with slot -1.
		/// </summary>
		public void ChangeMessage(int index)
		{
				EditMessage(-1);
		}

		/// <summary>
		/// During the tutorial, edits are refused once DeckEditDone is finished, and before that
		/// only slot -1 is accepted. The chosen slot and the active deck index are stored in
		/// MenuManager before the edit view is pushed.
		/// </summary>
		private void EditMessage(int slot)
		{
				if (IsAnimation () || DeckPagePlaying) {
						return;
				}
				if (GameManager.Instance.IsPlayTutorial) {
						if (GameManager.Instance.IsFinishTutorial (GameUtility.TutorialStateNew.DeckEditDone)) {
								return;
						}
						if (slot != -1) {
								return;
						}
				}
				SoundManager.Instance.PlayOK ();
				var menu_manager = MenuManager.Instance;
				menu_manager.SelectedDeckSlot = slot;
				menu_manager.selectedDeckIndex = UserManager.Instance.User.deck.ActiveDeckIndex;
				CreateUnitDeckEditView();
		}

		/// <summary>
		/// Plays the current window's exit animation; its completion then runs ChangeToDetail or
		/// ChangeToSimple.
		/// </summary>
		private void TriggerSwitch(int a)
		{
				if (GameManager.Instance.IsPlayTutorial || IsAnimation () || DeckPagePlaying) {
						return;
				}
				if (MenuManager.Instance.DeckViewSimple) {
						onChange = ChangeToDetail;
						simpleWindow.Finish (true, onChange);
				} else {
						onChange = ChangeToSimple;
						detailWindow.Finish(true, onChange);
				}
		}

		/// <summary>
		/// Runs when the active window finishes appearing. In the tutorial's DeckEdit state it adds
		/// an arrow at arrorAnchor; in DeckEditDone2 it unlocks the Home tab.
		/// </summary>
		private void AfterInitialize()
		{
				FinishShowAnimation ();

				GameManager game_manager = GameManager.Instance;
				if (game_manager.IsPlayTutorial) {
						if (game_manager.IsTutorialState (GameUtility.TutorialStateNew.DeckEdit)) {
								game_manager.CreateTutorialArrow (GameUtility.Dir.Bottom, arrorAnchor.transform, 20f);
						} else if (game_manager.IsTutorialState (GameUtility.TutorialStateNew.DeckEditDone2)) {
								game_manager.OffTabLock (GameUtility.TabType.Home);
						}
				}
		}

		private void CreateUnitDeckEditView()
		{
				GameObject editViewObj =  UnityEngine.Object.Instantiate(UnitDeckEditPrefab) as GameObject;
				UIViewController viewController = editViewObj.GetComponent<UnitDeckEditViewController>();
				navigation.PushViewController(viewController, Vector3.zero, true);
		}

		private void ChangeToSimple()
		{
				// The flag is set before SetChangeButton, so the sprite matches the new mode.
				MenuManager.Instance.DeckViewSimple = true;
				SetChangeButton ();
				detailWindow.gameObject.SetActive (false);
				simpleWindow.gameObject.SetActive (true);

				simpleWindow.Initialize (true);
		}

		private void ChangeToDetail()
		{
				MenuManager.Instance.DeckViewSimple = false;
				SetChangeButton ();
				detailWindow.gameObject.SetActive (true);
				simpleWindow.gameObject.SetActive (false);

				detailWindow.Initialize (this, true);
		}

		/// <summary>
		/// In simple mode, starts loading the active deck's bundles. While the formation dialog is
		/// open, each loaded bundle is forwarded to the dialog; on close, the hook is cleared and
		/// the active deck is refreshed.
		/// </summary>
		private void FormationMessage(int index)
		{
				if (IsAnimation () || DeckPagePlaying) {
						return;
				}
				if (GameManager.Instance.IsPlayTutorial) {
						return;
				}
				if (MenuManager.Instance.DeckViewSimple) {
						StartUnitAnimLoading (UserManager.Instance.User.deck.ActiveDeckIndex);
				}

				FormationDialogController dialog = DialogManager.Instance.ShowFormationDialog(false, delegate {
						assetBundleCallback = null;
						Refresh(UserManager.Instance.User.Deck.ActiveDeckIndex);
				}, true);

				assetBundleCallback = delegate {
						dialog.AssetBundleCallback();
				};
		}

		private void SetChangeButton()
		{
				// The sprite depends only on DeckViewSimple, so this must run after every change
				// to that flag.
				switchButtonSprite.SetSprite (MenuManager.Instance.DeckViewSimple ? "mme_b_syousai" : "mme_b_kanryaku");
		}

		/// <summary>
		/// The simple window is refreshed with the given deck index; the detail window's Refresh
		/// takes no index.
		/// </summary>
		private void Refresh(int deckIndex)
		{
				if (MenuManager.Instance.DeckViewSimple) {
						simpleWindow.Refresh (deckIndex);
				} else {
						detailWindow.Refresh ();
				}
		}
}
