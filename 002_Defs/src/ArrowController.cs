using System;
using UnityEngine;

/// <summary>
/// One arrow of a skill arrow shower (SkillArrowEmitter): it turns to its end rotation, fades in
/// and flies from the start to the end position in hitTime × distTimeScale seconds. An arrow that
/// hits stays stuck for stayTime and then fades out; a missed one ends on arrival. whenEnd is
/// called once at the end.
/// </summary>
public class ArrowController : MonoBehaviour
{
	private Vector3 startPos;
	private Vector3 endPos;
	private float flyTime;
	private bool isHit;
	private float fadeInTime;
	private float stayTime;
	private float fadeOutTime;
	private Action whenEnd;
	private float timer;
	private bool isPlaying = false;
	private tk2dSprite sprite;

	public void StartAnimation(Vector3 _startPos, Vector3 _endPos, Quaternion _endRot, float hitTime, float distTimeScale, bool _isHit, float _fadeInTime, float _stayTime, float _fadeOutTime, Action _whenEnd)
	{
		startPos = _startPos;
		endPos = _endPos;
		flyTime = hitTime * distTimeScale;
		isHit = _isHit;
		fadeInTime = _fadeInTime;
		stayTime = _stayTime;
		fadeOutTime = _fadeOutTime;
		whenEnd = _whenEnd;
		timer = 0f;
		isPlaying = true;
		transform.localPosition = startPos;
		transform.localRotation = _endRot;
		SetAlpha(0f);
	}

	public void StopAnimation()
	{
		isPlaying = false;
		whenEnd = null;
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer < flyTime)
		{
			transform.localPosition = Vector3.Lerp(startPos, endPos, timer / flyTime);
			SetAlpha(fadeInTime > 0f ? Mathf.Min(1f, timer / fadeInTime) : 1f);
			return;
		}
		transform.localPosition = endPos;
		float afterHit = timer - flyTime;
		if (isHit && afterHit < stayTime + fadeOutTime)
		{
			SetAlpha(afterHit < stayTime ? 1f : 1f - (afterHit - stayTime) / fadeOutTime);
			return;
		}
		isPlaying = false;
		Action callback = whenEnd;
		whenEnd = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void SetAlpha(float alpha)
	{
		if (sprite == null)
		{
			sprite = GetComponentInChildren<tk2dSprite>();
		}
		if (sprite != null)
		{
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
		}
	}
}
