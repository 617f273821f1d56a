/*
 * Lets the user assign cognomens to three slots by picking a slot and then a panel from a
 * scrolling list, and sends the result to the server when the back key is pressed. Tapping a slot
 * selects it, unlocks the list and rebuilds the panels from that slot's dictionary; tapping a
 * panel then writes an acquired cognomen, or the clear entry, into the selected slot and shows its
 * description. The tap handlers do nothing until the show animation has finished and isShowed is
 * true. BackMessage compares the slots with the ids from UserManager, sends a change request if
 * any differ, and Complete stores the new ids only after a successful response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EtcUserCognomenViewController : UIViewController,WWWManagerDelegate
{

	#region SerializeField

	[SerializeField]
	private EtcUserCognomenSlotController[] slots;


	[SerializeField]
	private UIShadowTextController expName;


	[SerializeField]
	private UIShadowTextController expCom;


	[SerializeField]
	private GameObject headerPrefab;
	private ContentsHeaderViewController headerView;


	[SerializeField]
	private EtcUserCognomenViewController.TextLabel textLabel;


	[SerializeField]
	private AlphaAnimationController alphaAnimation;

	[SerializeField]
	private UIScrollViewController mScrollController;

	[SerializeField]
	private UISlideAnimController mSlideAnimController;

	#endregion
	
	/// <summary>
	/// Holds the Index of the slot whose dictionary the panels were last built from; reset to 0 on
	/// every show.
	/// </summary>
	private int showIndex;
	private bool isShowed;
	
	private EtcUserCognomenPanelController selectedPanel;
	
	/// <summary>
	/// Set once a slot selection has unlocked the list; BackMessage then clears the new mark on
	/// panels currently shown.
	/// </summary>
	private bool onOffLock;
	
	/// <summary>
	/// Set when any new mark is cleared, so Finish knows to call SaveCognomen.
	/// </summary>
	private bool updateCognomen;

	[Serializable]
	private class TextLabel
	{
        [SerializeField]
        private UIShadowTextController selectLabel;


		public void Setup()
		{
            UnityUtility.SetText(this.selectLabel, StringUtility.UserInfo.Cognomen.SELECT_LABEL);
		}
	}

	/// <summary>
	/// Position in slots of the first selected slot, or -1 when none is selected.
	/// </summary>
	private int SelectSlotIndex
	{
		get{
			for( int i = 0; i < this.slots.Length ; ++i ){
				EtcUserCognomenSlotController slot = this.slots[ i ];
				if( slot.Selected ){
					return i;
				}
			}
			
			return -1;
		}
	}

	private void SetSlot(int _id, int slotIndex, bool selected = false)
	{
		this.slots[ slotIndex ].SetLabel( _id );
		this.slots[ slotIndex ].Selected = selected;
	}

	/// <summary>
	/// Does nothing when no scroll view is assigned; with resetSelectPanel it also clears the panel
	/// highlight and the description text.
	/// </summary>
	private void OnLock( bool resetSelectPanel = false)
	{
		if( this.mScrollController == null ){
			return;
		}
		
		this.mScrollController.OnLock();
		
		if( resetSelectPanel ){
			this.SelectedPanel = null;
			this.ClearExplain();

		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	private void CreateHeader()
	{
		if (this.headerView == null)
		{
			var headerObj = UnityEngine.Object.Instantiate(this.headerPrefab);
			headerObj.transform.parent = this.gameObject.transform;
			headerObj.transform.localPosition = Vector3.zero;

			this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
			this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
			this.headerView.SetTilte("meu_f_sgs", false, null, null, null);
   			this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		}
	}

	protected override void Start()
	{
		base.Start();
		this.textLabel.Setup();
		
		this.alphaAnimation.SetAlpha(0);
	}

	private void AddList(UserCognomenMasterModel _model, bool acquired ,bool isNew)
	{
        var panel = MenuFactory.Instance.CreateUserCongnomenPanel();
        EtcUserCognomenPanelController ctrl = panel.GetComponent<EtcUserCognomenPanelController>();
		ctrl.Setup( _model, acquired );
		ctrl.IsNew = isNew;
		
		this.mScrollController.AddCell( panel, this.gameObject );
	}

	protected override void Initialize( int arg, bool animated )
	{
		alphaAnimation.SetAlpha(1);
		
		base.Initialize( arg, animated );
		// isShowed stays false until the slide-in ends, which blocks the tap handlers during the
		// animation.
		this.isShowed = false;
		this.OnLock( true );
		
		GameManager.Instance.SetBackType( GameManager.BackType.Decision );
		
		this.CreateHeader();
		this.headerView.Show( true, null );

		this.InitSlots();
		
		// Each show starts with slot 0's dictionary, and the list stays locked until a slot is
		// chosen.
		this.CreatePanels(0);
		
		this.alphaAnimation.StartAppear(null);
		this.mSlideAnimController.Show( animated, () => {
			this.isShowed = true;
			this.FinishShowAnimation();
		});
	}

	/// <summary>
	/// Inits the currents.
	/// </summary>
	private void InitSlots()
	{
		int[] cognomens = UserManager.Instance.GetVCogs();
		for( int i = 0; i < this.slots.Length; i++ ){
			// Assumes GetVCogs returns at least one id per slot; ids are written unselected.
			SetSlot( cognomens[i] , i, false );
		}
	}

	private EtcUserCognomenPanelController SelectedPanel
	{
		get{
			return this.selectedPanel;
		}
		// Assigning a panel highlights it without clearing the previous one, so callers assign
		// null first.
		set{
			if( value == null )
			{
				if (this.selectedPanel != null)
				{
					this.selectedPanel.Selected = false;
					this.selectedPanel = null;
				}
			}
			else
			{
				this.selectedPanel = value;
				this.selectedPanel.Selected = true;
			}
		}
	}

	/// <summary>
	/// Builds the list for the given slot: an empty Clear panel first, then one panel per
	/// dictionary entry.
	/// </summary>
	private void CreatePanels(int newShowIndex)
	{
		this.mScrollController.Initialize( true );
		this.showIndex = newShowIndex;
		
		// 空パネルの設定
		this.AddList(null, false, false);
		
		var dict = MasterManager.Instance.GetUserCognomenDictionary(this.showIndex == 1);
        foreach (UserCognomenMasterModel model in dict.Values)
        {
			bool acquired = false;
			bool isNew = false;
			
			// Every entry of slot 1's dictionary counts as acquired and never new; for other slots
			// both flags come from MenuManager, and only acquired entries can be new.
			if (this.showIndex == 1)
			{
				acquired = true;
			}
			else
			{
				acquired = MenuManager.Instance.HasCognomen(model.id);
				if (acquired)
				{
					isNew = MenuManager.Instance.IsNewCognomen(model.id);
				}
			}

			// パネルを作成
			this.AddList( model, acquired, isNew );
		}
	}
	
	private void UpdatePanels(int newShowIndex)
	{
		// Skips the rebuild when the list was already built for that slot.
		if( this.showIndex == newShowIndex ){
			return;
		}

		this.CreatePanels(newShowIndex);
	}

	protected override void Finish( bool animated )
	{
		base.Finish( animated );
		this.isShowed = false;
		this.mScrollController.Stop();
		this.OnLock( true );
		
		for( int i = 0 ; i < this.slots.Length ; i++ ){
			this.slots[i].Selected = false;
		}
		
		// New marks cleared during this visit are persisted once, here.
		if( this.updateCognomen ){
			MenuManager.Instance.SaveCognomen();
		}

		// Hiding is deferred to a coroutine so it waits out any dialog still open, such as the
		// loading dialog BackMessage opens while saving.
		this.StartCoroutine(WaitFinish(animated));
	}

	private System.Collections.IEnumerator WaitFinish(bool animated)
	{
		while (DialogManager.Instance.IsShowDialog)
		{
			yield return null;
		}

		GameManager.Instance.SetBackType( GameManager.BackType.Return );
		if( this.headerView != null )
		{
			this.headerView.Hide( animated, null );
		}

		this.alphaAnimation.StartDisappear(null);
		this.mSlideAnimController.Hide(animated, () => {
			this.mScrollController.Dispose();
			this.mScrollController.OffLock();
			this.FinishHideAnimation();
		});
	}

	/// <summary>
	/// Sets the explain.
	/// </summary>
	private void SetExplain( UserCognomenMasterModel _model, int slotIndex ,bool unacquired =false)
	{
		// Slot 1 and a null model both blank the description; an unacquired cognomen shows its
		// comment but "???" in place of its name.
		if( _model == null || slotIndex == 1 )
		{
            expName.Text = string.Empty;
            expCom.Text = string.Empty;
		}
		else
		{
			if(unacquired)
			{
				expName.Text = StringUtility.UserInfo.Cognomen.NAME_TITLE +"???";					
			}
			else
			{
                expName.Text = StringUtility.UserInfo.Cognomen.NAME_TITLE + _model.name;					
			}
			expCom.Text = _model.com;
		}
	}

	private void ClearExplain()
	{
		SetExplain( null, -1);
	}
	
	/// <summary>
	/// The header scroll handlers ignore input before the show ends and while the list is locked.
	/// </summary>
	public void TopMessage(GameObject obj)
	{
		if( !isShowed ){
			return;
		}
		
		if( mScrollController.IsLock ){
			return;
		}
		
		mScrollController.Top( false, true );
	}
	
	public void BottomMessage( GameObject obj )
	{
		if( !isShowed ){
			return;
		}
		
		if( mScrollController.IsLock ){
			return;
		}
		
		mScrollController.Bottom( false, true );
	}
	
	public void TopPageMessage( GameObject obj )
	{
		if( !isShowed ){
			return;
		}
		
		if( mScrollController.IsLock ){
			return;
		}

		mScrollController.Top( true, true );
	}
	
	public void BottomPageMessage( GameObject obj )
	{
		if( !isShowed ){
			return;
		}
		
		if( mScrollController.IsLock ){
			return;
		}
		
		mScrollController.Bottom( true, true );
	}

	public void SlotMessage(GameObject slotObj)
	{
		if( !isShowed ){
			return;
		}

		EtcUserCognomenSlotController slot = slotObj.GetComponent<EtcUserCognomenSlotController>();
		int selectedIndex = this.SelectSlotIndex;
		
		// Tapping the already selected slot deselects it, drops a highlighted panel unless it is
		// acquired, and relocks the list; tapping another slot moves the selection and unlocks the
		// list.
		if( selectedIndex > -1 ){
			if( selectedIndex == slot.Index )
			{
				if( this.SelectedPanel != null && this.SelectedPanel.GetKind() != EtcUserCognomenPanelController.Kind.Acquired ){
					this.SelectedPanel = null;
				}
				
				slot.Selected = false;
				
				SoundManager.Instance.PlayCancel();
				this.OnLock();
				
				return;
			}
			
			this.slots[ selectedIndex ].Selected = false;
			slot.Selected = true;
			
			SoundManager.Instance.PlayOK();
			
			this.mScrollController.OffLock();
			this.onOffLock = true;
		}
		else{
			slot.Selected = true;
			SoundManager.Instance.PlayOK();

			this.mScrollController.OffLock();
			this.onOffLock = true;
		}
		
		// After a slot is selected, the list is rebuilt if needed and the panel matching that
		// slot's current id is highlighted.
		this.SelectedPanel = null;

		this.UpdatePanels( slot.Index );
		this.SetSelectedPanel();
	}

	private void SetSelectedPanel()
	{
		this.SelectedPanel = null;

		if( this.showIndex < 0 ){
			this.ClearExplain();
			return;
		}

		// Reads exactly three slot ids and indexes them with showIndex, which holds a slot's
		// Index, so each slot's Index must equal its position in slots: with showIndex 2 the panel
		// whose id equals slots[2].Id is highlighted.
		int[] selectedIds = new int[]{ slots[0].Id, slots[1].Id, slots[2].Id };
		
		List<GameObject> cellList = this.mScrollController.CellList;
		for( int i = 0 ; i < cellList.Count ; i++ ){
			EtcUserCognomenPanelController pnl = cellList[ i ].GetComponent<EtcUserCognomenPanelController>();
			
			if( pnl.Model != null && pnl.Model.id == selectedIds[ this.showIndex ] ){
				this.SelectedPanel = pnl;
				this.SetExplain( pnl.Model, this.SelectSlotIndex );
				return;
			}
		}

		// Reached when no panel with a model has the slot's id; the clear panel never matches
		// because its model is null.
		this.ClearExplain();
	}
	
	public void ReceiveMessage(GameObject panelObj)
	{
		if( !isShowed ){
			return;
		}
		
		// A panel tap with no slot selected only relocks the list.
		if( this.SelectSlotIndex < 0 ){
			this.OnLock();
			return;
		}
		int currentSlotIndex = this.SelectSlotIndex;
		EtcUserCognomenPanelController pnl = panelObj.GetComponent<EtcUserCognomenPanelController>();
		// Tapping a new panel clears its mark at once and flags a save for Finish.
		if( pnl.IsNew ){
			pnl.IsNew = false;
			MenuManager.Instance.NotNewCognomen( pnl.Id );
			this.updateCognomen = true;
		}
		

		if( pnl.GetKind() == EtcUserCognomenPanelController.Kind.Clear )
		{
			// The clear panel writes id 0 into the selected slot and keeps that slot selected.
			this.SetSlot( 0 , currentSlotIndex, true );
			this.ClearExplain();
			this.SelectedPanel = null;

			SoundManager.Instance.PlayCancel();
		}
		else
		{
			UserCognomenMasterModel _model = pnl.Model;
			this.SelectedPanel = null;
			
			// Only acquired cognomens are written into the slot; an unacquired one is highlighted
			// and described but leaves the slot unchanged.
			if( pnl.GetKind() == EtcUserCognomenPanelController.Kind.Acquired )
			{
				this.SetSlot( _model.id, currentSlotIndex, true );
			}
			this.SelectedPanel = pnl;
			
			this.SetExplain( _model, currentSlotIndex , pnl.GetKind() == EtcUserCognomenPanelController.Kind.Unacquired );
			
			SoundManager.Instance.PlayOK();
		}
	}

	/// <summary>
	/// 端末のBackキー押下処理
	/// </summary>
	/// <param name="goToTop"> 前の画面に戻らずにタイトルに戻る場合に true を指定 </param>
	/// <returns>true : 前の画面に戻る、false :　戻らない </returns>
	public override bool BackMessage(bool goToTop = false)
	{
		// A save request is sent only when some slot id differs from the ids UserManager holds,
		// for example slots 5, 0, 7 against stored 5, 0, 3.
		bool change = false;
		int[] cognomens = UserManager.Instance.GetVCogs();
		for (int i = 0; i < this.slots.Length; i++)
		{
			if (this.slots[i].Id != cognomens[i])
			{
				change = true;
				break;
			}
		}
		
		if (change)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.SAVE, false, false, false);
			WWWManager wwwManager = WWWManager.Instance;
			WWWChangeCognomenOperation operation = WWWManager.GetOperation<WWWChangeCognomenOperation>(null, this);
			operation.Setup(slots[0].Id, slots[1].Id, slots[2].Id);
			wwwManager.SetOperation(operation);
			wwwManager.StartOperations(this);
		}
		
		// Once a slot selection has unlocked the list, panels still marked new and currently shown
		// have their marks cleared in MenuManager on leaving.
		if( this.onOffLock ){
			List<GameObject> cellList = this.mScrollController.CellList;
			for( int i = 0 ; i < cellList.Count; i++ ){
				GameObject obj = cellList[ i ];
				UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
				if( cell != null && cell.Showed ){
					EtcUserCognomenPanelController pnl = obj.GetComponent<EtcUserCognomenPanelController>();
					if( pnl.IsNew ){
						MenuManager.Instance.NotNewCognomen( pnl.Id );
						this.updateCognomen = true;
					}
				}
			}
		}
		// Returns true in every case, including while the save request is still running.
		return true;
	}

	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// The loading dialog is hidden first; on success the slot ids become the user's current
		// cognomens, otherwise an error dialog with the error code is shown and the stored ids
		// stay unchanged.
		DialogManager.Instance.Hide( () => {
			if( rCode == WWW_RESULT.SUCCESS ){
				UserManager.Instance.SetVCogs(slots[0].Id, slots[1].Id, slots[2].Id );
			}
			else
			{
                DialogManager.Instance.ShowWWWDialog(StringUtility.UserInfo.Cognomen.SAVE_ERROR_TITLE, StringUtility.UserInfo.Cognomen.SAVE_ERROR_MESSAGE, StringUtility.OK, () =>
                {
					DialogManager.Instance.Hide(null);
				}, false, errorCode);
			}
		} );
	}
}
