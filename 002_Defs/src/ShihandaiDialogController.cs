/*
 * Dialog that shows an explanation at an anchor position with zero, one or two buttons, set either
 * directly or from a DialogPageModel. The explanation-only Setups turn on a sideways bob of
 * buttonObj in Update, and every Setup that writes a button label turns it off. The page overload
 * also picks button colors, collects buttons whose action is 0 into backKeys and places the anchor
 * from GameUtility.TutorialDialogPosition.
 */
using UnityEngine;

public class ShihandaiDialogController : UIDialogViewController
{
	public GameObject explainTextObj;

	private tk2dTextMesh explainText;

	public GameObject anchorObj;

	public GameObject buttonObj;

	public GameObject button2Obj;

	/// <summary>
	/// Set true only by the explanation-only Setups and false by every Setup that writes a button
	/// label.
	/// </summary>
	private bool enableButtonAnimation;

	private void Awake()
	{
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
		if (!IsAnimating && enableButtonAnimation && !(buttonObj == null))
		{
			// 7.539823 is 2.4π, so the sine completes 1.2 cycles per second. Lerp clamps t to
			// 0..1, so the button slides out to 10 and rests at 0 for the negative half of each
			// cycle.
			float t = Mathf.Sin(7.539823f * Time.time);
			float offsetX = Mathf.Lerp(0f, 10f, t);
			// Overwrites the whole local position, so the button's y and z become 0.
			buttonObj.transform.localPosition = new Vector3(offsetX, 0f, 0f);
		}
	}

	public void Setup(string explain, Vector3 pos)
	{
		SetExplain(explain);
		anchorObj.transform.localPosition = pos;
		enableButtonAnimation = true;
	}

	public void Setup(string explain)
	{
		Setup(explain, Vector3.zero);
	}

	public void Setup(DialogPageModel page)
	{
		int buttonCount = page.ButtonCount;
		System.Collections.Generic.List<GameObject> list = new System.Collections.Generic.List<GameObject>();
		// Page button 1 goes to buttonObj as the yes button, and page button 0 goes to button2Obj
		// as the no button.
		if (buttonCount >= 2)
		{
			Setup(page.description, page.buttons[1].label, page.buttons[0].label);
			SetButtonColor(buttonObj, (GameUtility.DialogButtonColorType)page.buttons[1].color);
			if (page.buttons[1].action == 0)
			{
				list.Add(buttonObj);
			}
			SetButtonColor(button2Obj, (GameUtility.DialogButtonColorType)page.buttons[0].color);
			if (page.buttons[0].action == 0)
			{
				list.Add(button2Obj);
			}
		}
		else if (buttonCount == 1)
		{
			SetupSingleButton(page.description, page.buttons[0].label, 0);
			SetButtonColor(buttonObj, (GameUtility.DialogButtonColorType)page.buttons[0].color);
			if (page.buttons[0].action == 0)
			{
				list.Add(buttonObj);
			}
		}
		else
		{
			// With no buttons, the explanation-only Setup also enables the bobbing. Its zero
			// anchor position is replaced below.
			Setup(page.description);
		}
		backKeys = list.ToArray();
		// page.position indexes the position table. This runs last, so it overrides any position
		// set above.
		anchorObj.transform.localPosition = GameUtility.TutorialDialogPosition[page.position];
	}

	public void SetExplain(string explain)
	{
		explainText.text = explain;
		explainText.Commit();
	}

	private void SetButtonColor(GameObject _buttonObj, GameUtility.DialogButtonColorType colorType)
	{
		if (!(_buttonObj != null))
		{
			return;
		}
		tk2dSlicedSprite sprite = _buttonObj.GetComponent<tk2dSlicedSprite>();
		// A button already showing mhf_balloon03 keeps it. Otherwise Green and Red swap the
		// sprite, and any other color leaves it as it is.
		if (sprite != null && sprite.spriteId != sprite.GetSpriteIdByName("mhf_balloon03"))
		{
			switch (colorType)
			{
			case GameUtility.DialogButtonColorType.Green:
				sprite.SetSprite("mhf_balloon05");
				break;
			case GameUtility.DialogButtonColorType.Red:
				sprite.SetSprite("mhf_balloon04");
				break;
			}
		}
	}

	public void Setup(string explain, string yesLabel, string noLabel)
	{
		SetExplain(explain);
		if (buttonObj != null)
		{
			UnityUtility.Active(buttonObj);
			tk2dTextMesh buttonText = buttonObj.GetComponentInChildren<tk2dTextMesh>();
			if (buttonText != null)
			{
				buttonText.text = yesLabel;
				buttonText.Commit();
			}
			tk2dUIButton button = buttonObj.GetComponent<tk2dUIButton>();
			if (button != null)
			{
				button.Index = 1;
			}
		}
		if (button2Obj != null)
		{
			// A null or empty noLabel hides the second button, which turns this into a one-button
			// dialog.
			if (string.IsNullOrEmpty(noLabel))
			{
				UnityUtility.Deactive(button2Obj);
			}
			else
			{
				UnityUtility.Active(button2Obj);
				tk2dTextMesh button2Text = button2Obj.GetComponentInChildren<tk2dTextMesh>();
				if (button2Text != null)
				{
					button2Text.text = noLabel;
					button2Text.Commit();
				}
				tk2dUIButton button2 = button2Obj.GetComponent<tk2dUIButton>();
				if (button2 != null)
				{
					button2.Index = 0;
				}
			}
		}
		enableButtonAnimation = false;
	}

	public void Setup(string explain, string yesLabel)
	{
		SetExplain(explain);
		if (buttonObj != null)
		{
			UnityUtility.Active(buttonObj);
			tk2dTextMesh buttonText = buttonObj.GetComponentInChildren<tk2dTextMesh>();
			if (buttonText != null)
			{
				buttonText.text = yesLabel;
				buttonText.Commit();
			}
			tk2dUIButton button = buttonObj.GetComponent<tk2dUIButton>();
			if (button != null)
			{
				button.Index = 1;
			}
		}
		if (button2Obj != null)
		{
			UnityUtility.Deactive(button2Obj);
		}
		enableButtonAnimation = false;
	}

	public void SetupSingleButton(string explain, string label, int index)
	{
		SetExplain(explain);
		if (buttonObj != null)
		{
			UnityUtility.Active(buttonObj);
			tk2dTextMesh buttonText = buttonObj.GetComponentInChildren<tk2dTextMesh>();
			if (buttonText != null)
			{
				buttonText.text = label;
				buttonText.Commit();
			}
			tk2dUIButton button = buttonObj.GetComponent<tk2dUIButton>();
			if (button != null)
			{
				button.Index = index;
			}
		}
		if (button2Obj != null)
		{
			UnityUtility.Deactive(button2Obj);
		}
		enableButtonAnimation = false;
	}
}
