/*
 * Moves a text line and its shadow from x = 800 to just right of its rest position, drifts it 60
 * units left across rest, then slides it out to x = -800, in stages of 0.2, 0.8 and 0.2 s. Show
 * rewinds to the start point so one instance can replay for each buff. Setup replaces both texts
 * and commits them. Update runs the stage chosen by animState until the last stage sets it to -1.
 */
using UnityEngine;

/// <summary>
/// フレンドバフカットインの文字アニメーション
/// </summary>
public class FriendBuffCutInTextController : MonoBehaviour
{
	public GameObject mainTextObj;
	public GameObject shadowTextObj;

	private tk2dTextMesh mainText;
	private tk2dTextMesh shadowText;

	private float animationTimer;
	/// <summary>
	/// Readonly, so this text always enters from the right, unlike the combo text, which can be
	/// flipped.
	/// </summary>
	private readonly float moveLength		= 800f;
	private readonly float moveOffset		= 30f;

	private static readonly float		maskTime			= 0.2f;
	private static readonly float		stayTime			= 0.8f;

	/// <summary>
	/// Totals 1.2 s. The buff controller spaces its buff slots from this value.
	/// </summary>
	public static readonly float		animTime			= maskTime + maskTime + stayTime; 

	private Vector3 defaultPosition = Vector3.zero;
	

	private int animState = -1;
	

	void Awake() {
		mainText		= mainTextObj.GetComponent<tk2dTextMesh>();
		shadowText		= shadowTextObj.GetComponent<tk2dTextMesh>();

		defaultPosition	= this.gameObject.transform.localPosition;
	}
	

	// Use this for initialization
	void Start ()
	{
		this.gameObject.transform.localPosition = new Vector3(moveLength, defaultPosition.y, defaultPosition.z);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (animState < 0) return;

		System.Action<float>[] AnimationMethods = {Animation01, Animation02, Animation03};

		var method = AnimationMethods[animState];

		if (method != null)
		{
			method(Time.deltaTime);
		}
	}

	private void Animation01(float deltaTime)
	{
		float max_time = maskTime;

		animationTimer += deltaTime;

		if (animationTimer < max_time)
		{
			// 移動
			float t 		= (Mathf.Sin((90.0f * animationTimer) / max_time * Mathf.Deg2Rad));
			float x			= Mathf.Lerp(moveLength, defaultPosition.x + moveOffset, t);

			this.gameObject.transform.localPosition = new Vector3(x, defaultPosition.y, defaultPosition.z);
		}
		else
		{
			// Snaps to the exact stage end, because the last frame inside the stage stops short of
			// t = 1.
			this.gameObject.transform.localPosition = new Vector3(defaultPosition.x + moveOffset, defaultPosition.y, defaultPosition.z);
			animationTimer	= 0f;
			animState++;
		}
	}
	private void Animation02(float deltaTime)
	{
		float max_time = stayTime;

		animationTimer += deltaTime;

		if (animationTimer < max_time)
		{
			// 移動
			float t	= (animationTimer / max_time);
			// Linear drift from rest + 30 to rest - 30 over 0.8 s.
			float x = Mathf.Lerp(defaultPosition.x + moveOffset, defaultPosition.x - moveOffset, t);

			this.gameObject.transform.localPosition = new Vector3(x, defaultPosition.y, defaultPosition.z);
		}
		else
		{
			this.gameObject.transform.localPosition = new Vector3(defaultPosition.x - moveOffset, defaultPosition.y, defaultPosition.z);
			animationTimer	= 0f;
			animState++;
		}
	}

	private void Animation03(float deltaTime)
	{
		float max_time = maskTime;

		animationTimer += deltaTime;

		if (animationTimer < max_time)
		{
			// 移動
			float t 		= (Mathf.Cos((90.0f * animationTimer) / max_time * Mathf.Deg2Rad));
			// cos falls from 1 to 0, so x eases from rest - 30 out to -800.
			float x			= Mathf.Lerp(-moveLength, defaultPosition.x - moveOffset, t);

			this.gameObject.transform.localPosition = new Vector3(x, defaultPosition.y, defaultPosition.z);
		}
		else
		{
			this.gameObject.transform.localPosition = new Vector3(-moveLength, defaultPosition.y, defaultPosition.z);
			animationTimer = 0f;
			// -1 makes Update return early until the next Show.
			animState = -1;
		}
	}


	public void Setup(string _mainText, string _shadowText)
	{
		mainText.text = _mainText;
		shadowText.text = _shadowText;

		mainText.Commit();
		shadowText.Commit();
	}

	public void Show()
	{
		// Resetting the position lets the same object run again after a previous exit left it at
		// -800.
		this.gameObject.transform.localPosition = new Vector3(moveLength, defaultPosition.y, defaultPosition.z);
		animationTimer = 0f;
		animState = 0;
	}
	
	

}
