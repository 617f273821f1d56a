/*
 * Shows one guild member's main unit and up to three sub units, under a shared header and a user
 * info panel that toggles between points and achievements. Setup must store the member before
 * Initialize reads it to build unit models, fill the property panels and hide empty sub slots.
 * Once the slide-in finishes, the asset bundles for the collected unit ids are loaded, and each
 * load callback creates animations for slots that have a model but no animation yet. Finish hides
 * the header and the unit detail, and only after the slide-out destroys every slot animation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ギルドプレイヤー詳細ビューコントローラ
/// </summary>
public class GuildPlayerDetailViewController
	:UIViewController
	 , IContentsHeaderView
{
	#region Constants
	/// <summary> TAG </summary>
	private const string TAG = "GuildPlayerDetailViewController";
	#endregion
	#region Serialize variables
	/// <summary> 共通ヘッダ </summary>
	public GameObject headerPrefab = null;
	
	/// <summary> ユニットステータス</summary>
	public GameObject[] unitPropertiesObj = null;
	
	/// <summary> 表示ユニットアニメ </summary>
	public GameObject[] unitObjs = null;

	/// <summary> 属性表示 </summary>
	public GameObject[] unitBattleIconsObj = null;
	#endregion
	#region Member variables
	/// <summary> 共通ヘッダ コントローラ </summary>
	private ContentsHeaderViewController headerView;

	/// <summary> ユニットステータス 配列</summary>
	private UnitPropertyController[] unitProperties = null;
	
	/// <summary> スライドアニメ </summary>
	private UISlideAnimController mSlideAnimController;

	/// <summary> ユニット詳細 </summary>
	private UnitDetailViewDelegate unitDetailView = null;
	
	/// <summary> ギルドメンバーModel </summary>
	private GuildMemberModel guildMemberModel = null;
	
	/// <summary> 共通ヘッダオブジェクト </summary>
	private GameObject headerObject = null;

	/// <summary> ユーザデータ表示 </summary>
	[SerializeField]
	private UserInfoPanelController userInfos = null;

	/// <summary> アセット読み込みヘルパー</summary>
	private AssetBundleHelper assetHelper = null;

	/// <summary> 実績 or ポイント </summary>
	private bool userInfoBp = false;
	
	/// <summary> ユニットアニメ表示オブジェ </summary>
	private GameObject [] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX] ;

	/// <summary> ユニットModel </summary>
	private UnitModel [] unitModels = new UnitModel[4];
	#endregion
	
	#region MonoBehaviour methods
	/// <summary>
	/// awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.mSlideAnimController = this.gameObject.GetComponent<UISlideAnimController>();
		this.unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);

		// unitProperties runs parallel to unitPropertiesObj; Initialize indexes entries 0 to 3, so
		// at least four property objects are expected.
		this.unitProperties = new UnitPropertyController[unitPropertiesObj.Length];
		for (int cnt = 0; cnt < this.unitPropertiesObj.Length; ++cnt)
		{
			this.unitProperties[cnt] = this.unitPropertiesObj[cnt].GetComponent<UnitPropertyController>();
		}

		this.assetHelper = AssetBundleHelper.Create(this.gameObject);
	}

	/// <summary>
	/// start
	/// </summary>
	protected override void Start()
	{
		// Hides instantly, without animation, so the view stays off screen until Initialize slides
		// it in.
		this.mSlideAnimController.Hide(false, null);
		base.Start();
	}

	/// <summary>
	/// 外部に、このビューの設定を公開します。
	/// （現在、このビュー独自で値を取得できないため）
	/// </summary>
	/// <param name='_guildMemberModel'>
	/// 表示するギルドメンバー
	/// </param>
	public void Setup(GuildMemberModel _guildMemberModel)
	{
		guildMemberModel = _guildMemberModel;
	}
	#endregion
	
	#region UIViewController methods
	
	/// <summary>
	/// オブジェクト生成.
	/// </summary>
	private void CreateHeader()
	{
		// The header is built only once; later Initialize calls reuse it and only call Show on it
		// again.
		if (this.headerObject != null) return;

		this.headerObject = GameObject.Instantiate(this.headerPrefab);
		headerObject.transform.parent = this.gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		
		// 初期化
		this.headerView = this.headerObject.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		
		// テロップ
		this.headerView.SetTilte("mbg_f_pss", false);
		
		// 位置のオフセット
		this.headerView.SetOffset(-50.0f, 290.0f);
		
		// Every new header starts on achievements (userInfoBp false), and the change button sprite
		// is set to match before the panel is refreshed.
		this.userInfoBp = false;
		SetButton(this.userInfoBp);
		//ステータス表示更新
		this.UpdateInfos();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated); 
		// CreateHeader has to run before headerView.Show, because headerView is only assigned
		// inside it.
		this.CreateHeader();
		this.headerView.Show(animated);
		
		// The member comes from Setup and is read below without a null check, so Setup must be
		// called before the view is initialized.
		GuildMemberModel model = guildMemberModel;
		
		this.userInfos.Setup(model);

		List<int> ids = new List<int>();
		
		// Slot 0 always gets the main unit, and its id is always added to the load list; the sub
		// slots are used only when their id is non-zero.
		this.unitModels[0] = UnitModel.GetUnitModel(model.lMid, 0, model.lMonLv, model.lMonSlv, 0, 0, 0, null, null, 0);
		this.unitProperties[0].SetupWithDetailBadge(this.unitModels[0]);
		ids.Add(model.lMid);


		// A sub id of 0 marks an empty slot: its panel is cleared, its model is nulled and its
		// object is hidden. For example, with sub2Mid = 0 the id list holds only the main, sub1
		// and sub3 ids.
		if (model.sub1Mid != 0) {
			this.unitObjs[1].SetActive(true);
			this.unitModels[1] = UnitModel.GetUnitModel(model.sub1Mid, 0, model.sub1Lv, model.sub1Slv, 0, 0, 0, null, null, 0);
			this.unitProperties[1].SetupWithDetailBadge(this.unitModels[1]);
			ids.Add(model.sub1Mid);
		} else {
			this.unitProperties[1].Clear();
			this.unitModels[1] = null;
			this.unitObjs[1].SetActive(false);
		}
		
		if (model.sub2Mid != 0) {
			this.unitObjs[2].SetActive(true);
			this.unitModels[2] = UnitModel.GetUnitModel(model.sub2Mid, 0, model.sub2Lv, model.sub2Slv, 0, 0, 0, null, null, 0);
			this.unitProperties[2].SetupWithDetailBadge(this.unitModels[2]);
			ids.Add(model.sub2Mid);
		} else {
			this.unitProperties[2].Clear();
			this.unitModels[2] = null;
			this.unitObjs[2].SetActive(false);
		}

		if (model.sub3Mid != 0) {
			this.unitObjs[3].SetActive(true);
			this.unitModels[3] = UnitModel.GetUnitModel(model.sub3Mid, 0, model.sub3Lv, model.sub3Slv, 0, 0, 0, null, null, 0);
			this.unitProperties[3].SetupWithDetailBadge(this.unitModels[3]);
			ids.Add(model.sub3Mid);
		} else {
			this.unitProperties[3].Clear();
			this.unitModels[3] = null;
			this.unitObjs[3].SetActive(false);
		}

		// Unit bundles start loading only after the slide-in completes; the closure captures the
		// id list built above.
		this.mSlideAnimController.Show(animated, delegate() {
			this.FinishShowAnimation();
			this.assetHelper.LoadUnitAssetBundle(ids, OnCreateUnitAnim);
		});
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if (this.headerView != null)
		{
			this.headerView.Hide(animated);
		}
		// Slot animations are destroyed inside the slide-out callback, so they stay visible while
		// the view hides.
		this.unitDetailView.Close();
		this.mSlideAnimController.Hide(animated, delegate() { 
			for(int cnt = 0; cnt < DeckModel.DECK_SLOT_NUM_MAX; ++cnt)
			{
				this.DestroyUnitAnim(cnt);
			}
			this.FinishHideAnimation();
		});
	}

	#endregion

	#region Message handlers

	/// <summary>
	/// ユニットセル長押したメッセージハンドラ
	/// </summary>
	public void RecievedCellLongMessage(GameObject obj)
	{
		// Long presses are ignored during animation, and the detail view opens only when the
		// pressed object carries a UnitCellController.
		if (this.IsAnimation()) return;
		
		UnitCellController cc = obj.GetComponent<UnitCellController>();
		if (cc != null)
		{
			this.unitDetailView.Open(cc.unitModel, null);
		}
	}
	
	
	/// <summary>
	/// [override] 戻るサインを受信。戻れる場合は、明示的に true を返します。
	/// </summary>
	public override bool BackMessage(bool goToTop = false)
	{
		// The result is whatever the unit detail view answers; goToTop is not used.
		return this.unitDetailView.BackMessage();
	}
	#endregion
	
	#region Unit assetbundle load
	/// <summary>
	/// ユニットアニメ読み込み完了コールバック
	/// </summary>
	/// <param name="id">ユニット ID</param>
	void OnCreateUnitAnim(int id)
	{
		// Locking on this lets only one callback at a time run CreateUnitAnim.
		lock(this)
		{
			CreateUnitAnim();			
		}
	}

	/// <summary>
	/// ユニットアニメ作成
	/// </summary>
	void CreateUnitAnim()
	{
		// Runs once per loaded id but scans every slot. A slot gets its animation on the first
		// call where its id is cached, and a non-null unitAnims entry prevents a duplicate.
		// Example: with ids {10, 20}, loading 10 animates slot 0; loading 20 then skips slot 0 and
		// animates slot 1.
		UnitFactory factory = UnitFactory.Instance;
		for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i)
		{
			UnitModel unitModel = this.unitModels[i];
			// Initialize clears unitModels entries for sub slots that are now 0, so those slots
			// are skipped here.
			if (unitModel == null || this.unitAnims[i] != null) continue;
			if (factory.CachedKey(unitModel.Id))
			{
				this.unitAnims[i] = factory.CreateUnitAnim(unitModel.Id, true, this.unitBattleIconsObj[i], GameUtility.MENU_UNIT_ANIM_SCALE);
				// If creation returns null the slot stays empty, so a later callback can try
				// again.
				if(this.unitAnims[i] == null) continue;
				AnimationController ac = this.unitAnims[i].GetComponent<AnimationController>();
				ac.Flip = unitModel.Dir == 1;
			}
		}
	}

	/// <summary>
	/// ユニットアニメ破棄
	/// </summary>
	/// <param name="slot">スロットID</param>
	private void DestroyUnitAnim(int slot)
	{
		if (unitAnims[slot] != null)
		{
			UnitFactory.Instance.DestroyUnitAnim(unitAnims[slot]);
			unitAnims[slot] = null;
		}
	}
	
	/// <summary>
	/// バインドボタン表示変更処理
	/// </summary>
	public void ChangeMessage(int index)
	{
		if (this.IsAnimation()) return;
		SoundManager.Instance.PlayOK();
		
		// The flag flips first; SetButton and UpdateInfos then both read it, so the button sprite
		// and the panel switch together.
		this.userInfoBp = !this.userInfoBp;
		this.SetButton(this.userInfoBp);
		
		this.UpdateInfos();
	}
	
	/// <summary>
	/// スクロールトップ.
	/// </summary>
	public void TopMessage(bool page)
	{
		if (this.IsAnimation()) return;
	}
	
	/// <summary>
	/// スクロールボトム.
	/// </summary>
	public void BottomMessage(bool page)
	{
		if (this.IsAnimation()) return;
	}
	
	/// <summary>
	/// ボタン更新処理
	/// </summary>
	private void SetButton (bool onBp)
	{
		// While points are shown the button uses "mbg_b_syogo"; otherwise it uses
		// "mbg_b_kakutoku".
		string spriteName = ((onBp) ? "mbg_b_syogo" : "mbg_b_kakutoku");
		this.headerView.SetChangeButtonSprite(spriteName);
	}
	
	/// <summary>
	/// すてーたす表示
	/// </summary>
	private void UpdateInfos() 
	{
		if (this.userInfoBp) {
			this.userInfos.ShowPoints();
		} else {
			this.userInfos.ShowAchievements();
		}
	}
	#endregion
}
