/*
 * Tutorial scene controller with two download phases through WWWManager. DownLoadData registers
 * the master data operations, or retries them. SetUpDownLoadAssetBundle queues absolute-path
 * assets, three tutorial units and the first-stage tutorial assets. Complete routes WWWManager's
 * result by wwwType to DidDownloadData or DidDownloadAssetBundle. A failed master download shows a
 * retry dialog whose callback reports Retry to the caller.
 */
using UnityEngine;

public class TutorialSceneController : SceneController, WWWManagerDelegate
{
    private int countingSemaphore;
    private readonly string TAG = "MenuSceneController";

    public override void DownLoadData(System.Action<SceneResult, WWW_ERROR_CODE> m, bool retry)
    {
        didDownload = m;
        wwwType = WWW_TYPE.ModelData;

        WWWManager www_manager = WWWManager.Instance;

        // On retry, WWWManager.Retry is used instead of registering the master operations again.
        if (retry)
        {
            www_manager.Retry(this);
        }
        else
        {
            MasterManager.Instance.SetMasterOperation(this);
            www_manager.StartOperations(this);
        }
    }

    public override int SetUpDownLoadAssetBundle()
    {
        WWWManager www_manager = WWWManager.Instance;
        www_manager.Clear();

        //MP-Recoveryのダウンロード準備
        //無し。

        //絶対パスのオペレーションのダウンロード準備
        GameUtility.SetAbsoluteAssetOperation(this, AssetBundleDownloadCallBack);

        //ユニットのダウンロード準備
        UnitFactory unit_manager = UnitFactory.Instance;
        unit_manager.AssetBundleDownload(3000003, GameUtility.AssetBundleType.Unit, this, AssetBundleDownloadCallBack, false); 

        unit_manager.AssetBundleDownload(3000006, GameUtility.AssetBundleType.Unit, this, AssetBundleDownloadCallBack, false);

        unit_manager.AssetBundleDownload(3000009, GameUtility.AssetBundleType.Unit, this, AssetBundleDownloadCallBack, false); 

		TutorialManager.LoadFirstTutorialAsset1(this, AssetBundleDownloadCallBack);

		// The count is read after every queueing call above, so it covers all of them.
		countingSemaphore = www_manager.Count;
        return www_manager.AssetBundleCount;
    }

    public override void DownLoadAssetBundle(System.Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        didDownloadAssetBundle = m;
        wwwType = WWW_TYPE.AssetBundleData;

        // A zero count skips WWWManager and reports success synchronously.
        if (countingSemaphore > 0)
        {
            WWWManager www_manager = WWWManager.Instance;
            www_manager.StartOperations(this);
        }
        else
        {
            didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        }
    }

    private void AssetBundleDownloadCallBack(int id, GameUtility.AssetBundleType type)
    {
        // Counts down once per finished asset; completion itself arrives through Complete.
        countingSemaphore--;
    }

    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // Slots follow WWW_TYPE order: ModelData goes to DidDownloadData, AssetBundleData goes to
        // DidDownloadAssetBundle, and MpRecoverData results are ignored.
        System.Action<WWW_RESULT, WWW_ERROR_CODE>[] methods = {
			DidDownloadData,
			DidDownloadAssetBundle,
			null
		};

        System.Action<WWW_RESULT, WWW_ERROR_CODE> handle = methods[(int)wwwType];
        if (handle != null)
        {
            handle(rCode, errorCode);
        }
    }

    private void DidDownloadData(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {

        if (res == WWW_RESULT.Success)
        {
            didDownload(SceneResult.Success, WWW_ERROR_CODE.Normal);
        }
        else
        {
            // Any current dialog is hidden before the retry dialog is shown. The caller receives
            // Retry with the error code only from the retry dialog's callback.
            DialogManager.Instance.Hide(delegate ()
            {
                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, delegate ()
                {
                    didDownload(SceneResult.Retry, errorCode);
                }, false);
            });
        }
    }

    private void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {

        if (res == WWW_RESULT.Success)
        {
            // A successful asset download is reported with Normal; a failure goes to the caller
            // without a retry dialog, unlike the data phase.
            didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        }
        else
        {
            didDownloadAssetBundle(res, errorCode);
        }
    }

    public override void DestroyContents(System.Action m)
    {
		base.DestroyContents(m);
	}

    public override void DestroyBackground(System.Action m)
    {
        // The background fades out first, then the base removal runs from the fade callback.
        SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
        controller.StartFadeOut(delegate ()
        {
            base.DestroyBackground(m);
        }, stopMusic);
    }
}
