/*
 * Shows a unit's skill count and a pulsing seal icon. SetCount rewrites the number text only when
 * the value changes. Each Update pulses or hides the seal according to isSealed and shows the
 * counter whenever it holds text. Both take their alpha from the rate given to SetAlpha.
 */
using UnityEngine;

public class UnitSkillCounterView : MonoBehaviour
{
	// これにスキルカウントの数字の表示が入っているので、ここに数値を放り込む
	public GameObject SkillCounterObj = null;
	// SkillCounterObjに付けられている tk2dTextMesh
	tk2dTextMesh skillCounter = null;

	public GameObject sealObj = null;
	tk2dSprite sealIconSprite = null;

	private Vector3 defaultSkillCounterScale = Vector3.one;

	public int SkillReady
	{
		get { return skillReady; }
		set { skillReady = value; }
	}

	private bool isAnimSkillCount = false;
	private float skillCountAnimtimer;
	private readonly float SkillCountAnimtime = 0.4f;

	private float sealAnimationTimer;
	private float sealMinAlpha = 0.6f;

	// スキル発動準備が出来ているかどうか
	private int skillReady = 0;


	/// <summary>
	/// -255 means nothing shown yet, so the next SetCount always rewrites the text; Reset and a
	/// negative count restore it.
	/// </summary>
	private int last_set_count = -255;

	// 戦闘フリップ種別用のアルファ値の計算用
	private float alpha_rate = 1f;
	private bool isSealed = true;

	void Awake()
	{
		skillCounter = SkillCounterObj.GetComponent<tk2dTextMesh>();
		sealIconSprite = sealObj.GetComponent<tk2dSprite>();
		// 最初は表示を消しておく
		UnityUtility.Deactive(this.SkillCounterObj);
		UnityUtility.Deactive(this.sealObj);
	}

	public bool HasSkillCounter()
	{
		return this.skillCounter.text != string.Empty;
	}

	/// <summary>
	/// 前回設定したカウントを初期状態に戻す
	/// </summary>
	public void Reset()
	{
		this.last_set_count = -255;
	}

	/// <summary>
	/// スキルカウント値の設定
	/// </summary>
	public bool SetCount(int count)
	{
		SkillReady = count;

		if (this.skillCounter != null)
		{
			// A negative count clears the text, which makes UpdateSkillCount hide the counter.
			if (this.SkillReady < 0)
			{
				this.skillCounter.text = string.Empty;
				this.skillCounter.Commit();
				this.last_set_count = -255;
				return true;
			}

			if (this.last_set_count != this.SkillReady)
			{
				this.last_set_count = this.SkillReady;

				string str = UnityUtility.NumString(this.last_set_count);
				if (this.skillCounter.text != str)
				{
					// Hides the counter when the number changes; the next Update shows it again
					// because the text is no longer empty.
					StartGoAnimation();
				}

				this.skillCounter.text = str;
				this.skillCounter.Commit();
			}

			return true;
		}

		return false;
	}

	private void UpdateSkillCount()
	{
		// 値の反映
		this.skillCounter.color = new Color(this.skillCounter.color.r, this.skillCounter.color.g, this.skillCounter.color.b, this.alpha_rate);

		if (this.skillCounter.text != string.Empty)
		{
			// スキルが何かしらセットされている場合
			UnityUtility.Active(this.SkillCounterObj);

			// Sealが有効になっていたら有効化しているように見せる。逆も然り
			if (IsSealed)
			{
				UnityUtility.Active (this.sealObj);	
			}else{
				UnityUtility.Deactive (this.sealObj);

			}

		}
		else
		{
			UnityUtility.Deactive(this.SkillCounterObj);
		}
	}

	public void StartReadyAnimation()
	{
		UnityUtility.Deactive(this.SkillCounterObj);
	}

	public void StartGoAnimation()
	{
		UnityUtility.Deactive(this.SkillCounterObj);
	}

	void StartAnimationSkillCount()
	{
		isAnimSkillCount = true;
		skillCountAnimtimer = 0f;
	}

	void AnimationSkillCount()
	{
		if (!isAnimSkillCount)
		{
			return;
		}

		skillCountAnimtimer += Time.deltaTime;

		// Scale grows toward 1.25 times the default over 0.4 s, so it is 1.125 times at 0.2 s,
		// then snaps back to the default.
		if (skillCounter != null)
			skillCounter.gameObject.transform.localScale = Vector3.one * Mathf.Lerp(defaultSkillCounterScale.x, defaultSkillCounterScale.x * 1.25f, skillCountAnimtimer / SkillCountAnimtime);

		isAnimSkillCount = skillCountAnimtimer < SkillCountAnimtime;
		if (!isAnimSkillCount && skillCounter != null)
		{
			skillCounter.gameObject.transform.localScale = defaultSkillCounterScale;
		}
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		SealAnimation(deltaTime);
		UpdateSkillCount();
	}

	//スキルが封印されているか、いないか
	void SealAnimation(float deltaTime)
	{
		// When unsealed, the icon is made transparent and deactivated every frame.
		if (IsNotSealedSkill)
		{
			if (this.sealIconSprite != null)
			{
				if (this.sealObj.activeInHierarchy == true)
				{
					this.sealIconSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				}
			}
			UnityUtility.Deactive(sealObj); 
			return;
		}

		if (sealIconSprite == null || sealObj == null)
		{
			return;
		}

		UnityUtility.Active(sealObj);
		
		// SealAnimation
		this.sealAnimationTimer += deltaTime;
		float speed = 0.25f;
		float alpha = 1.0f;
		{
			float valueRange = (1f - sealMinAlpha);
			// Alpha follows Time.time with a 4 s period between 0.6 and 1.4, so a cosine of -1
			// gives 0.6. It is scaled by alpha_rate before clamping, so at rate 0.5 the peak of
			// 1.4 becomes 0.7.
			alpha = (Mathf.Cos(Time.time * Mathf.PI * 2f * speed) + 1f) * valueRange + sealMinAlpha; 
		}
		alpha *= alpha_rate;

		if (alpha > 1f)
		{
			alpha = 1f;
		}
		else if (alpha < 0f)
		{
			alpha = 0f;
		}

		this.sealIconSprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}

	/// <summary>
	/// 戦闘フリップ種別用の設定値
	/// </summary>
	public void SetAlpha(float alpha)
	{
		this.alpha_rate = alpha;
	}

	// 封印フラグを設定する。
	public bool IsSealed
	{
		get{ return this.isSealed;}
		set { this.isSealed = value; }
	}

	private bool IsNotSealedSkill
	{
		get { return !this.isSealed; }
	}
}
