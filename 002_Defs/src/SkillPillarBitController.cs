/*
 * Animates one small crystal that loops sideways behind and then in front of its parent, after a
 * standby delay. Setup sets the sprite by side, the delay and the starting pose, and Update runs
 * the current phase through a table of handlers. Each phase passes its leftover time to the next
 * phase and calls it at once, so no frame is lost.
 */
using System;
using UnityEngine;

public class SkillPillarBitController : MonoBehaviour
{
	public const float STANDBY_INTERVAL = 1f / 3f;

	private const float MOVING_TIME     = 1.0f;
	private const float POS_MOVING_X    = 70.0f;
	private const float POS_MOVING_Z    = 1.0f;

	private const float SCALE_SMALL     = 0.9f;
	private const float SCALE_LARGE     = 1.1f;

	/// <summary>
	/// Sprite id cache shared by all instances, indexed by sprite type and then bit index. A value
	/// of -1 marks an id that has not been looked up yet.
	/// </summary>
	private static int[,] st_spriteIds = new int[,] {
		{ -1, -1, -1, -1, -1 },
		{ -1, -1, -1, -1, -1 },
		{ -1, -1, -1, -1, -1 },
	};

	private enum SpriteType : int
	{
		Player,
		Enemy,
		Gray,

		Num,
	}
	private tk2dSprite sprite;

	private enum AnimationType : int
	{
		StandBy,
		MovingBack,
		MovingFront,

		Num,
	}

	public const int MAX_BIT_NUM = 5;
	[SerializeField]
	private int index;

	private Action<float>[] animAction;
	private Transform tran;
	private float animTime;
	private AnimationType animType;
	private bool isPause;

	public float AnimTime
	{
		get { return animTime; }
	}

	public bool IsPause
	{
		set { this.isPause = value; }
	}

	private void Awake()
	{
		// Index picks the sprite column, so values outside 0 to 4 fall back to 0.
		if(index < 0 || index >= MAX_BIT_NUM)
			index = 0;

		tran = this.gameObject.transform;
		sprite = this.gameObject.GetComponent<tk2dSprite>();

		// Handler order must match AnimationType, because Update indexes this array by the enum
		// value.
		animAction = new Action<float>[] {
			(delayTime) => AnimStandBy(delayTime),
			(delayTime) => AnimMovingBack(delayTime),
			(delayTime) => AnimMovingFront(delayTime),
		};
	}

	private void Update()
	{
		if(this.isPause) {
			return;
		}

		float delayTime = Time.deltaTime;
		animAction[(int)(this.animType)](delayTime);
	}

	public void Setup(int stand, float startTime)
	{
		bool isPlayer = (stand == 0);
		this.SetSprite((isPlayer) ? SpriteType.Player : SpriteType.Enemy);
		this.animTime = startTime;
		this.animType = AnimationType.StandBy;
		this.tran.localPosition = new Vector3(0, tran.localPosition.y, POS_MOVING_Z);
		this.tran.localScale = new Vector3(SCALE_SMALL, SCALE_SMALL, SCALE_SMALL);
		this.isPause = false;
	}

	private void AnimStandBy(float delayTime)
	{
		this.animTime -= delayTime;
		if(this.animTime <= 0f)
		{
			// Any time left past zero is added to half a sweep. A delay ending at -0.02 starts the
			// back sweep at 0.52 s, near its middle.
			this.animTime = 1f / 2 - this.animTime;
			this.animType = AnimationType.MovingBack;
			this.animAction[(int)(this.animType)](0f);
		}
	}

	private void AnimMovingBack(float delayTime)
	{
		this.animTime += delayTime;
		if(this.animTime < MOVING_TIME)
		{
			float rate = this.animTime / MOVING_TIME;
			
			// x eases from -70 to 70 while scale dips to 0.9 at mid sweep (rate 0.5) and returns
			// to 1 at both ends.
			float posx = Mathf.SmoothStep(-POS_MOVING_X, POS_MOVING_X, rate);
			Vector3 pos = this.tran.localPosition;
			this.tran.localPosition = new Vector3(posx, pos.y, pos.z);
			
			float scale = Mathf.Lerp(1f, SCALE_SMALL, Mathf.Sin(Mathf.PI * rate));
			this.tran.localScale = new Vector3(scale, scale, scale);
		}
		else
		{
			Vector3 pos = this.tran.localPosition;
			// Depth flips sign at each turn so the two sweeps draw at different depths.
			// Subtracting 1 keeps the overshoot for the next sweep.
			this.tran.localPosition = new Vector3(pos.x, pos.y, -POS_MOVING_Z);
			this.animTime -= 1f;
			this.animType = AnimationType.MovingFront;
			this.animAction[(int)(this.animType)](0f);
		}
	}

	private void AnimMovingFront(float delayTime)
	{
		this.animTime += delayTime;
		if(this.animTime < MOVING_TIME)
		{
			float rate = this.animTime / MOVING_TIME;

			float posx = Mathf.SmoothStep(POS_MOVING_X, -POS_MOVING_X, rate);
			Vector3 pos = this.tran.localPosition;
			this.tran.localPosition = new Vector3(posx, pos.y, pos.z);
			
			// Mirrors the back sweep: x returns from 70 to -70 and scale peaks at 1.1 at mid
			// sweep.
			float scale = Mathf.Lerp(1f, SCALE_LARGE, Mathf.Sin(Mathf.PI * rate));
			this.tran.localScale = new Vector3(scale, scale, scale);
		}
		else
		{
			Vector3 pos = this.tran.localPosition;
			this.tran.localPosition = new Vector3(pos.x, pos.y, POS_MOVING_Z);
			this.animTime -= 1f;
			this.animType = AnimationType.MovingBack;
			this.animAction[(int)(this.animType)](0f);
		}
	}

	private void SetSprite(SpriteType type)
	{
		int typeIndex = (int)type;
		int spriteId = st_spriteIds[typeIndex, this.index];
		if(spriteId == -1)
		{
			// The name is built from type and index; Enemy with index 2 gives crystal02_3.
			string name = string.Format("crystal0{0}_{1}", typeIndex + 1, this.index + 1);
			st_spriteIds[typeIndex, this.index] = spriteId = this.sprite.GetSpriteIdByName(name);
		}
		this.sprite.SetSprite(spriteId);
	}

	public void SetColor(Color color)
	{
		this.sprite.color = color;
	}
}
