/*
 * Moves a tk2d sprite along a straight line while pulsing its size and fading it in and out, then
 * reports completion. Build stores the motion, scale and fade settings, applies the start position
 * and scale, makes the sprite transparent and arms the object. Update advances two timers each
 * frame. Once the elapsed time passes the fade-out end, Dispose stops further updates and invokes
 * the end callback.
 */
using UnityEngine;

public class SkillCo010LightBallController : MonoBehaviour {
	tk2dSprite sprite;

	System.Action whenEnd;

	Vector3 startPos;
	Vector3 dir;
	float scale1;
	float scale2;

	float scalePeriod;
	float scaleTime;
	float fadeinEndTime;
	float fadeoutStartTime;
	float fadeoutEndTime;
	float effectTime;

	bool isEnd = true;

	public bool IsEnd { get {return isEnd;} }

	void Awake()
	{
		sprite = this.gameObject.GetComponent<tk2dSprite>();
	}

	void Update()
	{
		if (isEnd)
		{
			return;
		}

		effectTime += Time.deltaTime;
		scaleTime += Time.deltaTime;

		this.gameObject.transform.localPosition = startPos + dir * effectTime;

		// Each full period swaps the scale endpoints, so the size ping-pongs. With scales 1 and 2,
		// period 0.5 and scaleTime 0.6, one pass leaves 0.1 and the lerp runs from 2 toward 1,
		// giving 1.8.
		while(scaleTime > scalePeriod)
		{
			scaleTime -= scalePeriod;

			float tmp = scale1;
			scale1 = scale2;
			scale2 = tmp;
		}

		float scale = Mathf.Lerp(scale1, scale2, scaleTime / scalePeriod);
		this.gameObject.transform.localScale = new Vector3(scale, scale, 1);

		if(effectTime < fadeinEndTime)
		{
			float t = effectTime / fadeinEndTime;
			float alpha = t;
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}
		else if(effectTime < fadeoutStartTime)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);
		}
		else if(effectTime < fadeoutEndTime)
		{
			float t = (effectTime - fadeoutStartTime) / (fadeoutEndTime - fadeoutStartTime);
			float alpha = 1.0f - t;
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}
		else
		{
			Dispose();
			return;
		}
	}

	public void Build(tk2dSpriteCollectionData scData, System.Action _whenEnd, Vector3 _startPos, Vector3 _dir, float _scale1, float _scale2, float _scalePeriod, float _fadeinEndTime, float _fadeoutStartTime, float _fadeoutEndTime)
	{
		if (sprite == null)
		{
			return;
		}

		whenEnd = _whenEnd;

		startPos = _startPos;
		dir = _dir;
		scale1 = _scale1;
		scale2 = _scale2;
		scalePeriod = _scalePeriod;
		fadeinEndTime = _fadeinEndTime;
		fadeoutStartTime = _fadeoutStartTime;
		fadeoutEndTime = _fadeoutEndTime;

		this.gameObject.transform.localPosition = startPos;

		this.gameObject.transform.localScale = new Vector3(scale1, scale1, 1);

		sprite.SetSprite(scData, "co010_e_skill02");
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);

		effectTime = 0f;
		isEnd = false;
	}

	void Dispose()
	{
		if (isEnd)
		{
			return;
		}

		isEnd = true;

		if(whenEnd != null)
		{
			// The callback is detached before it runs, so it fires at most once per Build.
			var tmp = whenEnd;
			whenEnd = null;

			tmp();
		}
	}
}
