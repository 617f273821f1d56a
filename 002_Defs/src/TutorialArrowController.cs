using UnityEngine;
using static GameUtility;

/// <summary>
/// Tutorial arrow controller.
/// </summary>
public class TutorialArrowController : MonoBehaviour
{
	/// <summary>
	/// The angular velocity.
	/// </summary>
	private static float ANGULAR_VELOCITY = 5f;

	/// <summary>
	/// The PI2.
	/// </summary>
	private static float PI2 = Mathf.PI * 2f;

	/// <summary>
	/// The move volume.
	/// </summary>
	private static float MOVE_VOLUME = 20f;

	/// <summary>
	/// Áů¢Áď†Áßćťĺě
	/// </summary>
	private static float Z;

	/// <summary>
	/// The arrow anchor.
	/// </summary>
	public GameObject arrowAnchor;

	/// <summary>
	/// The arrow object.
	/// </summary>
	public GameObject arrowObj;

	/// <summary>
	/// The arrow.
	/// </summary>
	private tk2dSprite arrow;

	/// <summary>
	/// The bounds.
	/// </summary>
	private Bounds bounds;

	/// <summary>
	/// The dir.
	/// </summary>
	private Dir dir = Dir.None;

	/// <summary>
	/// The rad.
	/// </summary>
	private float rad;

	/// <summary>
	/// The double tap flag.
	/// </summary>
	private bool isDoubleTap;

	/// <summary>
	/// „ÉÄ„ÉĖ„Éęs
	/// </summary>
	public GameObject doubleText;

	/// <summary>
	/// The double-tap state is static, so every arrow shares one bob and they move in step.
	/// </summary>
	static private bool isPlayDoubleAction;
	static private int doubleTapCount;
	static private bool isDoubleAction;
	/// <summary>
	/// Only the arrow that started the shared cue advances it each frame; the others just read
	/// doubleTapPosAddY.
	/// </summary>
	private bool isDoubleTapMaster;
	static private float doubleTapTimer;
	private static readonly float doubleTapIntervalTime = 0.8f;
	private static readonly float doubleTapAnimationTime = 0.2f;
	static private float doubleTapPosAddY;

	void Awake()
	{
		arrow = arrowObj.GetComponent<tk2dSprite>();
		bounds = arrow.GetUntrimmedBounds();
	}

	void OnDisable()
	{
		// Disabling any arrow stops the shared cue, and the next double-tap Setup makes its arrow
		// the master.
		isDoubleAction = false;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (isDoubleTap)
		{
			// A double-tap arrow goes without the pulse; it only follows the shared offset along
			// its direction.
			arrowObj.transform.localPosition = DIR_VECTOR3[(int)dir] * doubleTapPosAddY;
		}
		else
		{
			// rad wraps at 2 pi so it stays small however long the arrow is shown.
			rad += Time.deltaTime * ANGULAR_VELOCITY;
			if (rad >= PI2)
			{
				rad -= PI2;
			}

			if (dir != Dir.None)
			{
				// Offset runs from 20 units at rad 0 down to 0 at pi and back again, with z then
				// forced to Z.
				arrowObj.transform.localPosition = DIR_VECTOR3[(int)dir] * MOVE_VOLUME * (Mathf.Cos(rad) + 1f) / 2f;
				arrowObj.transform.localPosition = new Vector3(arrowObj.transform.localPosition.x, arrowObj.transform.localPosition.y, Z);
			}
		}
	}

	void LateUpdate()
	{
		if (isDoubleTapMaster)
		{
			if (isDoubleAction)
			{
				doubleTapTimer += Time.deltaTime;

				if (isPlayDoubleAction)
				{
					if (doubleTapTimer < doubleTapAnimationTime)
					{
						// Half a sine goes 0 to 1 to 0 over 0.2 s, so each tap dips to -20 units
						// and comes back.
						float per = Mathf.Sin(180F * doubleTapTimer / doubleTapAnimationTime * Mathf.Deg2Rad);
						doubleTapPosAddY = Mathf.Lerp(0f, -MOVE_VOLUME, per);
					}
					else
					{
						doubleTapPosAddY = 0f;
						doubleTapCount++;
						doubleTapTimer = 0;
					}

					// Two taps of 0.2 s each, then an idle pause until the timer passes 0.8 s, and
					// the pair repeats.
					if (doubleTapCount > 1)
					{
						doubleTapCount = 0;
						doubleTapPosAddY = 0;
						isPlayDoubleAction = false;
						doubleTapTimer = 0;
					}
				}
				else
				{
					if (doubleTapTimer > doubleTapIntervalTime)
					{
						doubleTapTimer = 0;
						isPlayDoubleAction = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Setup the specified _dir.
	/// </summary>
	/// <param name="_dir">Dir.</param>
	public void Setup(Dir _dir, bool doubleTap = false)
	{
		dir = _dir;
		rad = 0f;

		// Arrows sit at z -10 in the game scene and at 0 elsewhere; Z is static, so the last Setup
		// sets it for every arrow.
		Z = SceneManager.Instance.Scene == SceneName.Game ? -10f : 0f;

		Vector3 angleVector = DIR_VECTOR3[(int)dir];

		// The anchor is moved to the sprite's edge on the side the arrow points to, for example 32
		// units right for a 64-wide sprite pointing right.
		arrowAnchor.transform.localPosition = new Vector3(
			bounds.size.x * angleVector.x / 2f,
			bounds.size.y * angleVector.y / 2f,
			Z
			);

		arrowObj.transform.localPosition = angleVector * MOVE_VOLUME;
		arrowObj.transform.localRotation = Quaternion.Euler(DIR_LOTATION[(int)dir]);

		isDoubleTap = doubleTap;
		doubleText.SetActive(isDoubleTap);

		if (doubleTap)
		{
			// The first double-tap arrow drives the shared timer; the ones set up after it only
			// follow.
			if (!isDoubleAction)
			{
				doubleTapTimer = 0;
				doubleTapPosAddY = 0;
				isDoubleTapMaster = true;
				isDoubleAction = true;
			}
			else
			{
				isDoubleTapMaster = false;
			}
		}
	}
}
