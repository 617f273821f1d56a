/*
 * Drives a dungeon entry dialog that checks the player's active deck against a floor restriction
 * and marks the units that break it. Setup or SetupNg loads the dungeon and floor masters. SetupNg
 * also copies the floor's tech parameters into the field that matches the NG reason. Both end in
 * SetupCommon, which reads the base stamina and calls the OnConditionSetup hook. Start then runs
 * one Init branch, chosen by the floor limit or the reason; each branch collects NG unit uids,
 * hands them to floorUnit, hides or sizes the ability window and sets the explanation text. Update
 * recomputes the stamina cost each frame and passes it to OnConditionUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 条件付きダンジョン入場ダイアログコントローラー基底クラス
/// </summary>
public class BreakConditionalDungeonDialogController : BreakDungeonDialogController
{
	/// <summary>能力ウィンドウの高さ</summary>
	protected const float AbilityWindowHeight = 160f;
	/// <summary>限定NG説明ラベル デフォルト値からの Y 座標オフセット値</summary>
	protected const float NgExplainLabelOffsetY = 5f;
	/// <summary>限定NG説明ラベル NG説明文字行増加時の Y 座標差分</summary>
	protected const float NgExplainLabelDiffY = 20f;

	/// <summary>エリアサイズスプライトオブジェクト</summary>
	[SerializeField]
	protected GameObject areaSizeSpriteObj = null;

	/// <summary>エリアサイズスプライト</summary>
	protected tk2dSprite areaSizeSprite = null;

	/// <summary>能力ウィンドウオブジェクト</summary>
	[SerializeField]
	protected GameObject abilitiesWindowObj = null;

	/// <summary>能力ウィンドウ</summary>
	protected AbilitiesWindowController abilitiesWindow = null;

	/// <summary>
	/// ダンジョンマスター
	/// </summary>
	protected DungeonMasterModel dungeonMaster = null;

	/// <summary>
	/// フロアマスター
	/// </summary>
	protected FloorMasterModel floorMaster = null;

	/// <summary>
	/// 消費スタミナ
	/// </summary>
	protected int sta = 0;

	/// <summary>
	/// 技巧NG条件理由
	/// </summary>
	protected GameUtility.TechnicalNgReason reason = GameUtility.TechnicalNgReason.None;

	/// <summary>
	/// NG能力ID配列
	/// </summary>
	protected int[] ngAbilityIds = null;

	/// <summary>
	/// メインタイプ
	/// </summary>
	protected int mtype = 0;

	/// <summary>
	/// 属性ビットフラグ
	/// </summary>
	protected int attrBitFlag = 0;

	/// <summary>
	/// レアリティ下限値
	/// </summary>
	protected int rarityLow = 0;

	/// <summary>
	/// レアリティ上限値
	/// </summary>
	protected int rarityHigh = 0;

	/// <summary>
	/// コスト
	/// </summary>
	protected int cost = 0;

	/// <summary>
	/// フィールドを準備します。
	/// </summary>
	/// <param name="dungeonId">ダンジョンID</summary>
	/// <param name="floorId">フロアID</summary>
	/// <param name="whenUnitSelected">ユニット選択時のコールバック</summary>
	public override void Setup(int dungeonId, int floorId, Action<UnitMasterModel> whenUnitSelected)
	{
		// The base call runs first. The two resets below then clear any NG reason and ability list
		// left by an earlier SetupNg on the same instance, so this path opens with no technical NG
		// state.
		base.Setup(dungeonId, floorId, whenUnitSelected);

		this.reason = GameUtility.TechnicalNgReason.None;
		this.ngAbilityIds = null;

		// Both masters must be loaded before SetupCommon, which reads the floor's stamina and area
		// size, and before Update, which does nothing while dungeonMaster is still null.
		this.dungeonMaster = MasterManager.Instance.GetDungeon(dungeonId);
		this.floorMaster = this.dungeonMaster.GetFloor(floorId);

		// SetupCommon calls the OnConditionSetup hook, so a subclass already sees the masters
		// loaded.
		this.SetupCommon();
	}

	/// <summary>
	/// フィールドを準備します。(NG設定付き)
	/// </summary>
	/// <param name="reason_">技巧NG条件理由</summary>
	/// <param name="dungeonId">ダンジョンID</summary>
	/// <param name="floorId">フロアID</summary>
	/// <param name="whenUnitSelected">ユニット選択時のコールバック</summary>
	/// <param name="whenUnitMasterSelected">ユニットマスター選択時のコールバック</summary>
	public void SetupNg(
		GameUtility.TechnicalNgReason reason_,
		int dungeonId,
		int floorId,
		Action<UnitModel> whenUnitSelected,
		Action<UnitMasterModel> whenUnitMasterSelected)
	{
		// This calls the inherited four-argument Setup, not the override above, so the reason
		// reset and master loading are repeated here instead.
		this.Setup(dungeonId, floorId, whenUnitSelected, whenUnitMasterSelected);

		this.reason = reason_;
		this.ngAbilityIds = null;

		this.dungeonMaster = MasterManager.Instance.GetDungeon(dungeonId);
		this.floorMaster = this.dungeonMaster.GetFloor(floorId);

		// Each reason copies its limit from the floor's tech parameters into the one field that
		// its Init method in Start reads. The two ability-list forms differ only in the first
		// slot: inhibited and necessary take techPrm2 to techPrm5, while the count-limit form
		// takes techPrm1, techPrm3, techPrm4 and techPrm5. A reason not listed here changes none
		// of these fields.
		if (reason == GameUtility.TechnicalNgReason.InhibitedAbilityError ||
			reason == GameUtility.TechnicalNgReason.NecessaryAbilityError)
		{
			// NG能力
			ngAbilityIds = new[]
			{
				this.floorMaster.techPrm2,
				this.floorMaster.techPrm3,
				this.floorMaster.techPrm4,
				this.floorMaster.techPrm5
			};

		}
		else if (reason == GameUtility.TechnicalNgReason.MonCntAbilityError)
		{
			// NG能力
			ngAbilityIds = new[]
			{
				this.floorMaster.techPrm1,
				this.floorMaster.techPrm3,
				this.floorMaster.techPrm4,
				this.floorMaster.techPrm5
			};

		}
		else if (reason == GameUtility.TechnicalNgReason.InhibitedTypeError ||
			reason == GameUtility.TechnicalNgReason.NecessaryTypeError)
		{
			// メインタイプ
			this.mtype = this.floorMaster.techPrm2;

		}
		else if (reason == GameUtility.TechnicalNgReason.MonCntTypeError)
		{
			// メインタイプ
			this.mtype = this.floorMaster.techPrm1;
			
		}
		else if (reason == GameUtility.TechnicalNgReason.InhibitedAttrError ||
			reason == GameUtility.TechnicalNgReason.NecessaryAttrError)
		{
			// 属性
			this.attrBitFlag = this.floorMaster.techPrm2;
			
		}
		else if (reason == GameUtility.TechnicalNgReason.MonCntRarityError)
		{
			// レアリティ
			this.rarityHigh = this.floorMaster.techPrm1;
			
		}
		else if (reason == GameUtility.TechnicalNgReason.RarityHighError)
		{
			// レアリティ
			this.rarityHigh = this.floorMaster.techPrm2;
			
		}
		else if (reason == GameUtility.TechnicalNgReason.RarityLowError)
		{
			// レアリティ
			this.rarityLow = this.floorMaster.techPrm1;
			
		}
		else if (reason == GameUtility.TechnicalNgReason.MonCntCostError)
		{
			// コスト
			this.cost = this.floorMaster.techPrm1;
			
		}

		// Runs after the reason-specific fields are in place, so the subclass hook and the first
		// stamina update already see them.
		this.SetupCommon();
	}

	/// <summary>
	/// 初期化する前の準備を行います。
	/// </summary>
	protected override void Awake()
	{
		// abilitiesWindowObj is read without a null check, so it has to be assigned.
		// areaSizeSpriteObj is optional; when it is missing, areaSizeSprite stays null and
		// SetupCommon skips the area size sprite.
		base.Awake();

		// 能力ウィンドウ
		this.abilitiesWindow = this.abilitiesWindowObj.GetComponent<AbilitiesWindowController>();

		if (this.areaSizeSpriteObj != null)
		{
			this.areaSizeSprite = this.areaSizeSpriteObj.GetComponent<tk2dSprite>();
		}
	}

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	protected override void Start()
	{
		// Initialize and CommonInit run before the branch below, ahead of any NG or normal setup.
		this.Initialize();

		this.CommonInit();

		// An exceeded floor limit takes priority over any technical NG reason. Otherwise exactly
		// one reason-specific Init runs, and a reason with no branch here falls through to
		// InitNormal.
		if (DungeonUtility.IsFloorLimitOver(this.floorLimitation))
		{
			this.InitLimitedNg();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.InhibitedAbilityError)
		{
			this.InitInhibitedAbilityNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.NecessaryAbilityError)
		{
			this.InitNecessaryAbilityNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.MonCntAbilityError)
		{
			this.InitLimitOverAbilityNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.InhibitedTypeError)
		{
			this.InitInhibitedTypeNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.MonCntTypeError)
		{
			this.InitLimitOverTypeNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.NecessaryTypeError)
		{
			this.InitNecessaryTypeNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.InhibitedAttrError)
		{
			this.InitInhibitedAttrNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.NecessaryAttrError)
		{
			this.InitNecessaryAttrNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.MonCntRarityError)
		{
			this.InitLimitOverRarityNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.RarityHighError)
		{
			this.InitRarityHighNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.RarityLowError)
		{
			this.InitRarityLowNgMonsters();

		}
		else if (this.reason == GameUtility.TechnicalNgReason.MonCntCostError)
		{
			this.InitLimitOverCostNgMonsters();

		}
		else
		{

			// Reached for None and for any reason without its own branch above. Only None also
			// calls InitAutoButton, so an unhandled reason gets no auto button setup.
			this.InitNormal();

			// 技巧NG条件
			if (this.reason == GameUtility.TechnicalNgReason.None)
			{
				this.InitAutoButton();
			}
		}

		// 要求スタミナ値 + 説明文の増加量分、Y 座標を変位させる
		var addY = this.AddExplainOffsetY();
		// addY is applied to the ability window only while it is still active. Every branch except
		// the three ability branches deactivates the window.
		if (this.abilitiesWindowObj.activeSelf)
		{
			this.abilitiesWindowObj.transform.AddLocalPositionY(addY);
		}
	}

	/// <summary>
	/// 毎フレーム更新処理を行います。
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Skipped while the dialog animates. It is also skipped before Setup or SetupNg has loaded
		// dungeonMaster, which UpdateStamina needs.
		if (this.IsAnimating || this.dungeonMaster == null)
		{
			return;
		}

		// The cost is recomputed every frame because it depends on the current server time and on
		// the bonus active at that time. A bonus that starts or ends while the dialog is open
		// therefore changes the value passed on.
		this.UpdateStamina();
	}

	/// <summary>
	/// 条件設定を行います。
	/// </summary>
	protected virtual void OnConditionSetup()
	{
	}

	/// <summary>
	/// 条件を更新します。
	/// </summary>
	protected virtual void OnConditionUpdate(int staminaCost)
	{
	}

	/// <summary>
	/// InitHandlerに渡す共通処理
	/// </summary>
	private void SetupCommon()
	{
		// sta is the floor's base stamina. UpdateStamina turns it into the cost passed to the
		// hook, and subclasses can also read it directly.
		this.sta = this.floorMaster.sta;

		// The hook runs before the first stamina update, so a subclass can create the control that
		// OnConditionUpdate writes to.
		this.OnConditionSetup();

		if (this.areaSizeSprite != null)
		{
			this.areaSizeSprite.SetSprite(SpriteNameHelper.GetAreaSize(this.floorMaster.mType));
		}

		// Pushes a first stamina value at setup time instead of waiting for the next Update.
		this.UpdateStamina();
	}

	/// <summary>
	/// スタミナを更新します。
	/// </summary>
	private void UpdateStamina()
	{
		var now = WWWManager.Instance.Now;
		var bonus = MasterManager.Instance.GetBonus(this.dungeonMaster.id, now);
		// The cost combines the dungeon, the bonus in effect now and the floor's base stamina.
		var staminaCost = MenuUtility.GetStaminaCost(this.dungeonMaster, bonus, this.sta, now);

		this.OnConditionUpdate(staminaCost);
	}

	#region 各NG質問文設定

	/// <summary>
	/// 限定NGの説明文を初期化します。
	/// </summary>
	private void InitLimitedNg()
	{
		// モンスター群
		this.InitFloorMonsters();

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		// Hiding the ability window removes its space from the dialog: the elastic offset is
		// lowered by AbilityWindowHeight, which is 160.
		this.AddElasticOffsetY(AbilityWindowHeight * -1);


		// 質問文
		this.SetupLimitOverButton(this.floorLimitation.LimitationType);
	}

	/// <summary>
	/// 能力NGモンスター設定を行います。
	/// </summary>
	private void InitInhibitedAbilityNgMonsters()
	{
		// Switches the yes button sprite before the deck is scanned. Every NG branch starts with
		// this call.
		this.InitCommonNgMonsters();

		// NGユニット
		var awakenUnitHasNgAbility = false;

		// The capacity is the deck slot maximum, because at most one uid per active slot can be
		// added.
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		// Here a unit is NG when it has any listed ability. awakenUnitHasNgAbility becomes true
		// once any unit matched only through the awakened check, and that flag selects the extra
		// explanation sentence.
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// NGユニット追加
			if (this.AddNgAbilityUnit(ngUids, unitModel))
			{
				awakenUnitHasNgAbility = true;
			}
		});

		// When floorUnit is null, the NG uids are still computed but are not passed on for
		// marking.
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindow.Setup(
			this.ngAbilityIds,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ABILITY);

		// 説明文
		// 能力ウィンドウのサイズ（説明文の変動分）
		var offsetY = this.abilitiesWindow.HeightDiff;
		// HeightDiff is how much the window grew for its text. The window moves down by that
		// amount, and the elastic offset is lowered by the same amount so the rest of the dialog
		// shifts with it.
		this.abilitiesWindowObj.transform.AddLocalPositionY(-offsetY);
		// 全体的に下にずらす
		this.AddElasticOffsetY(offsetY * -1);
		this.SetupTextLabelNgInhibitedAbility(awakenUnitHasNgAbility);
	}

	/// <summary>
	/// 必要能力NGのモンスター設定を行います。
	/// </summary>
	private void InitNecessaryAbilityNgMonsters()
	{
		// This reverses the inhibited rule: a unit is NG when it has none of the listed abilities.
		// For example, with abilities A to D, a unit holding B passes and a unit holding none is
		// marked.
		this.InitCommonNgMonsters();

		var user = UserManager.Instance.User;
		var deck = user.Deck;
		var activeUnitUids = deck.ActiveDeck;

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		for (int i = 0, count = activeUnitUids.Length; i < count; ++i)
		{
			var unitUid = activeUnitUids[i];
			// Slots whose uid is not valid are empty and are skipped.
			if (GameUtility.IsValidUid(unitUid))
			{
				var unit = user.GetUnit(unitUid);
				var master = unit.Master;

				// 最低一つの限定NG能力がない
				var hasNgAbility = false;
				// ngAbilityIds is non-null here because SetupNg fills it for this reason. The scan
				// stops at the first match, since one listed ability is enough to clear the unit,
				// and it checks only with the flag set to true.
				for (int j = 0, jLength = this.ngAbilityIds.Length; j < jLength; ++j)
				{
					if (UnitUtility.HasAbilityAssociated(master, this.ngAbilityIds[j], true))
					{
						hasNgAbility = true;
						break;
					}
				}

				if (!hasNgAbility)
				{
					// リストにユニットが入っていない
					this.AddUniqueUid(ngUids, unit);
				}
			}
		}

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// いずれかの能力を持ったユニットを指定
		this.abilitiesWindow.Setup(
			this.ngAbilityIds,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_ABILITY);

		// 説明文
		// 能力ウィンドウのサイズ（説明文の変動分）
		var offsetY = this.abilitiesWindow.HeightDiff;
		this.abilitiesWindowObj.transform.AddLocalPositionY(-offsetY);
		// 全体的に下にずらす
		this.AddElasticOffsetY(offsetY * -1);
		this.SetupTextLabelNgNecessaryAbility();
	}

	/// <summary>
	/// 制限超過能力NGモンスター設定を行います。
	/// </summary>
	private void InitLimitOverAbilityNgMonsters()
	{
		// Uses the same rule as the inhibited-ability case, where any listed ability makes the
		// unit NG. Only the window caption and the explanation differ.
		this.InitCommonNgMonsters();

		// NGユニット
		var awakenUnitHasNgAbility = false;

		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// NGユニット追加
			if (this.AddNgAbilityUnit(ngUids, unitModel))
			{
				awakenUnitHasNgAbility = true;
			}
		});

		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindow.Setup(
			this.ngAbilityIds,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_ABILITY);

		// 説明文
		// 能力ウィンドウのサイズ（説明文の変動分）
		var offsetY = this.abilitiesWindow.HeightDiff;
		this.abilitiesWindowObj.transform.AddLocalPositionY(-offsetY);
		// 全体的に下にずらす
		this.AddElasticOffsetY(offsetY * -1);
		this.SetupTextLabelNgLimitOverAbility(awakenUnitHasNgAbility);
	}

	/// <summary>
	/// 属性タイプNGモンスター設定を行います。
	/// </summary>
	private void InitInhibitedTypeNgMonsters()
	{
		// mtype is used as a bit mask: a unit is NG when its master's mtype shares any bit with
		// it. For example, a mask of 6 marks a unit whose mtype is 4 and passes one whose mtype is
		// 1.
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			var master = unitModel.Master;

			// 条件を満たしている
			if ((master.mtype & this.mtype) != 0)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		// Non-ability cases hide the ability window and shrink the dialog by its height.
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 説明文
		this.SetupTextLabelNgInhibitedType();
	}

	/// <summary>
	/// 属性タイプ必須NGモンスター設定を行います。
	/// </summary>
	private void InitNecessaryTypeNgMonsters()
	{
		// This inverts the inhibited test: a unit is NG when its mtype shares no bit with the
		// mask. With a mask of 6, a unit of mtype 1 is marked and a unit of mtype 2 is not.
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			var master = unitModel.Master;

			// 条件を満たしていない
			if ((master.mtype & this.mtype) == 0)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 説明文
		this.SetupTextLabelNgNecessaryType();
	}

	/// <summary>
	/// 属性タイプ制限オーバーモンスター設定を行います。
	/// </summary>
	private void InitLimitOverTypeNgMonsters()
	{
		// Uses the same any-shared-bit test as the inhibited type case. The mask comes from
		// techPrm1 instead of techPrm2, and only the explanation text differs.
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			var master = unitModel.Master;

			// 条件を満たしている
			if ((master.mtype & this.mtype) != 0)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 説明文
		this.SetupTextLabelNgLimitOverType();
	}

	/// <summary>
	/// 属性NG設定を行います。
	/// </summary>
	private void InitInhibitedAttrNgMonsters()
	{
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// Each Attr value selects one bit of attrBitFlag. For example, Attr 3 gives 1 << 3 =
			// 8, and with a flag of 10, 8 & 10 = 8, so that unit is NG.
			if (((1 << (int)unitModel.Attr) & this.attrBitFlag) != 0)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		this.SetupTextLabelNgInhibitedAttr();
	}

	/// <summary>
	/// 属性必須NG設定を行います。
	/// </summary>
	private void InitNecessaryAttrNgMonsters()
	{
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// This is the same bit test inverted. With a flag of 10, a unit whose Attr is 2 gives
			// 4 & 10 = 0 and is marked, because its attribute is not among the flagged ones.
			if (((1 << (int)unitModel.Attr) & this.attrBitFlag) == 0)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		this.SetupTextLabelNgNecessaryAttr();
	}

	/// <summary>
	/// レアリティ制限オーバーNG設定を行います。
	/// </summary>
	private void InitLimitOverRarityNgMonsters()
	{
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// This test is inclusive: with rarityHigh 5, a unit of rarity 5 is already marked. The
			// rarity-high case below uses a strict test instead.
			if (this.rarityHigh <= unitModel.Rarity)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		this.SetupTextLabelNgLimitOverRarity();
	}

	/// <summary>
	/// レアリティ上限NG設定を行います。
	/// </summary>
	private void InitRarityHighNgMonsters()
	{
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// This test is strict: with rarityHigh 5, only rarity 6 or above is marked.
			if (this.rarityHigh < unitModel.Rarity)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		this.SetupTextLabelNgRarityHigh();
	}

	/// <summary>
	/// レアリティ下限NG設定を行います。
	/// </summary>
	private void InitRarityLowNgMonsters()
	{
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// With rarityLow 3, a unit of rarity 2 is marked and a unit of rarity 3 is not.
			if (unitModel.Rarity < this.rarityLow)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		this.SetupTextLabelNgRarityLow();
	}

	/// <summary>
	/// コスト制限オーバーNG設定を行います。
	/// </summary>
	private void InitLimitOverCostNgMonsters()
	{
		this.InitCommonNgMonsters();

		// NGユニット
		var ngUids = new List<int>(DeckModel.DECK_SLOT_NUM_MAX);
		this.ForEachActiveDeckUnit((unitModel) =>
		{
			// This test is inclusive and checks each unit's own Cost: with cost 20, a unit whose
			// Cost is 20 is marked.
			if (this.cost <= unitModel.Cost)
			{
				// NGユニット追加
				this.AddUniqueUid(ngUids, unitModel);
			}
		});

		// NGユニット設定
		if (this.floorUnit != null)
		{
			this.floorUnit.SetupNg(
				ngUids,
				this.whenUnitMasterSelected,
				this.whenUnitSelected);
		}

		// 能力ウィンドウ
		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		this.SetupTextLabelNgLimitOverCost();
	}

	/// <summary>
	/// 通常条件設定を行います。
	/// </summary>
	private void InitNormal()
	{
		// Shows the floor monsters with no NG uids and hides the ability window.
		this.InitFloorMonsters();

		this.abilitiesWindowObj.SetActive(false);
		this.AddElasticOffsetY(AbilityWindowHeight * -1);

		// 質問文
		if (this.reason == GameUtility.TechnicalNgReason.None)
		{
			// With no reason, the text depends on the floor limitation: one text for daily, one
			// for any other limitation type, and the plain explanation when there is no
			// limitation.
			if (this.floorLimitation != null)
			{
				if (this.floorLimitation.LimitationType == Defs.FloorLimitationType.Daily)
				{
					this.textLabel.Setup(StringUtility.Dialogs.BreakTechnicalDungeonDialog.LimitedDailyExplain);
				}
				else
				{
					this.textLabel.Setup(StringUtility.Dialogs.BreakTechnicalDungeonDialog.LimitedPeriodExplain);
				}
			}
			else
			{
				this.textLabel.Setup(StringUtility.Dialogs.BreakTechnicalDungeonDialog.EXPLAIN);
			}
		}
		else
		{
			// A reason that reaches this point has no dedicated branch in Start. The generic label
			// is built from the floor's tech type and its five parameters, prefixed with "^02",
			// and then the NG yes sprite is applied.
			this.textLabel.SetupNg(
				"^02" +
				GameUtility.GetTechnicalNgReasonLabel(
					this.reason,
					this.floorMaster.techType,
					this.floorMaster.techPrm1,
					this.floorMaster.techPrm2,
					this.floorMaster.techPrm3,
					this.floorMaster.techPrm4,
					this.floorMaster.techPrm5));
			// 技巧条件NG設定
			this.InitCommonNgMonsters();
		}
	}

	/// <summary>
	/// 共通NGモンスター設定を行います。
	/// </summary>
	private void InitCommonNgMonsters()
	{
		// 画像
		this.yesSprite.SetSprite("dialog_b03");
	}

	#endregion

	#region NG条件説明文設定

	/// <summary>
	/// NG条件説明文を設定します。(武器能力)
	/// </summary>
	/// <param name="awakenUnitHasNgAbility">覚醒ユニットがNG条件を持つか</summary>
	private void SetupTextLabelNgInhibitedAbility(bool awakenUnitHasNgAbility)
	{
		// The awakened-unit sentence is appended only when some deck unit matched an ability
		// through the awakened check.
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ABILITY_EXPLAIN;

		if (awakenUnitHasNgAbility)
		{
			explain += StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ABILITY_EXPLAIN_AWAKEN;
		}

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ABILITY_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(武器能力 必須)
	/// </summary>
	private void SetupTextLabelNgNecessaryAbility()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_ABILITY_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_ABILITY_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(武器能力 限定)
	/// </summary>
	/// <param name="awakenUnitHasNgAbility">覚醒ユニットがNG条件を持つか</summary>
	private void SetupTextLabelNgLimitOverAbility(bool awakenUnitHasNgAbility)
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_ABILITY_EXPLAIN;

		if (awakenUnitHasNgAbility)
		{
			// The count-limit case reuses the awakened sentence from the inhibited-ability texts.
			explain += StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ABILITY_EXPLAIN_AWAKEN;
		}

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_ABILITY_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(属性タイプ)
	/// </summary>
	private void SetupTextLabelNgInhibitedType()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_TYPE_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_TYPE_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(属性タイプ 必須)
	/// </summary>
	private void SetupTextLabelNgNecessaryType()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_TYPE_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_TYPE_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(属性タイプ 限定)
	/// </summary>
	private void SetupTextLabelNgLimitOverType()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_TYPE_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_TYPE_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(属性)
	/// </summary>
	private void SetupTextLabelNgInhibitedAttr()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ATTR_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_INHIBITED_ATTR_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(属性 必須)
	/// </summary>
	private void SetupTextLabelNgNecessaryAttr()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_ATTR_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_NECESSARY_ATTR_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(レアリティ 限定)
	/// </summary>
	private void SetupTextLabelNgLimitOverRarity()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_RARITY_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_RARITY_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(レアリティ 上限)
	/// </summary>
	private void SetupTextLabelNgRarityHigh()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_RARITY_HIGH_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_RARITY_HIGH_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(レアリティ 下限)
	/// </summary>
	private void SetupTextLabelNgRarityLow()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_RARITY_LOW_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_RARITY_LOW_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。(コスト 限定)
	/// </summary>
	private void SetupTextLabelNgLimitOverCost()
	{
		var explain = StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_COST_EXPLAIN;

		this.SetupTextLabelNG(explain,
			StringUtility.Dialogs.BreakTechnicalDungeonDialog.NG_LIMITED_COST_TITLE);
	}

	/// <summary>
	/// NG条件説明文を設定します。
	/// </summary>
	private void SetupTextLabelNG(string text, string appearanceUnitText)
	{
		// Every SetupTextLabelNg method ends here, passing the explanation and the title as the
		// two NG text parts.
		this.textLabel.SetupNg(
			text,
			appearanceUnitText);
	}

	#endregion

	#region 汎用メソッド

	/// <summary>
	/// デッキの中の有効ユニットに対して処理を行います。
	/// </summary>
	private void ForEachActiveDeckUnit(Action<UnitModel> act)
	{
		// A null action turns the whole walk into a no-op.
		if (act == null)
		{
			return;
		}

		var user = UserManager.Instance.User;
		var deck = user.Deck;
		var activeUnitUids = deck.ActiveDeck;

		// ActiveDeck is walked in slot order and invalid uids are skipped, so the action runs once
		// per filled slot.
		for (int i = 0, count = activeUnitUids.Length; i < count; ++i)
		{
			var unitUid = activeUnitUids[i];
			if (GameUtility.IsValidUid(unitUid))
			{
				var unitModel = user.GetUnit(unitUid);

				act(unitModel);
			}
		}
	}

	/// <summary>
	/// ユニットをリストに一意に追加する。
	/// </summary>
	private void AddUniqueUid(List<int> uids, UnitModel unitModel)
	{
		// Duplicates are judged by Id, not by uid. Each listed uid is resolved back to its unit
		// and compared with the candidate's Id, so a unit whose Id matches a listed unit is not
		// added again.
		var user = UserManager.Instance.User;

		// 重複を削除
		var hasInList = false;
		for (int i = 0, count = uids.Count; i < count; ++i)
		{
			var unit = user.GetUnit(uids[i]);
			if (unitModel.Id == unit.Id)
			{
				hasInList = true;
				break;
			}
		}

		if (!hasInList)
		{
			// The list stores the uid, even though the duplicate test above compared Id.
			uids.Add(unitModel.Uid);
		}
	}

	/// <summary>
	/// ユニットを取得し、NG能力を持っていれば追加する。
	/// </summary>
	/// <returns>NG能力を持つ覚醒ユニットを持っているか</returns>
	private bool AddNgAbilityUnit(List<int> uids, UnitModel unitModel)
	{
		// Returns true when some listed ability matched only through the check with the flag set
		// to true. The unit is added whenever either check matches.
		var awakenUnitHasNgAbility = false;

		var master = unitModel.Master;

		// 最低一つのNG能力を持っている
		var hasAnyNgAbility = false;
		// Each id is tried first with the flag false and then with the flag true. A match with
		// false keeps scanning, because a later id could still set the awakened result; the first
		// match with true ends the loop. For example, with ids A and B, if A matches with false
		// and B only with true, the unit is added and the method returns true.
		for (int j = 0, jLength = this.ngAbilityIds.Length; j < jLength; ++j)
		{
			if (UnitUtility.HasAbilityAssociated(master, this.ngAbilityIds[j], false))
			{
				// マスターのユニットのみ持っている
				hasAnyNgAbility = true;
			}
			else if (UnitUtility.HasAbilityAssociated(master, this.ngAbilityIds[j], true))
			{
				// 覚醒したユニットが持っている
				hasAnyNgAbility = true;
				awakenUnitHasNgAbility = true;
				break;
			}
		}

		if (hasAnyNgAbility)
		{
			// リストにユニットが入っていない
			this.AddUniqueUid(uids, unitModel);
		}

		return awakenUnitHasNgAbility;
	}

	#endregion
}
