/*
 * One-button message dialog. Awake caches the explanation and button text meshes, and Setup writes
 * both and moves the anchor, to the origin when no position is given.
 */
using UnityEngine;

public class SimpleDialogController : UIDialogViewController
{
	public GameObject explainTextObj;

	private tk2dTextMesh explainText;

	public GameObject buttonLabelObj;

	private tk2dTextMesh buttonLabel;

	public GameObject anchorObj;

	private void Awake()
	{
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
		buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Depends on the text meshes cached in Awake.
	/// </summary>
	public void Setup(string explain, string buttonLabel, Vector3 pos)
	{
		SetExplain(explain);
		SetButtonLabel(buttonLabel);
		anchorObj.transform.localPosition = pos;
	}

	public void Setup(string explain, string buttonLabel)
	{
		Setup(explain, buttonLabel, Vector3.zero);
	}

	public void SetExplain(string explain)
	{
		explainText.text = explain;
		explainText.Commit();
	}

	/// <summary>
	/// Commit applies the pending text change to the mesh.
	/// </summary>
	public void SetButtonLabel(string label)
	{
		buttonLabel.text = label;
		buttonLabel.Commit();
	}
}
