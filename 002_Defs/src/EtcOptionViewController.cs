/*
 * Shows a fixed options panel made of a header from headerPrefab and the slideObjs cells. Awake
 * caches the slide controller. Start builds the header and registers the cells in a hidden state.
 * Initialize then slides the header and cells in, and Finish slides them out. Each reports to the
 * base controller through FinishShowAnimation or FinishHideAnimation once its animation ends.
 */
using UnityEngine;

public class EtcOptionViewController : UIViewController
{
	const string TAG = "EtcOptionViewController";
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	public GameObject[] slideObjs;
	UISlideAnimController mSlideAnimController;

	public EtcOptionViewController()
	{
	}
	
	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}
	
	protected override void Start()
	{
		CreateHeader ();
		mSlideAnimController.SetCell(slideObjs);
		// The cells start hidden with no animation, so the first Initialize has something to slide
		// in from index 0.
		mSlideAnimController.Hide(0, false, null);
		base.Start();
	}

	void CreateHeader()
	{
		var header = Instantiate(headerPrefab) as GameObject;
		header.transform.parent = gameObject.transform;
		header.transform.localPosition = Vector3.zero;
		headerView = header.GetComponent<ContentsHeaderViewController>();
		headerView.Build(
			null,
			ContentsHeaderViewController.ChangeType.None,
			ContentsHeaderViewController.ChangeType.None
		);
		headerView.SetTilte("mep_f_opt");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		headerView.Show(animated);
		mSlideAnimController.Show(
			0,
			animated,
			() => {
				FinishShowAnimation();
			}
		);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if( headerView != null)
		{
			headerView.Hide (animated);
		}
		mSlideAnimController.Hide(
			0, 
			animated,
			() =>
			{
				FinishHideAnimation();
			}
		);
	}

	public void RecievedMessage(int index)
	{
		if( IsAnimation() )
		{
			return;
		}
	}
}
