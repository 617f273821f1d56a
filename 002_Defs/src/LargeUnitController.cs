/*
 * Runs one large enemy unit in battle: it picks the unit's form and action slot each turn from its
 * option table, chooses and plays the matching skills, fires one-time triggered skills, stages the
 * first-attack sequence, and animates the entrance and escape. ChangeForm writes FormIndex and
 * ActionIndexByForm into the model. The Skill and Skill2 getters, GetLargeSkillPriority and
 * FormChange read those values back, and OnSkill asks GetOneTimeData first, so a triggered entry
 * overrides the form's own skills. Playback runs DoSkill, then PlaySkillAfterDelay, then
 * PlaySkillCallBack, with skillSemapho counting the controllers. Conditions are dispatched through
 * tables indexed by the option data's flg values, and animations advance each frame from bits in
 * isAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class LargeUnitController : UnitController
{
	#region SerializeField
	[SerializeField]
	private GameObject messageRoot;
	[SerializeField]
	private AudioClip returnSE;
	#endregion

	private static string TAG = "LUnitController";
	/// <summary>
	/// Cached option data, filled lazily by OptModel and cleared by Dispose. HasFirstAttack reads
	/// this field directly rather than OptModel, so it reports false until something has loaded the
	/// data through OptModel.
	/// </summary>
	private LUnitOptMasterModel optModel;
	/// <summary>
	/// Both first-attack flags are set to false when their coroutine starts and to true only after
	/// the first-attack skill has finished playing.
	/// </summary>
	private bool usedFirstAttack = false;
	private bool usedHadesFirstAttack = false;
	/// <summary>
	/// Completion callback for skills started through the private OnSkill overload (first attacks).
	/// PlaySkillCallBack clears it before invoking it, so it runs once.
	/// </summary>
	private Action onSkillFinish = null;
	/// <summary>
	/// Set by Escape and invoked once, then cleared, when the last escape phase ends.
	/// </summary>
	private Action escaped = null;
	private float escapeAnimationTimer;
	/// <summary>
	/// Escape phase: 0 is the hop up, 1 is the drop, and anything else is the flight off screen.
	/// escapeAnimationTimer restarts at 0 for each phase.
	/// </summary>
	private int escapeAnimState;
	/// <summary>
	/// Control points for GameUtility.BSplineCurve. The escape flight fills them, and Show also
	/// fills them in mirror image for an entrance that follows an escape.
	/// </summary>
	private Vector3 startEscapePos;
	private Vector3 endEscapePos;
	private Vector3 offEscapePos;

	/// <summary>
	/// Number of completed scale pulses in the normal entrance. It indexes the point arrays in
	/// ShowAnimation, and the entrance ends after showUpCountMax pulses.
	/// </summary>
	private int showUpCount = 0;
	private bool isIgnoreFirst = false;
	/// <summary>
	/// Continuation shared by the normal and the Hades first attack. FinishFirstAttack nulls it
	/// before calling it, so a late second call does nothing.
	/// </summary>
	private Action finishFirstAttack;

	private readonly float showAnimTime		= 0.3f;
	private readonly float skillAnimTime	= 2.0f;
	private WaitForSeconds wait1sec			= new WaitForSeconds(1f);
	/// <summary>
	/// Built once from the constant. PlaySkillAfterDelay yields this cached object rather than a
	/// wait built from its delayTime argument.
	/// </summary>
	private WaitForSeconds waitSkillAfter	= new WaitForSeconds(PLAY_SKILL_AFTER_DELAY_TIME);
	private const float PLAY_SKILL_AFTER_DELAY_TIME	= 1.6f;

	private readonly float escapeJumpAnimationTime = 0.1f;
	private readonly float escapeAnimationTime = 0.5f;
	private readonly float escapePosZ = -30f;
	private readonly int showUpCountMax = 5;
	private WaitForSeconds wait08sec = new WaitForSeconds(0.8f);
	private WaitForSeconds wait09sec = new WaitForSeconds(0.9f);
	/// <summary>
	/// Reused buffer for ChangeFormNormal: it holds the indexes of forms whose flg is 1, the
	/// weighted random candidates.
	/// </summary>
	private List<int> randOptIdxs = new List<int>(16);
	private List<int> ids_ChkHasMonsterId = new List<int>(10);

	private delegate bool ChkAtkRgeHandler(int val);
	/// <summary>
	/// Both handler tables are built on first use and are indexed by the condition kind stored in
	/// the option data's flg. A null slot means that kind is not evaluated here.
	/// </summary>
	private ChkAtkRgeHandler[] ChkAtkRgeHandler_actions;
	private Func<int,bool,bool>[] GetOneTimeAction_actions;

	public override float ShowDelayTime
	{
		get
		{
			// Escape return: 0.5 + 2.0 = 2.5 s. Normal entrance: 5 pulses × 0.3 s + 2.0 = 3.5 s,
			// matching the pulse count in ShowAnimation.
			float moveTime = model.ShowFromEscape ? escapeAnimationTime + skillAnimTime : showUpCountMax * showAnimTime + skillAnimTime;
			return moveTime;
		}
	}

	public override void Dispose()
	{
		base.Dispose();
		if (optModel != null)
		{
			optModel = null;
		}
	}

//query:
	public LUnitOptMasterModel OptModel
	{
		get
		{
			if (optModel == null)
			{
				// If the master data has no entry for this Id, the field stays null and every
				// later access looks the entry up again.
				optModel = MasterManager.Instance.GetLUnitOpt(Id);
			}
			return optModel;
		}
	}

	public bool HasFixedFormByTurn { get { return OptModel != null ? OptModel.md == LUnitOptMasterModel.Mode.Turn : false; } }

	public override bool HasFirstAttack { get { return optModel != null && 0 < optModel.fAtkSkill; } }
	public override bool UsedFirstAttack { get { return usedFirstAttack; } }
	public override bool UsedHadesFirstAttack { get { return usedHadesFirstAttack; } }
	public override int Skill
	{
		get
		{
			// The skill is resolved in this order: no option data gives 0, then a debug override,
			// then the crazy table, then the destroy table, then no form (FormIndex -1) gives 0,
			// and otherwise the current form's action slot. Crazy is tested first, so it wins if
			// both flags are set.
			if (OptModel == null)
			{
				return 0;
			}

			if (DebugManager.Instance.EnableGameParts && DebugManager.Instance.LargeSkill1 > 0)
			{
				return DebugManager.Instance.LargeSkill1;
			}

			if (model.IsCrazy)
			{
				return OptModel.crz.Skill(model.ActionIndexByForm);
			}

			if (model.IsDestroy)
			{
				return OptModel.des.Skill(model.ActionIndexByForm);
			}

			if (model.FormIndex < 0)
			{
				return 0;
			}

			return OptModel.GetForms(model.FormIndex).Skill(model.ActionIndexByForm);
		}
	}
	public override int Skill2
	{
		get
		{
			// Same resolution order as Skill, reading the second-skill column, with its own debug
			// override.
			if (OptModel == null)
			{
				return 0;
			}

			if (DebugManager.Instance.EnableGameParts && DebugManager.Instance.LargeSkill2 > 0)
			{
				return DebugManager.Instance.LargeSkill2;
			}

			if (model.IsCrazy)
			{
				return OptModel.crz.Skill2(model.ActionIndexByForm);
			}

			if (model.IsDestroy)
			{
				return OptModel.des.Skill2(model.ActionIndexByForm);
			}

			if (model.FormIndex < 0)
			{
				return 0;
			}

			return OptModel.GetForms(model.FormIndex).Skill2(model.ActionIndexByForm);
		}
	}
	private bool HasSkill { get { return Skill > 0; } }

	private int Flg(int index)
	{
		// An out-of-range form index, including -1 for no form, reads as 0, null or None. A 0 flg
		// maps to no handler, and a 0 probability never passes a roll.
		if (index >= OptModel.Count || index < 0)
		{
			return 0;
		}
		return OptModel.GetForms(index).flg;
	}

	private int Prm1(int index)
	{
		if (index >= OptModel.Count || index < 0)
		{
			return 0;
		}
		return OptModel.GetForms(index).flgPrm1;
	}

	private int Prob(int index, int selectIndex)
	{
		if (index >= OptModel.Count || index < 0)
		{
			return 0;
		}
		return OptModel.GetForms(index).Prob(selectIndex);
	}

	private string Cmd(int index, int selectIndex)
	{
		if (index >= OptModel.Count || index < 0)
		{
			return null;
		}
		return OptModel.GetForms(index).Cmd(selectIndex);
	}

	private GameUtility.Attr GetAttr(int index, int selectIndex)
	{
		if (index >= OptModel.Count || index < 0)
		{
			return GameUtility.Attr.None;
		}

		return OptModel.GetForms(index).Attr(selectIndex);
	}

//Skill:
	protected override void SetCurrentSkillController()
	{
		SetSkillController(Skill);
	}
	protected override void SetCurrentSkillController2()
	{
		SetSkillController2(Skill2);
	}

	public override SkillPriority GetLargeSkillPriority()
	{
		// A matching one-time entry takes precedence over the form's normal probability roll.
		LUnitOptOneTimeModel otdata = GetOneTimeData();
		if (otdata != null)
		{
			//裏返し状態・STUN(無し)・状態異常の解除時はスキップ不可
			if (!LUnitOptModel.IsLivingTransformFlg(otdata.flg) && !SkillOK)
			{
				return SkillPriority.None;
			}

			// Entries flagged Always are promoted to Always priority. Every other matching entry
			// competes at Normal priority.
			return otdata.Always ? SkillPriority.Always : SkillPriority.Normal;
		}
		else
		{
			if (!SkillOK)
			{
				return SkillPriority.None;
			}
			
			if (!HasSkill)
			{
				return SkillPriority.None;
			}

			// Rolls lie between 0 and 10000, so probabilities are in hundredths of a percent. A
			// Prob of 2500 passes for rolls 0 to 2499, about a quarter of the range.
			int roll = Mathfx.Range(Mathfx.Rkey.BossSkill, 0, 10000);

			if (model.IsCrazy)
			{
				return roll < OptModel.crz.Prob(model.ActionIndexByForm) ? SkillPriority.Normal : SkillPriority.None;
			}
			else if (model.IsDestroy)
			{
				return roll < OptModel.des.Prob(model.ActionIndexByForm) ? SkillPriority.Normal : SkillPriority.None;
			}

			return roll < Prob(model.FormIndex, model.ActionIndexByForm) ? SkillPriority.Normal : SkillPriority.None;
		}
	}

	public override void OnSkill(Action<UnitController> m)
	{
		// A dead or graved unit reports completion at once and plays nothing.
		if (Dead || Grave)
		{
			m(this);
			return;
		}

		LUnitOptOneTimeModel otdata = GetOneTimeData();
		int _skill = 0;
		int _skill2 = 0;

		// Cleared before choosing, so SkillInterruption only ever describes the skill forced by
		// this call.
		ResetSkillInterruption();

		if (otdata != null)
		{
			_skill = otdata.skill;
			_skill2 = otdata.skill_2nd;
		}
		else
		{
			_skill = Skill;
			_skill2 = Skill2;
		}

		// With no skill to play, a living-transform entry still shows its message for a second
		// before finishing. The multi-HP flags are then settled here, because PlaySkillCallBack,
		// which normally settles them, will not run.
		if (_skill == 0)
		{
			if (otdata != null && LUnitOptModel.IsLivingTransformFlg(otdata.flg))
			{
				StartCoroutine(ShowSkillMsgWithFinishCallback(otdata.cmd, SHOW_MSG_TYPE.LivingTransform, (UnitController unitc) =>
				{
					m(unitc);
				}));
			}
			else
			{
				m(this);
			}

			model.IsMultiHpReset = false;
			if (model.IsMultiHpLastSkill)
			{
				model.IsMultiHpLastSkill = false;
				if (Hp <= 0)
				{
					//リブレーション前提の数値検証はしないので、ここで死亡処理をしてしまうほうが安全
					DoDeadAfterMultiHpLastAttack();
				}
			}
			return;
		}

		//スキル発動
		usedSkill = true;
		// Stored for PlaySkillCallBack, which clears it and calls it once every controller has
		// finished.
		skillFinish = m;

		if (otdata != null)
		{
			// Marking the entry used makes GetOneTimeData skip it later. In Priority mode, a used
			// entry also stops the search.
			if (otdata.once > 0)
			{
				model.OptOneTimes[otdata.index] = true;
			}

			// Records the forced skill pair in the model. The next ResetSkillInterruption, on the
			// next form change or skill choice, clears it.
			model.SkillInterruption = _skill;
			model.SkillInterruption2 = _skill2;

			StartCoroutine(ShowOneTimeSkillMsg(_skill, _skill2, otdata.cmd, LUnitOptModel.IsLivingTransformFlg(otdata.flg)));
		}
		else
		{
			DoSkill(_skill, _skill2);
		}
	}

	IEnumerator ShowSkillMsgWithFinishCallback(string msg, SHOW_MSG_TYPE mtype, Action<UnitController> m)
	{
		// Shown for one second, then hidden. HideMsg delays the callback until the end of the
		// frame after the hide completes.
		ShowMsg(msg, mtype, 0f);
		yield return wait1sec;

		HideMsg(() =>
		{
			if (m != null)
			{
				m(this);
			}
		});
	}


	IEnumerator ShowOneTimeSkillMsg(int skill, int skill2, string msg, bool isLivingTransformMsg = false)
	{
		// DoSkill runs only after the one-time message has been hidden, so the skill name message
		// does not overlap it.
		ShowMsg(msg, isLivingTransformMsg ? SHOW_MSG_TYPE.LivingTransform : SHOW_MSG_TYPE.Strong, 0f);
		yield return wait1sec;

		HideMsg(() =>
		{
			DoSkill(skill, skill2);
		});
	}

	private void OnSkill(int _id, int id2, Action m)
	{
		// Used by both first-attack paths. The completion is an Action without a unit argument, so
		// PlaySkillCallBack finishes it through its onSkillFinish branch instead of skillFinish.
		onSkillFinish = m;
		DoSkill(_id, id2);
	}

	private void DoSkill(int id, int id2)
	{
		// Both controllers are rebuilt for the requested ids, replacing whatever the current form
		// had built.
		SetSkillController(id);
		SetSkillController2(id2);
		if (skillCtl != null)
		{
			ShowSkillMessage();

			unitRoot.ShowSkillRange(Uid, false);
			StartCoroutine(PlaySkillAfterDelay(PLAY_SKILL_AFTER_DELAY_TIME));
		}
		else
		{
			// Without a primary controller nothing plays, and the callback is made at once, so the
			// waiting finish callbacks still run.
			PlaySkillCallBack(null);
		}
		// ShowSkillMessage has already run, so the Accessory style it chose reflects only uses
		// before this one.
		GamePlayManager.Instance.MemoryLS(id);
	}

	private void SetSkillController(int s_id)
	{
		// Only one controller component is kept per slot. The old one is destroyed before the new
		// one is added.
		if (skillCtl != null)
		{
			Destroy(skillCtl);
			skillCtl = null;
		}

		SkillMasterModel skillModel = MasterManager.Instance.GetLargeSkill(s_id);
		if (skillModel != null)
		{
			// The component type comes from the skill's cid. An unknown skill id, including 0,
			// leaves the slot null, and callers use that to mean no skill.
			skillCtl = gameObject.AddComponent(MasterManager.Instance.GetLargeSkillComponentType(skillModel.cid)) as SkillController;

			if (skillCtl != null)
			{
				skillCtl.Build(skillModel, UnitRoot, false, false, null, false, GameUtility.AttackType.Skill);
			}
		}
		else
		{
			skillCtl = null;
		}
	}

	private void SetSkillController2(int s_id)
	{
		if (skillCtl2 != null)
		{
			Destroy(skillCtl2);
			skillCtl2 = null;
		}

		SkillMasterModel skillModel = MasterManager.Instance.GetLargeSkill(s_id);
		if (skillModel != null)
		{
			skillCtl2 = gameObject.AddComponent(MasterManager.Instance.GetLargeSkillComponentType(skillModel.cid)) as SkillController;

			if (skillCtl2 != null)
			{
				// Differs from SetSkillController only in the field it fills and in the fourth
				// Build argument.
				skillCtl2.Build(skillModel, UnitRoot, false, true, null, false, GameUtility.AttackType.Skill);
			}
		}
		else
		{
			skillCtl2 = null;
		}
	}

	private void ShowSkillMessage()
	{
		string msg = skillCtl.Name;
		// Called only after skillCtl has been checked for null. Skills already recorded by
		// MemoryLS get the Accessory message style.
		ShowMsg(msg, GamePlayManager.Instance.HasMemoryLS(skillCtl.Id) ? SHOW_MSG_TYPE.Accessory : SHOW_MSG_TYPE.Normal, 0f);
	}

	private void PlaySecondarySkill()
	{
		if (skillCtl2 != null)
		{
			skillCtl2.Play((Action<int[]>)PlaySkillCallBack);
		}
	}

	private void PlaySkillCallBack(int[] param)
	{
		// Trace with two controllers: PlaySkillAfterDelay sets the count to 2. The primary's
		// callback drops it to 1 and starts the secondary, and the secondary's callback drops it
		// to 0 and finishes.
		if (skillSemapho > 0)
		{
			skillSemapho--;
		}

		if (skillSemapho == 0)
		{
			if (skillFinish != null)
			{
				HideMsg();
				// The callback is copied and the field is cleared before the call, so a callback
				// that starts another skill cannot be finished twice.
				Action<UnitController> tmp = skillFinish;
				skillFinish = null;
				tmp(this);

				model.IsMultiHpReset = false;
				if (model.IsMultiHpLastSkill)
				{
					// When the multi-HP last skill has played and HP is already 0 or below, death
					// is processed here.
					model.IsMultiHpLastSkill = false;
					if (Hp <= 0)
					{
						//リブレーション前提の数値検証はしないので、ここで死亡処理をしてしまうほうが安全
						DoDeadAfterMultiHpLastAttack();
					}
				}
			}

			if (onSkillFinish != null)
			{
				HideMsg();
				Action tmp = onSkillFinish;
				onSkillFinish = null;
				tmp();
			}

			// After any skill, including forced one-time or first-attack skills, the controllers
			// go back to the current form's skills.
			SetCurrentSkillController();
			SetCurrentSkillController2();
		}
		else
		{
			// Secondary skills are played strictly after the primary reports back, never in
			// parallel.
			PlaySecondarySkill();
		}
	}

	IEnumerator PlaySkillAfterDelay(float delayTime)
	{
		yield return waitSkillAfter;
		// The count is rebuilt from the controllers actually present, so a missing secondary makes
		// the primary's single callback finish the skill.
		skillSemapho = 0;
		if (skillCtl != null)
		{
			skillSemapho += 1;
		}

		if (skillCtl2 != null)
		{
			skillSemapho += 1;
		}

		unitRoot.HideSkillRange();
		// Only reached from DoSkill after skillCtl has been checked for null.
		skillCtl.Play((Action<int[]>)PlaySkillCallBack);
	}

	public override void Escape(Action _whenEnd)
	{
		// The base class receives no callback. Completion is reported through escaped when the
		// animation ends.
		base.Escape(null);
		escaped = _whenEnd;
		escapeAnimState = 0;
		escapeAnimationTimer = 0;

		//尻尾を巻いて逃げるアニメーションを開始する
		isAnimation |= iSEscapeAnimation;
	}

	protected override void EscapeAnimation(float deltaTime)
	{
		//showAnimationのisAnimation違いなら、ここでは何も行わない
		if ((isAnimation ^ iSEscapeAnimation) > 0)
		{
			return;
		}

		if ((isAnimation & iSEscapeAnimation) < 1)
		{
			return;
		}

		escapeAnimationTimer += deltaTime;

		if (escapeAnimState == 0)
		{
			//右側へ少し移動してから、
			if (escapeAnimationTimer < escapeJumpAnimationTime)
			{
				// The rate sin(0°→90°) eases out from 0 to 1 over 0.1 s. Halfway through, rate ≈
				// 0.707, so the sprite is about 42 up and 21 right of its rest position.
				float rate = Mathf.Sin(90f * escapeAnimationTimer / escapeJumpAnimationTime * UnityUtility.DEG2RAD);
				// 上
				float baseY = Mathf.Lerp(0f, 60f, rate);
				float baseX = Mathf.Lerp(0f, 30f, rate);
				SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x + baseX, unitSpritePosition.y + baseY, escapePosZ);
			}
			else
			{
				escapeAnimationTimer = 0f;
				escapeAnimState += 1;
			}
		}
		else if (escapeAnimState == 1)
		{
			//右側へ少し移動してから、
			if (escapeAnimationTimer < escapeJumpAnimationTime)
			{
				// cos runs from 1 to 0, so y falls from 60 to -20 and x moves on from 30 to 60.
				// The sprite keeps drifting right while dropping below its rest height.
				float rate = Mathf.Cos(90f * escapeAnimationTimer / escapeJumpAnimationTime * UnityUtility.DEG2RAD);
				// 上
				float baseY = Mathf.Lerp(-20f, 60f, rate);
				float baseX = Mathf.Lerp(60f, 30f, rate);
				SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x + baseX, unitSpritePosition.y + baseY, escapePosZ);
			}
			else
			{
				startEscapePos = SpriteRoot.transform.localPosition;
				// The flight curve starts wherever the drop ended. It ends 700 left of that point
				// and 500 above it, with the third control point above the start at the end
				// height.
				endEscapePos = new Vector3(startEscapePos.x - 700f, startEscapePos.y + 500f, startEscapePos.z);
				offEscapePos = new Vector3(startEscapePos.x, endEscapePos.y, startEscapePos.z);
				escapeAnimationTimer = 0;
				escapeAnimState += 1;

				SoundManager.Instance.PlayMove();
			}
		}
		else
		{
			//逃げる安定に入ったら、退場アニメーションを呼ぶ
			if (escapeAnimationTimer < escapeAnimationTime)
			{
				// An eased 0.5 s flight along the curve built when the drop phase ended.
				float rate = Mathf.Sin(90f * escapeAnimationTimer / escapeAnimationTime * UnityUtility.DEG2RAD);
				Vector3 pos = GameUtility.BSplineCurve(startEscapePos, endEscapePos, offEscapePos, rate);
				SpriteRoot.transform.localPosition = pos;
			}
			else
			{
				escapeAnimState = 0;
				escapeAnimationTimer = 0f;

				//このフレームの扱いを閉じないといけないので、ANDの後に代入する
				isAnimation ^= iSEscapeAnimation;

				// The sprite goes back to its rest position before the object is deactivated, so a
				// later Show starts from a known place.
				SpriteRoot.transform.localPosition = unitSpritePosition;

				UnityUtility.Deactive(gameObject);

				// The callback is invoked before the field is cleared, so a callback that calls
				// Escape again must take into account that its new callback is then cleared.
				if (escaped != null)
				{
					escaped();
					escaped = null;
				}
			}
		}
	}

	public override void Show(bool isResume, bool isContinue, bool animated, bool intruder = false, bool isAwaken = false)
	{
		// The intruder and awaken arguments are always passed to the base as false.
		base.Show(isResume, isContinue, animated, false, false);
		if (animated)
		{
			unitSpriteAnimation.Stop();

			// Entrance modes: a visual transform when a type is set and this is not a continue, a
			// flight in when returning from an escape, and otherwise scale pulses.
			if (!UnityUtility.isUndefined(transformShowVisualType) && !isContinue)
			{
				isVisualTransforming = true;
				ShowVisualTransforming();
			}
			else if (model.ShowFromEscape)
			{
				//UnitControllerのローカライズ対応箇所と同じ
				unitSpriteAnimation.gameObject.transform.localScale = Vector3.one;

				endEscapePos = unitSpritePosition;
				// Mirror of the escape flight: the unit enters from 800 left and 500 above its
				// rest position and lands on it.
				startEscapePos = new Vector3(endEscapePos.x - 800f, endEscapePos.y + 500f, endEscapePos.z);
				offEscapePos = new Vector3(endEscapePos.x, startEscapePos.y, endEscapePos.z);
				SpriteRoot.transform.localPosition = startEscapePos;

				showAnimationTime = escapeAnimationTime;
			}
			else
			{
				unitSpriteAnimation.gameObject.transform.localScale = Vector3.one * 0.5f;
				showAnimationTime = showAnimTime;
			}

			showUpCount = 0;
			showAnimationTimer = 0;
			isAnimation |= isShowAnimation;
		}
		else
		{
			// Without animation the unit appears at full size and its aura is set at once.
			unitSpriteAnimation.gameObject.transform.localScale = Vector3.one;
			SetupAura(false);
		}
	}

	protected override void ShowAnimation(float deltaTime)
	{
		//isAnimationにisShowAnimationが「含まれていないなら」処理を行わない
		if ((isAnimation & isShowAnimation) < 1)
		{
			return;
		}

		// The timer restarts for each pulse, so showAnimationTime is the length of one pulse, not
		// of the whole entrance.
		showAnimationTimer += deltaTime;
		if (showAnimationTimer < showAnimationTime)
		{
			if (isVisualTransforming)
			{
				VisualTransformShowAnimation();
			}
			else if (model.ShowFromEscape)
			{
				// The flight in is linear in time, while the escape flight out is eased with sin.
				float rate = showAnimationTimer / showAnimationTime;
				Vector3 pos = GameUtility.BSplineCurve(startEscapePos, endEscapePos, offEscapePos, rate);
				SpriteRoot.transform.localPosition = pos;
			}
			else
			{
				float[] points_x = { 0.5f, 0.5f, 0.5f, 0.66f, 0.83f };
				float[] points_y = { 0.5f, 0.5f, 0.7f, 0.9f, 1.1f };

				// The rate follows sin(0°→130°): it peaks at 1 at 90° and ends near 0.77. Pulse 4
				// scales from 0.83 up to 1.1 and settles near 0.83 + 0.27 × 0.77 ≈ 1.04. Pulses 0
				// and 1 stay at 0.5.
				float rate = Mathf.Sin(130f * showAnimationTimer / showAnimationTime * UnityUtility.DEG2RAD);
				float baseX = Mathf.Lerp(points_x[showUpCount], points_y[showUpCount], rate);
				unitSpriteAnimation.gameObject.transform.localScale = Vector3.one * baseX;
			}
		}
		else
		{
			// Shared end of every entrance mode: it restores full scale and plays the skill
			// animation then idle, shows the unit's board or name, sets the aura, and clears the
			// show bit.
			Action showFinish = () =>
			{
				ResetAwakenPtBonusTurnCount();
				ShowFinish();
				unitSpriteAnimation.gameObject.transform.localScale = Vector3.one;

				unitSpriteAnimation.Play(model.SkillAnimName, () =>
				{
					if (isVisualTransforming)
					{
						ShowStrongIcon();
						ShowParts();
						isReadyAnimation = false;
						// Flash-change transforms drop back to the base form without an effect,
						// then play a neutral change effect.
						if (UnityUtility.isFlashChange(transformShowVisualType))
						{
							ReturnForm(false);
							GameFactory.Instance.CreateLargeUnitChangeEffect(GameUtility.Attr.None, false);
						}
					}
					
					unitSpriteAnimation.Play(model.IdleAnimName, null);
				});

				// When a board animation exists, it is placed under messageRoot, takes this
				// object's layer, and destroys itself after playing. Otherwise the unit's name is
				// shown for skillAnimTime.
				AnimationController board = UnitFactory.Instance.CreateUnitBoard(Id);
				if (board != null)
				{
					GameUtility.ChangeLayersRecursively(board.gameObject, gameObject.layer);
					board.gameObject.transform.parent = messageRoot.transform;
					board.gameObject.transform.localPosition = Vector3.zero;
					board.gameObject.transform.localScale = Vector3.one;

					board.Play("play", () =>
					{
						Destroy(board.gameObject);
					});
				}
				else
				{
					UnitMasterModel md = MasterManager.Instance.GetLargeUnit(Id);
					ShowMsg(md.name, SHOW_MSG_TYPE.Normal, skillAnimTime);
				}

				SetupAura(true);
				showUpCount = 0;
				showAnimationTimer = 0;

				//このフレームの扱いを閉じないといけないので、XORの後に代入する
				isAnimation ^= isShowAnimation;
			};

			//  変身時にこの処理が走ると、この後攻撃予定がある場合初期から立ち絵が表示されてしまう為
			//  フラグで対応
			if (isVisualTransforming)
			{
				// Set before showFinish runs, so the idle animation callback inside it can clear
				// the flag again.
				isReadyAnimation = true;
				showFinish();
			}
			else if (model.ShowFromEscape)
			{
				// The last frame's rate was below 1, so the sprite is snapped exactly onto the
				// landing point.
				SpriteRoot.transform.localPosition = endEscapePos;
				PlayShowEffect();
				showFinish();
			}
			else
			{
				showUpCount += 1;
				// Each pulse ends by advancing showUpCount. After the fifth pulse (showUpCountMax)
				// the entrance finishes, for 1.5 s in total.
				if (showUpCount < showUpCountMax)
				{
					showAnimationTimer = 0f;
				}
				else
				{
					showFinish();
				}
			}
		}
	}

	private void FlashIgnoreFirstAttackIcon()
	{
		List<UnitController> list = unitRoot.GetPlayerUnits(false, false);
		for (int i = 0; i < list.Count; i++)
		{
			UnitController tmp = list[i];

			if (!tmp.Dead && !tmp.Grave)
			{
				// Only living, non-graved player units flash the first-attack-ignore soul.
				tmp.FlashSoul(UnitSoulHelper.SoulType.FirstAttackIgnore, false);
			}
		}
	}

	private int GetIgnoreFirstAttackProb()
	{
		int ret = 0;
		List<UnitController> list = unitRoot.GetPlayerUnits(false, false);
		for (int i = 0; i < list.Count; i++)
		{
			UnitController tmp = list[i];

			if (!tmp.Dead && !tmp.Grave)
			{
				// The soul values are summed over living units and compared with a 0–99 roll.
				// Values of 15 and 20 give 35, so rolls below 35 cancel the first attack.
				ret += tmp.GetSoulValue(UnitSoulHelper.SoulType.FirstAttackIgnore);
			}
		}
		return ret;
	}

	public override void PlayFirstAttack(Action m)
	{
		// With no first-attack skill configured, the continuation runs at once.
		if (!HasFirstAttack)
		{
			m();
			return;
		}

		if (Mathfx.Range(Mathfx.Rkey.BossFirst, 0, 100) < GetIgnoreFirstAttackProb())
		{
			isIgnoreFirst = true;
		}
		else
		{
			isIgnoreFirst = false;
		}

		finishFirstAttack = m;
		// Unity's string overload of StartCoroutine finds the coroutine by name, so renaming
		// DoFirstAttack requires changing this string too.
		StartCoroutine("DoFirstAttack");
	}

	private IEnumerator DoFirstAttack()
	{
		ShowMsg(StringUtility.FIRST_ATTACK_MESSAGE, SHOW_MSG_TYPE.Strong);
		usedFirstAttack = false;
		if (isIgnoreFirst)
		{
			// Cancel path: message, then 0.8 s, icon flash, 0.9 s, a soul-boot animation under the
			// message box, a shake, and 0.8 s more. No skill is played.
			yield return wait08sec;

			FlashIgnoreFirstAttackIcon();

			yield return wait09sec;

			GameObject obj = GameFactory.Instance.CreateSoulBootAnimation();
			AnimationController soulBootAnim = obj.GetComponent<AnimationController>();
			obj.transform.parent = msgCtl.transform;
			obj.transform.localPosition = new Vector3(0, 0, -5f);
			obj.transform.localScale = Vector3.one;
			soulBootAnim.PlayToDisable(string.Empty, () =>
			{
				GameFactory.Instance.DestroySoulBootAnimation(obj);
			});

			ShakeMsg();
			yield return wait08sec;

			HideMsg(()=>
			{
				FinishFirstAttack();
			});
		}
		else
		{
			yield return wait08sec;

			HideMsg(()=>
			{
				// Normal path: the configured first-attack skill pair plays after the message
				// hides, and completion is reported 0.8 s later through a named Invoke.
				OnSkill(OptModel.fAtkSkill, OptModel.fAtkSkill_2nd, () =>
				{
					usedFirstAttack = true;
					Invoke("FinishFirstAttack", 0.8f);
				});
			});
		}
	}

	private void FinishFirstAttack()
	{
		if (finishFirstAttack != null)
		{
			Action tmp = finishFirstAttack;
			finishFirstAttack = null;
			tmp();
		}
	}

	public override void PlayHadesFirstAttack(Action m, GameMainController.HadesSkillQueueData data, float delayTime)
	{
		finishFirstAttack = m;
		// Uses the same finishFirstAttack slot as PlayFirstAttack, so only one first attack can be
		// pending at a time.
		StartCoroutine(DoHadesFirstAttack(data, delayTime));
	}

	private IEnumerator DoHadesFirstAttack(GameMainController.HadesSkillQueueData data, float delayTime)
	{
		usedHadesFirstAttack = false;
		// A new wait is built on each call because the delay comes from the caller.
		yield return new WaitForSeconds(delayTime);

		HideMsg(()=>
		{
			OnSkill(data.skill1, data.skill2, () =>
			{
				usedHadesFirstAttack = true;
				Invoke("FinishFirstAttack", 0.8f);
			});
		});
	}

	private ChkAtkRgeHandler GetAction(int idx)
	{
		if (ChkAtkRgeHandler_actions == null)
		{
			ChkAtkRgeHandler_actions = new ChkAtkRgeHandler[]
			{
				null,
				ChkRandom,
				ChkZanHp,
				ChkTotalDmg,
				ChkUsedSkill,
				ChkMaxCombo,
				ChkPassTurn,
				ChkPlayerUnitNum,
				ChkPlayerOneUnitHp,
				ChkPlayerOneUnitHpPercent,
				ChkSelfPassTurn,
				null,//ペリボーの色とか
				null,
				null,
				null,
				null,//怒りのボーナスとか
				null,//ミまりんの前の使用スキル数とか
				ChkPlayerHasMonsterId_100,
				ChkPlayerHasMonsterId_50,
				ChkPlayerHasMonsterId_30,
				ChkPlayerHasMonsterId_1,
				ChkPlayerHasMonsterId_Dead,
				ChkEnemyHasMonsterId_100,
				ChkEnemyHasMonsterId_50,
				ChkEnemyHasMonsterId_30,
				ChkEnemyHasMonsterId_1,
				ChkEnemyHasMonsterId_Dead,
				ChkTransformTakenDamage,
				ChkTransformPerfectRegistBroken,
			};
		}

		// Kinds beyond the table give null, which callers treat as a condition that never passes.
		return idx >= ChkAtkRgeHandler_actions.Length ? null : ChkAtkRgeHandler_actions[idx];
	}

	private Func<int,bool,bool> GetOneTimeAction(int f)
	{
		if (GetOneTimeAction_actions == null)
		{
			// Same layout as the GetAction table through index 28. The one-time table adds index
			// 29 (left null) and the multi-HP checks at 30 and 31.
			GetOneTimeAction_actions = new Func<int,bool,bool>[]
			{
				null,
				ChkOneTimeRandom,
				ChkOneTimeZanHp,
				ChkOneTimeTotalDmg,
				ChkOneTimeUsedSkill,
				ChkOneTimeMaxCombo,
				ChkOneTimePassTurn,
				ChkOneTimePlayerUnitNum,
				ChkOneTimePlayerOneUnitHp,
				ChkOneTimePlayerOneUnitHpPercent,
				ChkOneTimeSelfPassTurn,
				null,//ペリボーの色とか
				null,
				null,
				null,
				null,//怒りのボーナスとか
				null,//ミまりんの前の使用スキル数とか
				ChkOneTimePlayerHasMonsterId_100,
				ChkOneTimePlayerHasMonsterId_50,
				ChkOneTimePlayerHasMonsterId_30,
				ChkOneTimePlayerHasMonsterId_1,
				ChkOneTimePlayerHasMonsterId_Dead,
				ChkOneTimeEnemyHasMonsterId_100,
				ChkOneTimeEnemyHasMonsterId_50,
				ChkOneTimeEnemyHasMonsterId_30,
				ChkOneTimeEnemyHasMonsterId_1,
				ChkOneTimeEnemyHasMonsterId_Dead,
				ChkOneTimeTransformTakenDamage,
				ChkOneTimeTransformPerfectRegistBroken,
				null,//カジノの開始スキル用OneTime条件
				ChkOneTimeMultiHpReset,
				ChkOneTimeMultiHpLastSkill,
			};
		}

		return f >= GetOneTimeAction_actions.Length ? null : GetOneTimeAction_actions[f];
	}

	private Func<int,bool> GetOneTimeHadesAction(int f)
	{
		// Only indexes 11 to 16, which the other tables leave null, are filled here. The array is
		// rebuilt on every call.
		Func<int,bool>[] acts = new Func<int,bool>[]
		{
			null,//None = 0,
			null,//Random = 1,
			null,//ZanHp = 2,
			null,//TotalDmg = 3,
			null,//UsedSkill = 4,
			null,//MaxCombo = 5,
			null,//PassTurn = 6,
			null,//PlayerUnitNum = 7,
			null,//PlayerOneUnitHp = 8,
			null,//PlayerOneUnitHpPercent = 9,
			null,//SelfPassTurn = 10,
			ChkOneTimeHadesCounts,//HadesCounts = 11,
			ChkOneTimeHadesCountsFire,//HadesCountsFire = 12,
			ChkOneTimeHadesCountsWater,//HadesCountsWater = 13,
			ChkOneTimeHadesCountsWood,//HadesCountsWood = 14,
			ChkOneTimeHadesCountsHoly,//HadesCountsHoly = 15,
			ChkOneTimeHadesCountsDark,//HadesCountsDark = 16,
		};

		return f >= acts.Length ? null : acts[f];
	}

	private bool IsGoToCrazy()
	{
		// A flg of 0 means the crazy form has no entry condition, so it is never entered.
		if (OptModel.crz.flg == 0)
		{
			return false;
		}

		ChkAtkRgeHandler h = GetAction(OptModel.crz.flg);
		if (h != null)
		{
			return h(OptModel.crz.flgPrm1);
		}

		return false;
	}

	private bool IsGoToDestroy()
	{
		if (OptModel.des.flg == 0)
		{
			return false;
		}

		ChkAtkRgeHandler h = GetAction(OptModel.des.flg);
		if (h != null)
		{
			return h(OptModel.des.flgPrm1);
		}

		return false;
	}

	public void ResetDestroy()
	{
		if (model.IsDestroy)
		{
			model.IsDestroy = false;
			// Clearing the action index makes the destroy state's slot unused until a new form is
			// set.
			model.ActionIndexByForm = -1;
		}
	}

	public override bool ChangeForm()
	{
		// A stunned or sleeping unit, or one without option data, keeps its current form.
		if (OptModel == null || IsStun || IsSleep)
		{
			return false;
		}

		// Crazy is sticky: once IsCrazy is set, every later turn stays crazy and only rerolls its
		// action. BackupForm runs before ResetDestroy so that it sees a destroyed unit and skips
		// the backup.
		if (model.IsCrazy || IsGoToCrazy())
		{
			BackupForm(true, true);
			ResetDestroy();
			return SetCrazyForm();
		}

		if (IsGoToDestroy())
		{
			// The backup and pool copy happen only on first entry. Later destroy turns keep the
			// values saved then.
			if (!model.IsDestroy)
			{
				BackupForm(true, true);
				model.FormIndexPool = model.FormIndex;
				model.ActionIndexByForm = model.ActionIndexByFormPool;
			}
			return SetDestroyForm();
		}

		// When the destroy condition no longer holds, the unit leaves destroy and chooses a normal
		// form.
		ResetDestroy();
		return ChangeFormCommon(false);
	}

	public void BackupForm(bool backupFormIdx, bool backupActionIdx)
	{
		// In crazy or destroy state the Last fields keep describing the last normal form.
		if (model.IsCrazy || model.IsDestroy)
		{
			//バックアップしない
			return;
		}

		if (backupFormIdx)
		{
			model.FormIndexLast = model.FormIndex;
		}

		if (backupActionIdx)
		{
			model.ActionIndexByFormLast = model.ActionIndexByForm;
		}
	}

	public bool ChangeFormCommon(bool forVTrans = false)
	{
		if (OptModel.md == LUnitOptMasterModel.Mode.Turn)
		{
			return ChangeFormTurn(forVTrans);
		}

		return ChangeFormNormal();
	}

	private bool ChangeFormNormal()
	{
		int sets = -1;
		randOptIdxs.Clear();

		int backupSetIndex = model.FormIndex;
		int backupActionIndex = model.ActionIndexByForm;

		if (OptModel.Count > 0)
		{
			// Forms are scanned in table order. A form with flg 1 becomes a weighted random
			// candidate, and any other form whose condition passes is chosen at once, so earlier
			// forms win.
			for (int i = 0; i < OptModel.Count; i++)
			{
				int flg = Flg(i);

				if (flg == 1)
				{
					randOptIdxs.Add(i);
				}
				else
				{
					ChkAtkRgeHandler h = GetAction(flg);
					if (h != null)
					{
						int val = Prm1(i);
						if (h(val))
						{
							sets = i;
							break;
						}
					}
				}
			}
		}

		if (sets < 0)
		{
			// Weighted pick by cumulative Prm1 percentages. With candidates 0 (30) and 2 (50),
			// rolls 0–29 pick form 0, rolls 30–79 pick form 2, and rolls 80–99 pick none.
			int roll = Mathfx.Range(Mathfx.Rkey.BossRandom, 0, 100);
			int stack = 0;

			for (int i = 0; i < randOptIdxs.Count; i++)
			{
				int j = randOptIdxs[i];

				stack += Prm1(j);
				if (roll < stack)
				{
					sets = j;
					break;
				}
			}
		}

		if (sets < 0)
		{
			// No form chosen: the move range returns to its base and the unit drops to no form.
			model.RevertRge();
			model.FormIndex = -1;
			BackupForm(true, true);
		}
		else
		{
			SetForm(sets);
		}

		// SetForm rerolls the action slot, so staying in the same form with a different slot still
		// counts as a change and plays the effect.
		if (model.FormIndex != backupSetIndex || model.ActionIndexByForm != backupActionIndex)
		{
			if (model.FormIndex < 0)
			{
				ReturnForm(true);
			}
			else
			{
				FormChange();
			}
			ResetSkillInterruption();
			SetCurrentSkillController();
			SetCurrentSkillController2();
			return true;
		}
		else
		{
			ResetSkillInterruption();
			return false;
		}
	}

	private bool ChangeFormTurn(bool forVTrans=false)
	{
		int newSetIndex = model.FormIndex;

		// Forms advance in order: no form goes to 0, and 2 goes to 3, which with 3 forms wraps
		// back to 0. A visual transform keeps the current index. The method always reports a
		// change.
		if (newSetIndex < 0)
		{
			newSetIndex = 0;
		}
		else
		{
			if (forVTrans)
			{
				newSetIndex = newSetIndex;
			}
			else
			{
				newSetIndex += 1;
				newSetIndex = newSetIndex;
			}
		}

		if (newSetIndex >= OptModel.Count)
		{
			newSetIndex = 0;
		}

		FlushForm(newSetIndex, forVTrans);
		return true;
	}

	public void FlushForm(int modeTurnIndex, bool forVTrans)
	{
		//強制的に形態を変える(二式覚醒とかで利用)
		SetForm(modeTurnIndex, !forVTrans, model.ActionIndexByForm);
		FormChange(forVTrans);
		ResetSkillInterruption();
		SetCurrentSkillController();
		SetCurrentSkillController2();
	}

	public void SetForm(int form_index, bool useRangeChoice=true, int manual_act_index=0)
	{
		model.FormIndex = form_index;

		int actIdx = manual_act_index;
		if (useRangeChoice)
		{
			// The slot is drawn among the form's actions. A manual index of -1, left after a
			// reset, is clamped to slot 0.
			actIdx = Mathfx.Range(Mathfx.Rkey.BossForm, 0, OptModel.GetForms(form_index).Count);
		}

		if (actIdx < 0)
		{
			actIdx = 0;
		}

		model.ActionIndexByForm = actIdx;

		// The form's move range for that slot replaces the model's range, and the range type is
		// derived from its dimensions.
		int[,] rge = OptModel.GetForms(form_index).MvRge(actIdx);
		model.SetRge(rge);
		model.SetRgeType(model.MvRgeLengthesToRgeTypeFor2x2(rge));

		BackupForm(true, true);
	}

	private bool SetCrazyForm()
	{
		int actIndex = model.ActionIndexByForm;

		// The range is updated every turn. The effect and the controller rebuild happen only on
		// first entry or when the rolled slot differs.
		int newIndex = Mathfx.Range(Mathfx.Rkey.BossForm, 0, OptModel.crz.Count);
		model.ActionIndexByForm = newIndex;
		int[,] rge = OptModel.crz.MvRge(newIndex);
		model.SetRge(rge);
		model.SetRgeType(model.MvRgeLengthesToRgeTypeFor2x2(rge));

		if (!model.IsCrazy || actIndex != newIndex)
		{
			model.IsCrazy = true;
			FormChange();
			ResetSkillInterruption();
			SetCurrentSkillController();
			SetCurrentSkillController2();
			return true;
		}
		else
		{
			ResetSkillInterruption();
			return false;
		}
	}

	private bool SetDestroyForm()
	{
		int actIndex = model.ActionIndexByForm;

		int newIndex = Mathfx.Range(Mathfx.Rkey.BossForm, 0, OptModel.des.Count);
		model.ActionIndexByForm = newIndex;
		int[,] rge = OptModel.des.MvRge(newIndex);
		model.SetRge(rge);
		model.SetRgeType(model.MvRgeLengthesToRgeTypeFor2x2(rge));

		if (!model.IsDestroy || actIndex != newIndex)
		{
			model.IsDestroy = true;
			FormChange();
			ResetSkillInterruption();
			SetCurrentSkillController();
			SetCurrentSkillController2();
			return true;
		}
		else
		{
			ResetSkillInterruption();
			return false;
		}
	}

	private void ResetSkillInterruption()
	{
		model.SkillInterruption = 0;
		model.SkillInterruption2 = 0;
	}

	public void ReturnForm(bool playEffect = true)
	{
		if (playEffect)
		{
			// The effect variant follows Attr when SetAttr(None, true) reports true, and is the
			// neutral one otherwise.
			GameObject effect = SetAttr(GameUtility.Attr.None, true) ? GameFactory.Instance.CreateLargeUnitChangeEffect(Attr, true) : GameFactory.Instance.CreateLargeUnitChangeEffect(GameUtility.Attr.None, true);
			PlayEffect(effect, Vector2.zero, 0, layer1, null);
		}

		if (showAttackArrow)
		{
			SetAttackArrow(true);
		}
	}

	private void FormChange(bool forVTrans=false)
	{
		GameUtility.Attr attr = GameUtility.Attr.None;
		// During a visual transform, crazy and destroy attributes are ignored and the current
		// form's slot is used. With no form the attribute stays None.
		if (!forVTrans && model.IsCrazy)
		{
			attr = OptModel.crz.Attr(model.ActionIndexByForm);
		}
		else if (!forVTrans && model.IsDestroy)
		{
			attr = OptModel.des.Attr(model.ActionIndexByForm);
		}
		else
		{
			int idx = model.FormIndex;
			if (idx >= 0)
			{
				attr = GetAttr(idx, model.ActionIndexByForm);
			}
		}

		if (forVTrans)
		{
			//変身台詞を抑制し、エフェクトを表示しない
			SetAttr(attr, false);
		}
		else
		{
            GameObject effect = SetAttr(attr, true) ? GameFactory.Instance.CreateLargeUnitChangeEffect(Attr, false) : GameFactory.Instance.CreateLargeUnitChangeEffect(GameUtility.Attr.None, false);
			PlayEffect(effect, Vector2.zero, 0, layer1, null);
			// The form name stays for 1.8 s. It uses the Accessory style when the current Skill
			// has already been recorded by MemoryLS.
			ShowMsg(GetFormName(), GamePlayManager.Instance.HasMemoryLS(Skill) ? SHOW_MSG_TYPE.Accessory : SHOW_MSG_TYPE.Normal, 1.8f);
		}

		if (showAttackArrow)
		{
			SetAttackArrow(true);
		}
	}

	public override string GetFormName()
	{
		string msg = null;
		if (model.IsCrazy)
		{
			msg = OptModel.crz.Cmd(model.ActionIndexByForm);
		}
		else if (model.IsDestroy)
		{
			msg = OptModel.des.Cmd(model.ActionIndexByForm);
		}
		else
		{
			int idx = model.FormIndex;
			if (idx >= 0)
			{
				msg = Cmd(idx, model.ActionIndexByForm);
			}
		}
		// Null when there is no form. ShowMsg ignores null and empty text, so nothing is shown.
		return msg;
	}

	public override void ShowMsg(string msg, SHOW_MSG_TYPE type, float delayTime=0f)
	{
		if (!string.IsNullOrEmpty(msg))
		{
			msgCtl.Show(msg, type);
			if (!Mathf.Approximately(delayTime, 0f))
			{
				// The hide is scheduled by method name through Invoke. Each call with a delay
				// queues its own hide.
				Invoke("HideMsgAfterDelay", delayTime);
			}
		}
	}

	public void ShakeMsg()
	{
		msgCtl.Shake();
	}

	private void ChangeWhiteBgMsg()
	{
		msgCtl.ChangeBgColorToWhite();
	}

	private void HideMsgAfterDelay()
	{
		HideMsg();
	}

	public override void HideMsg(Action whenEnd = null)
	{
		msgCtl.Hide(true, () =>
		{
			// whenEnd runs only after the hide animation completes and the current frame has
			// ended.
			StartCoroutine(FinishHideMsg(whenEnd));
		});
	}

	IEnumerator FinishHideMsg(Action whenEnd)
	{
		yield return new WaitForEndOfFrame();

		if (whenEnd != null)
		{
			whenEnd();
		}
	}

	public override LUnitOptOneTimeModel GetOneTimeData()
	{
		if (OptModel.oneTimes == null)
		{
			return null;
		}

		int idx = model.FormIndex;

		for (int i = 0; i < OptModel.oneTimes.Length; i++)
		{
			LUnitOptOneTimeModel tmp = OptModel.oneTimes[i];

			if (tmp == null)
			{
				continue;
			}

			if (tmp.flg == (int)SkillOneTimeKind.MultiHp)
			{
				//MultiHpはUnitControllerのHpアクセサでしか使わない
				continue;
			}

			// targets is a bitmask of form indexes, and 0 means every form: targets 5 (binary 101)
			// applies to forms 0 and 2. With FormIndex -1, C# masks the shift count to 31, the
			// mask becomes negative, and only entries with targets 0 match.
			if (tmp.targets == 0 || (tmp.targets & (1 << idx)) > 0)
			{
				//ハーデス用判定
				if (isHadesOneTime(tmp.flg))
				{
					continue;
				}

				// Entries are checked in table order. In Priority mode, the first used entry that
				// applies to this form stops the search, so the ones after it never fire.
				if (model.OptOneTimes[i])
				{
					if (OptModel.oneTimeMode == LUnitOptMasterModel.OneTimeMode.Priority)
					{
						// 1回きり条件が終わっていて、ループ設定ならここで終了(誘発しない)
						break;
					}
				}
				else
				{
					//暴走化には必ず条件もあるものとする
					Func<int,bool,bool> act = GetOneTimeAction(tmp.flg);
					// Kinds without a one-time handler are skipped. Entries are not marked used
					// here, so GetLargeSkillPriority and OnSkill each evaluate the conditions
					// again, and random conditions roll afresh.
					if (act == null)
					{
						continue;
					}

					//行動確定(優先度は暫定)
					if (act(tmp.flgPrm,tmp.Always))
					{
						return tmp;
					}
				}
			}
		}
		return null;
	}

	public void GetOneTimeHadesData(Stack<GameMainController.HadesSkillQueueData> stack)
	{
		if (OptModel.oneTimes == null)
		{
			return;
		}

		for (int i = 0; i < OptModel.oneTimes.Length; i++)
		{
			LUnitOptOneTimeModel tmp = OptModel.oneTimes[i];

			// Unlike GetOneTimeData, target forms and used flags are ignored. Every passing Hades
			// entry is pushed, so the last matching entry is popped first.
			if (tmp == null || !isHadesOneTime(tmp.flg))
			{
				continue;
			}

			Func<int,bool> act = GetOneTimeHadesAction(tmp.flg);
			if (act == null)
			{
				continue;
			}

			if (act(tmp.flgPrm))
			{
				GameMainController.HadesSkillQueueData data = new GameMainController.HadesSkillQueueData(this, tmp.skill, tmp.skill_2nd);
				stack.Push(data);
			}
		}
	}

	private bool isHadesOneTime(int otFlg)
	{
		return otFlg >= (int)SkillOneTimeKind.HadesCounts && otFlg <= (int)SkillOneTimeKind.HadesCountsDark;
	}

	private bool isNotHadesOneTime(int otFlg)
	{
		return !isHadesOneTime(otFlg);
	}

	private bool ChkRandom(int val)
	{
		// 指定値ルーレット
		int roll = Mathfx.Range(Mathfx.Rkey.BossRandom, 0, 100);
		// A roll from 0 to 99 below val: val 25 passes on 25 of the 100 values.
		if (roll < val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimeRandom(int val, bool always)
	{
		// 指定値ルーレット
		int roll = Mathfx.Range(Mathfx.Rkey.BossRandom, 0, 100);
		if (roll < val)
		{
			return true;
		}

		return false;
	}

	private bool ChkZanHp(int val)
	{
		// 体力判定
		long maxHp = GamePlayManager.Instance.IsCoopFortress ? GamePlayManager.Instance.FortressBossOrgHp : MaxHp;
		// The percentage is truncated. Hp 3333 of 10000 gives 33, so val 33 or more passes. Coop
		// fortress battles measure against the fortress boss's original HP.
		int zanHpPercent = (int)((Hp * 100.0d) / maxHp);
		if (zanHpPercent <= val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimeZanHp(int val, bool always)
	{
		if ( always == true )
		{
			// With always set, the check passes if any large enemy passes it, this unit included.
			// Every enemy with a nonzero Size is cast to LargeUnitController.
			List<UnitController> units = UnitRoot.GetEnemyUnits();
			for( int i=0; i<units.Count; i++ )
			{
				UnitController unit = units[i];
				if ( unit.Size == 0/*UnitReference.UnitSize.Normal*/ )
				{
					continue;
				}
				LargeUnitController lunit = (LargeUnitController)unit;
				if ( lunit.ChkOneTimeZanHp(val, false) == true )
				{
					return true;
				}
			}
		}
		else
		{
			// 体力判定
			long maxHp = GamePlayManager.Instance.IsCoopFortress ? GamePlayManager.Instance.FortressBossOrgHp : MaxHp;
			int zanHpPercent = (int)((Hp * 100.0d) / maxHp);
			if (zanHpPercent <= val)
			{
				return true;
			}
		}

		return false;
	}

	private bool ChkTotalDmg(int val)
	{
		if (TotalDmg >= val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimeTotalDmg(int val, bool always)
	{
		if ( always == true )
		{
			List<UnitController> units = UnitRoot.GetEnemyUnits();
			for( int i=0; i<units.Count; i++ )
			{
				UnitController unit = units[i];
				if ( unit.Size == 0/*UnitReference.UnitSize.Normal*/ )
				{
					continue;
				}
				LargeUnitController lunit = (LargeUnitController)unit;
				if ( lunit.ChkOneTimeTotalDmg(val, false) == true )
				{
					return true;
				}
			}
		}
		else		
		{
			if (TotalDmg >= val)
			{
				return true;
			}
		}

		return false;
	}

	private bool ChkUsedSkill(int val)
	{
		//ならずもの数が使った数ではなく、ならずものが使った数なので変更
		if (model.IsPlayerUsedSkill((SkillKind)val))
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimeUsedSkill(int val, bool always)
	{
		if ( always == true )
		{
			List<UnitController> units = UnitRoot.GetEnemyUnits();
			for( int i=0; i<units.Count; i++ )
			{
				UnitController unit = units[i];
				if ( unit.Size == 0/*UnitReference.UnitSize.Normal*/ )
				{
					continue;
				}
				LargeUnitController lunit = (LargeUnitController)unit;
				if ( lunit.ChkOneTimeUsedSkill(val, false) == true )
				{
					return true;
				}
			}
		}
		else
		{
			//ならずもの数が使った数ではなく、ならずものが使った数なので変更
			if (model.IsPlayerTurnUsedSkill((SkillKind)val))
			{
				return true;
			}
		}

		return false;
	}

	private bool ChkMaxCombo(int val)
	{
		if (ReceiveMaxCombo >= val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimeMaxCombo(int val, bool always)
	{
		if ( always == true )
		{
			List<UnitController> units = UnitRoot.GetEnemyUnits();
			for( int i=0; i<units.Count; i++ )
			{
				UnitController unit = units[i];
				if ( unit.Size == 0/*UnitReference.UnitSize.Normal*/ )
				{
					continue;
				}
				LargeUnitController lunit = (LargeUnitController)unit;
				if ( lunit.ChkOneTimeMaxCombo(val, false) == true )
				{
					return true;
				}
			}
		}
		else
		{
			// Compared against the one-time combo counter, not ReceiveMaxCombo.
			if (ReceiveOneTimeMaxCombo >= val)
			{
				return true;
			}
		}

		return false;
	}

	private bool ChkPassTurn(int val)
	{
		if (GamePlayManager.Instance.LargeEnemyTurnCount >= val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimePassTurn(int val, bool always)
	{
		// The one-time version needs the exact turn: val 3 fires only on turn 3, while ChkPassTurn
		// passes on every turn from 3 on. It ignores always.
		if (GamePlayManager.Instance.LargeEnemyTurnCount == val)
		{
			return true;
		}

		return false;
	}

	private bool ChkSelfPassTurn(int val)
	{
		if (model.PassTurn >= val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimeSelfPassTurn(int val, bool always)
	{
		if ( always == true )
		{
			List<UnitController> units = UnitRoot.GetEnemyUnits();
			for( int i=0; i<units.Count; i++ )
			{
				UnitController unit = units[i];
				if ( unit.Size == 0/*UnitReference.UnitSize.Normal*/ )
				{
					continue;
				}
				LargeUnitController lunit = (LargeUnitController)unit;
				if ( lunit.ChkOneTimeSelfPassTurn(val, false) == true )
				{
					return true;
				}
			}
		}
		else
		{
			// Exact match on the unit's own turn count, unlike the ≥ test in ChkSelfPassTurn.
			if (model.PassTurn == val)
			{
				return true;
			}
		}

		return false;
	}

	public bool ChkOneTimeHadesCounts(int val)
	{
		int c = Model.HadesCountsTotal;
		// A zero or negative threshold never fires.
		return val > 0 && c >= val;
	}

	public bool ChkOneTimeHadesCountsFire(int val)
	{
		int c = Model.HadesCountsFire;
		return val > 0 && c >= val;
	}

	public bool ChkOneTimeHadesCountsWater(int val)
	{
		int c = Model.HadesCountsWater;
		return val > 0 && c >= val;
	}

	public bool ChkOneTimeHadesCountsWood(int val)
	{
		int c = Model.HadesCountsWood;
		return val > 0 && c >= val;
	}

	public bool ChkOneTimeHadesCountsHoly(int val)
	{
		int c = Model.HadesCountsHoly;
		return val > 0 && c >= val;
	}

	public bool ChkOneTimeHadesCountsDark(int val)
	{
		int c = Model.HadesCountsDark;
		return val > 0 && c >= val;
	}

	private bool ChkPlayerUnitNum(int val)
	{
		if (UnitRoot.GetPlayerUnits(true).Count <= val)
		{
			return true;
		}

		return false;
	}

	public bool ChkOneTimePlayerUnitNum(int val, bool always)
	{
		// Passes when the player side has val units or fewer in the list that GetPlayerUnits(true)
		// returns.
		if (UnitRoot.GetPlayerUnits(true).Count <= val)
		{
			return true;
		}

		return false;
	}

	private bool ChkPlayerOneUnitHp(int val)
	{
		List<UnitController> list = UnitRoot.GetPlayerUnits(false);
		for (int i = 0; i < list.Count; i++)
		{
			// Passes if any listed player unit has at least val HP.
			if (list[i].Hp >= val)
			{
				return true;
			}
		}

		return false;
	}

	/*
	 * まかい＠ハーデスが、切り替わった後の味方ユニットのHPによって攻撃(→ターン数で形態変化)
	 */
	public bool ChkOneTimePlayerOneUnitHp(int val, bool always)
	{
		List<UnitController> list = UnitRoot.GetPlayerUnits(false);
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Hp >= val)
			{
				return true;
			}
		}

		return false;
	}

	private bool ChkPlayerOneUnitHpPercent(int val)
	{
		List<UnitController> list = UnitRoot.GetPlayerUnits(false);
		for (int i = 0; i < list.Count; i++)
		{
			// Hp 450 of MaxHp 600 gives 0.75, which passes val 75 or lower.
			double rate = ((double)list[i].Hp) / ((double)list[i].MaxHp);
			if (rate >= ((double)val)/100.0d)
			{
				return true;
			}
		}

		return false;
	}

	public bool ChkOneTimePlayerOneUnitHpPercent(int val, bool always)
	{
		List<UnitController> list = UnitRoot.GetPlayerUnits(false);
		for (int i = 0; i < list.Count; i++)
		{
			double rate = ((double)list[i].Hp) / ((double)list[i].MaxHp);
			if (rate >= ((double)val)/100.0d)
			{
				return true;
			}
		}

		return false;
	}

	private void GetIDGroupUnitsList(List<int> ids, int searchMaxEvolvedId)
	{
		// Collects the id and every id it leads to, trying evolution, then awaken dash, then
		// awaken, until a lookup finds nothing.
		while (searchMaxEvolvedId > 0)
		{
			ids.Add(searchMaxEvolvedId);

			UnitMasterModel model = MasterManager.Instance.GetEvolutionUnit(searchMaxEvolvedId);
			if (model == null)
			{
				model = MasterManager.Instance.GetAwakenDashUnit(searchMaxEvolvedId);
				if (model == null)
				{
					model = MasterManager.Instance.GetAwakenUnit(searchMaxEvolvedId);
				}
			}

			if (model == null)
			{
				break;
			}
			else
			{
				searchMaxEvolvedId = model.Id;
			}
		}
	}

	public bool ChkOneTimePlayerHasMonsterId_100(int val, bool always)
	{
		// Every one-time monster-id wrapper ignores always. The number in the name is the HP
		// percentage passed to ChkHasMonsterId, and Dead passes 0.
		return ChkPlayerHasMonsterId_100(val);
	}

	public bool ChkOneTimeEnemyHasMonsterId_100(int val, bool always)
	{
		return ChkEnemyHasMonsterId_100(val);
	}

	public bool ChkPlayerHasMonsterId_100(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Player, 100);
	}

	public bool ChkEnemyHasMonsterId_100(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Enemy, 100);
	}

	public bool ChkOneTimePlayerHasMonsterId_50(int val, bool always)
	{
		return ChkPlayerHasMonsterId_50(val);
	}

	public bool ChkOneTimeEnemyHasMonsterId_50(int val, bool always)
	{
		return ChkEnemyHasMonsterId_50(val);
	}

	public bool ChkPlayerHasMonsterId_50(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Player, 50);
	}

	public bool ChkEnemyHasMonsterId_50(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Enemy, 50);
	}

	public bool ChkOneTimePlayerHasMonsterId_30(int val, bool always)
	{
		return ChkPlayerHasMonsterId_30(val);
	}

	public bool ChkOneTimeEnemyHasMonsterId_30(int val, bool always)
	{
		return ChkEnemyHasMonsterId_30(val);
	}

	public bool ChkPlayerHasMonsterId_30(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Player, 30);
	}

	public bool ChkEnemyHasMonsterId_30(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Enemy, 30);
	}

	public bool ChkOneTimePlayerHasMonsterId_1(int val, bool always)
	{
		return ChkPlayerHasMonsterId_1(val);
	}

	public bool ChkOneTimeEnemyHasMonsterId_1(int val, bool always)
	{
		return ChkEnemyHasMonsterId_1(val);
	}

	public bool ChkPlayerHasMonsterId_1(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Player, 1);
	}

	public bool ChkEnemyHasMonsterId_1(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Enemy, 1);
	}

	public bool ChkOneTimePlayerHasMonsterId_Dead(int val, bool always)
	{
		return ChkPlayerHasMonsterId_Dead(val);
	}

	public bool ChkOneTimeEnemyHasMonsterId_Dead(int val, bool always)
	{
		return ChkEnemyHasMonsterId_Dead(val);
	}

	public bool ChkPlayerHasMonsterId_Dead(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Player, 0);
	}

	public bool ChkEnemyHasMonsterId_Dead(int val)
	{
		return ChkHasMonsterId(val, GameUtility.UnitStand.Enemy, 0);
	}

	public bool ChkTransformTakenDamageCommon(int val)
	{
		// TransformedHpPercent 80 and val 30 give 50, so the check passes once HP is at or below
		// 50%. A result outside 1–100 never passes.
		int basis = Model.TransformedHpPercent - val;

		if (basis <= 0 || basis > 100)
		{
			return false;
		}

		if (SkillHelper.GetHpPercentWithFix(Hp, MaxHp) <= basis)
		{
			// Passing has a side effect: the unit is queued with the game controller as a living
			// transform.
			return RegistLivingTransformable();
		}

		return false;
	}

	public bool ChkTransformTakenDamage(int val)
	{
		return ChkTransformTakenDamageCommon(val);
	}

	public bool ChkTransformPerfectRegistBroken(int val)
	{
		return ChkOneTimeTransformPerfectRegistBroken(val, false);
	}

	public bool ChkOneTimeTransformTakenDamage(int val, bool always)
	{
		return ChkTransformTakenDamageCommon(val);
	}

	public bool ChkOneTimeTransformPerfectRegistBroken(int val, bool always)
	{
		if (!HasAbility(GameUtility.AbilityType.HyperRegistAbility))
		{
			return false;
		}
		else if (Model.HyperRegistAbilityHp <= 0)
		{
			bool result = RegistLivingTransformable();
			if (result)
			{
				PlayEffectHyperRegistBroken();
			}
			return result;
		}

		return false;
	}

	private bool RegistLivingTransformable()
	{
		// Requires the living-transform flag, consciousness, and no enemy turn skip. The unit is
		// also checked to be attached to a game controller.
		if (!Model.IsLivingTransform || !HasConsciousness || AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Enemy))
		{
			return false;
		}
		else if (unitRoot == null || unitRoot.GameMain == null)
		{
			return false;
		}

		((GameMainController)unitRoot.GameMain).AddTransformUnit(Uid);

		return true;
	}

	public bool ChkHasMonsterId(int id, GameUtility.UnitStand targetStand, int check_per)
	{
		ids_ChkHasMonsterId.Clear();

		// The percentage is clamped to 0–100, and 0 means the check looks for dead units.
		if (check_per < 0)
		{
			check_per = 0;
		}
		else if (100 < check_per)
		{
			check_per = 100;
		}

		// An id of 0 is a wildcard that matches any unit. Any other id expands to its evolution
		// and awaken group.
		if (id == 0)
		{
			ids_ChkHasMonsterId.Add(0);
		}
		else
		{
			GetIDGroupUnitsList(ids_ChkHasMonsterId, id);
		}

		long fieldCount = 0;
		for (int i = 0; i < ids_ChkHasMonsterId.Count; i++)
		{
			fieldCount += GamePlayManager.Instance.GetIdUnitCount(ids_ChkHasMonsterId[i], targetStand);
		}

		// The per-id counts act as a quick test before the unit list is scanned.
		if (fieldCount > 0 && ids_ChkHasMonsterId != null && ids_ChkHasMonsterId.Count > 0)
		{
			List<GameUnitModel> list;
			if (UnityUtility.isPlayer(targetStand))
			{
				list = GamePlayManager.Instance.Player.Units(0, true);
			}
			else
			{
				list = new List<GameUnitModel>(GamePlayManager.Instance.Enemy.Units(GamePlayManager.Instance.AreaIndex, GamePlayManager.IsBattle));
			}

			for (int i = 0; list != null && i < list.Count; i++)
			{
				// Graved units and this unit never count. Dead units count only when the
				// percentage is 0.
				if (check_per > 0 && (list[i].Dead || list[i].Grave))
				{
					continue;
				}
				else if (check_per == 0 && list[i].Grave)
				{
					continue;
				}
				else if (list[i].Uid == Uid)
				{
					continue;
				}

				if (ids_ChkHasMonsterId.Contains(list[i].Id) || ids_ChkHasMonsterId.Contains(0))
				{
					// With a percentage of 0, only a dead match returns true. With a positive one,
					// a living match whose HP percentage is at or below it does: 100 accepts any
					// living match.
					if (list[i].Dead)
					{
						if (check_per == 0)
						{
							return true;
						}
					}
					else
					{
						UnitController unit = unitRoot.GetUnitController(list[i].Uid);
						if (unit == null)
						{
							continue;
						}
						int result_per = SkillHelper.GetHpPercentWithFix(unit.Hp, unit.MaxHp);

						if (result_per <= check_per && check_per > 0)
						{
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	public override void Continue()
	{
		ResetForContinue();
	}

	public void ClearCrazyDestroyFlags()
	{
		model.IsDestroy = false;
		model.IsCrazy = false;
	}

	public void ResetForContinue(bool forTransform=false)
	{
		// The crazy and destroy flags are cleared first because BackupForm does nothing while
		// either is set. Transforms keep the drain and combo state.
		ClearCrazyDestroyFlags();
		model.FormIndex = -1;
		model.ActionIndexByForm = -1;
		model.RevertRge();
		BackupForm(true, true);
		SetAttr(GameUtility.Attr.None, false);
		ResetSkillInterruption();

		if (!forTransform)
		{
			ClearParamDrain();
			ResetMaxCombo(false);
		}
	}

#region MULTI_HP

	/// <summary>
	/// -1 means not searched yet, -2 means searched and none found, and 0 or more is the index of
	/// the multi-HP entry. ResetMultiHpOptIndex forces a new search.
	/// </summary>
	private int multiHpOptIndex = -1;

	public override void ResetMultiHpOptIndex()
	{
		multiHpOptIndex = -1;
	}

	protected override bool IsMultiHp
	{
		get
		{
			if (multiHpOptIndex == -1)
			{
				for (int i = 0; OptModel.oneTimes != null && i < OptModel.oneTimes.Length; i++)
				{
					if(OptModel.oneTimes[i] != null && OptModel.oneTimes[i].flg == (int)SkillOneTimeKind.MultiHp)
					{
						multiHpOptIndex = i;
						break;
					}
				}

				if (multiHpOptIndex == -1)
				{
					multiHpOptIndex = -2;
				}
			}
			return multiHpOptIndex >= 0;
		}
	}

	protected override int MultiHpMax
	{
		get
		{
			if(IsMultiHp)
			{
				// flgPrm packs two values: 305 gives a maximum of 3 (305 / 100) and a minimum of 5
				// (305 % 100).
				int val = OptModel.oneTimes[multiHpOptIndex].flgPrm;
				return val/100;
			}
			return 0;
		}
	}

	protected override int MultiHpMin
	{
		get
		{
			if(IsMultiHp)
			{
				int val = OptModel.oneTimes[multiHpOptIndex].flgPrm;
				return val%100;
			}
			return 0;
		}
	}

	protected override bool HasMultiHpLastSkill
	{
		get
		{
			int i = 0;
			// Scans for any entry of the last-skill kind, whichever form it targets.
			for (i = 0; i < OptModel.oneTimes.Length; i++)
			{
				if (OptModel.oneTimes[i] != null && OptModel.oneTimes[i].flg == (int)SkillOneTimeKind.MultiHpLastSkill)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool ChkOneTimeMultiHpReset(int val, bool always)
	{
		//MultiHp設定あり、リセットフラグON
		return IsMultiHp && model.IsMultiHpReset;
	}

	public bool ChkOneTimeMultiHpLastSkill(int val, bool always)
	{
		if (!IsMultiHp)
		{
			return false;
		}

		// Fires only when HP and the remaining multi-HP count are both 0 and the last-skill flag
		// is set. OnSkill and PlaySkillCallBack clear the flag after the skill.
		return Hp == 0 && MultiHpNum == 0 && model.IsMultiHpLastSkill;
	}

#endregion MULTI_HP

}
