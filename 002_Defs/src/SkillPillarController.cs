/*
 * Plays one or more skills on a unit's behalf from the awaken field item at a grid cell. Build
 * stores the unit, the cell and a snapshot of the first skill, and AddSkill appends more
 * snapshots. PlaySkill finds the field item and may lower the unit's skill turn once. It then
 * chains the skills in order: each one is attached to the item as a SkillController, played,
 * destroyed on completion, and skillIndex advances. Most handler members forward to the unit or
 * read the current SkillInfo snapshot. Dispose puts every field back to its initial value.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SkillPillarController : ISkillHandler
{
	/// <summary>
	/// Cached by PlaySkill and read by PlayActEffect. SkillPillarLvUp does its own lookup instead.
	/// </summary>
	FieldItemController item;

	//配置タイプが補助スキルの場合true
	bool isSecondary = false;

	//目覚めるスキルの場合はtrue
	bool isAwakenSkill = false;

	UnitController unit = null;
	int lv = 0;

	//複数スキル発動用
	List<SkillInfo> skillInfos = new List<SkillInfo>();
	/// <summary>
	/// Cell and layer stay -1 until Build sets them. skillIndex is -1 before Build, 0 after it, and
	/// rises by one as each skill finishes.
	/// </summary>
	int col = -1;
	int row = -1;
	int layer = -1;
	int skillIndex = -1;


	/// <summary>
	/// With two skills, indices 0 and 1 report true, and 2 ends the chain.
	/// </summary>
	public bool HasNextSkill { get { return skillIndex < skillInfos.Count; } }
	public int SkillCount { get { return skillInfos.Count; } }
	public int Layer { get { return layer; } }
	public bool IsSecondary { get { return isSecondary; } }
	public bool IsAwakenSkill { get { return isAwakenSkill; } }
	public UnitController Unit { get { return unit; } }
	public int Lv { get { return lv; } }

	/// <summary>
	/// Must be called before AddSkill, which reuses the stored unit. On a false return no field is
	/// changed. isSecondary is true when the unit's Skill2 equals this skill's id.
	/// </summary>
	public bool Build( UnitController _unit, SkillMasterModel _skill, GameUtility.AttackType _atkType, bool _isAwakenSkill, int _col, int _row, int _layer, int _nRapid, int _lv )
	{
		SkillInfo info = CreateSkillInfo( _unit, _skill, _nRapid, _atkType );
		if( info == null ) {
			return false;
		}

		skillInfos.Add( info );

		unit = _unit;
		col = _col;
		row = _row;
		layer = _layer;
		skillIndex = 0;
		isSecondary = unit.Skill2 == _skill.id;
		isAwakenSkill = _isAwakenSkill;
		lv = _lv;

		return true;
	}

	/// <summary>
	/// Appended skills play after earlier ones, in insertion order.
	/// </summary>
	public void AddSkill( SkillMasterModel _skill, GameUtility.AttackType _atkType, int _nRapid )
	{
		SkillInfo info = CreateSkillInfo( unit, _skill, _nRapid, _atkType );
		if( info == null ) {
			return;
		}

		skillInfos.Add( info );
	}

	/// <summary>
	/// Takes the unit's values at build time, so later handler queries return these values rather
	/// than the unit's live ones. Skills with cid 7 use the party-HP rate getter and all others use
	/// the plain one; the boot flags are discarded.
	/// </summary>
	SkillInfo CreateSkillInfo( UnitController _unit, SkillMasterModel _skill, int _nRapid, GameUtility.AttackType _atkType )
	{
		SkillInfo info = new SkillInfo();
		if( info != null ) {
			info.skill = _skill;
			info.atkWithLSkill = _unit.AtkWithLSkill;
			info.partyAttackDmg = _unit.GetPartyTotalHp( (GameUtility.PartySkillType)_skill.prm5, _unit.Stand, _skill.prm2, _skill.prm3, _skill.pairCond, _skill.typeCond );

			bool isLsBoot;
			bool isFsBoot;
			if( _skill.cid == 7 ) {
				info.skillDmgUpRate = _unit.GetPartyHpSkillDmgUpRate( out isLsBoot, out isFsBoot );
			} else {
				info.skillDmgUpRate = _unit.GetSkillDmgUpRate( out isLsBoot, out isFsBoot );
			}

			info.nRapid = _nRapid;
			info.atkType = _atkType;
		}
		return info;
	}

	public void Dispose()
	{
		item = null;

		unit = null;
		skillInfos.Clear();
		col = -1;
		row = -1;
		layer = -1;
		skillIndex = -1;

		isSecondary = false;
		isAwakenSkill = false;
		lv = 0;
	}

	/// <summary>
	/// スキル発動
	/// </summary>
	/// <param name="finish"></param>
	public void PlaySkill( Action finish )
	{
		// Lookup uses the stored cell and the unit's stand, so unit must already be set.
		item = AwakenItemGenerate.GetAwakenFieldItem( col, row, (int)Stand );

		Action playSkill = null;
		// Recursive chain. Each Play callback destroys the component, advances skillIndex and
		// re-enters. finish runs once, when no skill remains, the item is missing, or the
		// component is not a SkillController.
		playSkill = () => {
			if( this.HasNextSkill && item != null ) {
				SkillMasterModel skill = this.skillInfos[this.skillIndex].skill;
				SkillController skillCtl = item.gameObject.AddComponent( MasterManager.Instance.GetSkillComponentType( skill.cid ) ) as SkillController;
				if( skillCtl != null ) {
					// This handler is passed as the source, so the skill's queries (Attr,
					// AtkWithLSkill, rates) read the entry at the current skillIndex. The
					// skillIndex > 0 flag is true for every follow-up skill.
					skillCtl.Build( skill, unit.UnitRoot, this.IsAwakenSkill, this.skillIndex > 0, this, false, this.skillInfos[this.skillIndex].atkType );
					PlayActEffect();
					skillCtl.Play( ( int[] param ) => {
						GameObject.Destroy( skillCtl );
						skillCtl = null;

						this.skillIndex++;
						playSkill();
					} );
					// Returning here keeps finish from running until the whole chain has ended.
					return;
				}
			}
			if( finish != null ) {
				finish();
			}
		};

		//スキルブーストが有効ならLv変更
		if( !IsIgnoreBuff() && unit != null && !unit.Dead && !unit.Grave && item != null && item.Val >= 0 && item.Val < AwakenSkillPillar.SKILL_BOOST_LV.Length ) {
			int addValue = AwakenSkillPillar.SKILL_BOOST_LV[item.Val];
			if( addValue > 0 ) {
				unit.AddSkillTurn( -addValue );
			}
		}

		playSkill();
	}


	/// <summary>
	/// スキル発動ターンLvアップを無視できるか
	/// </summary>
	/// <returns></returns>
	bool IsIgnoreBuff()
	{
		if( this.skillInfos != null ) {
			for( int i = 0; i < this.skillInfos.Count; i++ ) {
				SkillMasterModel sk = this.skillInfos[i].skill;
				if( ( this.skillInfos[i].skill.optionbit & GameUtility.SKILL_OPTBIT_IGNORE_BUFF ) > 0 ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same scan as IsIgnoreBuff, for the relief-penetration option bit.
	/// </summary>
	bool IsReliefPenetration()
	{
		if( this.skillInfos != null ) {
			for( int i = 0; i < this.skillInfos.Count; i++ ) {
				SkillMasterModel sk = this.skillInfos[i].skill;
				if( ( this.skillInfos[i].skill.optionbit & GameUtility.SKILL_OPTBIT_RELIEF_PENETRATION ) > 0 ) {
					return true;
				}
			}
		}
		return false;
	}



	/// <summary>
	/// ターンレベルアップさせる
	/// </summary>
	public void SkillPillarLvUp()
	{
		// Acts only on an AwkSkillPillar item whose owner, found by the item's UnitUid, is alive
		// and has the SkillPillar awaken type. Either option bit resets the owner's level to 0.
		// Otherwise the level rises but is capped at maxLv - 1; with maxLv 3 it goes 0→1→2 and
		// then stays at 2. The level-up effect plays only when the level actually rises.
		int reqStand = (int)unit.Stand;

		FieldItemController item = AwakenItemGenerate.GetAwakenFieldItem( Col, Row, reqStand );
		if( item != null && item.Aim == FieldItemAim.AwkSkillPillar ) {
			UnitController owner = unit.UnitRoot.GetUnitController( item.UnitUid );
			if( owner != null && !owner.Dead && !owner.Grave && owner.IsAwakenType( AwakenPowerType.SkillPillar ) ) {
				int maxLv = AwakenSkillPillar.GetMaxLv( unit.UnitRoot, reqStand );

				if( IsIgnoreBuff() || IsReliefPenetration() ) {
					owner.Model.AwkSkillPillarLv = 0;
				} else {
					//Lv加算
					if( owner.Model.AwkSkillPillarLv < maxLv - 1 ) {
						owner.Model.AwkSkillPillarLv++;

						owner.PlaySkillPillarLvUp( item.transform.localPosition );
					}

					SkillPillarFieldItemController skillpillarItem = item as SkillPillarFieldItemController;
					if( skillpillarItem != null ) {
						// Set on every non-reset call, whether or not the level rose.
						skillpillarItem.IsCreateDestroyEffect = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Unit-backed members need unit set by Build and not yet disposed.
	/// </summary>
	public int AssetId { get { return unit.AssetId; } }
	public bool IsUnit { get { return false; } }
	/// <summary>
	/// Falls back to Atk once the chain has passed its last skill.
	/// </summary>
	public SkillKind SKind { get { return HasNextSkill ? skillInfos[skillIndex].skill.kind : SkillKind.Atk; } }
	public SkillKind SKind2 { get { return SKind; } }
	public GameUtility.UnitStand Stand { get { return unit.Stand; } }
	public int Uid { get { return unit.Uid; } }
	/// <summary>
	/// Valid only while a skill is current (0 ≤ skillIndex &lt; SkillCount).
	/// </summary>
	public Dmg AtkWithLSkill { get { return skillInfos[skillIndex].atkWithLSkill; } }
	public int StunAtkWithoutAbility { get { return unit.StunAtkWithoutAbility; } }
	public int StunAtk { get { return unit.StunAtk; } }
	public GameUtility.Attr Attr
	{
		get
		{
			// Uses the skill's own attribute when it has one, and otherwise the unit's main
			// attribute.
			return SkillController.HasSkillAttribute(skillInfos[skillIndex].skill)
					? SkillController.GetSkillAttribute(skillInfos[skillIndex].skill)
					: unit.Attr;
		}
	}
	public GameUtility.Attr Sub1Attr { get { return unit.Sub1Attr; } }
	public int Sub1AttrLv { get { return unit.Sub1AttrLv; } }
	public GameUtility.Attr Sub2Attr { get { return unit.Sub2Attr; } }
	public int Sub2AttrLv { get { return unit.Sub2AttrLv; } }
	public int Col { get { return col; } }
	public int Row { get { return row; } }
	public bool HasBadStatDmgUp { get { return unit.HasBadStatDmgUp; } }		//弱体解除ダメージアップ中か
	public bool HasForceSetTrapLSFS { get { return false; } }	// 強制罠フラグ
	public GameUtility.Size Size { get { return unit.Size; } }


	public bool IsHandlerType( SkillHandlerType type ) { return type == SkillHandlerType.SkillPillar; }
	public int GetSoulValue( UnitSoulHelper.SoulType stype ) { return unit.GetSoulValue( stype ); }
	/// <summary>
	/// These animation and display members do nothing for this handler, and IsHit always returns
	/// true.
	/// </summary>
	public void FlashSoul( UnitSoulHelper.SoulType stype, bool onlyFlash=false ) { }
	public bool IsHit( GameUtility.UnitStand stomperStand, bool isAwaken=false) { return true; }
	public void PlaySkillAnimation( bool onEffect ) { }
	public void PlaySkillPreAnimation( bool onEffect, int targetAttr, int targetType, int pairCond, int typeCond, bool withAnimation, bool isMovingAttack, int colId = 0 ) { }
	public void PlayLargeSkillAnimation( bool onEffect ) { }
	public void PlayHomingAnimation( int nShot, int assetId, GameUtility.Attr attr, int targetCol, int targetRow, UnitController targetUnit, bool isMeleeSkill, HomingController.AddInfo addInfo = null ) { }
	public void ShowHp() { }
	public void HideHp() { }
	/// <summary>
	/// Ignores its arguments and returns the party value captured in CreateSkillInfo for the
	/// current skill.
	/// </summary>
	public long GetPartyTotalHp( GameUtility.PartySkillType skillType, GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond ) { return skillInfos[skillIndex].partyAttackDmg; }
	/// <summary>
	/// Both boot flags are always reported false; the rate comes from the snapshot.
	/// </summary>
	public int GetSkillDmgUpRate( out bool isLSboot, out bool isFSboot ){ isLSboot = false; isFSboot = false; return skillInfos[skillIndex].skillDmgUpRate; }
	public int GetPartyHpSkillDmgUpRate( out bool isLSboot, out bool isFSboot ){ isLSboot = false; isFSboot = false; return skillInfos[skillIndex].skillDmgUpRate; }
	public void FlashLsFsIcon( bool isLSboot, bool isFSboot) { }
	public int GetTargetAtkRefLSFS( SkillController.StDefData defData, SkillMasterModel skillmodel ) { return unit.GetTargetAtkRefLSFS( defData, skillmodel ); }
	public int GetTargetAtkRefLSFS( UnitController target ) { return unit.GetTargetAtkRefLSFS( target ); }
	public bool HasUnitAbilityWithoutDeadCheck( int abid, UnitRootController unitRoot = null ) { return ( unit != null ) ? unit.HasAbilityWithoutDeadCheck( abid ) : false; }
	public bool HasUnitAbilityWithoutDeadCheck( ICollection<int> abids, UnitRootController unitRoot = null ) { return ( unit != null ) ? unit.HasAbilityWithoutDeadCheck( abids ) : false; }
	/// <summary>
	/// Returns the first entry whose id matches, so a duplicate id gives the earlier skill's count.
	/// Returns 0 when no entry matches.
	/// </summary>
	public int GetRapidShotCount( int skillId ){
		for( int i = 0; i < skillInfos.Count; ++i ){
			if( skillInfos[i].skill.id == skillId ){
				
				return skillInfos[i].nRapid;
			}
		}
		
		return 0;
	}

	
	/// <summary>
	/// Per-skill snapshot built by CreateSkillInfo, one for each Build or AddSkill.
	/// </summary>
	class SkillInfo
	{
		public SkillMasterModel skill;
		public Dmg atkWithLSkill;
		public long partyAttackDmg;
		public int skillDmgUpRate;
		public int nRapid;
		public GameUtility.AttackType atkType;

	}

	/// <summary>
	/// Tints the pillar item with the current skill's attribute, and only when the item is a
	/// SkillPillarFieldItemController.
	/// </summary>
	private void PlayActEffect()
	{
		SkillPillarFieldItemController skillpillar = item as SkillPillarFieldItemController;
		if( skillpillar != null ) {
			skillpillar.SetColor( Attr, 0f );
		}
	}
}
