/*
 * Shows a pulsing notification badge on a tk2dSprite. Each frame, it shows the collaboration
 * sprite while a collaboration event of CollaboType is running. Otherwise it shows the info icon
 * when HasEvent reports an event, and hides the renderer when neither applies. Subclasses override
 * HasEvent and HasAnotherEvent, which return false in this base class. The renderer starts hidden
 * in Start, so the badge appears only once Update finds an event.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
[RequireComponent(typeof(Renderer))]
public class CommonMenuNotificationController : MonoBehaviour
{
	protected CollaboPeriodType collaboType = CollaboPeriodType.NONE;
	protected MenuManager menuManager;
	private tk2dSprite sprite;
	private Renderer cachedRenderer;

	public CollaboPeriodType CollaboType
	{
		set { collaboType = value; }
		get { return collaboType; }
	}
	public void SetColor(Color color)
	{
		if (sprite == null)
		{
			return;
		}

		sprite.color = color;
	}

	protected virtual void Awake()
	{
		sprite = GetComponent<tk2dSprite>();
		cachedRenderer = GetComponent<Renderer>();
		menuManager = MenuManager.Instance;
	}

	protected virtual void Start()
	{
		cachedRenderer.enabled = false;
	}

	protected virtual void Update()
	{
		// The menu manager is captured once in Awake; when it is null, the badge stays hidden as
		// Start left it.
		if(menuManager == null)
		{
			return;
		}

		var now = WWWManager.Instance.Now;
		var hasCollabo = HasCollaboEvent();
		if (hasCollabo)
		{
			cachedRenderer.enabled = true;
			sprite.SetSprite("mg_collabo_info");
			// When another event is also active, the collaboration badge is lowered: 4 + (-14) =
			// -10, instead of 4.
			transform.SetLocalPositionY(collaboEventOffsetY + (HasAnotherEvent() ? anotherEventOffsetY : 0f));
			ScaleChange();
		}
		else
		{
			bool showNotification = HasEvent();
			cachedRenderer.enabled = showNotification;
			if(showNotification)
			{
				sprite.SetSprite("mb_infoicon");
				transform.SetLocalPositionY(eventOffsetY);
				ScaleChange();
			}
		}
	}

	protected virtual bool HasEvent() { return false; }

	protected virtual bool HasCollaboEvent()
	{
		// A type of NONE is reported as having no collaboration, without asking the menu manager.
		if (menuManager == null || collaboType == CollaboPeriodType.NONE)
		{
			return false;
		}

		var now = WWWManager.Instance.Now;
		return menuManager.HasCollaboEvent(CollaboType, now);
	}

	protected virtual bool HasAnotherEvent() { return false; }

	protected void ScaleChange()
	{
		// The counter advances by Speed radians per second and wraps at 2π. Scale is 1 + 0.04 +
		// 0.04·sin(counter), so it ranges from 1.00 to 1.08; for example, counter = π/2 gives
		// 1.08.
		counter += Time.deltaTime * Speed;
		if (PI2 <= counter)
		{
			counter -= PI2;
		}
		float sc = 1f + ExpansionScale + Mathf.Sin(counter) * ExpansionScale;

		transform.localScale = new Vector3(sc, sc, 1f);
	}

	private float counter = 0;
	protected static readonly float PI2 = Mathf.PI * 2;
	protected static readonly float ExpansionScale = 0.04f;
	protected static readonly float Speed = PI2; // 1 loop second per rounds

	protected float eventOffsetY = 4f;
	protected float collaboEventOffsetY = 4f;
	protected float anotherEventOffsetY = -14f;
}
