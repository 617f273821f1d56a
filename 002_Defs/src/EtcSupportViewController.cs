/*
 * Shows the support screen: a header, explanatory texts and a server-issued code that the user can
 * copy to the clipboard. A separate message opens the FAQ page in the native browser. Labels and
 * cells are set up on the first Initialize. Each Initialize then requests the code, and the
 * slide-in starts only once it has arrived and the loading dialog has closed. If the request
 * fails, the user can retry or back out, which pops this view.
 */
using UnityEngine;

public class EtcSupportViewController : UIViewController
{
	const string TAG = "EtcSupportViewController";
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	public GameObject titleLabelObj;
	UIShadowTextController titleLable;
	public GameObject explainLabelObj;
	tk2dTextMesh explainLable;
	public GameObject explainLabel2Obj;
	tk2dTextMesh explainLable2;

	public GameObject secretCodeLabelObj;
	tk2dTextMesh secretCodeLabel;

	public GameObject buttonLabelObj;

	public GameObject noticeLabelObj;
	public GameObject buttonObj;
	UIShadowTextController noticeLabel;

	public GameObject[] slideObjs;
	UISlideAnimController mSlideAnimController;

	/// <summary>
	/// Holds the last code received; it stays null until the first successful request, which
	/// CopyMessage checks.
	/// </summary>
	string secretCode;
	bool isInitialized = false;

	public EtcSupportViewController()
	{
	}
	
	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();

		titleLable = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLable = explainLabelObj.GetComponent<tk2dTextMesh>();
		explainLable2 = explainLabel2Obj.GetComponent<tk2dTextMesh>();
		secretCodeLabel = secretCodeLabelObj.GetComponent<tk2dTextMesh>();

		buttonObj.SetActive(false);
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
	}

	private void Init()
	{
		CreateHeader ();

		titleLable.Text = StringUtility.ETC_SUPPORT_SECRET_CODE_TITLE;
		explainLable.text = StringUtility.ETC_SUPPORT_SECRET_CODE_EXPLAIN;
		explainLable.Commit();

		explainLable2.text = StringUtility.ETC_SUPPORT_SECRET_CODE_EXPLAIN2;
		explainLable2.Commit();

		noticeLabel.Text = StringUtility.MEMO_NOTICE;
		// Cells are registered and hidden once here; later Initialize calls reuse them.
		mSlideAnimController.SetCell(slideObjs);
		mSlideAnimController.Hide(0, false, null);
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
		headerView.SetTilte("meu_f_spt");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		if (isInitialized == false) {
			Init ();
			isInitialized = true;
		}
		headerView.Show(animated);
		System.Action<bool> attempt = null;
		// attempt is declared first so the retry dialog can call it again with retry set to true.
		attempt = (retry) => //リトライ処理は再帰にすること
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			MenuManager.Instance.RequestGetSecretCode ((res)=>{
				// The code is committed to the text mesh while alpha is 1, and alpha is set back
				// to 0 before Show runs.
				mSlideAnimController.SetAlpha(1);
				secretCode = res.sCode;
				secretCodeLabel.text = secretCode;
				secretCodeLabel.Commit();
				mSlideAnimController.SetAlpha(0);
				DialogManager.Instance.Hide(
					() => {
						mSlideAnimController.Show(
							0,
							animated,
							() => {
								FinishShowAnimation();
							});
					}
				);
			},
			(errorCode) => // リトライ確認ダイアログ表示
			{
				DialogManager.Instance.Hide(
				() => {
					DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					()=>{
						attempt(true);
					},
					() => { // Bキー戻る時処理
						FinishShowAnimation();
						navigation.PopViewController(true, 1);
					},
					true);
				});	
			}, retry);
		};
		// リトライ処理
		attempt (false);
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

	/// <summary>
	/// FAQページを開く
	/// </summary>
	public void ReceivedMessage(int index)
	{
		if( IsAnimation() )
		{
			return;
		}

		DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_FAQ);
	}

	/// <summary>
	/// クリップボードにコピーの実行
	/// </summary>
	public void CopyMessage(int index)
	{
		if( IsAnimation() )
		{
			return;
		}
		// Copying does nothing until a code has been received.
		if( string.IsNullOrEmpty(secretCode) )
		{
			return;
		}
		
		GameUtility.CopyToClipBoard(secretCode);
	}
}
