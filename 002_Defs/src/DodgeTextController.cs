/*
 * Shows a dodge indicator built from child sprites. Show plays the sound and holds full opacity
 * for showAnimationTime; then Hide starts a fade-out that moves Anchor by moveLength along y
 * before GameFactory destroys the text. Both phases share animationTimer, which Hide resets.
 * Update runs ShowAnimation before HideAnimation, so the fade begins in the same frame the hold
 * ends.
 */
using UnityEngine;

// GameText: 回避表示
public class DodgeTextController : GameTextController
{
	public GameObject Anchor;	// テキストをひとまとめにする場合
	protected tk2dCustomSprite[] sprites = null;
	
	bool isShowAnimation;
	bool isHideAnimation;
	float animationTimer = 0.0f;
	float showAnimationTime = 0.3f;		// 表示アニメ時間
	float hideAnimationTime = 0.2f;		// 非表示アニメ時間
	float moveLength = 30;		// 移動長さ
	
	public AudioClip SE;

	void Awake ()
	{
		sprites = gameObject.GetComponentsInChildren <tk2dCustomSprite>();
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		float deltaTime = Time.deltaTime;
		
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}
	
	void ShowAnimation (float deltaTime)
	{
		if( isShowAnimation == false ) { return; }

		animationTimer += deltaTime;
		if( animationTimer < showAnimationTime ) {
			SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
		}
		else {
			SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
			isShowAnimation = false;
			Hide();
		}
	}
	void HideAnimation (float deltaTime)
	{
		if( isHideAnimation == false ) { return; }
		
		animationTimer += deltaTime;
		if( animationTimer < hideAnimationTime ) {
			// Sine ease-out: halfway through the 0.2 s, the eased value is about 0.71, so opacity
			// is about 0.29 and Anchor sits about 21 units along y.
			float alpha = Mathf.Sin(90.0f * animationTimer / hideAnimationTime * Mathf.Deg2Rad);
			SetColor(new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, alpha)));
			Anchor.transform.localPosition = new Vector3(0.0f, moveLength * alpha, 0.0f);
		}
		else {
			SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
			Anchor.transform.localPosition = new Vector3(0.0f, moveLength, 0.0f);
			isHideAnimation = false;
			GameFactory.Instance.DestroyGameText(gameObject);
		}
	}
	/// <summary>
	/// Applies one color to every child sprite gathered in Awake.
	/// </summary>
	void SetColor (Color color)
	{
		for( int i=0; i<sprites.Length; ++i ) {
			sprites[i].color = color;			
		}
	}

	public void Show ()
	{
		SoundManager.Instance.PlayOneShot(SE);
		animationTimer = 0.0f;
		isShowAnimation = true;
	}
	public void Hide ()
	{
		animationTimer = 0.0f;
		isHideAnimation = true;
	}
}
