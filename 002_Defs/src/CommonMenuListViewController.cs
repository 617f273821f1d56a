/*
 * Hosts a scrolling menu list with a header, a slide animation and a fade, and passes lifecycle
 * and touch events to a CommonMenuListViewDelegate. Setup must run after Awake, because it reads
 * the scroll controller. It must also run before the first Initialize, so that the delegate
 * receives the header and item creation callbacks. The first Initialize activates the object,
 * builds the header and the items, and snaps the slide hidden. Every Initialize then locks
 * scrolling and plays the show animations. Scrolling stays locked until the slide show or hide
 * finishes, when a callback unlocks it and notifies the delegate.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CommonMenuListViewController : MonoBehaviour, IContentsHeaderView
{
	private const string TAG = "CommonMenuListViewController";

	[SerializeField]
	private GameObject headerPrefab = null;

	private ContentsHeaderViewController headerView = null;

	private UIScrollViewController mScrollController = null;
	private UISlideAnimController mSlideAnimController = null;
	private AlphaAnimationController alphaAnimation = null;

	private CommonMenuListViewDelegate delegator = null;

	private GameObject headerObject = null;
	private bool isInitialized = false;

	/// <summary>
	/// Returns true only on the first call, when the list content is built; later calls just replay
	/// the show sequence over the existing content.
	/// </summary>
	public bool Initialize(bool animated)
	{
		bool useAddView = false;
		if (!isInitialized)
		{
			gameObject.SetActive(true);

			CreateHeader();
			CreateItems(false);

			// Snapping the slide hidden without animation gives the Show call below a hidden
			// starting position to slide in from.
			mSlideAnimController.Hide(false, null);

			isInitialized = true;
			useAddView = true;
		}

		// Scrolling stays locked while the show plays; ShowedCallback unlocks it when the slide
		// completes.
		mScrollController.OnLock();

		headerView.Show(animated, null);
		DeckedBlinker.Disabled = true;
		mSlideAnimController.Show(animated, ShowedCallback);
		alphaAnimation.StartAppear(null);

		return useAddView;
	}

	public void Finish(bool animated)
	{
		// An instance that was never initialized has nothing to hide, so the delegate's
		// hide-finished callback fires at once instead of waiting on an animation.
		if (!isInitialized)
		{
			HidedCallBack();
			return;
		}

		// Halting scroll motion before locking keeps the list still while it slides out;
		// HidedCallBack unlocks it afterwards.
		mScrollController.Stop();
		mScrollController.OnLock();

		if (headerView != null)
		{
			headerView.Hide(animated, null);
		}

		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(animated, HidedCallBack);
	}

	public void Recreate(bool gotoTop)
	{
		// Without a delegate, nothing would add cells after the scroll reset, so the rebuild is
		// skipped.
		if (delegator == null)
		{
			return;
		}

		CreateItems(gotoTop);
	}

	public void ChangeMessage(int index)
	{
		if (delegator != null && delegator.IsAnimation())
		{
			return;
		}
	}

	public void TopMessage(bool page)
	{
		if (delegator != null && delegator.IsAnimation())
		{
			return;
		}

		mScrollController.Top(page, true);
	}

	public void BottomMessage(bool page)
	{
		if (delegator != null && delegator.IsAnimation())
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	public void Top(bool page, bool animated)
	{
		mScrollController.Top(page, animated);
	}

	/// <summary>
	/// Reads the cell size, changes only its y to the given row height, and writes it back, so
	/// every other dimension is kept.
	/// </summary>
	public void Setup(CommonMenuListViewDelegate _delegator, float itemHeight)
	{
		this.delegator = _delegator;
		var v2 = mScrollController.cellSize;
		v2.y = itemHeight;
		mScrollController.cellSize = v2;
	}

	public void AddList(UIScrollCellController cell)
	{
		// Makes this GameObject the cell's target before the cell joins the scroll list.
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	public void GoToIndex(int index, bool animated)
	{
		mScrollController.GoToIndex(index, animated);
	}

	public Camera GetListCamera()
	{
		if (mScrollController == null)
		{
			return null;
		}

		return mScrollController.ListCamera;
	}

	private void Awake()
	{
		// The scroll controller may sit on a child object, while the slide and alpha controllers
		// must be on this object itself.
		mScrollController = GetComponentInChildren<UIScrollViewController> ();
		mSlideAnimController = GetComponent<UISlideAnimController> ();
		alphaAnimation = gameObject.GetComponent<AlphaAnimationController>();
	}

	private void CreateHeader()
	{
		// The guard keeps the header from being built more than once per component; the delegate
		// gets the built header so it can customise it.
		if (headerObject != null)
		{
			return;
		}

		headerObject = GameObject.Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;

		headerView = headerObject.GetComponent<ContentsHeaderViewController> ();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);

		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);

		if (delegator != null)
		{
			delegator.OnCreateHeader(headerView);
		}
	}

	private void CreateItems(bool gotoTop)
	{
		// The scroll list is reset first, and the delegate's OnCreateItems then refills it through
		// AddList.
		mScrollController.Initialize(gotoTop);

		if (delegator != null)
		{
			delegator.OnCreateItems();
		}
	}

	private void ShowedCallback()
	{
		mScrollController.OffLock();

		if (delegator != null)
		{
			delegator.OnFinishShowAnimation();
		}
	}

	private void HidedCallBack()
	{
		mScrollController.OffLock();

		if (delegator != null)
		{
			delegator.OnFinishHideAnimation();
		}
	}

	private void RecievedMessage(GameObject obj)
	{
		// Touches are dropped while the delegate reports an animation or while the slide is still
		// playing, so a cell cannot react mid-transition.
		if (delegator != null && delegator.IsAnimation())
		{
			return;
		}
		if (mSlideAnimController.Playing)
		{
			return;
		}

		if (delegator != null)
		{
			delegator.OnCellTouch(obj);
		}
	}

	private void RecievedCellMessage(GameObject obj)
	{
		RecievedMessage(obj);
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
	}
}
