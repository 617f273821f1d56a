/*
 * Lays out an image dialog whose height follows its content. One of three Setup paths fills in the
 * title, the body text, the buttons and an optional picture. Resize then stacks the picture block
 * and the text block under the title, stretches the background and decoration frames to fit, moves
 * the button row near the bottom edge and places the dialog at a requested position. Awake must
 * run first, because the Setup paths use the components it caches. Resize reads which children are
 * active and what the labels hold, so text and visibility must be final before it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImageDialogController : CommonDialogController
{
	/// <summary>
	/// Root object that SetPos moves; moving it shifts the whole dialog.
	/// </summary>
	public GameObject anchorObj;

	public GameObject bgObj;
	tk2dSlicedSprite bg;

	public GameObject imageDecoObj;
	tk2dSlicedSprite imageDeco;

	public GameObject explainDecoObj;
	tk2dSlicedSprite explainDeco;

	public GameObject imageObj;
	tk2dSprite image;

	public GameObject explainLabel2Obj;
	tk2dTextMesh explainLabel2;

	/// <summary>
	/// Layout sizes in local units used by Resize: the base height of the button area, the extra
	/// height with or without a title, the padding inside each decoration frame, the gap between
	/// frames, and how far the button row sits above the bottom edge.
	/// </summary>
	readonly float BOTTOM_HEIGHT = 130.0f;
	readonly float TITLE_HEIGHT = 70.0f;
	readonly float WITHOUT_TITLE_HEIGHT = 40.0f;
	readonly float ITEM_INTERVAL_HEIGHT = 30.0f;
	readonly float DECO_INTERVAL_HEIGHT = 20.0f;
	readonly float BUTTON_OFFSET_Y_TO_BOTTOM = 75.0f;

	/// <summary>
	/// Offset from pos to the anchor, recomputed by Resize as half the background height; it stays
	/// zero until the first Resize, so SetPos called earlier uses no offset.
	/// </summary>
	Vector3 posOffset = Vector3.zero;

	/// <summary>
	/// Caches the tk2d components behind the inspector objects; an object left unassigned leaves
	/// its component null, and the Setup methods skip that part.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (bgObj != null)
		{
			bg = bgObj.GetComponent<tk2dSlicedSprite>();
		}

		if (imageDecoObj != null)
		{
			imageDeco = imageDecoObj.GetComponent<tk2dSlicedSprite>();
        }

		if (explainDecoObj != null)
		{
			explainDeco = explainDecoObj.GetComponent<tk2dSlicedSprite>();
		}

		if (imageObj != null)
		{
			image = imageObj.GetComponent<tk2dSprite>();
		}

		if (explainLabel2Obj != null)
		{
			explainLabel2 = explainLabel2Obj.GetComponent<tk2dTextMesh>();
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// ダイアログのセットアップ
	/// </summary>
	public void Setup(string title, string spriteName, string explain1, string explain2, string button1, string button2, string button3, Vector3 pos)
	{
		// The button count depends on which labels are non-empty: a third label gives three
		// buttons, else a second label gives two, else one.
		if (!string.IsNullOrEmpty(button3))
		{
			SetupTriple(title, explain1, button1, button2, button3);
		}
		else if (!string.IsNullOrEmpty(button2))
		{
			SetupDouble(title, explain1, button1, button2);
		}
		else
		{
			SetupSingle(title, explain1, button1);
		}

		if (explainLabel2 != null)
		{
			explainLabel2.text = explain2 ?? string.Empty;
			explainLabel2.Commit();
		}

		// The image's active state is left unchanged here, so Resize lays out the picture only if
		// imageObj is already active.
		if (image != null)
		{
			image.SetSprite(spriteName);
		}

		Resize(pos);
	}

	/// <summary>
	/// チュートリアルダイアログのセットアップ
	/// </summary>
	public void SetupTutorial(string title, int tutorialId, string explain1, string explain2, string button1, string button2, string button3, Vector3 pos)
	{
		if (!string.IsNullOrEmpty(button3))
		{
			SetupTriple(title, explain1, button1, button2, button3);
		}
		else if (!string.IsNullOrEmpty(button2))
		{
			SetupDouble(title, explain1, button1, button2);
		}
		else
		{
			SetupSingle(title, explain1, button1);
		}

		if (explainLabel2 != null)
		{
			explainLabel2.text = explain2 ?? string.Empty;
			explainLabel2.Commit();
		}

		if (image != null)
		{
			// When the tutorial has no sprite collection, the picture and its frame are hidden,
			// and Resize then skips the image block; a found collection shows frame 0.
			bool isFind = false;
			tk2dSpriteCollectionData collection = null;
			if (TutorialFactory.Instance.TryGetTutorial(tutorialId, out collection))
			{
				image.SetSprite(collection, 0);
				isFind = true;
			}
			
			UnityUtility.Active(imageObj, isFind);
			UnityUtility.Active(imageDecoObj, isFind);
		}
		
		Resize(pos);
	}


	/// <summary>
	/// ダイアログのセットアップ
	/// </summary>
	public void Setup(int dialogId, DialogPageModel page)
	{
		// Builds the dialog from page data: labels, button colours and back-key buttons from
		// page.buttons, a picture from the dialog's own collection, and a position from the preset
		// table indexed by page.position.
		DialogPageButtonModel[] buttons = page.buttons;
		int buttonCount = page.ButtonCount;
		string title = string.IsNullOrEmpty(page.title) ? string.Empty : page.title;
		string description = string.IsNullOrEmpty(page.description) ? string.Empty : page.description;
		List<GameObject> listBackKeys = new List<GameObject>();

		if (buttonCount == 3)
		{
			SetupTriple(title, description, buttons[0].label, buttons[1].label, buttons[2].label);

			if (ButtonObjects[2] != null)
			{
				DialogButtonController button = ButtonObjects[2].GetComponent<DialogButtonController>();

				var sprite0 = button.Buttons[0].GetComponent<CommonDialogButtonController>();
				// A colour of -1 falls back to entry 0 of the button sprite table, and any other
				// value indexes the table directly; a button whose action is 0 is collected into
				// backKeys.
				sprite0.SetSprite(GameUtility.ImageDialogButtonColorSpriteName[buttons[0].color != -1 ? buttons[0].color : 0]);
				if (buttons[0].action == 0)
				{
					listBackKeys.Add(button.Buttons[0]);
				}

				var sprite1 = button.Buttons[1].GetComponent<CommonDialogButtonController>();
				sprite1.SetSprite(GameUtility.ImageDialogButtonColorSpriteName[buttons[1].color != -1 ? buttons[1].color : 0]);
				if (buttons[1].action == 0)
				{
					listBackKeys.Add(button.Buttons[1]);
				}

				var sprite2 = button.Buttons[2].GetComponent<CommonDialogButtonController>();
				sprite2.SetSprite(GameUtility.ImageDialogButtonColorSpriteName[buttons[2].color != -1 ? buttons[2].color : 0]);
				if (buttons[2].action == 0)
				{
					listBackKeys.Add(button.Buttons[2]);
				}
			}
		}
		else if (buttonCount == 2)
		{
			// The labels go to SetupDouble as buttons[1] then buttons[0], while the colour and
			// back-key code below pairs buttons[0] with Buttons[0].
			SetupDouble(title, description, buttons[1].label, buttons[0].label);

			if (ButtonObjects[1] != null)
			{
				DialogButtonController button = ButtonObjects[1].GetComponent<DialogButtonController>();

				var sprite0 = button.Buttons[0].GetComponent<CommonDialogButtonController>();
				sprite0.SetSprite(GameUtility.ImageDialogButtonColorSpriteName[buttons[0].color != -1 ? buttons[0].color : 0]);
				if (buttons[0].action == 0)
				{
					listBackKeys.Add(button.Buttons[0]);
				}

				var sprite1 = button.Buttons[1].GetComponent<CommonDialogButtonController>();
				sprite1.SetSprite(GameUtility.ImageDialogButtonColorSpriteName[buttons[1].color != -1 ? buttons[1].color : 0]);
				if (buttons[1].action == 0)
				{
					listBackKeys.Add(button.Buttons[1]);
				}
			}
		}
		else
		{
			// With no buttons in the page, a single button labelled StringUtility.OK is shown with
			// no colour and no back-key entry; counts above 3 also take this branch and use only
			// buttons[0].
			SetupSingle(title, description, buttonCount > 0 ? buttons[0].label : StringUtility.OK);

			if (ButtonObjects[0] != null && buttonCount > 0)
			{
				DialogButtonController button = ButtonObjects[0].GetComponent<DialogButtonController>();

				var sprite0 = button.Buttons[0].GetComponent<CommonDialogButtonController>();
				sprite0.SetSprite(GameUtility.ImageDialogButtonColorSpriteName[buttons[0].color != -1 ? buttons[0].color : 0]);
				if (buttons[0].action == 0)
				{
					listBackKeys.Add(button.Buttons[0]);
				}
			}
		}

		// backKeys is replaced on every call, so back-key buttons from an earlier page never carry
		// over.
		this.backKeys = listBackKeys.ToArray();

		// 中表記削除
		if (explainLabel2 != null)
		{
			explainLabel2.text = string.Empty;
			explainLabel2.Commit();
		}

		// 装飾分け線の表示状態を更新
		bool isExplainVisibile = HasExplain();
		// explainLabel2 was cleared just above, so visibility here depends only on the inherited
		// explainLabel's text; a hidden text frame adds no height in Resize.
		if (explainDecoObj != null)
		{
			UnityUtility.Active(explainDecoObj, isExplainVisibile);
		}

		// 画像の更新
		if (image != null)
		{
			// The picture is shown only when the page has one and the dialog's collection exists;
			// if either check fails, the picture and its frame are both hidden.
			bool isSucceed = page.HasImage;
			if (isSucceed)
			{
				var collection = CommonFactory.Instance.GetDialogImage(dialogId);
				if (collection != null)
				{
					image.SetSprite(collection, page.img);
				}
				else
				{
					isSucceed = false;
				}
			}

			UnityUtility.Active(imageObj, isSucceed);
			UnityUtility.Active(imageDecoObj, isSucceed);
		}

		Resize(GameUtility.TutorialDialogPosition[page.position]);
	}

	/// <summary>
	/// 本文があるかどうか？
	/// </summary>
	bool HasExplain()
	{
		// True when either body label exists and holds non-empty text.
		return (explainLabel != null && !string.IsNullOrEmpty(explainLabel.text))
			|| (explainLabel2 != null && !string.IsNullOrEmpty(explainLabel2.text));
	}

	/// <summary>
	/// リサイズ
	/// </summary>
	void Resize(Vector3 pos)
	{
		// 大本の高さ
		float height = BOTTOM_HEIGHT;

		// タイトルの有無で分岐
		float imageDecoOffsetY = -WITHOUT_TITLE_HEIGHT;
		// The title decides where the content starts below the anchor and how much height it adds.
		if (titleLabel != null && !string.IsNullOrEmpty(titleLabel.Text))
		{
			imageDecoOffsetY = -TITLE_HEIGHT;
			height += TITLE_HEIGHT;
		}
		else
		{
			height += WITHOUT_TITLE_HEIGHT;
		}

		// Resize uses imageDecoObj, explainDecoObj and bg without null checks, so they must be
		// assigned. Example with a title, a 100-high image and one 40-high text: height starts at
		// 200, the frame sits at -70, the image centre at -70-30-50 = -150, the image frame is 160
		// high, the text frame sits at -250 and height becomes 380, then the text frame is 100
		// high, for a final height of 480.
		Vector3 imageDecoPos = imageDecoObj.transform.localPosition;
		imageDecoObj.transform.localPosition = new Vector3(imageDecoPos.x, imageDecoOffsetY, imageDecoPos.z);

		// 装飾分け線
		Vector3 explainDecoPos = explainDecoObj.transform.localPosition;

		// 画像の有無で分岐
		if (image != null && imageObj.activeSelf)
		{
			float imageHeight = image.GetUntrimmedBounds().size.y;
			float imageLocalPosY = imageDecoObj.transform.localPosition.y - ITEM_INTERVAL_HEIGHT - (imageHeight / 2);
			Vector3 imagePos = imageObj.transform.localPosition;
			imageObj.transform.localPosition = new Vector3(imagePos.x, imageLocalPosY, imagePos.z);

			float imageDecoHeight = imageHeight + ITEM_INTERVAL_HEIGHT * 2;
			imageDeco.dimensions = new Vector2(imageDeco.dimensions.x, imageDecoHeight);

			explainDecoObj.transform.localPosition = new Vector3(explainDecoPos.x, imageDecoObj.transform.localPosition.y - imageDecoHeight - DECO_INTERVAL_HEIGHT, explainDecoPos.z);

			height += imageDecoHeight + DECO_INTERVAL_HEIGHT;
		}
		else
		{
			// With no image, the text frame moves up to the image frame's position, so no empty
			// image gap is left.
			explainDecoObj.transform.localPosition = new Vector3(explainDecoPos.x, imageDecoObj.transform.localPosition.y, explainDecoPos.z);
		}

		float explainDecoHeight = 0.0f;
		if (explainDecoObj != null && explainDecoObj.activeSelf)
		{
			// Each label that has text is placed at the running y, which then moves down by the
			// label's estimated height plus one padding.
			float localPosY = explainDecoObj.transform.localPosition.y - ITEM_INTERVAL_HEIGHT;
			if (explainLabel != null && !string.IsNullOrEmpty(explainLabel.text))
			{
				float explainHeight = explainLabel.GetEstimatedMeshBoundsForString(explainLabel.text).size.y;
				Vector3 explainLabelPos = explainLabelObj.transform.localPosition;
				explainLabelObj.transform.localPosition = new Vector3(explainLabelPos.x, localPosY, explainLabelPos.z);

				explainDecoHeight += explainHeight + ITEM_INTERVAL_HEIGHT;
				localPosY -= explainHeight + ITEM_INTERVAL_HEIGHT;
			}

			if (explainLabel2 != null && !string.IsNullOrEmpty(explainLabel2.text))
			{
				float explainHeight = explainLabel2.GetEstimatedMeshBoundsForString(explainLabel2.text).size.y;
				Vector3 explainLabelPos = explainLabel2Obj.transform.localPosition;
				explainLabel2Obj.transform.localPosition = new Vector3(explainLabelPos.x, localPosY, explainLabelPos.z);

				explainDecoHeight += explainHeight + ITEM_INTERVAL_HEIGHT;
				localPosY -= explainHeight + ITEM_INTERVAL_HEIGHT;
			}

			// The closing padding is added only when some text exists, so an empty text frame has
			// zero height.
			if (explainDecoHeight > 0.0f)
			{
				explainDecoHeight += ITEM_INTERVAL_HEIGHT;
			}

			explainDeco.dimensions = new Vector2(explainDeco.dimensions.x, explainDecoHeight);
		}
		height += explainDecoHeight;

		// 背景
		bg.dimensions = new Vector2(bg.dimensions.x, height);

		// ボタン位置
		if (ButtonObjects != null && ButtonObjects.Length > 0)
		{
			// Moves the first button object's parent to 75 above the background's bottom edge at y
			// = -height; in the example above that is -480+75 = -405.
			var buttonAnchor = ButtonObjects[0].transform.parent;
			Vector3 buttonPos = buttonAnchor.localPosition;
			buttonAnchor.localPosition = new Vector3(buttonPos.x, -bg.dimensions.y + BUTTON_OFFSET_Y_TO_BOTTOM, buttonPos.z);
		}

		// リサイズ後の位置オフセット調整
		posOffset = new Vector3(0.0f, bg.dimensions.y * 0.5f, 0.0f);

		// posOffset places the anchor half the background height above pos; the background extends
		// downward from the anchor, so pos marks its vertical middle (240 for a height of 480).
		SetPos(pos);
	}

	/// <summary>
	/// 位置指定
	/// </summary>
	public void SetPos(Vector3 pos)
	{
		anchorObj.transform.localPosition = posOffset + pos;
	}
}
