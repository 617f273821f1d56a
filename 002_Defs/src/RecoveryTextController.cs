/*
 * Shows a healing number that waits waitTime (0.2 s), then moves 40 units along y with a sine
 * ease-out while fading from opaque to clear over 0.6 s, and finally hands itself to GameFactory
 * for disposal. Show sets the text and restarts the wait; Build resets position and color.
 */
using UnityEngine;

// GameText: 回復表示
public class RecoveryTextController : GameTextController
{
	public GameObject textObject;

	tk2dTextMesh textMesh = null;

	delegate void AnimExec(float deltaTime);

	bool isAnimation = false;
	bool isWaiting = false;
	float animationTimer = 0.0f;
	float waitTime = 0.2f;
	float animationTime = 0.6f;
	float animationLength = 40;

	public override void Build (int prm)
	{
		textObject.transform.localPosition = Vector3.zero;
		textMesh.color = Color.white;
		textMesh.Commit();
	}

	void Awake ()
	{
		textMesh = textObject.GetComponent<tk2dTextMesh>();
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		float deltaTime = Time.deltaTime;

		Anim(deltaTime);
	}

	void Anim (float deltaTime)
	{
		if( !isAnimation ) {
			return;
		}

		animationTimer += deltaTime;

		// 待機中
		if( isWaiting ) {
			// Time past waitTime is dropped, so the movement always starts from 0.
			if( animationTimer > waitTime ) {
				animationTimer = 0.0f;
				isWaiting = false;
			}
			return;
		}

		// アニメーション実行
		if( animationTimer < animationTime ) {
			float alpha = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);
			textObject.transform.localPosition = new Vector3(0.0f, animationLength * alpha, 0.0f);
			// Opacity is 1 minus the eased value, e.g. about 0.29 at 0.3 s.
			textMesh.color = new Color(1f, 1f, 1f, 1.0f - alpha);
			textMesh.Commit();
		}
		else {
			animationTimer = 0.0f;
			isAnimation = false;
			// 自分を破棄
			GameFactory.Instance.DestroyGameText(gameObject);
		}
	}

	public void Show (long val)
	{
		textMesh.text = val.ToString();
		textMesh.Commit();
		animationTimer = 0.0f;
		isWaiting = true;
		isAnimation = true;
	}
}
