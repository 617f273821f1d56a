/*
 * Confirmation dialog that shows one unit from master data, with an explanation and yes/no
 * buttons. Awake caches the explanation label and the unit cell, and Start writes the fixed OK and
 * back labels.
 */
using System;
using UnityEngine;

public class SelectUnitDialogController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh buttonOK;

		[SerializeField]
		public tk2dTextMesh buttonBack;

		public void Setup()
		{
			UnityUtility.SetText(buttonOK, StringUtility.OK);
			UnityUtility.SetText(buttonBack, StringUtility.BACK);
		}
	}

	public GameObject explainLabelObj;

	private tk2dTextMesh explainLabel;

	public GameObject[] ButtonObjects;

	public GameObject unitObj;

	private UnitCellController unitCell;

	[SerializeField]
	private TextLabel textLabel;

	protected virtual void Awake()
	{
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		unitCell = unitObj.GetComponent<UnitCellController>();
	}

	protected override void Start()
	{
		base.Start();
		textLabel.Setup();
	}

	public void Setup(string explain, int id, string buttonYes, string buttonNo)
	{
		// Setup does nothing at all unless ButtonObjects has a non-null second entry. An array
		// with fewer than two entries throws.
		if (!(ButtonObjects[1] == null))
		{
			SetExplainText(explain);
			SetUnit(id);
			ButtonObjects[1].SetActive(true);
			DialogButtonController buttonRow = ButtonObjects[1].GetComponent<DialogButtonController>();
			// Button 0 takes buttonNo and button 1 takes buttonYes.
			CommonDialogButtonController noButton = buttonRow.Buttons[0].GetComponent<CommonDialogButtonController>();
			noButton.SetLabel(buttonNo);
			CommonDialogButtonController yesButton = buttonRow.Buttons[1].GetComponent<CommonDialogButtonController>();
			yesButton.SetLabel(buttonYes);
		}
	}

	private void SetExplainText(string explain)
	{
		explainLabel.text = explain;
		explainLabel.Commit();
	}

	private void SetUnit(int id)
	{
		// The unit is looked up by id through MasterManager and handed to the unit cell's
		// SetupMaster.
		UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
		unitCell.SetupMaster(unit, 1);
	}
}
