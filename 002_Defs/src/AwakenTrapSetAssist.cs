/*
 * Records the cells of traps set while a side has a TrapSetAssist awaken unit, then powers up a
 * random subset of them. AddTrapPos stores each cell once in a static list that both sides share.
 * TrapPowerUp picks up to holders × POWERUP_TRAP_NUM of those cells at random, marks their field
 * skill as awaken-powered and plays an effect there, then empties the list. ResetTrapPos clears
 * positions that were never used.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 覚醒：トラップセットアシスト
/// </summary>
public class AwakenTrapSetAssist : AwakenBase
{
	public static int POWERUP_TRAP_NUM = 2;	//強化するトラップの数
	public static int RANGE_TRAP_RATE = 120;
	
	private static List<GameUtility.Number2> trapPos;

	public AwakenTrapSetAssist( ref CmnInfo _cmnInfo ) : base(ref _cmnInfo)
	{
	}

	public override void Init()
	{
	}

	public override void Start()
	{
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

	public static bool HasAwakenUnit( UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		int awakenCount = unitRoot.AwakenUnitCount( (int)stand, AwakenPowerType.TrapSetAssist );
		return (awakenCount > 0);
	}
	
	public static void ResetTrapPos()
	{
		if( trapPos != null ){
			trapPos.Clear();
		}
	}

	public static void AddTrapPos( UnitRootController unitRoot, GameUtility.UnitStand stand, int col, int row )
	{
		// Cells are recorded only while the setting side has a TrapSetAssist holder.
		if( !HasAwakenUnit( unitRoot, stand) ){
			return;
		}
		if( trapPos == null ){
			trapPos = new List<GameUtility.Number2>(25);
		}
		if( trapPos != null ){
			var pos = new GameUtility.Number2( col, row );
			if( !trapPos.Contains( pos ) ){
				trapPos.Add( pos );
			}
		}
	}

	public static bool HasTrapPowerUp( UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		return HasAwakenUnit( unitRoot, stand ) && trapPos != null && trapPos.Count > 0;
	}

	public static bool TrapPowerUp( FieldRootController fieldRoot, UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		if( trapPos != null && trapPos.Count > 0 ){
			// The holder count is read for the given stand, while the stored positions carry no
			// stand.
			int awakenCount = unitRoot.AwakenUnitCount( (int)stand, AwakenPowerType.TrapSetAssist );
			if( awakenCount <= 0 ){
				return false;
			}
			// With two holders and POWERUP_TRAP_NUM of 2, up to four traps are powered up.
			int max = awakenCount * POWERUP_TRAP_NUM;
			int i = 0;
			while( trapPos.Count > 0 && i < max )
			{
				// Picks a random remaining entry. Every picked entry is removed, but only cells
				// that still have a field skill advance i, so empty cells do not use up the quota.
				int index = Mathfx.Range( Mathfx.Rkey.Skill, 0, trapPos.Count );
				var pos = trapPos[ index ];
				var ctrl = fieldRoot.GetFieldSkillController( pos.col, pos.row );
				if( ctrl != null ){
					ctrl.IsAwakenPowerUp = true;
					var effObj = GameFactory.Instance.CreateEffect( GameEffect.CollectSkill );
					var eff = effObj.GetComponent<EffectController>();
					if( eff != null ){
						var def = unitRoot.FiledDefaultPos[pos.col,pos.row];
						effObj.transform.localPosition = new Vector3( def.x, def.y, UnitController.layer1 );
						eff.Play();
					}
					i++;
				}
				trapPos.RemoveAt( index );
			}
			// Positions that were never reached are discarded, so each collection serves a single
			// power-up pass.
			trapPos.Clear();
			// True only when at least one trap was powered up.
			return (i > 0);
		}
		return false;
	}
	
	public static int GetPowerUpTrapNum( UnitRootController unitRoot, GameUtility.UnitStand stand )
	{
		int awakenCount = unitRoot.AwakenUnitCount( (int)stand, AwakenPowerType.TrapSetAssist );
		return (awakenCount * POWERUP_TRAP_NUM);
	}

}
