/*
 * Pulses the alpha of this object's tk2dSprite. OnEnable starts a looping animation with the
 * arguments 2.0 and 0, and ShowAnimation maps each normalized time to a cosine alpha while forcing
 * the colour to white.
 */
using UnityEngine;

/// <summary>
/// バッジ背景SpriteをチカチカさせるUIAnimator実装
/// </summary>
[RequireComponent(typeof(tk2dSprite))]
public class BadgeLevelOverAnimation : UIAnimator, UIAnimation
{
	public void ShowAnimation(float normalizedTime)
	{
		if (this.overSprite == null) {
			return;
		}
		// For example, a normalized time of 0 gives an alpha of 1, 0.5 gives 0, and 1 gives 1
		// again.
		float cos = Mathf.Cos(2.0f * Mathf.PI * normalizedTime); // 振幅: -1～1
		float alpha = Mathf.Clamp01(cos * 0.5f + 0.5f); // 反転クランプで振幅: 0～1
		this.overSprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}
	
	public void HideAnimation(float normalizedTime)
	{
		// 何もしない; overSpriteが非表示になるので。
	}

	void OnEnable()
	{
		this.overSprite = this.gameObject.GetComponent<tk2dSprite>();
		StartLoopAnimation( this, 2.0f, 0 );
	}


	private tk2dSprite overSprite = null;
}
