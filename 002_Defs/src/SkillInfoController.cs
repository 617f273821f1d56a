/*
 * Shows a skill caption with a main text and an option line, fading it through a stored alpha that
 * Update pushes to the background sprite and both text meshes each frame. Show and Hide set the
 * texts, target position and alpha; Start hides the panel unless the game is in tech mode.
 */
using UnityEngine;

public class SkillInfoController : MonoBehaviour
{
	float alpha_rate;

	Vector3 targetPos;
	Vector3 standbyPos;
	Vector3 showPos;

	[SerializeField]
	tk2dSlicedSprite spbg;
	
	[SerializeField]
	UIShadowTextController textmesh;
	
	[SerializeField]
	UIShadowTextController optionmesh;

	void Awake()
	{
		showPos = transform.localPosition;
		standbyPos = transform.localPosition;
		targetPos = standbyPos;
	}

	void Start()
	{
		if (GamePlayManager.Instance.IsTech) {
			UnityUtility.Active(gameObject);
		} else {
			UnityUtility.Deactive(gameObject);
		}
		
		SetAlpha(0.0f);
	}

	void Update()
	{
		UpdatePos();
		UpdateColor();
	}

	void UpdatePos ()
	{
		if (! this.gameObject.activeSelf) {
			return;
		}
		const float rate = 0.6f;
		// Keeps 60% of the remaining offset each frame, so a 10-unit gap becomes 6, then 3.6.
		float newY = targetPos.y + (transform.localPosition.y - targetPos.y) * rate;

		transform.localPosition = new Vector3(transform.localPosition.x, newY, transform.localPosition.z);
	}

	void UpdateAlpha()
	{
		float distance1 = showPos.y - standbyPos.y;
		if (distance1 < 0)
			distance1 = distance1 * -1;
		
		float distance2 = showPos.y - transform.localPosition.y;
		if (distance2 < 0)
			distance2 = distance2 * -1;
		

		SetAlpha(1.0f - distance2 / distance1) ;
	}

    void UpdateColor()
    {
        if (! this.gameObject.activeSelf) {
			return ;
		}
        // Only alpha changes; the sprite's current RGB is kept.
        spbg.color = new Color(spbg.color.r, spbg.color.g, spbg.color.b, alpha_rate);
        textmesh.SetAlpha(alpha_rate);
        optionmesh.SetAlpha(alpha_rate);
    }

	public void SetAlpha(float alpha)
	{
		this.alpha_rate = alpha;
	}

	public void Show(string text, string option)
	{
		UnityUtility.Active(gameObject);
		UnityUtility.SetText(textmesh, text);
		UnityUtility.SetText(optionmesh, option);
		targetPos = showPos;
		alpha_rate = 1.0f;
	}

	public void Hide()
	{
		targetPos = standbyPos;

		// Once inactive, Update stops running, so position and colour stay frozen until Show
		// activates the object again.
		UnityUtility.Deactive(gameObject);
		alpha_rate = 0.0f;
	}

}
