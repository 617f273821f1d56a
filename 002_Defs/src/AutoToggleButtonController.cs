/*
 * Binds a labelled toggle button to the saved auto-play setting. Setup shows the current value,
 * and each toggle saves the new value and plays an OK or cancel sound.
 */
using UnityEngine;

public class AutoToggleButtonController : MonoBehaviour
{
	private ToggleButtonController toggleButton;

	private UIShadowTextController titleLabel;

	void Awake() {
		this.toggleButton = this.GetComponentInChildren<ToggleButtonController>();
		// Needs a direct child named "TitleLabel" that carries this component.
		this.titleLabel = this.transform.Find("TitleLabel").GetComponent<UIShadowTextController>();
	}

	void Start() {
		UnityUtility.SetText( this.titleLabel, StringUtility.Menu.Parts.AutoButton.Title );
	}

	public void Setup() {
		var enabled = SaveManager.Instance.LoadAutoPlay();
		// The toggle receives the negated saved flag. Labels and callbacks are passed in
		// off-then-on order.
		this.toggleButton.Setup( !enabled, StringUtility.Menu.Parts.AutoButton.Off, StringUtility.Menu.Parts.AutoButton.On, this.OnToggleOff, this.OnToggleOn );
	}

	private void OnToggleOn() {
		SoundManager.Instance.PlayOK();
		SaveManager.Instance.SaveAutoPlay( true );
	}

	private void OnToggleOff() {
		SoundManager.Instance.PlayCancel();
		SaveManager.Instance.SaveAutoPlay( false );
	}
}
