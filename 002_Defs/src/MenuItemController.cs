using UnityEngine;


/// <summary>
/// Displays one menu entry described by a MenuItemDescription. Setup applies static styling: tip
/// frame, background sprite and color, and dimming for disabled entries. Update runs every frame
/// and polls the description's delegates for the title, notification count, icons and tip texts, so
/// those can change while the menu is open. OnTouch forwards to the description's touch action.
/// </summary>
public class MenuItemController : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh label;

	[SerializeField]
	private NotificationController notification;

	[SerializeField]
	private GameObject iconObj;

	[SerializeField]
	private GameObject newIcon;

	[SerializeField]
	private GameObject tipObj;

	[SerializeField]
	private GameObject leftTipObj;

	private UIShadowTextController leftTip;

	[SerializeField]
	private GameObject rightTipObj;

	private UIShadowTextController rightTip;

	private tk2dBaseSprite bg;

	private tk2dSpriteCollectionData defaultSpriteCollection;

	private MenuItemDescription desc;

	private void Awake()
	{
		if (iconObj != null)
		{
			// The icon stays hidden until Update finds an icon delegate and gets true from it.
			iconObj.SetActive(false);
		}
		if (leftTipObj != null)
		{
			leftTip = leftTipObj.GetComponent<UIShadowTextController>();
		}
		if (rightTipObj != null)
		{
			rightTip = rightTipObj.GetComponent<UIShadowTextController>();
		}
		bg = base.transform.Find("Anchor/bg").GetComponent<tk2dBaseSprite>();
		// The background's sprite collection is remembered so non-package entries can switch back
		// to it after a package entry has used another collection.
		defaultSpriteCollection = bg.Collection;
	}

	public void Setup(MenuItemDescription _desc)
	{
		desc = _desc;
		// The tip frame is shown when either tip delegate exists. Update then hides it again if
		// both tips return empty text.
		if (desc.leftTip != null || desc.rightTip != null)
		{
			UnityUtility.Active(tipObj);
			// Room exit entries get a wider yellow frame and smaller tip texts without shadows,
			// each moved up 3 units.
			if (desc.type == MenuItemDescription.ItemType.RoomExit)
			{
				tk2dSlicedSprite frame = tipObj.GetComponent<tk2dSlicedSprite>();
				frame.SetSprite("mme_frame");
				frame.dimensions = new Vector2(420f, 34f);
				frame.color = new Color32(byte.MaxValue, 234, 0, byte.MaxValue);
				leftTipObj.transform.SetLocalPositionY(3f);
				rightTipObj.transform.SetLocalPositionY(3f);
				leftTip.OffShadow();
				leftTip.SetScaleForce(new Vector3(0.7f, 0.7f, 1f));
				rightTip.OffShadow();
				rightTip.SetScaleForce(new Vector3(0.7f, 0.7f, 1f));
			}
		}
		else
		{
			UnityUtility.Deactive(tipObj);
		}
		// The fixed title is written first. A title delegate, if present, overrides it in the
		// Update call that follows.
		if (!string.IsNullOrEmpty(desc.titleDefault) && label != null)
		{
			label.text = desc.titleDefault;
			label.Commit();
		}
		// Update is called here so the first frame already shows the delegate values.
		Update();
		if (desc.type == MenuItemDescription.ItemType.Package)
		{
			bg.SetSprite(MenuFactory.Instance.GetAlpha2SpriteCollection(), "ms_frame01");
		}
		else
		{
			bg.SetSprite(defaultSpriteCollection, "mm_frame");
		}
		bg.color = desc.bgColor;
		// Disabled entries halve the RGB of the background and label colors and keep their alpha:
		// a white background becomes (0.5, 0.5, 0.5).
		if (desc.disabled)
		{
			Color color = bg.color;
			color.r *= 0.5f;
			color.g *= 0.5f;
			color.b *= 0.5f;
			bg.color = color;
			color = label.color;
			color.r *= 0.5f;
			color.g *= 0.5f;
			color.b *= 0.5f;
			label.color = color;
		}
	}

	public void OnTouch()
	{
		if (desc.onTouch != null)
		{
			desc.onTouch();
		}
	}

	public void Update()
	{
		// Does nothing until Setup has given a description.
		if (desc == null)
		{
			return;
		}
		if (label != null && desc.title != null)
		{
			label.text = desc.title();
			label.Commit();
		}
		if (notification != null)
		{
			if (desc.notify != null)
			{
				notification.Setup(desc.notify());
			}
			else
			{
				// Without a notify delegate the notification is disabled instead of set up.
				notification.Enable = false;
			}
		}
		if (desc.icon != null && iconObj != null)
		{
			iconObj.SetActive(desc.icon());
		}
		if (newIcon != null)
		{
			if (desc.newIcon != null)
			{
				UnityUtility.Active(newIcon, desc.newIcon());
			}
			else
			{
				UnityUtility.Deactive(newIcon);
			}
		}
		// The tip frame ends up active only when at least one tip returns non-empty text.
		bool hasTip = false;
		if (leftTip != null && desc.leftTip != null)
		{
			string leftText = desc.leftTip();
			UnityUtility.SetText(leftTip, leftText);
			if (!string.IsNullOrEmpty(leftText))
			{
				hasTip = true;
			}
		}
		if (rightTip != null && desc.rightTip != null)
		{
			string rightText = desc.rightTip();
			UnityUtility.SetText(rightTip, rightText);
			if (!string.IsNullOrEmpty(rightText))
			{
				hasTip = true;
			}
		}
		UnityUtility.Active(tipObj, hasTip);
	}

	public void SetIcon(GameObject newIconObj, Vector3 offset, Vector3 scale)
	{
		// Only adopts the new icon when none is set yet. The adopted icon is parented here with
		// the given offset and scale and moved onto this object's layer.
		if (!(iconObj != null) && !(newIconObj == null))
		{
			iconObj = newIconObj;
			iconObj.transform.parent = base.transform;
			iconObj.transform.localPosition = offset;
			iconObj.transform.localScale = scale;
			GameUtility.ChangeLayersRecursively(iconObj, base.gameObject.layer);
		}
	}
}
