/*
 * Fills a row of unit cells from a floor's monster list, a list of unit IDs, or a list of user
 * unit uids. It hides unused slots and shifts the row right by 55 for each unit fewer than five.
 * The unit-ID setup can spill past five units into a second row, which Awake finds by child name.
 * Each setup stores selection callbacks, which RecievedCellLongMessage uses to hand back either a
 * master model or a user's unit model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FloorUnitController : MonoBehaviour
{
	[SerializeField]
	private GameObject unitRoot;

	private GameObject unitRoot2;

	private GameObject unitRoot2Bg;

	[SerializeField]
	private GameObject[] unitObjs;

	private UnitCellController[] units;

	[SerializeField]
	private GameObject appearanceUnitLabelObj;

	private tk2dTextMesh appearanceUnitLabel;

	private tk2dBaseSprite bgSprite;

	private Action<UnitMasterModel> whenUnitMasterSelected;

	private Action<UnitModel> whenUnitSelected;

	/// <summary>
	/// Each monster ID slot follows these rules: 0 hides the cell, IDs with unit detail show the
	/// master unit, and other IDs are shown as a GameUtility.ExceptUnit value.
	/// </summary>
	public void Setup(FloorMasterModel floorMasterModel)
	{
		int monsterCount = floorMasterModel.MonsterCount;
		for (int i = 0; i < units.Length; i++)
		{
			if (floorMasterModel.monsters != null && i < floorMasterModel.monsters.Length)
			{
				int unitId = GetUnitId(floorMasterModel, i);
				if (unitId == 0)
				{
					unitObjs[i].SetActive(false);
				}
				else if (GameUtility.HasUnitDetail(unitId))
				{
					UnitMasterModel unit = MasterManager.Instance.GetUnit(unitId);
					units[i].SetupMaster(unit, 1);
				}
				else
				{
					units[i].SetupExceptUnit((GameUtility.ExceptUnit)unitId);
				}
			}
			else
			{
				unitObjs[i].SetActive(false);
			}
		}
		Vector3 localPosition = unitRoot.transform.localPosition;
		// With 3 monsters the row moves right by 55 × 2 = 110. The offset is added to the current
		// position rather than set, so every call moves the row again.
		localPosition.x += 55f * (5 - monsterCount);
		unitRoot.transform.localPosition = localPosition;
		if (unitRoot2 != null)
		{
			unitRoot2.SetActive(false);
		}
		if (unitRoot2Bg != null)
		{
			unitRoot2Bg.SetActive(false);
		}
	}

	/// <summary>
	/// Uses the same slot rules as the floor version. Setting the master-model callback clears any
	/// user-unit callback. A null list is treated as empty, which hides every slot.
	/// </summary>
	public void Setup(IList<int> unitIds, Action<UnitMasterModel> whenUnitMasterSelected_)
	{
		whenUnitMasterSelected = whenUnitMasterSelected_;
		whenUnitSelected = null;
		if (unitIds == null)
		{
			unitIds = new int[0];
		}
		int count = unitIds.Count;
		for (int i = 0; i < units.Length; i++)
		{
			if (i < count)
			{
				int unitId = unitIds[i];
				if (unitId == 0)
				{
					unitObjs[i].SetActive(false);
				}
				else if (GameUtility.HasUnitDetail(unitId))
				{
					UnitMasterModel unit = MasterManager.Instance.GetUnit(unitId);
					units[i].SetupMaster(unit, 1);
				}
				else
				{
					units[i].SetupExceptUnit((GameUtility.ExceptUnit)unitId);
				}
			}
			else
			{
				unitObjs[i].SetActive(false);
			}
		}
		Vector3 localPosition = unitRoot.transform.localPosition;
		// The count is capped at 5, so only the first row's empty places count here; 7 IDs give no
		// shift.
		localPosition.x += 55f * (5 - Math.Min(count, 5));
		unitRoot.transform.localPosition = localPosition;
		if (count <= 5)
		{
			if (unitRoot2 != null)
			{
				unitRoot2.SetActive(false);
			}
			if (unitRoot2Bg != null)
			{
				unitRoot2Bg.SetActive(false);
			}
		}
		else if (unitRoot2 != null)
		{
			localPosition = unitRoot2.transform.localPosition;
			// The second row shifts by 55 for each of the ten places left empty: 7 IDs shift it by
			// 55 × 3 = 165.
			localPosition.x += 55f * (10 - count);
			unitRoot2.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Shows units the user owns, looked up by uid; an invalid uid hides its slot. Both callbacks
	/// are kept, and the background sprite is tinted if it exists.
	/// </summary>
	public void SetupNg(IList<int> uids, Action<UnitMasterModel> whenUnitMasterSelected_, Action<UnitModel> whenUnitSelected_)
	{
		whenUnitMasterSelected = whenUnitMasterSelected_;
		whenUnitSelected = whenUnitSelected_;
		if (uids == null)
		{
			uids = new int[0];
		}
		int count = uids.Count;
		UserModel user = UserManager.Instance.User;
		for (int i = 0; i < units.Length; i++)
		{
			if (i < count)
			{
				int uid = uids[i];
				if (!GameUtility.IsValidUid(uid))
				{
					unitObjs[i].SetActive(false);
					continue;
				}
				UnitModel unit = user.GetUnit(uid);
				units[i].Setup(unit, _isDetailBadge: false);
			}
			else
			{
				unitObjs[i].SetActive(false);
			}
		}
		Vector3 localPosition = unitRoot.transform.localPosition;
		localPosition.x += 55f * (5 - Math.Min(count, 5));
		unitRoot.transform.localPosition = localPosition;
		if (bgSprite != null)
		{
			bgSprite.color = new UnityEngine.Color32(186, 100, 63, 255);
		}
	}

	private void Awake()
	{
		units = new UnitCellController[unitObjs.Length];
		for (int i = 0; i < unitObjs.Length; i++)
		{
			units[i] = unitObjs[i].GetComponent<UnitCellController>();
		}
		if (appearanceUnitLabelObj != null)
		{
			appearanceUnitLabel = appearanceUnitLabelObj.GetComponent<tk2dTextMesh>();
		}
		// Transform.Find with a plain name looks only at direct children. Either row object may be
		// absent, and every use checks for null.
		Transform root2 = base.transform.Find("UnitRoot2");
		if (root2 != null)
		{
			unitRoot2 = root2.gameObject;
		}
		Transform root2Bg = base.transform.Find("UnitRoot2Bg");
		if (root2Bg != null)
		{
			unitRoot2Bg = root2Bg.gameObject;
		}
		bgSprite = GetComponent<tk2dBaseSprite>();
	}

	private void Start()
	{
		if (appearanceUnitLabel != null)
		{
			appearanceUnitLabel.text = StringUtility.FLOOR_APPEARANCE_UNIT;
			appearanceUnitLabel.Commit();
		}
	}

	/// <summary>
	/// Returns 0, the empty-slot value, for a missing floor, a missing monster array or a slot past
	/// the array's end.
	/// </summary>
	private int GetUnitId(FloorMasterModel floorMasterModel, int slot)
	{
		if (floorMasterModel == null)
		{
			return 0;
		}
		if (floorMasterModel.monsters == null)
		{
			return 0;
		}
		if (floorMasterModel.monsters.Length <= slot)
		{
			return 0;
		}
		return floorMasterModel.monsters[slot];
	}

	/// <summary>
	/// The master-model callback wins when it is set. Otherwise the user-unit callback gets the
	/// cell's unit model, falling back to a UnitPropertyController on the same object.
	/// </summary>
	private void RecievedCellLongMessage(GameObject obj)
	{
		if (whenUnitMasterSelected != null)
		{
			UnitCellController cell = obj.GetComponent<UnitCellController>();
			if (!(cell == null) && cell.unitMasterModel != null)
			{
				whenUnitMasterSelected(cell.unitMasterModel);
			}
		}
		else
		{
			if (!(whenUnitSelected != null))
			{
				return;
			}
			UnitCellController cell = obj.GetComponent<UnitCellController>();
			if (cell != null && cell.unitModel != null)
			{
				whenUnitSelected(cell.unitModel);
				return;
			}
			UnitPropertyController property = obj.GetComponent<UnitPropertyController>();
			if (property != null && property.UnitModel != null)
			{
				whenUnitSelected(property.UnitModel);
			}
		}
	}
}
