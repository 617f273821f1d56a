/*
 * Drives a message bubble over a unit. Show activates it, starts a pop-in and styles the text and
 * background by message type, and Hide starts the matching exit. Update advances shake, show and
 * hide in that order each frame. Show and Hide each clear the other's flag, so at most one of the
 * two runs. Finish collapses the bubble, deactivates it and fires a one-shot callback. Notorious
 * messages use a slide-in and an alpha fade, not a vertical stretch, and isShowed tracks the shown
 * state apart from the animations.
 */
using UnityEngine;

public class UnitMsgController : MonoBehaviour {

	public GameObject root;
	public GameUtility.Size Size;

	private UIShadowTextController			msgText;
	private tk2dSlicedSprite					sprite;
	private UnitController.SHOW_MSG_TYPE	msgType;
	private bool							isShowAnimation = false;
	private bool							isHideAnimation = false;
	private bool							isShakeAnimation = false;
	private float							animationTimer = 0;
	private float							shakeTimer = 0;
	private float							shake_r;

	private bool							isShowed = false;
	private System.Action                   whenHided;

	private readonly float					animationTime = 0.2f;
	private readonly float					animationTimeNotoriousShow = 0.2f / 1.2f;
	private readonly float					animationTimeNotoriousHide = 0.2f / 0.6f;
	private readonly float					notoriousTextPosX = -6f;
	private readonly float					notoriousTextPosXOffset = -640f;
	private readonly float					shakeTime = 0.9f;

	private Vector3 defaultPos = Vector3.zero;
	/// <summary>
	/// A bubble that is active with a nonzero root height counts as animating even when no
	/// animation flag is set.
	/// </summary>
	public bool					isAnimation
	{ 
		get
		{
			return isShowAnimation || isHideAnimation || isShakeAnimation ||
				(gameObject.activeSelf && !Mathf.Approximately(root.transform.localScale.y, 0f));
		}
	}
	
	void Awake()
	{
		msgText = gameObject.GetComponentInChildren<UIShadowTextController>();
		sprite = gameObject.GetComponentInChildren<tk2dSlicedSprite>();

		// Starting at the full duration marks no animation as in progress.
		animationTimer = animationTime;
	}

	void Start() {
		// Collapses the root to zero height so the first Show grows it; defaultPos becomes the
		// centre for Shake.
		root.transform.localScale = new Vector3(1f, 0f, 1f);
		defaultPos = transform.localPosition;
	}

	void Update()
	{
		float		deltaTime = Time.deltaTime;

		ShakeAnimation(deltaTime);
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}

	void ShakeAnimation(float deltaTime) {
		if (!isShakeAnimation)
			return;

		shakeTimer += deltaTime;

		if (shakeTimer < shakeTime) {
			// Integer Random.Range excludes its maximum, so the angle steps forward 0 to 184
			// degrees and the offset radius is 2 to 7.
			shake_r += UnityEngine.Random.Range(0, 185);
			shake_r %= 360;

			// x takes the cosine and y the sine of shake_r, whatever the local names say.
			float sin = Mathf.Cos(shake_r * Mathf.PI / 180);
			float cos = Mathf.Sin(shake_r * Mathf.PI / 180);

			float x = sin * UnityEngine.Random.Range(2, 8);
			float y = cos * UnityEngine.Random.Range(2, 8);

			transform.localPosition = defaultPos + new Vector3(x, y, 0);
		}
		else {
			transform.localPosition = defaultPos;
			// Snapping back to defaultPos and clamping the timer stops any offset from remaining
			// once the 0.9 second shake ends.
			shakeTimer = shakeTime;
			isShakeAnimation = false;
		}
	}

	void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation)
			return;
			
		animationTimer += deltaTime;

		if (msgType != UnitController.SHOW_MSG_TYPE.Notorious)
		{
			if (animationTimer < animationTime)
			{
				// Eases out over 0.2 seconds: at 0.1 seconds the height is sin(45°), about 0.71.
				float	lerpRate = Mathf.Sin(90f * animationTimer / animationTime * Mathf.Deg2Rad);

				root.transform.localScale = new Vector3(1f, lerpRate, 1f);
			}
			else
			{
				root.transform.localScale = new Vector3(1f, 1f, 1f);
				animationTimer = animationTime;
				isShowAnimation = false;
			}
		}
		else
		{
			root.transform.localScale = Vector3.one;

			if (animationTimer < animationTimeNotoriousShow)
			{
				// Runs about 0.167 seconds. The text slides from x -646 to -6; at a rate of 0.5 it
				// sits at -326. Its height and the background alpha follow the same rate.
				float		lerpRate = Mathf.Sin(90f * animationTimer / animationTimeNotoriousShow * Mathf.Deg2Rad);
				Vector3		localPos = msgText.transform.localPosition;
				msgText.transform.localPosition = new Vector3
				(
					notoriousTextPosX + notoriousTextPosXOffset * (1f - lerpRate),
					localPos.y, localPos.z
				);
				msgText.transform.localScale = new Vector3(1f, lerpRate, 1f);
				msgText.color = Color.white;

				sprite.color = new Color(1f, 1f, 1f, lerpRate);
			}
			else
			{
				Vector3		localPos = msgText.transform.localPosition;
				msgText.transform.localPosition = new Vector3(notoriousTextPosX, localPos.y, localPos.z);
				msgText.transform.localScale = new Vector3(1f, 1f, 1f);
				msgText.SetAlpha(1f);

				sprite.color = Color.white;

				animationTimer = animationTime;
				isShowAnimation = false;
			}
		}
	}

	void HideAnimation(float deltaTime)
	{
		if (!isHideAnimation)
			return;

		animationTimer += deltaTime;

		if (msgType != UnitController.SHOW_MSG_TYPE.Notorious)
		{
			if (animationTimer < animationTime)
			{
				float		lerpRate = Mathf.Sin(90f * animationTimer / animationTime * Mathf.Deg2Rad);

				// Mirrors the show curve: at 0.1 seconds the height is 1 - 0.71, about 0.29.
				root.transform.localScale = new Vector3(1f, Mathf.Lerp(1f, 0f, lerpRate), 1f);
			}
			else
				Finish();
		}
		else
		{
			if (animationTimer < animationTimeNotoriousHide)
			{
				// The fade lasts about 0.333 seconds, with alpha falling from 1 to 0.
				float		lerpRate = 1f - Mathf.Sin(90f * animationTimer / animationTimeNotoriousHide * Mathf.Deg2Rad);

				root.transform.localScale = Vector3.one;

				msgText.SetAlpha(lerpRate);

				sprite.color = new Color(1f, 1f, 1f, lerpRate);
			}
			else
			{
				msgText.SetAlpha(0f);

				sprite.color = new Color(1f, 1f, 1f, 0f);

				Finish();
			}
		}
	}

	void Finish()
	{
		root.transform.localScale = new Vector3(1f, 0f, 1f);
		animationTimer = animationTime;
		isHideAnimation = false;
		isShakeAnimation = false;
		UnityUtility.Deactive(gameObject);

		if (whenHided != null)
		{
			// The field is cleared before the call, so a callback that calls Hide again can store
			// a new callback without it being wiped.
			System.Action callback = whenHided;
			whenHided = null;
			callback();
		}
	}

	public void Shake() {
		shake_r = UnityEngine.Random.Range(5, 355);
		isShakeAnimation = true;
		shakeTimer = 0;
	}
	
	public void Show(string msg, UnitController.SHOW_MSG_TYPE type)
	{
		// Null or empty text is ignored, and the bubble keeps its current state.
		if (string.IsNullOrEmpty(msg))
			return;

		UnityUtility.Active(gameObject);

		isHideAnimation = false;

		// A repeat Show only restyles the text. After a Hide, isShowed is already false, so the
		// pop-in restarts from zero height.
		if (!isShowed)
		{
			gameObject.SetActive(true);
			
			animationTimer = 0;
			isShowAnimation = true;
			isShowed = true;
		}

		SetMessage(msg, type);
	}

	private void SetMessage(string msg, UnitController.SHOW_MSG_TYPE _type)
	{
		msgText.Text = msg;
		msgType = _type;

		//とくせいメッセージは幅を広げない
		if (msgType != UnitController.SHOW_MSG_TYPE.Notorious)
		{
			Vector2	size = sprite.dimensions;
		    // Adds 40 of padding with a floor of 260: text 180 wide gives 260, and text 300 wide
		    // gives 340.
		    float width = msgText.GetMeshDimensions.x + 40f;
			float	useWidth = width < 260f ? 260f : width;
			sprite.dimensions = new Vector2(useWidth, size.y);
		}

		switch (msgType)
		{
			case UnitController.SHOW_MSG_TYPE.Normal:
				ChangeBgColorToWhite();
				break;
			case UnitController.SHOW_MSG_TYPE.MemoryLS:
				msgText.OnShadow();
				msgText.SetGradient(6, 1);
				sprite.spriteId = sprite.GetSpriteIdByName("skill_wbase04");
				break;
			case UnitController.SHOW_MSG_TYPE.Strong:
				msgText.OnShadow();
				msgText.SetGradient(6, 1);
				sprite.spriteId = sprite.GetSpriteIdByName("skill_wbase03");
				break;

			case UnitController.SHOW_MSG_TYPE.HadesFirstAttack:
				msgText.OnShadow();
				msgText.SetGradient(6, 1);
				sprite.spriteId = sprite.GetSpriteIdByName("skill_wbase05");
				break;
			case UnitController.SHOW_MSG_TYPE.Notorious:
				msgText.OnShadow();
                msgText.SetGradient(7, 4); // 白（下）から緑（上)へ
				sprite.spriteId = sprite.GetSpriteIdByName("notorious_dialog_base");
				break;
			case UnitController.SHOW_MSG_TYPE.LivingTransform:
				msgText.OnShadow();
				msgText.SetGradient(6, 1);
				sprite.spriteId = sprite.GetSpriteIdByName("skill_wbase06");
				break;
			// Unlisted types keep whatever style was set last.
			default:
				break;
		}
	}

	public void ChangeBgColorToWhite()
	{
		//白で表示
		msgText.OffShadow();
		msgText.SetGradient(7, 1);
		sprite.spriteId = sprite.GetSpriteIdByName("skill_wbase02");
	}

	public void Hide(bool animated, System.Action whenEnd = null)
	{
		isShowAnimation = false;
		
		// When nothing is shown, the callback runs at once and no state changes.
		if (!isShowed)
		{
			if (whenEnd != null)
			    whenEnd();
			return;
		}

		isShowed = false;
		whenHided = whenEnd;

		// A non-animated hide runs Finish at once, so the callback fires before Hide returns.
		if (!animated)
		{
			Finish();
			return;
		}

		animationTimer = 0;

		isHideAnimation = true;
	}
}
