/*
 * Pairs a shadow text label with a toggle button. Awake caches both controllers from their
 * serialized objects, and the Label and ToggleButtton getters expose them. Both are null until
 * Awake runs.
 */
using UnityEngine;

public class ShadowTextAndToggleButtonController : MonoBehaviour {
	[SerializeField] GameObject labelObj;
	UIShadowTextController label;

	[SerializeField] GameObject toggleButtonObj;
	ToggleButtonController toggleButton;

	public UIShadowTextController Label {
		get {
			return label;
		}
	}

	public ToggleButtonController ToggleButtton {
		get {
			return toggleButton;
		}
	}

	void Awake() {
		label = labelObj.GetComponent<UIShadowTextController>();
		toggleButton = toggleButtonObj.GetComponent<ToggleButtonController>();
	}
}
