/*
 * Keeps the header status (name, rank, currencies, attribute icon and badge counts) in sync with
 * the current user. In `Start` it registers a refresh callback with UserManager under this
 * object's instance ID and removes it in `OnDestroy`. The first fill is not animated; later
 * refreshes animate the number labels. The message handlers open menu tabs unless the tutorial is
 * running, the view is locked, or a dialog is open.
 */
using System;
using UnityEngine;

public class UserStatusController : MonoBehaviour {
	public GameObject attrObj;
	private tk2dSprite attr;
	
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;
	
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;
	
	public GameObject coinLabelObj;
	private UINumberTextController coinLabel;
	
	public GameObject scoinLabelObj;
	private UINumberTextController scoinLabel;
	
	public GameObject stoneLabelObj;
	private UINumberTextController stoneLabel;
	
	public GameObject ticketLabelObj;
	private UINumberTextController ticketLabel;
	
	public GameObject mailBoxNotificationObj;
	private NotificationController mailBoxNotification;
	
	public GameObject missionNotificationObj;
	private NotificationController missionNotification;
	
	public GameObject newMissionNotificationObj;
	private NotificationController newMissionNotification;
	
	private UserManager userManager;
	
	/// <summary>
	/// Set by `Lock` and cleared by `Unlock`. While set, the three navigation handlers do nothing.
	/// </summary>
	private bool locked = false;
	
	public void Lock() {
		locked = true;
	}
	
	public void Unlock() {
		locked = false;
	}
	
	/// <summary>
	/// Caches the controllers from the assigned objects; each of those objects must carry the
	/// matching component.
	/// </summary>
	private void Awake()
	{
		attr = attrObj.GetComponent<tk2dSprite>();

		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		coinLabel = coinLabelObj.GetComponent<UINumberTextController>();
		scoinLabel = scoinLabelObj.GetComponent<UINumberTextController>();
		stoneLabel = stoneLabelObj.GetComponent<UINumberTextController>();
		ticketLabel = ticketLabelObj.GetComponent<UINumberTextController>();
		mailBoxNotification = mailBoxNotificationObj.GetComponent<NotificationController>();
		missionNotification = missionNotificationObj.GetComponent<NotificationController>();
		newMissionNotification = newMissionNotificationObj.GetComponent<NotificationController>();
	}

	private void Start()
	{
		this.userManager = UserManager.Instance;
		// Registering by instance ID lets `OnDestroy` remove exactly this callback, and the
		// callback always animates.
		userManager.SetStatusUpdate(GetInstanceID(), delegate {
			UpdateStatus();
		});
		
		SetStatus(false);
		
		// Each badge gets a count function instead of a value, so its own updater can read the
		// current count.
		mailBoxNotification.SetUpdater(new Func<int>(MenuManager.Instance.GetUnreadMailCount));
		
		missionNotification.SetUpdater(new Func<int>(MenuManager.Instance.GetAchievedMissionWithoutReceivedCount));
		
		newMissionNotification.SetUpdater(new Func<int>(MenuManager.Instance.GetUnconfirmedMissionCount));
	}
	
	private void UpdateStatus()
	{
		SetStatus(true);
	}
	
	private void SetStatus(bool animated) 
	{
		UserModel model = userManager.User;
		nameLabel.Text = model.Name;
		rankLabel.Text = UnityUtility.NumString(model.Lv);
		// Each amount is capped at its display maximum before being shown; the stored model value
		// is not changed.
		coinLabel.SetVal(Math.Min(model.Coin, GameUtility.COIN_COUNT_MAX), animated); 
		scoinLabel.SetVal(Math.Min(model.Scoin, GameUtility.SCOIN_COUNT_MAX), animated);
		stoneLabel.SetVal(Math.Min(model.Mstone, GameUtility.MSTONE_COUNT_MAX), animated);
		ticketLabel.SetVal(Math.Min(model.VsTicket, GameUtility.VS_TICKET_COUNT_MAX), animated);
		CoreUnitModel.SetAttr(attr, model.Attr);
	}
	
	private void OnDestroy()
	{
		// UserManager may already be gone during teardown, so the callback is removed only while
		// it still exists.
		UserManager userManager = UserManager.Instance;
		if (userManager != null) {
			userManager.RemoveStatusUpdate(GetInstanceID());
		}
	}
	
	private void MailMessage(int index) 
	{
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		if (locked) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		// Navigation goes through whichever object is tagged `MenuTab`; if there is none, the
		// request is ignored.
		GameObject menu = GameObject.FindGameObjectWithTag("MenuTab");
		if (menu != null) {
			UITabController tab = menu.GetComponent<UITabController>();
			tab.GoToMailView();
		}
	}
	
	private void MissionMessage(int index) 
	{
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		if (locked) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		GameObject menu = GameObject.FindGameObjectWithTag("MenuTab");
		if (menu != null) {
			UITabController tab = menu.GetComponent<UITabController>();
			tab.GoToMissionListView();
		}
	}
	
	private void UserInfoMessage(GameObject _obj)
	{
		if (GameManager.Instance.IsPlayTutorial) {
			return;
		}
		if (locked) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		GameObject menu = GameObject.FindGameObjectWithTag("MenuTab");
		if (menu != null) {
			UITabController tab = menu.GetComponent<UITabController>();
			tab.GoToUserInfoView();
		}
	}
	
	/// - Tutorial messge
	public void CreateVsTicketArrow() {
		// Places the tutorial arrow next to the ticket counter, offset by a fixed position and
		// drawn on the `Dialog` layer.
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Left, ticketLabelObj.transform, "Dialog", new Vector3(-40.0f, 12.0f, -1.0f), false);
	}
	
	public void CreateMailArrow() {
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Right, mailBoxNotificationObj.transform, "Dialog", new Vector3(15.0f, -12.0f, -1.0f), false);
	}
	/// end - Tutorial messge
}
