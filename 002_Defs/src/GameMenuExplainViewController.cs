/*
 * Builds an in-game menu panel that explains the current stage's field objects and lists the buff,
 * charge and seal states now on the player and enemy units. Start hides the panel at once with no
 * animation. It then fills up to three field-object rows, collapses the layout when no row is
 * filled, sets the labels and calls SetupIcons. SetupIcons finds a UnitRootController near this
 * object, gathers which states are present into index sets, fills explainObj slots in order up to
 * maxIconCount, and shrinks the background to the rows used. Show and Hide depend on slideAnim,
 * which Start assigns, and on the inherited showing flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMenuExplainViewController : GameMenuView {

	/// <summary>
	/// Assigned in Start; Show and Hide dereference it, so neither can run before Start.
	/// </summary>
	UISlideAnimController slideAnim;
	/// <summary>
	/// Stored by Show and called once, then cleared, when the hide animation ends.
	/// </summary>
	GameMenuViewController.GameMenuViewHandler hideCallBack;

	public GameObject fObjRoot;
	/// <summary>
	/// fObjs, fSprites, fShadows, fieldObj and explains are parallel arrays indexed by the same row
	/// counter, so each needs an entry for every row that can be filled.
	/// </summary>
	public GameObject[] fObjs;
	public GameObject[] fSprites;
	public GameObject[] fShadows;
	public GameObject[] fieldObj;
	public GameObject[] explains;
	public GameObject topObj;
	public GameObject bottomObj;
	public GameObject baseObj;
	public GameObject decoObj;
	public GameObject titleObj;

    /// <summary>
    /// Filled by position, using the running icon count, which can reach maxIconCount - 1 (19), so
    /// the array needs that many entries when enough states are active.
    /// </summary>
    public GameMenuExplainObjectController[] explainObj;
    public tk2dTextMesh noStatusObj;

	[SerializeField]
	TextLabel textLabel;

	#region Awake

	protected void Awake() {
	}

    #endregion

	#region Start

	protected void Start() {

		this.slideAnim = this.gameObject.GetComponent<UISlideAnimController>();

		// Starts hidden with no animation and no callback, so showing stays false until Show
		// finishes.
		this.slideAnim.Hide(false, null);

		// Counts the rows actually filled; it also picks the title and the layout below, so it
		// stays 0 on battle and GVM stages.
		int loop = 0;

		if (GamePlayManager.IsBattle || GamePlayManager.IsGVM) {
			//バトルステージなら表示しない
		} else {

			tk2dSpriteCollectionData ssprites;
			tk2dSprite tmp;

			// Kinds are tried in this order and only kinds found in the stage collection take a
			// row, so rows stay packed: if Rock is missing, FlyingStopper goes into row 0.
			GameUtility.FieldObject[] fieldob = {GameUtility.FieldObject.Rock, GameUtility.FieldObject.FlyingStopper, GameUtility.FieldObject.AllStopper};

			foreach (GameUtility.FieldObject ob in fieldob) {
				int fid = GameUtility.GetSpriteIdFromFieldObject(ob);
				int sid = GamePlayManager.Instance.AreaStageId;

				ssprites = GameFactory.Instance.StageSprite(sid);

				int errno = -1;
				// For stage 5 and sprite id 3 the name is "st005_o03"; errno is passed as the
				// default, so a missing sprite returns -1 and the kind is skipped without using a
				// row.
				int index = ssprites.GetSpriteIdByName(string.Format("st{0:D3}_o{1:D2}", sid, fid), errno);

				if (index != errno) {
					tmp = fSprites[loop].GetComponent<tk2dSprite>();
					tmp.SetSprite(ssprites,index);

					//shadow
					if (ob == GameUtility.FieldObject.FlyingStopper) {
						tk2dSprite shadow = fShadows[loop].GetComponent<tk2dSprite>();
						shadow.SetSprite(ssprites,	string.Format("st{0:D3}_o{1:D2}s", sid, fid));
						fSprites[loop].transform.localPosition = new Vector3(0, 16, -1);
						fShadows[loop].transform.localPosition = new Vector3(0, -48, 0);
					} else {
						// The other kinds have no shadow, so the shadow object of their row is
						// turned off.
						UnityUtility.Deactive(fShadows[loop]);
					}

					SetFieldSprite(sid,ssprites,loop);

					tk2dTextMesh text = explains[loop].GetComponent<tk2dTextMesh>();
					// The caption is looked up by the enum's integer value, so FieldObjectExplains
					// must be ordered to match the FieldObject values.
					text.text = StringUtility.FieldObjectExplains[(int)ob];
					text.Commit();

					++loop;
				}
			}

			//残りは消す
			for (int i = loop; i < this.fObjs.Length; ++i) {
				UnityUtility.Deactive(this.fObjs[i]);
			}
		}

		tk2dTextMesh title = this.titleObj.GetComponent<tk2dTextMesh>();
		if (loop > 0) {
			title.text = StringUtility.GAME_MENU_EXPLAIN_TITLE;
			title.Commit();
		} else {
			// With no rows, either because the stage is a battle or GVM stage or because none of
			// the three sprites exist, the object area is hidden and the frame shrinks by
			// offsetLength.
			title.text = StringUtility.GAME_MENU_EXPLAIN_NO_OBJ_TITLE;
			title.Commit();

			UnityUtility.Deactive(this.fObjRoot);

			tk2dSlicedSprite baseSlicedSprite = baseObj.GetComponent<tk2dSlicedSprite>();
			tk2dSlicedSprite decoSlicedSprite = decoObj.GetComponent<tk2dSlicedSprite>();
			// offsetLength is 190, so base and deco lose 190 in height, deco and top move down 95,
			// and bottom moves up 95; SetupIcons later applies its own shrink on top of this.
			baseSlicedSprite.dimensions -= new Vector2(0, offsetLength);
			decoSlicedSprite.dimensions -= new Vector2(0, offsetLength);

			this.decoObj.transform.localPosition -= new Vector3(0, this.offsetLength / 2, 0);
			this.topObj.transform.localPosition -= new Vector3(0, this.offsetLength / 2, 0);
			this.bottomObj.transform.localPosition += new Vector3(0, this.offsetLength / 2, 0);
		}

		// テキスト周りのセットアップ
		textLabel.Setup();

        // バフアイコンのセットアップ
        this.SetupIcons();
	}

    #endregion

    /// <summary>
    /// 説明するバフの種類
    /// </summary>
    static readonly BuffType[] ExplainBuffType = new BuffType[]{
        BuffType.AtkUp,
        BuffType.AtkDown,
        BuffType.DmgDown,
        BuffType.DmgUp,
		BuffType.CriticalUp,
		BuffType.CriticalDown,
		BuffType.Counter,
		BuffType.Invincible,
		BuffType.Poison,
		BuffType.Paralysis,
		BuffType.RegeneA,
		BuffType.RegeneB,
		BuffType.DefInc,
		BuffType.DefDec,
		BuffType.DodgeInc,
		BuffType.DodgeDec,
		BuffType.SealSkill,
		BuffType.ReverseArrow,
		BuffType.DamageSkillCounter,
		BuffType.Curse,
        BuffType.ComboGuard,
        BuffType.ComboWeak,
        BuffType.Revive,
        BuffType.SkillTurnStop,
        BuffType.Sleep,
        BuffType.HpRcvLimitDown,
        BuffType.DmgDownMelee,
        BuffType.DmgUpMelee,
        BuffType.DmgDownSkill,
        BuffType.DmgUpSkill,
        BuffType.DefIncMelee,
		BuffType.DefDecMelee,
		BuffType.DefIncSkill,
		BuffType.DefDecSkill,
        BuffType.CrossCounter,
        BuffType.AutoSkill_Dmg,
        BuffType.Block,
        BuffType.ChainAddAttack,
        BuffType.AutoSkill_MeleeDmg,
    };

    /// <summary>
    /// 上に対応した説明
    /// </summary>
    static readonly string[] ExplainBuffTypeText = new string[] {
        StringUtility.SKILL_ATKUP_CAPTION,		//BuffType.AtkUp,
		StringUtility.SKILL_ATKDOWN_CAPTION,	//BuffType.AtkDown,
		StringUtility.SKILL_DMGDOWN_CAPTION,	//BuffType.DmgDown,
		StringUtility.SKILL_DMGUP_CAPTION,		//BuffType.DmgUp,
		StringUtility.SKILL_CRITUP_CAPTION,		//BuffType.CriticalUp,
		StringUtility.SKILL_CRITDOWN_CAPTION,	//BuffType.CriticalDown,
		StringUtility.SKILL_COUNTER_CAPTION,	//BuffType.Counter,
		StringUtility.SKILL_DMGZERO_CAPTION,	//BuffType.Invincible,
		StringUtility.SKILL_POISON_CAPTION,		//BuffType.Poison,
		StringUtility.SKILL_PALARYZE_CAPTION,	//BuffType.Paralysis,
		StringUtility.SKILL_RECOVERY_SOON_CAPTION,	//BuffType.RegeneA
        StringUtility.SKILL_RECOVERY_SOON_CAPTION,	//BuffType.RegeneB
		StringUtility.SKILL_DEFINC_CAPTION,		//BuffType.DefInc
		StringUtility.SKILL_DEFDEC_CAPTION,		//BuffType.DefDec
		StringUtility.SKILL_DODGEUP_CAPTION,		//BuffType.DodgeInc
		StringUtility.SKILL_DODGEDOWN_CAPTION,	//BuffType.DodgeDec
		StringUtility.SKILL_SEAL_CAPTION,	//BuffType.SealSkill
		StringUtility.SKILL_ARROWREV_CAPTION,	//BuffType.ReverseArrow
		StringUtility.SKILL_REFLECT_CAPTION,	//BuffType.DamageSkillCounter
		StringUtility.SKILL_CURSE_CAPTION,	//BuffType.Curse
        StringUtility.SKILL_COMBOGUARD_CAPTION,	//BuffType.ComboGuard
        StringUtility.SKILL_COMBOWEAK_CAPTION,	//BuffType.ComboWeak
        StringUtility.SKILL_REVIVE_CAPTION,	//BuffType.Revive
        StringUtility.SKILL_SKILL_TURN_STOP_CAPTION,	//BuffType.SkillTurnStop
        StringUtility.SKILL_SLEEP_CAPTION,	//BuffType.Sleep
        StringUtility.SKILL_HP_RECOVERY_LIMIT_DOWN_CAPTION,	// BuffType.HpRcvLimitDown
        StringUtility.SKILL_DMGDOWN_MELEE_CAPTION,		//BuffType.DmgDownMelee,
		StringUtility.SKILL_DMGUP_MELEE_CAPTION,		//BuffType.DmgUpMelee,
		StringUtility.SKILL_DMGDOWN_SKILL_CAPTION,	//BuffType.DmgDownSkill,
		StringUtility.SKILL_DMGUP_SKILL_CAPTION,		//BuffType.DmgUpSkill,
		StringUtility.SKILL_DEFINC_MELEE_CAPTION,		//BuffType.DefIncMelee
		StringUtility.SKILL_DEFDEC_MELEE_CAPTION,		//BuffType.DefDecMelee
		StringUtility.SKILL_DEFINC_SKILL_CAPTION,		//BuffType.DefIncSkill
		StringUtility.SKILL_DEFDEC_SKILL_CAPTION,		//BuffType.DefDecSkill
        StringUtility.SKILL_CROSS_COUNTER_CAPTION,      // BuffType.CrossCounter
        StringUtility.SKILL_AUTOSKILL + "\n" + StringUtility.SKILL_AUTOSKILL_DMGSKILL,  // BuffType.AutoSkill_Dmg
        StringUtility.SKILL_BLOCK_CAPTION,              // BuffType.Block
        StringUtility.SKILL_CHAIN_ADD_ATTACK_CAPTION,   // BuffType.ChainAddAttack
        StringUtility.SKILL_AUTOSKILL + "\n" + StringUtility.SKILL_AUTOSKILL_MELEE_DMGSKILL,  // BuffType.AutoSkill_MeleeDmg
	};

    /// <summary>
    /// 封印種類名の配列
    /// </summary>
    static readonly string[] ExplainSealTypeText = new string[] {
        StringUtility.SEAL_ALL_CAPTION,             // SealSkill.All
        StringUtility.SEAL_ATTACK_CAPTION,          // SealSkill.Attack
        StringUtility.SEAL_DAMAGE_CAPTION,          // SealSkill.Damage
        StringUtility.SEAL_CRITICAL_CAPTION,        // SealSkill.Critical
        StringUtility.SEAL_COUNTER_CAPTION,         // SealSkill.Counter
        StringUtility.SEAL_DMGZERO_CAPTION,         // SealSkill.NoDamage
        StringUtility.SEAL_POISON_CAPTION,          // SealSkill.Poison
        StringUtility.SEAL_PALARYZE_CAPTION,        // SealSkill.Paralyze
        StringUtility.SEAL_RECOVERY_CAPTION,        // SealSkill.Regene
        StringUtility.SEAL_BIND_CAPTION,            // SealSkill.Bind
        StringUtility.SEAL_DEF_CAPTION,             // SealSkill.Def
        StringUtility.SEAL_DODGE_CAPTION,           // SealSkill.Dodge
        StringUtility.SEAL_SKILL_SEAL_CAPTION,      // SealSkill.SkillSeal
        StringUtility.SEAL_ARROWREV_CAPTION,        // SealSkill.ArrowReverse
        StringUtility.SEAL_REFLECT_CAPTION,         // SealSkill.Reflect
        StringUtility.SEAL_REVIVE_CAPTION,          // SealSkill.Revive
        StringUtility.SEAL_CHARGE_CAPTION,          // SealSkill.Charge
        StringUtility.SEAL_CURSE_CAPTION,           // SealSkill.Curse
        StringUtility.SEAL_COMBO_COUNT_CAPTION,     // SealSkill.ComboCount
        StringUtility.SEAL_HP_RECOVERY_LIMIT_DOWN_CAPTION,  // SealSkill.BreakRecoveryLimit
        StringUtility.SEAL_SKILL_TURN_STOP_CAPTION, // SealSkill.SkillTurnStop
        StringUtility.SEAL_SLEEP_CAPTION,           // SealSkill.Sleep
        StringUtility.SEAL_CROSS_COUNTER_CAPTION,   // SealSkill.CrossCounter
        StringUtility.SEAL_AUTO_SKILL_CAPTION,      // SealSkill.AutoSkill
        StringUtility.SEAL_BLOCK_CAPTION,           // SealSkill.Block
        StringUtility.SEAL_CHAIN_ADD_ATTACK_CAPTION, // SealSkill.ChainAddAttack
    };

    /// <summary>
    /// アイコンのみで表示する状態の種類
    /// </summary>
    static readonly BuffTypeOnlyIcon[] ExplainBuffTypeOnlyIcon = new BuffTypeOnlyIcon[] {
        BuffTypeOnlyIcon.Charge,
    };

    /// <summary>
    /// 上に対応した説明
    /// </summary>
    static readonly string[] ExplainBuffTypeOnlyIconText = new string[] {
        StringUtility.SKILL_CHARGE_CAPTION,         // BuffTypeOnlyIcon.Charge
    };

    /// <summary>
    /// アイコン表示できる種別の最大数
    /// </summary>
    readonly int maxIconCount = 20;

    /// <summary>
    /// アイコンの行の高さ
    /// </summary>
    readonly int iconRowHeight = 50;

    /// <summary>
    /// 行の差による高さの長さ
    /// </summary>
    readonly float offsetLength = 190f;

    /// <summary>
    /// バフアイコンのセットアップ
    /// </summary>
    private void SetupIcons() {
        // アイコンセットの非表示
        foreach (var eo in this.explainObj) {
            // All slots are hidden first, so only the ones filled below are shown.
            eo.gameObject.SetActive(false);
        }
        // Hidden here and shown again only when no icon at all is set.
        this.noStatusObj.gameObject.SetActive(false);

        // ステージアイコンの読み込み
        var unitRoot = (UnitRootController)null;

        //自分を含む一番近いUnitRootControllerをもつ親を検索する
        var myTransform = this.transform;
        // Walks up from this object until a transform holds a UnitRootController on itself or in a
        // child; GetComponentInChildren also checks the object itself, and the loop ends with null
        // past the root.
        while (myTransform && myTransform.GetComponent<UnitRootController>() == null &&
               myTransform.GetComponentInChildren<UnitRootController>() == null) {
            myTransform = myTransform.parent;
        }

        // A component on the found transform is preferred over one in its children.
        if(myTransform && myTransform.GetComponent<UnitRootController>()) {
            unitRoot = myTransform.GetComponent<UnitRootController>();
        } else if(myTransform && myTransform.GetComponentInChildren<UnitRootController>()) {
            unitRoot = myTransform.GetComponentInChildren<UnitRootController>();
        } else {
            // With no unit root, every slot and the no-status text stay hidden and the frame is
            // not resized.
            return;
        }

        // バフ配列に値が入っているかチェックしていく関数の定義
        Func<List<UnitController>, BuffType, /*アイコンに表示する説明数*/int, HashSet<int>, bool> setIfExistBuffType = (units, type, explainIndex, outBuffIndices) => {
            // Returns true and adds explainIndex for the first unit that qualifies; the callers
            // use true to skip checking the enemy list.
            var result = false;

            bool isAutoSkillMelee = false;

            // Both auto-skill entries test the same AutoSkill_Dmg buff and are told apart by the
            // melee option bit of the unit's auto-skill model.
            if (type == BuffType.AutoSkill_MeleeDmg) {
                // type は変えてしまう
                type = BuffType.AutoSkill_Dmg;
                // ダメージ位置調整型オートスキルを判別するフラグ
                isAutoSkillMelee = true;
            }

            for (int i = 0; i < units.Count; ++i) {
                var unit = units[i];

                // バフがついてたら
                if (unit.HasBuff(type)) {

                    // 凍結はアイコンが反転してるだけなので、
                    // セットされたら同時に凍結のインデックスも追加する
                    if (type == BuffType.RegeneB) {
                        // RegeneB sits at index 11 of ExplainBuffType, so this adds 10, the
                        // RegeneA entry; both share one slot, the set drops the duplicate, and
                        // RegeneA must stay directly before RegeneB.
                        outBuffIndices.Add(explainIndex - 1);

                        result = true;

                        break;
                    }

                    if (type == BuffType.AutoSkill_Dmg) {
                        //手動発動に、自動発動のダメージスキルが付与されていれば
                        //自動発動ダメージスキルとして説明する
                        var skillModel = unit.GetAutoSkillModel();

                        // A unit with the buff but no model, or with a model whose melee bit does
                        // not match, adds nothing, and the search goes on to the next unit.
                        if (skillModel != null) {
                            //近接か遠隔か
                            bool isBonusOnMelee = (skillModel.optionbit & GameUtility.SKILL_OPTBIT_MELEE_DAMAGE) > 0;
                            
                            // isAutoSkillMelee=false でisBonusOnMelee==trueだったら処理しない       false  true  => XOR = true
                            // isAutoSkillMelee=true  でisBonusOnMelee==trueだったら処理する         true   true  => XOR = false
                            // isAutoSkillMelee=false でisBonusOnMelee==falseだったら処理する        false  false => XOR = false
                            // isAutoSkillMelee=true  でisBonusOnMelee==falseだったら処理しない      true   false => XOR = true

                            // 排他的論理和 XOR で値が異なる場合に処理しない。というか通常のスキル説明に表示
                            if(isAutoSkillMelee == isBonusOnMelee) {
                                // A model with the melee bit counts only for AutoSkill_MeleeDmg
                                // (index 38), and one without it only for AutoSkill_Dmg (index
                                // 35).
                                outBuffIndices.Add(explainIndex);

                                result = true;

                                break;
                            }                            
                        }
                    } else {
                        // どれでもなければ 普通に追加
                        outBuffIndices.Add(explainIndex);

                        result = true;

                        break;
                    }
                }
            }

            return result;
        };

        // バフ配列に値が入っているかチェックしていく関数の定義
        Func<List<UnitController>, BuffTypeOnlyIcon, /*アイコンに表示する説明数*/int, HashSet<int>, bool> setIfExistBuffTypeOnlyIcon = (units, type, explainIndex, outBuffIndices) => {
            var result = false;

            for (int i = 0; i < units.Count; ++i) {
                var unit = units[i];

                if (type == BuffTypeOnlyIcon.Charge &&
                    unit.SkillCharging) {
                    outBuffIndices.Add(explainIndex);

                    result = true;

                    break;
                }
            }

            return result;
        };

        // 封印アイコンのセットアップ関数
        Func<List<UnitController>, BuffType, /*アイコンインデックス*/int, BuffType[] /*アイコンセットを決定するインデックス*/, bool> setIfExistSealIconBuff = (units, type, index, outSealIconBuff) => {
            var result = false;

            for (int i = 0; i < units.Count; ++i) {
                var unit = units[i];

                if (unit.HasSeal(type)) {
                    outSealIconBuff[index] = type;

                    result = true;

                    break;
                }
            }

            return result;
        };

        // プレイヤーと敵のユニット配列を取得しておく
        var playerUnits = unitRoot.GetPlayerUnits (false);
        var enemyUnits = unitRoot.GetEnemyUnits (false);

        // 各オブジェクトに対するアイコンセットのインデックスを取得
        var buffFlagIndices = new HashSet<int>();
        // Players are checked before enemies, but the index added is the same either way, so the
        // enemy list matters only when no player has the state.
        for (int i = 0; i < ExplainBuffType.Length; i++) {
            var bt = ExplainBuffType[i];

            // The index i added here is used later to read both ExplainBuffType and
            // ExplainBuffTypeText, so those two arrays must keep the same length and order (39
            // entries each).
            if (setIfExistBuffType(playerUnits, bt, i, buffFlagIndices)) continue;

            if (setIfExistBuffType(enemyUnits, bt, i, buffFlagIndices)) continue;
        }

        // 各オブジェクトに対するアイコンセットのインデックスを取得
        var buffFlagIndicesOnlyIcon = new HashSet<int>();
        for (int i = 0; i < ExplainBuffTypeOnlyIcon.Length; i++) {
            var bt = ExplainBuffTypeOnlyIcon[i];

            if (setIfExistBuffTypeOnlyIcon(playerUnits, bt, i, buffFlagIndicesOnlyIcon)) continue;

            if (setIfExistBuffTypeOnlyIcon(enemyUnits, bt, i, buffFlagIndicesOnlyIcon)) continue;
        }

        // 封印アイコンのセットアップ (常にアイコンが存在するためフラグは利用しない)
        // 0: All, 1: Attack, 2: Damage, 3: Critical, 4: Counter
        // 5: 被ダメージ0, 6:Poison, 7: Palaryze, 8: Regene
        var sealInOption = new BuffType[ExplainSealTypeText.Length];
        // Text entry i is paired with seal value i + 1 through SealToBuffType; a seal that no unit
        // has gets BuffType.None.
        for (int i = 0; i < ExplainSealTypeText.Length; ++i) {
            var bt = SkillController.SealToBuffType(i + 1);

            if (setIfExistSealIconBuff(playerUnits, bt, i, sealInOption)) continue;

            if (setIfExistSealIconBuff(enemyUnits, bt, i, sealInOption)) continue;

            // どのユニットにも 0;BuffType.None を設定する 
            sealInOption[i] = BuffType.None;
        }

        // アイコンをセットアップしていく
        var setCount = 0;
        // Icons are placed in three passes, buffs first, then icon-only states, then seals, and
        // every pass stops once 20 slots are used; the buff pass follows the set's own enumeration
        // order.
        foreach (var buffIndex in buffFlagIndices) {
            // 指定数以上セットしたら終了
            if (setCount >= this.maxIconCount) break;

            // Maps the buff type to its position in UnitStatusIconName.
            var index = GameUtility.GetBuffTypeIndex(ExplainBuffType[buffIndex]);

            var eo = this.explainObj[setCount];
            eo.SetText(ExplainBuffTypeText[buffIndex]);
            eo.SetIcon(UnitStatusIconController.UnitStatusIconName[index]);
            eo.gameObject.SetActive(true);

            ++setCount;
        }

        foreach (var buffIndex in buffFlagIndicesOnlyIcon) {
            // 指定数以上セットしたら終了
            if (setCount >= this.maxIconCount) break;

            var index = GameUtility.GetBuffTypeIndexOnlyIcon(ExplainBuffTypeOnlyIcon[buffIndex]);

            var eo = this.explainObj[setCount];
            eo.SetText(ExplainBuffTypeOnlyIconText[buffIndex]);
            // Icon-only states take their icon from UnitEtcIconName instead of UnitStatusIconName.
            eo.SetIcon(UnitStatusIconController.UnitEtcIconName[index]);
            eo.gameObject.SetActive(true);

            ++setCount;
        }

        for (int i = 0; i < sealInOption.Length; ++i) {
            // 指定数以上セットしたら終了
            if (setCount >= this.maxIconCount) break;

            var bt = sealInOption[i];

            var index = GameUtility.GetBuffTypeIndex(bt);

            // A seal whose buff type maps to -1 is skipped and uses no slot.
            if (index == -1) continue;

            var eo = this.explainObj[setCount];
            eo.SetText(ExplainSealTypeText[i]);
            eo.SetIcon(UnitStatusIconController.UnitStatusIconName[index],(bt != BuffType.EffectSeal));
            eo.gameObject.SetActive(true);

            ++setCount;
        }

        // バフがない場合に表示するものをセットアップ
        var setRowCount = (setCount + 1) / 2;
        if (setRowCount == 0) {
            UnityUtility.SetText(noStatusObj, StringUtility.GAME_MENU_EXPLAIN_NO_STATUS);
            noStatusObj.gameObject.SetActive(true);

            setRowCount = 1;
        }

        // 背景サイズ調整
        // フレーム間の隙間
        var frameRowSpace = this.iconRowHeight * (this.maxIconCount / 2 - setRowCount);
        // 切り上げした下2フレームの位置調整場所
        var frameRowSpaceDown = frameRowSpace / 2;

        // Negative height, so base and deco shrink by the unused space, for example 350.
        var sizeAjust = new Vector2(0f, -frameRowSpace);

        var sizeAjustCenter = new Vector3(0f, -frameRowSpaceDown, 0f);
        

        var sliced = this.baseObj.GetComponentInChildren<tk2dSlicedSprite>();
        sliced.dimensions += sizeAjust;

        sliced = this.decoObj.GetComponentInChildren<tk2dSlicedSprite>();
        // Deco is moved in world position, while top and bottom are moved in local position: top
        // goes down by half the space (175 for 3 rows) and bottom goes up by the same amount.
        this.decoObj.transform.position += sizeAjustCenter;
        sliced.dimensions += sizeAjust;

        this.topObj.transform.localPosition += sizeAjustCenter;
        this.bottomObj.transform.localPosition -= sizeAjustCenter;

        // 下にあるアイコンセットをYで調整
        sizeAjustCenter.y = frameRowSpace;
        // アイコンセットの表示
        this.fObjRoot.transform.localPosition += sizeAjustCenter;
    }

	/// <summary>
	/// Sets the ground sprite for the row at index: a tiling stage 5 uses "st005_p" and any other
	/// stage uses "st005_p01".
	/// </summary>
	void SetFieldSprite(int sid, tk2dSpriteCollectionData data ,int index) {
		tk2dSprite fieldObjSprite = fieldObj[index].GetComponent<tk2dSprite>();

		if (GameUtility.IsTilingStage(sid)) {
			fieldObjSprite.SetSprite(data, string.Format("st{0:D3}_p", sid));
		} else {
			fieldObjSprite.SetSprite(data, string.Format("st{0:D3}_p{1:D2}", sid, 1));
		}
	}


	/// <summary>
	/// Ignored while an animation plays or while already shown; showing turns true only when the
	/// show animation ends.
	/// </summary>
	public override void Show(GameMenuViewController.GameMenuViewHandler m) {

		if (this.slideAnim.Playing || this.showing) {
			return;
		}

		this.hideCallBack = m;

		this.slideAnim.Show(
			true,
			() => {
				this.showing = true;
			}
		);
	}

    /// <summary>
    /// Passes the index on to Hide, which hands it to the stored callback.
    /// </summary>
    void ReceiveMessage(int index) {
        this.Hide(index);
    }

	/// <summary>
	/// Ignored during animation or when not shown; the callback gets index after the slide ends and
	/// is then cleared, so it fires once for each Show.
	/// </summary>
	public override void Hide(int index) {

		if (this.slideAnim.Playing || !this.showing) {
			return;
		}

		this.slideAnim.Hide(
			true,
			() => {
				this.showing = false;
				if (hideCallBack != null) {
					this.hideCallBack(index);
					this.hideCallBack = null;
				}
			}
		);
	}

	#region テキスト

	/// <summary>
	/// Serialized so its text meshes can be set in the Inspector; Setup fills the title and the
	/// back button.
	/// </summary>
	[Serializable]
	private class TextLabel {
		public tk2dTextMesh					title			= null;
		public tk2dTextMesh					buttonYes		= null;

		public void Setup() {
			UnityUtility.SetText(this.title,						StringUtility.Game.Menu.ExplainView.TITLE);
			UnityUtility.SetText(this.buttonYes,					StringUtility.BACK);
		}
	}

	#endregion
}
