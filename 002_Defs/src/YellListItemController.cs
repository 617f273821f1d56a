/*
 * One row in the yell list. Setup keeps the master record and writes its name, comment and an icon
 * chosen by type. Selected reads and writes the active state of the highlight object.
 */
using UnityEngine;

/// <summary>
/// YELL一覧の要素.
/// </summary>
public class YellListItemController : MonoBehaviour
{
	[SerializeField]
	/// <summary>
	/// ICON.
	/// </summary>
	private tk2dSprite icon;

	/// <summary>
	/// タイトルラベル.
	/// </summary>
	[SerializeField]
	private UIShadowTextController titleLabel;

	/// <summary>
	/// 情報ラベル.
	/// </summary>
	[SerializeField]
	private UIShadowTextController bodyLabel;

	/// <summary>
	/// 選択中.
	/// </summary>
	[SerializeField]
	private GameObject selectedObj;
	
	private MpYellMasterModel model;

	public MpYellMasterModel Model
	{
		get
		{
			return model;
		}
	}

	/// <summary>
	/// The selection state lives only in the highlight object's active flag, so anything that
	/// toggles that object changes what Selected reports.
	/// </summary>
	public bool Selected
	{
		get
		{
			return selectedObj.activeSelf;
		}
		set
		{
			selectedObj.SetActive (value);
		}
	}

	public void Setup (MpYellMasterModel model_)
	{
		model = model_;
		UnityUtility.SetText (titleLabel, model.name);
		UnityUtility.SetText (bodyLabel, model.comment);
		icon.SetSprite (MenuUtility.GetYellIconSpriteName (model.type));
	}
}
