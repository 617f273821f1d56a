/*
 * Shows a skill's caption and colors a 25-cell grid to mark its area. GetCaption picks a
 * StringUtility caption from the skill's cid and parameters, then adds a fixed-range line when
 * absoRge5x5 is set and the caption has no line break yet. Setup shows that caption, shrinks it to
 * at most 200 units wide, and colors each cell normal, attack or support. The color comes from
 * masking the cell's SkillRangeTable entry with the given range, with extra rules for cell 12 and
 * the absoRge5x5 mask. Awake must run first to cache the text mesh and cell sprites.
 */
using System.Text;
using UnityEngine;

public class SkillAreaController : MonoBehaviour {
	/// <summary>
	/// There is one mask per cell, indexed like cellObjs. A cell counts as in range when its mask
	/// shares any bit with the range passed to Setup.
	/// </summary>
	private static int[] SkillRangeTable = {
		0x2800, 0x2000, 0x2200, 0x2000, 0x3000,
		0x6000, 0x6802, 0x2204, 0xB008, 0xA000,
		0x16400, 0x16410, 0xE601, 0x2A420, 0x2A400,
		0x6000, 0x7040, 0x2280, 0xA900, 0xA000,
		0x3000, 0x2000, 0x2200, 0x2000, 0x2800,
	};

	/// <summary>
	/// Setup indexes SkillRangeTable with the same counter, so this array must not hold more than
	/// 25 cells.
	/// </summary>
	public GameObject[] cellObjs = new GameObject[25];
	public GameObject titleObj;

	private tk2dTextMesh title;
	private tk2dSlicedSprite[] cellSprites;

	private int skillRange;
	private int bitOption;

	/// <summary>
	/// Normal marks cells outside the area, while attack and support mark cells inside it, chosen
	/// by the isAttackSkill flag.
	/// </summary>
	public Color normalBgColor = new Color(155.0f / 255.0f, 129.0f / 255.0f, 94.0f / 255.0f);
	public Color attackBgColor = new Color(239.0f / 255.0f, 74.0f / 255.0f, 18.0f / 255.0f);
	public Color supportBgColor = new Color(63.0f / 255.0f, 94.0f / 255.0f, 231.0f / 255.0f);

	void Awake() {
		title = titleObj.GetComponent<tk2dTextMesh>();
		cellSprites = new tk2dSlicedSprite[cellObjs.Length];
		for( int cnt = 0; cnt < cellSprites.Length; ++cnt ) {
			cellSprites[cnt] = cellObjs[cnt].GetComponentInChildren<tk2dSlicedSprite>();
		}
	}

	/// <summary>
	/// Returns empty for a null model. An unlisted cid or sub-value leaves the caption empty unless
	/// the fixed-range line is added below.
	/// </summary>
	private string GetCaption( SkillMasterModel model ) {
		StringBuilder sb = new StringBuilder(32);

		if(model == null){ return string.Empty; }

		switch(model.cid){
			case 4:		//	通常攻撃
				bool isMelee = 0 < (model.optionbit & GameUtility.SKILL_OPTBIT_MELEE_DAMAGE);
				// With prm6 set and prm5 not 4, prm2 chooses between trap-attack, trap-only and
				// plain attack captions. A prm5 of 4 gives the damage caption whatever prm6 is,
				// and every other case gives the plain attack caption.
				if(model.prm6 != 0 && model.prm5 != 4){
					switch(model.prm2){
					case 0:
					case 1:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
						sb.Append(isMelee ? StringUtility.SKILL_MELEE_ATTACK_TRAP_CAPTION : StringUtility.SKILL_ATTACK_TRAP_CAPTION);
						break;
					case 8:			//罠ダメージ
						sb.Append(StringUtility.SKILL_TRAP_CAPTION);
						break;
					default:
						sb.Append(isMelee ? StringUtility.SKILL_MELEE_ATTACK_CAPTION : StringUtility.SKILL_ATTACK_CAPTION);
						break;
					}
				}
				else if(4 == model.prm5){
					//被ダメージの回復
			        sb.Append(StringUtility.SKILL_DMG);
				}else{
					sb.Append(isMelee ? StringUtility.SKILL_MELEE_ATTACK_CAPTION : StringUtility.SKILL_ATTACK_CAPTION);
				}
				break;
			case 5:
				sb.Append(StringUtility.SKILL_BIND_CAPTION);		//	岩の障壁スキル
				break;
			case 14:
				//	チャージ速度の変化
				if(model.prm1 < 0) {
					sb.Append(StringUtility.SKILL_SKILLTURN_FAST_CAPTION);
				} else if(0 < model.prm1) {
					sb.Append(StringUtility.SKILL_SKILLTURN_SLOW_CAPTION);
				}
				break;
			case 2:
				// Sub-values not listed here leave the caption empty.
				switch(model.prm1) {
				case 0	: sb.Append(StringUtility.SKILL_ATKUP_CAPTION); break;
				case 1	: sb.Append(StringUtility.SKILL_ATKDOWN_CAPTION); break;
				case 6 : sb.Append(StringUtility.SKILL_COUNTER_CAPTION); break;
				case 4	: sb.Append(StringUtility.SKILL_CRITUP_CAPTION); break;
				case 5	: sb.Append(StringUtility.SKILL_CRITDOWN_CAPTION); break;
				case 28	: sb.Append(StringUtility.SKILL_REFLECT_CAPTION); break;
				case 14 : sb.Append(StringUtility.SKILL_ATTRCUT_CAPTION); break;
				case 20	: sb.Append(StringUtility.SKILL_DEFINC_CAPTION); break;
				case 55:
					sb.Append(StringUtility.SKILL_DEFINC_MELEE_CAPTION);
					break;
				case 57:
					sb.Append(StringUtility.SKILL_DEFINC_SKILL_CAPTION);
					break;
				case 21	: sb.Append(StringUtility.SKILL_DEFDEC_CAPTION); break;
				case 56:
					sb.Append(StringUtility.SKILL_DEFDEC_MELEE_CAPTION);
					break;
				case 58:
					sb.Append(StringUtility.SKILL_DEFDEC_SKILL_CAPTION);
					break;
				case 2 : sb.Append(StringUtility.SKILL_DMGDOWN_CAPTION); break;
				case 51  : sb.Append(StringUtility.SKILL_DMGDOWN_MELEE_CAPTION); break; 
				case 53  : sb.Append(StringUtility.SKILL_DMGDOWN_SKILL_CAPTION); break; 
				case 3: sb.Append(StringUtility.SKILL_DMGUP_CAPTION); break;
				case 52  : sb.Append(StringUtility.SKILL_DMGUP_MELEE_CAPTION); break;
				case 54  : sb.Append(StringUtility.SKILL_DMGUP_SKILL_CAPTION); break;
				case 12:
				case 22  : sb.Append(StringUtility.SKILL_DODGEUP_CAPTION); break;
				case 13:
				case 23	: sb.Append(StringUtility.SKILL_DODGEDOWN_CAPTION); break;
				case 7 : sb.Append(StringUtility.SKILL_DMGZERO_CAPTION); break;
				case 9 : sb.Append(StringUtility.SKILL_PALARYZE_CAPTION); break;
				case 8 : sb.Append(StringUtility.SKILL_POISON_CAPTION); break;
				case 10:
				case 11:
					sb.Append(StringUtility.SKILL_RECOVERY_EVERYTURN_CAPTION);
					break;
				case 27	: sb.Append(StringUtility.SKILL_ARROWREV_CAPTION); break;
				case 29	: sb.Append(StringUtility.SKILL_REVIVE_CAPTION); break;
				case 24 : sb.Append(StringUtility.SKILL_SEAL_CAPTION); break;
				case 42	: sb.Append(StringUtility.SKILL_CURSE_CAPTION); break;
				case 43	: sb.Append(StringUtility.SKILL_COMBOGUARD_CAPTION); break;
				case 44	: sb.Append(StringUtility.SKILL_COMBOWEAK_CAPTION); break;
				case 45	: sb.Append(StringUtility.SKILL_SKILL_TURN_STOP_CAPTION); break;
				case 46 : sb.Append(StringUtility.SKILL_SLEEP_CAPTION); break;
				case 50 : sb.Append(StringUtility.SKILL_HP_RECOVERY_LIMIT_DOWN_CAPTION); break;
				case 59 : sb.Append(StringUtility.SKILL_CROSS_COUNTER_CAPTION); break;
				case 60:
						// This looks up the skill named by prm2, and a missing skill counts as not
						// melee. Because this caption already holds a line break, the fixed-range
						// line is never added after it.
						SkillMasterModel skillMasterModel = MasterManager.Instance.GetSkill(model.prm2);
						bool autoSkillIsMelee = skillMasterModel != null && 
							0 < (skillMasterModel.optionbit & GameUtility.SKILL_OPTBIT_MELEE_DAMAGE);
						sb.Append(StringUtility.SKILL_AUTOSKILL);
						sb.Append("\n");
						sb.Append(autoSkillIsMelee ? StringUtility.SKILL_AUTOSKILL_MELEE_DMGSKILL : StringUtility.SKILL_AUTOSKILL_DMGSKILL);
						break;		//条件付きスキル
					case 62:
						sb.Append(StringUtility.SKILL_BLOCK_CAPTION); break;	//通れないマス	
					case 66:
						sb.Append(StringUtility.SKILL_CHAIN_ADD_ATTACK_CAPTION); break;	//連続攻撃（追加攻撃）
					case 68:
						sb.Append(StringUtility.SKILL_EFFECT_SEAL_CAPTION); break;	//戦闘開始時スキル効果停止
				}
				break;
			case 8:
				//	チャージターンの変化
				sb.Append(StringUtility.SKILL_CHARGE_CAPTION);
				break;
			case 6:
				//	相手に触れずに施せるスキル
				sb.Append(StringUtility.SKILL_DETACH_CAPTION);
				break;
			case 10:
				//	移動しながら同時に攻撃スキル
				sb.Append(StringUtility.SKILL_MOVINGATK_CAPTION);
				break;
			case 7:
				//	周囲に攻撃したり、状態変化付与したりするスキル
				sb.Append(StringUtility.SKILL_PARTYATK_CAPTION);
				break;
			case 1:
				//	回復スキル
				sb.Append(StringUtility.SKILL_RECOVERY_SOON_CAPTION);
				break;
			case 9:
				//	対象範囲の対象キャラクターを入れ替える。
				sb.Append(StringUtility.SKILL_REPOSITION_CAPTION);
				break;
			case 11:
				//	所定のマス目を指定して引き寄せる。<引き寄せるスキル>
				sb.Append(StringUtility.SKILL_GRAVITY_CAPTION);
				break;
			case 12:
				//	HP条件を満たすと発動するスキル
				sb.Append(StringUtility.SKILL_HPREV_CAPTION);
				break;
			case 13:
				//	このスキル使用後のチャージターンを固定するスキル
				sb.Append(StringUtility.SKILL_SKILLTURN_PRESENT_CAPTION);
				break;
			case 15:
				sb.Append(StringUtility.SKILL_TRIPLE_BUFF_CAPTION);
				break;
			case 18:
				//	移動力の変化
				sb.Append(StringUtility.SKILL_MOVE_CAPTION);
				break;
		}
		// The line-break check keeps the fixed-range note off captions that already span two
		// lines.
		if(model != null && 0 != model.absoRge5x5 && !sb.ToString().Contains("\n")) {
			//範囲固定フラグが立っていてスキル詳細文にも何も付与されていなかったら表記
			sb.Append("\n");
			sb.Append(StringUtility.SKILL_FIXED_RANGE_CAPTION);
		}
		return sb.ToString();
	}

	public void Setup( SkillMasterModel model, int _skillRange, int _bitoption, bool isAttackSkill, bool isRight ) {
		string caption = GetCaption(model);
		skillRange = _skillRange;
		bitOption = _bitoption;

		title.text = caption;

		// Setting x and y back to z stops shrinking from an earlier Setup from piling up before
		// the width is measured.
		title.scale = new Vector3(title.scale.z, title.scale.z, title.scale.z);
		Vector2 size = title.GetCustomMeshDimensionsForString(caption);
		if( size.x > 200.0f ) {
			// A caption 250 units wide gives a ratio of 0.8, which brings it down to 200.
			float ratio = 200.0f / size.x;
			title.scale = new Vector3(
					title.scale.x * ratio, 
					title.scale.y * ratio, 
					title.scale.z);
		}

		title.Commit();

		//　範囲固定フラグが立っている場合は判定を勝手に変更
		bool isForceFixed = (skillRange & 8192) > 0 && model.absoRge5x5 > 0;

		for( int cnt = 0; cnt < cellObjs.Length; ++cnt ) {
			// 1 << cnt+1 parses as 1 << (cnt + 1), so cell 0 tests bit 1 (value 2) and cell 24
			// tests bit 25. Cells outside the mask stay normal and skip every other rule, while
			// cells inside it go through the usual checks.
			if( isForceFixed && (model.absoRge5x5 & (1 << cnt+1)) == 0) {
				cellSprites[cnt].color = normalBgColor;
				continue;
			}
			// The trap-on-unit option counts only when the range also has bit 8192 or bit 1 set.
			bool isTrapAttackWithoutSkillRange = (bitOption & GameUtility.SKILL_OPTBIT_TRAP_ONUNIT) > 0 && ((skillRange & 8192) > 0 || (skillRange & 1) > 0);
			// Cell 12 is checked first: bit 1073741824 in the range makes it normal above all
			// else. For attack skills, the reverse-target or trap rule then makes it
			// attack-colored.
			if(cnt == 12 /*自分*/ && (skillRange & 1073741824) > 0) {
				cellSprites[cnt].color = normalBgColor;
			} else if(cnt == 12 /*自分*/ && isAttackSkill && (bitOption & GameUtility.SKILL_OPTBIT_REVERSE_TARGET) > 0) {
				// リバースターゲットは攻撃の中心以外はすべて攻撃範囲表示
				cellSprites[cnt].color = attackBgColor;
			} else if(cnt == 12 /*自分*/ && isAttackSkill && isTrapAttackWithoutSkillRange) {
				cellSprites[cnt].color = attackBgColor;
			} else if((SkillRangeTable[cnt] & skillRange) == 0 || (cnt == 12 /*自分*/ && isAttackSkill)) {
				cellSprites[cnt].color = normalBgColor;
			} else {
				cellSprites[cnt].color = isAttackSkill ? attackBgColor : supportBgColor;
			}
		}
	}

	/// <summary>
	/// Only the stored range is reset. Cell colors, the caption and bitOption stay as they are
	/// until the next Setup overwrites them.
	/// </summary>
	public void Clear() {
		skillRange = 0;
	}
}
