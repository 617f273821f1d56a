/*
 * Pairs one attacker and move direction with four defender lists keyed 0–3, and AttachDefender
 * appends a StDefender to the list for the given attackerIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using static GameUtility;

public struct StLargeJudge
{
	public UnitController attacker;
	public MoveDir dir;
	public Dictionary<int, List<StDefender>> defenders;

	public StLargeJudge( UnitController unit, MoveDir dir )
	{
		this.attacker = unit;
		this.dir = dir;
		// Because this struct holds a dictionary reference, its copies share these lists. An
		// attackerIndex outside 0–3 makes AttachDefender throw KeyNotFoundException.
		this.defenders = new Dictionary<int, List<StDefender>>( 4, UnityUtility.IntComparer );
		this.defenders[0] = new List<StDefender>();
		this.defenders[1] = new List<StDefender>();
		this.defenders[2] = new List<StDefender>();
		this.defenders[3] = new List<StDefender>();
	}

	public void AttachDefender( UnitController defender, int attackerIndex, bool _isSurprise, GameUtility.CmnDir _dmgDir = GameUtility.CmnDir.None, bool _isAwakenArrowAtk = false )
	{
		StDefender saveDefender = new StDefender( defender, _isSurprise, null, _dmgDir, _isAwakenArrowAtk );
		defenders[ attackerIndex ].Add( saveDefender );
	}
}
