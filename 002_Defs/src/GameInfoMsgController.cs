/*
 * Message popup that opens by scaling its y from 0 to 1 over 0.2 s with a sine ease-out, and
 * closes by scaling back to 0 before deactivating itself. Show activates it only when it is not
 * already shown, but always replaces the text. Text longer than 8 characters widens the background
 * sprite and shifts the text to match.
 */
using UnityEngine;

public class GameInfoMsgController : MonoBehaviour
{
	private tk2dTextMesh msgText;
	private tk2dSlicedSprite sprite;
	private float animationTime = 0.2f;
	private bool isShowAnimation;
	private bool isHideAnimation;
	private float animationTimer;
	private bool isShowed;
	private Vector2 dimensions = Vector2.zero;
	private Vector3 defTextPos = Vector3.zero;

	void Awake()
	{
		msgText = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
		sprite = this.gameObject.GetComponentInChildren<tk2dSlicedSprite>();
	}

	void Start()
	{
		// These baselines are what SetMessage widens from and restores for short messages.
		dimensions = sprite.dimensions;
		defTextPos = msgText.gameObject.transform.localPosition;

		this.gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
		// The popup starts collapsed and inactive until the first Show.
		this.gameObject.SetActive(false);
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}

	private void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation)
		{
			return;
		}

		animationTimer += deltaTime;
		if (animationTimer < animationTime)
		{
			float t = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);
			this.gameObject.transform.localScale = new Vector3(1f, t, 1f);
		}
		else
		{
			this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			isShowAnimation = false;
		}
	}

	private void HideAnimation(float deltaTime)
	{
		if (!isHideAnimation)
		{
			return;
		}

		animationTimer += deltaTime;
		if (animationTimer < animationTime)
		{
			float t = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);
			this.gameObject.transform.localScale = new Vector3(1f, Mathf.Lerp(1f, 0f, t), 1f);
		}
		else
		{
			this.gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
			isHideAnimation = false;
			// Deactivating stops Update until Show activates the object again.
			this.gameObject.SetActive(false);
		}
	}

	public void Show(string msg)
	{
		// Null or empty messages are ignored, leaving the text and state unchanged.
		if (string.IsNullOrEmpty(msg))
		{
			return;
		}
		
		if (!isShowed)
		{
			this.gameObject.SetActive(true);
			animationTimer = 0f;
			isHideAnimation = false;
			isShowAnimation = true;
			isShowed = true;
		}

		SetMessage(msg);
	}

	private void SetMessage(string msg)
	{
		if (msg.Length > 8)
		{
			// Each character past 8 adds 20 units of width and shifts the text right by half that:
			// 11 characters add 60 width and move the text 30.
			int kanjiDiff = msg.Length - 8;
			float kanjiWidth = 20.0f;
			sprite.dimensions = new Vector2(dimensions.x+kanjiWidth*kanjiDiff, dimensions.y);
			msgText.gameObject.transform.localPosition = new Vector3(defTextPos.x+(kanjiWidth*kanjiDiff)*0.5f, defTextPos.y, defTextPos.z);
		}
		else
		{
			msgText.gameObject.transform.localPosition = defTextPos;
			sprite.dimensions = dimensions;
		}

		msgText.text = msg;
		msgText.Commit();
	}

	public void Hide()
	{
		if (!isShowed)
		{
			return;
		}

		isShowed = false;

		animationTimer = 0f;
		isHideAnimation = true;
	}
}
