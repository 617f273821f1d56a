/*
 * Drives an array of digit displays as one counter. The array index is the digit index, with
 * element 0 as the ones place. Every value change goes through the Now setter, which stores the
 * value and slides the whole group right by 24 units for each digit beyond the first. Change and
 * Dec push the value to every digit and then start each digit's Dec coroutine, offset by 0.065 s
 * per index, so the ones digit pops first.
 */
using UnityEngine;

public class HpGaugeRemainController : MonoBehaviour
{
	public HpGaugeNumController[] partsNum;

	private long now;

	private readonly int DIGIT_OFFSETX = 24;

	private readonly float delayTimeDef = 0.065f;

	private static string TAG = "HpGaugeRemainController";

	private long Now
	{
		set
		{
			long extraDigits = 0L;
			now = value;
			if (now >= 1000)
			{
				extraDigits = 3L;
			}
			else if (now >= 100)
			{
				extraDigits = 2L;
			}
			else if (now >= 10)
			{
				extraDigits = 1L;
			}
			// Sets x to -110 plus 24 units per extra digit. For example, 250 has two extra digits,
			// so x = -110 + 48 = -62. Values of 1000 or more all get x = -38.
			base.transform.localPosition = new Vector3(-110L + extraDigits * DIGIT_OFFSETX, base.transform.localPosition.y, base.transform.localPosition.z);
		}
	}

	public void Build(int prm, long firstNum, long maxNum)
	{
		GameUtility.Attr attr = (GameUtility.Attr)prm;
		int digit = 0;
		int digitCount = partsNum.Length;
		Now = firstNum;
		foreach (HpGaugeNumController hpGaugeNumController in partsNum)
		{
			// Each digit receives its own index and the array length as the digit count, which
			// sets the clamp in SyncTextMesh.
			hpGaugeNumController.Build(prm, digit, digitCount, now);
			digit++;
		}
		SetAttr(attr);
	}

	public void SetAttr(GameUtility.Attr attr)
	{
		foreach (HpGaugeNumController hpGaugeNumController in partsNum)
		{
			hpGaugeNumController.SetAttr(attr);
		}
	}

	private void SetNum(long l)
	{
		Now = l;
		foreach (HpGaugeNumController hpGaugeNumController in partsNum)
		{
			hpGaugeNumController.SetNumber(l, HpGaugeNumController.State.Length);
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Counts down by one. Particles are emitted before each digit's text is updated.
	/// </summary>
	private void Dec()
	{
		if (now > 0)
		{
			Now = now - 1;
			float delay = delayTimeDef;
			int digitIndex = 0;
			foreach (HpGaugeNumController hpGaugeNumController in partsNum)
			{
				hpGaugeNumController.ShootParticle();
				hpGaugeNumController.SetNumber(now, HpGaugeNumController.State.Length);
				StartCoroutine(hpGaugeNumController.Dec(delay * digitIndex++, true));
			}
		}
	}

	public void Change(long v, bool shoot, bool withAnimation = true)
	{
		// Values below -1 are ignored with no change; -1 itself is accepted.
		if (v < -1)
		{
			return;
		}
		Now = v;
		float delay = delayTimeDef;
		int digitIndex = 0;
		foreach (HpGaugeNumController hpGaugeNumController in partsNum)
		{
			if (shoot)
			{
				hpGaugeNumController.ShootParticle();
			}
			if (withAnimation)
			{
				// With animation the digits are given now + 1, not now, and the Dec coroutine that
				// follows changes only the state, not the text.
				hpGaugeNumController.SetNumber(now + 1, HpGaugeNumController.State.Length);
				StartCoroutine(hpGaugeNumController.Dec(delay * digitIndex++, true));
			}
			else
			{
				// State.None ends any running pop on the next frame.
				hpGaugeNumController.SetNumber(now, HpGaugeNumController.State.None);
			}
		}
	}

	private void Update()
	{
	}

	public void SetAlpha(float alpha)
	{
		for (int i = 0; i < partsNum.Length; i++)
		{
			partsNum[i].SetAlpha(alpha);
		}
	}
}
