/*
 * Shows one digit of a number on a tk2d text mesh, with a pop-and-flash animation and an optional
 * shake. Digit index 0 is the rightmost character, and the value is clamped to the largest number
 * that maxDigit digits can hold. Awake must fetch the text mesh before Build or SetAttr run, and
 * Start records the rest scale that the animations scale from. The Inc and Dec coroutines arm the
 * animations after a delay, and Update advances them each frame through Anim. Shaking offsets the
 * transform from basePos and puts it back there once the shake ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class HpGaugeNumController : MonoBehaviour
{
	public enum State
	{
		None,
		Inc,
		Dec,
		Length
	}

	public GameObject textObject;

	public CrashEmitter emitter;

	private tk2dTextMesh textMesh;

	private State state;

	/// <summary>
	/// The pop length in seconds: 0.4 until Inc or Dec replaces it with 0.2 or 0.225, and it keeps
	/// that value afterwards.
	/// </summary>
	private float animationTime = 0.4f;

	private float animationTimer;

	private float shakingTime;

	private float shakingTimer;

	private float shakingDir;

	private Vector3 defScale;

	private long now;

	private int digit;

	private int maxDigit;

	private int shakerCount;

	private bool isShaking;

	private GameUtility.Attr attr;

	private Vector3 basePos;

	public void Build(int attr, int digitIndex, int maxDigitNum, long firstNum)
	{
		GameUtility.Attr a = (GameUtility.Attr)attr;
		now = firstNum;
		digit = digitIndex;
		maxDigit = maxDigitNum;
		SetAttr(a);
		SyncTextMesh();
		SetBasePos(base.transform.localPosition);
	}

	/// <summary>
	/// State.Length means "keep the current state". Any other state sets the timer to its end, so
	/// the next Anim call ends that state at once and resets the scale to 1.
	/// </summary>
	public void SetNumber(long num, State new_state)
	{
		now = num;
		if (new_state != State.Length)
		{
			state = new_state;
			animationTimer = animationTime;
		}
		SyncTextMesh();
	}

	public void SetAttr(GameUtility.Attr a)
	{
		attr = a;
		if (UnityUtility.isNone(attr))
		{
			textMesh.textureGradientX = GameUtility.AttrGradieTable[5, 0];
			textMesh.textureGradientY = GameUtility.AttrGradieTable[5, 1];
		}
		else
		{
			textMesh.textureGradientX = GameUtility.AttrGradieTable[(int)attr, 0];
			textMesh.textureGradientY = GameUtility.AttrGradieTable[(int)attr, 1];
		}
		textMesh.Commit();
	}

	/// <summary>
	/// Shows shown's character counted from the end. For example, with maxDigit 3 and now 1234, the
	/// limit is 1000 and shown is 999, so digit 0 shows the last character. A value of 0 or less,
	/// or a digit past the string's end, leaves the text blank.
	/// </summary>
	public void SyncTextMesh()
	{
		int limit = (maxDigit > 0) ? ((int)Mathf.Pow(10f, maxDigit)) : 0;
		long shown = (now >= limit) ? (limit - 1) : now;
		string numText = UnityUtility.NumString(shown);
		if (digit >= maxDigit)
		{
			return;
		}
		if (digit < numText.Length && now > 0)
		{
			// This indexes from the end of the string so that digit 0 is the ones place.
			textMesh.text = UnityUtility.NumString(shown)[numText.Length - 1 - digit].ToString();
		}
		else
		{
			textMesh.text = string.Empty;
		}
		textMesh.Commit();
	}

	private void Awake()
	{
		textMesh = textObject.GetComponent<tk2dTextMesh>();
	}

	private void Start()
	{
		// This must run before the first animation frame, because AnimDec and AnimInc multiply
		// this scale.
		defScale = textMesh.scale;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		Anim(deltaTime);
	}

	public void SetBasePos(Vector3 pos)
	{
		basePos = pos;
	}

	public void ShootParticle()
	{
		int limit = (maxDigit > 0) ? ((int)Mathf.Pow(10f, maxDigit)) : 0;
		long shown = (now >= limit) ? (limit - 1) : now;
		string numText = UnityUtility.NumString(shown);
		// Unlike SyncTextMesh, this does not check now > 0, so a digit that shows blank for zero
		// can still emit.
		if (digit < maxDigit && digit < numText.Length)
		{
			emitter.Shoot(attr);
		}
	}

	private void Anim(float time)
	{
		switch (state)
		{
		case State.Dec:
			AnimDec(time);
			break;
		case State.Inc:
			AnimInc(time);
			break;
		}
		AnimShaking(time);
	}

	/// <summary>
	/// While not shaking, this forces the transform to basePos on every frame, so moving the object
	/// elsewhere has to go through SetBasePos.
	/// </summary>
	private void AnimShaking(float deltaTime)
	{
		if (!isShaking)
		{
			base.transform.localPosition = basePos;
			shakerCount = 0;
			return;
		}
		float amplitude = 3f;
		shakingTimer += deltaTime;
		if (shakingTimer >= shakingTime)
		{
			shakingTimer = shakingTime;
			isShaking = false;
			base.transform.localPosition = basePos;
			shakerCount = 0;
			return;
		}
		float offsetX = Mathf.Cos(shakingDir * ((float)Math.PI / 180f)) * amplitude;
		float offsetY = Mathf.Sin(shakingDir * ((float)Math.PI / 180f)) * amplitude;
		base.transform.localPosition = new Vector3(basePos.x + offsetX, basePos.y + offsetY, basePos.z);
		// On every other frame the direction turns by 145 to 214 degrees, so the offset jumps to
		// roughly the opposite side. The int cast drops the fraction before wrapping into 0 to
		// 359.
		if (shakerCount++ % 2 == 0)
		{
			shakingDir += UnityEngine.Random.Range(145, 215);
			shakingDir = (int)shakingDir % 360;
		}
	}

	private void AnimDec(float deltaTime)
	{
		if (state != State.Dec)
		{
			return;
		}
		animationTimer += deltaTime;
		// Makes wave a half sine over the pop: 0 at the start, 1 at the midpoint and 0 at the end.
		// For example, with a pop of 0.225 s, at t = 0.1125 wave is 1 and the scale is 1.75.
		float wave = Mathf.Sin(180f * animationTimer / animationTime * ((float)Math.PI / 180f));
		float d = Mathf.Lerp(1f, 1.75f, wave);
		if (animationTimer >= animationTime)
		{
			animationTimer = animationTime;
			state = State.None;
			wave = 0f;
			d = 1f;
		}
		textMesh.scale = defScale * d;
		// For the middle of the pop (t/T between about 0.27 and 0.73) the gradient is cleared and
		// the digit is tinted grey to white. Both colour branches set the alpha to 1, which
		// overrides SetAlpha.
		if (wave > 0.75f)
		{
			textMesh.textureGradientX = (textMesh.textureGradientY = 0);
			textMesh.color = new Color(wave, wave, wave);
		}
		else
		{
			SetAttr(attr);
			textMesh.color = new Color(1f, 1f, 1f);
		}
		textMesh.Commit();
	}

	private void AnimInc(float deltaTime)
	{
		if (state != State.Inc)
		{
			return;
		}
		animationTimer += deltaTime;
		float wave = Mathf.Sin(180f * animationTimer / animationTime * ((float)Math.PI / 180f));
		float d = Mathf.Lerp(1f, 1.75f, wave);
		if (animationTimer >= animationTime)
		{
			animationTimer = animationTime;
			state = State.None;
			wave = 0f;
			d = 1f;
		}
		textMesh.scale = defScale * d;
		if (wave > 0.75f)
		{
			textMesh.textureGradientX = (textMesh.textureGradientY = 0);
			textMesh.color = new Color(wave, wave, wave);
		}
		else
		{
			SetAttr(attr);
			textMesh.color = new Color(1f, 1f, 1f);
		}
		textMesh.Commit();
	}

	/// <summary>
	/// Only arms the animation after the delay; the text has to be changed separately through
	/// SetNumber.
	/// </summary>
	public IEnumerator Inc(float delay)
	{
		yield return new WaitForSeconds(delay);
		state = State.Inc;
		animationTime = 0.2f;
		animationTimer = 0f;
	}

	public IEnumerator Dec(float delay, bool isShake)
	{
		yield return new WaitForSeconds(delay);
		state = State.Dec;
		animationTime = 0.225f;
		animationTimer = 0f;
		shakingTime = 0.33f;
		shakingTimer = 0f;
		// Random.Range on ints excludes the upper bound, so the start direction is 0 to 358
		// degrees.
		shakingDir = UnityEngine.Random.Range(0, 359);
		isShaking = isShake;
	}

	public void SetAlpha(float alpha)
	{
		Color color = textMesh.color;
		textMesh.color = new Color(color.r, color.g, color.b, alpha);
		textMesh.Commit();
	}
}
