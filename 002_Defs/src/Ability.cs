/*
 * Defines integer ability codes for units, a few per-ability tuning values, and arrays that group
 * related codes so that one membership test covers a whole family. Codes run from 0 to 104, and
 * Num, 105, sizes the shared Empty helper. Some codes name no distinct ability:
 * GlobalForceAwakenFlg reuses Reserved2, and the numbers 31, 63 and 95 are held by dummy names, so
 * no named ability uses them. Tiered abilities number their variants 1 to 3 in the tier order of
 * the trailing comments. Their codes are not always consecutive: Trample takes 2, 3 and 13, and
 * SpeedMove skips 63.
 */
using UnityEngine;

public static class Ability
{
	/// <summary>
	/// None is -1, outside the 0 to Num-1 range that the other codes fall in, so it cannot match a
	/// real ability.
	/// </summary>
	public const int None = -1;
	public const int Flying = 0; // 空中ユニット
	public const int FItemALL = 1; // ステイン使用不可

	public const int Trample1 = 2; // 踏みつけ:雑魚踏み
	public const int Trample2 = 3; // 踏みつけ:土竜踏み
	public const int DefIncS = 4; // 守備力強化(小)
	public const int DefIncM = 5; // 守備力強化(中)
	public const int DefIncL = 6; // 守備力強化(大)
	public const int AtkDrain = 7; // 攻撃吸収

	public const int SurpriseAtk1 = 8; // ひるみ攻撃:雑魚
	public const int HeartUp = 9; // ハート上昇

	public const int FlyingKiller = 10; // 対空
	public const int SurpriseAtk2 = 11; // ひるみ攻撃:強敵
	public const int SurpriseAtk3 = 12; // ひるみ攻撃:Boss
	public const int Trample3 = 13; // 踏みつけ:竜踏み
	public const int DodgeUp1 = 14; // 回避:小
	public const int DodgeUp2 = 15; // 回避:中
	public const int DodgeUp3 = 16; // 回避:大
	public const int CurseAttack1 = 17; // 呪い攻撃:雑魚
	public const int CurseAttack2 = 18; // 呪い攻撃:強敵
	public const int CurseAttack3 = 19; // 呪い攻撃:Boss
	/// <summary>
	/// Reserved2 to Reserved4 name codes 20 to 22 with no ability of their own; Reserved2 is still
	/// reachable through the GlobalForceAwakenFlg alias below, so giving code 20 a meaning would
	/// change that alias too.
	/// </summary>
	public const int Reserved2 = 20;
	public const int Reserved3 = 21;
	public const int Reserved4 = 22;
	/// <summary>
	/// An awaken field item picked up reaches the picker's whole side (AwakenItemGenerate). This
	/// version's ability table gives it no code of its own, so it stands on a reserved one.
	/// </summary>
	public const int GlobalForceAwakenFlg = Reserved2;
	public const int Barrier = 23; // バリア
	public const int PursuitBarrier = 24; // バリア:追い打ち
	public const int SkillTurnStopAttack1 = 25; // 行動封印攻撃:雑魚
	public const int SkillTurnStopAttack2 = 26; // 行動封印攻撃:強敵
	public const int SkillTurnStopAttack3 = 27; // 行動封印攻撃:Boss
	public const int Reserved5 = 28;
	public const int Reserved6 = 29;
	public const int Reserved7 = 30;
	public const int Bit31Dummy = 31;

	public const int SleepAttack1 = 32; // 睡眠:雑魚
	public const int SleepAttack2 = 33; // 睡眠:強敵
	public const int SleepAttack3 = 34; // 睡眠:Boss
	public const int Reserved8 = 35;
	public const int Reserved9 = 36;
	public const int Reserved10 = 37;

	public const int HpRcvLimitDownAttack1 = 38; // リカバリー阻害攻撃:雑魚
	public const int HpRcvLimitDownAttack2 = 39; // リカバリー阻害攻撃:強敵
	public const int HpRcvLimitDownAttack3 = 40; // リカバリー阻害攻撃:Boss
	public const int HpRcvLimitDownCounter1 = 41; // リカバリー阻害カウンター:雑魚
	public const int HpRcvLimitDownCounter2 = 42; // リカバリー阻害カウンター:強敵
	public const int HpRcvLimitDownCounter3 = 43; // リカバリー阻害カウンター:Boss

	public const int MeteoInvalid1 = 44; // カウントダウン無効:雑魚
	public const int MeteoInvalid2 = 45; // カウントダウン無効:強敵
	public const int MeteoInvalid3 = 46; // カウントダウン無効:Boss

	public const int TrapRelease1 = 47; // トラップ解除:雑魚
	public const int TrapRelease2 = 48; // トラップ解除:強敵
	public const int TrapRelease3 = 49; // トラップ解除:Boss

	public const int GiantKiller = 50; // 巨獣キラー

	public const int PursuitDodge = 51; // 回避:追い打ち

	public const int IronWall1 = 52; // 鉄壁:雑魚
	public const int IronWall2 = 53; // 鉄壁:強敵
	public const int IronWall3 = 54; // 鉄壁:Boss

	public const int AntiIronWall = 55; // 鉄壁無効

	public const int Trample2AndGiantKiller = 56; // 土竜踏み＋巨獣キラー
	public const int AddAttackGroup = 57; // 追撃グループ
	public const int KnockBackIgnore1 = 58; // 移動不可１：雑魚
	public const int KnockBackIgnore2 = 59; // 移動不可２：強敵
	public const int KnockBackIgnore3 = 60; // 移動不可３：Boss

	public const int HyperRegist = 61; // 特殊攻撃無効ウォール2

	public const int SpeedMove1 = 62; // 移動速度変更：雑魚
	/// <summary>
	/// SpeedMove2 resumes at 64 after this dummy, so the SpeedMove tiers are 62, 64 and 65.
	/// </summary>
	public const int Bit63Dummy = 63;
	public const int SpeedMove2 = 64; // 移動速度変更：強敵
	public const int SpeedMove3 = 65; // 移動速度変更：Boss

	public const int ItemAbsorb1 = 66; // 必殺吸収：雑魚
	public const int ItemAbsorb2 = 67; // 必殺吸収：強敵
	public const int ItemAbsorb3 = 68; // 必殺吸収：Boss

	
	


	/// <summary>
	/// Holds per-ability tuning values, each under a nested class named after its ability;
	/// AtkDrain's values are computed properties rather than stored fields.
	/// </summary>
	public static class Config
	{
		public static class AntiAir
		{
			public static readonly double DmgRate = 5.0;
		}

		public static class HeartUp
		{
			public static readonly int ProbRate = 15;
			public static readonly int HealPoint = 8;
		}

		public static class Barrier
		{
			public static readonly int Max = 2;
			public static readonly float IconColGray0 = 0.325f;
			public static readonly float IconColGray1 = 0.6f;
		}

		public static class AtkDrain
		{
			/// <summary>
			/// BaseVal returns the FlyingKiller code constant, so its value is 10 and follows that
			/// code if it is renumbered.
			/// </summary>
			public static int BaseVal { get { return Ability.FlyingKiller; } }
			public static int CountMax { get { return 5;} }
			/// <summary>
			/// GiveMax is recomputed on every read as CountMax times BaseVal, 5 × 10 = 50 with the
			/// values shown.
			/// </summary>
			public static int GiveMax { get { return CountMax * BaseVal; } }
		}

		public static class GiantKiller
		{
			public static readonly float DmgRate = 2.0f;
		}

		public static class DefUp
		{
			public static readonly float DmgCutRate = 0.05f;
		}

		public static class IronWall
		{
			public static readonly int[] CutCombo = new int[]{7,18,24};
		}

		public static class HyperRegist
		{
			/// <summary>
			/// EffectWaitTime and EmScale are const, so callers compile their values in, while
			/// BlinkRate is a readonly array whose elements can still be changed at runtime.
			/// </summary>
			public const float EffectWaitTime = 0.25f;
			public const float EmScale = 2.0f;
			public static readonly float[] BlinkRate = new float[]{1.0f, 0.5f, 1.75f, 1.0f};
		}


	}


	/// <summary>
	/// A code may sit in more than one set: Trample2AndGiantKiller is in both TrampleSet and
	/// GiantKillerSet.
	/// </summary>
	public static readonly int[] TrampleSet = new int[]{Trample1, Trample2, Trample3, Trample2AndGiantKiller};
	public static readonly int[] DefIncSet = new int[]{DefIncS, DefIncM, DefIncL};
	/// <summary>
	/// SurpriseAtkSet and DodgeUpSet also contain SpeedMove1 to SpeedMove3, so a check against
	/// either matches the speed-move codes; DodgeUpSet further includes PursuitDodge.
	/// </summary>
	public static readonly int[] SurpriseAtkSet = new int[]{SurpriseAtk1, SurpriseAtk2, SurpriseAtk3, SpeedMove1, SpeedMove2, SpeedMove3};
	public static readonly int[] DodgeUpSet = new int[]{DodgeUp1, DodgeUp2, DodgeUp3, PursuitDodge, SpeedMove1, SpeedMove2, SpeedMove3};
	public static readonly int[] BarrierSet = new int[]{Barrier, PursuitBarrier};
	public static readonly int[] CurseAttackSet = new int[]{CurseAttack1, CurseAttack2, CurseAttack3};
	/// <summary>
	/// The Counter and All sets for curse, skill-turn-stop and sleep hold the same three Attack
	/// codes as the matching Attack set.
	/// </summary>
	public static readonly int[] CurseCounterSet = new int[]{CurseAttack1, CurseAttack2, CurseAttack3};
	public static readonly int[] CurseAllSet = new int[]{CurseAttack1, CurseAttack2, CurseAttack3};
	public static readonly int[] SkillTurnStopAttackSet = new int[]{SkillTurnStopAttack1, SkillTurnStopAttack2, SkillTurnStopAttack3};
	public static readonly int[] SkillTurnStopCounterSet = new int[]{SkillTurnStopAttack1, SkillTurnStopAttack2, SkillTurnStopAttack3};
	public static readonly int[] SkillTurnStopAllSet = new int[]{SkillTurnStopAttack1, SkillTurnStopAttack2, SkillTurnStopAttack3};
	public static readonly int[] SleepAttackSet = new int[]{SleepAttack1, SleepAttack2, SleepAttack3};
	public static readonly int[] SleepCounterSet = new int[]{SleepAttack1, SleepAttack2, SleepAttack3};
	public static readonly int[] SleepAllSet = new int[]{SleepAttack1, SleepAttack2, SleepAttack3};

	public static readonly int[] HpRcvLimitDownAttackSet = new int[]{HpRcvLimitDownAttack1, HpRcvLimitDownAttack2, HpRcvLimitDownAttack3};
	public static readonly int[] HpRcvLimitDownCounterSet = new int[]{HpRcvLimitDownCounter1, HpRcvLimitDownCounter2, HpRcvLimitDownCounter3};
	/// <summary>
	/// The union of the attack and counter sets, six codes in all.
	/// </summary>
	public static readonly int[] HpRcvLimitDownAllSet = new int[]{HpRcvLimitDownAttack1, HpRcvLimitDownAttack2, HpRcvLimitDownAttack3, 
																	 HpRcvLimitDownCounter1, HpRcvLimitDownCounter2, HpRcvLimitDownCounter3};

	public static readonly int[] MeteoInvalidAllSet = new int[]{MeteoInvalid1, MeteoInvalid2, MeteoInvalid3};

	public static readonly int[] IronWallSet = new int[]{IronWall1, IronWall2, IronWall3};

	public static readonly int[] GiantKillerSet = new int[]{Trample2AndGiantKiller};

	public static readonly int[] KnockBackIgnoreSet = new int[]{KnockBackIgnore1, KnockBackIgnore2, KnockBackIgnore3};
	/// <summary>
	/// One more than Weather_Dark3 at 104, so it counts codes 0 to 104, reserved and dummy ones
	/// included.
	/// </summary>
	public const int Num = 105;

	/// <summary>
	/// Lists the twenty attribute-invalid codes, 69 to 88: five attributes with four tiers each. It
	/// can name them before their declarations because const fields need no textual order.
	/// </summary>
	public static readonly int[] InvAttrSet = new int[]{InvAttr_Fire1,InvAttr_Fire2,InvAttr_Fire3,InvAttr_Fire4,
														InvAttr_Water1,InvAttr_Water2,InvAttr_Water3,InvAttr_Water4,														
														InvAttr_Wood1,InvAttr_Wood2,InvAttr_Wood3,InvAttr_Wood4,
														InvAttr_Holy1,InvAttr_Holy2,InvAttr_Holy3,InvAttr_Holy4,
														InvAttr_Dark1,InvAttr_Dark2,InvAttr_Dark3,InvAttr_Dark4,
														};

	/// <summary>
	/// A single static instance built with Num when the class is first used; every read of
	/// Ability.Empty returns that same object.
	/// </summary>
	public static readonly UnitAbilityHelper Empty = new UnitAbilityHelper(Num);

	/// <summary>
	/// The attribute-invalid families add a fourth tier after Boss for each attribute, unlike the
	/// three-tier families above.
	/// </summary>
	public const int InvAttr_Fire1 = 69; // 属性無効「火」雑魚
	public const int InvAttr_Fire2 = 70; // 属性無効「火」強敵
	public const int InvAttr_Fire3 = 71; // 属性無効「火」Boss
	public const int InvAttr_Fire4 = 72; // 属性無効「火」ステイン
	public const int InvAttr_Water1 = 73; // 属性無効「水」雑魚
	public const int InvAttr_Water2 = 74; // 属性無効「水」強敵
	public const int InvAttr_Water3 = 75; // 属性無効「水」Boss
	public const int InvAttr_Water4 = 76; // 属性無効「水」ステイン
	public const int InvAttr_Wood1 = 77; // 属性無効「木」雑魚
	public const int InvAttr_Wood2 = 78; // 属性無効「木」強敵
	public const int InvAttr_Wood3 = 79; // 属性無効「木」Boss
	public const int InvAttr_Wood4 = 80; // 属性無効「木」ステイン
	public const int InvAttr_Holy1 = 81; // 属性無効「光」雑魚
	public const int InvAttr_Holy2 = 82; // 属性無効「光」強敵
	public const int InvAttr_Holy3 = 83; // 属性無効「光」Boss
	public const int InvAttr_Holy4 = 84; // 属性無効「光」ステイン
	public const int InvAttr_Dark1 = 85; // 属性無効「闇」雑魚
	public const int InvAttr_Dark2 = 86; // 属性無効「闇」強敵
	public const int InvAttr_Dark3 = 87; // 属性無効「闇」Boss
	public const int InvAttr_Dark4 = 88; // 属性無効「闇」ステイン
	/// <summary>
	/// Weather codes run three tiers per attribute from 89, with the dummy at 95 between water and
	/// wood.
	/// </summary>
	public const int Weather_Fire1 = 89; // 属性効果「火」雑魚
	public const int Weather_Fire2 = 90; // 属性効果「火」強敵
	public const int Weather_Fire3 = 91; // 属性効果「火」Boss
	public const int Weather_Water1 = 92; // 属性効果「水」雑魚
	public const int Weather_Water2 = 93; // 属性効果「水」強敵
	public const int Weather_Water3 = 94; // 属性効果「水」Boss
	public const int Bit95Dummy = 95;
	public const int Weather_Wood1 = 96; // 属性効果「木」雑魚
	public const int Weather_Wood2 = 97; // 属性効果「木」強敵
	public const int Weather_Wood3 = 98; // 属性効果「木」Boss
	public const int Weather_Holy1 = 99; // 属性効果「光」雑魚
	public const int Weather_Holy2 = 100; // 属性効果「光」強敵
	public const int Weather_Holy3 = 101; // 属性効果「光」Boss
	public const int Weather_Dark1 = 102; // 属性効果「闇」雑魚
	public const int Weather_Dark2 = 103; // 属性効果「闇」強敵
	public const int Weather_Dark3 = 104; // 属性効果「闇」Boss

}
