/// <summary>
/// 状態 (バフ・デバフ・封印・リーダースキル効果) の種類
/// The number is the value in the master data (skill prm1, leader skill type1..3), the bit in the
/// status flags and detach masks (bits 0..31 in the first mask, 32..63 in the second) and the
/// index of the per-status arrays, which hold End (71) entries. The kinds after End are only
/// names for detaching and are never held as a status.
/// </summary>
public enum BuffType
{
	None,
	HpUp,
	AtkUp,
	AtkDown,
	DodgeUp,
	CriticalUp,
	CriticalDown,
	Counter,
	/// <summary>麻痺 (skill prm1 8)</summary>
	Paralysis,
	/// <summary>ダメージカット (skill prm1 9)</summary>
	DmgDown,
	DmgUp,
	Invincible,
	/// <summary>再生 (固定値)</summary>
	RegeneA,
	DefInc,
	DefDec,
	DodgeInc,
	DodgeDec,
	SealSkill,
	ReverseArrow,
	BonusUp,
	Combo,
	AttrCombo,
	OverCombo,
	DrainByCombo,
	StatusAtkUp,
	CriticalVal,
	AddAtk,
	DmgAttr,
	AutoRevive,
	/// <summary>毒 (skill prm1 29)</summary>
	Poison,
	DamageSkillCounter,
	/// <summary>かため封印。31 is not in the leader skill status masks, a seal never is.</summary>
	BindSeal,
	Revive,
	ComboGuard,
	ComboWeak,
	StunUp,
	StunningDmgUp,
	BadStatusAtkUp,
	HpRemainDmgUp,
	HpRemainLowDmgUp,
	HpRecoveryAtkUp,
	CounterDmgUp,
	/// <summary>呪い (skill prm1 42)</summary>
	Curse,
	TrapCountPower,
	TrapEnhance,
	HpDmgSkillUp,
	SkillDmgType,
	EdgeArmor,
	SkillTurnStop,
	Sleep,
	/// <summary>自動再生 (最大HPの割合、skill prm1 50)</summary>
	RegeneB,
	HpRcvLimitDown,
	DmgDownMelee,
	DmgUpMelee,
	DmgDownSkill,
	DmgUpSkill,
	DefIncMelee,
	DefDecMelee,
	DefIncSkill,
	DefDecSkill,
	CrossCounter,
	ChargeSeal,
	AutoSkill_Dmg,
	Block,
	ChainAddAttack,
	AutoSkill_MeleeDmg,
	DodgeDown,
	RestRegistChange,
	/// <summary>エフェクト封印 (skill prm1 68)</summary>
	EffectSeal,
	BuffRelieve,
	SkillClearForAutoSkills,
	End,
	SpGaugeKeepNextTurn,
	TurnStartNoCount,
	ChargeDeleteForNewDetach,
	BindDeleteForNewDetach,
}
