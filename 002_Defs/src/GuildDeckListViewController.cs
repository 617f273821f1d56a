/*
 * Shows the guild battle deck screen: each GVM deck slot plus the friend unit taken from the
 * selected guild member, with buffed stats, formation marks, leader skill texts and animated unit
 * sprites, and routes taps to deck editing, formation, unit detail and battle start. Initialize
 * validates the deck, redraws the slots and slides the cells in, and only after that animation
 * does StartUnitAnimLoading request asset bundles, whose callback builds sprites through
 * CreateUnitAnim. The battle button runs a dialog chain: AP confirm, optional AP recovery,
 * optional friend reselect, a second confirm, then StartBattle. The tap handlers that act return
 * early while the view animates or the unit detail view is open, and most also during the
 * tutorial.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;

public class GuildDeckListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildDeckListViewController";
	
	// ヘッダ
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	public GameObject frameObj;
	
	public GameObject UnitDeckEditPrefab;

	// デッキ
	private GameObject[] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX];
	/// <summary>
	/// Unit id currently shown in each slot, or -1 for none; CreateUnitAnim compares against it to
	/// skip rebuilding a slot that already shows the same unit.
	/// </summary>
	private int[] currentUnitAnims = new int[DeckModel.DECK_SLOT_NUM_MAX];
	public GameObject[] animationObjects;	
	public GameObject[] unitPropertiesObj;
	private UnitPropertyController[] unitProperties;
	public GameObject[] formationMarkObjs;
	private FormationItemController[] formationMarks;
	public GameObject[] unitBattleIconsObj;
	public GameObject[] deckEditButtonObjs;
	// チーム効果
	public GameObject leaderSkillExplainObj;
	private UIShadowTextController leaderSkillExplain;
	public GameObject friendLeaderSkillExplainObj;
	private UIShadowTextController friendLeaderSkillExplain;

	// フォーメーション
	public GameObject formationButtonObj;
	private tk2dUIButton formationButton;

	private UISlideAnimController mSlideAnimController;
	private UnitDetailViewDelegate unitDetailView;
	
	private bool isInitialized = false;	
	private AssetBundleHelper assetHelper;
	private UnitFactory unitFactory;	
	/// <summary>
	/// Extra action run after every unit asset load callback; FormationMessage sets it so the
	/// formation dialog is told of each load, and the dialog's callback clears it again.
	/// </summary>
	private System.Action assetBundleCallback = null;
		
	protected override void Awake()
	{
		base.Awake();
		
		mSlideAnimController = GetComponent<UISlideAnimController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		
		//起動時は、アニメーションを負のインデックスで初期化＝セットされてない状態
		for (int i = 0; i < currentUnitAnims.Length; i++) {
			currentUnitAnims[i] = -1;
		}
		
		// フォーメーション
		formationButton = formationButtonObj.GetComponent<tk2dUIButton>();
		
		unitProperties = new UnitPropertyController[unitPropertiesObj.Length];
		for (int i = 0; i < unitPropertiesObj.Length; i++) {
			unitProperties[i] = unitPropertiesObj[i].GetComponent<UnitPropertyController>();
		}
		
		formationMarks = new FormationItemController[formationMarkObjs.Length];
		for (int i = 0; i < formationMarks.Length; i++) {
			formationMarks[i] = formationMarkObjs[i].GetComponent<FormationItemController>();
		}
		// リーダースキル
		leaderSkillExplain = leaderSkillExplainObj.GetComponent<UIShadowTextController>();
		friendLeaderSkillExplain = friendLeaderSkillExplainObj.GetComponent<UIShadowTextController> ();
		
		unitFactory = UnitFactory.Instance;		
	}
	
	private void Init()
	{
		// Set first so that every later Initialize skips building the header and helper again.
		isInitialized = true;
		
		CreateHeader();
		
		mSlideAnimController.SetCell(animationObjects);
		// Hides the cells at once, without animation, so the Show in Initialize animates them in
		// from the hidden state.
		mSlideAnimController.Hide(0, false, null);
		
		// The helper is created once and reused for every later asset load.
		if (assetHelper == null) {
			assetHelper = AssetBundleHelper.Create(gameObject);
		}		
	}
	
	private void CreateHeader()
	{
		GameObject headerObj = Instantiate(headerPrefab) as GameObject;
		headerObj.transform.parent = gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;
		headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Pop, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte("mme_f_mhs");
		headerView.SetChangeButtonSprite("mme_b_hensyu");
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		// Header and helper are built lazily on the first Initialize; later calls only reshow
		// them.
		if (!isInitialized) {
			Init();
		}
		
		headerView.Show(animated);

		// フォーメーションボタンの初期化
		var gameManager = GameManager.Instance;
		// During the tutorial, tabs and back are locked and the formation button is disabled; the
		// else branch re-enables it, because the flag stays set on the button between Initialize
		// calls.
		if (gameManager.IsPlayTutorial) {
			gameManager.OnTabLockAll();
			gameManager.OnBackLock();
			formationButton.Disable = true;
		} else {
			formationButton.Disable = false;
		}
		
		// Unit asset loading starts only after the slide-in finishes, so sprites are created once
		// the cells are in place.
		mSlideAnimController.Show(0, animated, () => {
			FinishShowAnimation();
			StartUnitAnimLoading();
		});
		
		// Validation runs before RefreshDeck so the slots are drawn from the validated GvmDeck.
		UserManager.Instance.ValidateGvmDeck();
		RefreshDeck();
	}
	
	private void StartUnitAnimLoading()
	{
		UserManager userManager = UserManager.Instance;
		int[] deck = userManager.User.Deck.GvmDeck;
		List<int> ids = new List<int>();
		// Collects unit ids for filled slots plus the friend; slots holding INVALID_UID are
		// skipped, so an empty deck with no friend requests an empty list.
		for (int i = 0; i < DeckModel.GVM_DECK_SLOT_NUM_MAX; i++) {
			int uid = deck[i];
			if (uid == GameUtility.INVALID_UID) {
				continue;
			}
			UnitModel unit = userManager.User.GetUnit(uid);
			ids.Add(unit.Id);
		}
		
		UnitModel friend = GameUtility.GvmFriendToUnitModel(MenuManager.Instance.SelectedGvmMember);
		if (friend != null) {
			ids.Add(friend.Id);
		}
		
		// On each callback from the helper every slot is rebuilt; slots already showing their unit
		// are kept, slots whose assets are not cached yet stay empty and are retried on the next
		// callback, so sprites appear as bundles arrive. The lock serializes this with
		// OnCreateUnitAnim, which runs the same body.
		assetHelper.LoadUnitAssetBundle(ids, (id) => {
			lock(this) {
				CreateUnitAnim();
				
				if (assetBundleCallback != null) {
					assetBundleCallback();
				}
			}
		});
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		if (headerView != null) {
			headerView.Hide(animated);
		}
		
		// Any open unit detail view is closed before the cells slide out.
		unitDetailView.Close();
		
		mSlideAnimController.Hide(0, animated, () => {
			FinishHideAnimation();
		});
		
	}
	
	/// <summary>
	/// Back is handed to the detail view; goToTop is ignored and the result is whatever the detail
	/// view returns.
	/// </summary>
	public override bool BackMessage (bool goToTop = false)
	{
		return unitDetailView.BackMessage();
	}
	
	public void TopMessage (bool page)
	{
	}
	
	public void BottomMessage (bool page)
	{
	}
	
	public void ChangeMessage(int index)
	{
		// The header's change button opens deck editing with -1 rather than a slot index.
		EditMessage(-1);
	}
	
	private void EditMessage(int slot)
	{
		// Ignored while the view animates or the detail view is open; otherwise the slot and the
		// GVM edit flag are stored on MenuManager before the edit view is pushed.
		if(IsAnimation()) {
			return;
		}
		
		if(unitDetailView.isOpen) {
			return;
		}
		
		MenuManager.Instance.SelectedDeckSlot = slot;
		MenuManager.Instance.IsGvmDeckEdit = true;
		
		SoundManager.Instance.PlayOK();
		CreateUnitDeckEditView();
	}
	
	private void CreateUnitDeckEditView()
	{
		GameObject unitDeckEditViewObj = Instantiate(UnitDeckEditPrefab) as GameObject;
		UnitDeckEditViewController unitDeckEditViewController = unitDeckEditViewObj.GetComponent<UnitDeckEditViewController>();
		navigation.PushViewController(unitDeckEditViewController, Vector3.zero, true);
	}
	
	private void FormationMessage(int index)
	{
		// フォーメーションボタンを無効にする
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		
		if (IsAnimation()) {
			return;
		}
		
		if (unitDetailView.isOpen) {
			return;
		}
		
		// The dialog's callback clears assetBundleCallback and redraws the deck; until then, every
		// unit asset load also calls the dialog's AssetBundleCallback.
		FormationDialogController formationDialogController = DialogManager.Instance.ShowFormationDialog(true, () => {
			assetBundleCallback = null;
			RefreshDeck();
		}, true);
		// Assigned after ShowFormationDialog returns, because the lambda needs the controller it
		// returns.
		assetBundleCallback = () => {
			formationDialogController.AssetBundleCallback();
		};
	}
	
	private void DeckEditMessage(int index)
	{
		// デッキ編集ボタンを無効にする
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		
		if (IsAnimation()) {
			return;
		}
		
		if (unitDetailView.isOpen) {
			return;
		}
		
		// The friend slot has no edit view: tapping it pops one view instead, the same as
		// RecievedFriendCellMessage.
		if (index == DeckModel.GVM_FRIEND_SLOT_INDEX) {
			SoundManager.Instance.PlayOK();
			navigation.PopViewController(true, 1);
		} else {
			EditMessage(index);
		}
	}

	private void RecievedCellMessage(GameObject obj)
	{
		// ユニットの編集は、リーダーとメンバーのみ
		int slot = -1;
		
		UnitCellController controller = obj.GetComponent<UnitCellController>();
		if (controller != null) {
			int uid = controller.unitModel.Uid;
			int[] gvmDeck = UserManager.Instance.User.Deck.GvmDeck;
			// The slot ends as the last GvmDeck index holding the cell's uid; with no
			// UnitCellController or no match it stays -1 and EditMessage receives -1.
			for (int i = 0; i < gvmDeck.Length; ++i) {
				if (gvmDeck[i] == uid) {
					slot = i;
				}
			}
		}

		EditMessage(slot);
	}
	
	private void RecievedFriendCellMessage(GameObject arg)
	{
		// デッキ編集ボタンを無効にする
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		
		if (IsAnimation()) {
			return;
		}
		
		if (unitDetailView.isOpen) {
			return;
		}
		
		SoundManager.Instance.PlayOK();
		navigation.PopViewController(true, 1);
	}
	
	private void RecievedCellLongMessage(GameObject obj)
	{
		// デッキ編集ボタンを無効にする
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		
		if (IsAnimation()) {
			return;
		}
		
		if (unitDetailView.isOpen) {
			return;
		}
		
		UnitCellController controller = obj.GetComponent<UnitCellController>();
		if (controller != null) {
			// A long press opens the unit detail view; the deck is redrawn from the callback
			// passed to Open.
			unitDetailView.Open(controller.unitModel, () => {
				RefreshDeck();
			}, true, false);
		}
	}
	
	private void BattleMessage()
	{
		// デッキ編集ボタンを無効にする
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		
		if (IsAnimation()) {
			return;
		}
		
		if (unitDetailView.isOpen) {
			return;
		}
		
		ShowApConfirmDialog();
	}
	
	private void ShowApConfirmDialog()
	{
		// Each of the three handlers covers one AP cost: 1, 2 or AP_NUM_MAX. With enough AP the
		// battle starts at once; otherwise the recovery dialog runs, and after recovery the friend
		// check and the production confirm follow before StartBattle with that same cost.
		GuildManager gm = GuildManager.Instance;
		
		DialogManager.Instance.ShowApConfirmDialog(gm.GetApPur(), 
			gm.GvmBattleResult,
			(bool apConsumable) => {
				if (apConsumable) {
					StartBattle(1);
				} else {
					ShowApRecoverDialog(() => {
						CheckMemberReselect(1, ShowApConfirmDialogProduction);
					});
				}
			},
			(bool apConsumable) => {
				if (apConsumable) {
					StartBattle(2);
				} else {
					ShowApRecoverDialog(() => {
						CheckMemberReselect(2, ShowApConfirmDialogProduction);
					});						
				}
			},
			(bool apConsumable) => {
				if (apConsumable) {
					StartBattle(GameUtility.AP_NUM_MAX);
				} else {
					ShowApRecoverDialog(() => {
						CheckMemberReselect(GameUtility.AP_NUM_MAX, ShowApConfirmDialogProduction);
					});
				}
			});
	}
	
	//ランダムで援軍を消した場合は、援軍を再設定するかを問い合わせる
	private void CheckMemberReselect(int ap, System.Action<int> whenContinue) {
		UnitModel friend = GameUtility.GvmFriendToUnitModel(MenuManager.Instance.SelectedGvmMember);
		// The prompt appears only when no friend is selected and the guild has more than one
		// member; Yes pops one view, No continues with the same ap. With a friend set, or a
		// one-member guild, whenContinue runs directly.
		if (friend == null && 1 < GuildManager.Instance.MemberCount) {
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.GVM_MEMBER_RESELECT_TITLE,
				StringUtility.GVM_MEMBER_RESELECT_EXPLAIN,
				StringUtility.YES, StringUtility.NO,
				() => {
					navigation.PopViewController(true, 1);
				},
				() => {
					if (whenContinue != null)
						whenContinue(ap);
				});
		} else if (whenContinue != null) {
			whenContinue(ap); //そのまま続ける
		}
	}
	
	private void StartBattle(int consumeAp)
	{
		// If BreakGVM returns false, an error dialog sends the player to the title and no game
		// scene is loaded.
		if (!GamePlayManager.Instance.BreakGVM(MenuManager.Instance.SelectedGvmMember, GuildManager.Instance.GvmBattleResult, consumeAp)) {
			DialogManager.Instance.ShowDialog(
				StringUtility.FILE_ACCESS_ERROR_TITLE, 
				StringUtility.FILE_ACCESS_ERROR_MESSAGE, 
				StringUtility.OK, 
				() => {
					SceneManager.Instance.GoToTitle();
				});
			return;
		}
		
		// Only these error codes are handled here: the four GVM state codes return to the Guild
		// tab, while SaveFileDamaged and MemoryCheatException delete the resume data before going
		// to the title; any other code takes no action in this callback.
		SceneManager.Instance.GoToGame(false, false, (WWW_ERROR_CODE errorCode) => {
			if (errorCode == WWW_ERROR_CODE.GvmBossUpdate || 
				errorCode == WWW_ERROR_CODE.GvmGuildOut || 
				errorCode == WWW_ERROR_CODE.GvmUpdated || 
				errorCode == WWW_ERROR_CODE.GvmOutOfTerm){
				GameManager.Instance.GoToTab(GameUtility.TabType.Guild);
			} else if (errorCode == WWW_ERROR_CODE.SaveFileDamaged) {
				DialogManager.Instance.ShowWWWDialog(
					StringUtility.FILE_ACCESS_ERROR_TITLE, 
					StringUtility.FILE_ACCESS_ERROR_MESSAGE, 
					StringUtility.OK, 
					() => {
						SaveManager.Instance.DeleteResume();
						SceneManager.Instance.GoToTitle();
					}, false, errorCode);
			} else if (errorCode == WWW_ERROR_CODE.MemoryCheatException) {
				DialogManager.Instance.ShowWWWDialog(
					StringUtility.MEMORY_CHEAT_TITLE, 
					StringUtility.MEMORY_CHEAT_MESSAGE, 
					StringUtility.OK, 
					() => {
						SaveManager.Instance.DeleteResume();
						SaveManager.Instance.SaveErrorLog(GetType().Name, GamePlayManager.Instance.Hash, WWW_ERROR_CODE.MemoryCheatException);
						SceneManager.Instance.GoToTitle();
					}, false, errorCode);
			}
		});
	}

	private void ShowApConfirmDialogProduction(int ap)
	{
		DialogManager.Instance.ShowApConfirmDialogProduction(GuildManager.Instance.GetApPur(), 
			GuildManager.Instance.GvmBattleResult, 
			ap,
			() => {
				StartBattle(ap);
			});
	}
	
	private void RefreshDeck()
	{
		UserManager userManager = UserManager.Instance;
		UserModel userModel = userManager.User;
		DeckModel deckModel = userModel.Deck;
		GuildManager guildManager = GuildManager.Instance;
		int[] deck = deckModel.GvmDeck;
		
		// Slots holding INVALID_UID show the edit button and hide stats and formation mark; filled
		// slots show stats with the guild's HP and Atk buffs and a mark for the slot's GVM
		// position.
		for (int i = 0; i < DeckModel.GVM_DECK_SLOT_NUM_MAX; i++) {
			int uid = deck[i];
			if (uid == GameUtility.INVALID_UID) {
				deckEditButtonObjs[i].SetActive(true);
				unitPropertiesObj[i].SetActive(false);
				formationMarkObjs[i].SetActive(false);
			} else {
				deckEditButtonObjs[i].SetActive(false);
				unitPropertiesObj[i].SetActive(true);
				UnitModel unitModel = userModel.GetUnit(uid);
				unitProperties[i].SetupWithBuff(unitModel, 
					guildManager.GetBuff(GameUtility.NurtureType.HP),
					guildManager.GetBuff(GameUtility.NurtureType.Atk)
				);
				
				// Only the leader slot writes leaderSkillExplain, showing NONE when the unit has
				// no leader skill.
				if(i == DeckModel.LEADER_SLOT_INDEX) {
					if(unitModel.HasLSkill()) {
						leaderSkillExplain.Text = unitModel.LSkillComment;
					} else {
						leaderSkillExplain.Text = StringUtility.NONE;
					}
				}

				formationMarkObjs[i].SetActive(true);
				formationMarks[i].Setup(deckModel.GetGvmPosition(i));
			}
		}
		
		// The friend comes from the selected guild member rather than from GvmDeck, but is drawn
		// the same way and writes its own leader skill text.
		UnitModel friend = GameUtility.GvmFriendToUnitModel(MenuManager.Instance.SelectedGvmMember);
		int friendSlot = DeckModel.GVM_FRIEND_SLOT_INDEX;
		if (friend == null) {
			deckEditButtonObjs[friendSlot].SetActive(true);
			unitPropertiesObj[friendSlot].SetActive(false);
			formationMarkObjs[friendSlot].SetActive(false);
		} else {
			deckEditButtonObjs[friendSlot].SetActive(false);
			unitPropertiesObj[friendSlot].SetActive(true);
			unitProperties[friendSlot].SetupWithBuff(friend, 
				guildManager.GetBuff(GameUtility.NurtureType.HP),
				guildManager.GetBuff(GameUtility.NurtureType.Atk)
			);
			
			if(friend.HasLSkill()) {
				friendLeaderSkillExplain.Text = friend.LSkillComment;
			} else {
				friendLeaderSkillExplain.Text = StringUtility.NONE;
			}

			formationMarkObjs[friendSlot].SetActive(true);
			formationMarks[friendSlot].Setup(deckModel.GetGvmPosition(friendSlot));
		}
	}

	private void UpdateBadges()
	{
		for (int i = 0; i < unitProperties.Length; i++) {
			unitProperties[i].UpdateBadges();
		}			
	}
	
	private void ShowApRecoverDialog(System.Action whenRecovered)
	{
		string explain = string.Format(StringUtility.GVM_AP_LACK_ERR_EXPLAIN,
		                               GameUtility.COST_RECOVER_AP_STONE,
		                               UserManager.Instance.GetApDrugInView());
		DialogManager.Instance.Show3ButtonDialog(
			StringUtility.AP_RECOVER_TITLE,
			explain,
			StringUtility.BACK, StringUtility.DRUG_NAME, StringUtility.STONE_NAME,
			true, UserManager.Instance.ApDrugConsumable(), true,
			() => {
				// Back reopens the AP confirm only if some AP remains; with zero AP nothing
				// further runs.
				if (0 < GuildManager.Instance.GetAp()) {
					ShowApConfirmDialog();
				}
			},
			() => {
				// Both the drug and the stone paths pass whenRecovered on, so the battle chain
				// resumes after recovery.
				MenuManager.Instance.ApRecover(true, whenRecovered);
			},
			() => {
				string body = string.Format(
					StringUtility.Dialogs.StoneRecoverDialog.ConsumeStoneConfirmBody,
					GameUtility.COST_RECOVER_AP_STONE);
				DialogManager.Instance.ShowYesNoDialog(
					StringUtility.Dialogs.StoneRecoverDialog.ConsumeStoneConfirmTitle,
					body,
					StringUtility.YES,
					StringUtility.NO,
					() => {
						// The second callback switches to the Shop tab; choosing No reopens this
						// dialog with the same continuation.
						MenuManager.Instance.ApRecoverByStone(whenRecovered, () => {
							GameManager.Instance.GoToTab(GameUtility.TabType.Shop);
						});
					},
					() => {
						ShowApRecoverDialog(whenRecovered);
					});
			}
		);
	}
		
	// ユニットアニメ表示関連	
	private void OnCreateUnitAnim(int id)
	{
		lock(this) {		
			CreateUnitAnim();
			
			if (assetBundleCallback != null) {
				assetBundleCallback();
			}
		}
	}
	
	private void CreateUnitAnim()
	{
		UserManager userManager = UserManager.Instance;
		int[] deck = userManager.User.Deck.GvmDeck;
		
		for (int i = 0; i < DeckModel.GVM_DECK_SLOT_NUM_MAX; i++) {
			int uid = deck[i];
			if (uid != GameUtility.INVALID_UID) {
				UnitModel unit = userManager.User.GetUnit(uid);
				CreateUnitAnim(unit, i);
			} else {
				DestroyUnitAnim(i);
			}
		}
		
		UnitModel friend = GameUtility.GvmFriendToUnitModel(MenuManager.Instance.SelectedGvmMember);
		if (friend != null) {
			CreateUnitAnim(friend, DeckModel.GVM_FRIEND_SLOT_INDEX);
		} else {
			DestroyUnitAnim(DeckModel.GVM_FRIEND_SLOT_INDEX);
		}
	}	
	
	private void CreateUnitAnim(UnitModel model, int slot)
	{
		// Example: slot 0 holds -1 and unit 101 is cached, so a sprite is made under
		// unitBattleIconsObj[0] and 101 is stored; a second call with 101 returns at once. If 101
		// is not cached, the slot is cleared and stays -1, so a later call tries again.
		int unitId = model.Id;
		if (currentUnitAnims[slot] == unitId) {
			return;
		}
		
		DestroyUnitAnim(slot);
		
		if (UnitFactory.Instance.CachedKey(unitId) == false) {
			return;
		}
		
		unitAnims[slot] = unitFactory.CreateUnitAnim(unitId, true, unitBattleIconsObj[slot], GameUtility.MENU_UNIT_ANIM_SCALE);
		if (unitAnims[slot] == null) {
			return;
		}
		
		AnimationController anim = unitAnims[slot].GetComponent<AnimationController>();
		// Units whose Dir is 1 are drawn mirrored.
		anim.Flip = model.Dir == 1;
		currentUnitAnims[slot] = unitId;
	}
	
	private void DestroyUnitAnim(int slot)
	{
		if (unitAnims[slot] != null) {
			unitFactory.DestroyUnitAnim(unitAnims[slot]);
			unitAnims[slot] = null;
		}
		// Reset even when no sprite existed, so the next CreateUnitAnim for this slot always
		// rebuilds it.
		currentUnitAnims[slot] = -1;
	}	
}
