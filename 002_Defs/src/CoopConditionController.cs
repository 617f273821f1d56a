/*
 * Shows a co-op floor's conditions: turn limit, terrain effect, area count, condition text, and a
 * stamina label that is redrawn only when the current value changes.
 */
using UnityEngine;

public class CoopConditionController : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh stamina;

	[SerializeField]
	private tk2dTextMesh area;

	[SerializeField]
	private tk2dTextMesh turnLimitLabel;

	[SerializeField]
	private tk2dTextMesh attrLabel;

	[SerializeField]
	private TechnicalConditionTextController conditionText;

	private DungeonMasterModel dungeonMasterModel;

	private FloorMasterModel floorMasterModel;

	private int old_staCurrent = -1;

	public void Setup(FmNodeInfo.eTerrain eTerrain, DungeonMasterModel _dungeonMasterModel, FloorMasterModel _floorMasterModel)
	{
		dungeonMasterModel = _dungeonMasterModel;
		floorMasterModel = _floorMasterModel;
		// Back to -1 so the first SetStamina after a new setup always draws.
		old_staCurrent = -1;
		if (floorMasterModel.HasAreaTurn)
		{
			// Floors with area turns show ??? instead of a number.
			turnLimitLabel.text = "???";
		}
		else
		{
			turnLimitLabel.text = UnityUtility.NumString(floorMasterModel.maxTurn);
		}
		turnLimitLabel.Commit();
		UnityUtility.SetText(attrLabel, StringUtility.Mp.Common.GetTerrainEffect(eTerrain));
		conditionText.Setup(dungeonMasterModel, floorMasterModel);
		MenuUtility.SetAreaLabel(area, _floorMasterModel.areaCnt);
	}

	public void SetStamina(int staCurrent, int staOriginal)
	{
		// Only a change in staCurrent triggers a redraw; a new staOriginal on its own does not.
		if (old_staCurrent != staCurrent)
		{
			old_staCurrent = staCurrent;
			MenuUtility.SetStaminaLabel(stamina, staCurrent, staOriginal);
		}
	}
}
