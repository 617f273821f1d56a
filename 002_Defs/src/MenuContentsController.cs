/*
 * Fades a menu in on Start through the FadeMaskController on fadeObject. On request it fades its
 * own child sprites, text meshes and animation controllers out over fadeOutTime, then runs a
 * callback. StartFadeOut collects those children and starts the fade, and Update advances it each
 * frame.
 */
using UnityEngine;

public class MenuContentsController : MonoBehaviour {
	public GameObject fadeObject;
	public float fadeOutTime;
	private bool mIsClosing = false;
	private float mElapsedTime = 0;
	private System.Action mSceneHandle;

	readonly string TAG = "MenuContentsController";
	FadeMaskController fadeMask;
	tk2dBaseSprite[] sprites = null;
	tk2dTextMesh[] texts = null;
	AnimationController[] anims = null;
	
	// Use this for initialization
	void Awake () {
		fadeMask = fadeObject.GetComponent<FadeMaskController>();
	}
	
	private void Start()
	{
		StartFadeIn();
	}

	// Update is called once per frame
	void Update () {
		if(mIsClosing){
			// The callback runs once, after the elapsed time passes fadeOutTime. The state is then
			// reset so that a later StartFadeOut starts again from zero.
			if (fadeOutTime < mElapsedTime) {//終了
				if (mSceneHandle != null) {
					mSceneHandle();
				}
				mSceneHandle = null;
				mElapsedTime = 0;
				mIsClosing = false;
			}else{
				mElapsedTime += Time.deltaTime;
				// Example: with fadeOutTime 0.5 and 0.25 s elapsed the factor is 0.5; it is
				// clamped to 0 if the elapsed time overshoots before the finishing frame.
				float alpha = (1.0f - (mElapsedTime / fadeOutTime));
				if (alpha < 0) alpha = 0;
				
				foreach(var sprite in sprites)
				{
					Color oldColor = sprite.color;
					// Multiplies the sprite's current alpha by the factor, while the animation
					// controllers below get the factor as an absolute alpha.
					sprite.color = new Color(oldColor.r, oldColor.g, oldColor.b, oldColor.a * alpha);
				}
				
				foreach(var text in texts)
				{
					Color oldColor = text.color;
					text.color = new Color(oldColor.r, oldColor.g, oldColor.b, oldColor.a * alpha);
					text.Commit(); // 色を変更した後は更新されないので更新
				}

				foreach(var anim in anims) {
					anim.SetColor(new Color(1f, 1f, 1f, alpha));
				}
			}
		}
	}
	
	public void StartFadeOut(System.Action handle) {
		// 毎回UIの階層からとってきている現実
		sprites = GetComponentsInChildren<tk2dBaseSprite>();
		texts = GetComponentsInChildren<tk2dTextMesh>();
		anims = GetComponentsInChildren<AnimationController>();

		mSceneHandle = handle;
		mIsClosing = true;
	}

	private void StartFadeIn()
	{
		fadeMask.FadeIn(null, Color.black);
	}
}
