/*
 * Shows the instruction text over a background sized to the screen. About one second after Show,
 * both fade out; the object then deactivates itself and runs the callback that was given to Show,
 * once.
 */
using UnityEngine;

public class InstructionViewController : MonoBehaviour
{
	public GameObject backgroundObj;
	private tk2dSlicedSprite background;

	public GameObject textObj;
	private tk2dTextMesh text;

	private bool isHideAnimation;
	private float animationTimer;

	private System.Action whenEnd;

	private readonly float animationTime = 0.2f;

	void Awake()
	{
		background = backgroundObj.GetComponent<tk2dSlicedSprite>();
		text = textObj.GetComponent<tk2dTextMesh>();
	}

	void Start()
	{
		background.dimensions = GameManager.Instance.GetScreen();
		background.color = new Color(1f, 1f, 1f, 1f);
		text.text = StringUtility.INSTRUCTION_TEXT;
		text.color = new Color(1f, 1f, 1f, 1f);
		text.Commit();
	}

	void Update()
	{
		// 時間計測
		float deltaTime = Time.deltaTime;

		HideAnimation(deltaTime);
	}

	void HideAnimation(float deltaTime)
	{
		if (!isHideAnimation)
		{
			return;
		}

		animationTimer += deltaTime;

		if (animationTimer < animationTime)
		{
			// Alpha follows the cosine from 0 to 90 degrees over animationTime. For example, at
			// 0.1 s of 0.2 s it is cos 45°, about 0.71, and it eases down toward 0.
			float val = Mathf.Cos(90 * animationTimer / animationTime * Mathf.Deg2Rad);
			background.color = new Color(1f, 1f, 1f, val);
			text.color = new Color(1f, 1f, 1f, val);
			text.Commit();
		}
		else
		{
			// アニメーション終了
			animationTimer = 0;
			isHideAnimation = false;

			Finish();
		}
	}

	/// <summary>
	/// 終了
	/// </summary>
	private void Finish()
	{
		// 自分を非表示にする
		gameObject.SetActive(false);

		// コールバック
		if (whenEnd != null)
		{
			whenEnd();
			// The callback is cleared after it runs, so a later Finish does not repeat it unless
			// Show sets a new one.
			whenEnd = null;
		}
	}

	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="_whenEnd"></param>
	public void Show(System.Action _whenEnd)
	{
		// 自分を表示状態にしておく
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		// コールバック設定
		whenEnd = _whenEnd;

		// Colors are reset to opaque because an earlier fade may have left them transparent.
		background.color = new Color(1f, 1f, 1f, 1f);
		text.color = new Color(1f, 1f, 1f, 1f);
		text.Commit();

		// 一定時間経過で隠す
		Invoke("Hide", 1.0f);
	}

	/// <summary>
	/// 隠す
	/// </summary>
	private void Hide()
	{
		// Repeat calls are ignored, so a fade that is already running does not restart.
		if (isHideAnimation)
		{
			return;
		}

		animationTimer = 0;
		isHideAnimation = true;
	}
}
