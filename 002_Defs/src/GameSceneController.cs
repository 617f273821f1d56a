/*
 * Drives the loading of a game scene for dungeon, MP dungeon or fortress, battle and GVM play.
 * DownLoadData first sends the mode's server request. WWWSuccess stores the returned model, and
 * Complete routes the end of each batch to DidDownloadData, which steps loadLargeDataState through
 * unit, awakened-unit and skill master fetches until FinishDataDownload hands the model to
 * GamePlayManager. SetUpDownLoadAssetBundle then queues unit, SE, stage, weather, stamp and sound
 * bundles, and DownLoadAssetBundle runs them while countingSemaphore counts finished bundles down.
 * Loaded prefabs and clips collect in the stage fields until CreateScene passes them to
 * GameFactory, and DestroyContents drops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Serves as both the per-operation delegate and the manager delegate for every request it queues,
/// so WWWSuccess, WWWFailed and WWWCancel see single operations while Complete sees the end of each
/// batch.
/// </summary>
public class GameSceneController : SceneController, WWWOperationDelegate, WWWManagerDelegate
{
	private const string TAG = "GameSceneController";

	[SerializeField]
	private GameObject debugCtrlPfb;

	/// <summary>
	/// Current step of the master fetch. DidDownloadData advances it after each successful batch,
	/// and DownLoadData reads it to decide what to queue once a model exists.
	/// </summary>
	private LoadLargeDataState loadLargeDataState;
	/// <summary>
	/// Server response set in WWWSuccess; while it is null DownLoadData sends the mode's request,
	/// otherwise it moves on to master data. FinishDataDownload clears it after handing it to
	/// GamePlayManager.
	/// </summary>
	private GameModel gameModel;
	/// <summary>
	/// Weather chosen in FinishDataDownload for MP dungeons; 0 means no weather bundle is queued,
	/// so SetUpDownLoadAssetBundle has to run after FinishDataDownload.
	/// </summary>
	private int weather_id;
	/// <summary>
	/// Set to the number of queued operations at the end of SetUpDownLoadAssetBundle and
	/// decremented by AssetBundleDownloadCallBack; DownLoadAssetBundle starts the manager only when
	/// it is positive.
	/// </summary>
	private int countingSemaphore;
	private GameObject stageWarningAnimPfb;
	private GameObject stageZanTurnPfb;
	private GameObject stageTurnWarningPfb;
	private GameObject stageGameStartAnimPfb;
	private GameObject stageGameClearAnimPfb;
	private GameObject stageGameClearLightAnimPfb;
	private GameObject stageUnitChangePfb;
	private GameObject stageGimmickPfb;
	private GameObject weatherBgPrefab;
	/// <summary>
	/// Raised when WWWSuccess hits an exception or an unexpected operation type; DidDownloadData
	/// checks it before the result code.
	/// </summary>
	private bool wwwError;
	private bool isReturnToTitleAfterMpRecoverData;
	/// <summary>
	/// Every unit id whose master data this load fetches: enemies, the fortress boss, the GVM
	/// monster and then awakened forms. The Skill step reuses it.
	/// </summary>
	private List<int> largeUnitsId = new List<int>(100);
	private Dictionary<int, AudioClip> seDic = new Dictionary<int, AudioClip>(UnityUtility.IntComparer);
	/// <summary>
	/// Enemy ids that may have an awakened form; the TransformUnits step rewrites it in place to
	/// those forms.
	/// </summary>
	private List<int> vtCheckUnitsId = new List<int>(16);
	/// <summary>
	/// Unit models gathered in SetUpDownLoadAssetBundle, cached or not, for which CreateScene
	/// builds animation and base caches.
	/// </summary>
	private List<GameUnitModel> downLoads = new List<GameUnitModel>();
	private List<int> load_ab_reserve_bgms = new List<int>(8);
	private List<int> bgm_add_checker_list = new List<int>(16);
	/// <summary>
	/// Dungeon stages to download, keyed by stage id, so areas sharing a stage are queued only
	/// once.
	/// </summary>
	private Dictionary<int, StageModel> dung_area_stage_dic = new Dictionary<int, StageModel>(4, UnityUtility.IntComparer);
	/// <summary>
	/// De-dup tables for one SetUpDownLoadAssetBundle walk, keyed by unit asset id, SE id and
	/// intruder category.
	/// </summary>
	private Dictionary<int, bool> downLoadTable = new Dictionary<int, bool>(32, UnityUtility.IntComparer);
	private Dictionary<int, bool> downLoadSeTable = new Dictionary<int, bool>(4, UnityUtility.IntComparer);
	private Dictionary<GameUtility.CategoryId, bool> downLoadIntruderCutInTable = new Dictionary<GameUtility.CategoryId, bool>(2);
	/// <summary>
	/// Filled in AssetBundleLoad and keyed by stage id; the first prefab seen for an id is kept.
	/// </summary>
	private Dictionary<int, GameObject> stageAnimPfb = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
	private Dictionary<int, GameObject> stageForeAnimPfb = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
	private Dictionary<int, tk2dSpriteCollectionData> stageSpritePfb = new Dictionary<int, tk2dSpriteCollectionData>(UnityUtility.IntComparer);
	/// <summary>
	/// Stage bundle key from SetupStageDownload, mapped to the stage ids that share that bundle.
	/// </summary>
	private Dictionary<int, List<int>> downLoadStage = new Dictionary<int, List<int>>(UnityUtility.IntComparer);

	// 大容量データの読み込み
	enum LoadLargeDataState
	{
		None,				// なし
		Gimmick_FItem_Units,// ギミックと移動成功アイテムと全ユニット
		TransformUnits,		// 覚醒済みユニット
		Skill,				// ユニットスキル
	}

	/** 初期化処理 */
	public override void Initialize()
	{
		// Resets the model and the fetch step so the next DownLoadData starts with the server
		// request.
		base.Initialize();

		this.gameModel = null;
		this.weather_id = 0;
		this.loadLargeDataState = LoadLargeDataState.None;
		this.largeUnitsId.Clear();
	}

	/// モデルデータのダウンロード
	public override void DownLoadData(Action<SceneResult, WWW_ERROR_CODE> m, bool retry)
	{
		// A null callback keeps the stored one; the internal restarts below pass null so that the
		// caller's callback survives.
		if (m != null)
		{
			this.didDownload = m;
		}

		WWWManager manager = WWWManager.Instance;
		// Makes Complete route batch results to DidDownloadData.
		this.wwwType = WWW_TYPE.ModelData;

		// A retry re-runs what the manager already holds instead of building a new request,
		// whatever step was in progress.
		if (retry)
		{
			manager.Retry(this);
			return;
		}

		// No model yet, so the first request is chosen from the mode flags. Res variants are used
		// when IsReBreak is set, and MP fortress or dungeon requests carry the map path id.
		if (this.gameModel == null)
		{
		if (GamePlayManager.IsBattle)
		{
			if (GamePlayManager.Instance.IsReBreak)
			{
				manager.SetOperation(WWWManager.GetOperation<WWWBattleFightResOperation>(this, this).Build());
			}
			else
			{
				int bet = MenuManager.Instance.VsTicketBet;
				manager.SetOperation(WWWManager.GetOperation<WWWBattleFightOperation>(this, this).Build(bet));
			}
		}
		else if (GamePlayManager.IsGVM)
		{
			if (GamePlayManager.Instance.IsReBreak)
			{
				manager.SetOperation(WWWManager.GetOperation<WWWBattleGvmResOperation>(this, this).Build());
			}
			else
			{
				manager.SetOperation(WWWManager.GetOperation<WWWBattleGvmOperation>(this, this).Build());
			}
		}
		else
		{
			if (GamePlayManager.Instance.IsReBreak)
			{
				if (GamePlayManager.Instance.IsMpMode)
				{
					if (GamePlayManager.Instance.IsFortress)
					{
						manager.SetOperation(WWWManager.GetOperation<WWWMpBreakFortressResOperation>(this, this).Build());
					}
					else
					{
						manager.SetOperation(WWWManager.GetOperation<WWWMpBreakDungeonResOperation>(this, this).Build());
					}
				}
				else
				{
					manager.SetOperation(WWWManager.GetOperation<WWWBreakDungeonResOperation>(this, this).Build());
				}
			}
			else
			{
				if (GamePlayManager.Instance.IsMpMode)
				{
					if (GamePlayManager.Instance.IsFortress)
					{
						manager.SetOperation(WWWManager.GetOperation<WWWMpBreakFortressOperation>(this, this).Build(GameManager.Instance.MapPathId));
					}
					else
					{
						manager.SetOperation(WWWManager.GetOperation<WWWMpBreakDungeonOperation>(this, this).Build(GameManager.Instance.MapPathId));
					}
				}
				else
				{
					manager.SetOperation(WWWManager.GetOperation<WWWBreakDungeonOperation>(this, this).Build());
				}
			}
		}
		manager.StartOperations(this);
		}
		else
		{
			#region 必要なユニットのデータを設定
			// First master step: collect the ids of all enemies on the current floor.
			if (this.loadLargeDataState == LoadLargeDataState.Gimmick_FItem_Units)
			{
				//-----------------------------------------------------------------------------------------
				// チェックしているidリストのクリア
				this.vtCheckUnitsId.Clear();
				this.largeUnitsId.Clear();

				if (GamePlayManager.IsDungeon)
				{
					BreakDungeonModel model = (BreakDungeonModel)this.gameModel;

					// Each enemy id is listed once, and vtCheckUnitsId gets the same ids for the
					// awakened-form check. For example, areas with units 10, 12 and 10, 14 give
					// [10, 12, 14].
					for (int areaindex = 0; areaindex < model.dungeon.GetFloor(GamePlayManager.Instance.FloorId).areas.Length; areaindex++)
					{
						AreaMasterModel area = model.dungeon.GetFloor(GamePlayManager.Instance.FloorId).areas[areaindex];

						for (int index = 0; index < area.units.Length; index++)
						{
							EnemyModel enemyUnit = area.units[index];

							if (!this.largeUnitsId.Contains(enemyUnit.id))
							{
								this.largeUnitsId.Add(enemyUnit.id);
								this.vtCheckUnitsId.Add(enemyUnit.id);
							}
						}
					}

					// Hydra添加
					if (GamePlayManager.Instance.IsFortress && model.boss != null && model.boss.mid > 0 && !this.largeUnitsId.Contains(model.boss.mid) )
					{
						// The fortress boss is fetched with the enemies but is not checked for an
						// awakened form.
						this.largeUnitsId.Add(model.boss.mid);
					}
				}

				if (GamePlayManager.IsGVM)
				{
					// The GVM monster likewise goes only into largeUnitsId.
					BattleGvmModel model = (BattleGvmModel)this.gameModel;
					if (!this.largeUnitsId.Contains(model.gMonster.id))
					{
						this.largeUnitsId.Add(model.gMonster.id);
					}
				}

				//-----------------------------------------------------------------------------------------
				if (0 < this.largeUnitsId.Count)
				{
					// MasterManager queues whatever operations it needs on the manager; an empty
					// list is passed as null.
					MasterManager.Instance.SetGameMasterOperation(this.largeUnitsId, GamePlayManager.IsGVM, this);
				}
				else
				{
					MasterManager.Instance.SetGameMasterOperation(null, GamePlayManager.IsGVM, this);
				}
				//-----------------------------------------------------------------------------------------
				if (0 < manager.Count)
				{
					manager.StartOperations(this);
				}
				else
				{
					this.loadLargeDataState = LoadLargeDataState.TransformUnits;
					this.DownLoadData(null, false);
				}
			}
			else if (this.loadLargeDataState == LoadLargeDataState.TransformUnits)
			{
				// 覚醒ユニットナンバーのみの取得オペレーション
				if (this.vtCheckUnitsId != null)
				{
					// Walks backwards so RemoveAt does not shift unvisited entries. An id whose
					// master has a positive nuid that is not yet listed is replaced by that nuid,
					// which is also added to largeUnitsId; any other id is removed. For example,
					// [10, 12], where unit 12 has nuid 112 and unit 10 has none, ends as [112].
					for (int i = this.vtCheckUnitsId.Count - 1; i >= 0; i--)
					{
						UnitMasterModel unitModel = MasterManager.Instance.GetUnit(this.vtCheckUnitsId[i]);
						if (unitModel != null && 0 < unitModel.nuid && !this.largeUnitsId.Contains(unitModel.nuid))
						{
							this.vtCheckUnitsId[i] = unitModel.nuid;
							this.largeUnitsId.Add(unitModel.nuid);
						}
						else
						{
							this.vtCheckUnitsId.RemoveAt(i);
						}
					}
				}
				//-----------------------------------------------------------------------------------------
				if (0 < this.vtCheckUnitsId.Count)
				{
					// Only the awakened ids found above are fetched.
					MasterManager.Instance.SetLargeUnitMasterOperation(this.vtCheckUnitsId, GamePlayManager.IsGVM, this);
				}
				else
				{
					MasterManager.Instance.SetLargeUnitMasterOperation(null, GamePlayManager.IsGVM, this);
				}
				//-----------------------------------------------------------------------------------------
				if (0 < manager.Count)
				{
					manager.StartOperations(this);
				}
				else
				{
					this.loadLargeDataState = LoadLargeDataState.Skill;
					this.DownLoadData(null, false);
				}
			}
			else if (this.loadLargeDataState == LoadLargeDataState.Skill)
			{
				// スキル情報を取得するオペレーション
				this.vtCheckUnitsId.Clear();
				// Skill data is requested for all collected ids, base and awakened.
				if (0 < this.largeUnitsId.Count)
				{
					MasterManager.Instance.UpdateLargeSkillData(this.largeUnitsId, this);
				}
				//-----------------------------------------------------------------------------------------
				if (0 < manager.Count)
				{
					manager.StartOperations(this);
				}
				else
				{
					// With nothing queued the load ends here; otherwise DidDownloadData calls
					// FinishDataDownload once the Skill batch completes.
					this.FinishDataDownload();
				}
			}
			#endregion
		}
	}

	//ダウンロード完了後のマスタ等の登録
	private void FinishDataDownload ()
	{
		// Stores the server model on GamePlayManager for the active mode, picks the MP weather and
		// reports success to the caller.
		this.largeUnitsId.Clear();

		try
		{
		if (GamePlayManager.IsDungeon)
		{
			GamePlayManager.Instance.BreakModel = (BreakDungeonModel)this.gameModel;
			this.weather_id = 0;

			// Only MP dungeons take the weather from the model; single-player dungeons keep 0.
			if (GamePlayManager.Instance.IsMpMode)
			{
				this.weather_id = ((BreakDungeonModel)this.gameModel).weather;
				MpWeatherMasterModel weatherData = MasterManager.Instance.GetMpWeatherModel(weather_id);
				if (weatherData != null && weatherData.group_id == 0)
				{
					weather_id = 0;  // 通常天気は AssetBundle データが無い。
				}
			}
		}

		if (GamePlayManager.IsGVM)
		{
			GamePlayManager.Instance.GvmModel = (BattleGvmModel)this.gameModel;
		}

		if (GamePlayManager.IsBattle)
		{
			GamePlayManager.Instance.BattleModel = (BattleFightModel)this.gameModel;
		}

		// Resetting the step and the model lets a later DownLoadData start over with a new server
		// request.
		this.loadLargeDataState = LoadLargeDataState.None;
		this.gameModel = null;

		didDownload(SceneResult.Success, WWW_ERROR_CODE.Normal);
		}
		catch (UnitModelException)
		{
			// A UnitModelException raised while the model is assigned is reported as
			// MemoryCheatException once the dialog has closed.
			DialogManager.Instance.Hide(() =>
			{
				didDownload(SceneResult.Failed, WWW_ERROR_CODE.MemoryCheatException);
			});
		}
		catch (Exception e)
		{
			// Any other failure is logged with its stack trace and reported as SaveFileDamaged.
			SaveManager.Instance.SaveErrorLog (TAG, "WWWSuccess Exception:" + e.ToString () + "\nStackTrace: " + e.StackTrace, WWW_ERROR_CODE.SystemException);
			DialogManager.Instance.Hide (() => {
				didDownload (SceneResult.Failed, WWW_ERROR_CODE.SaveFileDamaged);
			});
		}
	}
	//-----------------------------------------------------------------------------------------------------

	/// アセットバンドルのダウンロードのセットアップ
	public override int SetUpDownLoadAssetBundle()
	{
		// Drops leftover operations so that the count taken at the end covers only what this
		// method queues.
		WWWManager.Instance.Clear();

		UnitFactory unitFactory = UnitFactory.Instance;
		downLoadTable.Clear();
		downLoadSeTable.Clear();
		downLoadIntruderCutInTable.Clear();
		downLoads.Clear();

		// Queues the downloads for one unit model. Uncached units are fetched once per AssetId,
		// but every non-null model is added to downLoads for CreateScene. A null model, such as an
		// absent intruder, is skipped.
		Action<GameUnitModel, bool> dl = (model, isIntruder) => {
			if (model == null)
			{
				return;
			}

			if(!unitFactory.CachedKey(model.Id))
			{
				if(!downLoadTable.ContainsKey(model.AssetId))
				{
					unitFactory.AssetBundleDownload(model.Id, GameUtility.AssetBundleType.Unit, this, this.AssetBundleDownloadCallBack, false);
					downLoadTable.Add(model.AssetId, true);
				}
			}
			this.downLoads.Add(model);

			// Pawn awards also need the award unit's bundle, again once per asset id and only when
			// it is not cached.
			if (model.AType == AwardType.Pawn)
			{
				if (0 < model.Award && !unitFactory.CachedKey(model.Award))
				{
					UnitMasterModel awardModel = MasterManager.Instance.GetUnit(model.Award);
					if (awardModel != null)
					{
						if(!downLoadTable.ContainsKey(awardModel.AssetId))
						{
							unitFactory.AssetBundleDownload(model.Award, GameUtility.AssetBundleType.Unit, this, this.AssetBundleDownloadCallBack, false);
							downLoadTable.Add(awardModel.AssetId, true);
						}
					}
				}
			}

			// The cut-in SE bundle is queued once per Cin.
			if (model.HasCutIn && !downLoadSeTable.ContainsKey(model.Cin))
			{
				SeDownload(model.Cin);
				this.downLoadSeTable.Add(model.Cin, true);
			}

			// For an intruder of category Col011, that category's intruder bundle is queued once.
			if (isIntruder)
			{
				if (model.Category == GameUtility.CategoryId.Col011)
				{
					if(!downLoadIntruderCutInTable.ContainsKey(model.Category))
					{
						unitFactory.AssetBundleDownload((int)model.Category, GameUtility.AssetBundleType.Intruder, this, this.AssetBundleDownloadCallBack, false);
						downLoadIntruderCutInTable.Add(model.Category, true);
					}
				}
			}
		};

		// Walks player units, each area's enemies, the units that follow deaths, both sides'
		// awakened units and the intruder, so every model that can appear in the scene is covered.
		List<GameUnitModel> units = GamePlayManager.Instance.Player.Units(0, true);
		if (units != null)
		{
			for (int i = 0; i < units.Count; ++i)
			{
				dl(units[i], false);
			}
		}
		int areaNum = GamePlayManager.Instance.AreaNum;
		for (int areaCnt = 0; areaCnt < areaNum; ++areaCnt)
		{
			List<GameUnitModel> enemy = GamePlayManager.Instance.Enemy.Units(areaCnt, true);
			if (enemy != null)
			{
				for (int i = 0; i < enemy.Count; ++i)
				{
					GameUnitModel model = enemy[i];
					dl(model, false);
				}
			}
		}
		foreach(GameUnitModel model in GamePlayManager.Instance.Enemy.DeadNextUnits.Values)
		{
			dl(model, false);
		}

		foreach(GameUnitModel model in GamePlayManager.Instance.Player.AwakenUnits.Values)
		{
			dl(model, false);
		}
		foreach(GameUnitModel model in GamePlayManager.Instance.Enemy.AwakenUnits.Values)
		{
			dl(model, false);
		}

		GameUnitModel intruderModel = GamePlayManager.Instance.Enemy.Intruder;
		dl(intruderModel, true);

		// The de-dup tables matter only within the walk above.
		downLoadTable.Clear();
		downLoadSeTable.Clear();
		this.downLoadIntruderCutInTable.Clear();

		this.downLoadStage.Clear();
		this.stageAnimPfb.Clear();
		this.stageForeAnimPfb.Clear();
		// Battle and GVM use the model's stage if it has one, else a fixed default stage with a
		// single bundle.
		if (GamePlayManager.IsBattle)
		{
			BattleFightModel model = GamePlayManager.Instance.BattleModel;
			if (model.HasStageId)
			{
				this.SetupStageDownload(model.AssetBundleCount, model.StageId, model.StageIdDigits);
			}
			else
			{
				this.SetupStageDownload(1, GameUtility.BattleStageId, UnityUtility.GetDigitLength(GameUtility.BattleStageId));
			}
		}
		else if (GamePlayManager.IsGVM)
		{
			BattleGvmModel model = GamePlayManager.Instance.GvmModel;
			if (model.HasStageId)
			{
				this.SetupStageDownload(model.AssetBundleCount, model.StageId, model.StageIdDigits);
			}
			else
			{
				this.SetupStageDownload(1, GameUtility.GVMStageId, UnityUtility.GetDigitLength(GameUtility.GVMStageId));
			}
		}
		else
		{		
			DungeonMasterModel dungeon = GamePlayManager.Instance.DungeonModel;

			//バブル攻略の場合、エリア数5でステージを3つしか持っていない為stageId.ADを重複ダウンロードしてしまう問題を修正。
			this.dung_area_stage_dic.Clear();
			// The dungeon's own stage is added first; area stages with positive ids follow, each
			// once.
			this.dung_area_stage_dic.Add(dungeon.sId, (StageModel)dungeon);

			FloorMasterModel floor = GamePlayManager.Instance.FloorModel;
			for (int i = 0; i < floor.areas.Length; i++)
			{
				AreaMasterModel area = floor.areas[i];
				if (area.sId > 0) {
					if(!this.dung_area_stage_dic.ContainsKey(area.sId)){
						this.dung_area_stage_dic.Add(area.sId, (StageModel)area);
					}
				}
			}
			//エリア数が一つで、ダウンロードステージ数が2以上で、利用するステージがダンジョン基本の場合のみココにくる。
			//ダンジョン基本がバブル仕様で使われているのはダミーステージなので省く。
			if(floor.areas.Length == 1 && this.dung_area_stage_dic.Count > 1 && this.dung_area_stage_dic.ContainsKey (dungeon.sId)){
				this.dung_area_stage_dic.Remove(dungeon.sId);
			}
			foreach(StageModel stage in this.dung_area_stage_dic.Values)
			{
				this.SetupStageDownload(stage.AssetBundleCount, stage.StageId, stage.StageIdDigits);
			}
		}
		// Queues one operation per bundle key gathered above.
		this.StageDownload();

		// MP adds the weather background and icon bundles when a weather is set, and always adds
		// the stamp icons.
		if (GamePlayManager.Instance.IsMpMode)
		{
			if (weather_id != 0)
			{
				this.WeatherBgDownload (weather_id);
				this.WeatherIconDownload();
			}
			this.MpStampDownload();
		}

		// サウンドデータの登録
		this.load_ab_reserve_bgms.Clear();
		// Battle and GVM load the model's first BGM or a default; dungeons load each distinct
		// positive bgm and bgm2 over all areas.
		if ( GamePlayManager.IsBattle ) {
			BattleFightModel model = GamePlayManager.Instance.BattleModel;
			if (model.HasBgm(0))
			{
				load_ab_reserve_bgms.Add(model.GetBgm(0));
			}
			else
			{
				load_ab_reserve_bgms.Add(GameUtility.BATTLE_MUSIC_ID);
			}
		} else if ( GamePlayManager.IsGVM ) {
			BattleGvmModel model = GamePlayManager.Instance.GvmModel;
			if (model.HasBgm(0))
			{
				load_ab_reserve_bgms.Add(model.GetBgm(0));
			}
			else
			{
				load_ab_reserve_bgms.Add(GameUtility.GVM_MUSIC_ID);
			}
		} else {
			FloorMasterModel floor = GamePlayManager.Instance.FloorModel;

			this.bgm_add_checker_list.Clear();
			for (int i = 0; i < floor.areas.Length; i++)
			{
				AreaMasterModel area = floor.areas[i];
				if (area.bgm > 0 && !this.bgm_add_checker_list.Contains(area.bgm) )
				{
					load_ab_reserve_bgms.Add(area.bgm);
					this.bgm_add_checker_list.Add(area.bgm);
				}
				if ( area.bgm2 > 0 && !this.bgm_add_checker_list.Contains(area.bgm2) )
				{
					load_ab_reserve_bgms.Add(area.bgm2);
					this.bgm_add_checker_list.Add(area.bgm2);
				}
			}
		}
		// Sound id 95 is appended in every mode.
		load_ab_reserve_bgms.Add(95);

		// サウンドデータのロード(コルーチンなので最後に一気にここで行う）
		SoundManager.Instance.LoadAssetBundle(load_ab_reserve_bgms, this, this.AssetBundleDownloadCallBack, true);

		// Taken after every queue call, the sound loads included, so each finished bundle counts
		// down from this total.
		this.countingSemaphore = WWWManager.Instance.Count;

		return WWWManager.Instance.AssetBundleCount;
	}

	/// アセットバンドルのダウンロード
	public override void DownLoadAssetBundle(Action<WWW_RESULT, WWW_ERROR_CODE> m)
	{
		this.didDownloadAssetBundle = m;
		// Switches Complete to DidDownloadAssetBundle. It must follow SetUpDownLoadAssetBundle,
		// which queues the operations and sets the counter; with nothing queued, success is
		// reported at once.
		this.wwwType = WWW_TYPE.AssetBundleData;
		this.loadLargeDataState = LoadLargeDataState.None;

		if (0 < this.countingSemaphore)
		{
			WWWManager.Instance.StartOperations(this);
		}
		else
		{
			this.didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
		}
	}

	/** ステージアセットバンドルのセットアップ */
	private void SetupStageDownload(int _assetBundleCount, int _stageId, int nDigits)
	{
		// Maps a stage to the key of the bundle holding it. With 2 bundles, an even id falls back
		// to the odd id before it; with more, the id rounds down to a multiple of the count. Then
		// count*1000 (up to 4 digits) or count*100000 is added. For example, count 2 and stage 6
		// give 5+2000=2005, count 3 and stage 7 give 6+3000=3006, and count 1 and stage 7 give
		// 1007.
		int wkStageId = _stageId;

		if (_assetBundleCount == 2)
		{
			if (_stageId % 2 == 0)
			{
				wkStageId = _stageId - 1;
			}
		}
		else if (2 < _assetBundleCount)
		{
			int surplus = _stageId % _assetBundleCount;
			if (surplus != 0)
			{
				wkStageId = _stageId - surplus;
			}
		}

		//特殊ステージ対策・・・・・。どうしよシ..。
		if(nDigits <= 4){
			wkStageId += _assetBundleCount * 1000;
		}else{
			wkStageId += _assetBundleCount * 100000;
		}

		// Stages sharing a key go into one list without duplicates, so their shared bundle is
		// downloaded once.
		if (this.downLoadStage.ContainsKey(wkStageId))
		{
			List<int> wkStageIdList = this.downLoadStage[wkStageId];
			for (int i = 0; i < wkStageIdList.Count; ++i)
			{
				if (wkStageIdList[i] == _stageId)
				{
					return;
				}
			}
			this.downLoadStage[wkStageId].Add(_stageId);
		}
		else
		{
			List<int> wkStageIdList = new List<int>();
			wkStageIdList.Add(_stageId);
			this.downLoadStage.Add(wkStageId, wkStageIdList);
		}
	}

	/** ステージアセットバンドルのダウンロード */
	private void StageDownload()
	{
		if (this.downLoadStage.Count == 0)
		{
			return;
		}

		WWWManager manager = WWWManager.Instance;

		foreach (int key in this.downLoadStage.Keys)
		{
			// One operation per key. Each stage id of the group is assigned to the operation's Id;
			// AssetBundleLoad later reads the operation's Ids to find the stage assets.
			WWWAssetBundleOperation operation = WWWManager.GetOperation<WWWAssetBundleOperation>(this, this);
			List<int> wkStageIdList = this.downLoadStage[key];
			foreach (int stageId in wkStageIdList)
			{
				operation.Id = stageId;
			}

			//バージョンをAssetBundleバージョンに
			int version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Stage, key);

			// The bundle is requested under the key, with the master's asset-bundle version for
			// that key.
			operation.Initialize(key, GameUtility.AssetBundleType.Stage, version,
				this.AssetBundleDownloadCallBack);
			manager.SetOperation(operation);
		}
	}

	/** SEアセットバンドルのダウンロード */
	private void SeDownload(int seId)
	{
		//バージョンをAssetBundleバージョンに
		int version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Se, seId);

		WWWManager manager = WWWManager.Instance;
		// Queues one SE bundle at its master version; AssetBundleLoad finds the clip by the id.
		WWWAssetBundleOperation operation = WWWManager.GetOperation<WWWAssetBundleOperation>(this, this);
		operation.Id = seId;
		operation.Initialize(seId, GameUtility.AssetBundleType.Se, version,
			this.AssetBundleDownloadCallBack);
		manager.SetOperation(operation);
	}
	/** 天候アセットバンドルのダウンロード */
	private void WeatherBgDownload(int weatherId )
	{
		//バージョンをAssetBundleバージョンに
		int version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpWeather, weatherId);
		// Skips the download when the weather background set at this version is already cached.
		if ( !MpFactory.Instance.CachedWeatherBgSet(weatherId,version) )
			MpFactory.Instance.AssetBundleWeatherSetDownload( weatherId, this, this.AssetBundleDownloadCallBack);
	}

	/** 天候アイコンアセットバンドルのダウンロード */
	private void WeatherIconDownload()
	{
		MpFactory.Instance.AssetBundleWeatherIconDownload( 1,this, this.AssetBundleDownloadCallBack);
	}

	private void MpStampDownload()
	{
		MpFactory.Instance.AssetBundleStampIconDownload(this, this.AssetBundleDownloadCallBack);
	}
	/** ダウンロードカウントが制御用のデリゲート引数用メソッド */
	private void AssetBundleDownloadCallBack(int id, GameUtility.AssetBundleType type)
	{
		// Used as the callback for the bundles queued here and also run on failure or cancel; its
		// arguments are ignored.
		--this.countingSemaphore;
	}

	//--------------------------------------------------------------------------
	/// シーンの作成
	public override void CreateScene()
	{
		// Marks the floor broken for dungeons, runs the base setup, hands the loaded stage prefabs
		// and SE clips to GameFactory, and builds caches for each collected unit model before
		// clearing the list.
		System.Action createSceneAction = ()=>{
			if (GamePlayManager.IsDungeon)
			{
			    UserManager.Instance.BreakFloor(GamePlayManager.Instance.DungeonId, GamePlayManager.Instance.FloorId);
			}
			base.CreateScene();

	        // factoryの初期化
	        GameFactory.Instance.Build(this.stageSpritePfb, this.stageAnimPfb, this.stageForeAnimPfb, this.stageWarningAnimPfb, this.stageZanTurnPfb, this.stageTurnWarningPfb, this.stageGameStartAnimPfb, this.stageGameClearAnimPfb, this.stageGameClearLightAnimPfb, this.stageUnitChangePfb, this.stageGimmickPfb);

	        foreach (int key in this.seDic.Keys)
	        {
	            GameFactory.Instance.SetSe(key, this.seDic[key]);
	        }

			foreach (GameUnitModel model in this.downLoads)
			{
				UnitFactory.Instance.CreateUnitAnimCache(model.Id, 1);
				GameFactory.Instance.CreateUnitBaseCache(model.Stand, model.Size, 1);
			}

			this.downLoads.Clear();
		};

		// MP scenes connect first; createSceneAction runs only after the connection or one of its
		// callbacks resolves.
		if ( GamePlayManager.Instance.IsMpMode ) {
			GamePlayManager.Instance.SetMpBattleStartTime();

			// MP 回線開始フラグをセットする
			MpManager.Instance.ConnectStatus = 0;

			int selfNo = WWWManager.Instance.Uid;
			
			// 自分自身のメッセージをクリアする
			if ( MpManager.Instance.Me != null && !MpManager.Instance.Me.NoStampToSend ) {
				// Records the pending stamp with its last time as already shown, then removes any
				// stamp still showing for this user.
				var ms = MpManager.Instance.Me.StampToSend;
				MpRtUserStampStructModel model;
				model = new MpRtUserStampStructModel();
				model.id = selfNo;
				model.time = ms.lastTimeString;
				MenuManager.Instance.SetStampShown(selfNo, model, true);
			}
			MenuManager.Instance.RemoveShowingStamp(selfNo);

			// Errors needing a return to title or co-op top leave the room, show the MP error and
			// then request MpRecoverData. wwwType is switched so that Complete routes the result
			// to DidSuccessMpRecoverData, which chooses title or menu from the flag set here.
			Action<WWW_ERROR_CODE> ErrorHandling = (WWW_ERROR_CODE errorCode) => {
				if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode)) {
					DialogManager.Instance.Hide (() => {
						MpManager.Instance.LeaveRoom (false);
						DialogManager.Instance.ShowMpErrorDialog (errorCode, () => {
							this.wwwType = WWW_TYPE.MpRecoverData;
							isReturnToTitleAfterMpRecoverData = WWWManager.isMpNeedReturnToTitle(errorCode);
							this.downLoads.Clear ();
							WWWManager manager = WWWManager.Instance;
							manager.SetOperation (WWWManager.GetOperation<WWWMpRecoverDataOperation> (this, this));
							manager.StartOperations (this);
						}, false);
					});
				} else if (WWWManager.IsMpAlreadyDefeated(errorCode) || errorCode == WWW_ERROR_CODE.MpDungeonAlreadyBreaking) {
					// Already-defeated or already-breaking dungeons take the same recovery path,
					// but they always go to the menu and clear the last selected dungeon.
					DialogManager.Instance.Hide (() => {
						DialogManager.Instance.Hide (() => {
							DialogManager.Instance.ShowMpErrorDialog (errorCode, () => {
								this.wwwType = WWW_TYPE.MpRecoverData;
								isReturnToTitleAfterMpRecoverData = false;
								GameManager.Instance.LastSelectedDungId = 0;
								this.downLoads.Clear ();
								WWWManager manager = WWWManager.Instance;
								manager.SetOperation (WWWManager.GetOperation<WWWMpRecoverDataOperation> (this, this));
								manager.StartOperations (this);
							}, false);
						});
					});
				} else {
					// Any other error still builds the scene.
					createSceneAction ();
				}
			};

			// Errors reported while the connection is open go through the same handler.
			MpManager.Instance.Callback.OnNeedBackToTitle = (WWWOperation op) => {
				ErrorHandling(op.ErrorCode);
			};

			MpManager.Instance.StartConnect(true, (WWWOperation error) => {
				
				// After a successful connect both callbacks are cleared. Newly added members are
				// copied out, the shared list is cleared, and their details are fetched before the
				// scene is built.
				MpManager.Instance.Callback.OnKicked = null;
				MpManager.Instance.Callback.OnNeedBackToTitle = null;
				if (!UnityUtility.IsNullOrEmpty(MpManager.Instance.AddedUidList))
				{
					List<int> newUserList = new List<int>(MpManager.Instance.AddedUidList);
					MpManager.Instance.AddedUidList.Clear();
					MpConnectManager.Instance.DoGetMemberDetail(newUserList, true, null, null, null, createSceneAction);
				}
				else
				{
					createSceneAction();
				}
				
			}, ErrorHandling, () => {
				// This callback also clears both callbacks and builds the scene.
				MpManager.Instance.Callback.OnKicked = null;
				MpManager.Instance.Callback.OnNeedBackToTitle = null;
				createSceneAction();
			}, null);
		} else {
			createSceneAction();
		}
	}

	/// シーンの解放
	public override void DestroyContents(Action m)
	{
		// Drops the prefab and clip references taken from the stage and SE bundles.
		this.stageWarningAnimPfb = null;
		this.stageZanTurnPfb = null;
        this.stageTurnWarningPfb = null;
		this.stageGameStartAnimPfb = null;
		this.stageGameClearAnimPfb = null;
        this.stageGameClearLightAnimPfb = null;
		this.stageUnitChangePfb = null;
		this.stageGimmickPfb = null;
		this.stageSpritePfb.Clear();
		this.stageAnimPfb.Clear();
		this.stageForeAnimPfb.Clear();
		this.seDic.Clear();
		this.weatherBgPrefab = null;

		if (this.contents != null)
		{
			UnityEngine.Object.Destroy(this.contents);
			this.contents = null;
		}

		// A BP fever overlay, or otherwise an overkill overlay, is shown while the loading dialog
		// is paused. Base teardown, and so the callback m, runs only after the overlay finishes
		// and play resumes.
		if (GamePlayManager.Instance.HasBpFeverStarted() && GameManager.Instance.IsBpFever) {
			SceneManager.Instance.PauseLoadingDialog(
				(Action toPlay) => {
					GameObject prefab = GameFactory.Instance.CreateBpFever();
					OverlayManager.Instance.ShowOverlayImmediately (prefab, () => {
						toPlay();
						base.DestroyContents(m);
					});
				});
		} else if (GamePlayManager.Instance.HasOverKill) {
			SceneManager.Instance.PauseLoadingDialog (
				(Action toPlay) => {
					GameObject prefab = GameFactory.Instance.CreateOverKill ();
					OverlayManager.Instance.ShowOverlayImmediately (prefab, () => {
						toPlay ();
						base.DestroyContents (m);
					});
				});
		} else {
			// Without an overlay, MP state is reset, and time counting restarts when the
			// connection was still marked as started.
			if (GamePlayManager.Instance.IsMpMode)
			{
				MpManager.Instance.ResetGameInfo();
				if (MpManager.Instance.ConnectStatus != 0)
				{
					MpManager.Instance.ConnectStatus = 0;
					MpManager.Instance.RestartTimeCounts(false);
				}
			}
			base.DestroyContents(m);
		}
	}

	/// WWW処理成功時のフラグ
	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		try
		{						
			// Clears the error flag, then dispatches on the concrete operation type. Model
			// responses store gameModel, apply their costs and return early; asset bundles and
			// other types are handled after the try.
			this.wwwError = false;
			Type opType = op.GetType();

			if (GamePlayManager.IsBattle)
			{
				if (opType == typeof(WWWBattleFightOperation) || opType == typeof(WWWBattleFightResOperation))
				{
					BattleFightModel model = op.GetVals<BattleFightModel> ();
					this.gameModel = model;

					//ここで消費してしまうと、成功するまで売買出来なくてイヤや～ん
					if ( opType == typeof(WWWBattleFightOperation) && MenuManager.Instance.VsTicketBet != GameUtility.BetStoneTicketNum)
						UserManager.Instance.ConsumeVsTicket (MenuManager.Instance.VsTicketBet);
					
					if(whenEnd != null)
						whenEnd ();
					return;
				}
			}
			else if (GamePlayManager.IsGVM)
			{
				// GVM responses consume AP. The recovery time is saved only for the non-Res
				// request, and AP is then updated from the model's recovery time.
				if (opType == typeof(WWWBattleGvmOperation) || opType == typeof(WWWBattleGvmResOperation))
				{
					BattleGvmModel model = op.GetVals<BattleGvmModel>();
					this.gameModel = model;
					if ( opType == typeof(WWWBattleGvmOperation) )
						GuildManager.Instance.SaveApRecoverTime ();

					GuildManager.Instance.ConsumeApPur (GamePlayManager.Instance.GvmConsumeAp);
					GuildManager.Instance.UpdateAp (model.apRecTime);

					if(whenEnd != null)
						whenEnd ();
					return;
				}
			}
			else
			{
				if (opType == typeof(WWWBreakDungeonOperation) || opType == typeof(WWWBreakDungeonResOperation)
					|| opType == typeof(WWWMpBreakDungeonOperation) || opType == typeof(WWWMpBreakDungeonResOperation)
					|| opType == typeof(WWWMpBreakFortressOperation) || opType == typeof(WWWMpBreakFortressResOperation))
				{
					BreakDungeonModel model = op.GetVals<BreakDungeonModel>();
					this.gameModel = model;

					// Dungeon responses consume stamina and record cleared missions, each stamped
					// with the manager's current time.
					UserManager.Instance.ConsumeStamina (model.sta, model.staRecTime);

					if (model.misClear != null)
					{
						UserAchievedMisModel[] achieved = new UserAchievedMisModel[model.misClear.Length];
						for (int i = 0; i < achieved.Length; ++i)
						{
							achieved[i] = new UserAchievedMisModel(model.misClear[i], GameUtility.ParseDate(WWWManager.Instance.Now));
						}
						UserManager.Instance.AchieveMission(achieved);
					}

					//チュートリアル
					if (GameManager.Instance.IsPlayTutorial)
					{
						GameManager.Instance.FinishTutorial(GameUtility.TutorialStateNew.BreakDungeon);
					}

					if(whenEnd != null)
						whenEnd ();
					return;
				}
				else if (opType == typeof(WWWMpRecoverDataOperation) )
				{
					// A finished recovery request deletes the resume data.
					SaveManager.Instance.DeleteResume();
					if(whenEnd != null)
						whenEnd ();
					return;
				}
			}
		}
		catch (Exception e)
		{
			//WWWエラーをキャッチしてみる
			SaveManager.Instance.SaveErrorLog(TAG, "WWWSuccess Exception:" + e.ToString() + "\nStackTrace: " + e.StackTrace, WWW_ERROR_CODE.SystemException);
			// Exceptions are logged and flagged so that DidDownloadData fails the load; whenEnd is
			// still called so the manager keeps going.
			wwwError = true;
			if(whenEnd != null)
				whenEnd ();
		}

		// Operations that did not return above arrive here; a bundle is unpacked before the
		// operation's own callback and whenEnd run.
		if (op.GetType() == typeof(WWWAssetBundleOperation))
		{
			WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
			AssetBundle asset = op.GetVals<AssetBundle>();

			this.AssetBundleLoad(asset, assetOp, (id, type) =>
				{
					if (assetOp.CallBack != null)
					{
						assetOp.CallBack(id, type);
					}
					if(whenEnd != null)
						whenEnd ();
				}
			);
		}
		else
		{
			// Any other type is logged and flagged as an error.
			string opName = (op == null) ? "null" : op.GetType().Name;
			SaveManager.Instance.SaveErrorLog(TAG, "WWWSuccess Error!! op:" + opName, WWW_ERROR_CODE.SystemException);
			wwwError = true;
			if(whenEnd != null)
				whenEnd ();
		}
	}

	/// ロードしてくるアセットバンドルを生成するメソッド
	private void AssetBundleLoad(AssetBundle asset, WWWAssetBundleOperation assetOp, AssetBundleLoadCallBack callBack)
	{
		// Queues async loads for the assets named after each stage id of the operation. The helper
		// runs the whole group, then unloads the bundle and calls callBack once with the first id.
		List<int> ids = assetOp.Ids;

		// Reuses one helper component on this object.
		AssetLoadHelper helper = this.gameObject.GetComponent<AssetLoadHelper>();
		if (helper == null)
		{
			helper = AssetLoadHelper.Create(this.gameObject);
		}

		AssetLoadHelper.AssetLoadOperaion operation = helper.GetLoadOperation(() =>
		{
			// Unload(false) releases the bundle but keeps the assets already loaded from it.
			asset.Unload(false);

			if (callBack != null)
			{
				// Stage is passed as the type for every bundle, SE bundles included.
				callBack(ids[0], GameUtility.AssetBundleType.Stage);
			}
		});

		for (int i = 0; i < ids.Count; ++i)
		{
			int id = ids[i];

			//スプライト
			string sName = string.Format("st{0:D3}_s", id);
			// Names pad the id to three digits for stage assets and four for SE; for example, id 7
			// gives st007_s and se0007.
			string aName = string.Format("st{0:D3}_a", id);
			string faName = string.Format("st{0:D3}_fa", id);
			string wName = string.Format("st{0:D3}_w", id);
			string ztName = string.Format("st{0:D3}_zt", id);
            string twName = string.Format("st{0:D3}_tw", id);
            string glsName = string.Format("st{0:D3}_gs", id);
			string gclName = string.Format("st{0:D3}_gc", id);
            string gcllName = string.Format("st{0:D3}_gcl", id);
			string weName = string.Format("st{0:D3}_uc", id);
			string fgName = string.Format("st{0:D3}_fg", id);
			string seName = string.Format("se{0:D4}", id);

			// Only assets the bundle contains are loaded, so a bundle can supply any subset of
			// these names.
			if (asset.Contains(sName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(sName);
				operation.AddOperation(request, () =>
				{
					GameObject obj = request.asset as GameObject;

					if (obj == null)
					{
						SaveManager.Instance.SaveAssetError(true);
						SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + id, WWW_ERROR_CODE.AssetBundleNoPrefabs);
					}
					else
					{
						// The first sprite collection loaded for an id is kept; a null prefab is
						// logged as an asset error and skipped.
						if (!this.stageSpritePfb.ContainsKey(id))
						{
							this.stageSpritePfb.Add(id, obj.GetComponent<tk2dSpriteCollectionData>());
						}
					}
				});
			}

			if (asset.Contains(aName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(aName);
				operation.AddOperation(request, () =>
				{
					GameObject obj = request.asset as GameObject;

					if (obj == null)
					{
						SaveManager.Instance.SaveAssetError(true);
						SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + id, WWW_ERROR_CODE.AssetBundleNoPrefabs);
					}
					else
					{
						if (!this.stageAnimPfb.ContainsKey(id))
						{
							this.stageAnimPfb.Add(id, obj);
						}
					}
				});
			}
			if (asset.Contains(faName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(faName);
				operation.AddOperation(request, () =>
				{
					GameObject obj = request.asset as GameObject;

					if (obj == null)
					{
						SaveManager.Instance.SaveAssetError(true);
						SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + faName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
					}
					else
					{
						if (!this.stageForeAnimPfb.ContainsKey(id))
						{
							this.stageForeAnimPfb.Add(id, obj);
						}
					}
				});
			}
			if (asset.Contains(wName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(wName);
				operation.AddOperation(request, () =>
				{
					// Single prefabs are not keyed by id, so when one bundle holds several ids, a
					// later load overwrites an earlier one.
					this.stageWarningAnimPfb = request.asset as GameObject;
				});
			}
			if (asset.Contains(ztName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(ztName);
				operation.AddOperation(request, () =>
				{
					this.stageZanTurnPfb = request.asset as GameObject;
				});
			}
            if (asset.Contains(twName))
            {
                AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(twName);
                operation.AddOperation(request, () =>
                {
                    this.stageTurnWarningPfb = request.asset as GameObject;
                });
            }
			if (asset.Contains(fgName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(fgName);
				operation.AddOperation(request, () =>
				{
					this.stageGimmickPfb = request.asset as GameObject;
				});
			}
			if (asset.Contains(glsName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(glsName);
				operation.AddOperation(request, () =>
				{
					this.stageGameStartAnimPfb = request.asset as GameObject;
				});
			}
			if (asset.Contains(gclName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(gclName);
				operation.AddOperation(request, () =>
				{
					this.stageGameClearAnimPfb = request.asset as GameObject;
				});
			}

            if (asset.Contains(gcllName))
            {
                AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(gcllName);
                operation.AddOperation(request, () =>
                {
                    this.stageGameClearLightAnimPfb = request.asset as GameObject;
                });
            }

			if (asset.Contains(weName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(weName);
				operation.AddOperation(request, () =>
				{
					this.stageUnitChangePfb = request.asset as GameObject;
				});
			}

			//サウンド
			if (asset.Contains(seName))
			{
				AssetBundleRequest request = asset.LoadAssetAsync<AudioClip>(seName);
				operation.AddOperation(request, () =>
				{
					AudioClip sound = request.asset as AudioClip;
					// Unlike the prefabs, a later clip for the same id replaces the earlier one.
					if (!this.seDic.ContainsKey(id))
					{
						this.seDic.Add(id, sound);
					}
					else
					{
						this.seDic[id] = sound;
					}
				});
			}
		}
	}

	/// WWW処理中断時のフラグ
	public void WWWCancel(WWWOperation op)
	{
		// Cancelled bundles still run their callback, so countingSemaphore counts down.
		if (op.GetType() == typeof(WWWAssetBundleOperation))
		{
			WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
			assetOp.CallBack(assetOp.AssetId, assetOp.Type);
		}
	}

	/// WWW処理失敗時のフラグ
	public void WWWFailed(WWWOperation op)
	{
		// Failed bundles also run their callback, so countingSemaphore counts down.
		if (op.GetType() == typeof(WWWAssetBundleOperation))
		{
			WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
			assetOp.CallBack(assetOp.AssetId, assetOp.Type);
		}
	}

	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// Picks the handler by wwwType's numeric value, so this array's order has to stay aligned
		// with the WWW_TYPE values assigned to wwwType in this class.
		Action<WWW_RESULT,WWW_ERROR_CODE>[] ops = new Action<WWW_RESULT,WWW_ERROR_CODE>[]{
			this.DidDownloadData,
			this.DidDownloadAssetBundle,
			this.DidSuccessMpRecoverData,
		};

		Action<WWW_RESULT,WWW_ERROR_CODE> m = ops[(int)this.wwwType];
		if (m != null) m(rCode, errorCode);
	}

	private void DidSuccessMpRecoverData(WWW_RESULT res, WWW_ERROR_CODE errorCode)
	{
		if (res == WWW_RESULT.Success)
		{
			// On success, the resume data is deleted and the map UI flagged. The player then goes
			// to title or home, depending on the flag set by the MP error handler, which is reset
			// first.
			DialogManager.Instance.Hide(() => {
				GameManager.Instance.needBackToMapUI = true;
				SaveManager.Instance.DeleteResume();

				if (isReturnToTitleAfterMpRecoverData)
				{
					isReturnToTitleAfterMpRecoverData = false;
					SceneManager.Instance.GoToTitle(null);
				}
				else
				{
					SceneManager.Instance.GoToMenu(GameUtility.TabType.Home, null);
				}
			});
		}
		else
		{
			DialogManager.Instance.Hide(() => {
				// On failure, the recovery request is retried from the dialog.
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () => {

					WWWManager.Instance.Retry(this);

				}, false);
			});
		}
	}
	/// モデルデータのダウンロード成功時のフラグ
	private void DidDownloadData(WWW_RESULT res, WWW_ERROR_CODE errorCode)
	{
		// An exception in WWWSuccess overrides the result: queued work is dropped and the load
		// fails as SaveFileDamaged.
		if (this.wwwError)
		{
			wwwError = false;
			// 何かしらのエラー
			WWWManager.Instance.Clear();
			DialogManager.Instance.Hide(() => {
				this.didDownload(SceneResult.Failed, WWW_ERROR_CODE.SaveFileDamaged);
			});
		}
		else if (res == WWW_RESULT.Success)
		{
			// Success moves to the next fetch step and calls DownLoadData again; the first
			// success, with state None, is the server model response.
			if (this.loadLargeDataState == LoadLargeDataState.None)
			{
				this.loadLargeDataState = LoadLargeDataState.Gimmick_FItem_Units;
				this.DownLoadData(null, false);
			}
			else if (this.loadLargeDataState == LoadLargeDataState.Gimmick_FItem_Units)
			{	// データのダウンロード処理追加
				this.loadLargeDataState = LoadLargeDataState.TransformUnits;
				this.DownLoadData(null, false);
			}
			else if (this.loadLargeDataState == LoadLargeDataState.TransformUnits)
			{	// データのダウンロード処理追加
				this.loadLargeDataState = LoadLargeDataState.TransformUnits;
				this.DownLoadData(null, false);
			}
			else if (this.loadLargeDataState == LoadLargeDataState.Skill)
			{
				// The Skill batch has finished, so the model is handed over.
				this.FinishDataDownload();
			}
		}
		else
		{
			// 大容量のデータ読み込み中の通信エラー
			if (this.loadLargeDataState != LoadLargeDataState.None)
			{
				// A failure during a master step offers a retry, which reports Retry to the caller
				// instead of retrying in place.
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () => {
						this.didDownload(SceneResult.Retry, errorCode);
					}, false);
				});
				return;
			}

			else if (errorCode == WWW_ERROR_CODE.DungeonInUserLvUnder)
			{
				// Too low a user level fails with the queue cleared and no message dialog.
				WWWManager.Instance.Clear();
				DialogManager.Instance.Hide(() => {
					this.didDownload(SceneResult.Failed, errorCode);
				});
				return;
			}
			else if (errorCode == WWW_ERROR_CODE.FailedDungeonExpired)
			{
				// Expired, unmet-condition and failed-break dungeons show a message before
				// reporting Failed with the code.
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowWWWDialog(StringUtility.FAILED_DUNGEON_TITLE, StringUtility.FAILED_DUNGEON_EXPIRED_MESSAGE, StringUtility.OK, () => {
						didDownload(SceneResult.Failed, errorCode);
					}, false, errorCode);
				});
			}
			else if (errorCode == WWW_ERROR_CODE.FailedDungeonCondition)
			{
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowWWWDialog(StringUtility.FAILED_DUNGEON_TITLE, StringUtility.FAILED_DUNGEON_CONDITION_MESSAGE, StringUtility.OK, () => {
						didDownload(SceneResult.Failed, errorCode);
					}, false, errorCode);
				});
			}
			else if (errorCode == WWW_ERROR_CODE.FailedBreakDungeon)
			{
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowWWWDialog(StringUtility.FAILED_DUNGEON_TITLE, StringUtility.FAILED_BREAK_DUNGEON_MESSAGE, StringUtility.OK, () => {
						didDownload(SceneResult.Failed, errorCode);
					}, false, errorCode);
				});
			}
			else if (errorCode == WWW_ERROR_CODE.GvmGuildOut)
			{
				// GVM errors show their message but pass Normal as the dialog's code.
				DialogManager.Instance.Hide (() => {
					DialogManager.Instance.ShowWWWDialog (StringUtility.GVM_BATTLE_TITLE, StringUtility.GVM_GUILD_OUT, StringUtility.OK, () => {
						didDownload (SceneResult.Failed, errorCode);
					}, false, WWW_ERROR_CODE.Normal);
				});
			}
			else if (errorCode == WWW_ERROR_CODE.GvmBossUpdate || errorCode == WWW_ERROR_CODE.GvmUpdated || errorCode == WWW_ERROR_CODE.GvmFriendConfirmFailed)
			{
				DialogManager.Instance.Hide (() => {
					DialogManager.Instance.ShowWWWDialog (StringUtility.GVM_BATTLE_TITLE, StringUtility.GVM_BOSS_UPDATE, StringUtility.OK, () => {
						didDownload (SceneResult.Failed, errorCode);
					}, false, WWW_ERROR_CODE.Normal);
				});
			}
			else if (errorCode == WWW_ERROR_CODE.GvmOutOfTerm)
			{
				DialogManager.Instance.Hide (() => {
					DialogManager.Instance.ShowWWWDialog (StringUtility.GVM_BATTLE_TITLE, StringUtility.GVM_TERM_EMPTY, StringUtility.OK, () => {
						didDownload (SceneResult.Failed, errorCode);
					}, false, WWW_ERROR_CODE.Normal);
				});
			}
			else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
			{
				// Back-to-title codes leave the MP room before failing.
				DialogManager.Instance.Hide (() => {
					MpManager.Instance.LeaveRoom (false);
					didDownload (SceneResult.Failed, errorCode);
				});
			}

			else if (WWWManager.IsMpAlreadyDefeated(errorCode) || errorCode == WWW_ERROR_CODE.MpDungeonAlreadyBreaking)
			{
				DialogManager.Instance.Hide (() => {
					didDownload (SceneResult.Failed, errorCode);
				});
			}
			else
			{
				// Other codes offer a retry, which is reported as Retry.
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () => {
						didDownload(SceneResult.Retry, errorCode);
					}, false);
				});
			}
		}
	}

	/// アセットバンドルのダウンロード成功時のフラグ
	private void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
	{
		if (res == WWW_RESULT.Success)
		{
			this.didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
		}
		else
		{
			// Failure drops the unit list so that CreateScene builds no caches from this attempt.
			this.downLoads.Clear();
			this.didDownloadAssetBundle(res, errorCode);
		}
	}
}
