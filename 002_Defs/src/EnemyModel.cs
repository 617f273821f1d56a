using System;
using System.Collections.Generic;

/// <summary>
/// One enemy as the server places it in an area, a battle or a GvM fight. The field names are
/// those of the server's data.
/// </summary>
[Serializable]
public class EnemyModel
{
	public int id;
	public int lv;
	public int slv;
	public int sub1Attr;
	public int sub2Attr;

	/// <summary>
	/// Cell the enemy starts on, counted from 1 along each row (pos 1 is col 0, row 0).
	/// </summary>
	public int pos;

	/// <summary>
	/// Bit mask of the cells the enemy may move to (bit col * F_ROW + row); 0 means anywhere.
	/// </summary>
	public int mov;

	public int leader;

	public int award;
	public AwardType aType;
	public int aNum;
	public List<BadgeModel> aBadges;

	public List<BadgeModel> badges;

	public int necroType;
	public int necroTurn;
	public int necroDir;
	public int necroRebornTimes;
	public int skillCyc;
	public int vflg;

	/// <summary>
	/// Unit id of the form this enemy turns into when it falls; 0 or below means none.
	/// </summary>
	public int nuid;

	public int hadesAtkUpRate;
	public int hadesHpUpRate;

	/// <summary>
	/// HP and attack that override the master's; 0 keeps the master's.
	/// </summary>
	public int maxHp;
	public int hp;
	public int atk;

	/// <summary>
	/// The same enemy as another of its forms: unit childId, turning next into nextUid.
	/// </summary>
	public EnemyModel CopyFromNuid(int childId, int nextUid)
	{
		EnemyModel model = (EnemyModel)this.MemberwiseClone();
		model.id = childId;
		model.nuid = nextUid;
		return model;
	}
}
