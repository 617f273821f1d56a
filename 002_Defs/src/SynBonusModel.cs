/*
 * A timed bonus entry from the server: type picks the bonus kind, args holds its argument, and the
 * begin and end strings are parsed on every read.
 */
using UnityEngine;
using System;


[Serializable]
public class SynBonusModel {
	
	public int type;
	public int args;
	public string beginAt;
	public string endAt;
	
	//---------------------------------------------------
	
	public SynBonusModel() {
	}
	
	//---------------------------------------------------
	
	public int Priority { get {
			
		// type indexes PriorityTable directly, so 1 gives 1, 2 gives 3 and 3 gives 2; any type
		// outside 0 to 3 throws IndexOutOfRangeException.
		return PriorityTable[type];
	}}
	
	//---------------------------------------------------
	
	public DateTime BeginAt { get {
			
		return GameUtility.ParseDate(beginAt);
	}}
	
	//---------------------------------------------------
	
	public DateTime EndAt { get {
			
		return GameUtility.ParseDate(endAt);
	}}
	
	//---------------------------------------------------
	
	public bool IsType(GameUtility.SynBonusType bonusType) {

		return this.type == (int)bonusType;	
	}

	private static readonly int[] PriorityTable =
	{
		0,  // 無し
		1,  // ベース属性ボーナス(attr, val)                        = {type:1, attr:1, val:10},
		3,  // スペシャルボーナス2(vals)                              = {type:2, vals:[0, 240, 0, 60, 0]},
		2,  // スペシャルボーナス1(attrs, type, val1, val2)           = {type:3, attrs:[2, 3], type:1, val1:5, val2:10},
	};
}
