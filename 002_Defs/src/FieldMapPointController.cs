/*
 * Drives one point on the cooperative field map: it configures the sprites for the node type,
 * tracks whether the point is open, and manages secret visibility, avatars standing on it and the
 * line linking it to its parent. Setup runs first and ends by calling OnUpdate, and later OnUpdate
 * calls apply server point state such as clears, opened chests, unlocked keys and messages.
 * Opening goes through the private Open, reached from the start node, OnUpdate, OpenPortal,
 * CancelOpenProcess or the end of the OpenProcess line animation. Boss graphics arrive separately
 * through OnAssetLoaded, which draws the boss as a silhouette until the point opens. Update polls
 * in-progress missions once a second to toggle the mission badge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ext;

/// <summary>
/// マップのポイント各種(ボス、空、宝箱、鍵、ポータル)を管理するクラス
/// </summary>
public class FieldMapPointController : UIScrollCellController
{
	/// <summary>
	/// Base depth of every avatar slot; each slot then shifts by its own y so avatars that overlap
	/// are layered in a consistent order.
	/// </summary>
	private static readonly float AvatarPosZ = -1.0f;

	/// <summary>ボスのシルエット色</summary>
	private static readonly Color BossSilhouetteColor = (Color)new Color32(50, 27, 4, 255);

	/// <summary>アバターの立ち位置</summary>
	private static readonly Vector3[] AvatarPoses = new Vector3[] {
		new Vector3(0, -63,   AvatarPosZ - 63   * 0.0001f),
		new Vector3(-64, -36, AvatarPosZ - 36   * 0.0001f),
		new Vector3(62, -30,  AvatarPosZ - 30   * 0.0001f),
		new Vector3(-36, -60, AvatarPosZ - 60   * 0.0001f),
		new Vector3(37, -46,  AvatarPosZ - 46   * 0.0001f),
		new Vector3(4, -96,   AvatarPosZ - 96   * 0.0001f),
		new Vector3(-94, -31, AvatarPosZ - 31   * 0.0001f),
		new Vector3(-77, -58, AvatarPosZ - 58   * 0.0001f),
		new Vector3(-52, -87, AvatarPosZ - 87   * 0.0001f),
		new Vector3(-30, -113,AvatarPosZ - 113  * 0.0001f),
		new Vector3(30, -112, AvatarPosZ - 112  * 0.0001f),
		new Vector3(52, -88,  AvatarPosZ - 88   * 0.0001f),
		new Vector3(77, -59,  AvatarPosZ - 59   * 0.0001f),
		new Vector3(94, -32,  AvatarPosZ - 32   * 0.0001f),
		new Vector3(-115, -49,AvatarPosZ - 49   * 0.0001f),

		new Vector3(-96, -79, AvatarPosZ - 79   * 0.0001f),
		new Vector3(-73, -111,AvatarPosZ - 111  * 0.0001f),
		new Vector3(73, -110, AvatarPosZ - 110  * 0.0001f),
		new Vector3(96, -78,  AvatarPosZ - 78   * 0.0001f),
		new Vector3(115, -48, AvatarPosZ - 48   * 0.0001f),
		new Vector3(-6, -127, AvatarPosZ - 127  * 0.0001f),
		new Vector3(-52, -130,AvatarPosZ - 130  * 0.0001f),
		new Vector3(52, -129, AvatarPosZ - 129  * 0.0001f),
		new Vector3(123, -97, AvatarPosZ - 97   * 0.0001f),
		new Vector3(124, -95, AvatarPosZ - 95   * 0.0001f),
	};

	/// <summary>
	/// Seconds the route line takes to grow from zero to full length in OpenProcess.
	/// </summary>
	private static readonly float LineOpenTime = 1.3f;
	/// <summary>開いているかどうか？</summary>
	private bool movable;
	/// <summary>モデルデータコンテナ</summary>
	private FmNode node;
	/// <summary>ボスのアセットのロードが必要かどうか？</summary>
	private bool needsAssetLoad;
	/// <summary>ボスのアセットID</summary>
	private int assetId;
	/// <summary>ボスモデルが大きい場合はtrue</summary>
	private bool isLargeBoss = false;
	/// <summary>ただのボスかボス的なオブジェに置いてあるユニット</summary>
	private GameObject unitAnimObj;
	/// <summary>ポイント解放終了時に呼ばれるイベントリスナです</summary>
	private System.Action onOpenCompleted;
	/// <summary>解放演出キャンセルリクエストがきているかどうか？</summary>
	private bool requestCancelOpenProcess;
	/// <summary>解放演出中なのか？</summary>
	private bool openProcessing;
	/// <summary>ポイントを解放しているかどうか</summary>
	private bool opened;
	/// <summary>シークレットポイントかどうか？</summary>
	private bool isSecret = false;
	/// <summary>シークレットの条件タイプ</summary>
	private int secretType = 0;
	/// <summary>
	/// Meaning depends on secretType: for weather (1) prm0 is the weather group and prm1 the
	/// strength; for time (2) the pairs 0-1, 2-3 and 4-5 are start and end times packed as HHMMSS.
	/// </summary>
	private int secretPrm0 = 0;
	private int secretPrm1 = 0;
	private int secretPrm2 = 0;
	private int secretPrm3 = 0;
	private int secretPrm4 = 0;
	private int secretPrm5 = 0;
	/// <summary>シークレットポイントを表示できるかどうか？</summary>
	private bool revealable = false;
	/// <summary>
	/// Stays -1 until Setup resolves it from the node index.
	/// </summary>
	private int mapPathId = -1;

	/// <summary>戦闘エフェクト表示中のアバター数</summary>
	private int battleAvatarCount = 0;

	/// <summary>
	/// Scene references wired in the inspector; Setup and Open switch them on or off by node type.
	/// </summary>
	[SerializeField] private tk2dSprite baseSprite;
	[SerializeField] private tk2dSprite missionSprite;
	[SerializeField] private GameObject bossObj;
	[SerializeField] private tk2dSprite bossShadow;
	[SerializeField] private tk2dSprite bossBalloon;
	[SerializeField] private GameObject bossAnchor;
    [SerializeField] private tk2dSprite bossMissionSprite;
	[SerializeField] private MapFlagController mapFlag;
	[SerializeField] private GameObject portalObj;
	[SerializeField] private FieldMapQmarkController question;
	[SerializeField] private tk2dSprite tboxSprite;
	[SerializeField] private CoopAttrEffectController attrEff;
	[SerializeField] private tk2dTiledSprite lineSprite;
	/// <summary>拠点メッセージ表示を管理しているコンテナ</summary>
	[SerializeField] private CoopMessageListController messageList;
	/// <summary>戦闘中画像</summary>
	[SerializeField] private GameObject inBattleObj;
	/// <summary>情報表示画像</summary>
	[SerializeField] private GameObject infoObj;
	/// <summary>ボスのシルエット化に使われるシェーダー</summary>
	[SerializeField] private Shader colorShader;
	/// <summary>歯車設置の演出音</summary>
	[SerializeField] private AudioClip routeOpenSe;
	/// <summary>拠点メッセージ取得時の演出音</summary>
	[SerializeField] private AudioClip messageRecvSe;

	/// <summary>
	/// Size class reported by GetNodeSize.
	/// </summary>
	public enum NodeSize
	{
		Small = 0,
		Medium = 1,
		Large = 2,
	}

	/// <summary>
	/// In-progress missions for the point's dungeon; only Boss and Empty points fill this.
	/// </summary>
	private List<MissionMasterModel> missions;
	/// <summary>
	/// 0 disables mission polling; Setup sets -1 so the first UpdateMission runs at once, and each
	/// run after that resets it to 1 second.
	/// </summary>
	private float missionUpdateTimer = 0.0f;

	/// <summary>モデルデータコンテナにアクセスする</summary>
	public FmNode Node
	{
		get
		{
			return node;
		}
	}

	/// <summary>開いているかどうか</summary>
	public bool Movable
	{
		get
		{
			return movable;
		}
	}

	/// <summary>シークレットポイントかどうか</summary>
	public bool IsSecret
	{
		get
		{
			return isSecret;
		}
	}

	/// <summary>シークレットポイントを表示できるかどうか</summary>
	public bool Revealable
	{
		get
		{
			return revealable;
		}
	}

	/// <summary>常設ポイント、もしくはシークレットならrevealableを返す</summary>
	public bool Appearable
	{
		get
		{
			return !isSecret || Revealable;
		}
	}

	/// <summary>アセットID情報を取得します</summary>
	public int AssetId
	{
		get
		{
			return assetId;
		}
	}

	/// <summary>ボスアセットのロードが必要かどうか</summary>
	public bool NeedsAssetLoad
	{
		get
		{
			return needsAssetLoad;
		}
	}

	/// <summary>
	/// Server-side id for this node, used for MenuManager and MpManager lookups.
	/// </summary>
	public int MapPathId
	{
		get
		{
			return mapPathId;
		}
	}

	/// <summary>ポイントの距離</summary>
	private int distance = -1;
	/// <summary>
	/// Worked out once by MpUtility and cached, with -1 marking that it is not computed yet.
	/// </summary>
	public int Distance
	{
		get
		{
			if (distance == -1) 
			{
				distance = MpUtility.GetDistance(node);
			}
			return distance;
		}
	}

	/// <summary>解放演出中なのかどうか</summary>
	public bool OpenProcessing
	{
		get
		{
			return openProcessing;
		}
	}

	/// <summary>ポイントを解放しているかどうか</summary>
	public bool Opened
	{
		get
		{
			return opened;
		}
	}

	/// <summary>戦闘画像を表示しているかどうか</summary>
	public bool InBattle
	{
		get
		{
			return inBattleObj.activeSelf;
		}
		set
		{
			inBattleObj.SetActive(value);
		}
	}

	/// <summary>表示中アバター数</summary>
	public int AvatarCount
	{
		// Counts only avatars holding a slot; avatars stacked at the default spot when every slot
		// is taken add nothing here.
		get
		{
			return avatarPoses.Count;
		}
	}

	/// <summary>立っているアバターの立ち位置管理</summary>
	private HashSet<int> avatarPoses = new HashSet<int>();

	/// <summary>
	/// Taken in Awake; it swaps the boss material to the silhouette and restores it when the point
	/// opens.
	/// </summary>
	private MaterialChanger materialChanger;

	///<summary>初期化:ポイント表記のセットアップ</summary>
	public void Setup(FmNode node_, MpRtMapPointModel mapPoint, MpWeatherRotationModel weather, UIDragViewController dragView)
	{
		// node must be set before anything below, since the path id, the name and every branch
		// read it.
		node = node_;
		mapPathId = MpManager.Instance.GetMapPathId(node.m_index);
		name = node.m_index.ToString();  // 座標ではなくノードId
		FmNodeInfo baseInfo = node.m_info;
		switch (baseInfo.m_eType)
		{
		case FmNodeInfo.eNodeType.None:
		default:
			GameUtility.FatalError(
				"FieldMapPointController",
				"m_eType error:" + baseInfo.m_eType
			);
			baseSprite.gameObject.SetActive(false);
			break;
		// Boss points choose the 2x2 or 1x1 layout from the boss asset; bossObj and the asset load
		// are requested only while the boss has not been completed.
		case FmNodeInfo.eNodeType.Boss:
			FmMapData.NodeBoss bossData = MpUtility.GetNodeBase<FmMapData.NodeBoss>(node);
			isSecret = bossData.m_secret;
			int bossAssetId = MpUtility.GetBossAssetId(mapPathId);
			isLargeBoss = UnitUtility.IsLargeUnit(bossAssetId);
			attrEff.gameObject.SetActive(true);
			if (isLargeBoss)
			{
				// 2x2
				baseSprite.SetSprite("map_ms03");
				attrEff.Setup(baseInfo, 1.2f);
				inBattleObj.transform.SetLocalPositionY(286.0f); // 丸影と属性の間くらいに設置する
				bossAnchor.transform.SetLocalPositionY(150.0f);
			}
			else
			{
				// 1x1
				baseSprite.SetSprite("map_ms02");
				attrEff.Setup(baseInfo, 1.0f);
				bossShadow.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				bossBalloon.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				inBattleObj.transform.SetLocalPositionY(213.0f); // 丸影と属性の間くらいに設置する
			}
			// When the boss is already completed assetId stays 0 and needsAssetLoad false, so no
			// boss model is ever built for this point.
			if (mapPoint==null || !(mapPoint.BossCompleted))
			{
				bossObj.SetActive(true);
				assetId = bossAssetId;
				needsAssetLoad = true;
			}

			// At this stage movable is still false, so SetRevealing hides the secret point
			// whatever its condition says; it shows only once Open runs as well.
			if (isSecret)
			{
				secretType = bossData.m_vtype;
				secretPrm0 = bossData.m_vprm0;
				secretPrm1 = bossData.m_vprm1;
				secretPrm2 = bossData.m_vprm2;
				secretPrm3 = bossData.m_vprm3;
				secretPrm4 = bossData.m_vprm4;
				secretPrm5 = bossData.m_vprm5;
				// Either condition can reveal, but each helper returns false unless secretType
				// matches it, so in practice only one of them takes effect.
				revealable = (IsWeatherRevealable(weather) | IsTimeRevealable(
					WWWManager.Instance.Now)
				);
				SetRevealing(movable, Revealable);
			}

			missions = UserManager.Instance.GetCoopMissionInProgressOfDungeon( bossData.m_dung_id );
			if( missions != null && 0 < missions.Count )
			{
				missionUpdateTimer = -1.0f;
				UpdateMission();
			}
			SetupPointInfo(dragView);
			break;
		// Empty points show the question mark unless they are secret or the start node; Open or
		// ClearBoss hides it later.
		case FmNodeInfo.eNodeType.Empty:
			FmMapData.NodeEmpty emptyData = MpUtility.GetNodeBase<FmMapData.NodeEmpty>(node);
			isSecret = emptyData.m_secret;
			baseSprite.SetSprite("map_ms01");
			attrEff.gameObject.SetActive(true);
			attrEff.Setup(baseInfo, 0.7f);
			inBattleObj.transform.SetLocalPositionY(56.0f); // 丸影と属性の間くらいに設置する
			if (isSecret)
			{
				secretType = emptyData.m_vtype;
				secretPrm0 = emptyData.m_vprm0;
				secretPrm1 = emptyData.m_vprm1;
				secretPrm2 = emptyData.m_vprm2;
				secretPrm3 = emptyData.m_vprm3;
				secretPrm4 = emptyData.m_vprm4;
				secretPrm5 = emptyData.m_vprm5;
				revealable = (IsWeatherRevealable(weather) | IsTimeRevealable(
					WWWManager.Instance.Now)
				);
				SetRevealing(movable, Revealable);
				question.gameObject.SetActive(false);
			}
			else if (MpUtility.IsStartNode(node))
			{
				question.gameObject.SetActive(false);
			}
			else
			{
				question.gameObject.SetActive(true);
			}

			missions = UserManager.Instance.GetCoopMissionInProgressOfDungeon( emptyData.m_dung_id );
			if( missions != null && 0 < missions.Count )
			{
				missionUpdateTimer = -1.0f;
				UpdateMission();
			}
			SetupPointInfo(dragView);
			break;
		// A chest starts gray; Open turns it white and OnUpdate swaps in the open sprite once the
		// server flags it.
		case FmNodeInfo.eNodeType.TreasureBox:
			baseSprite.SetSprite("map_ms03");
			tboxSprite.gameObject.SetActive(true);
			tboxSprite.color = Color.gray;
			break;
		case FmNodeInfo.eNodeType.Key:
			baseSprite.SetSprite("map_lock01");
			break;
		case FmNodeInfo.eNodeType.Portal:
			baseSprite.SetSprite("map_ms01");
			question.gameObject.SetActive(true);
			attrEff.gameObject.SetActive(true);  // 属性アイコン
			attrEff.Setup(baseInfo, 0.7f);       // 属性アイコンの初期化
			SetupPointInfo(dragView);
			break;
		}

		// isFirst keeps messages already on the point from playing the receive sound while the map
		// is being built.
		OnUpdate(mapPoint, true);

		// The start node has no parent to open it, so it is opened here with no line drawn.
		if (node.m_core.m_startNodeIdx == node.m_index)
		{
			// 最初は動かせるようにしておく
			Open(null, false);
		}
	}

	private void SetupPointInfo(UIDragViewController dragView)
	{
		var pointInfo = infoObj.GetComponent<FieldMapPointInfoController>();
		if (pointInfo != null) {
			pointInfo.Setup(dragView);
		}
	}

	/// <summary>
	/// Only Empty is Small; every other type depends on isLargeBoss, which only Boss points set, so
	/// chests, keys and portals report Medium.
	/// </summary>
	public FieldMapPointController.NodeSize GetNodeSize()
	{
		// サイズ区分を提供します
		if (node.m_info.m_eType == FmNodeInfo.eNodeType.Empty)
		{
			return NodeSize.Small;
		}
		else
		{
			return ( isLargeBoss
				? NodeSize.Large
				: NodeSize.Medium
			);
		}
	}

	/// <summary>ポイント表記の更新</summary>
	public void OnUpdate(MpRtMapPointModel mapPoint, bool isFirst = false)
	{
		if (mapPoint == null)
		{
			return;
		}

		switch (node.m_info.m_eType)
		{
		case FmNodeInfo.eNodeType.None:
			break;
		case FmNodeInfo.eNodeType.Boss:
			if (mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.BossCleared)) 
			{
				// The flag being active marks that ClearBoss already ran, so repeated snapshots do
				// not set it up again.
				if (!mapFlag.gameObject.activeSelf)
				{
					ClearBoss(mapPoint.unlocked_by);
				}
			}
			if (mapPoint.BossCompleted)
			{
				bossObj.SetActive(false);
				UpdateInBattleIcon();
			}
			break;
		case FmNodeInfo.eNodeType.Empty:
			if (mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.BossCleared))
			{
				if (!mapFlag.gameObject.activeSelf)
				{
					ClearBoss(mapPoint.unlocked_by);
				}
			}
			break;
		case FmNodeInfo.eNodeType.TreasureBox:
			if (!opened)
			{
				if (mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.TreasureOpened))
				{
					opened = true;
					tboxSprite.SetSprite("map_tbox02");
					tboxSprite.color = Color.white;
				}
			}
			break;
		case FmNodeInfo.eNodeType.Key:
			if (!opened)
			{
				if (mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.KeyUnlocked))
				{
					opened = true;
					baseSprite.SetSprite("map_lock02");
				}
			}
			break;
		case FmNodeInfo.eNodeType.Portal:
			break;
		}

		// A closed point with a parent opens at once, skipping the animation, when the server
		// marks it Opened and the parent's snapshot exists.
		if (!movable && 0 <= node.m_parent)
		{
			FmNode parentNode   = node.m_core.GetNode( node.m_parent );
			int    parentPathId = MpManager.Instance.GetMapPathId( parentNode.m_index );
			MpRtMapPointModel parentPoint = MenuManager.Instance.GetRtMapPoint( parentPathId );
			if( parentPoint != null && parentNode != null )
			{
				if( mapPoint.IsStatusFlagged( Defs.Coop.PointStatusFlag.Opened ))
				{
					Open( parentNode, true );
				}
			}
		}

		bool hasNewMessage = messageList.Setup(mapPoint.messages);
		if (hasNewMessage && !isFirst)
		{
			requestPlayMessageRecvSe = true;
		}
    }

	/// <summary>
	/// Static, so it is shared by every point: however many points get new messages in one frame,
	/// the first LateUpdate to run plays the sound once and clears the request.
	/// </summary>
	private static bool requestPlayMessageRecvSe = false;
	private void LateUpdate()
	{
		if (requestPlayMessageRecvSe)
		{
			requestPlayMessageRecvSe = false;
			SoundManager.Instance.PlayOneShot(messageRecvSe);
		}
	}

	/// <summary>シークレットが天候条件の場合に、天候が変わったら呼ばれる</summary>
	public void OnUpdateWeather(MpWeatherRotationModel weather)
	{
		if (!isSecret)
		{
			return;
		}
		if (secretType != 1)
		{
			return;
		}

		revealable = IsWeatherRevealable(weather);
		SetRevealing(movable, Revealable);
	}

	/// <summary>シークレットが時間条件の場合に、時間が変わったら呼ばれる</summary>
	public void OnUpdateTime(System.DateTime now)
	{
		if (!isSecret)
		{
			return;
		}
		if (secretType != 2)
		{
			return;
		}

		// Skipped during the open animation so the reveal state is not switched part way through
		// it.
		if (openProcessing)
		{
			// 解放演出中は復帰処理を行わない
			return;
		}

		revealable = IsTimeRevealable(now);
		SetRevealing(movable, Revealable);
	}

	/// <summary>情報ウィンドウを表示する</summary>
	public void OpenInfo()
	{
		infoObj.SetActive(true);
	}

	/// <summary>ボスが倒されたときに呼ばれるメソッド</summary>
	public void ClearBoss(int unlockedBy)
	{
		mapFlag.gameObject.SetActive(true);
		mapFlag.Setup(unlockedBy);
		question.StartHide();
	}

	/// <summary>ポータルを解放するときに呼ばれるメソッド</summary>
	public void OpenPortal()
	{
		// Only the destination end of a warp opens here, linked to its parent node.
		if (!MpUtility.IsWarpDestination(node))
		{
			return;
		}

		FmNode parentNode = node.m_core.GetNode(node.m_parent);
		Open(parentNode, false);
	}

	/// <summary>マップ上のフラグ画像の更新</summary>
	public void RefreshFlag()
	{
		if (mapFlag.gameObject.activeSelf)
		{
			mapFlag.Refresh();
		}
	}

	/// <summary>ボス画像の作成</summary>
	public void OnAssetLoaded(int aid)
	{
		if (aid != assetId || unitAnimObj != null)
		{
			return;
		}

		float scale = isLargeBoss ? Defs.Coop.UnitAnimScale2x2 : Defs.Coop.UnitAnimScale1x1;
		unitAnimObj = UnitFactory.Instance.CreateUnitAnimByAssetId(assetId, true, bossAnchor, scale);
		if (unitAnimObj == null)
			return;
		needsAssetLoad = false;

		var anim = unitAnimObj.GetComponent<AnimationController>();
		anim.Flip = false;

		// A boss on a closed point is drawn as a silhouette through SetBossSilhouetteColor; Open
		// restores the material.
		if (!Movable)
		{
			materialChanger.Setup(
				unitAnimObj.GetComponent<Renderer>(),
				SetBossSilhouetteColor
			);
		}
	}

	/// <summary>アバターがポイントの上に立っていることを設定して、演出を行うメソッド</summary>
	public bool StayAvatar(FieldMapAvatarController avatar)
	{
		FieldMapPointController oldPoint = avatar.StayPoint; 

		bool waitBattle = false;
		if (oldPoint != null)
		{
			if (oldPoint == this)
			{
				// 現在立っているポイントをクリックしたとき
				avatar.transform.localPosition = GetAvatarPos(avatar.StayPointPos);
				// アニメを変えず現在地状態のまま抜ける
				return false;
			}
			else
			{
				// 前のポイントから削除
				oldPoint.LeaveAvatar(avatar);
				// Battle state travels with the avatar: the old point's battle count goes down
				// here and this point's goes up at the end.
				waitBattle = avatar.InBattle;
				if (waitBattle)
				{
					oldPoint.DecreaseBattleAvatar();
				}
				avatar.LeaveStayPoint();
			}
		}

		avatar.StayPoint = this;

		// アバターの立ち位置のセットアップ
		// ポイントの立ち位置として想定されているAvatarPosesの全要素が使用されている場合は
		// アバターをデフォルトの立ち位置に配置し、重ねる
		if (avatarPoses.Count < AvatarPoses.Length)
		{
			// Candidates are capped at 5 free slots, and int Random.Range excludes its upper
			// bound, so with 25 free slots the pick is 0, 1, 2 or 3, taken as the nth free slot in
			// array order.
			int avatarPoseEmptyCount = Mathf.Min(AvatarPoses.Length - avatarPoses.Count, 5);
			int randomRange = UnityEngine.Random.Range(0, avatarPoseEmptyCount - 1); // 空いている場所の中からランダムに選ぶ
			int emptyPoseCount = 0;
			for (int i=0; i<AvatarPoses.Length; ++i)
			{
				if (!avatarPoses.Contains(i))
				{
					if (randomRange == emptyPoseCount)
					{
						avatarPoses.Add(i);
						avatar.StayPointPos = i;
						// アバター位置を反映させる
						avatar.transform.parent = transform;
						avatar.transform.localPosition = GetAvatarPos(avatar.StayPointPos);
						break;
					}
					emptyPoseCount++;
				}
			}
		}
		else
		{
			// With every slot taken the avatar gets -1, which GetAvatarPos draws at slot 0, and
			// LeaveAvatar's removal of -1 then changes nothing.
			avatar.StayPointPos = -1;
			avatar.transform.parent = transform;
			avatar.transform.localPosition = GetAvatarPos(avatar.StayPointPos);
		}

		if (waitBattle)
		{
			IncreaseBattleAvatar();
		}

		return true;
	}

	/// <summary>アバターを削除</summary>
	public void LeaveAvatar(FieldMapAvatarController avatar)
	{
		avatarPoses.Remove(avatar.StayPointPos);
	}

	/// <summary>戦闘中アバター数を更新して、戦闘中画像の表示判定を更新する</summary>
	public void IncreaseBattleAvatar()
	{
		battleAvatarCount++;
		UpdateInBattleIcon();
	}

	/// <summary>戦闘中アバター数を更新して、戦闘中画像の表示判定を更新する</summary>
	public void DecreaseBattleAvatar()
	{
		battleAvatarCount--;
		UpdateInBattleIcon();
	}

	/// <summary>ポイント解放演出の開始</summary>
	public void StartOpenProcess(System.Action onOpenCompleted_ = null)
	{
		// Restarting by name stops any animation still running, so only one runs at a time.
		StopCoroutine("OpenProcess");
		onOpenCompleted = onOpenCompleted_;
		StartCoroutine("OpenProcess");
	}

	/// <summary>ポイント解放演出の強制終了</summary>
	public void CancelOpenProcess()
	{
		// The flag stops the coroutine at its next resume, and Open draws the full line right away
		// since DrawLine sets the full width.
		requestCancelOpenProcess = true;
		FmNode parentNode = node.m_core.GetNode(node.m_parent);
		Open(parentNode, false);
		onOpenCompleted = null;
		openProcessing = false;
	}

	/// <summary>ポイント解放演出</summary>
	public IEnumerator OpenProcess()
	{
		FmNode parentNode = node.m_core.GetNode(node.m_parent);
		if (parentNode == null)
		{
			yield break;
		}

		float counter = 0.0f;
		openProcessing = true;
		requestCancelOpenProcess = false;
		lineSprite.gameObject.SetActive(true);

		float openTime = LineOpenTime;
		float lineLength = node.m_core.BLK_W;
		// Equal x means the parent is straight above or below; any other case is treated as
		// horizontal.
		bool isVertical = (parentNode.DOT_C_X == node.DOT_C_X); // 縦置きかどうか
		if (isVertical)
		{// 縦置き
			if (parentNode.DOT_C_Y < node.DOT_C_Y)
			{
				lineSprite.transform.localRotation = Quaternion.Euler(0, 0, 90);
			}
			else
			{
				lineSprite.transform.localRotation = Quaternion.Euler(0, 0, 270);
			}
			lineSprite.transform.SetLocalPositionY(parentNode.DOT_C_Y - node.DOT_C_Y);
		}
		else
		{// 横置き
			if (parentNode.DOT_C_X < node.DOT_C_X)
			{
			}
			else
			{
				lineSprite.transform.localRotation = Quaternion.Euler(0, 0, 180);
			}
			lineSprite.transform.SetLocalPositionX(parentNode.DOT_C_X - node.DOT_C_X);
		}

		var dim = lineSprite.dimensions;

		SoundManager.Instance.PlayOneShot(routeOpenSe);
		while (counter < openTime)
		{
			// Width rises linearly; at 0.65 s of 1.3 s it is half of BLK_W.
			dim.x = Mathf.Lerp(0.0f, lineLength, counter / openTime);
			lineSprite.dimensions = dim;
			// The route sound is played again whenever no sound effect is playing, so it keeps
			// going for the whole animation.
			if (!SoundManager.Instance.IsSePlaying)
			{
				SoundManager.Instance.PlayOneShot(routeOpenSe);
			}
			yield return null;
			if (requestCancelOpenProcess)
			{
				// キャンセルされた
				yield break;
		    }
			counter += Time.deltaTime;
		}

		dim.x = lineLength;
		lineSprite.dimensions = dim;

		Open(parentNode, false);

		MenuManager.Instance.OpenCoopMapPoint(mapPathId);

		ActionUtility.SafeInvoke(onOpenCompleted);
		onOpenCompleted = null;

		openProcessing = false;
	}

	public FieldMapPointController GetParentPoint()
	{
		// 親ポイントのマップ用データを取得する
		FmNode parentNode = node.m_core.GetNode(node.m_parent);
		if (parentNode == null)
		{
			return null;
		}
		int parentId = MpManager.Instance.GetMapPathId(parentNode.m_index);
		return MenuManager.Instance.GetFieldMap().GetPoint(parentId);
	}

	public FieldMapPointController GetWarpPoint()
	{
		// ワープ先ポイントのマップ用データを取得する
		FmNode warpNode = node.m_core.GetNode(node.m_warp);
		if ( warpNode == null)
		{
			return null;
		}
		int warpId = MpManager.Instance.GetMapPathId(warpNode.m_index);
		return MenuManager.Instance.GetFieldMap().GetPoint(warpId);
	}

	/// <summary>
	/// The base update runs first, then mission polling, which returns at once while the timer is
	/// 0.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		UpdateMission();
	}

	private void Awake()
	{
		materialChanger = GetComponent<MaterialChanger>();
	}

	// ---------------------------------------

	/// <summary>ポイントの解放メソッド</summary>
	private void Open(FmNode parentNode, bool immediately = false)
	{
		if (movable)
		{
			return;
		}
		movable = true;

		// ポイント毎に設置演出を変更する
		switch (node.m_info.m_eType)
		{
		case FmNodeInfo.eNodeType.Boss:
			if (isSecret)
			{
				SetRevealing(movable, Revealable);
			}
			if (unitAnimObj != null)
			{
				materialChanger.Restore();
			}
			break;
		case FmNodeInfo.eNodeType.Empty:
			if (isSecret)
			{
				SetRevealing(movable, Revealable);
			}
			else
			{
				if (immediately)
				{
					question.gameObject.SetActive(false);
				}
				else
				{
					question.StartHide();
				}
			}
			break;
		case FmNodeInfo.eNodeType.TreasureBox:
			tboxSprite.color = Color.white;
			break;
		case FmNodeInfo.eNodeType.Portal:
			baseSprite.SetSprite("map_ms02");
			portalObj.SetActive(true);
			question.gameObject.SetActive(false);
			attrEff.gameObject.SetActive(false);  // 属性アイコン非表示
			break;
		}

		if (parentNode != null)
		{
			// 親ポイントと繋げる線を設置する
			DrawLine(parentNode);
			switch (parentNode.m_info.m_eType)
			{
			// Opening a point whose parent is a key unlocks that key on the server side.
			case FmNodeInfo.eNodeType.Key:
				MenuManager.Instance.UnlockKey(
					MpManager.Instance.GetMapPathId(parentNode.m_index)
				);
				break;
			}
		}
	}

	/// <summary>親ポイントと繋げる線を設置する</summary>
	private void DrawLine( FmNode parentNode )
	{
		if( MpUtility.IsWarpOrigin( parentNode ))
		{
			return;
		}
		
		lineSprite.gameObject.SetActive(true);
		var dim = lineSprite.dimensions;
		dim.x = node.m_core.BLK_W;
		lineSprite.dimensions = dim;

		bool isVertical = (parentNode.DOT_C_X == node.DOT_C_X); // 縦置きかどうか
		if (isVertical)
		{// 縦置き
			if (parentNode.DOT_C_Y < node.DOT_C_Y)
			{
				lineSprite.transform.localRotation = Quaternion.Euler(0, 0, 90);
			}
			else
			{
				lineSprite.transform.localRotation = Quaternion.Euler(0, 0, 270);
			}
			lineSprite.transform.SetLocalPositionY(parentNode.DOT_C_Y - node.DOT_C_Y);
		}
		else
		{// 横置き
			if (parentNode.DOT_C_X < node.DOT_C_X)
			{
			}
			else
			{
				lineSprite.transform.localRotation = Quaternion.Euler(0, 0, 180);
			}
			lineSprite.transform.SetLocalPositionX(parentNode.DOT_C_X - node.DOT_C_X);
		}
	}

	/// <summary>天候によるシークレットの解放条件判定する</summary>
	private bool IsWeatherRevealable(MpWeatherRotationModel weather)
	{
		if (secretType != 1)
		{
			return false;
		}
		if (weather == null)
		{
			return false;
		}
		MpWeatherMasterModel weatherModel = MasterManager.Instance.GetMpWeatherModel(weather.id);
		if (weatherModel == null)
		{
			return false;
		}
		// The current weather must match both the group in prm0 and the strength in prm1.
		return (weatherModel.group_id == secretPrm0 &&
				weatherModel.strength == secretPrm1);
	}

	/// <summary>時間によるシークレットの解放条件判定する</summary>
	private bool IsTimeRevealable(System.DateTime now)
	{
		if (secretType != 2)
		{
			return false;
		}
		int hour   = now.Hour;
		int minute = now.Minute;
		int second = now.Second;
		// Any of the three HHMMSS windows is enough.
		if (IsTimeRevealable(hour, minute, second, secretPrm0, secretPrm1) ||
			IsTimeRevealable(hour, minute, second, secretPrm2, secretPrm3) ||
		    IsTimeRevealable(hour, minute, second, secretPrm4, secretPrm5))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both ends are inclusive and compared within one day. For example start 93000 and end 113000
	/// give 9:30:00 to 11:30:00: 11:30:00 matches, 11:30:01 does not. A pair of zeros is an unused
	/// window.
	/// </summary>
	private bool IsTimeRevealable(int hour, int minute, int second, int prmStart, int prmEnd)
	{
		if (prmStart == 0 && prmEnd == 0)
		{
			return false;
		}
		int ss = prmStart % 100;
		prmStart /= 100;
		int mm = prmStart % 100;
		prmStart /= 100;
		int hh = prmStart;
		int se = prmEnd % 100;
		prmEnd /= 100;
		int me = prmEnd % 100;
		prmEnd /= 100;
		int he = prmEnd;

		if (hour < hh)
		{
			return false;
		}
		if (hour == hh)
		{
			if (minute < mm)
			{
				return false;
			}
			else if (minute == mm)
			{
				if (second < ss)
				{
					return false;
				}
			}
		}
		if (he < hour)
		{
			return false;
		}
		if (hour == he)
		{
			if (me < minute)
			{
				return false;
			}
			else if (minute == me)
			{
				if (se < second)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>シークレット時の表示設定を行う</summary>
	private void SetRevealing(bool movable_, bool revealable_)
	{
		// Shown only when the point is both open and its condition holds; otherwise the line, the
		// base, the boss and the attribute icon are all hidden.
		if (movable_ && revealable_)
		{
			lineSprite.gameObject.SetActive(true);
			baseSprite.gameObject.SetActive(true);
			if (node.m_info.m_eType == FmNodeInfo.eNodeType.Boss)
			{
				bossObj.SetActive(true);
			}
			attrEff.Reveal();
		}
		else
		{
			lineSprite.gameObject.SetActive(false);
			baseSprite.gameObject.SetActive(false);
			bossObj.SetActive(false);
			attrEff.gameObject.SetActive(false);
		}
		UpdateInBattleIcon();
	}

	/// <summary>戦闘中画像の表示更新</summary>
	private void UpdateInBattleIcon()
	{
		// The battle icon needs a visible boss, so only Boss points with a living boss ever show
		// it.
		InBattle = ( bossObj.activeSelf && 0 < battleAvatarCount );
	}

	/// <summary>立ち位置の取得</summary>
	private Vector3 GetAvatarPos(int stayPointPos)
	{
		// Any index outside the table, including -1 for a full point, falls back to slot 0.
		if (stayPointPos < 0 || AvatarPoses.Length <= stayPointPos)
		{
			stayPointPos = 0;
		}
		return AvatarPoses[stayPointPos];
	}

	/// <summary>ボスのシルエット化</summary>
	private void SetBossSilhouetteColor(Material mat)
	{
		mat.shader = colorShader;
		mat.SetColor("_MainColor", BossSilhouetteColor);
	}

	/// <summary>
	/// Badge shows when at least one mission is in its term and valid for the user's lap count;
	/// only Empty points use missionSprite, and every other type uses bossMissionSprite.
	/// </summary>
	private void UpdateMission()
	{
		if( missionUpdateTimer == 0.0f )
		{
			return;
		}
		missionUpdateTimer -= Time.deltaTime;
		if( 0.0f < missionUpdateTimer )
		{
			return;
		}
		missionUpdateTimer = 1.0f;

		System.DateTime now     = WWWManager.Instance.Now;
		int      ownLaps = MpUtility.GetUserLaps();
		bool     has     = false;
		for( int idx=0 ; idx<missions.Count ; idx++)
		{
			MissionMasterModel mission = missions[idx];
			if( MissionHelper.InTerm( mission, now ) == false )
			{
				continue;
			}
			if( MissionHelper.IsValidCoopLaps( mission, ownLaps ) == false )
			{
				continue;
			}
			has = true;
			break;
		}
		if( has == false )
		{
			if( node.m_info.m_eType == FmNodeInfo.eNodeType.Empty)
			{
				missionSprite.gameObject.SetActive( false );
			}
			else
			{
			    bossMissionSprite.gameObject.SetActive( false );
			}
			return;
		}

		if( node.m_info.m_eType == FmNodeInfo.eNodeType.Empty)
		{
			missionSprite.gameObject.SetActive( true );
		}
		else
		{
		   bossMissionSprite.gameObject.SetActive( true );
		}
	}
}
