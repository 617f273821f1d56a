/*
 * Shows another player's details: a header, a user info panel, and up to four unit slots with
 * property panels and animated units. Per-screen behaviour comes from a
 * CommonPlayerDetailViewImpl, which SetImpl must attach before Initialize runs, because Initialize
 * asks it for header setup and for the player model. Initialize fills the slots from that model
 * and slides the screen in. Only after the slide finishes does it load asset bundles for the unit
 * ids, and each load callback creates animations for the slots whose assets are ready. Finish
 * closes the unit detail popup and slides out, then destroys every unit animation before reporting
 * that the hide has finished.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class CommonPlayerDetailViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "CommonPlayerDetailViewController";

	[SerializeField]
	private GameObject headerPrefab = null;
	private ContentsHeaderViewController headerView = null;

	[SerializeField]
	private GameObject[] unitPropertiesObj = null;
	private UnitPropertyController[] unitProperties = null;

	[SerializeField]
	private GameObject[] unitObjs = null;

	[SerializeField]
	private GameObject[] unitBattleIconsObj = null;

	[SerializeField]
	private UserInfoPanelController userInfos = null;

	[SerializeField]
	private RoomCodeController roomCode = null;

	private UISlideAnimController mSlideAnimController = null;

	private UnitDetailViewDelegate unitDetailView = null;
	private GameObject[] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX];

	private GameObject headerObject = null;

	private AssetBundleHelper assetHelper = null;

	private UnitModel[] unitModels = new UnitModel[4]; // null 可

	private CommonPlayerDetailViewImpl implementation = null;

	public override bool BackMessage(bool goToTop = false)
	{
		return unitDetailView.BackMessage();
	}

	public void ChangeMessage(int index)
	{
		if (IsAnimation())
		{
			return;
		}
		implementation.OnChange();
	}

	public void TopMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
	}

	public void BottomMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
	}

	public void SetImpl(CommonPlayerDetailViewImpl impl)
	{
		implementation = impl;
		implementation.Initialize (this);
	}

	public void SetUserInfo(GuildMemberModel guildMemberModel)
	{
		userInfos.Setup(guildMemberModel);
	}

	/// <summary>
	/// The co-op variant adjusts the name offset and enables and fills the room code object, which
	/// the guild-member overload leaves untouched.
	/// </summary>
	public void SetUserInfo(MpRoomStatusMemberInfo coopMemberModel, int masterUserId, string roomCode_)
	{
		userInfos.NameOffsetIfLaps = 30f;
		userInfos.SetupCoopMember(coopMemberModel, masterUserId);
		this.roomCode.gameObject.SetActive(true);
		this.roomCode.Setup(roomCode_);
	}

	public void SetUserInfoPoints()
	{
		userInfos.ShowPoints();
	}

	public void SetUserInfoAchievements()
	{
		userInfos.ShowAchievements();
	}

	protected override void Awake()
	{
		base.Awake();

		mSlideAnimController = GetComponent<UISlideAnimController>();

		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);

		// unitProperties is built to match unitPropertiesObj, so index i refers to the same slot
		// in both; SetupUnits indexes slots 0 to 3.
		unitProperties = new UnitPropertyController[unitPropertiesObj.Length];
		for (int i = 0; i < unitPropertiesObj.Length; i++)
		{
			unitProperties[i] = unitPropertiesObj[i].GetComponent<UnitPropertyController>();
		}

		assetHelper = AssetBundleHelper.Create(gameObject);
	}

	protected override void Start()
	{
		// Snapping the slide hidden before base Start gives Initialize's Show a hidden starting
		// position.
		mSlideAnimController.Hide(false, null);
		base.Start();
	}

	private void CreateHeader()
	{
		if (headerObject != null)
		{
			return;
		}

		headerObject = GameObject.Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;

		headerView = headerObject.GetComponent<ContentsHeaderViewController> ();
		implementation.OnCreateHeader (headerView);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// CreateHeader builds the header only the first time; the unit ids are collected before
		// the slide starts, so they are ready when asset loading begins.
		CreateHeader();
		headerView.Show(animated, null);
		implementation.OnInitialize ();
		List<int> ids = SetupUnits (implementation.GetPlayerModel());

		mSlideAnimController.Show(animated, () =>
		{
			FinishShowAnimation();
			// Asset loading waits until the slide-in has finished.
			assetHelper.LoadUnitAssetBundle(ids, OnCreateUnitAnim, null);
		});
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		if (headerView != null)
		{
			headerView.Hide(animated, null);
		}

		unitDetailView.Close();

		mSlideAnimController.Hide(animated, () =>
		{
			// Unit animations are destroyed only after the slide-out completes, so the units stay
			// visible while the screen moves away.
			for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
			{
	            DestroyUnitAnim(i);
			}
			FinishHideAnimation();
		});
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}

		// Only cells carrying a UnitCellController open the detail popup; any other long-pressed
		// object is ignored.
		var ctrl = obj.GetComponent<UnitCellController>();
		if (ctrl != null)
		{
			unitDetailView.Open(ctrl.unitModel, null);
		}
	}

	private List<int> SetupUnits( CommonPlayerModel model)
	{
		// Slot 0 is always filled from the leader fields. Each sub slot is filled only when its id
		// is nonzero; otherwise its model is nulled, its property panel cleared and its object
		// hidden. The returned ids follow slot order but skip empty slots: with a leader and only
		// sub2, the result is [lMid, sub2Mid].
		var resultIds = new List<int> ();
		unitModels[0] = UnitModel.GetUnitModel(model.lMid, 0, model.lMonLv, model.lMonSlv, 0, 0, 0, null, null, 0, null);
		unitProperties[0].SetupWithDetailBadge(unitModels[0], false);
		resultIds.Add (model.lMid);

		if(model.sub1Mid != 0)
		{ 
			unitObjs[1].SetActive(true);
			unitModels[1] = UnitModel.GetUnitModel(model.sub1Mid, 0, model.sub1Lv, model.sub1Slv, 0, 0, 0, null, null, 0, null);
			unitProperties[1].SetupWithDetailBadge(unitModels[1], false);
			resultIds.Add (model.sub1Mid);
		}
		else
		{
			unitModels[1] = null;
			unitProperties[1].Clear();
			unitObjs[1].SetActive(false);
		}

		if(model.sub2Mid != 0)
		{ 
			unitObjs[2].SetActive(true);
			unitModels[2] = UnitModel.GetUnitModel(model.sub2Mid, 0, model.sub2Lv, model.sub2Slv, 0, 0, 0, null, null, 0, null);
			unitProperties[2].SetupWithDetailBadge(unitModels[2], false);
			resultIds.Add (model.sub2Mid);
		}
		else
		{
			unitModels[2] = null;
			unitProperties[2].Clear();
			unitObjs[2].SetActive(false);
		}

		if(model.sub3Mid != 0)
		{ 
			unitObjs[3].SetActive(true);
			unitModels[3] = UnitModel.GetUnitModel(model.sub3Mid, 0, model.sub3Lv, model.sub3Slv, 0, 0, 0, null, null, 0, null);
			unitProperties[3].SetupWithDetailBadge(unitModels[3], false);
			resultIds.Add (model.sub3Mid);
		}
		else
		{
			unitModels[3] = null;
			unitProperties[3].Clear();
			unitObjs[3].SetActive(false);
		}

		return resultIds;
	}

	private void OnCreateUnitAnim(int id)
	{
		lock (this)
		{
			// The loaded id is not used; each callback rescans every slot instead.
			CreateUnitAnim();
		}
	}

	private void CreateUnitAnim()
	{
		UnitFactory factory = UnitFactory.Instance;
		for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
		{
			var unitModel = unitModels[i];
			// Empty slots, slots that already have an animation, and units whose asset is not
			// cached yet are skipped. Repeated calls therefore add only newly ready units and
			// never create a duplicate.
			if (unitModel == null || unitAnims[i] != null)
			{
				continue;
			}

			if(!factory.CachedKey(unitModel.Id))
			{
				continue;
			}

			unitAnims[i] = factory.CreateUnitAnim(unitModel.Id, true, unitBattleIconsObj[i], GameUtility.MENU_UNIT_ANIM_SCALE);
			if(unitAnims[i] == null)
			{
				continue;
			}

			AnimationController ctrl = unitAnims[i].GetComponent<AnimationController>();
			// A unit whose Dir is 1 is drawn flipped.
			ctrl.Flip = (unitModel.Dir == 1);
		}
	}

	private void DestroyUnitAnim(int slot)
	{
		if (unitAnims[slot] != null)
		{
			UnitFactory.Instance.DestroyUnitAnim(unitAnims[slot]);
			// Clearing the slot lets a later CreateUnitAnim build that slot again.
			unitAnims[slot] = null;
		}
	}
}
