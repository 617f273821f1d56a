/*
 * Serializable data holders for master data. CommonAbiFixerModel pairs a lv with a prob, and
 * HpRcvLimitDownAbiFixerModel adds turn, type and val. AllMasterModel gathers many master tables
 * into one object: skill, badge, ability and cognomen arrays, the two asset bundle category
 * groups, the fixer tables kept separately for Cntr and Atk, and a few scalar settings.
 */
using System;

[System.Serializable]
public class CommonAbiFixerModel
{
	public int lv;
	public int prob;
}

[System.Serializable]
public class HpRcvLimitDownAbiFixerModel
{
	public int lv;
	public int prob;
	public int turn;
	public int type;
	public int val;
}

[System.Serializable]
public class AttrLvModel
{
	public int lv;
	public int exp;
}
[System.Serializable]
public sealed class AllMasterModel
{
	public ALLMasterVersion versions;
	public AttrLvModel[] attr_lv;
	public SkillMasterModel[] skills;
    public LeaderSkillMasterModel[] leaderSkills;
    public SlateRewardMasterModel[] slateRewards;
	public BadgeMasterModel[] badges;
	public BonusModel[] bonuses;
	public FriendBuffModel[] buffs;
	public WWWAssetBundleAdapter asset;
	public WWWMpAssetBundleAdapter mp_asset;
	public CommonAbiFixerModel[] skillTurnStopCntr;
	public CommonAbiFixerModel[] skillTurnStopAtk;
	public CommonAbiFixerModel[] sleepCntr;
	public CommonAbiFixerModel[] sleepAtk;
	public HpRcvLimitDownAbiFixerModel[] hpRcvLimitDownCntr;
	public HpRcvLimitDownAbiFixerModel[] hpRcvLimitDownAtk;
	public int recover_min;
	public AbilityMasterModel[] abilities;
	public UserCognomenMasterModel[] cogs;
    public UserEmblemMasterModel[] embs;
    public PurchaseListModel purches;
    public PointRewardModel googlePointReward;
    public int            maxExtSlot;
    public SkillEffectMasterModel[]  skillEffects;
    public AwakenPowerMasterModel[]  awakenAbility;
	public CollaboPeriodMasterModel[] collabo;
}
