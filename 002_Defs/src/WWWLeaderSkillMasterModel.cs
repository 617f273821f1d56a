/*
 * Response wrapper whose vals adapter carries an array of leader skill masters.
 */
using System;

[Serializable]
public class WWWLeaderSkillModel : WWWModel
{
	public WWWLeaderSkillAdapter vals;
}

[Serializable]
public class WWWLeaderSkillAdapter
{
	public LeaderSkillMasterModel[] skills;
}
