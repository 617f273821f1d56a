/*
 * Shows one button per guild nurture type, each labeled with that type's current guild level, and
 * opens the guild grow view for the tapped type. Awake caches each button's text mesh, Start
 * builds the header and hides the cells, and Initialize refreshes the labels before sliding the
 * cells in. ButtonMessage stores the tapped index as MenuManager.selectedNurtureType and pushes
 * the grow view, ignoring taps during animation.
 */
using UnityEngine;

public class GuildGrowSelectViewController : UIViewController
{
	private const string TAG = "GuildGrowSelectViewController";
	
	// ヘッダ
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	public GameObject[] slidePrefabs;
	private tk2dTextMesh[] buttonLabels;

	public GameObject guildGrowPrefab;
	
	private UISlideAnimController mSlideAnimController;
	
	protected override void Awake()
	{
		base.Awake();
		
		mSlideAnimController = GetComponent<UISlideAnimController>();
		
		buttonLabels = new tk2dTextMesh[slidePrefabs.Length];
		for (int i = 0; i < buttonLabels.Length; i++) {
			buttonLabels[i] = slidePrefabs[i].GetComponentInChildren<tk2dTextMesh>();
		}
	}
	
	protected override void Start()
	{
		CreateHeader();
		
		mSlideAnimController.SetCell(slidePrefabs);
		// Hidden without animation so the Show in Initialize animates the cells in.
		mSlideAnimController.Hide(0, false, null);
		
		base.Start();
	}
	
	private void CreateHeader()
	{
		GameObject headerObj = Instantiate(headerPrefab) as GameObject;
		headerObj.transform.parent = gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;
		headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_ggk");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		headerView.Show(animated);
		
		// Labels are rebuilt on every Initialize so they show the guild's levels each time the
		// view appears.
		UpdateLabel();
		
		mSlideAnimController.Show(0, animated, () => {
			FinishShowAnimation();
		});
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		if (headerView != null) {
			headerView.Hide(animated);
		}
		
		mSlideAnimController.Hide(0, animated, () => {
			FinishHideAnimation();
		});		
	}
	
	private void ButtonMessage(int index)
	{
		// Taps are dropped while the view or the cell slide is animating.
		if(IsAnimation() || mSlideAnimController.Playing) {
			return;
		}
		
		// The button index is cast to NurtureType as it is, while UpdateLabel reads label i's
		// level from NurtureType i + 1.
		MenuManager.Instance.selectedNurtureType = (GameUtility.NurtureType)index;
		
		CreateGuildGrowView();
	}
	
	private void CreateGuildGrowView()
	{
		GameObject guildGrowObj = Instantiate(guildGrowPrefab) as GameObject;
		UIViewController uiViewController = guildGrowObj.GetComponent<UIViewController>();
		navigation.PushViewController(uiViewController, Vector3.zero, true);
	}
	
	private void UpdateLabel()
	{
		GuildModel guild = GuildManager.Instance.Guild;
		for (int i = 0; i < buttonLabels.Length; i++) {
			// Example: label 0 joins GUILD_NURTURE_TYPE[0], GUILD_GROW_DIALOG_YES, " Lv" and the
			// guild's level for NurtureType 1; Commit then applies the new text to the mesh.
			buttonLabels[i].text = StringUtility.GUILD_NURTURE_TYPE[i] + StringUtility.GUILD_GROW_DIALOG_YES + " Lv" + guild.GetLv((GameUtility.NurtureType)(i + 1));
			buttonLabels[i].Commit();
		}
	}
}
