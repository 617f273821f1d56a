/*
 * Shows the GVM reward list. In the animated path, Initialize fetches rewards from the server,
 * lists the rewards not yet reached, and shows the reached reward in a separate top panel that
 * slides in with a stamp animation. The non-animated path only slides the existing cells back in.
 * The scroll view stays locked from Initialize until a show animation completes, and again from
 * Finish until the hide completes. While the unit detail view is open, it takes the back key and
 * blocks top and bottom scrolling.
 */
using System;
using UnityEngine;

public class GvmRewardListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GvmRewardListViewController";

	public GameObject headerPrefab;

	private ContentsHeaderViewController headerView;

	public GameObject titleLabelObj;

	private tk2dTextMesh titleLabel;

	public GameObject gvmRewardItemRoot;

	public GameObject gvmRewardItemObj;

	private GvmRewardListItemController gvmRewardItem;

	/// <summary>
	/// Cut-in controller on the top reward panel; RefreshList slides it from the 600-unit offset to
	/// defaultRewardItemPosition.
	/// </summary>
	private CutinController gvmRewardItemCutin;

	public GameObject rewardedSpriteObj;

	private ScaleController rewardedSprite;

	public GameObject noRewardLabelObj;

	private tk2dTextMesh noRewardLabel;

	public GameObject noticeLabelObj;

	private UIShadowTextController noticeLabel;

	private AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;

	private UISlideAnimController mSlideAnimController;

	private GameObject headerObject;

	/// <summary>
	/// Captured in Awake before the panel is moved away, so the cut-in has a fixed target to return
	/// to.
	/// </summary>
	private Vector3 defaultRewardItemPosition = Vector3.zero;

	private UnitDetailViewDelegate unitDetailView;

	protected override void Awake()
	{
		base.Awake();
		this.mScrollController = base.GetComponentInChildren<UIScrollViewController>();
		this.mSlideAnimController = base.GetComponent<UISlideAnimController>();
		this.titleLabel = this.titleLabelObj.GetComponent<tk2dTextMesh>();
		this.gvmRewardItem = this.gvmRewardItemObj.GetComponent<GvmRewardListItemController>();
		this.gvmRewardItemCutin = this.gvmRewardItemObj.GetComponent<CutinController>();
		this.noRewardLabel = this.noRewardLabelObj.GetComponent<tk2dTextMesh>();
		this.rewardedSprite = this.rewardedSpriteObj.GetComponent<ScaleController>();
		this.noticeLabel = this.noticeLabelObj.GetComponent<UIShadowTextController>();
		this.alphaAnimation = base.GetComponent<AlphaAnimationController>();
		this.unitDetailView = new UnitDetailViewDelegate(base.gameObject.transform);
		this.defaultRewardItemPosition = this.gvmRewardItemObj.transform.localPosition;
		// Parks the panel 600 units to the right so each cut-in starts off to the side.
		this.gvmRewardItemCutin.Move(new Vector3(600f, 0f, 0f));
	}

	protected override void Start()
	{
		base.Start();
		this.noticeLabelObj.SetActive(false);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		this.CreateHeader();
		this.mScrollController.OnLock();
		// Only the animated path fetches rewards. On failure it shows the empty-list notice but
		// still finishes the show animation; the other path re-shows cells already built, from the
		// current top index.
		if (animated)
		{
			this.RefreshList(delegate
			{
				this.FinishShowAnimation();
			}, delegate
			{
				this.noticeLabelObj.SetActive(true);
				this.noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
				this.FinishShowAnimation();
			});
		}
		else
		{
			this.mSlideAnimController.Show(this.mScrollController.GetShowTopIndex(), animated, delegate
			{
				this.mScrollController.OffLock();
				this.FinishShowAnimation();
			});
		}
		this.headerView.Show(animated, null);
		this.alphaAnimation.StartAppear(null);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		this.mScrollController.Stop();
		this.mScrollController.OnLock();
		if (this.headerView != null)
		{
			this.headerView.Hide(animated, null);
		}
		this.alphaAnimation.StartDisappear(null);
		this.unitDetailView.Close();
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, new Action(this.hidedCallBack));
	}

	private void CreateHeader()
	{
		// The header is built once and reused on later Initialize calls.
		if (this.headerObject != null)
		{
			return;
		}
		this.headerObject = (UnityEngine.Object.Instantiate(this.headerPrefab) as GameObject);
		this.headerObject.transform.parent = base.gameObject.transform;
		this.headerObject.transform.localPosition = Vector3.zero;
		this.headerView = this.headerObject.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		this.UpdateHeaderTitle();
		this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	private void AddItem(GvmRewardModel reward)
	{
		GameObject itemObject = MenuFactory.Instance.CreateGvmRewardListItem();
		GvmRewardListItemController item = itemObject.GetComponent<GvmRewardListItemController>();
		// Each row gets the list camera and OpenUnitDetail, so tapping a unit opens the shared
		// detail view.
		item.Setup(reward, this.mScrollController.ListCamera, new Action<UnitModel>(this.OpenUnitDetail));
		UIScrollCellController cell = itemObject.GetComponent<UIScrollCellController>();
		this.AddList(cell);
	}

	/// <summary>
	/// Rewards are expected in ascending subdueCnt order. reachedIndex becomes the last index reached by
	/// totalMonCnt, or -1 if none is reached.
	/// </summary>
	private void CreateList(GvmRewardListModel result)
	{
		GuildManager guildManager = GuildManager.Instance;
		if (result.rewards.Length == 0)
		{
			this.noticeLabelObj.SetActive(true);
			this.noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
			this.SetRewardedItemEmpty();
			return;
		}
		int totalMonCnt = guildManager.GvmBattleResult.totalMonCnt;
		int reachedIndex = -1;
		bool rewardReceivable = guildManager.GvmBattleResult.RewardReceivable;
		this.mScrollController.Initialize(true);
		// Reached rewards are left out of the list, except that when rewards cannot be received,
		// the last reached one is listed just before the first unreached one. For example, with
		// subdueCnt 10, 20, 30 and totalMonCnt 25, reachedIndex becomes 1. A non-receivable result
		// lists 20 and 30; a receivable one lists only 30 and puts 20 in the top panel.
		for (int i = 0; i < result.rewards.Length; i++)
		{
			GvmRewardModel gvmRewardModel = result.rewards[i];
			if (gvmRewardModel.subdueCnt <= totalMonCnt)
			{
				reachedIndex = i;
			}
			else
			{
				if (!rewardReceivable && i != 0 && reachedIndex == i - 1)
				{
					this.AddItem(result.rewards[i - 1]);
				}
				this.AddItem(result.rewards[i]);
			}
		}
		// When rewards cannot be received, the top panel shows the lacking-AP message during GVM
		// and the no-reward text otherwise, whatever was reached.
		if (!rewardReceivable)
		{
			if (guildManager.GvmBattleResult.IsGvmNow(WWWManager.Instance.Now))
			{
				int lackAp = guildManager.GvmBattleResult.LackAp;
				this.SetCantGetRewardItem(lackAp);
			}
			else
			{
				this.SetRewardedItemEmpty();
			}
		}
		else if (reachedIndex == -1)
		{
			this.SetRewardedItemEmpty();
		}
		else
		{
			GvmRewardModel rewardModel = result.rewards[reachedIndex];
			this.rewardedSpriteObj.SetActive(true);
			this.titleLabelObj.SetActive(true);
			this.titleLabel.text = string.Format(StringUtility.GVM_REWARD_ITEM_TITLE_FORMAT, UnityUtility.NumString(rewardModel.subdueCnt));
			this.titleLabel.Commit();
			this.gvmRewardItemRoot.SetActive(true);
			this.gvmRewardItem.Setup(rewardModel, null, new Action<UnitModel>(this.OpenUnitDetail));
		}
		// Cells are handed to the slide controller only after the list is built, and hidden so
		// that RefreshList's Show slides them in.
		this.mSlideAnimController.SetCell(this.mScrollController.CellArray);
		this.mSlideAnimController.Hide(0, false, null);
	}

	private void SetRewardedItemEmpty()
	{
		this.titleLabelObj.SetActive(true);
		this.titleLabel.text = StringUtility.GVM_NO_REWARD_ITEM_TITLE;
		this.titleLabel.Commit();
		this.noRewardLabelObj.SetActive(true);
		this.noRewardLabel.text = StringUtility.GVM_NO_REWARD_ITEM_EXPLAIN;
		this.noRewardLabel.Commit();
		this.gvmRewardItemRoot.SetActive(false);
	}

	private void SetCantGetRewardItem(int lackAp)
	{
		this.titleLabelObj.SetActive(true);
		this.titleLabel.text = StringUtility.GVM_NO_REWARD_ITEM_TITLE;
		this.titleLabel.Commit();
		this.noRewardLabelObj.SetActive(true);
		this.noRewardLabel.text = string.Format(StringUtility.GVM_CANT_GET_REWARD_ITEM_EXPLAIN, UnityUtility.NumString(lackAp));
		this.noRewardLabel.Commit();
		this.gvmRewardItemRoot.SetActive(false);
	}

	private void AddList(UIScrollCellController cell)
	{
		// Each cell is reparented to this view before the scroll view takes it.
		cell.gameObject.transform.parent = base.gameObject.transform;
		this.mScrollController.AddCell(cell);
	}

	private void showedCallback()
	{
		this.mScrollController.OffLock();
		this.FinishShowAnimation();
	}

	private void hidedCallBack()
	{
		this.mScrollController.OffLock();
		this.FinishHideAnimation();
	}

	public void ChangeMessage(int index)
	{
	}

	public void TopMessage(bool page)
	{
		if (this.IsAnimation())
		{
			return;
		}
		if (this.unitDetailView.isOpen)
		{
			return;
		}
		this.mScrollController.Top(page, true);
	}

	public void BottomMessage(bool page)
	{
		if (this.IsAnimation())
		{
			return;
		}
		if (this.unitDetailView.isOpen)
		{
			return;
		}
		this.mScrollController.Bottom(page, true);
	}

	public override bool BackMessage(bool goToTop = false)
	{
		// Back is handled only by the unit detail view, which decides what the key does.
		return this.unitDetailView.BackMessage();
	}

	private bool HasRewarded(GvmRewardListModel result)
	{
		if (result.rewards == null)
		{
			return false;
		}
		if (result.rewards.Length == 0)
		{
			return false;
		}
		if (!GuildManager.Instance.GvmBattleResult.RewardReceivable)
		{
			return false;
		}
		// Given ascending subdueCnt, this matches CreateList's receivable case with reachedIndex
		// not -1, i.e. the top panel shows a reward.
		return result.rewards[0].subdueCnt <= GuildManager.Instance.GvmBattleResult.totalMonCnt;
	}

	private void RefreshList(Action whenEnd, Action whenFailed)
	{
		// Every panel is hidden before the request; CreateList turns back on only the ones the
		// result calls for.
		this.noticeLabelObj.SetActive(false);
		this.gvmRewardItemRoot.SetActive(false);
		this.rewardedSpriteObj.SetActive(false);
		this.titleLabelObj.SetActive(false);
		this.noRewardLabelObj.SetActive(false);
		this.gvmRewardItemObj.SetActive(false);
		Action<bool> attempt = null;
		attempt = delegate (bool retry)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGvmGetReward(delegate (GvmRewardListModel res)
			{
				DialogManager.Instance.Hide(delegate
				{
					this.CreateList(res);
					this.mSlideAnimController.Show(0, true, delegate
					{
						if (whenEnd != null)
						{
							whenEnd();
						}
						this.mScrollController.OffLock();
					});
					this.rewardedSpriteObj.SetActive(false);
					// After the 0.2 s cut-in, a received reward's stamp scales 0.5 → 1.1 in 0.25
					// s, then 1.1 → 0.95 in 0.1 s, then settles at 1 in 0.02 s, giving an
					// overshoot bounce.
					this.gvmRewardItemCutin.StartCutin(new Vector3(600f, 0f, 0f), this.defaultRewardItemPosition, 0.2f, delegate
					{
						if (this.HasRewarded(res))
						{
							this.rewardedSprite.StartScaling(new Vector3(0.5f, 0.5f, 1f), new Vector3(1.1f, 1.1f, 1f), 0.25f, delegate
							{
								this.rewardedSprite.StartScaling(new Vector3(1.1f, 1.1f, 1f), new Vector3(0.95f, 0.95f, 1f), 0.1f, delegate
								{
									this.rewardedSprite.StartScaling(new Vector3(0.95f, 0.95f, 1f), Vector3.one, 0.02f, null);
								});
							});
						}
					}, 0f);
				});
			}, delegate (WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(delegate
				{
					// These two errors skip the retry dialog: WWWManager is cleared and whenFailed
					// runs, which in Initialize shows the empty-list notice. For other errors,
					// whenFailed is the retry dialog's second action.
					if (errorCode == WWW_ERROR_CODE.GuildRewardNotFound || errorCode == WWW_ERROR_CODE.GvmOutOfTerm)
					{
						WWWManager.Instance.Clear();
						if (whenFailed != null)
						{
							whenFailed();
						}
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
						{
							attempt(true);
						}, whenFailed, true);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	private void OpenUnitDetail(UnitModel model)
	{
		// Units from reward rows are always shown at their maximum level.
		this.unitDetailView.OpenWithMaxLv(model, null, true);
	}

	private void UpdateHeaderTitle()
	{
		this.headerView.SetTilte("mbg_f_tbh", false, null, null, null);
	}
}
