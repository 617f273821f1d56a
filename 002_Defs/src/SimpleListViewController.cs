/*
 * Sets up a simple list view with optional parts: a button sprite, a text box with a title and a
 * label, and an alpha animation. Any part may be unassigned. Awake caches only the components
 * present, and each member skips a missing part. SetupTextBox hides the button and fills the text,
 * SetupButton hides the text box, and SetupSimple hides both. ButtonMessage runs onButton.
 * StartAppear and StartDisappear hand off to the alpha animation, or call whenEnd at once when
 * there is none, so the callback still runs without an animation.
 */
using UnityEngine;

using System;

public class SimpleListViewController : MonoBehaviour {
	public enum ButtonType {
		Refresh,
	}

	private const string TAG = "SimpleListViewController";

	public GameObject buttonObj;
	tk2dSprite button;
	public GameObject textBoxObj;
	public GameObject textBoxTitleObj;
	UIShadowTextController textBoxTitle;
	public GameObject textBoxLabelObj;
	UIShadowTextController textBoxLabel;

	public Action onButton;

	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;

	void Awake() {
		if(buttonObj != null) {
			button = buttonObj.GetComponent<tk2dSprite>();
		}
		if(textBoxTitleObj != null) {
			textBoxTitle = textBoxTitleObj.GetComponent<UIShadowTextController>();
		}
		if(textBoxLabelObj != null) {
			textBoxLabel = textBoxLabelObj.GetComponent<UIShadowTextController>();
		}
		if(alphaAnimationObj != null) {
			alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
		}
	}

	/// <summary>
	/// Write-only. It toggles the button object and ignores the call when none is assigned.
	/// </summary>
	public bool Button {
		set {
			if(buttonObj == null) {
				return;
			}
			buttonObj.SetActive(value);
		}
	}

	public bool TextBox {
		set {
			if(textBoxObj == null) {
				return;
			}
			textBoxObj.SetActive(value);
		}
	}

	public void SetButtonSprite(string spriteName) {
		if(button == null) {
			return;
		}
		button.spriteId = button.GetSpriteIdByName(spriteName);
	}

	/// <summary>
	/// This only hides the button and sets the text. The text box's own visibility is left as it
	/// was.
	/// </summary>
	public void SetupTextBox(string title, string label) {
		Button = false;
		if(textBoxTitle != null) {
			textBoxTitle.Text = title;
		}
		if(textBoxLabel != null) {
			textBoxLabel.Text = label;
		}
	}

	public void SetupButton(ButtonType buttonType) {
		TextBox = false;
	}

	public void SetupSimple() {
		Button = false;
		TextBox = false;
	}

	void ButtonMessage() {
		if(onButton != null) {
			onButton();
		}
	}

	public void StartAppear(Action whenEnd) {
		if(alphaAnimation != null) {
			alphaAnimation.StartAppear(whenEnd);
		}
		else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}
	
	public void StartDisappear(Action whenEnd) {
		if(alphaAnimation != null) {
			alphaAnimation.StartDisappear(whenEnd);
		}
		else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}

	/// <summary>
	/// Does nothing when no alpha animation is present.
	/// </summary>
	public void SetAlpha(float alpha) {
		if(alphaAnimation != null) {
			alphaAnimation.SetAlpha(alpha);
		}
	}
}
