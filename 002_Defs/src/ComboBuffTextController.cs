/*
 * Animates one combo buff label with two effects: a repeating scale pump timed by elapsed seconds
 * and a short vertical shake timed by frame count. StartPump and StopPump only set flags that
 * UpdatePump reads each frame. StartShake and StopShake reset the counter that UpdateShake steps
 * through. Update writes the transform for both effects every frame.
 */
using UnityEngine;

public class ComboBuffTextController : MonoBehaviour {

	/// <summary>
	/// Counter value meaning no shake is running; UpdateShake also falls back to it once the
	/// counter passes the last offset.
	/// </summary>
	static readonly int         NoneShakeValue      = -1;
	static readonly float       pumpAnimationTime   = 0.35f;

	[SerializeField]    bool        isPumpAnimation;
    [SerializeField]    bool        reservedStop;
	[SerializeField]	int 		guardShakeCounter			= NoneShakeValue;
	[SerializeField]	int 		guardShakeCounterIncFrames	= 2;
	[SerializeField]	int 		guardShakeCounterFrame      = 0;

	float pumpAnimationTimer;
	Vector3 basePos = new Vector3();
	Vector3 offsetPos = new Vector3();

	tk2dSprite sprite;

	void Awake ()
	{
		sprite = GetComponent<tk2dSprite>();
	}

	// Use this for initialization
	void Start ()
    {
		// Captured once in Start. Every shake position is computed relative to this value, so
		// moving the object later is overwritten by UpdateShake.
		basePos = transform.localPosition;
		offsetPos = Vector3.zero;
	}

	// Update is called once per frame
	void Update ()
    {
		UpdatePump ();
		UpdateShake ();
	}

	void UpdatePump()
	{
        // StopPump sets reservedStop; the pump keeps running until the current cycle ends.
        if (!isPumpAnimation)
        {
            return;
        }

		pumpAnimationTimer += Time.deltaTime;
		if(pumpAnimationTimer < pumpAnimationTime)
		{
            // t rises from 0 to 1 and back over the first pumpAnimationTime seconds, peaking at
            // 0.175 s, so the scale grows to 1.25 and returns to 1.
            var t = Mathf.Sin(360.0f * (0.5f) * pumpAnimationTimer / pumpAnimationTime * Mathf.Deg2Rad);
            var scale = Mathf.Lerp(1, 1.25f, t);
            transform.localScale = Vector3.one * scale;
		}
		else if(pumpAnimationTimer >= pumpAnimationTime * 2)
		{
            transform.localScale = Vector3.one;
            pumpAnimationTimer = 0;
            // The end of a cycle decides whether another cycle runs; a reserved stop ends the pump.
            isPumpAnimation = !reservedStop;
            reservedStop = false;
		}
        else if (pumpAnimationTimer >= pumpAnimationTime)
        {
            transform.localScale = Vector3.one * 1;
        }
	}

	void UpdateShake()
	{
		// The first eight zero entries delay the visible shake, and the rest alternate down and up
		// with shrinking amplitude. At 2 frames per step the full sequence lasts 32 frames.
		Vector3[] shakeOffset = new Vector3[]
		{
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3(0,0,0),
			new Vector3( 0,-8,0),
			new Vector3( 0, 8,0),
			new Vector3( 0,-6,0),
			new Vector3( 0, 6,0),
			new Vector3( 0,-4,0),
			new Vector3( 0, 4,0),
			new Vector3( 0,-2,0),
			new Vector3( 0, 2,0),
		};

		if(guardShakeCounter <= NoneShakeValue || guardShakeCounter >= shakeOffset.Length)
		{
			guardShakeCounter = NoneShakeValue;
			transform.localPosition =  basePos + offsetPos;

			return;
		}

		transform.localPosition =  basePos + shakeOffset[guardShakeCounter] + offsetPos;

		if((guardShakeCounterFrame += 1) >= guardShakeCounterIncFrames)
		{
			guardShakeCounterFrame = 0;
			guardShakeCounter++;
		}
	}

	public void StartPump()
	{
		isPumpAnimation = true;
		reservedStop = false;
	}
    public void StopPump()
    {
        reservedStop = true;
    }
    public void StartShake(bool isUpOffset)
	{
		SetAlpha(1);
		guardShakeCounter = 0;
	}

	public void StopShake()
	{
		guardShakeCounter = NoneShakeValue;
		guardShakeCounterFrame = 0;

		transform.localPosition = basePos;
	}

	public void SetAlpha(float alpha)
	{
        if (sprite != null)
        {
            sprite.color = new Color(1, 1, 1, alpha);
        }
    }
}
