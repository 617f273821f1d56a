/*
 * Debug page that keeps DebugManager's shared FieldItem model in step with its sliders and
 * toggles. OnEnable and OnChange both call SetItemModel, which creates the model on first use and
 * then writes term, value, type, aim and the visible flag from the controls. OnChange also
 * refreshes the two number labels first. Commit switches off the SetItem debug mode and closes the
 * page.
 */
using UnityEngine;
using UnityEngine.UI;



// =========================================================

public class UIGameDebugSetItemController : UIGameDebugPageController
{
	// Editorのように記述できる。
	[SerializeField] private Text termText;
	[SerializeField] private Slider termSlider;
	[SerializeField] private Toggle visibleToggle;
	[SerializeField] private Toggle[] typeToggles;
	[SerializeField] private Text valText;
	[SerializeField] private Slider valSlider;
	[SerializeField] private Toggle[] aimToggles;

	private bool		visible;

	//-----------------------------------------------------------
	private void Start()
	{
		base.Start();
	}

	//-----------------------------------------------------------
	private void Update()
	{
	}

	//-----------------------------------------------------------
	private void OnEnable()
	{
		// Syncing on every enable makes the shared model match the controls even before the user
		// touches anything.
		SetItemModel();
	}

	//-----------------------------------------------------------
	public void OnChange()
	{
		// Slider values are truncated to whole numbers for both the labels and the model.
		termText.text	= ((int)termSlider.value).ToString();
		valText.text	= ((int)valSlider.value).ToString();
		SetItemModel();
	}

	//-----------------------------------------------------------
	private void SetItemModel()
	{
		var model	= DebugManager.Instance.FieldItem;
		// The model is created only once; later calls edit the same instance held by DebugManager.
		if ( model == null ){
			model	= new FieldItemMasterModel();
			DebugManager.Instance.FieldItem = model;
		}

		model.term		= (int)termSlider.value;
		model.val		= (int)valSlider.value;

		// Type is chosen by toggle index (toggle i gives FieldItemType i); if several toggles are
		// on, the last one wins, and if none is on, the type keeps its previous value.
		for ( int i = 0; i < typeToggles.Length; i++ )
		{
			var tgl	= typeToggles[i];
			if ( tgl.isOn )
			{
				model.type		= (FieldItemType)i;
			}
		}

		// Aim follows the same index rule as type: toggle i gives FieldItemAim i, and the last
		// toggle that is on wins.
		for ( int i = 0; i < aimToggles.Length; i++ )
		{
			var tgl	= aimToggles[i];
			if ( tgl.isOn )
			{
				model.aim			= (FieldItemAim)i;
			}
		}

		DebugManager.Instance.FieldItemVisible	= visibleToggle.isOn;
	}

	//-----------------------------------------------------------
	public void Commit()
	{
		DebugManager.Instance.OffActive(DebugManager.GameMode.SetItem);
		Close();
	}

}
