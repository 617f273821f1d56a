/*
 * Drives one slot of a multiplayer battle line, whether an ally member, a dummy or an enemy. It
 * loads that unit's animation asset and then plays code-driven tweens for entering, attacking,
 * reacting to hits, dodging, jumping, clearing and leaving. Init must run first, because it fills
 * the per-line position constants and the animAction table that Update indexes each frame. Build
 * and CreateBattleIcon start loading, and CreateBattleIconCallback moves the slot from LOADING to
 * READY and fires the stored whenEnd once. From then on, DoAction sets status and resets animTime,
 * animPhase and the action parameters; the matching Anim*Action advances them each frame and
 * finally returns to IDLING or resets the slot. Attacking controllers call DoAction on their
 * actionTarget so the target starts its own reaction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ext;

public class MpBattlerController : MonoBehaviour
{
	/// <summary>
	/// Values double as indexes into animAction, NONE at 0 through LEAVING at 18, and CanRecvYell
	/// compares them by order, so entries must not be reordered or inserted without updating both.
	/// </summary>
	public enum BattlerStatus
	{
		NONE,
		LOADING,
		FAILED,
		READY,
		ENTERING,
		IDLING,
		ATTACK,
		DAMAGED,
		STRONG_DAMAGED,
		DODGE,
		JUMP,
		KILL,
		DEAD,
		BOSS_DEAD,
		CLEAR,
		BOSS_CLEAR,
		MEMBER_ATTACK,
		MEMBER_ATTACK_DAMAGE,
		LEAVING,
		LENGTH,
	};
	
	BattlerStatus status = BattlerStatus.NONE;
	
	public BattlerStatus Status {
		get { return status; }
	}
	
	
	
	
	/// <summary>
	/// Used as the quarter-turn of a sine ease-out: sin(halfPI * t / duration) rises from 0 to 1
	/// and slows near the end.
	/// </summary>
	public const float halfPI = Mathf.PI / 2.0f;
	/// <summary>
	/// Period in seconds of the loading icon's alpha pulse.
	/// </summary>
	const float LOADING_ICON_BLINK_TIME = 1f;
	
	
	// ユーザーID
	int uid = 0;
	public int Uid {
		get { return uid; }
	}
	/// <summary>
	/// The uid encodes the slot kind: 0 empty, -1 dummy, -2 enemy and any positive value a real
	/// user. IsEnemy here reads the uid and is separate from the isEnemy field, which records the
	/// side of the screen.
	/// </summary>
	public bool IsEmpty {
		get { return uid == 0; }
	}
	public bool IsDummy {
		get { return uid == -1; }
	}
	public bool IsEnemy {
		get { return uid == -2; }
	}
	public bool IsBattler {
		get { return uid > 0; }
	}
	
	
	// 退室: キャラ退場が完了しているかどうか
	bool leaveFlag = false;
	public bool LeaveFlag {
		get { return leaveFlag; }
		set { leaveFlag = value; }
	}
	
	
	// 表示関連
	GameMainController gameMain;
	int lineIndex;
	bool isEnemy;
	/// <summary>
	/// One-shot completion callback called with (lineIndex, isEnemy). Build and several DoAction
	/// cases replace it, and CreateBattleIconCallback clears it after use.
	/// </summary>
	Action<int, bool> whenEnd; // 引数(待機位置ライン番号, 敵側かどうか)
	
	// アニメーションアクション
	Action<float>[] animAction;
	
	// アニメ関連
	int mid = 0;
	/// <summary>
	/// aid is the asset id whose animation is loaded, and mid is the master unit id used for facing
	/// and Equals; 0 means none.
	/// </summary>
	int aid = 0;
	AnimationController animCtrl = null;
	
	public int Mid {
		get { return mid; }
	}
	public int Aid {
		get { return aid; }
	}
	
	
	
	// 基本位置関連
	float baseScale;
	public float BaseScale {
		get { return baseScale; }
	}
	/// <summary>
	/// Idle position on the line. Tweens offset from it and return to it.
	/// </summary>
	Vector3 basePos;
	public Vector3 BasePos {
		get { return basePos; }
	}
	
	
	
	// 待機クルクルアイコン（※GameLoadingとは別物）
	[SerializeField] tk2dSprite loadingIcon;
	
	// アニメ制御用
	float outPosX;
	/// <summary>
	/// outPosX is the off-screen X on this side, and attackPosX is the forward step of an attack,
	/// signed toward the opposing side.
	/// </summary>
	float attackPosX;
	bool isPause = false;
	float animTime;
	/// <summary>
	/// Sub-step index of multi-phase animations, always reset to 0 by DoAction for those statuses.
	/// </summary>
	int animPhase;
	MpBattlerController actionTarget;
	/// <summary>
	/// Its meaning depends on status: the hit attribute for damage (set to -1 once effects are
	/// spawned), the start X for CLEAR, and a 0/1 hit-done flag for BOSS_CLEAR.
	/// </summary>
	int actionPrm1;
	GameObject movingAtkObject;
	
	/// <summary>
	/// Stops Update from advancing anything and freezes particles. The animation playback is left
	/// alone for the battler whose uid equals skipUid; with the default 0 only an empty slot is
	/// skipped. Sweat and damage particles are paused or resumed regardless of skipUid.
	/// </summary>
	public void Pause(bool pause, int skipUid = 0)
	{
		isPause = pause;
		
		if (animCtrl != null && animCtrl.gameObject.activeSelf && skipUid != Uid)
		{
			if (isPause)
			{
				animCtrl.Stop();
			}
			else
			{
				animCtrl.Play();
			}
		}
		
		if (effSweatObj != null)
		{
			if (isPause)
			{
				UnityUtility.PauseParticles(effSweatObj);
			}
			else
			{
				UnityUtility.PlayParticles(effSweatObj);
			}
		}
		// Drops tracked effects that are no longer children of this battler, so only effects still
		// attached here are paused or resumed.
		ClearStoppedDamageEffects();
		for (int i = 0; i < damageEffects.Count; ++i)
		{
			if (isPause)
			{
				UnityUtility.PauseParticles(damageEffects[i]);
			}
			else
			{
				UnityUtility.PlayParticles(damageEffects[i]);
			}
		}
	}
	
	void ClearStoppedDamageEffects()
	{
		// Compares transform instance ids, so an effect counts as owned only while its direct
		// parent is this battler's transform.
		int selfId = gameObject.transform.GetInstanceID();
		for (int i = damageEffects.Count - 1; i >= 0; --i)
		{
			if (damageEffects[i].transform.parent.GetInstanceID() != selfId)
			{
				damageEffects.RemoveAt(i);
			}
		}
	}
	
	public MpBattlerController ActionTarget {
		get { return actionTarget; }
	}
	
	[SerializeField] UIShadowTextController username;
	public string Username {
		// With no label bound it returns a fixed placeholder. The setter ignores null or empty
		// text, so the label keeps its previous name.
		get { return username != null ? username.Text : "ルームメンバー"; }
		set
		{
			if (username != null && (value != null && value.Length > 0))
			{
				username.Text = value;
			}
		}
	}
	public void UpdateUserName()
	{
		// Only real users (uid > 0) get a name; empty, dummy and enemy slots get empty text.
		username.Text = IsBattler ? MpUtility.GetUserName(Uid) : string.Empty;
	}
	/// <summary>
	/// 怒りSTクリスタル出現可能か
	/// </summary>
	public bool CanRecvYell
	{
		// Relies on enum order: true from IDLING through MEMBER_ATTACK_DAMAGE, false while not yet
		// entered or while leaving.
		get { return BattlerStatus.ENTERING < status && status < BattlerStatus.LEAVING; }
	}
	public bool Equals(MpBattlersModel model)
	{
		// Matches on uid and the model's lMid. A null model would throw on member access.
		return uid == model.uid && mid == model.lMid;
	}
	
	
	
	// 汗エフェクト
	enum SweatType
	{
		NONE,
		SOME,	// 汗
		ALOT,	// 冷や汗
	}
	
	GameObject effSweatObj;
	SweatType sweatType = SweatType.NONE;
	
	/// <summary>
	/// Capacity 3 matches the most hit effects one damage reaction spawns, which is three for
	/// strong damage or death.
	/// </summary>
	List<GameObject> damageEffects = new List<GameObject>(3);
	
	void CreateSweatEffect(SweatType type)
	{
		// Any current sweat effect is removed first, so at most one exists.
		DestroySweatEffect();
		
		GameEffect effEnum = (type == SweatType.SOME) ?
			GameEffect.SweatSome : GameEffect.SweatAlot;
		
		// Without a factory nothing is created. An effect lacking an EffectController is thrown
		// away, leaving effSweatObj null.
		if (!GameFactory.IsNullInstance)
		{
	    	effSweatObj = GameFactory.Instance.CreateEffect(effEnum);
	        if (effSweatObj != null)
	        {
	            EffectController eff = effSweatObj.GetComponent<EffectController>();
	            
	            if (eff != null)
	            {
		            effSweatObj.transform.SetParent(this.gameObject.transform);
				    effSweatObj.transform.localPosition = new Vector3(-15f, 40f, -10f);
		            eff.Play();
		        }
		        else
		        {
		           	DestroySweatEffect();
		        }
	        }
		}
	}
	
	void DestroySweatEffect()
	{
		if (effSweatObj != null)
		{
			if (!GameFactory.IsNullInstance)
			{
				GameFactory.Instance.DestroyEffect(effSweatObj);
			}
			else
			{
				Destroy(effSweatObj);
			}
			effSweatObj = null;
		}
	}
	
	/// <summary>
	/// hp percentage to tier: 34–66 gives SOME and 1–33 gives ALOT, so 50 becomes SOME and 20
	/// becomes ALOT. 0 or less and 67 or more give NONE.
	/// </summary>
	SweatType GetSweatType(int hpVer)
	{
		if (34 <= hpVer && hpVer <= 66)
		{
			return SweatType.SOME;
		}
		if (0 < hpVer && hpVer <= 33)
		{
			return SweatType.ALOT;
		}
		return SweatType.NONE;
	}
	
	public void SetSweatEffect(int hpVer)
	{
		// The effect is rebuilt only when the tier changes, so calls with 50 and then 60 keep the
		// same particles. Dropping to NONE destroys them.
		SweatType newType = GetSweatType(hpVer);
		if (newType == SweatType.NONE)
		{
			DestroySweatEffect();
		}
		else if (newType != sweatType)
		{
			CreateSweatEffect(newType);
		}
		sweatType = newType;
	}
	
	public void UpdateSwearEffect()
	{
		// Reads the member's current hp_per. Nothing happens when the manager has no member model
		// for this uid.
		MpRtMemberModel model = MpManager.Instance.GetMpUser(uid);
		if (model != null)
		{
			SetSweatEffect(model.hp_per);
		}
	}
	
	
	/// <summary>初期化</summary>
	/// <param name='_gameMain'>バトルメイン</param>
	/// <param name='_lineIndex'>待機位置(0がHUMAN)</param>
	/// <param name='_isEnemy'>敵側かどうか</param>
	/// <param name='_isFortress'>拠点マルチ</param>
	public void Init(
		GameMainController _gameMain,
		int _lineIndex,
		bool _isEnemy,
		bool _isFortress)
	{
		// Stores the references and side, then fills the line constants before the username depth
		// is adjusted from basePos.
		gameMain = _gameMain;
		
		lineIndex = _lineIndex;
		isEnemy = _isEnemy;
		
		
		InitParameters(lineIndex, isEnemy, _isFortress);
		
		
		// コンポーネント取得
		tk2dTextMesh[] texts = GetComponentsInChildren<tk2dTextMesh>(true);
		if (texts != null)
		{
			for (int i = 0; i < texts.Length; ++i)
			{
				tk2dTextMesh text = texts[i];
				if (text.name == "Text")
				{
					if (_lineIndex == 0)
					{
						text.textureGradientX = 1;
						text.textureGradientY = 0;
					}
					else if (_lineIndex == 1)
					{
						text.textureGradientX = 4;
						text.textureGradientY = 3;
					}
					else
					{
						text.textureGradientX = 5;
						text.textureGradientY = 2;
					}
					break;
				}
			}
		}
		
		// The name label stays hidden until the unit finishes loading; the animAction table
		// assigned next is indexed by (int)status in UpdateAnimation.
		username.gameObject.SetActive(false);
		
		
		
		// アニメアクション
		animAction = new Action<float>[]
		{
			null,
			null,
			null,
			null,
			AnimEnteringAction,
			null,
			AnimAttackAction,
			AnimDamagedAction,
			AnimDamagedAction,
			AnimDodgeAction,
			AnimJumpAction,
			AnimAttackAction,
			AnimDamagedAction,
			AnimBossDeadAction,
			AnimClearAction,
			AnimBossClearAction,
			AnimMemberAttackAction,
			AnimMemberAttackDamageAction,
			AnimLeavingAction,
		};
	}
	
	void InitParameters(int _lineIndex, bool _isEnemy, bool _isFortress)
	{
		// 基本スケール
		if (_lineIndex == 0)
		{
			if (_isFortress && _isEnemy)
			{
				baseScale = 0.9f;
				basePos = new Vector3(-180, 420, 301);
				outPosX = -1000;
				attackPosX = 45;
			}
			else
			{
				baseScale = 0.7f;
				basePos = new Vector3(260 * (_isEnemy ? -1 : 1), 380, 200);
				outPosX = 600 * (_isEnemy ? -1 : 1);
				attackPosX = 30 * (_isEnemy ? 1 : -1);
			}
		}
		else if (_lineIndex == 1)
		{
			baseScale = 0.65f;
			basePos = new Vector3(180 * (_isEnemy ? -1 : 1), 400, 300);
			outPosX = 500 * (_isEnemy ? -1 : 1);
			attackPosX = 30 * (_isEnemy ? 1 : -1);
		}
		else
		{
			baseScale = 0.6f;
			basePos = new Vector3(100 * (_isEnemy ? -1 : 1), 420, 400);
			outPosX = 400 * (_isEnemy ? -1 : 1);
			attackPosX = 30 * (_isEnemy ? 1 : -1);
		}
		
		Vector3 lPos = username.transform.localPosition;
		float username_z = 10f - this.basePos.z;
		username.transform.localPosition = new Vector3(lPos.x, lPos.y, username_z);
	}
	
	void OnDestroy()
	{
		// Forces a real Destroy of the animation object instead of returning it to the unit
		// factory.
		Dispose(true);
	}
	
	
	
	void Update()
	{
		// While paused, timers do not advance, so an animation continues from the same point after
		// resuming.
		if (isPause)
		{
			return;
		}
		
		float deltaTime = Time.deltaTime;
		
		
		
		UpdateAnimation(deltaTime);
		
		UpdateLoadingIconBlink(deltaTime);
		
		
		
		ClearStoppedDamageEffects();
	}
	
	
	
	// アニメーション
	void UpdateAnimation(float deltaTime)
	{
		// Statuses with a null entry (NONE, LOADING, FAILED, READY, IDLING) do nothing per frame.
		Action<float> action = animAction[(int)status];
		ActionUtility.SafeInvoke<float>(action, deltaTime);
	}
	
	// 待機クルクルアイコン
	void UpdateLoadingIconBlink(float deltaTime)
	{
		if (loadingIcon == null || !loadingIcon.gameObject.activeSelf)
		{
			return;
		}
		
		// Phase in 0..1 over one second of Time.time. The alpha then swings between 1 (phase 0)
		// and 0.5 (phase 0.5).
		float blink = (Time.time % LOADING_ICON_BLINK_TIME) / LOADING_ICON_BLINK_TIME;
		float alpha = Mathf.Cos(2 * Mathf.PI * blink) * 0.25f + 0.75f;
		
		loadingIcon.color = new Color(1f, 1f, 1f, alpha);
	}
	
	
	
	// 登場アニメ
	
	void AnimEnteringAction(float deltaTime)
	{
		// Eases from outPosX to basePos.x over 0.5 s. For a front ally at 0.25 s, sin(π/4)≈0.707
		// gives x≈600-340*0.707≈360. It ends in IDLING without calling whenEnd.
		animTime += deltaTime;
		if (animTime < 0.5f)
		{
			float sin = Mathf.Sin(halfPI * animTime / 0.5f);
			Vector3 pos = new Vector3(Mathf.Lerp(outPosX, basePos.x, sin), basePos.y, basePos.z);
			
			SetRootPos(pos);
		}
		else
		{
			SetRootPos(basePos);
			
			status = BattlerStatus.IDLING;
		}
	}
	
	
	
	// アウトアニメ
	
	void AnimLeavingAction(float deltaTime)
	{
		// The reverse of entering. At the end the animation is hidden and Reset clears the slot to
		// NONE. whenEnd is invoked after Reset, which does not clear it.
		animTime += deltaTime;
		if (animTime < 0.5f)
		{
			float sin = Mathf.Sin(halfPI * animTime / 0.5f);
			Vector3 pos = new Vector3(Mathf.Lerp(basePos.x, outPosX, sin), basePos.y, basePos.z);
			
			SetRootPos(pos);
		}
		else
		{
			SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
			
			SetUnitAnimationActive(false);
			Reset();
			
			ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, isEnemy);
		}
	}
	
	
	
	/// <summary>
	/// 攻撃アニメ
	/// animPhase:0~2 0.攻撃（前移動＆敵被ダメ）1.待機 2.攻撃（後移動）
	/// </summary>
	void AnimAttackAction(float deltaTime)
	{
		// Phase 0 is a 0.2 s hop from 0 to attackPosX with a 30-unit arc that peaks at ratio 0.5.
		// At its end the target reacts, but only if it is IDLING, so a busy target is not hit
		// twice.
		if (animPhase == 0)
		{
			animTime += deltaTime;
			if (animTime < 0.2f)
			{
				float ratio = animTime / 0.2f;
				float distX = Mathf.Lerp(0, attackPosX, ratio);
				float distY = Mathf.Sin(Mathf.PI * ratio) * 30f;
				Vector3 pos = new Vector3(basePos.x + distX, basePos.y + distY, basePos.z);
				
				SetRootPos(pos);
			}
			else
			{
				SetRootPos(new Vector3(basePos.x + attackPosX, basePos.y, basePos.z));
				
				animPhase = 1;
				animTime = 0;
				
				if (actionTarget != null && actionTarget.Status == BattlerStatus.IDLING)
				{
					// 属性取得
					int anotherAttr = 0;
					// The attribute comes from the normal unit master, then the large unit master,
					// and is 0 if neither has aid.
					UnitMasterModel model = MasterManager.Instance.GetUnit(aid);
					if (model == null)
					{
						model = MasterManager.Instance.GetLargeUnit(aid);
					}
					if (model != null)
					{
						anotherAttr = (Int32)(model.attr);
					}
					
					// ダメージ（ダメージ / クリティカル / 回避）
					BattlerStatus battler = BattlerStatus.DAMAGED;
					// KILL always kills. Otherwise a 15% dodge roll is followed by a 15% critical
					// roll, giving 15% dodge, 12.75% critical (0.85×0.15) and 72.25% normal. Debug
					// settings can replace either percentage.
					if (status == BattlerStatus.KILL)
					{
						battler = BattlerStatus.DEAD;
					}
					else
					{
						int rnd = UnityEngine.Random.Range(0, 100);
						int whiff = 15;
						
						if (DebugManager.Instance.IsDecisionActive(
							DebugManager.GamePart.Dodge,
							isEnemy ? GameUtility.UnitStand.Enemy : GameUtility.UnitStand.Player))
						{
							whiff = DebugManager.Instance.GetGamePartValue(
								DebugManager.GamePart.Dodge,
								isEnemy ? GameUtility.UnitStand.Enemy : GameUtility.UnitStand.Player);
						}
						if (rnd < whiff)
						{
							battler = BattlerStatus.DODGE;
						}
						else
						{
							rnd = UnityEngine.Random.Range(0, 100);
							int critical = 15;
							
							if (DebugManager.Instance.IsDecisionActive(
								DebugManager.GamePart.Critical,
								isEnemy ? GameUtility.UnitStand.Enemy : GameUtility.UnitStand.Player))
							{
								critical = DebugManager.Instance.GetGamePartValue(
									DebugManager.GamePart.Critical,
									isEnemy ? GameUtility.UnitStand.Enemy : GameUtility.UnitStand.Player);
							}
							if (rnd < critical)
							{
								battler = BattlerStatus.STRONG_DAMAGED;
							}
						}
					}
					
					// Only starts the target's own reaction; the attacker keeps running its phases
					// independently.
					actionTarget.DoAction(battler, null, anotherAttr);
				}
			}
		}
		else if (animPhase == 1)
		{
			// Phase 1 holds at the forward position for 0.5 s.
			animTime += deltaTime;
			if (animTime >= 0.5f)
			{
				animPhase = 2;
				animTime = 0;
			}
		}
		else if (animPhase == 2)
		{
			animTime += deltaTime;
			
			if (animTime < 0.2f)
			{
				float ratio = animTime / 0.2f;
				float distX = Mathf.Lerp(attackPosX, 0, ratio);
				float distY = Mathf.Sin(Mathf.PI * ratio) * 30f;
				Vector3 pos = new Vector3(basePos.x + distX, basePos.y + distY, basePos.z);
				
				SetRootPos(pos);
			}
			else
			{
				SetRootPos(basePos);
				
				// On KILL the target slot is cleared and this battler chains into four victory
				// jumps with the same whenEnd, so the callback fires after the jumps instead of
				// now.
				if (status == BattlerStatus.KILL)
				{
					// 撃破演出
					if (actionTarget != null && !actionTarget.IsEmpty)
					{
						actionTarget.Reset();
					}
					DoAction(BattlerStatus.JUMP, null, 0, whenEnd);
				}
				else
				{
					status = BattlerStatus.IDLING;
					
					ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, isEnemy);
				}
			}
		}
	}
	

	
	// 被弾エフェクト

	IEnumerator CreateDamageEffectWithDelay(GameUtility.Attr attr, float offsetX, float offsetY, float delayTime)
	{
		// Scaled-time delay, so the staggered hits follow the game speed. Each effect is parented
		// here and tracked in damageEffects, which lets Pause and pruning reach it.
		yield return new WaitForSeconds(delayTime);
		
        if (!GameFactory.IsNullInstance)
        {
            GameObject effHitType = GameFactory.Instance.CreateAtkBgEffect(attr);
            if (effHitType != null)
            {
                EffectController eff = effHitType.GetComponent<EffectController>();
                if (eff != null)
                {
                    effHitType.transform.SetParent(this.gameObject.transform);
				    effHitType.transform.localPosition = new Vector3(offsetX, offsetY, -50f);

				    effHitType.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
                    eff.Play();
                    
                    damageEffects.Add(effHitType);
                }
                else
                {
                    GameFactory.Instance.DestroyEffect(effHitType);
                }
            }
        }
	}
	
	void AnimDamagedAction(float deltaTime)
	{
		// 振動
		if (animPhase == 0)
		{
			animTime += deltaTime;
			if (animTime < 0.5f)
			{	
				float maxVib = 20;
				// 強ダメージ時は振動を大きく
				if (status == BattlerStatus.STRONG_DAMAGED || status == BattlerStatus.DEAD)
				{
					maxVib *= 2;
				}
				float vibX = UnityEngine.Random.Range(0, maxVib);
				float vibY = UnityEngine.Random.Range(0, maxVib);
				
				SetUnitAnimPos(new Vector3(vibX, vibY, 0));
				
				// Effects spawn only on the first frame, and -1 marks them as done. An attribute
				// of 0 still spawns effects, since only -1 suppresses them.
				if (actionPrm1 != -1)
				{
					// Strong damage and death spawn three hits delayed 0, 0.1 and 0.2 s; a normal
					// hit spawns one.
					int effectCount = (status == BattlerStatus.STRONG_DAMAGED || status == BattlerStatus.DEAD) ? 3 : 1;
					for (int i = 0; i < effectCount; ++i)
					{
						float offsetX = UnityEngine.Random.Range(0f, 20f);
						float offsetY = UnityEngine.Random.Range(0f, 20f);
						
						StartCoroutine(CreateDamageEffectWithDelay((GameUtility.Attr)actionPrm1, offsetX, offsetY, i * 0.1f));
					}
					actionPrm1 = -1;
				}
			}
			else
			{
				SetUnitAnimPos(Vector3.zero);
				
				// Death continues to the fade phase. Other hits return to IDLING without calling
				// whenEnd.
				if (status == BattlerStatus.DEAD)
				{
					animTime = 0;
					animPhase++;
				}
				else
				{
					status = BattlerStatus.IDLING;
				}
			}
		}
		else
		{
			animTime += deltaTime;
			// Fades out over 0.6 s (alpha 0.5 at 0.3 s), then restores the color, moves off-screen
			// and clears the slot.
			float ratio = animTime / 0.6f;
			if (ratio < 1)
			{
				float a = 1 - ratio;
				SetColor(new Color(1, 1, 1, a));
			}
			else
			{
				SetColor(Color.white);
				SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
				Reset();
			}
		}
	}
	
	
	
	// ボス撃破演出
	void AnimBossDeadAction(float deltaTime)
	{
		animTime += deltaTime;
		// A 2 s fade with a ±10 horizontal shake, cos(animTime*30)*10, around the base, followed
		// by a slot reset.
		float ratio = animTime / 2f;
		if (ratio < 1)
		{
			float a = 1 - ratio;
			SetColor(new Color(1, 1, 1, a));
			
			
			float speed = 30;
			float distX = Mathf.Cos(animTime * speed) * 10f;
			
			SetRootPos(new Vector3(basePos.x + distX, basePos.y, basePos.z));
		}
		else
		{
			SetColor(Color.white);
			SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
			Reset();
		}
	}
	
	
	
	// 回避アニメ
	void AnimDodgeAction(float deltaTime)
	{
		animTime += deltaTime;
		if (animTime < 0.2f)
		{
			// A half-sine sidestep of up to 50 units at 0.1 s that returns by 0.2 s. Allies move
			// toward +x and enemies toward -x.
			float deg = 180 * animTime / 0.2f;
			float rad = deg * Mathf.Deg2Rad;
			float distX = Mathf.Sin(rad) * 50f;
			if (isEnemy)
			{
				distX = -distX;
			}
			
			SetRootPos(basePos + new Vector3(distX, 0, 0));
		}
		else
		{
			SetRootPos(basePos);
			status = BattlerStatus.IDLING;
		}
	}
	
	
	
	// ジャンプアニメ
	void AnimJumpAction(float deltaTime)
	{
		// A 0.3 s wait, then four 0.3 s hops 30 units high in phases 1–4, then IDLING and whenEnd
		// at phase 5, about 1.5 s in all.
		if (animPhase == 0)
		{
			animTime += deltaTime;
			if (animTime >= 0.3f)
			{
				animPhase++;
				animTime = 0;
			}
		}
		else if (1 <= animPhase && animPhase <= 4)
		{
			animTime += deltaTime;
			if (animTime < 0.3f)
			{
				float ratio = animTime / 0.3f;
				float distY = Mathf.Sin(Mathf.PI * ratio) * 30f;
				Vector3 pos = new Vector3(basePos.x, basePos.y + distY, basePos.z);
				
				SetRootPos(pos);
			}
			else
			{
				SetRootPos(basePos);
				animPhase++;
				animTime = 0;
			}
		}
		else
		{
			status = BattlerStatus.IDLING;
			
			ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, isEnemy);
		}
	}
	
	
	
	// クリア演出アニメ

	void AnimClearAction(float deltaTime)
	{
		animTime += deltaTime;
		if (animTime < 0.5f)
		{
			float sin = Mathf.Sin(halfPI * animTime / 0.5f);
			// Runs from actionPrm1 to the opposite side's off-screen X (-outPosX). For a front
			// ally that is 260 to -600.
			Vector3 pos = new Vector3(Mathf.Lerp(actionPrm1, -outPosX, sin), basePos.y, basePos.z);
			
			SetRootPos(pos);
		}
		else
		{
			// Snaps to this side's off-screen X and resets. whenEnd always receives false as the
			// side flag.
			SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
			Reset();
			
			ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, false);
		}
	}
	
	void AnimBossClearAction(float deltaTime)
	{
		// Phase 0 lasts one frame and spawns the dash sprite at 1.3×baseScale; a missing sprite
		// component discards it.
		if (animPhase == 0)
		{
			DestroyMovingAttackEffect();
			
			if (!GameFactory.IsNullInstance)
			{
				movingAtkObject = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.MovingAttack);
			    if (movingAtkObject != null)
			    {
			        tk2dCustomSprite spr = movingAtkObject.GetComponent<tk2dCustomSprite>();
			        if (spr != null)
			        {
				        movingAtkObject.transform.parent = this.gameObject.transform;
		        		movingAtkObject.transform.localPosition = new Vector3(0, 0, -50f);
		        		movingAtkObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				        movingAtkObject.SetActive(true);
				        
				        float mag = 1.3f * baseScale;
						spr.scale = new Vector3(mag, mag, mag);
					}
					else
					{
						DestroyMovingAttackEffect();	
					}
			    }
			}
		    
		    animPhase++;
		}
		else if (animPhase == 1)
		{
			animTime += deltaTime;
			if (animTime < 0.5f)
			{
				float ratio = animTime / 0.5f;
				float sin = Mathf.Sin(halfPI * ratio);
				
				// HUMANがいない場合を考慮
				float stopPos = actionTarget != null ? actionTarget.transform.localPosition.x : -180f;
				float endPos = stopPos - 80;
				Vector3 pos = new Vector3(Mathf.Lerp(basePos.x, endPos, sin), basePos.y, basePos.z);
				
				SetRootPos(pos);
				
				if (movingAtkObject != null)
				{
					// 上下に伸縮
					float mag = UnityEngine.Random.Range(0.85f, 1.15f);
					movingAtkObject.transform.localScale = new Vector3(1f, mag, 1f);
				}
				
				// ダメージ処理
				if (actionPrm1 == 0 && actionTarget != null && actionTarget.Status == BattlerStatus.IDLING)
				{
					if (pos.x <= stopPos)
					{
						// 属性取得
						int anotherAttr = 0;
						UnitMasterModel model = MasterManager.Instance.GetUnit(aid);
						if (model == null)
						{
							model = MasterManager.Instance.GetLargeUnit(aid);
						}
						if (model != null)
						{
							anotherAttr = (Int32)(model.attr);
						}
						
						actionTarget.DoAction(BattlerStatus.STRONG_DAMAGED, null, anotherAttr);
						actionPrm1 = 1;
					}
				}
			}
			else
			{
				float stopPos = actionTarget != null ? actionTarget.transform.localPosition.x : -180f;
				float endPos = stopPos - 80;
				SetRootPos(new Vector3(endPos, basePos.y, basePos.z));
				DestroyMovingAttackEffect();
				// Phase 2 has no branch, so the battler stays parked at endPos with status
				// BOSS_CLEAR until another DoAction or Reset.
				animPhase = 2;
				
				ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, false);
			}
		}
	}
	
	
	// 味方攻撃アニメ
	
	void AnimMemberAttackAction(float deltaTime)
	{
		// Moves onto the target in 0.3 s just in front of it, hides for 1 s, reappears and returns
		// in 0.3 s, then goes to IDLING and calls whenEnd. actionTarget must be set, because every
		// phase reads it without a check.
		if (animPhase == 0)
		{
			animTime += deltaTime;
			if (animTime < 0.3f)
			{
				float ratio = animTime / 0.3f;
				Vector3 dist = actionTarget.transform.localPosition;
				float moveX = Mathf.Lerp(basePos.x, dist.x, ratio);
				float moveY = Mathf.Lerp(basePos.y, dist.y, ratio);
				Vector3 pos = new Vector3(moveX, moveY, dist.z - 1f);
				
				SetRootPos(pos);
			}
			else
			{
				Vector3 distPos = actionTarget.transform.localPosition;
				Vector3 pos = new Vector3(distPos.x, distPos.y, basePos.z - 1f);
				SetRootPos(pos);
				Hide();
				
				animPhase = 1;
				animTime = 0;
				
				// The target reacts only if idle; the attacker still finishes its own round trip.
				if (actionTarget.Status == BattlerStatus.IDLING)
				{
					actionTarget.DoAction(BattlerStatus.MEMBER_ATTACK_DAMAGE);
				}
			}
		}
		else if (animPhase == 1)
		{
			animTime += deltaTime;
			if (animTime >= 1f)
			{
				animPhase = 2;
				animTime = 0;
				
				Show();
			}
		}
		else if (animPhase == 2)
		{
			animTime += deltaTime;
			if (animTime < 0.3f)
			{
				float ratio = animTime / 0.3f;
				Vector3 dist = actionTarget.transform.localPosition;
				float moveX = Mathf.Lerp(dist.x, basePos.x, ratio);
				float moveY = Mathf.Lerp(dist.y, basePos.y, ratio);
				Vector3 pos = new Vector3(moveX, moveY, dist.z - 1f);
				
				SetRootPos(pos);
			}
			else
			{
				SetRootPos(basePos);
				
				status = BattlerStatus.IDLING;
				
				ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, isEnemy);
			}
		}
	}
	
	
	void AnimMemberAttackDamageAction(float deltaTime)
	{
		// Phase 0 lasts one frame and plays the hit effect and sound. Phase 1 then shakes for 2 s
		// and returns to IDLING without a callback.
		if (animPhase == 0)
		{
			GameObject eff = EffectController.GetOneTimeEffect("eff_matk01");
			eff.transform.SetParent(this.gameObject.transform);
			eff.transform.localPosition = new Vector3(0, 0, -50f);
			eff.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			
			SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.Bokosuka));
			
			animPhase++;
		}
		else
		{
			animTime += deltaTime;
			if (animTime < 2f)
			{
				float maxVib = 20;
				float vibX = UnityEngine.Random.Range(0, maxVib);
				float vibY = UnityEngine.Random.Range(0, maxVib);
				
				SetUnitAnimPos(new Vector3(vibX, vibY, 0));
			}
			else
			{
				SetUnitAnimPos(Vector3.zero);
				
				status = BattlerStatus.IDLING;
			}
		}
	}
	
	
	
	// #その他
	
	/// <summary>リセット</summary>
	public void Reset()
	{
		// A soft dispose: the animation object is returned to the unit factory where possible.
		Dispose(false);
	}
	
	void ResetUnitAnimation(bool forceDestroy)
	{
		aid = 0;
		
		DestroyUnitAnimation(forceDestroy);
	}
	
	void DestroyMovingAttackEffect()
	{
		if (movingAtkObject != null)
		{
			if (!GameFactory.IsNullInstance)
			{
				GameFactory.Instance.DestroySpriteEffect(movingAtkObject, SpriteEffectType.MovingAttack);
			}
			else
			{
				Destroy(movingAtkObject);
			}
			movingAtkObject = null;
		}
	}
	
	void Dispose(bool forceDestroy)
	{
		// Back to NONE and uid 0, so Build accepts a new member and pending load retries stop
		// through IsSkipLoadUnit. whenEnd, actionTarget and animPhase are left as they were.
		status = BattlerStatus.NONE;
		uid = 0;
		mid = 0;
		
		sweatType = SweatType.NONE;
		DestroySweatEffect();
		
		username.gameObject.SetActive(false);
		
		DestroyMovingAttackEffect();
		
		ResetUnitAnimation(forceDestroy);
		
		SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
	}
	
	public void Build(int _uid, int _mid, int _aid, Action<int, bool> _whenBuildEnd)
	{
		// Any slot not in NONE or FAILED reports completion at once and changes nothing.
		if (status != BattlerStatus.NONE && status != BattlerStatus.FAILED)
		{
			ActionUtility.SafeInvoke<int, bool>(_whenBuildEnd, lineIndex, isEnemy);
			return;
		}
		
		// Any zero id marks the slot FAILED, and it still reports completion so the caller is not
		// left waiting.
		if (_uid == 0 || _mid == 0 || _aid == 0)
		{
			status = BattlerStatus.FAILED;
			ActionUtility.SafeInvoke<int, bool>(_whenBuildEnd, lineIndex, isEnemy);
			return;
		}
		
		uid = _uid;
		mid = _mid;
		
		whenEnd = _whenBuildEnd;
		
		CreateBattleIcon(_aid);
	}
	
	/// <summary>
	/// Starts loading and schedules a forced callback after 5 s of scaled time. Whichever call
	/// comes first with status LOADING moves the slot to READY. Later calls are ignored by the
	/// status check, or by the animCtrl check inside CreateUnitAnimation.
	/// </summary>
	public void CreateBattleIcon(int _aid)
	{
		DestroyUnitAnimation();
		
		aid = _aid;
		
		status = BattlerStatus.LOADING;
		
		LoadUnitAssetBundle(aid, CreateBattleIconCallback);
		Invoke("ForceLoadUnitAssetBundleCallback", 5.0f);
	}
	
	// 読み込みをスキップするかどうか. (ロード中の撃破などに対応するために必須)
	bool IsSkipLoadUnit
	{
		get
		{
	        // These statuses mean the slot was cleared or is on its way out, so late asset
	        // arrivals must not build an animation.
	        return (status == BattlerStatus.LEAVING ||
					status == BattlerStatus.NONE ||
	        		status == BattlerStatus.DEAD ||
	        		status == BattlerStatus.CLEAR ||
	        		status == BattlerStatus.BOSS_CLEAR);
		}
	}
	
	// アセットバンドル事前準備完了待ち
	IEnumerator LoadUnitAssetBundleWithDelay(int id, float waitTime, Action<int> callBack)
	{
		// Waits until the loader is idle and waitTime has passed in real time: dividing by
		// timeScale converts scaled delta, so at timeScale 2 a frame delta of 0.032 counts 0.016.
		// A timeScale of 0 freezes the countdown.
		while (WWWManager.Instance.IsLoading || waitTime >= 0f)
		{
			yield return null;
			
			if (Time.timeScale > 0f && waitTime >= 0f)
			{
				waitTime -= Time.deltaTime / Time.timeScale;
			}
		}
		
		// Drops the retry if the slot was cleared or switched to another asset meanwhile.
		if (IsSkipLoadUnit || id != aid)
		{
			yield break;
		}
		
		LoadUnitAssetBundle(id, callBack);
	}
	
	public void ReloadUnitAssetBundle()
	{
		// Retries only while still loading without an animation.
		if (status == BattlerStatus.LOADING && animCtrl == null)
		{
			gameMain.AbHelper.LoadUnitAssetBundleByAssetId(aid, aid, CreateBattleIconCallback, true);
		}
	}
	
	void LoadUnitAssetBundle(int id, Action<int> callBack)
	{
		gameMain.AbHelper.LoadUnitAssetBundleByAssetId(id, id, callBack, true);
	}

	public void ForceLoadUnitAssetBundleCallback()
	{
		CreateBattleIconCallback(aid);
	}
	
	void CreateBattleIconCallback(int id)
	{
		if (GamePlayManager.Instance.IsBattlerLoadCanceled)
		{
			return;
		}
		
		CreateUnitAnimation(id);
		
		// The id check discards callbacks for an asset that was replaced while loading.
		if (status == BattlerStatus.LOADING && id == aid)
		{
			// When the callback is forced before the asset exists, the slot still becomes READY
			// and shows the loading icon until a retry builds the animation.
			DoAction(BattlerStatus.READY);
			
			SetColor(Color.white);
			
			UpdateUserName();
			username.gameObject.SetActive(IsBattler);
			
			UpdateSwearEffect();
			
			ActionUtility.SafeInvoke<int, bool>(whenEnd, lineIndex, isEnemy);
			whenEnd = null;
		}
	}
	
	public void CreateUnitAnimation(int id)
	{
		// Also used as the retry callback, so the same guards protect late arrivals.
		if (IsSkipLoadUnit || id != aid || animCtrl != null)
		{
			return;
		}
		
		if (IsEnemy && UnitUtility.IsLargeUnit(id))
		{
			// Large enemy units shrink to 0.5 before creation. This stays in baseScale for later
			// effect scaling until Init runs again.
			baseScale = 0.5f;
		}
		
		GameObject unitAnimPrefab = UnitFactory.Instance.CreateUnitAnimByAssetId(id, true, this.gameObject, baseScale);
		if (unitAnimPrefab != null)
		{
			animCtrl = unitAnimPrefab.GetComponent<AnimationController>();
			if (animCtrl != null)
			{
				GameUtility.ChangeLayersRecursively(unitAnimPrefab, "Game");
				
				// ユニットの左右規定
				UnitMasterModel unitModel = MasterManager.Instance.GetUnit(mid);
				
				// Facing comes from mid's master direction: allies flip when dir is 1 and enemies
				// when dir is 0. A missing master means no flip.
				animCtrl.Flip =
					(unitModel != null &&
						((!IsEnemy && unitModel.dir == 1) || (IsEnemy && unitModel.dir == 0)));
				
				SetLoadingIconActive(false);
			}
			else
			{
				DestroyUnitAnimationObj(unitAnimPrefab, false);
			}
		}
		
		if (animCtrl == null)
		{
			// ロード完了するまでアイコンだけ表示
			
			float maskScale = 1.0f - lineIndex*0.05f;
			if (loadingIcon != null)
			{
				loadingIcon.transform.localScale = new Vector3(maskScale, maskScale, maskScale);
			}
			
			SetLoadingIconActive(true);
			
			// Each failed attempt schedules another, so retries continue until the animation
			// exists, the slot is skipped or aid changes.
			StartCoroutine(LoadUnitAssetBundleWithDelay(aid, 5.0f, CreateUnitAnimation));
		}
	}
	
	void DestroyUnitAnimation(bool forceDestroy = false)
	{
		SetColor(Color.white);
		
		if (animCtrl != null)
		{
			DestroyUnitAnimationObj(animCtrl.gameObject, forceDestroy);
			animCtrl = null;
		}
		
		SetLoadingIconActive(false);
	}
	
	void DestroyUnitAnimationObj(GameObject obj, bool forceDestroy = false)
	{
		bool destroy = true;
		// The object is handed back to the unit factory unless forced. Destroy is used when there
		// is no factory or it declines the object.
		if (!forceDestroy && !UnitFactory.isNullInstance)
		{
			UnitFactory unitFactory = UnitFactory.Instance;
			if (unitFactory != null)
			{
				destroy = !unitFactory.DestroyUnitAnim(obj);
			}
		}
		
		if (destroy)
		{
			Destroy(obj);
		}
	}
	
	void SetUnitAnimationActive(bool active)
	{
		// The loading icon is toggled only when no animation exists, since it stands in for the
		// unit.
		if (animCtrl != null)
		{
			animCtrl.gameObject.SetActive(active);
		}
		
		else if (loadingIcon != null)
		{
			loadingIcon.gameObject.SetActive(active);
		}
	}
	
	/// <summary>ユニットのクルクル画像を表示/非表示</summary>
	void SetLoadingIconActive(bool active)
	{
		if (loadingIcon != null)
		{
			loadingIcon.gameObject.SetActive(active);
		}
	}
	
	/// <summary>ユニットのアニメーションカラーを指定</summary>
	public void SetColor(Color color)
	{
		if (animCtrl != null)
		{
			animCtrl.SetColor(color);
		}
	}
	
	void SetUnitAnimPos(Vector3 pos)
	{
		// Moves the children for shake offsets while the root keeps its tween position.
		if (animCtrl != null)
		{
			animCtrl.transform.localPosition = pos;
		}
		
		if (loadingIcon != null)
		{
			loadingIcon.transform.localPosition = pos;
		}
	}
	
	void SetRootPos(Vector3 pos)
	{
		this.gameObject.transform.localPosition = pos;
	}
	
	void Hide()
	{
		if (animCtrl != null)
		{
			animCtrl.gameObject.SetActive(false);
		}
		
		if (loadingIcon != null)
		{
			loadingIcon.gameObject.SetActive(false);
		}
		
		if (username != null)
		{
			username.gameObject.SetActive(false);
		}
	}
	
	void Show()
	{
		if (animCtrl != null)
		{
			animCtrl.gameObject.SetActive(true);
		}
		else if (loadingIcon != null)
		{
			loadingIcon.gameObject.SetActive(true);
		}
		
		// The label reappears only if it has text, so non-user slots stay unlabeled.
		if (username != null && !UnityUtility.IsNullOrEmpty(username.Text))
		{
			username.gameObject.SetActive(true);
		}
	}
	
	
	
	// アクション開始
	public void DoAction(
		BattlerStatus _status,
		MpBattlerController _actionTarget = null,
		int _actionPrm1 = 0,
		Action<int, bool> _whenEnd = null)
	{
		// Statuses without a case (NONE, LOADING, FAILED, IDLING, LENGTH) change nothing. Only
		// cases that assign whenEnd replace the callback; others keep the earlier one.
		switch (_status)
		{
		case BattlerStatus.READY:
			SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
			
			SetUnitAnimationActive(false);
			
			status = BattlerStatus.READY;
			break;
		
		case BattlerStatus.ENTERING:
			SetRootPos(new Vector3(outPosX, basePos.y, basePos.z));
			
			SetUnitAnimationActive(true);
			
			status = BattlerStatus.ENTERING;
			animTime = 0;
			break;
		
		case BattlerStatus.ATTACK:
		case BattlerStatus.KILL:
			animTime = 0;
			animPhase = 0;
			actionTarget = _actionTarget;
			
			whenEnd = _whenEnd;
			
			status = _status;
			break;
		
		case BattlerStatus.DAMAGED:
		case BattlerStatus.STRONG_DAMAGED:
		case BattlerStatus.DEAD:
			animTime = 0;
			animPhase = 0;
			actionPrm1 = _actionPrm1;
			status = _status;
			break;
		
		case BattlerStatus.BOSS_DEAD:
			animTime = 0;
			status = _status;
			break;
		
		case BattlerStatus.JUMP:
			animTime = 0;
			animPhase = 0;
			
			whenEnd = _whenEnd;
			
			status = BattlerStatus.JUMP;
			break;
		
		case BattlerStatus.CLEAR:
			animTime = 0;
			animPhase = 0;
			// 0 means "start from basePos.x", for example 260 for a front ally, so a start X of
			// exactly 0 cannot be requested.
			actionPrm1 = (_actionPrm1 != 0) ? _actionPrm1 : (int)basePos.x;
			
			whenEnd = _whenEnd;
			
			status = BattlerStatus.CLEAR;
			break;
		
		case BattlerStatus.BOSS_CLEAR:
			animTime = 0;
			animPhase = 0;
			// 0 marks the dash hit as not yet dealt.
			actionPrm1 = 0;
			actionTarget = _actionTarget;
			
			whenEnd = _whenEnd;
			
			status = BattlerStatus.BOSS_CLEAR;
			break;
		
		case BattlerStatus.MEMBER_ATTACK:
			animTime = 0;
			animPhase = 0;
			actionTarget = _actionTarget;
			
			whenEnd = _whenEnd;
			
			status = BattlerStatus.MEMBER_ATTACK;
			break;
		
		case BattlerStatus.MEMBER_ATTACK_DAMAGE:
			animTime = 0;
			animPhase = 0;
			
			status = BattlerStatus.MEMBER_ATTACK_DAMAGE;
			break;
		
		case BattlerStatus.LEAVING:
			animTime = 0;
			
			whenEnd = _whenEnd;
			
			status = BattlerStatus.LEAVING;
			break;
		
		case BattlerStatus.DODGE:
			animTime = 0;
			actionPrm1 = 0;
			
			status = BattlerStatus.DODGE;
			break;
		}
	}
}
