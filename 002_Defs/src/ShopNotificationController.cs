/*
 * A shop tab badge, hidden at Start. Each frame it is shown only while the menu manager reports a
 * trade event, a newly released dungeon or a package update at WWWManager's current time. While
 * visible, it pulses its scale.
 */
using UnityEngine;

public class ShopNotificationController : MonoBehaviour {
	MenuManager menuManager;

	void Awake() {
		menuManager = MenuManager.Instance;
	}

	float counter;
	static readonly float PI2 = Mathf.PI * 2;
	static readonly float EXPANSION_SCALE = 0.04f;
	static readonly float SPEED = PI2;

	void Start() {
		GetComponent<Renderer>().enabled = false;
	}

	void Update() {
		// The menu manager is read only once in Awake. If it was null then, this badge never
		// updates.
		if(menuManager == null) {
			return;
		}

		var now = WWWManager.Instance.Now;

		var hasTradeEvent = 
			menuManager.HasTradeEvent(MenuManager.LastTradeEventType.TradeForTab, now) ||
			menuManager.HasTradeEvent(MenuManager.LastTradeEventType.ReleaseDungeonForTab, now) ||
			menuManager.HasNewReleaseDungeonAfterUserLvUp(true, now);

		var hasPackageUpdateEvent = 
			menuManager.HasPackageUpdated(MenuManager.LastPackageUpdateType.ForTab, now);

		GetComponent<Renderer>().enabled = hasTradeEvent || hasPackageUpdateEvent;
		if(GetComponent<Renderer>().enabled) {
			counter += Time.deltaTime * SPEED;
			// Wrapping the counter keeps it within one sine period however long the badge stays
			// visible.
			if(PI2 <= counter) {
				counter -= PI2;
			}
			// At SPEED 2π the pulse repeats once per second. The scale runs from 1.0 when the sine
			// is -1 to 1.08 when it is 1.
			float scale = 1 + EXPANSION_SCALE + Mathf.Sin(counter) * EXPANSION_SCALE;
			transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
