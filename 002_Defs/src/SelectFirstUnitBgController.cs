/*
 * Tints the background sprite with an attribute's colour and fades its alpha from 0 to 1 over
 * fadeTime. Show sets the colour and starts the fade, or starts fully visible when not animated;
 * Update advances the fade until it completes.
 */
using UnityEngine;

/// <summary>
/// 最初のモンスター選びの背景。選んでいるモンスターの属性の色で出し、入れ替えの間は消える。
/// </summary>
public class SelectFirstUnitBgController : MonoBehaviour
{
	[SerializeField] private tk2dBaseSprite bgSprite;
	[SerializeField] private float fadeTime = 0.2f;

	private Color color = Color.white;
	private float timer = 0f;

	public void Show(GameUtility.Attr attr, bool animated)
	{
		gameObject.SetActive(true);
		color = GameUtility.AttrColorTable[(int)attr];
		timer = animated ? 0f : fadeTime;
		SetAlpha();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (timer >= fadeTime)
		{
			return;
		}
		timer += Time.deltaTime;
		SetAlpha();
	}

	private void SetAlpha()
	{
		if (bgSprite == null)
		{
			return;
		}
		Color c = color;
		// A fadeTime of 0 or less shows the sprite opaque at once and avoids dividing by zero.
		c.a = (fadeTime > 0f) ? Mathf.Clamp01(timer / fadeTime) : 1f;
		bgSprite.color = c;
	}
}
