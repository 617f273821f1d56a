/*
 * Shows the login stamp overlay: one sheet of bonus items placed on a circle, numbered tabs for
 * each sheet, and a complete reward that unlocks when the last item is reached. It has two modes.
 * Setup followed by Play is the live receive flow: cut-ins and a shake lead to ItemGetExec, which
 * breaks today's capsule and shows the reward dialogs. It then asks MenuManager to record the
 * receipt, shows the next-bonus dialog, and finally calls finishAction. SetupPreview followed by
 * Play is a browsing mode with back buttons, tab switching and a type switch, all of which rebuild
 * the view through SetupPreviewCommon. Awake must cache the component references before either
 * setup runs.
 */
using System;
using System.Collections;
using Ext;
using UnityEngine;

public class LoginStampOverViewController : MonoBehaviour, IOverlayView
{
	/// <summary>
	/// Radius of the circle used by SetupSheet to place stamps and arrows; SetupSheet writes the
	/// same value as a literal.
	/// </summary>
	private const float StampRadius = 217f;

	private const float StartCutinDuration = 0.75f;

	private const float GetItemStartWait = 0.75f;

	private const float GetItemEndWait = 1.25f;

	private const float GetCompleteItemStartWait = 0.55f;

	private const float GetCompleteItemEndWait = 1.2f;

	private const float GetAnimationStartWait = 0.5f;

	private const float BackButtonBottomHeight = 30f;

	private const float MenuBackButtonBorderSize = 10f;

	[SerializeField]
	private GameObject headerObj;

	private CutinController headerCutin;

	private tk2dBaseSprite headerSprite;

	private UIShadowTextController headerLabel;

	[SerializeField]
	private GameObject termObj;

	private CutinController termCutin;

	private tk2dSlicedSprite termSprite;

	private UIShadowTextController termLabel;

	[SerializeField]
	private GameObject baseRoot;

	private tk2dBaseSprite baseSprite;

	private CutinController baseCutin;

	[SerializeField]
	private GameObject[] tabObjs;

	private tk2dBaseSprite[] tabSprites;

	private UIShadowTextController[] tabLabels;

	private tk2dUIButton[] tabButtons;

	[SerializeField]
	private GameObject stampItemObj;

	private StampItemController stampItem;

	private GameObject[] stampItemObjs;

	[SerializeField]
	private GameObject arrowObj;

	private GameObject[] arrowObjs;

	private GameObjectPool stampItemPool = new GameObjectPool(10);

	private GameObjectPool arrowPool = new GameObjectPool(9);

	[SerializeField]
	private GameObject completeItemObj;

	private StampItemController completeItem;

	[SerializeField]
	private GameObject completeRemainRoot;

	private tk2dTextMesh completeRemainCount;

	private GameObject completeRemainObj;

	private GameObject completeDaysObj;

	[SerializeField]
	private GameObject completeLabelRoot;

	private CutinController completeLabelCutin;

	private tk2dSlicedSprite completeLabelBgSprite;

	private UIShadowTextController completeLabel;

	[SerializeField]
	private GameObject loginBonusObj;

	private CutinController loginBonusCutin;

	private UIShadowTextController loginBonusLabel;

	[SerializeField]
	private GameObject switchButtonObj;

	private tk2dSprite switchButtonSprite;

	[SerializeField]
	private GameObject[] backButtonObjs;

	private tk2dUIButton[] backButtons;

	private BackKeyDelegate backKeyDelegate;

	[SerializeField]
	private GameObject effLogin2Break01Prefab;

	[SerializeField]
	private GameObject effLogin2Break02Prefab;

	[SerializeField]
	private AudioClip seEntry;

	[SerializeField]
	private AudioClip seBreak;

	[SerializeField]
	private AudioClip seBreakComplete;

	private bool isPreview;

	private LoginBonusType loginBonusType;

	private LoginBonusMasterModel.Bonuses loginBonuses;

	private LoginBonusUserModel.UserData loginUserData;

	/// <summary>
	/// Result of GetLoginDaysLeft: -1 when the bonuses have no end date, otherwise the number of
	/// further login days left, never below 0.
	/// </summary>
	private int loginDaysLeft = -1;

	/// <summary>
	/// Sheet of the item being received, set only by Setup; InitLogin2Break uses it to find the
	/// item to break.
	/// </summary>
	private int currentSheetNo;

	private GameObject bottomRoot;

	private Action finishAction;

	private GameObject login2BreakObj;

	private AnimationController login2BreakAnim;

	/// <summary>
	/// Item whose capsule ItemBreakExec opens; InitLogin2Break sets it to the item at the current
	/// received position.
	/// </summary>
	private StampItemController breakTargetItem;

	/// <summary>
	/// Stamp after the break target that plays the "next" animation, or null when the target is the
	/// last stamp laid out on the sheet.
	/// </summary>
	private StampItemController nextTargetItem;

	/// <summary>
	/// Both colors are white, so tabs are told apart only by the z depth set in ActiveTab and
	/// DeactiveTab.
	/// </summary>
	private static readonly Color ActiveColor = Color.white;

	private static readonly Color DeactiveColor = Color.white;

	/// <summary>
	/// True while the user is flagged for start dash and the master data does not yet count every
	/// start dash complete reward as received.
	/// </summary>
	private bool IsStartDash
	{
		get
		{
			LoginBonusModel loginBonus = UserManager.Instance.User.LoginBonus;
			return loginBonus.user.IsStartDash && !loginBonus.master.startDash.HasAllCompleted(loginBonus.user.startDash.ReceivedCompNo);
		}
	}

	private bool IsGolden
	{
		get
		{
			return loginBonusType == LoginBonusType.Event;
		}
	}

	/// <summary>
	/// In preview this only enables the back buttons, which Awake disabled and which TriggerBackKey
	/// checks. Otherwise it starts the receive sequence, which continues through StartShake once
	/// the base cut-in ends.
	/// </summary>
	public void Play(Action finishAction_)
	{
		finishAction = finishAction_;
		if (isPreview)
		{
			for (int i = 0; i < backButtons.Length; i++)
			{
				backButtons[i].enabled = true;
			}
		}
		else
		{
			// The term and complete labels slide in from opposite sides; left-handed mode mirrors
			// both so that they come from the side they are placed on.
			float direction = ((!GameManager.Instance.isLeftHand) ? 1f : (-1f));
			// Must run before the cut-in callback reaches ItemBreakExec, which needs the break
			// object and the target items.
			InitLogin2Break();
			baseCutin.StartCutin(new Vector3(700f, 0f), baseRoot.transform.localPosition, 0.75f, StartShake);
			headerCutin.StartCutin(new Vector3(0f, 300f), 0.75f, null);
			// SetupTermNone and SetupSheet disable these cut-ins when their labels are hidden, so
			// no cut-in is started for a hidden label.
			if (termCutin.enabled)
			{
				termCutin.ResetOriginalPosition();
				termCutin.StartCutin(new Vector3(300f * direction, 0f), 0.75f, null);
			}
			if (completeLabelCutin.enabled)
			{
				completeLabelCutin.ResetOriginalPosition();
				completeLabelCutin.StartCutin(new Vector3((0f - 300f) * direction, 0f), 0.75f, null);
			}
			loginBonusCutin.StartCutin(new Vector3(0f, -300f), 0.75f, null);
			SoundManager.Instance.PlayOneShot(seEntry);
		}
	}

	public void Hided()
	{
	}

	/// <summary>
	/// Live mode: builds the view from the received counters as they stand before today's receipt,
	/// so the item at ReceivedNo is still shown capsuled, then hides everything that Play will
	/// bring in.
	/// </summary>
	public void Setup(LoginBonusType type, LoginBonusModel loginBonusModel)
	{
		isPreview = false;
		loginBonusType = type;
		loginBonuses = loginBonusModel.master.GetBonuses(type);
		loginUserData = loginBonusModel.user.GetUserData(type);
		int completeIndex = loginBonuses.GetCompleteIndex(loginUserData.ReceivedCompNo);
		int itemIndex = loginBonuses.GetItemIndex(loginUserData.ReceivedNo);
		LoginBonusMasterModel.Bonuses.CompleteItem completeItem = loginBonuses.GetCompleteItem(completeIndex);
		SetupHeader(loginBonusType);
		// With no begin date, the term shows only the end date, or nothing when neither date is
		// set.
		if (string.IsNullOrEmpty(loginBonuses.beginAt))
		{
			if (string.IsNullOrEmpty(loginBonuses.endAt))
			{
				SetupTermNone();
			}
			else
			{
				SetupTermEnd(loginBonusType, GameUtility.ParseDate(loginBonuses.endAt));
			}
		}
		else
		{
			SetupTermBeginEnd(loginBonusType, GameUtility.ParseDate(loginBonuses.beginAt), GameUtility.ParseDate(loginBonuses.endAt));
		}
		loginDaysLeft = GetLoginDaysLeft(loginBonuses);
		currentSheetNo = loginBonuses.GetSheetNo(itemIndex);
		SetupSheet(currentSheetNo, itemIndex, completeIndex);
		SetupBgSprite(IsGolden);
		SetupCompleteLabel(loginBonusType, completeItem);
		UnityUtility.SetText(loginBonusLabel, StringUtility.Menu.LoginStamp.LoginBonusMessage);
		// The cut-in roots start inactive so nothing shows before Play starts the cut-ins.
		baseCutin.gameObject.SetActive(false);
		headerCutin.gameObject.SetActive(false);
		termCutin.gameObject.SetActive(false);
		completeLabelCutin.gameObject.SetActive(false);
		loginBonusCutin.gameObject.SetActive(false);
		switchButtonObj.SetActive(false);
		for (int i = 0; i < backButtonObjs.Length; i++)
		{
			backButtonObjs[i].SetActive(false);
		}
	}

	/// <summary>
	/// Preview prefers an event bonus that is still running and not completed; otherwise it shows
	/// start dash or normal and hides the switch button, since there is nothing to switch to.
	/// </summary>
	public void SetupPreview()
	{
		isPreview = true;
		LoginBonusModel loginBonus = UserManager.Instance.User.LoginBonus;
		bool eventAvailable = loginBonus.master.EventExists && !UserManager.Instance.IsEventLoginBonusCompleted();
		if (eventAvailable)
		{
			loginBonusType = LoginBonusType.Event;
		}
		else
		{
			loginBonusType = ((!IsStartDash) ? LoginBonusType.Normal : LoginBonusType.StartDash);
			switchButtonObj.SetActive(false);
		}
		SetupPreviewCommon(loginBonusType);
		// The back key is routed to TriggerBackKey only in preview; the live flow ends through
		// finishAction instead.
		backKeyDelegate.Setup(TriggerBackKey);
	}

	private void Awake()
	{
		bottomRoot = base.transform.Find("Bottom").gameObject;
		baseSprite = baseRoot.GetComponent<tk2dBaseSprite>();
		baseCutin = baseRoot.GetComponent<CutinController>();
		headerCutin = headerObj.GetComponent<CutinController>();
		headerSprite = headerObj.GetComponent<tk2dBaseSprite>();
		headerLabel = headerObj.GetComponentInChildren<UIShadowTextController>();
		termCutin = termObj.GetComponent<CutinController>();
		termSprite = termObj.GetComponent<tk2dSlicedSprite>();
		termLabel = termObj.GetComponentInChildren<UIShadowTextController>();
		tabSprites = new tk2dBaseSprite[tabObjs.Length];
		tabLabels = new UIShadowTextController[tabObjs.Length];
		tabButtons = new tk2dUIButton[tabObjs.Length];
		for (int i = 0; i < tabObjs.Length; i++)
		{
			tabSprites[i] = tabObjs[i].GetComponent<tk2dBaseSprite>();
			tabLabels[i] = tabObjs[i].GetComponentInChildren<UIShadowTextController>();
			tabButtons[i] = tabObjs[i].GetComponent<tk2dUIButton>();
		}
		stampItem = stampItemObj.GetComponent<StampItemController>();
		completeItem = completeItemObj.GetComponent<StampItemController>();
		completeRemainCount = completeRemainRoot.GetComponentInChildren<tk2dTextMesh>();
		completeRemainObj = completeRemainRoot.transform.Find("remain").gameObject;
		completeDaysObj = completeRemainRoot.transform.Find("days").gameObject;
		completeLabelCutin = completeLabelRoot.GetComponent<CutinController>();
		completeLabelBgSprite = completeLabelRoot.GetComponent<tk2dSlicedSprite>();
		completeLabel = completeLabelRoot.GetComponentInChildren<UIShadowTextController>();
		loginBonusCutin = loginBonusObj.GetComponent<CutinController>();
		loginBonusLabel = loginBonusObj.GetComponentInChildren<UIShadowTextController>();
		switchButtonSprite = switchButtonObj.GetComponent<tk2dSprite>();
		backButtons = new tk2dUIButton[backButtonObjs.Length];
		for (int j = 0; j < backButtonObjs.Length; j++)
		{
			backButtons[j] = backButtonObjs[j].GetComponentInChildren<tk2dUIButton>();
			// Back buttons stay disabled until Play runs in preview mode, and TriggerBackKey
			// ignores the back key while they are disabled.
			backButtons[j].enabled = false;
		}
		backKeyDelegate = base.gameObject.GetComponent<BackKeyDelegate>();
	}

	private void Start()
	{
		tk2dSlicedSprite mask = base.transform.Find("mask").GetComponent<tk2dSlicedSprite>();
		Vector2 dimensions = mask.dimensions;
		// The previous dimensions are overwritten, so the mask always covers the full screen size
		// reported by GameManager.
		dimensions = GameManager.Instance.GetScreen();
		mask.dimensions = dimensions;
	}

	/// <summary>
	/// Disables every back and tab button and clears the back key handler before calling
	/// finishAction, so no second input can start another close while the overlay is being
	/// dismissed.
	/// </summary>
	private void TriggerFinish()
	{
		for (int i = 0; i < backButtons.Length; i++)
		{
			backButtons[i].Disable = true;
		}
		if (backKeyDelegate != null)
		{
			backKeyDelegate.Clear();
		}
		for (int j = 0; j < tabButtons.Length; j++)
		{
			tabButtons[j].Disable = true;
		}
		finishAction.SafeInvoke();
	}

	private void TriggerBackKey()
	{
		// Only button 0 is checked because Play enables all back buttons together.
		if (backButtons[0].enabled)
		{
			SoundManager.Instance.PlayCancel();
			TriggerFinish();
		}
	}

	private void SetupHeader(LoginBonusType type)
	{
		string[] spriteNames = new string[3] { "login2_base01b", "login2_base01a", "login2_base01c" };
		// The enum value minus one picks one of the three sprites, so only types with values 1 to
		// 3 are valid here; SetupTermCommon and SetupCompleteLabel index their sprite names the
		// same way.
		headerSprite.SetSprite(spriteNames[(int)type - 1]);
		UnityUtility.SetText(headerLabel, GetHeaderTitle(type));
	}

	private string GetHeaderTitle(LoginBonusType type)
	{
		// The title comes from the master bonuses message whatever the type.
		return loginBonuses.message;
	}

	private void SetupTermBeginEnd(LoginBonusType type, DateTime beginAt, DateTime endAt)
	{
		SetupTermCommon(type);
		UnityUtility.SetText(termLabel, string.Format(StringUtility.Menu.LoginStamp.TermMessageBeginEndTemplate, MenuUtility.GetLoginStampDateString(beginAt), MenuUtility.GetLoginStampDateString(endAt)));
	}

	private void SetupTermEnd(LoginBonusType type, DateTime endAt)
	{
		SetupTermCommon(type);
		UnityUtility.SetText(termLabel, string.Format(StringUtility.Menu.LoginStamp.TermMessageEndTemplate, MenuUtility.GetLoginStampDateString(endAt)));
	}

	private void SetupTermCommon(LoginBonusType type)
	{
		termObj.SetActive(true);
		termCutin.enabled = true;
		string[] spriteNames = new string[3] { "login2_base02b", "login2_base02a", "login2_base02c" };
		termSprite.SetSprite(spriteNames[(int)type - 1]);
		// Left-handed mode moves the term box to the negative x side, anchors its text on the
		// left, and flips the sprite horizontally. Abs makes the result the same however often
		// this runs, but right-handed mode never restores the original side.
		if (GameManager.Instance.isLeftHand)
		{
			Vector3 localPosition = termObj.transform.localPosition;
			localPosition.x = 0f - Mathf.Abs(localPosition.x);
			termObj.transform.localPosition = localPosition;
			termLabel.SetAnchor(TextAnchor.MiddleLeft);
			localPosition = termLabel.transform.localPosition;
			localPosition.x = 4f;
			termLabel.transform.localPosition = localPosition;
			Vector3 scale = termSprite.scale;
			scale.x = 0f - Mathf.Abs(scale.x);
			termSprite.scale = scale;
		}
	}

	private void SetupTermNone()
	{
		termObj.SetActive(false);
		termCutin.enabled = false;
	}

	/// <summary>
	/// Lays out one sheet. First it returns the previous layout to the pools, then sets the tab
	/// labels, places the stamps and arrows on the circle, and finally shows or hides the complete
	/// reward. itemIndex is zero-based, while item numbers are one-based.
	/// </summary>
	private void SetupSheet(int sheetNo, int itemIndex, int completeIndex)
	{
		if (stampItemObjs != null)
		{
			for (int i = 0; i < stampItemObjs.Length; i++)
			{
				stampItemPool.Push(stampItemObjs[i]);
			}
			stampItemObjs = null;
		}
		if (arrowObjs != null)
		{
			for (int j = 0; j < arrowObjs.Length; j++)
			{
				arrowPool.Push(arrowObjs[j]);
			}
			arrowObjs = null;
		}
		// lastVisibleIndex is the last item index the user can still reach before the term ends.
		// For example, itemIndex 3 with 2 days left gives 5 in live mode and 4 in preview, where
		// the current day is already counted. Without an end date, every item is visible.
		int lastVisibleIndex = int.MaxValue;
		if (0 <= loginDaysLeft)
		{
			lastVisibleIndex = itemIndex + loginDaysLeft;
			if (isPreview && loginDaysLeft != 0)
			{
				lastVisibleIndex--;
			}
		}
		else
		{
			lastVisibleIndex = loginBonuses.ItemCount;
		}
		int sheetCount = loginBonuses.GetSheetCount();
		int lastItemNo = 0;
		// Example with seven items per sheet and lastVisibleIndex 9: tab 1 shows 1-7, tab 2 shows
		// 8-10, and tab 3 is hidden because lastItemNo has already reached 10.
		for (int k = 0; k < tabObjs.Length; k++)
		{
			if (lastItemNo == lastVisibleIndex + 1)
			{
				tabObjs[k].SetActive(false);
				continue;
			}
			if (k < sheetCount)
			{
				tabObjs[k].SetActive(true);
				int tabSheetNo = k + 1;
				if (sheetNo == tabSheetNo)
				{
					ActiveTab(k);
					tabButtons[k].enabled = false;
				}
				else
				{
					DeactiveTab(k);
					// Tabs for other sheets are clickable only in preview; the tab for the shown
					// sheet is never clickable.
					tabButtons[k].enabled = isPreview;
				}
				int firstNo = lastItemNo + 1;
				int lastNo = Math.Min(loginBonuses.GetLastItemNoOfSheet(tabSheetNo), lastVisibleIndex + 1);
				if (firstNo == lastNo)
				{
					UnityUtility.SetText(tabLabels[k], UnityUtility.NumString(firstNo));
				}
				else
				{
					UnityUtility.SetText(tabLabels[k], string.Format("{0}-{1}", UnityUtility.NumString(firstNo), UnityUtility.NumString(lastNo)));
				}
				lastItemNo = lastNo;
			}
			else
			{
				tabObjs[k].SetActive(false);
			}
		}
		int firstItemNoOfSheet = loginBonuses.GetFirstItemNoOfSheet(sheetNo);
		lastItemNo = Math.Min(loginBonuses.GetLastItemNoOfSheet(sheetNo), lastVisibleIndex + 1);
		int sheetItemCount = lastItemNo - firstItemNoOfSheet + 1;
		// Slot 0 reuses the scene's template stamp and arrow, so the pooled arrays hold one stamp
		// fewer than the item count and two arrows fewer. No arrow follows the last stamp.
		if (1 < sheetItemCount)
		{
			stampItemObjs = new GameObject[sheetItemCount - 1];
			if (2 < sheetItemCount)
			{
				arrowObjs = new GameObject[sheetItemCount - 2];
			}
		}
		for (int l = 0; l < sheetItemCount; l++)
		{
			StampItemController stampItemController = null;
			GameObject arrow = null;
			if (l == 0)
			{
				stampItemController = stampItem;
				if (sheetItemCount == 1)
				{
					arrowObj.SetActive(false);
				}
				else
				{
					arrowObj.SetActive(true);
					arrow = arrowObj;
				}
			}
			else
			{
				stampItemController = CreateStampItemObj();
				GameObject itemObject = stampItemController.gameObject;
				itemObject.transform.SetParent(stampItemObj.transform.parent);
				// Stamps go clockwise from the top at equal steps. For 4 items, slot 1 is at angle
				// 0, which is (217, 0), and slot 2 is at -π/2, which is (0, -217).
				float itemAngle = (float)Math.PI / 2f - (float)Math.PI * 2f * (float)l / (float)sheetItemCount;
				itemObject.transform.localPosition = new Vector3(217f * Mathf.Cos(itemAngle), 217f * Mathf.Sin(itemAngle), -0.1f);
				stampItemObjs[l - 1] = itemObject;
				if (l != sheetItemCount - 1)
				{
					arrow = CreateArrowObj();
					arrowObjs[l - 1] = arrow;
					arrow.transform.SetParent(arrowObj.transform.parent);
				}
			}
			if (arrow != null)
			{
				// An arrow sits halfway between slot l and slot l+1 and is rotated to match. For 4
				// items, the l = 0 arrow is at π/4, about (153.4, 153.4), rotated by -45 degrees.
				float arrowAngle = (float)Math.PI / 2f - (float)Math.PI * 2f * (float)(l * 2 + 1) / (float)(sheetItemCount * 2);
				arrow.transform.localPosition = new Vector3(217f * Mathf.Cos(arrowAngle), 217f * Mathf.Sin(arrowAngle), -0.1f);
				arrow.transform.localRotation = Quaternion.Euler(0f, 0f, (float)(-360 * (l * 2 + 1)) / (float)(sheetItemCount * 2));
				arrow.GetComponent<tk2dBaseSprite>().SetSprite(IsGolden ? "login2_mse_pt02" : "login2_ms_pt02");
			}
			// The one-based item number on the sheet is converted to a zero-based index for
			// GetItem.
			LoginBonusMasterModel.Bonuses.Item item = loginBonuses.GetItem(firstItemNoOfSheet + l - 1);
			stampItemController.Setup(item);
			int receivedIndex = itemIndex;
			// Preview with 0 days left has rolled receivedNo back one step in SetupPreviewCommon;
			// this restores the count so today's item shows as received.
			if (isPreview && loginDaysLeft == 0)
			{
				receivedIndex++;
			}
			// Items with numbers up to receivedIndex are shown as received. In live mode, the item
			// at itemIndex has number itemIndex + 1, so it stays capsuled until ItemBreakExec
			// opens it.
			stampItemController.SetGet(item.no <= receivedIndex);
			stampItemController.SetCapsule(receivedIndex < item.no);
			// Integer division, so the stamp rotation is truncated to whole degrees.
			stampItemController.SetAngle(-360 * l / sheetItemCount);
			if (isPreview && item.no == receivedIndex + 1)
			{
				stampItemController.SetNext(true);
			}
			stampItemController.SetGolden(IsGolden);
		}
		// The complete reward and its counter are hidden when the final item can no longer be
		// reached within the term.
		if (lastVisibleIndex < loginBonuses.ItemCount - 1)
		{
			completeItemObj.SetActive(false);
			completeRemainRoot.SetActive(false);
			completeLabelCutin.enabled = false;
			if (isPreview)
			{
				completeLabelCutin.gameObject.SetActive(false);
			}
			return;
		}
		completeItemObj.SetActive(true);
		completeLabelCutin.enabled = true;
		LoginBonusMasterModel.Bonuses.CompleteItem completeItem = loginBonuses.GetCompleteItem(completeIndex);
		this.completeItem.SetupComplete(completeItem);
		this.completeItem.SetGet(false);
		this.completeItem.SetCapsule(true);
		// Live mode subtracts one because today's stamp is being received now; preview with 0 days
		// left forces the counter to 0.
		int remainDays = ((!isPreview) ? (loginBonuses.GetRemainDays(itemIndex) - 1) : loginBonuses.GetRemainDays(itemIndex));
		if (isPreview && loginDaysLeft == 0)
		{
			remainDays = 0;
		}
		// With no days remaining, the counter is hidden; in preview the complete reward is then
		// shown as already received.
		if (remainDays == 0)
		{
			completeRemainRoot.SetActive(false);
			if (isPreview)
			{
				this.completeItem.SetCapsule(false);
				this.completeItem.SetGet(true);
			}
		}
		else
		{
			completeRemainRoot.SetActive(true);
			UnityUtility.SetText(completeRemainCount, UnityUtility.NumString(remainDays));
			Vector2 textSize = completeRemainCount.GetCustomMeshDimensionsForString(completeRemainCount.text);
			float x = completeRemainCount.transform.localPosition.x;
			Vector3 localPosition = completeRemainObj.transform.localPosition;
			// The remain and days labels are placed on either side of the centered number. For
			// example, a 20-unit-wide number at x = 0 puts remain at -6 and days at 14.
			localPosition.x = x - textSize.x / 2f + 4f;
			completeRemainObj.transform.localPosition = localPosition;
			localPosition = completeDaysObj.transform.localPosition;
			localPosition.x = x + textSize.x / 2f + 4f;
			completeDaysObj.transform.localPosition = localPosition;
		}
		if (isPreview)
		{
			completeLabelCutin.gameObject.SetActive(true);
		}
	}

	private void SetupBgSprite(bool isGolden)
	{
		baseSprite.SetSprite((!isGolden) ? "login2_ms_base" : "login2_mse_base");
		// The three tabs are indexed directly, so tabObjs needs at least three entries.
		tabSprites[0].SetSprite((!isGolden) ? "login2_tab01" : "login2_tabe01");
		tabSprites[1].SetSprite((!isGolden) ? "login2_tab02" : "login2_tabe02");
		tabSprites[2].SetSprite((!isGolden) ? "login2_tab03" : "login2_tabe03");
	}

	private void SetupCompleteLabel(LoginBonusType type, LoginBonusMasterModel.Bonuses.CompleteItem completeItem)
	{
		string[] spriteNames = new string[3] { "login2_base02b", "login2_base02a", "login2_base02c" };
		completeLabelBgSprite.SetSprite(spriteNames[(int)type - 1]);
		// Mirror of SetupTermCommon for the complete label: left-handed mode moves it to the
		// positive x side, anchors its text on the right, and takes the absolute value of the
		// sprite's x scale.
		if (GameManager.Instance.isLeftHand)
		{
			Vector3 localPosition = completeLabelRoot.transform.localPosition;
			localPosition.x = Mathf.Abs(localPosition.x);
			completeLabelRoot.transform.localPosition = localPosition;
			completeLabel.SetAnchor(TextAnchor.MiddleRight);
			localPosition = completeLabel.transform.localPosition;
			localPosition.x = -10f;
			completeLabel.transform.localPosition = localPosition;
			Vector3 scale = completeLabelBgSprite.scale;
			scale.x = Mathf.Abs(scale.x);
			completeLabelBgSprite.scale = scale;
		}
		UnityUtility.SetText(this.completeLabel, completeItem.message);
	}

	/// <summary>
	/// Preview setup. A sheetNo of 0 means the sheet that holds the current item; any other value
	/// comes from TriggerTab. A user with no data for the type gets an empty UserData in its place.
	/// </summary>
	private void SetupPreviewCommon(LoginBonusType loginBonusType_, int sheetNo = 0)
	{
		loginBonusType = loginBonusType_;
		LoginBonusModel loginBonus = UserManager.Instance.User.LoginBonus;
		loginBonuses = loginBonus.master.GetBonuses(loginBonusType);
		loginUserData = loginBonus.user.GetUserData(loginBonusType);
		if (loginUserData == null)
		{
			loginUserData = new LoginBonusUserModel.UserData();
		}
		loginDaysLeft = GetLoginDaysLeft(loginBonuses);
		int receivedNo = loginUserData.ReceivedNo;
		// On the last day of the term, today's receipt is rolled back so the sheet shows what is
		// left to collect. The complete counter is rolled back too when that rolled-back item is
		// the last one.
		if (loginDaysLeft == 0)
		{
			receivedNo--;
		}
		int itemIndex = loginBonuses.GetItemIndex(receivedNo);
		int receivedCompNo = loginUserData.ReceivedCompNo;
		if (loginDaysLeft == 0 && loginBonuses.IsLastItem(itemIndex))
		{
			receivedCompNo--;
		}
		int completeIndex = loginBonuses.GetCompleteIndex(receivedCompNo);
		LoginBonusMasterModel.Bonuses.CompleteItem completeItem = loginBonuses.GetCompleteItem(completeIndex);
		SetupHeader(loginBonusType);
		if (string.IsNullOrEmpty(loginBonuses.beginAt))
		{
			if (string.IsNullOrEmpty(loginBonuses.endAt))
			{
				SetupTermNone();
			}
			else
			{
				SetupTermEnd(loginBonusType, GameUtility.ParseDate(loginBonuses.endAt));
			}
		}
		else
		{
			SetupTermBeginEnd(loginBonusType, GameUtility.ParseDate(loginBonuses.beginAt), GameUtility.ParseDate(loginBonuses.endAt));
		}
		int sheetNo_ = ((sheetNo == 0) ? loginBonuses.GetSheetNo(itemIndex) : sheetNo);
		SetupSheet(sheetNo_, itemIndex, completeIndex);
		SetupBgSprite(IsGolden);
		SetupCompleteLabel(loginBonusType, completeItem);
		UnityUtility.SetText(loginBonusLabel, StringUtility.Menu.LoginStamp.LoginBonusMessage);
		// Only the back button on the side matching the handedness stays visible, and it is
		// aligned to the menu's tab back button. Left-handed mode also moves the bonus label to x
		// = -215.
		if (GameManager.Instance.isLeftHand)
		{
			backButtonObjs[1].SetActive(false);
			AdjustBackButton(backButtonObjs[0], backButtons[0]);
			Vector3 localPosition = loginBonusLabel.transform.localPosition;
			localPosition.x = -215f;
			loginBonusLabel.transform.localPosition = localPosition;
		}
		else
		{
			backButtonObjs[0].SetActive(false);
			AdjustBackButton(backButtonObjs[1], backButtons[1]);
		}
	}

	/// <summary>
	/// Places the overlay back button at the same screen position as the menu's tab back button by
	/// converting through the menu camera and then the overlay camera. It then stretches the button
	/// down to bottomRoot, keeping at least the tab sprite's height and the original z.
	/// </summary>
	private void AdjustBackButton(GameObject backButtonObj, tk2dUIButton backButton)
	{
		GameObject tabBackButtonObj = MenuManager.Instance.GetTabBackButton().gameObject;
		GameObject menuViews = MenuManager.Instance.GetMenuViews();
		Camera menuCamera = menuViews.GetComponent<Camera>();
		Camera overlayCamera = OverlayManager.Instance.GetCamera();
		tk2dSlicedSprite tabBackSprite = tabBackButtonObj.GetComponentInChildren<tk2dSlicedSprite>();
		tk2dUIButton tabBackButton = tabBackButtonObj.GetComponentInChildren<tk2dUIButton>();
		tk2dSlicedSprite backSprite = backButtonObj.GetComponentInChildren<tk2dSlicedSprite>();
		Vector3 screenPoint = menuCamera.WorldToScreenPoint(tabBackSprite.transform.position);
		Vector3 worldPoint = overlayCamera.ScreenToWorldPoint(screenPoint);
		float buttonY = worldPoint.y;
		float bottomY = bottomRoot.transform.position.y;
		float height = buttonY - bottomY;
		Vector2 dimensions = tabBackSprite.dimensions;
		dimensions.y = Mathf.Max(dimensions.y, height);
		backSprite.dimensions = dimensions;
		float z = backButtonObj.transform.localPosition.z;
		backButtonObj.transform.position = worldPoint;
		Vector3 localPosition = backButtonObj.transform.localPosition;
		localPosition.z = z;
		backButtonObj.transform.localPosition = localPosition;
		Vector3 buttonPosition = tabBackButton.transform.localPosition;
		// The button is centered vertically in the stretched area, allowing for the 30-unit bottom
		// height and the 10-unit border. For example, a height of 100 gives y = -40.
		buttonPosition.y = (0f - (backSprite.dimensions.y - 30f + 10f)) / 2f;
		backButton.transform.localPosition = buttonPosition;
		BoxCollider tabBackCollider = tabBackButton.GetComponent<BoxCollider>();
		BoxCollider backCollider = backButton.GetComponent<BoxCollider>();
		backCollider.center = tabBackCollider.center + new Vector3(0f, -10f);
		// The collider copies the tab collider's width and covers the full stretched height,
		// shifted down by the 10-unit border.
		backCollider.size = new Vector2(tabBackCollider.size.x, backSprite.dimensions.y);
	}

	private void ActiveTab(int idx)
	{
		Vector3 localPosition = tabObjs[idx].transform.localPosition;
		localPosition.z = -0.1f;
		tabObjs[idx].transform.localPosition = localPosition;
		tabSprites[idx].color = ActiveColor;
	}

	private void DeactiveTab(int idx)
	{
		Vector3 localPosition = tabObjs[idx].transform.localPosition;
		localPosition.z = 0.1f;
		tabObjs[idx].transform.localPosition = localPosition;
		tabSprites[idx].color = DeactiveColor;
	}

	private void ShowBonusDialog(Action onCompleted)
	{
		int itemIndex = loginBonuses.GetItemIndex(loginUserData.ReceivedNo);
		LoginBonusMasterModel.Bonuses.Item item = loginBonuses.GetItem(itemIndex);
		DialogManager.Instance.ShowLoginBonusDialog(item.content, false, onCompleted, isMask: true);
	}

	/// <summary>
	/// Opens the complete capsule and shows the complete reward dialog only when the item being
	/// received is the last one; otherwise it moves straight on.
	/// </summary>
	private void ShowCompleteBonus(Action onCompleted)
	{
		int itemIndex = loginBonuses.GetItemIndex(loginUserData.ReceivedNo);
		if (loginBonuses.IsLastItem(itemIndex))
		{
			StartCoroutine(CompleteItemBreakExec(delegate
			{
				int completeIndex = loginBonuses.GetCompleteIndex(loginUserData.ReceivedCompNo);
				LoginBonusMasterModel.Bonuses.CompleteItem completeItem = loginBonuses.GetCompleteItem(completeIndex);
				DialogManager.Instance.ShowLoginBonusDialog(completeItem.content, true, onCompleted, isMask: true);
			}));
		}
		else
		{
			onCompleted.SafeInvoke();
		}
	}

	private void ShowNextBonusDialog(Action onCompleted)
	{
		// With no login days left, there is no next bonus to announce.
		if (loginDaysLeft == 0)
		{
			onCompleted.SafeInvoke();
			return;
		}
		int itemIndex = loginBonuses.GetItemIndex(loginUserData.ReceivedNo);
		int completeIndex = loginBonuses.GetCompleteIndex(loginUserData.ReceivedCompNo);
		LoginBonusMasterModel.Bonuses.Item item = loginBonuses.GetItem(itemIndex);
		// When both indices are 0, the counters are at the start of a cycle. Event bonuses then
		// show nothing, and start dash shows the first item of the normal bonuses instead.
		if (itemIndex == 0 && completeIndex == 0)
		{
			if (loginBonusType == LoginBonusType.Event)
			{
				onCompleted.SafeInvoke();
				return;
			}
			if (loginBonusType == LoginBonusType.StartDash)
			{
				item = UserManager.Instance.User.LoginBonus.master.normal.GetItem(0);
			}
		}
		if (item != null)
		{
			PurchaseBonusData content = item.content;
			DialogManager.Instance.ShowRewardDialog(content.RewardType, content.id, content.aid, content.cnt, 1, content.badges, StringUtility.Dialogs.NextLoginBonusDialog.Title, StringUtility.Dialogs.NextLoginBonusDialog.Explain, StringUtility.OK, onCompleted, isMask: true);
		}
		else
		{
			onCompleted.SafeInvoke();
		}
	}

	/// <summary>
	/// The type parameter is not read; the field loginBonusType is sent instead. On failure the
	/// overlay is force-closed and the game returns to the title.
	/// </summary>
	private void ReceiveLoginBonus(LoginBonusType type, bool isRetry, Action<bool> onCompleted)
	{
		MenuManager.Instance.ReceiveLoginBonus(loginBonusType, isRetry, delegate(bool success)
		{
			onCompleted.SafeInvoke(success);
		}, delegate
		{
			OverlayManager.Instance.ForceClose();
			SceneManager.Instance.GoToTitle();
		});
	}

	private StampItemController CreateStampItemObj()
	{
		GameObject obj = null;
		obj = ((0 >= stampItemPool.Count) ? UnityEngine.Object.Instantiate(stampItemObj) : stampItemPool.Pop());
		StampItemController item = obj.GetComponent<StampItemController>();
		// Pooled or cloned stamps take their sprite collection from the template stamp.
		item.OriginalSpriteCollection = stampItem.OriginalSpriteCollection;
		return item;
	}

	private GameObject CreateArrowObj()
	{
		if (0 >= arrowPool.Count)
		{
			return UnityEngine.Object.Instantiate(arrowObj);
		}
		return arrowPool.Pop();
	}

	private GameObject CreateEffLogin2Break01()
	{
		return UnityEngine.Object.Instantiate(effLogin2Break01Prefab);
	}

	private GameObject CreateEffLogin2Break02()
	{
		return UnityEngine.Object.Instantiate(effLogin2Break02Prefab);
	}

	private void InitLogin2Break()
	{
		// The break animation object is created once and reused; it stays hidden until
		// ItemBreakExec uses it.
		if (login2BreakObj == null)
		{
			login2BreakObj = MenuFactory.Instance.CreateLogin2Break();
			login2BreakAnim = login2BreakObj.AddComponent<AnimationController>();
			login2BreakObj.SetActive(false);
		}
		int firstItemNoOfSheet = loginBonuses.GetFirstItemNoOfSheet(currentSheetNo);
		// Zero-based position of the current item within the sheet. For example, a sheet whose
		// first item number is 8 and an itemIndex of 9 give position 2, which is stampItemObjs[1],
		// because slot 0 is the template stamp.
		int indexInSheet = loginBonuses.GetItemIndex(loginUserData.ReceivedNo) - firstItemNoOfSheet + 1;
		if (indexInSheet == 0)
		{
			breakTargetItem = stampItem;
			if (stampItemObjs != null && 0 < stampItemObjs.Length)
			{
				nextTargetItem = stampItemObjs[0].GetComponent<StampItemController>();
			}
			else
			{
				nextTargetItem = null;
			}
		}
		else
		{
			breakTargetItem = stampItemObjs[indexInSheet - 1].GetComponent<StampItemController>();
			if (indexInSheet < stampItemObjs.Length)
			{
				nextTargetItem = stampItemObjs[indexInSheet].GetComponent<StampItemController>();
			}
			else
			{
				nextTargetItem = null;
			}
		}
	}

	/// <summary>
	/// Runs after the shake. The dialogs, the server receipt and the next-bonus dialog are chained
	/// through callbacks, so each step starts only after the previous one ends, and finishAction
	/// runs last.
	/// </summary>
	private IEnumerator ItemGetExec()
	{
		yield return ItemBreakExec();
		ShowBonusDialog(delegate
		{
			ShowCompleteBonus(delegate
			{
				ReceiveLoginBonus(loginBonusType, false, delegate
				{
					ShowNextBonusDialog(finishAction);
				});
			});
		});
	}

	private IEnumerator ItemBreakExec()
	{
		// The waits use the values of the GetItemStartWait, GetAnimationStartWait and
		// GetItemEndWait constants.
		yield return new WaitForSeconds(0.75f);
		SoundManager.Instance.PlayOneShot(seBreak);
		GameObject eff = CreateEffLogin2Break01();
		// The effect and the break animation are parented to the target at z -2 and -1 so they
		// draw in front of it. The animation callback moves the shared break object back under
		// this overlay so it survives for reuse by CompleteItemBreakExec.
		eff.transform.parent = breakTargetItem.transform;
		eff.transform.localPosition = new Vector3(0f, 0f, -2f);
		breakTargetItem.SetCapsule(false);
		login2BreakObj.transform.parent = breakTargetItem.transform;
		login2BreakObj.transform.localPosition = new Vector3(0f, 0f, -1f);
		login2BreakAnim.Play("login2_break01", delegate
		{
			if (login2BreakObj != null)
			{
				login2BreakObj.transform.parent = base.transform;
				login2BreakObj.SetActive(false);
			}
		});
		yield return new WaitForSeconds(0.5f);
		breakTargetItem.StartGetAnimation();
		yield return new WaitForSeconds(0.13333334f);
		if (nextTargetItem != null)
		{
			yield return new WaitForSeconds(0.033333335f);
			nextTargetItem.StartNextAnimation();
			yield return new WaitForSeconds(0.16666667f);
		}
		yield return new WaitForSeconds(1.25f);
	}

	/// <summary>
	/// Same sequence as ItemBreakExec, applied to the complete reward with its own effect, sound
	/// and timings, and ending by calling onCompleted.
	/// </summary>
	private IEnumerator CompleteItemBreakExec(Action onCompleted)
	{
		GameObject eff = CreateEffLogin2Break02();
		eff.transform.parent = completeItem.transform;
		eff.transform.localPosition = new Vector3(0f, 0f, -2f);
		SoundManager.Instance.PlayOneShot(seBreakComplete);
		yield return new WaitForSeconds(0.55f);
		completeItem.SetCapsule(false);
		login2BreakObj.transform.parent = completeItem.transform;
		login2BreakObj.transform.localPosition = new Vector3(0f, 0f, -1f);
		login2BreakAnim.Play("login2_break02", delegate
		{
			if (login2BreakObj != null)
			{
				login2BreakObj.transform.parent = base.transform;
				login2BreakObj.SetActive(false);
			}
		});
		yield return new WaitForSeconds(0.5f);
		completeItem.StartGetAnimation();
		yield return new WaitForSeconds(1.2f);
		onCompleted.SafeInvoke();
	}

	private void StartShake()
	{
		StartCoroutine(ShakeExec());
	}

	/// <summary>
	/// Jolts the panels once per frame with offsets that shrink from 8 to 4 to 2. Base, term and
	/// complete label move horizontally; header and bonus label move vertically. The starting
	/// positions are then restored before the reward sequence begins.
	/// </summary>
	private IEnumerator ShakeExec()
	{
		Transform[] shakeTranses = new Transform[5] { baseRoot.transform, headerCutin.transform, termCutin.transform, completeLabelCutin.transform, loginBonusCutin.transform };
		bool[] horizontals = new bool[5] { true, false, true, true, false };
		float[] shakes = new float[12]
		{
			8f, -8f, 8f, -8f, 8f, -8f, 4f, -4f, 4f, -4f,
			2f, -2f
		};
		Vector3[] startPoses = new Vector3[shakeTranses.Length];
		for (int j = 0; j < startPoses.Length; j++)
		{
			startPoses[j] = shakeTranses[j].localPosition;
		}
		foreach (float shakeF in shakes)
		{
			int shake = (int)shakeF;
			for (int i = 0; i < startPoses.Length; i++)
			{
				if (horizontals[i])
				{
					shakeTranses[i].localPosition = startPoses[i] + new Vector3(shake, 0f);
				}
				else
				{
					shakeTranses[i].localPosition = startPoses[i] + new Vector3(0f, shake);
				}
			}
			yield return null;
		}
		for (int k = 0; k < startPoses.Length; k++)
		{
			shakeTranses[k].localPosition = startPoses[k];
		}
		yield return ItemGetExec();
	}

	/// <summary>
	/// Toggles between the event bonuses and start dash or normal, updates the switch sprite, and
	/// rebuilds the preview.
	/// </summary>
	private void TriggerSwitch()
	{
		if (loginBonusType != LoginBonusType.Event)
		{
			loginBonusType = LoginBonusType.Event;
			switchButtonSprite.SetSprite("login2_change_b");
		}
		else
		{
			loginBonusType = ((!IsStartDash) ? LoginBonusType.Normal : LoginBonusType.StartDash);
			switchButtonSprite.SetSprite("login2_change_a");
		}
		SetupPreviewCommon(loginBonusType);
	}

	private void TriggerTab(int index)
	{
		// Tab indices are zero-based, while sheet numbers are one-based.
		SetupPreviewCommon(loginBonusType, index + 1);
	}

	private int GetLoginDaysLeft(LoginBonusMasterModel.Bonuses bonuses)
	{
		if (bonuses.HasEndDate)
		{
			// The time is shifted back by DATE_LINE hours so that a day only changes at that hour,
			// and only the dates are compared. For example, today on the 10th with an end on the
			// 13th gives 3 - 1 = 2.
			DateTime now = WWWManager.Instance.Now.Subtract(TimeSpan.FromHours(GameUtility.DATE_LINE));
			DateTime today = new DateTime(now.Year, now.Month, now.Day);
			DateTime endAt = bonuses.EndAt;
			DateTime endDate = new DateTime(endAt.Year, endAt.Month, endAt.Day);
			return Math.Max(endDate.Subtract(today).Days - 1, 0);
		}
		return -1;
	}
}
