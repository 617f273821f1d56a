/*
 * Slides one text line and its shadow through the screen in three stages: an eased 0.2 s entry
 * from 800 units out to just past its rest position, a 0.8 s linear drift across it, and an eased
 * 0.2 s exit to the opposite side. Setup fills the text and, for the left-hand instance, reverses
 * the direction. Show starts the stages. Update calls the stage method selected by animState; each
 * stage advances it, and the last one sets it back to -1.
 */
using UnityEngine;

/// <summary>
/// コンボボーナスカットインの文字アニメーション
/// </summary>
public class ComboBonusCutInTextController : MonoBehaviour
{
	public GameObject mainTextObj;
	public GameObject shadowTextObj;

	private tk2dTextMesh mainText;
	private tk2dTextMesh shadowText;

	private float animationTimer;
	private float moveLength		= 800f;
	private float moveOffset		= 30f;

	private static readonly float		maskTime			= 0.2f;
	private static readonly float		stayTime			= 0.8f;

	/// <summary>
	/// Total run time of 1.2 s, which the cut-in controller adds to its mask time when scheduling.
	/// </summary>
	public static readonly float		animTime			= maskTime + maskTime + stayTime; 

	private Vector3 defaultPosition = Vector3.zero;
	

	private int animState = -1;
	

	void Awake() {
		mainText		= mainTextObj.GetComponent<tk2dTextMesh>();
		shadowText		= shadowTextObj.GetComponent<tk2dTextMesh>();

		// The rest position comes from the scene layout, and every stage position is measured from
		// it.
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

		// animState 0, 1 and 2 select the entry, drift and exit stages.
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
			// Linear move from rest + moveOffset to rest - moveOffset, e.g. from rest + 30 to rest
			// - 30, so the text keeps drifting in its entry direction.
			float x = Mathf.Lerp(defaultPosition.x + moveOffset, defaultPosition.x - moveOffset, t);

			this.gameObject.transform.localPosition = new Vector3(x, defaultPosition.y, defaultPosition.z);
		}
		else
		{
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
			// cos falls from 1 to 0, so x eases from rest - moveOffset to -moveLength, leaving on
			// the side opposite the entry.
			float x			= Mathf.Lerp(-moveLength, defaultPosition.x - moveOffset, t);

			this.gameObject.transform.localPosition = new Vector3(x, defaultPosition.y, defaultPosition.z);
		}
		else
		{
			animationTimer = 0f;
			animState = -1;
		}
	}


	public void Setup(string _mainText, string _shadowText, bool left) {
		// A null or empty string leaves the current text unchanged.
		if (!string.IsNullOrEmpty(_mainText))
		{
			mainText.text = _mainText;
			mainText.Commit();
		}
		
		if (!string.IsNullOrEmpty(_shadowText))
		{
			shadowText.text = _shadowText;
			shadowText.Commit();
		}

		if (left)
		{
			// 位置を逆転させる
			moveLength *= -1f;
			// Flipping both signs makes the left instance enter from -800 and drift and exit the
			// other way.
			moveOffset *= -1f;
		}
		
	}

	public void Show()
	{
		animationTimer = 0f;
		animState = 0;
	}
	
	

}
