using UnityEngine;

/// <summary>
/// Guild manage item controller.
/// </summary>
public class GuildManageItemController : MonoBehaviour
{
	/// <summary>
	/// Label object.
	/// </summary>
	public GameObject labelObj;
	private tk2dTextMesh label;

	#region MonoBehaviour

	void Awake() {
		label = labelObj.GetComponent<tk2dTextMesh>();
	}

	#endregion
	#region Public

	/// <summary>
	/// The label only redraws after Commit.
	/// </summary>
	public void Setup(GuildManageViewController.Menu menu) {
		label.text = menu.title;
		label.Commit();
	}

	#endregion
}
