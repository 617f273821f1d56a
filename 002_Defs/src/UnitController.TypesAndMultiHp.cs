/*
 * Holds the shared battle tables and nested data types for unit behaviour, and drives what happens
 * when a multi-HP unit reaches zero HP. MultiHpReset checks the remaining life count in the model
 * and returns a result code. It either defers death to a last action, kills the unit, or spends
 * one life. Spending a life starts PlayMultiHpRecovery, which animates the HP gauge and restores
 * HP only at its end. Separately, isInvalidAttr decides whether attribute nullification applies,
 * getAbilityInvAttrRate looks up the defender's nullifying ability and its rate, and
 * calcAbilityInvAttr scales damage by that rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットのビヘイビア基底クラス
/// </summary>
public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
	/// <summary> ビヘイビアのタグ </summary>
	private static string TAG = "UnitController";

	//-----------------------------------------------------------

	/// <summary> 攻属性相性テーブル </summary>
	protected static GameUtility.Affinity[,] affTable =
		new GameUtility.Affinity[,]{
		// 防御側 : 受け手, 						// 攻撃側 : 投げ手
		// 　　　　　 ┃ 		火 	氷	雷	 	聖	闇		└
		// 		 ┃
		/*火*/	{	GameUtility.Affinity.Normal,	GameUtility.Affinity.Strong,	GameUtility.Affinity.Weak,		GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal	},
		/*氷*/	{	GameUtility.Affinity.Weak,		GameUtility.Affinity.Normal,	GameUtility.Affinity.Strong,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal	},
		/*雷*/	{	GameUtility.Affinity.Strong,	GameUtility.Affinity.Weak,		GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal	},
		/*聖*/	{	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Weak	},
		/*闇*/	{	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Normal,	GameUtility.Affinity.Weak,		GameUtility.Affinity.Normal	},
	};

	/// <summary> スキル発動までのディレイ時間 </summary>
	private static float skillOkDelayTime = 0f;

	// 自動スキル発動時の持続ターン数にランダム成分を付加する確率テーブル
	protected static int[,] probTbl_UpdateAutoSkillBuffTurn = new int[,]
	{
		/* UPTYPE_UP  */ { 20, 60, 100, 100, 100 },
		/* UPTYPE_MAX */ {  0,  0,  20,  60, 100 },
	};

	/// <summary>
	/// Static initializers run in textual order, so comboAnimationTime must stay above
	/// lSkillPopAnimationTime; here the derived value is 0.3 - 0.02 = 0.28 s.
	/// </summary>
	public readonly static float comboAnimationTime = 0.3f;
	public readonly static float lSkillPopAnimationTime = comboAnimationTime - 0.02f;

	/// <summary>
	/// Values run None=-1, Wait=0, Atk1=1, Atk2=2, Finish=3, so Wait is the
	/// default(AttackAnimationState) value, not None.
	/// </summary>
	private enum AttackAnimationState
	{
		None = -1,
		Wait = 0,
		Atk1,
		Atk2,
		Finish		//コンボ終了
	};

	/// <summary> バリア破壊時のエフェクト再生後のウェイト </summary>
	public static float BarrierBreakEffAfterWaitTime = 0.5f;

	/// <summary> 追撃演出が入る確率 </summary>
	protected static int[] countRate_pursuitAttackAnimation = {
		100,	// コンボ 1段階目
		75,		// コンボ 2段階目
		55,		// コンボ 3段階目
		30,		// コンボ 4段階目
	};

	/// <summary> カメラの移動にかける時間 /// </summary>
	protected static float[] repositionTime = {
		1.2f,		//移動開始～終了[s]
		0.5f,		//移動開始～攻撃可[s]
		0.2f		//攻撃完了～移動開始[s]
	};

	protected static double[] mul_GetAttrDmgRate = null;
	protected static float[,] mul_GetSubAttrDmgRate = null;

	// HP 100%～70%
	private static readonly int criticalHp100to70Rate = 500;
	// HP 70%～30%
	private static readonly int criticalHp70to30Rate = 1000;
	// HP 30%～10%
	private static readonly int criticalHp30to10Rate = 2000;
	// HP 10%～0%
	private static readonly int criticalHp10to0Rate = 3000;

	/// <summary>
	/// All layer values are negative z depths. PlayEffectSeal draws at layer2, and the skill pillar
	/// effects draw at layer1.
	/// </summary>
	public static readonly float layer1 = -120f;
	public static readonly float layer2 = -320f;
	public static readonly float layer3 = -800f;
	public static readonly float layer4 = -802f;
	public static readonly float layer5 = -852f;
	public static readonly float layer6 = -860f;		// フォーカス用

	// 解除されるステータスが可変なので配列で定義
	protected static BuffType[] detachBuffs = {
		BuffType.AtkUp,
		BuffType.DmgDown,
		BuffType.DmgDownMelee,
		BuffType.DmgDownSkill,
		BuffType.CriticalUp,
		BuffType.Counter,
		BuffType.Invincible,
		BuffType.RegeneA,
		BuffType.RegeneB,
		BuffType.DodgeUp,
		BuffType.DmgAttr,
		BuffType.DefInc,
		BuffType.DefIncMelee,
		BuffType.DefIncSkill,
		BuffType.DodgeInc,
		BuffType.DamageSkillCounter,
		BuffType.Revive,
		BuffType.StunUp,
		BuffType.StunningDmgUp,
		BuffType.ComboGuard,
		BuffType.CrossCounter,
		BuffType.AutoSkill_Dmg,
		BuffType.Block,
		BuffType.ChainAddAttack,
	};

	/// <summary>
	/// Each flag is a distinct power of two, so several can be OR-ed into one int and tested with a
	/// bitwise AND; a new flag needs the next unused power (32).
	/// </summary>
	public static readonly int OPTVAL_IS_CHAIN = 1;										//	連鎖発生フラグ
	public static readonly int OPTVAL_IS_PARTY_HP_SKILL = 2;							//	HPに関するスキルが発生してるフラグ
	public static readonly int OPTVAL_IS_HOMING_CHK_TIMING = 4;							//	ホーミングスキルによる一定HP以下での被ダメージ
	public static readonly int OPTVAL_IS_AWAKEN_SKILL_REFLECT = 8;						//	極醒スキルが本スキルの効果を受けたフラグ
	public static readonly int OPTVAL_IS_LOW_HP = 16;									//	低HPのフラグ

	//攻撃種別スタックカメラ
	protected static readonly bool[] atkTypeStackAnim = { false, false, true, true, false, false, false, false, false, true,  false, false, false, true, false, false, false, false };
	/// <summary>
	/// Both stack-camera tables have 18 entries, so an entry added or removed in one has to be
	/// mirrored in the other to keep them the same length.
	/// </summary>
	protected static readonly int[] atkTypeStackAnimCnt = { 1, 1, 1, 3, 2, 1, 1, 2, 1, 3, 1, 2, 2, 3, 1, 0, 1, 2 }; //攻撃1段階目が重要　例）連携スキルはカメラ　攻撃回数4回は1.0秒　3回は0.7秒　2回は0.4秒の間

	private struct StReceiveData
	{
		public float moveLength;						//!< ユニットがずれた長さ

		public StReceiveData(float _moveLength)
		{
			moveLength = _moveLength;
		}
	}

	#region Inner Class
	/// <summary>コンボの状態情報 </summary>
	private struct StComboData
	{
		/// <summary>現在のコンボ数 </summary>
		public int comboNum;

		/// <summary>コンボの加算値 </summary>
		public int plusComboNum;

		/// <summary>バフでの増加分 </summary>
		public int buffCombo;

		/// <summary>最終コンボであるか？ </summary>
		public bool isLastCombo;

		/// <summary>どこのコンボであるか？ </summary>
		public int index;

		/// <summary>
		/// A default or zero-initialised StComboData has empty == false; only the Empty property
		/// returns an instance that reports IsEmpty.
		/// </summary>
		bool empty;
		public bool IsEmpty { get { return empty; } }

		static public StComboData Empty
		{
			get { return new StComboData { empty = true }; }
		}
	};

	/// <summary> 極醒ボーナス判定用のデータ </summary>
	public struct AwakenBonusJudgeData
	{
		/// <summary>
		/// Init must run before any other member, because a default struct holds a null BitArray
		/// and the Length checks would throw. The 13 bits cover bonus values 0 to 12. Copying the
		/// struct copies m_prm1 but shares the same BitArray reference.
		/// </summary>
		private System.Collections.BitArray m_bitary_hit;
		public int m_prm1;

		public void Init()
		{
			m_bitary_hit = new System.Collections.BitArray(13, false);
			m_prm1 = 0;
		}

		public void Reset()
		{
			m_bitary_hit.SetAll(false);
		}

		public void Reset(Awaken.ActionBonusType bonus_type)
		{
			// Bonus values outside 0 to 12 are ignored silently here, in HitThis, and in IsHit,
			// which returns false for them.
			if (bonus_type >= (Awaken.ActionBonusType)m_bitary_hit.Length || bonus_type < 0)
				return;

			m_bitary_hit.Set((int)bonus_type, false);
		}

		/// <summary>
		/// Every hit overwrites m_prm1, so only the last hit's parameter is kept. A hit without
		/// prm1 writes 0, and neither Reset overload clears it.
		/// </summary>
		public void HitThis(Awaken.ActionBonusType bonus_type, int prm1 = 0)
		{
			if (bonus_type >= (Awaken.ActionBonusType)m_bitary_hit.Length || bonus_type < 0)
				return;

			m_bitary_hit.Set((int)bonus_type, true);
			m_prm1 = prm1;
		}

		public bool IsHit(Awaken.ActionBonusType bonus_type)
		{
			if (bonus_type >= (Awaken.ActionBonusType)m_bitary_hit.Length || bonus_type < 0)
				return false;

			return m_bitary_hit.Get((int)bonus_type);
		}
	}

	private enum TurnState
	{
		startPlayerTurn = 0,	// プレイヤーターンが始まった
		endPlayerTurn,			// プレイヤーターンが終わった
		startEnemyTurn,			// エネミーターンが始まった
		endEnemyTurn,			// エネミーターンが終わった
	}

	public enum SHOW_MSG_TYPE
	{
		Normal = 0,
		MemoryLS,		// 「記憶解放者！」
		Strong,
		HadesFirstAttack,
		Notorious,
		LivingTransform,
		Accessory,
	}

	public enum SkillPriority
	{
		None = 0,
		Normal,
		Hight,
		Always,
	}

	private struct StAttackStack
	{
		public List<StAttackData> datas;
		public GameUtility.AttackType type;
		public UnitHandler m;
		public ushort hKey;
	}

	public struct AwakenAfterData
	{
		public bool isMaxBoostSkill;
	}

	public delegate void UnitHandler(UnitController u, ushort hkey);

	private enum BlockAnimationType
	{
		In, Out, Defense,
	}

	/// <summary> 攻撃エフェクト管理用の構造体 </summary>
	public struct StAttackEffect
	{
		/// <summary> 攻撃エフェクトのゲームオブジェクト </summary>
		public GameObject atkEffect;

		/// <summary> 攻撃背景エフェクトのゲームオブジェクト </summary>
		public GameObject atkBgEffect;

		/// <summary> エフェクトの再生位置のオフセット </summary>
		public Vector2 addPos;

		/// <summary> レイヤー </summary>
		public float layer;

		/// <summary> クリティカルかどうか </summary>
		public bool isCritical;

		/// <summary> コンボ−段階目</summary>
		public int index;

		/// <summary> 再生時にSEを再生するか</summary>
		public bool isPlaySE;

		public long dmgWithAttr;
		public DamageTextController damageText;

		public long blockedDamage;
	};

	/// <summary> ダメージ処理計算時用の構造体 </summary>
	public struct StAttackFlowData
	{
		/// <summary> 守備側が装備したアイアンウォールによってダメージが半減しているか </summary>
		public bool isIronWalled;

		public StAttackFlowData( bool isIronWalled )
		{
			this.isIronWalled = isIronWalled;
		}
	}

	public static class VisualTransformConfig
	{
		public static class FlashScale
		{
			public static class Time
			{
				public const float FillOn = 0.775f;
				public const float Show = 0.35f;
				public const float Hide = 0.485f;
				public const float FadeOff = 0.3f;
			}
		}

		public static class Wave
		{
			public const float maxDistance = 40f;
			public const float maxAmplitude = 0.1f;
		}
	}
	#endregion

	#region virtual可メソッド
	/// <summary>
	/// 攻撃アニメーターを攻撃モードに移行させる
	/// </summary>
	public void PlayAttackAnimation()
	{
		unitSpriteAnimation.Play(this.model.AttackAnimName, null);
		unitSpriteAnimation.PushAnim(this.model.IdleAnimName);
	}

	/// <summary>
	/// Picks the clip name and sound effect for the block state; an unknown type ends the coroutine
	/// before the delay. The sound is played only when the effect has an AnimationController.
	/// </summary>
	IEnumerator PlayBlockAnimation(BlockAnimationType type, float delayTime = 0.0f)
	{
		string animationName = string.Empty;
		StaticSE seType = StaticSE.None;
		switch(type)
		{
		case BlockAnimationType.In:
			animationName = "block_in";
			seType = StaticSE.BlockIn;
			break;
		
		case BlockAnimationType.Out:
			animationName = "block_out";
			seType = StaticSE.BlockOut;
			break;
		
		case BlockAnimationType.Defense:
			animationName = "block_defense";
			seType = StaticSE.BlockDefense;
			break;

		default:
			yield break;
		}

		yield return new WaitForSeconds( delayTime );

		// For Out, waits up to about 1 s while a "block_animation(Clone)" child is still under
		// CenterEffectRoot, so the out clip does not start on top of an earlier block effect that
		// has not finished.
		if(type == BlockAnimationType.Out)
		{
			float elapsedTime = 0.0f;
			while(elapsedTime < 1.0f)
			{
				if(CenterEffectRoot.transform.Find( "block_animation(Clone)" ) == null)
					break;
				yield return null;
				elapsedTime += Time.deltaTime;
			}
		}

		// The effect is destroyed through the same callback in both cases: immediately when it has
		// no AnimationController, or when PlayToDisable finishes otherwise.
		GameObject effectObject = GameFactory.Instance.CreateEffect( GameEffect.BlockAnimation );
		if(effectObject != null)
		{
			System.Action releaseEffectCalledBack =
				() =>
				{
					GameFactory.Instance.DestroyEffect( effectObject );
				};

			AnimationController effectAnimationController = effectObject.GetComponent<AnimationController>();
			if(effectAnimationController != null)
			{
				effectObject.transform.SetParent( CenterEffectRoot.transform );
				effectObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 25.0f );
				// Large units get the block effect at double scale in x and y; z stays 1.
				float effectScale = UnityUtility.isLarge( this.Size ) ? 2.0f : 1.0f;
				effectObject.transform.localScale = new Vector3( effectScale, effectScale, 1.0f );
				effectAnimationController.PlayToDisable( animationName, releaseEffectCalledBack );

				AudioClip inSe = GameFactory.Instance.GetStaticSe( seType );
				if(inSe != null)
				{
					SoundManager.Instance.PlayOneShot( inSe );
				}
			}
			else
			{
				releaseEffectCalledBack();
			}
		}
	}

	/// <summary>
	/// スキルエフェクトの作成
	/// </summary>
	/// <param name="attr"></param>
	/// <param name="index"></param>
	/// <param name="attackLayer"></param>
	public void PlayMeleeSkillEffect( GameUtility.Attr attr, int index, int attackLayer, bool isPlaySe = true )
	{
		Vector3 hitPos = GetLocalPosition( index );
		StartCoroutine(SkillController.PlayMeleeSkillEffect( attr, hitPos, attackLayer, isPlaySe ));
	}

	/// <summary> 
	/// オートスキル発動しているかを返します
	/// </summary>
	public SkillMasterModel GetAutoSkillModel()
	{
		// The AutoSkill_Dmg buff value is read as a skill id. Both 0 and ids in the large-skill
		// range yield null instead of a master lookup.
		int autoSkillId = buffHelper.GetValue<int>(BuffType.AutoSkill_Dmg);
		if (autoSkillId == 0 || UnityUtility.IsLargeSkillIdRange(autoSkillId))
		{
			return null;
		}

		return MasterManager.Instance.GetSkill(autoSkillId);
	}

	/// <summary>
	/// 引数で指定した時間内にアイドルアニメーション再生待ちします。
	/// </summary>
	/// <param name='maxWaitTime'>
	/// 最大待ち時間.
	/// </param>
	/// <param name="whenEnd">
	/// 終了時に呼ばれる関数
	/// </param>
	public IEnumerator WaitUntilIdleAnimation( float maxWaitTime, System.Action whenEnd )
	{
		// An index of -1 means the idle clip is missing, and the loop then waits out the full
		// maxWaitTime. whenEnd runs both when idle starts and on timeout; with maxWaitTime 0 it
		// runs in the same frame.
		int idleAnimationIndex = unitSpriteAnimation.BoneAnim.GetAnimationClipIndex( this.model.IdleAnimName );
		float elapsedTime = 0.0f;
		while( idleAnimationIndex == -1 || !unitSpriteAnimation.BoneAnim.IsPlaying( idleAnimationIndex ) )
		{
			if(elapsedTime >= maxWaitTime)
				break;
			yield return null;
			elapsedTime += Time.deltaTime;
		}

		if(whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>バフ一覧を指定してアンプットを一括解除する。終了を待機しない</summary>
	/// <param name="buffList">解除するステータス。val引数は無視される</param>
	/// <param name="isHealEffect">回復エフェクトを出すか</param>
	public void DetachBuffList(List<BuffType> buffList, bool isHealEffect, bool onEffect = true)
	{
		// Packs the requested buff types into two 32-bit masks plus option bits, then makes a
		// single ReceiveDetachBuff call. Types 64 and above have no bit, so they are detached one
		// by one, and only if HasBuffFixed reports them.
		int flags = 0;
		int flags2 = 0;
		int optFlags = 0;
		for (int i = 0; i < buffList.Count; ++i)
		{
			int bt = (int)buffList[i];
			switch (bt)
			{
				case (int)BuffType.SpGaugeKeepNextTurn:
					optFlags |= 1;
					break;
				case (int)BuffType.TurnStartNoCount:
					optFlags |= 2;
					break;
				// The detach lists name the bind and the charge by these two kinds, which have no
				// status slot; they go through optFlags as a detach skill's prm4 does.
				case (int)BuffType.BindDeleteForNewDetach:
					optFlags |= (int)Constants.Skill.Cid6Prm4.NoneBind;
					break;
				case (int)BuffType.ChargeDeleteForNewDetach:
					optFlags |= (int)Constants.Skill.Cid6Prm4.NoneCharge;
					break;
				default:
					// Example: type 5 sets bit 5 of flags (value 32); type 40 sets bit 8 of flags2
					// (value 256).
					if (bt < 32)
					{
						flags |= (1 << bt);
					}
					else if (bt < 64)
					{
						flags2 |= (1 << (bt - 32));
					}
					else if (HasBuffFixed((BuffType)bt)) { DetachBuff(bt); }
					break;
			}			
		}
		ReceiveDetachBuff(flags, optFlags, flags2, isHealEffect, onEffect);
	}

	/// <summary>
	/// 全ての封印を解除する
	/// </summary>
	private void DetachAllSeals()
	{
		// Seal numbers 1 to 26 are converted to buff types; only those the unit currently has are
		// detached.
		for (int seal = 1; seal < 27; ++seal)
		{
			BuffType buff = SkillController.SealToBuffType(seal);
			if(HasSeal(buff))
			{
				DetachBuff((int)buff);
			}
		}
	}

	/// <summary>
	/// The base unit is not multi-HP and has zero limits; the behaviour below applies only where a
	/// subclass overrides these.
	/// </summary>
	protected virtual bool IsMultiHp { get { return false; } }
	protected virtual int MultiHpMax { get { return 0; } }
	protected virtual int MultiHpMin { get { return 0; } }
	/// <summary>
	/// The life count lives on the model, so the model keeps it rather than this controller.
	/// </summary>
	protected int MultiHpNum
	{
		get { return model.MultiHpNum; }
		set { model.MultiHpNum = value; }
	}
	/// <summary>
	/// Sets the counter to MultiHpMax, which is the value later decremented one life at a time by
	/// MultiHpReset.
	/// </summary>
	public void InitMultiHpNum()
	{
		if (this.IsMultiHp)
		{
			this.MultiHpNum = this.MultiHpMax;
		}
	}
	protected virtual bool HasMultiHpLastSkill { get { return false; } }
	public bool IsMultiHpDead
	{
		get
		{
			// All three conditions must hold: the unit is multi-HP, no lives remain, and HP is
			// zero.
			return this.IsMultiHp && this.MultiHpNum == 0 && this.Hp == 0;
		}
	}
	public virtual void ResetMultiHpOptIndex()
	{
	}
	/// <summary>複数HPで復活可能か判定する。返値は0=不可1=復活する2=復活せず死惨で死ぬ3=最終行動</summary>
	public int MultiHpReset()
	{
		// The result is 0 unless the unit is multi-HP with zero HP. Trace with MultiHpMin 1: at
		// MultiHpNum 2 the count drops to 1 and the result is 1; at 1 the unit dies and the result
		// is 2; at 0 the result is 3.
		int ret = 0;
		if (this.IsMultiHp && this.Hp == 0)
		{
			if (this.MultiHpNum <= 0)
			{
				// With a last skill, the unit is cleansed of debuffs, seals and stun and flagged
				// for the last action instead of dying now. Without one, it dies at once. Both
				// paths return 3.
				if (this.HasMultiHpLastSkill)
				{
					this.DetachBuffList(SkillController.GetDebuffList(), true, true);
					this.DetachAllSeals();
					if (this.IsStun)
					{
						this.FullRecoverStun( true );
					}
					this.model.IsMultiHpLastSkill = true;
				}
				else
				{
					this.DoDeadAfterMultiHpLastAttack();
				}
				ret = 3;
			}
			else if (this.MultiHpNum <= this.MultiHpMin)
			{
				this.DoDead(true);
				ret = 2;
			}
			else
			{
				// The decrement comes before SetMultiHp so the gauge shows the remaining count. HP
				// is not restored here: it stays 0 until PlayMultiHpRecovery calls SetHP at its
				// end, about 0.4 + 1.0 + 1.0 + 0.2 = 2.6 s later.
				this.MultiHpNum--;
				this.hpGauge.SetMultiHp(MultiHpNum);
				this.model.IsMultiHpReset = true;
				this.DetachBuffList(SkillController.GetDebuffList(), true, true);
				this.DetachAllSeals();
				this.SetAbilityBarrier(true);
				this.model.OptOneTimes = null;

				float hpGaugeShakeTime = 1.0f;
				float hpRecoveryTime = 1.0f;
				float hpGaugeScaleTime = 0.2f;

				StartCoroutine( PlayMultiHpRecovery( hpGaugeShakeTime, hpRecoveryTime, hpGaugeScaleTime ) );
				ret = 1;
			}
		}
		return ret;
	}

	IEnumerator PlayMultiHpRecovery( float hpGaugeShakeTime, float hpRecoveryTime, float hpGaugeScaleTime )
	{
 		// The gauge is pulled 10 units toward -z while it animates; the original position and
 		// scale are put back at the end.
 		Vector3 orgPos = HpObject.transform.localPosition;
		Vector3 hpGaugePos = new Vector3( HpObject.transform.localPosition.x, HpObject.transform.localPosition.y, HpObject.transform.localPosition.z - 10);
		HpObject.transform.localPosition = hpGaugePos;

		float timer = 0.0f;

		float hpGaugeScaleX = 1.5f;
		float hpGaugeScaleY = 1.5f;
		float hpGaugeScaleXBefore = HpObject.transform.localScale.x;
		float hpGaugeScaleYBefore = HpObject.transform.localScale.y;
		float hpGaugeScaleZ = HpObject.transform.localScale.z;

		float hpGaugeScaleUpTime = hpGaugeScaleTime * 2.0f;
		while(timer < hpGaugeScaleUpTime)
		{
			timer += Time.deltaTime;
			float ratio = timer / hpGaugeScaleUpTime;
			// Mathf.Lerp clamps its t to 0 to 1, so a last frame where timer passes the duration
			// does not overshoot; the explicit assignment after the loop then fixes the exact end
			// scale.
			float scaleX = Mathf.Lerp( hpGaugeScaleXBefore, hpGaugeScaleX, ratio );
			float scaleY = Mathf.Lerp( hpGaugeScaleYBefore, hpGaugeScaleY, ratio );
			HpObject.transform.localScale = new Vector3( scaleX, scaleY, hpGaugeScaleZ );
			yield return null;
		}

		HpObject.transform.localScale = new Vector3( hpGaugeScaleX, hpGaugeScaleY, hpGaugeScaleZ );
 
		timer = 0.0f;
		while(timer < hpGaugeShakeTime)
		{
			timer += Time.deltaTime;
 
			// Each frame jitters the gauge by up to 10 units in x and y around the raised position
			// instead of adding to the previous offset.
			float x = UnityEngine.Random.Range( -10.0f, 10.0f );
			float y = UnityEngine.Random.Range( -10.0f, 10.0f );
 
			HpObject.transform.localPosition = new Vector3( hpGaugePos.x + x, hpGaugePos.y + y, hpGaugePos.z );
 
			yield return null;
		}
		HpObject.transform.localPosition = hpGaugePos;

		timer = 0.0f;
		// Only the displayed values are interpolated, HP from 0 to MaxHp and stun from its current
		// value to 0. FullRecoverStun runs before the loop and again after it, next to SetHP.
		float hpBefore = 0.0f;
		float hpAfter = MaxHp;
		float stunBefore = this.model.Stun;
		float stunAfter = 0.0f;
		FullRecoverStun( true );

		while(timer < hpRecoveryTime)
		{
			timer += Time.deltaTime;
			float ratio = timer / hpRecoveryTime;
			// Clamped here because the ratio feeds SetShowHp and SetStunValue as well as the Lerp
			// calls.
			if(ratio > 1.0f)
				ratio = 1.0f;
			hpGauge.SetShowHp( (long)Mathf.Lerp( hpBefore, hpAfter, ratio ) );
			hpGauge.SetStunValue( (int)Mathf.Lerp( stunBefore, stunAfter, ratio ) );
			yield return null;
		}

		SetHP( MaxHp );
		FullRecoverStun( true );

		timer = 0.0f;
		while(timer < hpGaugeScaleTime)
		{
			timer += Time.deltaTime;
			float ratio = timer / hpGaugeScaleTime;
			float scaleX = Mathf.Lerp( hpGaugeScaleX, hpGaugeScaleXBefore, ratio );
			float scaleY = Mathf.Lerp( hpGaugeScaleY, hpGaugeScaleYBefore, ratio );
			HpObject.transform.localScale = new Vector3( scaleX, scaleY, hpGaugeScaleZ );
			yield return null;
		}

		HpObject.transform.localScale = new Vector3( hpGaugeScaleXBefore, hpGaugeScaleYBefore, hpGaugeScaleZ );
		HpObject.transform.localPosition = orgPos;
	}

	//----------------------------------------------------

	/// <summary>複数HPのとき最終行動を行った後に死ぬ</summary>
	protected void DoDeadAfterMultiHpLastAttack()
	{
		// Awaken points are awarded only when the opposing side has an awakened unit. KILL_2x2 is
		// marked hit only if GetAwakenBonus returns that same type, and TP flags are reset both
		// before and after the point calculation. DoDead(true) runs in every case.
		if (GamePlayManager.Instance.HasAwakenUnit(UnityUtility.GetReverse(this.Stand)))
		{
			ResetTPFlags();
			//	極醒チャージ：２in２
			Awaken.ActionBonusType bonus = Awaken.ActionBonusType.KILL_2x2;
			if( Awaken.GetAwakenBonus(bonus).type == bonus )
			{
				this.awakenBonusJudge.HitThis(bonus);
			}
			this.GetAwakenPointAction( true, false, false );
			ResetTPFlags();
		}
		this.DoDead(true);
	}
	#endregion

	/// <summary>
	/// Returns true when the defender's InvAttrSet ability should apply. Add attacks from units
	/// with HasAddAttackL or HasAddAttackF bypass it, as do gravity, trap, gimmick, gun, edge-armor
	/// and buff attacks. Skill attacks and every other type get true.
	/// </summary>
	private bool isInvalidAttr(ReceiveAttackParam _prm,UnitController _atkUnit) {
		// 属性無効チェック
		if (!HasAbility(Ability.InvAttrSet)) { return false; }
		if( _atkUnit != null ){
			GameUtility.AttackType atkType = _prm.attackType;
			if (atkType == GameUtility.AttackType.AddAttack)
			{
				if (_atkUnit.HasAddAttackL || _atkUnit.HasAddAttackF)
				{
					return false;
				}
			}
		}
		switch ( _prm.attackType ) {
		case GameUtility.AttackType.Gravity:
		case GameUtility.AttackType.DefThroughTrap:
		case GameUtility.AttackType.Gimmick:
		case GameUtility.AttackType.Gun:
		{
			return false;
		}
		case GameUtility.AttackType.Skill:
		{
			break;
		}
		case GameUtility.AttackType.EdgeArmor:
		{
			return false;
		}
		case GameUtility.AttackType.Buff: {
			return false;
		}
		}
		return true;
	}

	// 防御側の無効化属性アビリティに依る攻撃側の属性
	private static readonly int[][] invAttrTbl = new int[][] {
		new int[]{ // 無属性
			72
			,71
			,70
			,69
		},
		new int[]{ // 火属性
			76
			,75
			,74
			,73
		},
		new int[]{ // 氷属性
			80
			,79
			,78
			,77
		},
		new int[]{ // 雷属性
			84
			,83
			,82
			,81
		},
		new int[]{ // 聖属性
			88
			,87
			,86
			,85
		},
	};
	/// <summary>
	/// Index i holds the rate for column i of each invAttrTbl row; the first ability found in a row
	/// decides the rate. Example: a fire attack against a defender with ability 74 but not 76 or 75
	/// gives 0.5.
	/// </summary>
	private static readonly float[] invAttrDmgRate = new float[]
	{
		0f, // 無効化
		0.2f, // 弱化
		0.5f, // 半減
		0.8f, // 微減
	};
	/// <summary>
	/// The row is chosen by the attribute's integer value, so it must lie within the table's five
	/// rows. _abId is set to -1 when nothing matches, but it is left unchanged on the early return
	/// for a null defender or Attr.None.
	/// </summary>
	static private float getAbilityInvAttrRate(UnitController _defUnit,GameUtility.Attr _atkAttr,ref int _abId) {
		if (_defUnit == null || _atkAttr == GameUtility.Attr.None) { return 1f; }

		// 攻撃側の属性別の無効化アビリティのitem1に合致する属性で判定
		int[] table = invAttrTbl[(int)_atkAttr];
		for( int i = 0; i < table.Length; i++ ){
			if( _defUnit.HasAbility(table[i]) ){
				float rate = invAttrDmgRate[i];
				_abId = table[i];
				return rate;
			}
		}
		_abId = -1;
		return 1f;
	}

	static private long calcAbilityInvAttr(UnitController _defUnit,GameUtility.Attr _atkAttr,long _dmg) {
		double val = _dmg;
		int abId = -1;
		float rate = getAbilityInvAttrRate( _defUnit,_atkAttr,ref abId );
		// A zero rate gives exactly 0. Any other rate scales the damage and is truncated by the
		// cast to long; for example 1001 damage at 0.5 gives 1001 × 50 / 100 = 500.5, which
		// becomes 500.
		if (Mathf.Approximately(rate, 0f)) {
			val = 0d;
		} else {
			val = (val * (rate * 100f))/100d;
		}
		return (long)val;
	}

	/// <summary>
	/// Does nothing when the ability object is inactive, has no UnitAbilityController, or the id is
	/// -1, which is the no-match value from getAbilityInvAttrRate.
	/// </summary>
	public void playAnimAbilityIcon(int _abId) {
		if( !abilityObj.activeSelf ){ return; }
		UnitAbilityController uac = abilityObj.GetComponent<UnitAbilityController>();
		if( uac != null ){
			if( _abId != -1 ){
				uac.SetAddScale(
					_abId
					,Color.white
					,Color.white
					,2.0f
					,false
					,true);
			}
		}
	}

	private void PopBuffIcon(BuffType type)
	{
		// Every non-null icon in buffIconArray gets StartPop with the same type; each icon
		// controller is given the type, not only a matching icon.
		if (this.buffIconArray == null)
		{
			return;
		}

		for (int idx = 0; idx < this.buffIconArray.Count; idx++)
		{
			GameObject buff = this.buffIconArray[idx];
			if (buff != null)
			{
				UnitStatusIconController unitStatus = buff.GetComponent<UnitStatusIconController>();
				if (unitStatus != null)
				{
					// アイコンポップを起動
					unitStatus.StartPop(type);
				}
			}
		}
	}

	public void PlayEffectSeal( BuffType buff )
	{
		// The buff is mapped to its seal type before the icons pop. 4.0f makes the row division
		// floating-point, so with F_ROW at 4 the scale is 1.0, or 1.8 for large units.
		BuffType sealType = GameUtility.BuffToSealType( buff );
		this.PopBuffIcon(sealType);

		GameObject sealEffect = GameFactory.Instance.CreateEffect( GameEffect.EffectSeal );

		float scale = ( UnityUtility.isLarge( this.Size ) ? 1.8f : 1.0f ) * ( 4.0f / GamePlayManager.F_ROW );
		sealEffect.transform.localScale = new Vector3( scale, scale, scale );

		this.PlayEffect( sealEffect, Vector2.zero, 0, layer2, null );
	}

	public void PlaySkillPillarLvUp( Vector3 skillPillarPos )
	{
		this.unitRoot.PlayAtkBootSe();

		// Player units use a blue tint and enemies an orange one. When the shot from the pillar
		// reaches the unit, players get the level-up effect while enemies show the AtkUp buff
		// effect instead.
		Color effectColor = UnityUtility.isPlayer( Stand ) ? new Color( 0.0f, 0.8f, 1.0f ) : new Color( 1.0f, 0.42352942f, 0.0f );

		atkDrainEff.Shoot(
			this.unitRoot.gameObject.transform
			, skillPillarPos
			, transform.localPosition
			, layer1
			, effectColor
			, effectColor
			, 12
			, SpriteEffectType.SkillPillarLvUpEff
			, () =>
			{
				if(UnityUtility.isPlayer( Stand ))
				{
					this.PlayEffect( GameFactory.Instance.CreateEffect( GameEffect.SkillPillarLvUp ), Vector2.zero, 0, UnitController.layer1, null );
				}
				else
				{
					AttachBuffEffect( BuffType.AtkUp );
				}
			} );
	}
}
