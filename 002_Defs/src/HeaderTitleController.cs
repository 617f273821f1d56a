/*
 * Shows a header title sprite with an optional subtitle line. A second subtitle label sits just
 * right of the first and can alternate between two texts. Setup sets the texts and layout and
 * starts the cycle; Update drives the cycle as a state machine: Wait 1.5 s, fade out over 0.1 s,
 * swap the text, fade in over 0.1 s, and back to Wait. Awake caches the sprite and labels, so
 * Setup must come after it.
 */
using UnityEngine;

public class HeaderTitleController : MonoBehaviour
{
	private enum FadeState
	{
		None,
		Wait,
		FadeOut,
		FadeIn
	}

	private static readonly float WaitTime = 1.5f;

	private static readonly float FadeTime = 0.1f;

	[SerializeField]
	private GameObject spriteObj;

	private tk2dSprite sprite;

	[SerializeField]
	private GameObject subTitleObj;

	private UIShadowTextController subTitleLabel;

	[SerializeField]
	private GameObject subTitle2Obj;

	private UIShadowTextController subTitle2Label;

	private string subTitle;

	private string subTitle2;

	private string subTitle3;

	private FadeState fadeState;

	private float fadeCounter;

	/// <summary>
	/// True while the second label shows subTitle2, false while it shows subTitle3; flipped at the
	/// end of every fade-out.
	/// </summary>
	private bool isFirst = true;

	public tk2dSprite Sprite
	{
		get
		{
			return sprite;
		}
	}

	public void Setup(string spriteName, bool isMenuAlpha2SpriteCollection = false, string subTitle_ = null, string subTitle2_ = null, string subTitle3_ = null)
	{
		subTitle = subTitle_;
		subTitle2 = subTitle2_;
		subTitle3 = subTitle3_;
		if (isMenuAlpha2SpriteCollection)
		{
			sprite.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), spriteName);
		}
		else
		{
			sprite.SetSprite(spriteName);
		}
		// Headers without subtitle objects only get the sprite.
		if (!(subTitleObj != null))
		{
			return;
		}
		if (string.IsNullOrEmpty(subTitle))
		{
			// With no subtitle the sprite sits at y 0 and both labels are cleared. With a subtitle
			// the sprite moves up to y 12 to make room.
			spriteObj.transform.SetLocalPositionY(0f);
			UnityUtility.SetText(subTitleLabel, string.Empty);
			UnityUtility.SetText(subTitle2Label, string.Empty);
			fadeState = FadeState.None;
			return;
		}
		isFirst = true;
		spriteObj.transform.SetLocalPositionY(12f);
		UnityUtility.SetText(subTitleLabel, subTitle);
		SetSubTitleLabel(isFirst);
		// The labels alternate only when a third text exists; otherwise the second label keeps
		// showing subTitle2 at full alpha.
		if (string.IsNullOrEmpty(subTitle3))
		{
			fadeState = FadeState.None;
		}
		else
		{
			fadeState = FadeState.Wait;
			fadeCounter = 0f;
		}
		SetSubTitle2Alpha(1f);
	}

	private void Awake()
	{
		if (spriteObj != null)
		{
			sprite = spriteObj.GetComponent<tk2dSprite>();
		}
		if (subTitleObj != null)
		{
			subTitleLabel = subTitleObj.GetComponent<UIShadowTextController>();
		}
		if (subTitle2Obj != null)
		{
			subTitle2Label = subTitle2Obj.GetComponent<UIShadowTextController>();
		}
	}

	private void Update()
	{
		switch (fadeState)
		{
		case FadeState.Wait:
			fadeCounter += Time.deltaTime;
			if (WaitTime <= fadeCounter)
			{
				fadeState = FadeState.FadeOut;
				fadeCounter = 0f;
			}
			break;
		case FadeState.FadeOut:
			fadeCounter += Time.deltaTime;
			if (FadeTime <= fadeCounter)
			{
				fadeState = FadeState.FadeIn;
				fadeCounter = 0f;
				// The text swaps while the label is fully transparent. The next FadeIn then brings
				// the new text up from 0.
				SetSubTitle2Alpha(0f);
				isFirst = !isFirst;
				SetSubTitleLabel(isFirst);
			}
			else
			{
				// The alpha drops linearly: 0.05 s into a 0.1 s fade gives 0.5.
				SetSubTitle2Alpha(1f - fadeCounter / FadeTime);
			}
			break;
		case FadeState.FadeIn:
			fadeCounter += Time.deltaTime;
			if (FadeTime <= fadeCounter)
			{
				fadeState = FadeState.Wait;
				fadeCounter = 0f;
				SetSubTitle2Alpha(1f);
			}
			else
			{
				SetSubTitle2Alpha(fadeCounter / FadeTime);
			}
			break;
		}
	}

	private void SetSubTitle2Alpha(float alpha)
	{
		subTitle2Label.SetAlpha(alpha);
	}

	private void SetSubTitleLabel(bool isFirst_)
	{
		if (isFirst_)
		{
			UnityUtility.SetText(subTitle2Label, subTitle2);
		}
		else
		{
			UnityUtility.SetText(subTitle2Label, subTitle3);
		}
		// The second label is placed at the first label's x plus its rendered text width, so it
		// follows the first text whatever its length. It is placed again on every text swap.
		subTitle2Obj.transform.SetLocalPositionX(subTitleObj.transform.localPosition.x + subTitleLabel.GetMeshDimensions.x);
	}
}
