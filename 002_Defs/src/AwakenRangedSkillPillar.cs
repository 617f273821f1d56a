/*
 * Implements the awaken power for ranged skill pillars. At Start it resets the unit's skill-pillar
 * level to 0 and places an awaken field item whose ID comes from the master model's prm1. The item
 * gets, as its offset level, the count of RangedSkillPillar awaken units on the same side. The
 * static helpers let other code ask whether a side holds such a unit, and merge the prm2 range
 * values of all such units into one bit mask.
 */
using UnityEngine;

/// <summary>
/// 覚醒：遠隔・スキル柱
/// </summary>
public class AwakenRangedSkillPillar : AwakenBase
{
	public AwakenRangedSkillPillar( ref CmnInfo _cmnInfo ) : base(ref _cmnInfo)
	{
	}

	public override void Init()
	{
	}

	public override void Start()
	{
		int itemID = m_cmnInfo.awkMstMdl.prm1;
		m_cmnInfo.unit.Model.AwkSkillPillarLv = 0;
		int standed = (int)m_cmnInfo.unit.Stand;
		// Start uses the same offset rule as AwakenSkillPillar.Start, so both kinds of pillar are
		// placed with the side's current count of ranged-pillar holders.
		int offsetLv = AwakenSkillPillar.GetOffsetLv( m_cmnInfo.unitRoot, standed );
		AwakenItemGenerate.SetAwakenFieldItem( m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, standed, itemID, m_cmnInfo.unit.Uid, offsetLv, 0, 0, true, true );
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
	/// 指定したUnitRootからAwakenSkillPillarが存在したらtrue
	/// </summary>
	/// <returns><c>true</c> if has awaken unit the specified unitRoot stand; otherwise, <c>false</c>.</returns>
	/// <param name="unitRoot">Unit root.</param>
	/// <param name="stand">Stand.</param>
	public static bool HasAwakenUnit( UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		int count = unitRoot.AwakenUnitCount( (int)stand, AwakenPowerType.RangedSkillPillar );
		return (count > 0);
	}

	/// <summary>
	/// 遠隔攻撃の効果攻撃範囲を取得する
	/// </summary>
	/// <returns>The range.</returns>
	/// <param name="unitRoot">Unit root.</param>
	/// <param name="stand">Stand.</param>
	public static int GetRange( UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		int range = 0;
		var units = ( stand == GameUtility.UnitStand.Player ) ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
		for( int i=0; i<units.Count; i++ ){
			var unit = units[i];
			if( unit.IsAwakenType(AwakenPowerType.RangedSkillPillar) ){
				var mst = MasterManager.Instance.GetAwakenPowerModel( unit.AwakenId );
				// Range values are OR-ed, not summed. For example, prm2 values 1 and 2 give 3,
				// while two units that both have 2 still give 2. The result is 0 when no unit on
				// that side has this power.
				range |= mst.prm2;
			}
		}
		return range;
	}
}
