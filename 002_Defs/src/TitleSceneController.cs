/*
 * Title scene controller that queues no asset bundles. Its setup only clears WWWManager, so the
 * asset download normally reports success at once. CreateScene calls MpManager.Destroy and passes
 * the instruction flag to the title contents.
 */
using UnityEngine;

public class TitleSceneController : SceneController, WWWManagerDelegate
{
    private int countingSemaphore;
    /// <summary>
    /// Defaults to true. OnInstruction must be called before CreateScene to change what
    /// TitleController receives.
    /// </summary>
    private bool showInstruction = true;

    public void OnInstruction(bool _showInstruction)
    {
        showInstruction = _showInstruction;
    }

    public override void DownLoadData(System.Action<SceneResult, WWW_ERROR_CODE> m, bool retry)
    {
        m(SceneResult.Success, WWW_ERROR_CODE.Normal);
    }

    public override int SetUpDownLoadAssetBundle()
    {
        WWWManager www_manager = WWWManager.Instance;
        www_manager.Clear();

        countingSemaphore = www_manager.Count;
        return www_manager.AssetBundleCount;
    }

    public override void DownLoadAssetBundle(System.Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        didDownloadAssetBundle = m;
        wwwType = WWW_TYPE.AssetBundleData;

        // When nothing is queued, the callback runs before this method returns.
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
        countingSemaphore--;
    }

    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // Indexed by WWW_TYPE; only the AssetBundleData slot has a handler, so results for the
        // other phases are ignored.
        System.Action<WWW_RESULT, WWW_ERROR_CODE>[] methods = {
            null,
            DidDownloadAssetBundle,
            null
        };

        System.Action<WWW_RESULT, WWW_ERROR_CODE> handle = methods[(int)wwwType];
        if (handle != null)
        {
            handle(rCode, errorCode);
        }
    }

    /// <summary>
    /// On success the error code is normalized to Normal; on failure both values are passed on as
    /// received.
    /// </summary>
    private void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {

        if (res == WWW_RESULT.Success)
        {
            didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        }
        else
        {
            didDownloadAssetBundle(res, errorCode);
        }
    }

    public override void DestroyBackground(System.Action m)
    {
        // The background fades first, and the base removal runs from the fade callback. stopMusic
        // also decides whether the music stops.
        SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
        controller.StartFadeOut(delegate ()
        {
            base.DestroyBackground(m);
        }, stopMusic);
    }

    public override void CreateScene()
    {
        base.CreateScene();

        MpManager.Destroy();

        // Requires contentsName to be set, because contents is built only when a name is given.
        TitleController controller = contents.GetComponent<TitleController>();
        controller.SetUp(showInstruction);
    }

    public override void DestroyScene(System.Action m)
    {
        base.DestroyScene(m);
    }
}
