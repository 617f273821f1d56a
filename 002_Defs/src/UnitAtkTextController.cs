/*
 * Shows a floating damage number. Show sets the text and attribute gradient and starts a 0.1 s
 * rise of 30 units with a fade-in. CountUp animates the text from the last value to a new one with
 * a pop. Hide fades the number back down over 0.2 s before GameFactory destroys the object, or
 * destroys it at once. Show and hide share visibleAnimationTimer, while the count runs on its own
 * timer and flag.
 */
using UnityEngine;

public class UnitAtkTextController : GameTextController
{
	public GameObject textObj;

	private readonly float moveLen = 30.0f;

	private tk2dTextMesh dmgText;

	/// <summary>
	/// The last value shown or counted to, which the next CountUp starts from.
	/// </summary>
	private long dmg = 0;

	private bool isShowAnimation;

	private bool isHideAnimation;

	private float visibleAnimationTimer;

	public static readonly float showTime = 0.1f;
	private static readonly float hideTime = 0.2f;

	private bool isAnimation;
	private float animationTimer;
	private static readonly float popScale = 1.8f;
	private long startDmg;
	private long endDmg;
	private Vector3 defScale;

	private void Awake()
	{
		dmgText = textObj.GetComponent<tk2dTextMesh>();
		defScale = dmgText.scale;
	}

	private void Start()
	{

	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);

		if(!isAnimation)	return;

		// The count finishes 0.02 s before UnitController.comboAnimationTime.
		float animationTime = UnitController.comboAnimationTime-0.02f;
		animationTimer += Time.deltaTime;
		if(animationTimer < animationTime){
			// Scale pops 1 → 1.8 → 1 along a half sine.
			float elapsedPercentage = Mathf.Sin(180 * animationTimer/animationTime * Mathf.Deg2Rad);
			float scale = Mathf.Lerp(1f,popScale,elapsedPercentage);
			Dmg startD = new Dmg(this.endDmg);
			long diffD = endDmg - startDmg;
			if(startDmg != endDmg){
				// SmoothStep eases the count: going from 100 to 300, at half time it adds
				// (long)(200 × 0.5) = 100 to a Dmg built from 100.
				float VAL = Mathf.SmoothStep(0,1,Mathf.Clamp(animationTimer/animationTime,0,1f));
				startD = new Dmg(startDmg)+ (long)(diffD * VAL);
			}
			dmgText.scale = defScale * scale;
			dmgText.text = startD.Val.ToString();
			dmgText.Commit();
		}else{
			// The final frame writes endDmg directly, so the text ends on the exact value.
			dmgText.scale = defScale;
			dmgText.text = endDmg.ToString();
			dmgText.Commit();
			animationTimer = 0;
			isAnimation = false;
		}
	}



	private void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation) return;

		visibleAnimationTimer += deltaTime;
		if (visibleAnimationTimer < showTime)
		{
			// Ease-out rise to 30 while alpha goes from 0 to 1; at the end the text is pinned at y
			// 30, fully opaque.
			float elapsedPercentage = Mathf.Sin(90 * visibleAnimationTimer / showTime * Mathf.Deg2Rad);
			float yPos = Mathf.Lerp(0f, moveLen, elapsedPercentage);
			float alpha = Mathf.Lerp(0f, 1f, elapsedPercentage);
			textObj.transform.localPosition = new Vector3(0f, yPos, 0f);
			dmgText.color = new Color(1f, 1f, 1f, alpha);
			dmgText.Commit();
		}
		else
		{
			textObj.transform.localPosition = new Vector3(0f, moveLen, 0f);
			dmgText.color = Color.white;
			dmgText.Commit();
			visibleAnimationTimer = 0f;
			isShowAnimation = false;
		}
		dmgText.ForceBuild();
	}

	private void HideAnimation(float deltaTime)
	{
		if (!isHideAnimation) return;

		visibleAnimationTimer += deltaTime;

		if (visibleAnimationTimer < hideTime)
		{
			float elapsedPercentage = Mathf.Sin(90 * visibleAnimationTimer / hideTime * Mathf.Deg2Rad);
			float yPos = Mathf.Lerp(moveLen, 0f, elapsedPercentage);
			float alpha = Mathf.Lerp(1f, 0f, elapsedPercentage);
			textObj.transform.localPosition = new Vector3(0f, yPos, 0f);
			dmgText.color = new Color(1f, 1f, 1f, alpha);
			dmgText.Commit();
			dmgText.ForceBuild();
		}
		else
		{
			visibleAnimationTimer = 0f;
			isHideAnimation = false;
			GameFactory.Instance.DestroyGameText(gameObject);
		}
	}

	public void Show(long dmg,GameUtility.Attr attr)
	{
		// Ignored while a show is already playing.
		if (isShowAnimation) return;

		this.dmg = dmg;
		
		dmgText.text = dmg.ToString();

		// An attribute counted as none uses row 5 of AttrGradieTable; others use the row of their
		// enum value.
		if(UnityUtility.isNone(attr)){
		this.dmgText.textureGradientX = GameUtility.AttrGradieTable[5,0];
		this.dmgText.textureGradientY = GameUtility.AttrGradieTable[5,1];
		}else{
		this.dmgText.textureGradientX = GameUtility.AttrGradieTable[(int)attr,0];
		this.dmgText.textureGradientY = GameUtility.AttrGradieTable[(int)attr,1];
		}
		dmgText.color = new Color(1f, 1f, 1f, 0f);
		dmgText.Commit();
		dmgText.ForceBuild();

		visibleAnimationTimer = 0f;
		isShowAnimation = true;
	}

	public void Hide(bool soon = false)
	{
		// With soon, the object is destroyed immediately; otherwise the fade runs from a reset
		// timer.
		visibleAnimationTimer = 0f;
		if (soon)
		{
			isHideAnimation = false;
			GameFactory.Instance.DestroyGameText(gameObject);
		}
		else
		{
			isHideAnimation = true;
		}
	}

	public void CountUp(long dmg){
		// Counting starts from the previous value, so successive calls chain, and each call
		// restarts the timer.
		startDmg = this.dmg;
		this.endDmg = dmg;
		this.dmg = dmg;
		
		animationTimer = 0;
		isAnimation = true;
	}

}
