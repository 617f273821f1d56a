/*
 * Recovery field item. While visible, a one-second idle loop lights four particle lights one after
 * another and then blinks the heart. The heart's own blink and hide animations are also advanced
 * from this Update. Pausing stops the time fed to both and pauses the lights.
 */
using System;
using UnityEngine;

// 回復FI

public class RecoveryFieldItemController : FieldItemController
{
	public GameObject root;
	public GameObject heartObj;
	private RecoveryHeartController heat;

	public GameObject[] lightObjs;
	private ParticleLightController[] lights;

	/// <summary>
	/// Offsets in seconds within each one-second interval: 0, about 0.167, 0.333 and 0.5. lightObjs
	/// must hold at least four entries to match.
	/// </summary>
	private readonly float[] startLightTime = { 0f, 0.6f / 3.6f, 1.2f / 3.6f, 1.8f / 3.6f };
	private readonly float intervalTime = 1f;

	private bool[] lightFlgs = new bool[4];

	private bool isIdleAnimation;

	private float intervalTimer;

	// Use this for initialization
	void Awake()
	{
		heat = heartObj.GetComponent<RecoveryHeartController>();
		lights = new ParticleLightController[lightObjs.Length];
		int j = 0;
		for (int i = 0; i < lightObjs.Length; ++i)
		{
			GameObject obj = lightObjs[i];
			lights[j] = obj.GetComponent<ParticleLightController>();
			++j;
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	protected override void Update()
	{
		base.Update();

		// The inherited isPause freezes the idle loop and the heart by feeding them zero time.
		float deltaTime = isPause ? 0f : Time.deltaTime;
		IdleAnimation(deltaTime);
		heat.UpdateUI(deltaTime);
	}

	private void IdleAnimation(float deltaTime)
	{
		if (!isIdleAnimation) return;

		intervalTimer += deltaTime;

		if (intervalTimer < intervalTime)
		{
			for (int i = 0; i < startLightTime.Length; ++i)
			{
				if (lightFlgs[i]) continue;

				//時間に達したら光点灯
				if (intervalTimer > startLightTime[i])
				{
					if (lights[i] != null)
					{
						lights[i].On();
					}

					lightFlgs[i] = true;
				}
			}
		}
		else
		{
			//ハート点滅して元に戻る
			lightFlgs = new bool[4];
			heat.OnBlink();
			intervalTimer = 0f;
		}
	}

	public override void Show(bool animated = false)
	{
		// The animated argument is not passed on; the base call always shows without animation.
		base.Show(false);
		root.SetActive(visible);

		if (visible)
		{

			heat.OnBlink();
			lightFlgs = new bool[4];
			intervalTimer = 0f;
			isIdleAnimation = true;
		}
		else
		{
			intervalTimer = 0f;
			isIdleAnimation = false;
		}
	}

	public override void Hide(bool animated, System.Action whenEnd = null)
	{
		isIdleAnimation = false;

		if (visible)
		{

			// An animated hide waits for the heart's fade callback before destroying; otherwise
			// the object is destroyed at once.
			if (animated)
			{

				heat.Hide(() =>
				{

					GameFactory.Instance.DestroyFieldItem(this.gameObject);
				});

			}
			else
			{

				GameFactory.Instance.DestroyFieldItem(this.gameObject);
			}

		}
		else
		{

			GameFactory.Instance.DestroyFieldItem(this.gameObject);
		}
	}

	public override void Pause(bool flag)
	{
		base.Pause(flag);

		for (int i = 0; i < lights.Length; ++i)
		{
			var item = lights[i];
			item.IsPause = flag;
		}
	}

	protected override void SetAlpha(float alpha)
	{
		heat.SetAlpha(alpha);

		for (int i = 0; i < lights.Length; ++i)
		{
			var item = lights[i];
			item.SetAlpha(alpha);
		}
	}
}
