/*
 * Prepares the menu scene. SetUpDownLoadAssetBundle clears WWWManager and queues several
 * downloads: the intruder unit, stage icons that are not cached, four kinds of gacha data, menu
 * and event BGM, dialog images, tutorial assets while the tutorial is unfinished, and the login
 * bonus and gacha mission items. It then records how many operations are queued.
 * DownLoadAssetBundle starts that queue, or reports success at once when it is empty, and
 * WWWManager reports back through Complete. CreateScene builds the scene objects and initializes
 * the menu and guild managers. The destroy methods fade contents or background before the base
 * class tears them down.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuSceneController : SceneController, WWWManagerDelegate
{
    /// <summary>
    /// Set to the queued operation count and decremented by each download callback. Only whether it
    /// is above zero when the download starts decides if WWWManager runs.
    /// </summary>
    private int countingSemaphore;
    private readonly string TAG = "MenuSceneController";
    /// <summary>
    /// The list is reused across calls and cleared before each fill, so BGM ids do not pile up.
    /// </summary>
    private List<int> listBgmDL = new List<int>(128);

    /// <summary>
    /// Caps how many unit cells CreateScene pre-creates; the smaller of this and the user's unit
    /// count is used.
    /// </summary>
    private static int preCreateUnitNumMax = 0;

    public override int SetUpDownLoadAssetBundle()
    {
        WWWManager www_manager = WWWManager.Instance;

        // Clearing first means the counts read at the end reflect only what this method queues.
        www_manager.Clear();

        UnitFactory unit_manager = UnitFactory.Instance;
        //侵入者セットアップ。
        unit_manager.AssetBundleDownload(GameUtility.LOGIN_BONUS_INTRUDER_UNIT_ID, GameUtility.AssetBundleType.Unit, this, AssetBundleDownloadCallBack, false);

        Dictionary<int, AssetBundleMasterModel>.KeyCollection model_keys = MasterManager.Instance.GetAssetBundleKeys(GameUtility.AssetBundleType.StageIcon);
        foreach (int id in model_keys)
        {
            int version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.StageIcon, id);
            // A download is queued only when the icon for this id and master version is not
            // already cached.
            if (!CommonFactory.Instance.CachedStageIcon(id, version))
            {
                CommonFactory.Instance.AssetBundleStageIconDownload(id, version, this, AssetBundleDownloadCallBack);
            }
        }

        List<int> gachaNormalAndroidVersionList = UserManager.Instance.GetGachaAssetVersions(GameUtility.GachaId.NormalAndroid);
        foreach (int version in gachaNormalAndroidVersionList)
        {
            // Each version is queued only if it is not cached. The same check repeats for the
            // rare, special and extra gacha ids.
            if (CommonFactory.Instance.CachedGachaData(GameUtility.GachaId.NormalAndroid, version)) continue;
            CommonFactory.Instance.AssetBundleGachaDownload(GameUtility.GachaId.NormalAndroid, version, this, AssetBundleDownloadCallBack);
        }

        List<int> gachaRareAndroidVersionList = UserManager.Instance.GetGachaAssetVersions(GameUtility.GachaId.RareAndroid);
        foreach (int version in gachaRareAndroidVersionList)
        {
            if (CommonFactory.Instance.CachedGachaData(GameUtility.GachaId.RareAndroid, version)) continue;
            CommonFactory.Instance.AssetBundleGachaDownload(GameUtility.GachaId.RareAndroid, version, this, AssetBundleDownloadCallBack);
        }
        List<int> gachaSpecialAndroidVersionList = UserManager.Instance.GetGachaAssetVersions(GameUtility.GachaId.SpecialAndroid);
        foreach (int version in gachaSpecialAndroidVersionList)
        {
            if (CommonFactory.Instance.CachedGachaData(GameUtility.GachaId.SpecialAndroid, version)) continue;
            CommonFactory.Instance.AssetBundleGachaDownload(GameUtility.GachaId.SpecialAndroid, version, this, AssetBundleDownloadCallBack);
        }
        {
            List<int> versionList = UserManager.Instance.GetGachaAssetVersions(GameUtility.GachaId.ExtraAndroid);
            foreach (int version in versionList)
            {
                if (CommonFactory.Instance.CachedGachaData(GameUtility.GachaId.ExtraAndroid, version)) continue;
                CommonFactory.Instance.AssetBundleGachaDownload(GameUtility.GachaId.ExtraAndroid, version, this, AssetBundleDownloadCallBack);
            }
        }


        {
            // BGMのダウンロード
            listBgmDL.Clear();
            // The two menu BGM ids are always requested, followed by every event BGM. Nothing
            // removes duplicate ids from the list.
            listBgmDL.Add(Defs.Sound.Bgm.Menu);
            listBgmDL.Add(Defs.Sound.Bgm.MenuCoop);
            Dictionary<int, MpEventDateMasterModel> ev_dic = MasterManager.Instance.MpEventDateDic;
            if (ev_dic != null && ev_dic.Count > 0)
            {
                // 全てのイベントバナーに設定されたBGMを取得
                foreach (var item in ev_dic)
                {
                    if (item.Value.HasBgm())
                    {
                        listBgmDL.Add(item.Value.bgm);
                    }
                }
            }
            // BGMを取得する
            SoundManager.Instance.LoadAssetBundle(listBgmDL, this, AssetBundleDownloadCallBack, true);
        }

        {
            // ダイアログ画像のダウンロード
            List<DialogModel> obj = DialogManager.Instance.DialogList;
            for (int i = 0; i < obj.Count; ++i)
            {
                DialogModel model = obj[i];
                // Dialogs without an asset bundle are skipped. The others are downloaded only when
                // nothing is cached for their id and version.
                if(model.HasAssetBundle())
                {
                    if (!CommonFactory.Instance.CachedDialog(model.id, model.version))
                    {
                        CommonFactory.Instance.AssetBundleDialogDownload(model.id, model.version, this, AssetBundleDownloadCallBack);
                    }
                }
            }
        }

        // Second-stage tutorial assets are queued only while the tutorial is being played and the
        // BreakDungeon step is not finished.
        if (GameManager.Instance.IsPlayTutorial && !GameManager.Instance.IsFinishTutorial(GameUtility.TutorialStateNew.BreakDungeon)) {
			TutorialManager.LoadFirstTutorialAsset2(this, AssetBundleDownloadCallBack);
		}

		//ログインボーナスアイテム情報を取得
		int asset_bundle_version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.LoginBonusItem, Defs.LoginBonus.GachaAssetId);
		if (!CommonFactory.Instance.CachedLoginBonusItem(asset_bundle_version))
		{
			CommonFactory.Instance.AssetBundleLoginBonusItemDownload(asset_bundle_version, this, AssetBundleDownloadCallBack);
		}

		//ガチャミッションアイテム情報を取得
		int gachaTextureVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.GachaMission, 1);
		if (!CommonFactory.Instance.CachedGachaMissionItem(gachaTextureVersion))
		{
			CommonFactory.Instance.AssetBundleGachaMissionItemDownload(gachaTextureVersion, this, AssetBundleDownloadCallBack);
		}

        // Count, all queued operations, is kept for the start check, while AssetBundleCount is
        // returned to the caller.
        countingSemaphore = www_manager.Count;
        return www_manager.AssetBundleCount;
    }

    public override void DownLoadAssetBundle(System.Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        didDownloadAssetBundle = m;
        wwwType = WWW_TYPE.AssetBundleData;

        // With nothing queued, the callback runs synchronously, before this method returns.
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
        // The counter is only decremented here; completion is reported through Complete, not by
        // reaching zero.
        countingSemaphore--;
    }

    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // The array is indexed in WWW_TYPE order (ModelData, AssetBundleData, MpRecoverData). Only
        // the AssetBundleData phase has a handler, so results for the other types are dropped.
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

    private void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {

        // On success the error code is normalized to Normal; on failure the result and error code
        // are passed on unchanged.
        if (res == WWW_RESULT.Success)
        {
            didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        }
        else
        {
            didDownloadAssetBundle(res, errorCode);
        }
    }

    public override void CreateScene()
    {
        base.CreateScene();

        // For example, a cap of 20 with 12 owned units pre-creates 12 cells.
        MenuFactory.Instance.PreCreateCommonUnitCell(Mathf.Min(preCreateUnitNumMax, UserManager.Instance.UnitCount));

        // Errors from initializing the managers are logged and not rethrown, so scene creation
        // still completes.
        try
        {
            MenuManager.Instance.OnInitialize();
            GuildManager.Instance.OnInitialize();

            MenuManager.Instance.RemoveDeckedUnitsNewMark();
        }
        catch (System.Exception e)
        {
            SaveManager.Instance.SaveErrorLog(TAG, "CreateScene Exception:" + e.ToString(), WWW_ERROR_CODE.SceneProcessErr);
        }
    }

    public override void DestroyContents(System.Action m)
    {
        MenuContentsController controller = contents.GetComponent<MenuContentsController>();
        // The base teardown, including disposal of managers and unloading of assets, runs only
        // from the callback passed to StartFadeOut.
        controller.StartFadeOut(delegate ()
        {
            base.DestroyContents(m);
        });
    }

    public override void DestroyBackground(System.Action m)
    {
        SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
        // The stopMusic value given in SetUp decides whether the music also stops over the
        // background's fade time.
        controller.StartFadeOut(delegate ()
        {
            base.DestroyBackground(m);
        }, stopMusic);
    }
}
