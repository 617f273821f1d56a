/*
 * Shows the result screen after a boss battle. It slides in from above, then counts the damage up
 * from 0 while the boss HP bar shrinks from its pre-battle ratio to the current one. Show calls
 * Initialize, which reads the boss, damage and HP from GamePlayManager, and ShowAnimation starts
 * the damage animation 0.3 seconds after the slide ends. The home button is enabled when the
 * damage animation stops or is cancelled. GoToHome uses GvmResuleCode to decide whether a dialog
 * comes before the Show callback.
 */
using System;
using UnityEngine;

public class GvmResultViewController : MonoBehaviour, IGameOverlayView
{
	private enum AnimState : int
	{
		None,
		Damage,
	}

	private readonly string TAG = "GvmResultViewController";

	private delegate void AnimationHandler(float deltaTime);
	private delegate void CancelAction();

	public GameObject bossNameObj;
	private UIShadowTextController bossName;

	public GameObject bossLvObj;
	private UIShadowTextController bossLv;

	public GameObject damageObj;
	private UIShadowTextController damageText;
	private long damage;
	/// <summary>
	/// Displayed damage, stored as a long and clamped at 0; the text updates only when the value
	/// changes.
	/// </summary>
	private long Damage
	{
		get
		{
			return damage;
		}
		set
		{
			if (damage == value) return;

			damage = value;
			if (damage < 0)
			{
				damage = 0;
			}
			damageText.Text = damage.ToString();
		}
	}


	public GameObject hpBarObj;
	private tk2dSlicedSprite hpBar;
	private Vector2 hpBarDim;
	private float hpBarRate;

	/// <summary>
	/// Boss HP fraction; only the width scales, against the full bar size captured in Awake.
	/// </summary>
	private float HpBarRate
	{
		get
		{
			return hpBarRate;
		}
		set
		{
			hpBarRate = value;
			hpBar.dimensions = new Vector3(hpBarRate * hpBarDim.x, hpBarDim.y);
		}
	}

	private bool isShowAnimation = false;
	private float showAnimationTimer = 0.0f;
	public float showAnimationTime = 0.3f;
	private float showAnimationLength;

	[SerializeField]
	float animationTimer = 0.0f;
	float damageAnimationTime = 1.0f;
	float maxAnimTime = 3.0f;

	[SerializeField]
	public GameObject HomeBtn;
	private tk2dUIButton homeBtn;

	void Awake()
	{
		damageText = damageObj.GetComponent<UIShadowTextController>();
		hpBar = hpBarObj.GetComponent<tk2dSlicedSprite>();
		homeBtn = HomeBtn.GetComponent<tk2dUIButton>();
		hpBarDim = hpBar.dimensions;

		bossName = bossNameObj.GetComponent<UIShadowTextController>();
		bossLv = bossLvObj.GetComponent<UIShadowTextController>();
	}

	void Start()
	{
		this.gameObject.transform.localPosition = new Vector3(0, GameManager.Instance.GetScreen().y, 0);
		homeBtn.Disable = true;
		SoundManager.Instance.PlayMusic(95); // BGM

	}

	private AnimState animState = AnimState.None;

	private Action callBack;
	private bool isStop = false;

	void Update()
	{
		var deltaTime = Time.deltaTime;
		ShowAnimation(deltaTime);

		if (isStop)
		{
			return;
		}

		// Indexed by animState, so the order must follow the enum; None maps to null.
		AnimationHandler[] animations = new AnimationHandler[]
		{
			null,
			DamageAnimation,
		};

		AnimationHandler executer = animations[(int)animState];
		if (executer != null)
		{
			executer(deltaTime);
		}
	}

	private void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation) return;

		showAnimationTimer += deltaTime;
		if (showAnimationTimer < showAnimationTime)
		{
			var t = (float)Math.Sin((90f * showAnimationTimer / showAnimationTime) * Mathf.Deg2Rad);
			var y = Mathf.Lerp(showAnimationLength, 0, t);
			this.gameObject.transform.localPosition = new Vector3(0, y, 0);
		}
		else
		{
			this.gameObject.transform.localPosition = Vector3.zero;
			showAnimationTimer = 0.0f;
			isShowAnimation = false;

			// Invoked by method name, so renaming StartDamageAnimation fails only at runtime.
			Invoke("StartDamageAnimation", 0.3f);
		}
	}


	private bool cached;
	private long gvmDamage;
	private float startHpRate;
	private float endHpRate;

	/// <summary>
	/// A cancel jumps straight to the final damage and bar. Otherwise the number rises linearly
	/// while the bar follows a smoothstep curve, and StopDamageAnimation sets both to their final
	/// values.
	/// </summary>
	private void DamageAnimation(float deltaTime)
	{
		if (cancelDamage)
		{
			StopDamageAnimation();

			cancelDamage = false;
			return;
		}

		animationTimer += deltaTime;

		if (animationTimer < damageAnimationTime)
		{
			var per = animationTimer / damageAnimationTime;
			Damage = (long)(gvmDamage * Mathf.Lerp(0, 1, per));
			HpBarRate = Mathf.SmoothStep(startHpRate, endHpRate, per);

			SoundManager.Instance.PlayCountUp();
		}
		else
		{
			StopDamageAnimation();
		}
	}

	private void StartDamageAnimation()
	{
		animationTimer = 0.0f;
		animState = AnimState.Damage;
	}

	/// <summary>
	/// Runs on both completion and cancel, leaving the Damage state and enabling the home button.
	/// </summary>
	private void StopDamageAnimation()
	{
		Damage = gvmDamage;
		HpBarRate = endHpRate;
		animationTimer = 0.0f;
		animState = AnimState.None;
		homeBtn.Disable = false;
	}

	public void Build(IGameMain helper, bool _cached)
	{
	}

	public bool AnimPlaying
	{
		get
		{
			return false;
		}
	}

	public bool Cached
	{
		get
		{
			return cached;
		}
	}

	public void Show(Action _callback, bool animated, Action effectCallback)
	{
		callBack = _callback;
		if (isShowAnimation)
		{
			return;
		}

		Initialize();

		showAnimationLength = GameManager.Instance.GetScreen().y;
		isShowAnimation = true;
	}

	private void Initialize()
	{
		GameUnitModel boss = GamePlayManager.Instance.BossUnit;
		bossName.Text = MasterManager.Instance.GetUnit(boss.Id).name;
		bossLv.Text = string.Format("Lv.{0}", boss.Lv);

		gvmDamage = GamePlayManager.Instance.GvmDamage;
		// Uses 0.1 second per damage point, capped at maxAnimTime: 12 damage takes 1.2 seconds and
		// 50 or more take 3. Damage above int.MaxValue is clamped first. With 0 damage the length
		// is 0, so the animation stops on its first frame.
		damageAnimationTime = (gvmDamage > int.MaxValue ? int.MaxValue : gvmDamage) * 0.1f;
		if (damageAnimationTime > maxAnimTime)
		{
			damageAnimationTime = maxAnimTime;
		}

		// maxHp is a float, so both ratios divide in floating point: max 1000, pre-battle 800 and
		// current 650 move the bar from 0.8 to 0.65. Negative current HP counts as 0.
		float maxHp = GamePlayManager.Instance.BossUnit.MaxHp;
		startHpRate = GamePlayManager.Instance.GvmBossHp / maxHp;

		var hp = GamePlayManager.Instance.BossUnit.Hp;
		if (hp < 0)
		{
			hp = 0;
		}
		endHpRate = hp / maxHp;

		Damage = 0;
		HpBarRate = startHpRate;
	}

	public void Hide(Action callback)
	{
	}

	private bool cancelDamage = false;
	private void ReceiveMessageFromUFrame()
	{
		CancelAction[] methods = new CancelAction[]
		{
			null,
			CancelDamage,
		};

		CancelAction executer = methods[(int)animState];
		if (executer != null)
		{
			executer();
		}
	}

	private void CancelDamage()
	{
		if (!cancelDamage)
		{
			cancelDamage = true;
		}
	}

	private void GoToHome()
	{
		// GVM のUID退出に伴って、ギルドを脱退していたら。
		// 別のGVMに参加していたら、メッセージ表示して戻る
		string result = null;
		bool isDialog = false;
		// A boss or GVM update code restores the AP recover time and returns with no message. The
		// guild-out code also shows GVM_GUILD_OUT and returns only after OK. Any other code
		// returns at once.
		if (GamePlayManager.Instance.GvmResuleCode == WWW_ERROR_CODE.GvmBossUpdate ||
			 GamePlayManager.Instance.GvmResuleCode == WWW_ERROR_CODE.GvmUpdated)
		{
			isDialog = true;
		}

		if (GamePlayManager.Instance.GvmResuleCode == WWW_ERROR_CODE.GvmGuildOut)
		{
			result = StringUtility.GVM_GUILD_OUT;
			isDialog = true;
		}

		if (isDialog)
		{
			GuildManager.Instance.RestoreApRecoverTime();
			if (!string.IsNullOrEmpty(result))
			{
				DialogManager.Instance.ShowDialog(StringUtility.GVM_BATTLE_TITLE, result, StringUtility.OK, () =>
				{
					callBack(); // 終了してメイン画面に戻る
				}, false);
			}
			else
			{
				callBack();
			}
		}
		else
		{
			// 終了してメイン画面に戻る
			callBack();
		}
	}
}
