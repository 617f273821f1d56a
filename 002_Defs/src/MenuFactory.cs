/*
 * Creates, pools and destroys the menu scene's UI objects and effects through one lazily set-up
 * singleton. Most views come from prefabs loaded by name under Resources and cached in a
 * name-keyed dictionary. Others come from prefabs assigned in the inspector. Frequently reused
 * objects go through a Create/Destroy pair: Create pops a pooled object or instantiates a new one,
 * and Destroy parks it under the pool object, hides it and pushes it back. Dispose tears the pools
 * and caches down and clears the singleton, so the next Instance access runs the setup again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
* MenuFactory クラス・・・シーンにのみ存在するオブジェクトの生成、破棄を担う
*/
[System.Serializable]
public class MenuFactory : AbstractFactory
{
    /// <summary>
    /// Tag passed to GameUtility.Assert so assertion messages from the detail-view and guild-effect
    /// creators can be traced to this class.
    /// </summary>
    private static string TAG = "MenuFactory";

	public enum Size
    {
        Large, // 大
        Medium, // 中
        Small, // 小
    }

    // プレハブのフォルダ種別（GetPrefab のパスに対応）
    private enum pTypes
    {
        /// <summary>
        /// Member order matters, because GetPrefab casts the value to an int and uses it to index
        /// its path array (Parts is 0, TopViews is 1, and so on to Coop at 5). A new member must
        /// get a path at the same position in that array.
        /// </summary>
        Parts, // パーツ
        TopViews, // メインビューのトップ
        UnitViews, // 仲間のトップ
        BattleViews, // ダンジョン、コインその他のトップ
        EtcViews, // その他のトップ
        Coop, // 協力マルチ
	}

    // 読み込んだプレハブのキャッシュ
    private Dictionary<string, GameObject> pfbs = new Dictionary<string, GameObject>(UnityUtility.StringComparer);

    // 各生成物が格納されるプールの インスペクタから差し込み
    public GameObject pool;

    // 仲間の情報を表示するオブジェクト ( 詳細表示にもリストの情報表示にも使う )
    private Stack<GameObject> commonUnitCellStack = new Stack<GameObject>();

    /// <summary>
    /// Inspector-assigned prefab that CreateHeaderView instantiates directly, without going through
    /// the Resources cache.
    /// </summary>
    public GameObject headerViewPrefab;
    /// <summary>
    /// Laid out as two entries per guild type, idle first and then non-idle; CreateGuildGrowEffect
    /// computes the index from that layout.
    /// </summary>
    public GameObject[] effGuildPrefabs;

	/// <summary>
	/// One reusable cell per GameUtility.HomeDungeonType, indexed by the cast enum value; the
	/// Instance getter sizes it to 5 and Dispose sets it to null.
	/// </summary>
	private GameObject[] categoryCells;

    /// <summary>
    /// Indexed directly by the caller's index in CreateRouletteParts.
    /// </summary>
    public GameObject[] roulettePartsPrefabs;

	/// <summary>
	/// Indexed by the int value of MenuEffect; each entry has a matching stack in effectStackArray.
	/// </summary>
	public GameObject[] effectPrefab;
    /// <summary>
    /// Holds one pool per effectPrefab entry. The Instance getter builds it with the same length as
    /// effectPrefab (0 when that array is null), and Dispose sets it to null.
    /// </summary>
    private Stack<GameObject>[] effectStackArray;

    /// <summary>
    /// Slot i holds the pawn prefab for rarity value i + 1, because CreateGachaPawn and
    /// DestroyGachaPawn both subtract 1 from the rank.
    /// </summary>
    public GameObject[] gachaPawnPrefabs;
    /// <summary>
    /// Holds one pool per gachaPawnPrefabs entry and is sized the same way as effectStackArray.
    /// </summary>
    private Stack<GameObject>[] gachaPawnStackArray;

    public GameObject magicSquarePrefab;
    /// <summary>
    /// Single parked instance for index 0 of CreateMagicSquare; magicSquareRed is the parked
    /// instance for every other index. Both come from magicSquarePrefab.
    /// </summary>
    private GameObject magicSquare;
    private GameObject magicSquareRed;

    public GameObject deckPageViewPrefab;

    public GameObject gachaThunderPrefab;
    /// <summary>
    /// Single parked instance that CreateGachaThunder hands back and DestroyGachaThunder stores
    /// again.
    /// </summary>
    private GameObject gachaThunder;
    /* 星5ガチャ演出が3体当たりの時のエフェクト */
    [SerializeField]
    private GameObject gachaThunder2Prefab;
    /// <summary>
    /// Single parked instance for the gachaThunder2Prefab effect, handled the same way as
    /// gachaThunder.
    /// </summary>
    private GameObject gachaThunder2Obj;

    /// <summary>
    /// Holds at most one parked detail view, not a stack. CreateUnitDetailView returns it when it
    /// is set and DestroyUnitDetailView overwrites it.
    /// </summary>
    private GameObject unitDetailViewStack;

    public GameObject unitEmptyItemPrefab;
    /// <summary>
    /// Pool for CreateUnitEmptyItem and DestroyUnitEmptyItem; Dispose destroys its contents.
    /// </summary>
    private Stack<GameObject> unitEmptyItemStack = new Stack<GameObject>();

    /// <summary>
    /// Pool for guild join-request list items; Dispose destroys its contents.
    /// </summary>
    private Stack<GameObject> guildUnitListItemStack = new Stack<GameObject>();

    // 報酬取得開放演出用背景演出
    public GameObject badgeOpenBgEffPrefab;
    /// <summary>
    /// Pool for CreateBadgeOpenBgEff and DestroyBadgeOpenBgEff; Dispose destroys its contents.
    /// </summary>
    private Stack<GameObject> badgeOpenBgEffStack = new Stack<GameObject>();

    /// <summary>
    /// Holds the tk2dSpriteCollectionData component that GetAlpha2SpriteCollection returns; the
    /// component is read on every call, not cached.
    /// </summary>
    [SerializeField]
    private GameObject alpha2SpriteCollection;

    /// <summary>
    /// Indexed by the int value of GameUtility.Attr; CreateHawkAnimation returns null for an index
    /// outside this array.
    /// </summary>
    [SerializeField]
    private GameObject[] hawkPrefabs;

    /// <summary>
    /// Instantiated once per CreateFloorUnits call, and must carry a FloorUnitController or the new
    /// instance is destroyed again.
    /// </summary>
    [SerializeField]
    private GameObject floorUnitsPrefabs;

    [SerializeField]
    private GameObject shihandaiPrefabs;

    [SerializeField]
    private GameObject unitGetCutinPrefab;
    [SerializeField]
    private GameObject awakenUnitGetCutinPrefab;

    [SerializeField]
    private GameObject login2BreakPrefab;

    [SerializeField]
    private GameObject commonUnitListTabPrefab;

    [SerializeField]
    private GameObject badgeRemovePrefab;

    [SerializeField]
    private GameObject ptAssistMarkPrefab;

    [SerializeField]
    private GameObject viewMaskPrefab;

    // ①：ドロップリストのセンタリング用に高さを調整します
    public const float EmbedObjectMargineTop = -10f;

    // ②：ドロップリストのセンタリング用に高さを調整します
    public const float EmbedObjectMargineBottom = 15f;

    // ④：ドロップリストのセンタリング用に高さを調整します
    public const float DungeonIconHeight = 100f;

    // ⑤：ドロップリスト内部の空の高さ
    public const float DungeonIconOffsetY = 15f;

    // ⑥：ドロップリストのセンタリング用に高さを調整します（6体表示）
    public const float FloorUnitsHeight = 140f;

    // ⑦：ドロップリストのセンタリング用に高さを調整します（12体表示以上）
    public const float FloorUnits2Height = 250f;

    // ⑧：ドロップリスト内部の空の高さ
    public const float FloorUnitsOffsetY = -20f;

	public MenuFactory()
	{
	}

    /// <summary>
    /// Backing field for Instance. OnDestroy and Dispose reset it, which makes the next Instance
    /// access run the setup again.
    /// </summary>
    private static MenuFactory instance;

    /// <summary>
    /// Lazy accessor. On first use, or after a reset, it takes the factory from GetDynamicFactory
    /// and then allocates the per-index pools and the category-cell slots that the Create methods
    /// expect to exist.
    /// </summary>
    public static MenuFactory Instance
    {
        get
        {
            // Casting to UnityEngine.Object uses Unity's overloaded equality, so a destroyed
            // factory also counts as null and triggers the setup again.
            if ((Object)instance == (Object)null)
            {
                instance = GetDynamicFactory<MenuFactory>();

				// A null prefab array gives zero pools instead of throwing. Any later CreateEffect
				// call would then index an empty array.
				int length = (instance.effectPrefab != null) ? instance.effectPrefab.Length : 0;
				instance.effectStackArray = new Stack<GameObject>[length];
				for (int i = 0; i < length; i++)
				{
					instance.effectStackArray[i] = new Stack<GameObject>();
				}

                length = (instance.gachaPawnPrefabs != null) ? instance.gachaPawnPrefabs.Length : 0;
                instance.gachaPawnStackArray = new Stack<GameObject>[length];
                for (int i = 0; i < length; i++)
                {
                    instance.gachaPawnStackArray[i] = new Stack<GameObject>();
                }

                // Five slots, one per HomeDungeonType value used by CreateCategoryCell. A type
                // whose int value is 5 or more would fall outside this array.
                instance.categoryCells = new GameObject[5];
            }

            return instance;
        }
    }

    /// <summary>
    /// Clears the static reference when Unity destroys this component, so Instance does not hand
    /// out a dead object.
    /// </summary>
    protected override void OnDestroy ()
    {
        instance = null;
    }

    /// <summary>
    /// Destroys every pooled or parked object this factory tracks and empties its containers. Note
    /// that it also nulls effectStackArray, categoryCells and the singleton, so only a fresh
    /// Instance access makes CreateEffect and CreateCategoryCell usable again.
    /// </summary>
    public override void Dispose ()
    {
        foreach (GameObject go in commonUnitCellStack)
        {
            Destroy(go);
        }
        commonUnitCellStack.Clear();

        foreach (GameObject go in unitEmptyItemStack)
        {
            Destroy(go);
        }
        unitEmptyItemStack.Clear();

        foreach (GameObject go in guildUnitListItemStack)
        {
            Destroy(go);
        }
        guildUnitListItemStack.Clear();

        // Each rarity pool is destroyed and cleared in turn; the array itself is kept, unlike
        // effectStackArray.
        foreach (Stack<GameObject> stake in gachaPawnStackArray)
        {
            foreach(GameObject go in stake)
            {
                Destroy (go);
            }
            stake.Clear();
        }

        foreach(GameObject go in categoryCells)
        {
            if (go != null)
            {
                Destroy (go);
            }
        }
        // Set to null after destroying the cells, which means CreateCategoryCell depends on the
        // Instance getter re-allocating this array.
        categoryCells = null;

        if (unitDetailViewStack != null)
        {
            Destroy (unitDetailViewStack);
            unitDetailViewStack = null;
        }

        if (magicSquare != null)
        {
            Destroy (magicSquare);
            magicSquare = null;
        }

        if (magicSquareRed != null)
        {
            Destroy (magicSquareRed);
            magicSquareRed = null;
        }

        foreach (GameObject go in badgeOpenBgEffStack)
        {
            Destroy (go);
        }
        badgeOpenBgEffStack.Clear();

        // Drops only the references to loaded prefabs; the instances already created from them are
        // unaffected.
        pfbs.Clear();

        effectStackArray = null;
        instance = null;
    }

	/**
	 * Prefabを取得し、格納する
	 * タイプ（フォルダ名）を文字列連結して作っている
	 */
	private GameObject GetPrefab( string name, pTypes type = pTypes.Parts )
    {
        // Returns the cached prefab for this name if there is one. Otherwise it loads "folder for
        // type + name" from Resources, stores the result under the name and returns it. Entries
        // are keyed by name alone, so a later request for the same name with another type gets
        // whatever was cached first.
        GameObject prefab = UnityUtility.GetValue (pfbs, name, null);
        if (prefab != null)
        {
            return prefab;
        }

        // The entries must stay in pTypes order. For example, pTypes.Coop (5) with "CoopMapView"
        // loads "Prefabs/Menu/Coop/CoopMapView".
        string[] prefabPathList = new string[] { "Prefabs/Menu/Parts/", "Prefabs/Menu/Tops/", "Prefabs/Menu/UnitViews/", "Prefabs/Menu/BattleViews/", "Prefabs/Menu/EtcViews/", "Prefabs/Menu/Coop/" };
        // 格納されていないので呼び出す
        prefab = Resources.Load( prefabPathList[(int)type] + name ) as GameObject;
        // ここに格納する

        pfbs.Add (name, prefab);

        return prefab;
    }

    //-------------------------------------------------------
    // ヘッダー

	public GameObject CreateHeaderView()
	{
        // Every call makes a new header; nothing is pooled or cached for it.
        return GameObject.Instantiate(headerViewPrefab);
	}

    //-------------------------------------------------------
    // メニュー
    public GameObject GetContentsTopView(string name)
    {
        // The name is resolved in the Tops folder, because pTypes.TopViews maps to that path.
        return GameObject.Instantiate(GetPrefab(name, pTypes.TopViews));
    }

    //-------------------------------------------------------
    // 仲間
    public GameObject GetUnitView(string name)
    {
        return GameObject.Instantiate(GetPrefab(name, pTypes.UnitViews));
    }

    //-------------------------------------------------------
    // ダンジョン
    public GameObject GetBattleView(string name)
    {
        return GameObject.Instantiate(GetPrefab(name, pTypes.BattleViews));
    }

    //-------------------------------------------------------
    // その他
    public GameObject GetEtcView(string name)
    {
        return GameObject.Instantiate(GetPrefab(name, pTypes.EtcViews));
    }

	//-------------------------------------------------------
	// カテゴリー一覧

	public GameObject CreateCategoryListView()
	{
		return GameObject.Instantiate(GetPrefab("CategoryListView"));
	}

	/// <summary>
	/// Reuses the one cell kept for this dungeon type and creates it on first request. Each call
	/// re-parents the cell under target and rebuilds it, so asking twice for the same type moves
	/// the same object rather than making a second one.
	/// </summary>
	public CategoryCellController CreateCategoryCell( GameUtility.HomeDungeonType _type, GameObject target )
	{
		// The enum's int value is the slot index, which ties this to the five slots allocated in
		// the Instance getter.
		GameObject obj = categoryCells[(int)_type];
		if (obj == null)
		{
			obj = GameObject.Instantiate(GetPrefab("CategoryCell"));
			categoryCells[(int)_type] = obj;
		}
		UnityUtility.Active(obj);

		// Assigning Transform.parent keeps the world position, so any positioning relative to
		// target is left to Build or to the caller.
		obj.transform.parent = target.transform;

		CategoryCellController categoryCellController = obj.GetComponent<CategoryCellController>();

		categoryCellController.Build(_type, target);

		return categoryCellController;
	}

	public void DestroyCategoryCell( GameObject obj )
	{
        if (obj == null)
        {
            return;
        }

		// The cell is only moved under the pool and stays cached in categoryCells. Its active
		// state is not changed here, and the next CreateCategoryCell for that type reuses it.
		obj.transform.parent = pool.transform;
		obj.transform.localPosition = Vector3.zero;
	}

    //-------------------------------------------------------
    // ダンジョン一覧

    public GameObject CreateDungeonListView()
    {
        return GameObject.Instantiate(GetPrefab("DungeonListView"));
    }

    public GameObject CreateDungeonCell(int id, bool isReleased)
    {
        // The master record is fetched before instantiation and handed to the cell controller
        // along with the release flag.
        DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(id, false);
        GameObject obj = GameObject.Instantiate(GetPrefab("DungeonCell"));
        DungeonCellController dungeonCellController = obj.GetComponent<DungeonCellController>();
        dungeonCellController.Build(dungeon, isReleased);
        return obj;
    }

    //-------------------------------------------------------
    // フロア一覧

    // dungeonId 指定が必須なので、親を含む呼び出しに変更
    public GameObject CreateFloorListView(int dungeonId)
    {
        // The list controller is built immediately with the dungeon id, so the returned view is
        // already populated.
        GameObject obj = GameObject.Instantiate(GetPrefab("FloorListView"));
        FloorListController controller = obj.GetComponent<FloorListController>();
        controller.Build(dungeonId);

        return obj;
    }

    public GameObject CreateFloorCell(int floorId, int dungeonId)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("FloorCell"));
        FloorCellController controller = obj.GetComponent<FloorCellController>();
        // Each floor-cell variant below loads its own prefab but builds it through the same
        // FloorCellController, differing only in the Defs.FloorType passed in.
        controller.Build(floorId, dungeonId, Defs.FloorType.Normal);
        return obj;
    }

    public GameObject CreateFloorCellLimited(int floorId, int dungeonId)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("FloorCellLimited"));
        FloorCellController controller = obj.GetComponent<FloorCellController>();
        controller.Build(floorId, dungeonId, Defs.FloorType.Limited);
        return obj;
    }

    public GameObject CreateFloorCellLimitedTechnical(int floorId, int dungeonId)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("FloorCellLimitedTechnical"));
        FloorCellController controller = obj.GetComponent<FloorCellController>();
        controller.Build(floorId, dungeonId, Defs.FloorType.LimitedTechnical);
        return obj;
    }

    public GameObject CreateFloorCellTechnical(int floorId, int dungeonId)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("FloorCellTechnical"));
        FloorCellController controller = obj.GetComponent<FloorCellController>();
        controller.Build(floorId, dungeonId, Defs.FloorType.Technical);
        return obj;
    }

    public GameObject CreateFloorCellExtra(int floorId, int dungeonId)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("FloorCellExtra"));
        FloorCellController controller = obj.GetComponent<FloorCellController>();
        controller.Build(floorId, dungeonId, Defs.FloorType.Extra);

        return obj;
    }

    /// <summary>
    /// Plain Destroy with no pooling; it suits objects made by the non-pooled creators such as the
    /// floor cells above.
    /// </summary>
    public void DestroyObject (GameObject obj)
    {
        Destroy (obj);
    }

    //-------------------------------------------------------
    // 仲間

    public GameObject CreateUnitCommonListView(GameObject parent)
    {
        // Parented under parent with zeroed local position and unit scale, then returned inactive,
        // so the caller decides when it appears.
        GameObject obj = GameObject.Instantiate(GetPrefab("UnitCommonListView"));
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(false);
        return obj;
    }


    //-------------------------------------------------------
    // 共通メニュー一覧
    public GameObject CreateCommonMenuListView(GameObject parent)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("CommonMenuListView"));
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(false);
        return obj;
    }


    //-------------------------------------------------------
    // 共用ギルドページの作成
    public GameObject CreateGuildNewView()
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("GuildNewView"));
        // Returned inactive; the caller must activate it.
        obj.SetActive(false);
        return obj;
    }


    //-------------------------------------------------------
    // 参加中ギルドページの作成
    public GameObject CreateGuildTopView()
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("GuildTopView"));
        obj.SetActive(false);
        return obj;
    }


    //-------------------------------------------------------
    // ギルド検索リストページの作成
    public GameObject CreateGuildSearchResultView(int type, string prm)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("GuildSearchResultListView"));
        GuildSearchResultListViewController con = obj.GetComponent<GuildSearchResultListViewController>();
        // Setup receives the search type and parameter straight away, so the returned list is
        // already configured for that query.
        con.Setup(type, prm);
        return obj;
    }

    public GameObject CreatePlayerDetailView(GuildMemberModel model)
    {
        // Guild member details and co-op member details share this prefab; only the implementation
        // object given to SetImpl differs.
        GameObject obj = GameObject.Instantiate(GetPrefab("CommonPlayerDetailView"));
        CommonPlayerDetailViewController con = obj.GetComponent<CommonPlayerDetailViewController>();
        GameUtility.Assert(con != null, TAG, "CommonPlayerDetailViewController not found");
        con.SetImpl(new GuildPlayerDetailViewImpl(model));
        return obj;
    }

    public GameObject CreateCoopMemberDetailView(MpRoomStatusMemberInfo model, int masterUserId, string roomCode)
    {
        var obj = GameObject.Instantiate(GetPrefab("CommonPlayerDetailView"));
        CommonPlayerDetailViewController con = obj.GetComponent<CommonPlayerDetailViewController>();
        GameUtility.Assert(con != null, TAG, "CommonPlayerDetailViewController not found");
        // The room master id and room code go to the implementation together with the member info.
        con.SetImpl(new CoomMemberDetailViewImpl(model, masterUserId, roomCode));
        return obj;
    }

    //-------------------------------------------------------
    // 共通リスト項目
    public GameObject CreateCommonListItem()
    {
        // Created and destroyed one to one; there is no pool behind this pair.
        return GameObject.Instantiate(GetPrefab("CommonMenuListItem"));
    }

    public void DestroyCommonListItem ( GameObject obj )
    {
        Destroy (obj);
    }


    //-------------------------------------------------------
    // 共通リスト中ボタン
    public GameObject CreateCommonMenuButton()
    {
        return GameObject.Instantiate(GetPrefab("CommonMenuButton"));
    }

    public void DestroyCommonMenuButton ( GameObject obj )
    {
        Destroy (obj);
    }

    [SerializeField]
    private GameObject userInfoView;
    [SerializeField]
    private GameObject userInfoPanel;
    [SerializeField]
    private GameObject userAchievementView;
    [SerializeField]
    private GameObject userAchievementPanel;
    [SerializeField]
    private GameObject userCognomenView;
    [SerializeField]
    private GameObject userCognomenPanel;
    [SerializeField]
    private GameObject userEmblemView;
    [SerializeField]
    private GameObject userEmblemPanel;

    //-------------------------------------------------------
    // ユーザー情報ページの作成
    public GameObject CreateUserInfoView()
    {
        return GameObject.Instantiate(userInfoView);
    }

    public GameObject CreateUserInfoPanel(bool withScrollCellController = true)
    {
        // The panel prefab and the other user-page prefabs in this group come from serialized
        // fields, not from the Resources cache.
        GameObject panel = GameObject.Instantiate(userInfoPanel);
        // Outside a scroll list, the scroll-cell controller and the BoxCollider are removed. Unity
        // runs Destroy on a component at the end of the frame, so both still exist during the
        // caller's current frame.
        if (!withScrollCellController)
        {
            UIScrollCellController cellController = panel.GetComponent<UIScrollCellController>();
            if (cellController != null)
            {
                Destroy(cellController);
            }
            /* ドラッグ無効化 */
            BoxCollider col = panel.GetComponent<BoxCollider>();
            Destroy(col);
        }
        return panel;
    }

    //-------------------------------------------------------
    // ユーザー情報成果ページの作成
    public GameObject CreateUserAchievementView()
    {
        return GameObject.Instantiate(userAchievementView);
    }

    public GameObject CreateUserAchievementPanel()
    {
        return GameObject.Instantiate(userAchievementPanel);
    }

    //-------------------------------------------------------
    // ユーザー称号ページ作成
    public GameObject CreateUserCognomenView()
    {
        return GameObject.Instantiate(userCognomenView);
    }

    public GameObject CreateUserCongnomenPanel()
    {
        return GameObject.Instantiate(userCognomenPanel);
    }

    private Stack<GameObject> userCongnomenPool = new Stack<GameObject>();

    //-------------------------------------------------------
    // ユーザーエンブレムページ作成
    public GameObject CreateUserEmblemView()
    {
        return GameObject.Instantiate(userEmblemView);
    }

    public GameObject CreateUserEmblemPanel()
    {
        return GameObject.Instantiate(userEmblemPanel);
    }

    private Stack<GameObject> userEmblemPool = new Stack<GameObject>();


    [SerializeField]
    private GameObject GuildListItemPrefab;

    //-------------------------------------------------------
    // ギルドリストアイテムの作成
    public GameObject CreateGuildListItem(bool isScrollView = true)
    {
        // Created from the serialized GuildListItemPrefab; when isScrollView is false, only the
        // UIScrollCellController is removed and the collider is kept.
        GameObject obj = GameObject.Instantiate(GuildListItemPrefab);

        if (!isScrollView)
        {
            UIScrollCellController cellController = obj.GetComponent<UIScrollCellController>();
            if (cellController != null)
            {
                Destroy(cellController);
            }
        }
        return obj;
    }

    //-------------------------------------------------------
    // ランキングリストアイテムの作成
    public GameObject CreateRankingListItem(long ranking)
    {
        GameObject obj = null;

        // Ranks 1 to 3 get the top-3 prefab, 4 to 10 the top-10 prefab, and 11 or more the regular
        // one. For example, 7 gives RankingListItemTop10, while 0 or a negative value also falls
        // into the top-3 branch.
        if (ranking <= 3)
        {
            obj = GameObject.Instantiate(GetPrefab("RankingListItemTop3"));
        }
        else if (ranking <= 10)
        {
            obj = GameObject.Instantiate(GetPrefab("RankingListItemTop10"));
        }
        else
        {
            obj = GameObject.Instantiate(GetPrefab("RankingListItem"));
        }

        return obj;
    }

    //-------------------------------------------------------
    // ギルド加入申請
    public GameObject CreateGuildUnitListItem()
    {
        GameObject obj = null;
        // Reuses a pooled item when one is available.
        if (guildUnitListItemStack.Count > 0)
        {
            obj = guildUnitListItemStack.Pop();
        }
        else
        {
            obj = GameObject.Instantiate(GetPrefab("GuildUnitListItem"));
        }

        if (obj != null)
        {
            // Both reused and new items start under the pool at its origin and active, so the
            // caller has to re-parent the item where it should appear.
            obj.transform.parent = pool.transform;
            obj.transform.localPosition = Vector3.zero;
            UnityUtility.Active(obj);
        }
        return obj;
    }

    public void DestroyGuildUnitListItem (GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        // Parks the item hidden under the pool and pushes it back for the next
        // CreateGuildUnitListItem. Passing an object from another source adds it to this pool as
        // well.
        obj.transform.parent = pool.transform;
        obj.transform.localPosition = Vector3.zero;
        UnityUtility.Deactive(obj);
        guildUnitListItemStack.Push(obj);
    }

    //-------------------------------------------------------
    // ギルドマッチランキング報酬一覧
    public GameObject CreateGvmRewardListItem()
    {
        return GameObject.Instantiate(GetPrefab("GvmRewardListItem"));
    }

    //-------------------------------------------------------
    // 結果報告テキスト
    public GameObject CreateGvmScrollText()
    {
        return GameObject.Instantiate(GetPrefab("GvmScrollText"));
    }

    //-------------------------------------------------------
    // ギルド貢献者一覧
    public GameObject CreateGuildContributorListItem()
    {
        return GameObject.Instantiate(GetPrefab("GuildContributorListItem"));
    }

    //-------------------------------------------------------
    //報酬一覧
    public GameObject CreateRewardListItem()
    {
        return GameObject.Instantiate(GetPrefab("RewardListItem"));
    }

    public void DestroyRewardListItem(GameObject obj)
    {
        Destroy(obj);
    }

    //-------------------------------------------------------
    // ガチャリストアイテムの作成
    public GameObject CreateGachaListItem()
    {
        return GameObject.Instantiate(GetPrefab("GachaListItem"));
    }

    public void DestroyGachaListItem(GameObject obj)
    {
        Destroy(obj);
    }

    //-------------------------------------------------------
    // ガチャ排出率
    public GameObject CreateGachaRatioItem()
    {
        return GameObject.Instantiate(GetPrefab("GachaRatioItem"));
    }

    //-------------------------------------------------------
    // ガチャ排出率(確率表記一覧含む)
    public GameObject CreateGachaRatioTables()
    {
        return GameObject.Instantiate(GetPrefab("GachaRatioTables"));
    }

    //-------------------------------------------------------
    // ガチャ排出率(確率表記部分のみ)
    public GameObject CreateGachaRatioTable()
    {
        return GameObject.Instantiate(GetPrefab("GachaRatioTable"));
    }

    //-------------------------------------------------------
    // ガチャ獲得数報酬リストアイテムの作成
    public GameObject CreateGachaMissionListItem()
    {
        return GameObject.Instantiate(GetPrefab("GachaMissionListItem"));
    }

    //-------------------------------------------------------
    // エボリューションの進化ポーン
    public GameObject CreateEvoPawn(Vector3 _endPos, GameUtility.RarityRank _rarityRank, bool _hasBadge)
    {
        GameObject obj = GameObject.Instantiate(GetPrefab("EvoPawn"));
        EvoPawnController cont = obj.GetComponent<EvoPawnController>();
        cont.Build(_endPos, _rarityRank, _hasBadge);
        return obj;
    }

    public void DestroyEvoPawn(GameObject obj)
    {
        Destroy(obj);
    }

    //-------------------------------------------------------
    // スクロールテキスト（流れるポップアップ）生成メソッド
    public GameObject CreateScrollText()
    {
        return GameObject.Instantiate(GetPrefab("ScrollText"));
    }

    public void DestroyScrollText(GameObject obj)
    {
        Destroy(obj);
    }

    //-------------------------------------------------------
    // スクロールテキスト（トップ画面流れるポップアップ）生成メソッド
    public GameObject CreateTopNewsText()
    {
        return GameObject.Instantiate(GetPrefab("TopNewsText"));
    }

    public void DestroyTopNewsText(GameObject obj)
    {
        Destroy(obj);
    }

    //-------------------------------------------------------
    // 仲間が使われている部分の生成
    GameObject _CreateCommonUnitCell()
    {
        // Always instantiates a new cell; the public creator and PreCreateCommonUnitCell use it
        // when the pool is empty.
        return GameObject.Instantiate(GetPrefab("CommonUnitCell"));
    }

    /// <summary>
    /// Pops a pooled cell or makes a new one.
    /// </summary>
    public GameObject CreateCommonUnitCell()
    {
        GameObject obj = null;

        if (commonUnitCellStack.Count > 0)
        {
            obj = commonUnitCellStack.Pop();
        }
        else
        {
            obj = _CreateCommonUnitCell();
        }
        if (obj != null)
        {
            // Both reused and new cells are returned deactivated, so the caller must activate the
            // cell after setting it up.
            UnityUtility.Deactive(obj);
        }
        return obj;
    }

    public void DestroyCommonUnitCell(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        // OnDispose runs before the cell is pooled, which requires every cell returned here to
        // carry a CommonUnitCellController.
        CommonUnitCellController con = obj.GetComponent<CommonUnitCellController>();
        con.OnDispose();
        commonUnitCellStack.Push(obj);
        UnityUtility.Deactive(obj);

        // Re-parenting is skipped when no pool object is assigned; the cell is still pooled and
        // hidden.
        if (pool != null)
        {
            obj.transform.parent = pool.transform;
            obj.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Warms the pool by creating num cells and returning each one straight away. For example, num
    /// = 3 leaves three hidden cells ready for reuse, and zero or a negative num does nothing.
    /// </summary>
    public void PreCreateCommonUnitCell(int num)
    {
        for(int i = 0; i < num; i++)
        {
            DestroyCommonUnitCell(_CreateCommonUnitCell());
        }
    }

    // 仲間が使われている部分の生成 ここまで
    //-------------------------------------------------------

    //-------------------------------------------------------
    // 仲間が使われていない部分の生成

    public GameObject CreateUnitEmptyItem()
    {
        GameObject obj = null;

        if (unitEmptyItemStack.Count > 0)
        {
            // Only reused items are explicitly activated; a new instance keeps the active state
            // saved in the prefab.
            obj = unitEmptyItemStack.Pop();
            UnityUtility.Active(obj);
        }
        else
        {
            obj = GameObject.Instantiate(unitEmptyItemPrefab);
        }

        return obj;
    }

    public void DestroyUnitEmptyItem (GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        // The item is pushed before it is hidden, and it is only re-parented when pool is
        // assigned.
        unitEmptyItemStack.Push(obj);
        UnityUtility.Deactive(obj);

        if (pool != null)
        {
            obj.transform.parent = pool.transform;
            obj.transform.localPosition = Vector3.zero;
        }
    }

    // 仲間が使われていない部分の生成　ここまで
    //-------------------------------------------------------

    public void DestroyShopListItem ( GameObject obj )
    {
        Destroy (obj);
    }

    // その他メニュー

    public GameObject CreateEtcMenuItem()
    {
        return GameObject.Instantiate(GetPrefab("EtcMenuItem"));
    }

    public void DestroyEtcMenuItem ( GameObject obj )
    {
        Destroy (obj);
    }

    public GameObject CreateSlateListItem()
    {
        return GameObject.Instantiate(GetPrefab("SlateListItem"));
    }

    public void DestroySlateListItem ( GameObject obj )
    {
        Destroy (obj);
    }

    public GameObject CreateMissionListItem()
    {
        return GameObject.Instantiate(GetPrefab("MissionListItem"));
    }

    public void DestroyMissionListItem ( GameObject obj )
    {
        Destroy (obj);
    }

	
	public GameObject CreateEtcMailItem()
	{
		return GameObject.Instantiate(GetPrefab("EtcMailItem"));
	}
	
	public void DestroyEtcMailItem ( GameObject obj )
	{
		Destroy (obj);
    }

    public GameObject CreateLoginStar()
    {
        return GameObject.Instantiate(GetPrefab("LoginStar"));
    }

    public void DestroyLoginStar(GameObject obj)
    {
        Destroy(obj);
    }


    // ここからその他メニュー

    public GameObject CreateMessageListItem()
    {
        // Keeps its own field reference on top of the name cache, so after the first call the
        // dictionary lookup is skipped.
        if (messageListItemPrefab == null)
        {
            messageListItemPrefab = GetPrefab("MessageListItem");
        }
        return GameObject.Instantiate(messageListItemPrefab);
    }

    GameObject messageListItemPrefab;

    public GameObject CreateYellListItem()
    {
        if (yellListItemPrefab == null)
        {
            yellListItemPrefab = GetPrefab("YellListItem");
        }
        return GameObject.Instantiate(yellListItemPrefab);
    }

    GameObject yellListItemPrefab;

    /// <summary>
    /// Pre-builds the detail view by creating one and returning it at once. This way the first real
    /// CreateUnitDetailView reuses a parked instance, and a view already parked is left alone.
    /// </summary>
    public void OnCacheUnitDetailView ()
    {
        if (unitDetailViewStack == null)
        {
            DestroyUnitDetailView(CreateUnitDetailView());
        }
    }

    public GameObject CreateUnitDetailView()
    {
        GameObject obj = null;

        // The parked view is returned but the field is not cleared, so two calls without a
        // DestroyUnitDetailView in between return the same object.
        if (unitDetailViewStack != null)
        {
            obj = unitDetailViewStack;
        }
        else
        {
            obj = GameObject.Instantiate(GetPrefab("UnitDetailView"));
            UnitDetailViewController con = obj.GetComponent<UnitDetailViewController>();
            // Only a newly instantiated view registers its OnSwitchButton with the menu tab's
            // detail-switch callback; a reused view keeps the registration made when it was
            // created.
            MenuManager.Instance.GetTab().SetDetailSwitchCallback(con.OnSwitchButton);
        }

        if (obj != null)
        {
            obj.SetActive(true);
        }

        return obj;
    }

    public void DestroyUnitDetailView ( GameObject obj )
    {
        if (obj == null)
        {
            return;
        }

        UnitDetailViewController con = obj.GetComponent<UnitDetailViewController>();
        if (con != null)
        {
            // The controller is disposed before the view is parked, and a view without the
            // controller is parked as it is.
            con.Dispose();
        }
        obj.transform.parent = pool.transform;
        // UnitDetailView の中身を非表示にしてみる
        obj.SetActive(false);
        // Overwrites the single parked slot, so returning a second, different view replaces the
        // reference to the first one without destroying it.
        unitDetailViewStack = obj;
    }

    public GameObject CreateUnitSellView(UnitModel model)
    {
        // The model argument is not used; the UnitCell prefab is returned without being set up.
        return GameObject.Instantiate(GetPrefab("UnitCell"));
    }

    public void DestroyUnitSellView ( GameObject obj )
    {
        Destroy (obj);
    }

    public GameObject CreateRouletteParts(int index)
    {
        // The index selects straight from the serialized array, so it must be within
        // roulettePartsPrefabs.
        return GameObject.Instantiate(roulettePartsPrefabs[index]);
    }

    public GameObject CreateUnitDeckRemoveItem()
    {
        return GameObject.Instantiate(GetPrefab("UnitDeckEditRemoveItem"));
    }

    public void DestroyUnitDeckRemoveItem (GameObject obj)
    {
        Destroy(obj);
    }

    public GameObject CreateUnitSelectView()
    {
        return GameObject.Instantiate(GetPrefab("UnitSelectListView"));
    }

    public void DestroyUnitSelectView (GameObject obj)
    {
        Destroy(obj);
    }

    public GameObject CreateGachaCell(int id)
    {
        // The gacha master record is looked up by id and passed to the cell controller's Build
        // before the cell is returned.
        GachaMasterModel gachaModel = MasterManager.Instance.GetGacha(id);
        GameObject obj = GameObject.Instantiate(GetPrefab("GachaCell"));
        GachaCellController controller = obj.GetComponent<GachaCellController>();
        controller.Build(gachaModel);
        return obj;
    }

    public GameObject CreateGuildGrowEffect(int type, bool idle)
    {
        // Two prefabs per type, idle first. For example, type 1 with idle gives index 0, and type
        // 2 without idle gives (2 - 1) * 2 + 1 = 3. A type of 0 or less gives a negative index.
        int eff_index = (type - 1) * 2 + (idle ? 0 : 1);
        var obj = GameObject.Instantiate(effGuildPrefabs[eff_index]);
        GameUtility.Assert(obj != null, TAG, "Instance Create Failed!!");
        return obj;
    }

    public GameObject CreateGachaPawn(GameUtility.RarityRank _rank)
    {
        GameObject obj = null;
        // Rarity values start at 1, so rank value 1 uses stack and prefab slot 0.
        int index = (int)_rank - 1;
        // 生成したアニメーションのStackを取得
        Stack<GameObject> stack = gachaPawnStackArray[index];
        if (stack.Count > 0)
        {
            // あれば再利用する為にポップ
            obj = stack.Pop();
        }
        else
        {
            // 対象のアニメーション
            GameObject prefab = gachaPawnPrefabs[index];
            // なければ生成
            obj = GameObject.Instantiate(prefab);
        }
        if (obj)
        {
            obj.SetActive(true);
        }
        return obj;
    }

    public void DestroyGachaPawn(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GachaPawnController con = obj.GetComponent<GachaPawnController>();
        con.Dispose();

        // 生成したガチャポーンStackを取得
        Stack<GameObject> stack = gachaPawnStackArray[(int)con.rank-1];
        // 非表示状態にして格納
        stack.Push(obj);
        // The pool stack is chosen from the controller's rank, not from a caller argument, so the
        // pawn goes back to the stack for its own rarity.
        obj.transform.parent = pool.transform;
        // パーティクル系の為、インスペクター上からPosition情報を取れなかった不具合修正
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(false);
    }

    public GameObject CreateMagicSquare(int idx = 0)
    {
        GameObject obj = null;
        // Index 0 uses the normal parked instance and any other value uses the red one. Both are
        // built from the same prefab, and the red one is told apart only by its object name.
        if (idx == 0)
        {
            if (magicSquare != null)
            {
                obj = magicSquare;
            }
            else
            {
                obj = GameObject.Instantiate(magicSquarePrefab);
            }
        }
        else
        {
            if (magicSquareRed != null)
            {
                obj = magicSquareRed;
            }
            else
            {
                obj = GameObject.Instantiate(magicSquarePrefab);
                // This renaming is the only difference from the index-0 instance; there is no
                // separate red prefab.
                obj.name = "RedMagicSquare";
            }
        }

        if (obj)
        {
            obj.SetActive(true);
        }

        return obj;
    }

    public void DestroyMagicSquare(GameObject obj, int idx = 0)
    {
        if (obj == null)
        {
            return;
        }

        // Stores the object in the slot chosen by idx, so the caller must pass the same idx it
        // used with CreateMagicSquare.
        if (idx == 0)
        {
            magicSquare = obj;
        }
        else
        {
            magicSquareRed = obj;
        }

        // Stops the animation before parking, so a reused square starts from a stopped state when
        // it is reactivated.
        AnimationController con = obj.GetComponent<AnimationController>();
        con.Stop();
        obj.transform.parent = pool.transform;
        // パーティクル系の為、インスペクター上からPosition情報を取れなかった不具合修正
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(false);
    }

    public GameObject CreateGachaThunder()
    {
        GameObject obj = null;
        // The parked instance is returned without clearing the field, so it is only safe to hold
        // one thunder at a time.
        if (gachaThunder != null)
        {
            obj = gachaThunder;
        }
        else
        {
            obj = GameObject.Instantiate(gachaThunderPrefab);
        }
        if (obj)
        {
            obj.SetActive(true);
        }
        return obj;
    }

    public void DestroyGachaThunder(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // Remembers the object as the single parked thunder, replacing any earlier reference.
        gachaThunder = obj;

        AnimationController con = obj.GetComponent<AnimationController>();
        con.Stop();
        obj.transform.parent = pool.transform;
        // パーティクル系の為、インスペクター上からPosition情報を取れなかった不具合修正
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(false);
    }

    public GameObject CreateGachaThunder2()
    {
        GameObject obj = null;
        if (gachaThunder2Obj != null)
        {
            obj = gachaThunder2Obj;
        }
        else
        {
            // The prefab comes from a private serialized field, which only appears in the
            // inspector as a serialized value.
            obj = GameObject.Instantiate(gachaThunder2Prefab);
        }

        if (obj)
        {
            obj.SetActive(true);
        }
        return obj;
    }

    public void DestroyGachaThunder2(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // Same single-slot parking as DestroyGachaThunder, but kept in a separate field for this
        // effect.
        gachaThunder2Obj = obj;

        var con = obj.GetComponent<AnimationController>();
        con.Stop();
        obj.transform.parent = pool.transform;
        // パーティクル系の為、インスペクター上からPosition情報を取れなかった不具合修正
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(false);
    }


    public GameObject CreateEffect(MenuEffect kind)
	{
		GameObject obj = null;

		// The enum value selects both the pool and the prefab. A new instance records that index
		// in EffectController.Id so DestroyEffect can return it to the right stack.
		int index = (int)kind;

		// 生成したEffectStackを取得
		Stack<GameObject> stack = effectStackArray[index];
		if (stack.Count > 0)
		{
			// あればPopして、再利用する
			obj = stack.Pop();
		}
		else
		{
			// 対象のパーティクル
			obj = GameObject.Instantiate(effectPrefab[index]);
			EffectController cont = obj.GetComponent<EffectController>();
			cont.Id = index;
		}

		if (obj)
		{
			obj.SetActive(true);
		}

		return obj;
	}

	public void DestroyEffect(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		EffectController con = obj.GetComponent<EffectController>();
		// The controller is disposed first, and its Id picks the stack the object goes back to.
		con.Dispose();

		// 生成したEffectStackを取得
		Stack<GameObject> stack = effectStackArray[ con.Id ];
		if (stack != null)
		{
            stack.Push(obj);
		}


		// The effect is moved under the pool and hidden after being pushed. Note that its local
		// position becomes Vector3.one here, whereas the other parking methods use zero.
		obj.transform.parent = pool.transform;
        obj.transform.localPosition = Vector3.one;
		obj.SetActive(false);
	}

    public GameObject CreateBadgeOpenBgEff()
    {
        GameObject obj = null;

        if (badgeOpenBgEffStack.Count > 0)
        {
            obj = badgeOpenBgEffStack.Pop();

            // A reused effect calls Reset on its GameObjectRotateController before being shown
            // again; a new instance starts from the prefab's state.
            obj.GetComponent<GameObjectRotateController>().Reset();

            UnityUtility.Active(obj);
        }
        else
        {
            obj = GameObject.Instantiate(badgeOpenBgEffPrefab);
        }

        return obj;
    }

    public void DestroyBadgeOpenBgEff(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // Pushed first and then hidden; re-parenting under the pool happens only when pool is
        // assigned.
        badgeOpenBgEffStack.Push(obj);

        UnityUtility.Deactive(obj);

        if (pool != null)
        {
            obj.transform.parent = pool.transform;
            obj.transform.localPosition = Vector3.zero;
        }
    }

	public tk2dSpriteCollectionData GetAlpha2SpriteCollection()
	{
		// Reads the component from the serialized object on every call.
		return alpha2SpriteCollection.GetComponent<tk2dSpriteCollectionData>();
	}

	public GameObject CreateHawkAnimation(GameUtility.Attr attr)
	{
		int index = (int)attr;

		// Out-of-range attributes, either negative or past the array's end, return null instead of
		// throwing.
		if (index < 0 || hawkPrefabs.Length <= index)
		{
			return null;
		}

		return GameObject.Instantiate(hawkPrefabs[index]);
	}

	public FloorUnitController CreateFloorUnits(int[] unitIds, System.Action<UnitMasterModel> whenUnitMasterSelected){
		// Returns the controller rather than the GameObject. If the prefab lacks a
		// FloorUnitController, the instance is destroyed and null is returned.
		GameObject obj = GameObject.Instantiate(floorUnitsPrefabs);
		FloorUnitController con = obj.GetComponent<FloorUnitController>();
        if (con != null)
        {
            con.Setup(unitIds, whenUnitMasterSelected);
        }else{
			Destroy(obj);
		}
		return con;
	}

	public GameObject CreateCoinDungeonEmbed(int[] unitIds, GameObject dungeonIconObjOriginal, out float totalHeight, System.Action<UnitMasterModel> whenUnitMasterSelected){
		GameObject returnObj = new GameObject("CoinDungeonEmbed");

		// A null id list is treated as empty, so the embed then holds only the dungeon icon.
		if(unitIds == null) unitIds = new int[0];
		int unitCount = unitIds.Length;

		// No units gives 0, up to 5 units gives FloorUnitsHeight (140), and 6 or more gives
		// FloorUnits2Height (250).
		float floorUnitHeight = (unitCount == 0 ? 0 : (unitCount > 5 ? FloorUnits2Height : FloorUnitsHeight));

		// For example, 3 units give 100 + 140 + 5 = 245, 8 units give 100 + 250 + 5 = 355, and no
		// units give 100 + 0 - 20 = 80.
		totalHeight = DungeonIconHeight + floorUnitHeight;

        if(0 < unitCount){
            totalHeight += 5f;
        }else{
            totalHeight += FloorUnitsOffsetY;
        }

		GameObject dungeonIconObj = GameObject.Instantiate(dungeonIconObjOriginal);
		tk2dSpriteAnimator dungeonIconAnimator = dungeonIconObj.GetComponent<tk2dSpriteAnimator>();
		// The copied icon's tk2dSpriteAnimator starts playing at once, so the source object needs
		// that component.
		dungeonIconAnimator.Play();

		dungeonIconObj.transform.SetParent(returnObj.transform);	
		// This is half the total height minus half the icon height, which puts the icon at the top
		// of the block. For 3 units it is 245 / 2 - 50 = 72.5, so the icon sits at 72.5 + 15 =
		// 87.5; with no units it is 40 - 50 = -10, so the icon sits at 5.
		float positionOffseter = (totalHeight/2f) - (DungeonIconHeight/2f);
		dungeonIconObj.transform.localPosition = new Vector3(0, positionOffseter + DungeonIconOffsetY, 0);
		dungeonIconObj.transform.localScale = Vector3.one;

		if(0 < unitCount){
			FloorUnitController floorUnitsCon = CreateFloorUnits(unitIds, whenUnitMasterSelected);
			floorUnitsCon.gameObject.transform.SetParent(returnObj.transform);
			// The units row sits a fixed 120 below the icon's base offset, plus FloorUnitsOffsetY.
			// For 3 units this gives 72.5 - 120 - 20 = -67.5, and for 8 units it gives 127.5 - 120
			// - 20 = -12.5.
			positionOffseter -= (120f);
			floorUnitsCon.gameObject.transform.localPosition = new Vector3(0, positionOffseter + FloorUnitsOffsetY, 0);
			floorUnitsCon.gameObject.transform.localScale = Vector3.one;
        }

		return returnObj;
	}

	//-----------------------------------------------------------
	//試煉台
	public GameObject CreateShihandai(){
		return GameObject.Instantiate(shihandaiPrefabs);
	}

    /// <summary>
    /// ユニット獲得演出カットイン作成
    /// </summary>
    /// <param name="isAwakenDashUnit">覚醒ユニットかどうか</param>
    /// <returns></returns>
    public GameObject CreateUnitGetCutin(bool isAwakenDashUnit)
    {
        GameObject obj = null;
        // The flag only selects which serialized cut-in prefab is instantiated; no setup is done
        // here.
        if(isAwakenDashUnit)
        {
            obj = GameObject.Instantiate(awakenUnitGetCutinPrefab);
        }
        else
        {
            obj = GameObject.Instantiate(unitGetCutinPrefab);
        }

        return obj;
    }

	//-----------------------------------------------------------
	//2日目ログイン
	public GameObject CreateLogin2Break(){
		return GameObject.Instantiate(login2BreakPrefab);
	}

	//-------------------------------------------------------
	// 共通リスト項目

	public CommonUnitListTabController CreateCommonUnitListTab(Transform parent)
	{
		var obj = GameObject.Instantiate(commonUnitListTabPrefab);
		// Parented directly to the given transform with zeroed local position, and the tab's
		// controller is returned instead of the object.
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		return obj.GetComponent<CommonUnitListTabController>();
	}

    //-------------------------------------------------------
    // バッジの取り外し
    public GameObject CreateBadgeRemove()
    {
        return GameObject.Instantiate(badgeRemovePrefab);
    }

    //-------------------------------------------------------
    // PT助っ人マーク
    public GameObject CreatePtAssistMark()
    {
        return GameObject.Instantiate(ptAssistMarkPrefab);
    }

    //-------------------------------------------------------
    // 各遷移時に用いるスプライト量産対策のテクスチャマスク
    public GameObject CreateViewMask()
    {
        return GameObject.Instantiate(viewMaskPrefab);
    }

    //--------------
    GameObject CreateCoop(string name)
    {
        // Resolves the name in the Coop folder; the public co-op creators below differ only in the
        // prefab name they pass.
        return GameObject.Instantiate(GetPrefab(name, pTypes.Coop));
    }

    public GameObject CreateCoopNewView()
    {
        return CreateCoop("CoopNewView");
    }

    public GameObject CreateCoopMapView()
    {
        return CreateCoop("CoopMapView");
    }

    public GameObject CreateCoopLobbyListView()
    {
        return CreateCoop("CoopLobbyListView");
    }

    public GameObject CreateCoopLobbyView()
    {
        return CreateCoop("CoopLobbyView");
    }

    public GameObject CreateCoopLobbyListItem()
    {
        return CreateCoop("CoopLobbyListItem");
    }

    public GameObject CreateCoopRoomView()
    {
        return CreateCoop("CoopRoomView");
    }

    public GameObject CreateCoopMenuView()
    {
        return CreateCoop("CoopMenuView");
    }

    public GameObject CreateCoopManageView()
    {
        return CreateCoop("CoopManageView");
    }

    public GameObject CreateCoopMemberView()
    {
        return CreateCoop("CoopMemberView");
    }

    public GameObject CreateCoopKickListView()
    {
        return CreateCoop("CoopKickListView");
    }

    public GameObject CreateCoopRewardView()
    {
        return CreateCoop("CoopRewardView");
    }

    public GameObject CreateCoopFieldMap()
    {
        return CreateCoop("FieldMap");
    }

    public GameObject CreateCoopFieldMapPoint()
    {
        return CreateCoop("FieldMapPoint");
    }

    public GameObject CreateCoopFieldMapAvatar()
    {
        return CreateCoop("FieldMapAvatar");
    }

    public GameObject CreateMapStampIcon()
    {
        return CreateCoop("MapStampIcon");
    }

    // 宝箱
    public GameObject CreateCoopTreasureEffect()
    {
        // The co-op map effects are loaded by short asset names from the same Coop folder.
        return CreateCoop("map_tbox");
    }

    // 解放
    public GameObject CreateCoopUnlockEffect()
    {
        return CreateCoop("map_unlock");
    }

    // ダンジョンクリア
    public GameObject CreateCoopDungeonClearEffect()
    {
        return CreateCoop("map_dclr");
    }

    // マップクリア
    public GameObject CreateCoopMapClearEffect()
    {
        return CreateCoop("map_mclr");
    }

    //報酬一覧
    public GameObject CreateCoopRewardListItem()
    {
        // Despite the co-op name, this uses GetPrefab's default type, so the prefab is loaded from
        // the Parts folder.
        return GameObject.Instantiate(GetPrefab("CoopRewardListItem"));
    }
}
