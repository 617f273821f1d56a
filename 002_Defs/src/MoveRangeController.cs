/*
 * Draws a movement-range marker whose outer and inner rings spin in opposite directions and whose
 * arrows bob on a timed loop. Show picks the inner ring sprite and the arrow tint from the side
 * and whether the unit can move, then restarts the bob. Hide only deactivates the object.
 */
using UnityEngine;

public class MoveRangeController : MonoBehaviour
{
	public GameObject OutMarkObj;
	public GameObject InMarkObj;
	public GameObject[] arrows;

	tk2dCustomSprite inMark;
	tk2dCustomSprite[] arrowSprites;

	bool isArrowAnimation;
	float arrowAnimationTimer;
	bool arrowAnimationPlaying;
	float arrowAnimationTime = 0.2f;
	float arrowIntervalTime = 1.0f;
	

	void Awake()
	{
		// GetComponentsInChildren returns every tk2dCustomSprite on this object and its children,
		// and Show tints and recenters all of them.
		arrowSprites = base.gameObject.GetComponentsInChildren<tk2dCustomSprite>();
		inMark = InMarkObj.GetComponent<tk2dCustomSprite>();


		if (GameManager.Instance.IsTutorial())
		{
			transform.localPosition = new Vector3(InMarkObj.transform.localPosition.x, InMarkObj.transform.localPosition.y, -2f);
		}
	}

	void Update()
	{
		RoleAnimation();
		ArrowAnimation();
	}


	void RoleAnimation()
	{
		float animationTime = Time.time;
		float rotateSpeed = 20f;
		// The angle comes from total game time at 20 degrees per second, so no rotation state is
		// stored.
		OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, animationTime * rotateSpeed));
		InMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -animationTime * rotateSpeed));
	}


	void ArrowAnimation()
	{
		if (!isArrowAnimation)
		{
			return;
		}
		arrowAnimationTimer += Time.deltaTime;

		//アニメーション中
		if (arrowAnimationPlaying)
		{
			// A half sine over 0.2 s dips the arrows to -6 and brings them back. At 0.1 s the sine
			// is 1, which gives -6.
			if (arrowAnimationTimer < arrowAnimationTime)
			{
				float value = Mathf.Sin(180f * arrowAnimationTimer / arrowAnimationTime * Mathf.Deg2Rad);
				float posY = Mathf.Lerp(0f, -6f, value);
				foreach (var a in arrows)
				{
					a.transform.localPosition = new Vector3(0, posY, 0);
				}
			}
			else
			{
				foreach (var a in arrows)
				{
					a.transform.localPosition = Vector3.zero;
				}
				arrowAnimationTimer = 0f;
				arrowAnimationPlaying = false;
			}
		}
		//停止中
		else
		{
			// Between bobs the arrows rest for 1 s before the next dip starts.
			if (arrowAnimationTimer > arrowIntervalTime)
			{
				arrowAnimationTimer = 0f;
				arrowAnimationPlaying = true;
			}
		}
	}

	public void StartArrowAnimation()
	{
		arrowAnimationTimer = 0f;
		isArrowAnimation = true;
	}


	public void Show(GameUtility.UnitStand stand, bool canMove)
	{
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}

		inMark.spriteId = canMove ? inMark.GetSpriteIdByName("moverange01") : inMark.GetSpriteIdByName("moverange04");

		Color[,] arrowSpriteColor = new Color[2, 2] {
			{ new Color(0f, 0.59f, 1f),    new Color(0, ( 0.49f / 255), ( 83f / 255)) },
			{ new Color(1f, 0.26f, 0),   new Color((109f / 255), ( 28f / 255), 0) }
		};

		//色を変える
		foreach (var a in arrowSprites)
		{
			// The row is the stand cast to int; column 0 is used when the unit can move and column
			// 1 when it cannot.
			a.color = arrowSpriteColor[(int)stand, canMove ? 0 : 1];
			a.transform.localPosition = Vector3.zero;
		}
		arrowAnimationTimer = 0f;
		arrowAnimationPlaying = false;
		isArrowAnimation = true;
	}

	public void Hide()
	{
		if (base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(false);
		}
	}
}
