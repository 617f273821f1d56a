/*
 * Serialized map path entry: an id plus boss_aid, exposed read-only as BossAid.
 */
using System;

[Serializable]
public class MpEventMapMasterPathModel
{
	public int id;

	public int boss_aid;

	public int BossAid => boss_aid;
}
