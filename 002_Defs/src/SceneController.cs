/*
 * Base class for scenes, with overridable steps for downloading data, setting up and downloading
 * asset bundles, creating the scene and tearing it down. The default download steps report success
 * at once and queue nothing. CreateScene builds the factory, background and contents prefabs from
 * Resources by name, each only when it is not already built. The destroy methods release those
 * objects, dispose shared managers and unload unused assets before calling the given callback.
 * Subclasses record the pending WWWManager phase in wwwType and keep the caller's callbacks in
 * didDownload and didDownloadAssetBundle.
 */
using System.Collections;
using UnityEngine;

public abstract class SceneController : MonoBehaviour
{
    private static readonly string TAG = "SceneController";
    public string contentsName;
    protected GameObject contents = null;
    public string backgroundName;
    protected GameObject background = null;
    protected Object backgroundAsset = null;
    public string factoryName;
    protected GameObject factory = null;
    protected System.Action<SceneResult, WWW_ERROR_CODE> didDownload;
    protected System.Action<WWW_RESULT, WWW_ERROR_CODE> didDownloadAssetBundle;
    protected string contentsPath = "Prefabs/Scene/Contents/";
    protected string backgroundPath = "Prefabs/Scene/Backgrounds/";
    protected string factoryPath = "Prefabs/Scene/Factories/";
    protected WWW_TYPE wwwType;
    protected bool stopMusic = true;
    /// <summary>
    /// Subclasses cast this enum to int to index their Complete handler arrays, so reordering its
    /// entries changes which handler runs.
    /// </summary>
    protected enum WWW_TYPE
    {
        ModelData,
        AssetBundleData,
        MpRecoverData,
    };

    public void SetUp(bool _stopMusic)
    {
        stopMusic = _stopMusic;
    }

    public virtual void Initialize()
    {
        WWWManager.Instance.CancelOperations(false);
    }

    public virtual void DownLoadData(System.Action<SceneResult, WWW_ERROR_CODE> m, bool retry)
    {
        m(SceneResult.Success, WWW_ERROR_CODE.Normal);
    }

    public virtual int SetUpDownLoadAssetBundle()
    {
        return 0;
    }

    public virtual void DownLoadAssetBundle(System.Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        m(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
    }

    public virtual void DestroyContents(System.Action m)
    {
        if (contents != null)
        {
            Object.Destroy(contents);
            contents = null;
        }

        if (factory != null)
        {
            // The factory component is looked up by factoryName and disposed before its GameObject
            // is destroyed.
            AbstractFactory instance = GameUtility.GetFactory(factoryName);
            instance.Dispose();
            Object.Destroy(factory);
            factory = null;
        }

        // These shared singletons are disposed on every contents teardown, whether or not a
        // factory existed.
        UnitFactory.Instance.Dispose();

        //共通オブジェクトが使用しているリソースを破棄する
        CommonFactory.Instance.Dispose();

        //ダイアログ管理クラスが使用しているリソースを破棄
        DialogManager.Instance.Dispose();

        //デバッグ管理クラスが所有しているリソースを破棄
        DebugManager.Instance.Dispose();

        //マスターデータ管理クラスが所有しているリソースを破棄
        MasterManager.Instance.Dispose();

        // 使用しなくなったアセットを解放する
        StartCoroutine(UnloadUnusedAssets(m));
    }

    private IEnumerator UnloadUnusedAssets(System.Action m)
    {
        // Waiting one fixed update lets the Object.Destroy calls above take effect before unused
        // assets are unloaded.
        yield return new WaitForFixedUpdate();
        var async = Resources.UnloadUnusedAssets();
        while (!async.isDone)
        {
            // Yields each frame until the unload finishes, then runs the callback once.
            yield return 0;
        }
        if (m != null)
        {
            m();
            m = null;
        }
    }

    public virtual void DestroyBackground(System.Action m)
    {
        if (background != null)
        {
            Object.Destroy(background);
            background = null;
        }

        // Unlike DestroyContents, this runs the callback synchronously.
        if (m != null)
        {
            m();
            m = null;
        }
    }

    public virtual void DestroyScene(System.Action m)
    {
        // Sound resources are disposed only when the scene was set up to stop music.
        if (stopMusic)
        {
            SoundManager.Instance.Dispose();
        }
        // 使用しなくなったアセットを解放する
        StartCoroutine(UnloadUnusedAssets(delegate ()
        {
            // Garbage collection is forced after unused assets are unloaded and before the
            // callback runs.
            System.GC.Collect();
            if (m != null)
            {
                m();
                m = null;
            }
        }));
    }

    public virtual void CreateScene()
    {

        // Each of the three objects is built only if it is missing and has a name; an empty name
        // skips it.
        if (factory == null && !string.IsNullOrEmpty(factoryName))
        {
            factory = Instantiate(Resources.Load(factoryPath + factoryName), Vector3.zero, Quaternion.identity) as GameObject;
            GameUtility.Assert(factory != null, TAG, "Factory Create Error!!");
        }

        if (background == null && !string.IsNullOrEmpty(backgroundName))
        {
            background = Instantiate(Resources.Load(backgroundPath + backgroundName), Vector3.zero, Quaternion.identity) as GameObject;
            // The background is parented under the scene manager's background root, and its anchor
            // is given that root's custom camera.
            background.transform.parent = SceneManager.Instance.backgroundRoot.transform;
            background.transform.localPosition = Vector3.zero;
            SceneBackgroundController script = background.GetComponent<SceneBackgroundController>();
            script.SetUp(SceneManager.Instance.backgroundRoot.GetComponent<tk2dCustomCamera>());
            GameUtility.Assert(background != null, TAG, "Background Create Error!!");
        }

        if (contents == null && !string.IsNullOrEmpty(contentsName))
        {
            contents = Instantiate(Resources.Load(contentsPath + contentsName), Vector3.zero, Quaternion.identity) as GameObject;
            GameUtility.Assert(contents != null, TAG, "Contents Create Error!!");
        }
    }
}
