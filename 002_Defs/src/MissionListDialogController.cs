/*
 * Shows the in-progress mission list in a dialog. Setup stores the missions and subscribes
 * OnShowed, so the list is built only once the dialog has shown. CreateList resets the scroll
 * view, adds one cell per mission, hands the cells to the slide animator, snaps them hidden and
 * then slides them in from index 0. Hide destroys every cell and clears the scroll view, so the
 * next show rebuilds from the stored models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionListDialogController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh buttonBack;

		public void Setup()
		{
			UnityUtility.SetText(this.buttonBack, StringUtility.BACK);
		}
	}

	public GameObject titleTextObj;

	private tk2dTextMesh titleText;

	public GameObject scrollViewObj;

	private UIScrollViewController mScrollController;

	private UISlideAnimController mSlideAnimController;

	private IList<MissionInProgressModel> inProgress;

	private List<MissionMasterModel> missionModels;

	[SerializeField]
	private MissionListDialogController.TextLabel textLabel;

	private void Awake()
	{
		this.titleText = this.titleTextObj.GetComponent<tk2dTextMesh>();
		this.mScrollController = this.scrollViewObj.GetComponent<UIScrollViewController>();
		this.mSlideAnimController = base.GetComponent<UISlideAnimController>();
	}

	protected override void Start()
	{
		base.Start();
		// The back button label is written here at Start, after Awake has cached the other
		// references.
		this.textLabel.Setup();
	}

	public override void Hide(bool animated = true)
	{
		base.Hide(animated);
		foreach (GameObject obj in this.mScrollController.CellArray)
		{
			UnityEngine.Object.Destroy(obj);
		}
		this.mScrollController.Clear();
	}

	public void Setup(IList<MissionInProgressModel> inProgress_, List<MissionMasterModel> _missionModels)
	{
		this.inProgress = inProgress_;
		this.missionModels = _missionModels;
		this.titleText.text = StringUtility.MISSION_IN_PROGRESS_TITLE;
		this.titleText.Commit();
		this.ShowedEvent += this.OnShowed;
	}

	private void CreateList()
	{
		this.mScrollController.Initialize(true);
		// A null mission list leaves the scroll view empty.
		if (this.missionModels != null)
		{
			foreach (MissionMasterModel model in this.missionModels)
			{
				this.AddList(model);
			}
		}
		this.mSlideAnimController.SetCell<List<GameObject>>(this.mScrollController.CellArray);
		// Cells start hidden without animation from the top visible index, so the Show call in
		// OnShowed can animate them in.
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), false, null);
	}

	private void AddList(MissionMasterModel model)
	{
		GameObject itemObj = MenuFactory.Instance.CreateMissionListItem();
		// Each item is moved to the Dialog layer and parented to the dialog. Every mission is
		// shown as in progress and is flagged new unless MenuManager has it recorded as confirmed.
		GameUtility.ChangeLayersRecursively(itemObj, "Dialog");
		MissionListItemController item = itemObj.GetComponent<MissionListItemController>();
		GameUtility.MissionStatus status = GameUtility.MissionStatus.InProgress;
		item.Setup(model, status, !MenuManager.Instance.HasConfirmed(model.id), this.inProgress, null, true, this.mScrollController.ListCamera, null, null);
		itemObj.transform.parent = base.gameObject.transform;
		UIScrollCellController cell = itemObj.GetComponent<UIScrollCellController>();
		this.mScrollController.AddCell(cell);
	}

	private void TopMessage(GameObject arg)
	{
		this.mScrollController.Top(false, true);
	}

	private void OnShowed(UIDialogViewController ctrl)
	{
		this.CreateList();
		this.mSlideAnimController.Show(0, true, null);
	}
}
