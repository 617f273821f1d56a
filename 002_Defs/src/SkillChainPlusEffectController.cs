/*
 * Slides two sprites in from opposite sides, holds them, then carries them on and fades them out,
 * and calls the end callback when done. StartEffect arms the timeline and schedules the sound.
 * Update then drives three phases over one second from effectTime. Awake must first cache the
 * sprites and sizes that Update and SetAlpha use.
 */
using System;
using UnityEngine;

public class SkillChainPlusEffectController : MonoBehaviour
{
	private void Awake()
	{
		if (this.objChain != null)
		{
			this.spriteChain = this.objChain.GetComponent<tk2dSprite>();
		}
		if (this.objPlus != null)
		{
			this.spritePlus = this.objPlus.GetComponent<tk2dSprite>();
		}
		if (this.spriteChain != null)
		{
			Vector3 max = this.spriteChain.GetUntrimmedBounds().max;
			this.spriteChainSizeX = max.x;
			this.spriteChainSizeY = max.y;
		}
		if (this.spritePlus != null)
		{
			Vector3 max2 = this.spritePlus.GetUntrimmedBounds().max;
			this.spritePlusSizeX = max2.x;
			this.spritePlusSizeY = max2.y;
		}
		// The slide distance is the larger of the two sprites' untrimmed bounds maxima, so both
		// travel the same distance and settle one above the other at plus and minus moveSizeY.
		this.moveSizeX = Mathf.Max(this.spriteChainSizeX, this.spritePlusSizeX) * 1f;
		this.moveSizeY = Mathf.Max(this.spriteChainSizeY, this.spritePlusSizeY) * 1f;
	}

	private void Update()
	{
		if (this.isEnd)
		{
			return;
		}
		this.effectTime += Time.deltaTime;
		if (this.effectTime < this.effectPhase1Time)
		{
			float rate = this.effectTime / this.effectPhase1Time;
			this.SetAlpha(rate);
			// Cubic ease-out: at rate 0.5, ease is 1 - 0.125 = 0.875, so the chain sprite sits at
			// x = -0.125 × moveSizeX and the plus sprite mirrors it.
			float ease = 1f - Mathf.Abs(Mathf.Pow(rate - 1f, this.posPower));
			Vector3 chainPos = new Vector3(-this.moveSizeX * (1f - ease), this.moveSizeY, this.basePosZ);
			Vector3 plusPos = new Vector3(this.moveSizeX * (1f - ease), -this.moveSizeY, this.basePosZ);
			this.objChain.transform.localPosition = chainPos;
			this.objPlus.transform.localPosition = plusPos;
		}
		else if (this.effectTime < this.effectPhase2Time)
		{
			this.SetAlpha(1f);
			Vector3 chainPos = new Vector3(0f, this.moveSizeY, this.basePosZ);
			Vector3 plusPos = new Vector3(0f, -this.moveSizeY, this.basePosZ);
			this.objChain.transform.localPosition = chainPos;
			this.objPlus.transform.localPosition = plusPos;
		}
		else if (this.effectTime < this.effectEndTime)
		{
			float rate = (this.effectTime - this.effectPhase2Time) / (this.effectEndTime - this.effectPhase2Time);
			float alpha = 1f - rate;
			this.SetAlpha(alpha);
			// Cubic ease-in for the exit. The chain sprite keeps moving right and the plus sprite
			// left, the same directions they entered with.
			float ease = Mathf.Pow(rate, this.posPower);
			Vector3 chainPos = new Vector3(this.moveSizeX * ease, this.moveSizeY, this.basePosZ);
			Vector3 plusPos = new Vector3(-this.moveSizeX * ease, -this.moveSizeY, this.basePosZ);
			this.objChain.transform.localPosition = chainPos;
			this.objPlus.transform.localPosition = plusPos;
		}
		else
		{
			this.SetAlpha(0f);
			// Runs on the first frame past one second; StopEffect sets isEnd, so this happens once
			// per StartEffect.
			this.StopEffect();
		}
	}

	private void SetAlpha(float alpha)
	{
		this.spriteChain.color = new Color(1f, 1f, 1f, alpha);
		this.spritePlus.color = new Color(1f, 1f, 1f, alpha);
	}

	public void StartEffect(Action _endAction)
	{
		this.endAction = _endAction;
		this.effectTime = 0f;
		// Starts invisible; the first phase raises alpha from 0.
		this.SetAlpha(0f);
		this.isEnd = false;
		// The sound plays 0.2 seconds in, during the slide-in phase.
		base.Invoke("PlaySe", this.sePlayTime);
	}

	public void StopEffect()
	{
		this.isEnd = true;
		if (this.endAction != null)
		{
			this.endAction();
		}
	}

	private void PlaySe()
	{
		SoundManager.Instance.PlayOneShot(this.se, 1f);
	}

	public GameObject objChain;

	private tk2dSprite spriteChain;

	private float spriteChainSizeX;

	private float spriteChainSizeY;

	public GameObject objPlus;

	private tk2dSprite spritePlus;

	private float spritePlusSizeX;

	private float spritePlusSizeY;

	private float moveSizeX;

	private float moveSizeY;

	public AudioClip se;

	private Action endAction;

	private float effectTime;

	private readonly float effectPhase1Time = 0.4f;

	private readonly float effectPhase2Time = 0.6f;

	private readonly float effectEndTime = 1f;

	private readonly float posPower = 3f;

	private readonly float sePlayTime = 0.2f;

	private readonly float basePosZ = -125f;

	private bool isEnd = true;
}
