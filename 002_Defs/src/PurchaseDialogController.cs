/*
 * Age-band purchase notice. Awake caches the text mesh on explainLabelObj, and Start writes the
 * purchase explanation into it. Start then fills the title, the three age-band buttons with their
 * explanations, and the back button. No text is set until Start runs.
 */
using System;
using UnityEngine;

public class PurchaseDialogController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;

		[SerializeField]
		public tk2dTextMesh buttonUnder16;

		[SerializeField]
		public tk2dTextMesh buttonUnder20;

		[SerializeField]
		public tk2dTextMesh buttonOver20;

		[SerializeField]
		public tk2dTextMesh explainUnder16;

		[SerializeField]
		public tk2dTextMesh explainUnder20;

		[SerializeField]
		public tk2dTextMesh explainOver20;

		[SerializeField]
		public tk2dTextMesh buttonBack;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.PurchaseDialog.TITLE);
			UnityUtility.SetText(buttonUnder16, StringUtility.Dialogs.PurchaseDialog.BUTTON_UNDER16);
			UnityUtility.SetText(buttonUnder20, StringUtility.Dialogs.PurchaseDialog.BUTTON_UNDER20);
			UnityUtility.SetText(buttonOver20, StringUtility.Dialogs.PurchaseDialog.BUTTON_OVER20);
			UnityUtility.SetText(explainUnder16, StringUtility.Dialogs.PurchaseDialog.EXPLAIN_UNDER16);
			UnityUtility.SetText(explainUnder20, StringUtility.Dialogs.PurchaseDialog.EXPLAIN_UNDER20);
			UnityUtility.SetText(explainOver20, StringUtility.Dialogs.PurchaseDialog.EXPLAIN_OVER20);
			UnityUtility.SetText(buttonBack, StringUtility.BACK);
		}
	}

	public GameObject explainLabelObj;

	private tk2dTextMesh explainLabel;

	[SerializeField]
	private TextLabel textLabel;

	private void OnDisable()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDestroy()
	{
	}

	private void Awake()
	{
		// explainLabelObj must carry a tk2dTextMesh, because Start uses the cached reference
		// without a null check.
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
		explainLabel.text = StringUtility.PUCHASE_EXPLAIN;
		// Commit applies the pending text change to the mesh.
		explainLabel.Commit();
		// Runs after base.Start and after the explanation is written.
		textLabel.Setup();
	}
}
