/*
 * Shows one material slot in one of three modes: a unit cell, an "unknown" placeholder, or a jewel
 * cell. Each mode carries a text label and a mask that covers the slot when it is disabled. Awake
 * caches the unit cell and label components, so every setup call must come after Awake. Each mode
 * method sets every child object itself, so one slot can be reused across modes. Clear hides the
 * whole slot.
 */
using UnityEngine;

public class UnitMaterialSlotController : MonoBehaviour {
	[SerializeField] private GameObject	unitObj = null;
	private UnitCellController			unit = null;
	[SerializeField] private GameObject	ownedLabelObj = null;
	private UIShadowTextController		ownedLabel = null;
	[SerializeField] private GameObject	unknownUnit = null;
	[SerializeField] private JewelCellController jewelCell = null;
	[SerializeField] private GameObject	maskObj = null;

	//----------------------------------------------------

	private void Awake()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		ownedLabel = ownedLabelObj.GetComponent<UIShadowTextController>();
	}

	/// <summary>
	/// Write-only: false shows the mask over the slot, and true hides it.
	/// </summary>
	public bool Enable
	{
		set
		{
			maskObj.SetActive(!value);
		}
	}

	public void Setup(UnitModel model, bool enable, string ownedText)
	{
		gameObject.SetActive(true);
		Enable = enable;
		unitObj.SetActive(true);
		unknownUnit.SetActive(false);
		jewelCell.gameObject.SetActive(false);
		ownedLabelObj.SetActive(true);
		// The false is the same flag UnitPropertyController passes as its detail-badge choice.
		unit.Setup(model, false);
		ownedLabel.Text = ownedText;
	}

	/// <summary>
	/// Unlike Setup and SetupJewel, this leaves the slot's own active state alone, so a slot hidden
	/// by Clear stays hidden. The mask is forced off.
	/// </summary>
	public void SetUnknown(string unknownText)
	{
		unitObj.SetActive(false);
		unknownUnit.SetActive(true);
		jewelCell.gameObject.SetActive(false);
		ownedLabelObj.SetActive(true);
		maskObj.SetActive(false);
		ownedLabel.Text = unknownText;
	}

	public void SetupJewel(JewelModel model, string ownedText)
	{
		gameObject.SetActive(true);
		Enable = true;
		unitObj.SetActive(false);
		unknownUnit.SetActive(false);
		jewelCell.gameObject.SetActive(true);
		ownedLabelObj.SetActive(true);
		jewelCell.Setup(model);
		ownedLabel.Text = ownedText;
	}

	public void Clear()
	{
		gameObject.SetActive(false);
	}
}
