/*
 * Overlay view for buying the stone currency. Awake instantiates the list prefab under listAnchor
 * and caches the button and the count label. Show starts the SetUp coroutine, which waits for the
 * end of the frame and then fills the list; callbacks from the list enable the back button and
 * mark the view as shown. Hide disables the button and disposes the list before running the
 * caller's callback. Build must supply the helper before a purchase callback can reach it.
 */
using System.Collections;
using UnityEngine;

public class GameBuyMStoneViewController : MonoBehaviour, IGameOverlayView
{
	public GameObject listAnchor;
	public GameObject mstoneListViewPfb;
	MStoneListViewController mstoneListView;

	public GameObject mStoneObj;
	UIShadowTextController mStone;

	public GameObject buttonObj;
	tk2dUIButton button;

	[SerializeField]
	TextLabel textLabel;

	[System.Serializable]
	class TextLabel
	{
		public tk2dTextMesh title;
		public tk2dTextMesh buttonBack;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Game.Menu.OptionView.TITLE);
			UnityUtility.SetText(buttonBack, StringUtility.BACK);
		}
	}

	IGameMain helper;
	bool cached;
	bool showed;



	void Awake()
	{
		if (mstoneListView == null)
		{
			GameObject mlvObj = Instantiate(mstoneListViewPfb);
			mlvObj.transform.parent = listAnchor.transform;
			mlvObj.transform.localPosition = Vector3.zero;
			mstoneListView = mlvObj.GetComponent<MStoneListViewController>();
		}

		if (button == null)
		{
			button = buttonObj.GetComponent<tk2dUIButton>();
		}

		if (mStone == null)
		{
			mStone = mStoneObj.GetComponent<UIShadowTextController>();
		}
	}

	void Start()
	{
		textLabel.Setup();

		// Until a SetUp callback sets showed, the back button stays disabled so the view cannot be
		// left mid-setup.
		if (!showed)
		{
			button.Disable = true;
		}
	}

	void Update()
	{
		// The count is rebuilt every frame from UserManager, so it follows purchases without an
		// explicit refresh.
		mStone.Text = string.Format("所有" + StringUtility.STONE_NAME + "数 {0}個", UserManager.Instance.MStone);
	}

	public void Build(IGameMain _helper, bool _cached)
	{
		helper = _helper;
		cached = _cached;
	}

	public bool AnimPlaying
	{
		get { return false; }
	}

	public bool Cached
	{
		get { return cached; }
	}

	public void Show(System.Action callback, bool animated, System.Action effectCallback)
	{
		StartCoroutine("SetUp");
	}

	public void Hide(System.Action callback)
	{
		button.Disable = true;
		mstoneListView.Dispose(() => {
			if(callback != null)
			{
				callback();
			}
		}, true);
	}

	void ReceivedMessage(int index)
	{
		mstoneListView.Enable = false;
		helper.DidBuyMStone();
	}

	IEnumerator SetUp()
	{
		yield return new WaitForEndOfFrame();

		showed = false;
		// Three of these callbacks re-enable the button and set showed; the second reports a
		// purchase to the helper.
		mstoneListView.SetUp(GamePlayManager.Instance.AgeType, () => {
			button.Disable = false;
			showed = true;
		}, () => {
			helper.DidBuyMStone();
		}, () => {
			button.Disable = false;
			showed = true;
		}, () => {
			button.Disable = false;
			showed = true;
		}, null);
	}
}
