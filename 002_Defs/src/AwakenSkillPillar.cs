/*
 * Keeps a static queue of skill pillars that were hit during an attack and plays them back one at
 * a time. AddHitSkillPillar merges hits on the same cell into one SkillPillarController. Before
 * each read, the queue drops any pillar whose awaken field item no longer exists.
 * SkillPillarAction sorts the queue, plays the first pillar, levels it up, and removes both the
 * pillar and its field item before handing control to the finish callback. Level-indexed tables
 * give the damage rate, and Start places the pillar field item for the awakened unit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 覚醒：スキル柱
/// </summary>
public class AwakenSkillPillar : AwakenBase
{
	public enum SkillType
	{
		Soon = 0,
		Chain,
		Auto,
		Num,
		None,
	}
	static SkillType st_currentSkillType = SkillType.None;
	/// <summary>
	/// Holds the pending pillars, at most one per (col, row) because AddHitSkillPillar merges hits
	/// by cell. Stand is not part of the key. The list is static, so every instance and both sides
	/// share it.
	/// </summary>
	static List<SkillPillarController> st_hitSkillPillars = new List<SkillPillarController>();

	/// <summary>
	/// Percent damage by pillar level. GetDmgRate divides by 100, so level 2 gives 200 / 100 = 2.0x
	/// and level 0 gives 0.5x.
	/// </summary>
	public static int[] DMG_RATE_LV = new int[]{ 50, 100, 200, 300, 400, 600 };
	public static int[] SKILL_BOOST_LV = new int[]{ 3, 2, 2, 1, 1, 0 };
	public const int MAX_LEVEL = 6;

	public AwakenSkillPillar( ref CmnInfo _cmnInfo ) : base(ref _cmnInfo)
	{
	}

	public static SkillType CurrentSkillType
	{
		get{ return st_currentSkillType; }
		set{ st_currentSkillType = value; }
	}

	/// <summary>
	/// Linear search that matches on column and row only. It returns null when no queued pillar
	/// sits on that cell.
	/// </summary>
	static SkillPillarController GetHitSkillPillar( int col, int row )
	{
		for( int i=0; i < st_hitSkillPillars.Count; i++ ){
			var skp = st_hitSkillPillars[i];
			if( skp.Col == col && skp.Row == row ){
				return skp;
			}
		}
		return null;
	}
	
	public static void AddHitSkillPillar( UnitController unit, SkillMasterModel skill, GameUtility.AttackType atkType, bool isAwakenSkill, int col, int row, int layer, int nRapid, int lv )
	{
		SkillPillarController skp = GetHitSkillPillar( col, row );
		if( skp == null ){
			skp = new SkillPillarController();
			// A pillar is queued only when Build reports success. A failed build is dropped, and a
			// later hit on the same cell tries again with a fresh controller.
			if( skp.Build( unit, skill, atkType, isAwakenSkill, col, row, layer, nRapid, lv ) ){
				st_hitSkillPillars.Add( skp );
			}
		}else{
			// Later hits on a cell that is already queued add their skill and rapid count to that
			// pillar instead of creating a second one.
			skp.AddSkill( skill, atkType, nRapid );
		}
	}

	/// <summary>
	/// フィールドアイテムが存在しないスキル柱を除外する
	/// </summary>
	static void ValidateSkillPillar()
	{
		// Walks backwards so that removing an entry does not skip the one after it.
		for( int i=st_hitSkillPillars.Count - 1; i>=0; i-- ){
			var skp = st_hitSkillPillars[i];
			var citem = AwakenItemGenerate.GetAwakenFieldItem( skp.Col, skp.Row, (int)skp.Stand );
			if( citem == null ){
				st_hitSkillPillars.Remove( skp );
			}
		}
	}
	
	/// <summary>
	/// ヒットしたスキル柱が存在するかを調べる
	/// </summary>
	/// <returns><c>true</c> if has hit skill pillar; otherwise, <c>false</c>.</returns>
	public static bool HasHitSkillPillar()
	{
		ValidateSkillPillar();
		return (st_hitSkillPillars.Count != 0);
	}

	public static SkillPillarController GetNextHitSkillPillar()
	{
		ValidateSkillPillar();
		if( st_hitSkillPillars.Count == 0 ){
			return null;
		}
		return st_hitSkillPillars[0];
	}

	public static void RemoveHitSkillPillar( SkillPillarController ctrl, System.Action whenEnd = null )
	{
		// Does nothing when the queue is empty, not even calling whenEnd, so a caller waiting on
		// that callback would not be resumed.
		if( st_hitSkillPillars.Count == 0 ){
			return;
		}
		// Removes the field item first and passes whenEnd through to it. The controller is then
		// disposed and dropped from the queue.
		AwakenItemGenerate.RemoveAwakenFieldItem( ctrl.Col, ctrl.Row, (int)ctrl.Stand, whenEnd );
		ctrl.Dispose();
		st_hitSkillPillars.Remove( ctrl );
	}

	public static void ClearHitSkillPillar()
	{
		st_hitSkillPillars.Clear();
	}

	/// <summary>
	/// SkillActionしょりの前に指定したスキル柱からソートする
	/// </summary>
	/// <param name="a">First skill pillar.</param>
	/// <param name="b">Second skill pillar.</param>
	static int SortHitSkillPillar( SkillPillarController a, SkillPillarController b )
	{
		// Ordering is primary pillars before secondary ones, then ascending layer, column and row.
		// For example, two primary pillars on the same layer at (2,5) and (2,3) put (2,3) first.
		if( !a.IsSecondary && b.IsSecondary ){
			return -1;
		}
		if( a.IsSecondary && !b.IsSecondary ){
			return 1;
		}
		if( a.Layer != b.Layer ){
			return a.Layer - b.Layer;
		}
		if( a.Col != b.Col ){
			return a.Col - b.Col;
		}
		return a.Row - b.Row;
	}
	
	public static int GetRapidShotCount( int skillId )
	{
		// Reads the count from the pillar that SkillPillarAction would play next. It returns 0
		// when none remain.
		var skp = GetNextHitSkillPillar();
		return (skp == null) ? 0 : skp.GetRapidShotCount( skillId );
	}

	public override void Init()
	{
	}

	public override void Start()
	{
		// Unlike the ranged variant, the field item ID here is fixed at 1, and the uid is taken
		// from the unit's model.
		m_cmnInfo.unit.Model.AwkSkillPillarLv = 0;
		int standed = (int)m_cmnInfo.unit.Stand;
		int offsetLv = GetOffsetLv( m_cmnInfo.unitRoot, standed );
		AwakenItemGenerate.SetAwakenFieldItem( m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, standed, 1, m_cmnInfo.unit.Model.Uid, offsetLv, 0, 0, true, true );
	}

	public override void Update()
	{
	}

	public override void UpdateView()
	{
	}

	public override void Load()
	{
	}

	public override void Save()
	{
	}

	public override void StartTurn( CALL_TIMING ct )
	{
	}

	public override void EndTurn( CALL_TIMING ct )
	{
	}

	/// <summary>
	/// 指定したスキルがスキル柱の対象になるかを返す
	/// </summary>
	/// <returns><c>true</c> if this instance is target skill the specified skillModel; otherwise, <c>false</c>.</returns>
	/// <param name="skillModel">Skill model.</param>
	public static bool IsTargetSkill( SkillMasterModel skillModel )
	{
		if( skillModel == null ){
			return false;
		}
		bool isSPTarget = false;
		// Only cid 4, within the prm2 and prm4 limits below, and cid 7 qualify. Every other cid,
		// like a null model, returns false.
		switch( skillModel.cid )
		{
		case 4:	//通常攻撃
			if(0 <= skillModel.prm2 && skillModel.prm2 <= 38 &&
			   skillModel.prm2 != 8 &&
			   skillModel.prm2 != 17 &&
			   skillModel.prm2 != 18 &&
			   skillModel.prm4 == 0 ){
				isSPTarget = true;
			}
			break;
		case 7:
			isSPTarget = true;
			break;
		}

		return isSPTarget;
	}

	/// <summary>
	/// スキル柱の効果を実行する
	/// </summary>
	public static void SkillPillarAction( System.Action finish )
	{
		// Sorting happens before the pruning done in GetNextHitSkillPillar. Removal keeps the
		// order, so the pillar played is the first valid one in SortHitSkillPillar order.
		st_hitSkillPillars.Sort( SortHitSkillPillar );

		var ctrl = GetNextHitSkillPillar();
		if( ctrl != null )
		{
			// Each call plays a single pillar, and finish is handed on as the whenEnd of its
			// removal. To drain the queue, the caller must call again, for example while
			// HasHitSkillPillar is true.
			ctrl.PlaySkill(()=>{//再生終わり
				ctrl.SkillPillarLvUp();
				RemoveHitSkillPillar( ctrl, ()=>{
					ctrl = null;
					if( finish != null ){
						finish();
					}
				});
			});
		}
		else
		{
			// When no valid pillar is left, the list is cleared and finish runs at once.
			ClearHitSkillPillar();
			if( finish != null ){
				finish();
			}
		}
	}

	/// <summary>
	/// 指定したスキル柱のアイテムの色を変えます
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	/// <param name="stand">Stand.</param>
	/// <param name="attr">Attr.</param>
	/// <param name="delayTime">Delay time.</param>
	public static void SetSkillPillarFieldItemColor( int col, int row, int stand, GameUtility.Attr attr, float delayTime )
	{
		var citem = AwakenItemGenerate.GetAwakenFieldItem( col, row, stand );
		if( citem == null ){
			return;
		}

		// Field items of any other type are left unchanged.
		SkillPillarFieldItemController skillPillarItem = citem as SkillPillarFieldItemController;
		if( skillPillarItem == null ){
			return;
		}
		skillPillarItem.SetColor( attr, delayTime );
	}

	public static double GetDmgRate( ISkillHandler handler, SkillController skillCtrl )
	{
		// The rate starts at the level-0 value of 50%. It is raised only when the skill neither
		// ignores buffs nor has relief penetration, and the handler is a pillar whose level lies
		// inside the table. Anything else yields 0.5.
		double rate = DMG_RATE_LV[0];
		if( skillCtrl.IsIgnoreBuff == false && skillCtrl.IsReliefPenetration == false ){
			var skp = handler as SkillPillarController;
			if( skp != null && 0 <= skp.Lv && skp.Lv < DMG_RATE_LV.Length  ){
				rate = DMG_RATE_LV[skp.Lv];
			}
		}
		return ( rate / 100d );
	}

	/// <summary>
	/// オフセットレベルの取得
	/// 遠隔スキル柱の覚醒ユニットの存在数を取得します(0～)
	/// </summary>
	/// <returns>The offset lv.</returns>
	/// <param name="unitRoot">Unit root.</param>
	/// <param name="stand">Stand.</param>
	public static int GetOffsetLv( UnitRootController unitRoot, int stand )
	{
		return unitRoot.AwakenUnitCount( stand, AwakenPowerType.RangedSkillPillar );
	}

	/// <summary>
	/// スキル柱のLVキャップを取得します。
	/// </summary>
	/// <returns>The max lv.</returns>
	/// <param name="offsetLv">Offset lv.</param>
	public static int GetMaxLv( int offsetLv )
	{
		return MAX_LEVEL;
	}

	/// <summary>
	/// スキル柱のLVキャップを取得します。
	/// </summary>
	/// <returns>The max lv.</returns>
	/// <param name="unitRoot">Unit root.</param>
	/// <param name="stand">Stand.</param>
	public static int GetMaxLv( UnitRootController unitRoot, int stand )
	{
		int offsetLv = GetOffsetLv( unitRoot, stand );
		return GetMaxLv( offsetLv );
	}

	/// <summary>
	/// 指定した陣営のスキル柱発動ユニットのレベルをリセットします。
	/// </summary>
	/// <param name="unitRoot">Unit root.</param>
	/// <param name="stand">Stand.</param>
	public static void ResetUnitSkillPillarLv( UnitRootController unitRoot, int stand )
	{
		// Any stand value other than Player selects the enemy units.
		var units = ( stand == (int)GameUtility.UnitStand.Player ) ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
		for( int i=0; i<units.Count; i++ ){
			units[i].Model.AwkSkillPillarLv = 0;
		}
	}
}
