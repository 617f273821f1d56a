/*
 * Wraps one dialog button. Awake caches the label text mesh, an optional sprite and the
 * tk2dUIButton on the same object. The public members then relabel the button, swap its sprite,
 * enable or disable it, and set its sound type.
 */
using UnityEngine;

public class CommonDialogButtonController : MonoBehaviour
{
	[SerializeField]
	private GameObject	buttonLabelObj = null;

	tk2dTextMesh	buttonLabel = null;

	// 画像
	[SerializeField]
	private GameObject buttonSpriteObj = null;
	tk2dSprite buttonSprite = null;

	tk2dUIButton button = null;

	/// <summary>
	/// The index a dialog button sends: 0 the left (cancel), 1 the right (submit), 2 a third in the middle.
	/// </summary>
	public enum Index
	{
		LEFT,
		RIGHT,
		MIDDLE,
	}

	#region 初期化

	void Awake()
	{
		this.buttonLabel  = buttonLabelObj.GetComponent<tk2dTextMesh>();
		if (buttonSpriteObj != null) {
			this.buttonSprite = buttonSpriteObj.GetComponent<tk2dSprite>();
		}
		this.button       = GetComponent<tk2dUIButton>();
	}

	#endregion
	/// <summary>
	/// Forwards directly to the tk2dUIButton, which must exist on the same GameObject.
	/// </summary>
	public bool Disable {
		get {
			return this.button.Disable;
		}
		set {
			this.button.Disable = value;
		}
	}
	
	public void SetLabel(string label)
	{
		this.buttonLabel.text = label;
		this.buttonLabel.Commit();
	}

	/// <summary>
	/// Does nothing when no sprite object was assigned.
	/// </summary>
	public void SetSprite(string spriteName)
	{
		if (this.buttonSprite != null) {
			this.buttonSprite.SetSprite(spriteName);
		}
	}

	public void SetButtonSe( UITouchController.TypeSE typeSe ){
		this.button.typeSe = typeSe;
	}
}
