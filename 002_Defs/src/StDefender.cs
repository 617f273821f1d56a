/*
 * Value record of one defending unit in an attack: the unit plus surprise, trample target, damage
 * direction, awakened-arrow and low-HP-attackers flags; all but the first two are optional in the
 * constructor.
 */
using UnityEngine;

public struct StDefender
{
	public UnitController unit;
	public TrampleTarget trampleTarget;
	public bool isSurprise;
	public GameUtility.CmnDir dmgDir;
	public bool isAwakenArrow;
	public bool isLowHpAttackers;

	public StDefender( UnitController _defender, bool _isSurprise, TrampleTarget _trampleTarget=null,
						GameUtility.CmnDir _dmgDir=GameUtility.CmnDir.None, bool _isAwakenArrowAtk=false, bool _isLowHpAttackers=false )
	{
		unit = _defender;
		isSurprise = _isSurprise;
		trampleTarget = _trampleTarget;
		dmgDir = _dmgDir;
		isAwakenArrow = _isAwakenArrowAtk;
		isLowHpAttackers = _isLowHpAttackers;
	}
}
