/*
 * Builds and keeps the game scene's on-screen controls. The friend and enemy unit views, the yell
 * gauge and the stamp button are instantiated under a root object on their first create call and
 * reactivated on later calls, while the parameter-rate board gets a new instance every call. The
 * yell gauge, the stamp button and the unit views register into the shared bottomGuis list.
 * StartBottomShowAnimation then slides every registered entry in over 0.3 s, advanced from Update,
 * and empties the list at the end, so create calls must come before it. Update also mirrors
 * GameManager's left-hand setting onto the menu and auto-play buttons.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲームシーンのGUIクラス
/// </summary>
public class GameGuiController : MonoBehaviour {

	/// <summary>ユニットビュープレハブ（フレンドBuff管理）</summary>
	public GameObject		UnitViewsPrefab;
	/// <summary>ユニットビュープレハブ　実体の保持先</summary>
	private GameObject		unitViews;

	/// <summary>敵ユニットビュープレハブ</summary>
	public GameObject		EnemyUnitViewsPrefab;
	/// <summary>敵ユニットビュープレハブ　実体の保持先</summary>
	private GameObject		enemyUnitViews;

	/// <summary>エールゲージプレハブ</summary>
	public GameObject		yellGaugePrefab;
	/// <summary>
	/// Kept instance: CreateYellGauge reactivates and reuses it instead of instantiating again, and
	/// Reset leaves it in place.
	/// </summary>
	private GameObject		yellGaugeObj;

	/// <summary>スタンプボタンプレハブ</summary>
	public GameObject		stampBtnPrefab;
	/// <summary>
	/// Kept instance reused by CreateStampBtn; Reset does not destroy it either.
	/// </summary>
	private GameObject		stampBtnObj;

	/// <summary>ノートボードプレハブ</summary>
	public GameObject		noteBoardPrefab;

	/// <summary>
	/// Parents for created views. Unit views, the yell gauge and the stamp button go under
	/// bottomRoot, the enemy view under topRoot, and the parameter-rate board under middleRoot.
	/// </summary>
	public GameObject		frontLayerTopRoot;
	public GameObject		topRoot;
	public GameObject		middleRoot;
	public GameObject		bottomRoot;
	
	/// <summary>チームに所属しているユニット数</summary>
	private bool			allUnits;
	
	/// <summary>trueのときに、状態強制変更される時でもアニメーション（ピックアップ用）</summary>
	private bool			createSelectUnitAnimated;

	/// <summary>左側のアンカー</summary>
	public GameObject LeftAnchor;
	/// <summary>右側のアンカー</summary>
	public GameObject RightAnchor;
	/// <summary>ステータス情報のアンカー</summary>
	public GameObject AttrMap;
	/// <summary>メニューボタン</summary>
	public GameObject MenuBtn;

	/// <summary>左手モード更新（手動）</summary>
	private	bool	isLeftHand = false;
	
	/// <summary>
	/// The leader skill dialog starts hidden whatever state the scene left it in.
	/// </summary>
	void Start ()
	{
		if( lsinfo != null ) {
			lsinfo.Hide();
		}
	}

	/// <summary>
	/// 自動ボタンの位置を更新
	/// </summary>
	private void OnUpdateAutoPlayButtonPosition() {
		// The auto-play button goes to the side opposite the menu button: the right anchor in
		// left-hand mode, the left anchor otherwise, matching the swap Update makes.
		if( isLeftHand ) {
			AutoPlayModule.Instance.OnChangeParentObj( RightAnchor, false );
		}
		else {
			AutoPlayModule.Instance.OnChangeParentObj( LeftAnchor, true );
		}
	}
	
	/// <summary>
	/// リセット
	/// </summary>
	public	void	Reset()
	{
		
		// Only the friend unit view is destroyed, so the next CreateUnitView instantiates a new
		// friend view while the enemy view, yell gauge and stamp button are reused.
		if( unitViews != null ) {
			Destroy ( unitViews );
			unitViews = null;
		}
	}
	
	/// <summary>
	/// ゲーム中表示するスキル情報
	/// </summary>
	public SkillInfoController skillinfo;
	
	/// <summary>
	/// ゲーム中表示する追加スキル情報
	/// </summary>
	public SkillInfoController askillinfo;
	
	/// <summary>
	/// 追加スキル情報取得用アンカー
	/// </summary>
	public GameObject obj_pl_awkpt_anchor_battle;
	
	/// <summary>
	/// 非戦闘時追加スキル情報取得用アンカー
	/// </summary>
	public GameObject obj_pl_awkpt_anchor_nobattle;
	
	
	/// <summary>
	/// リーダースキルの説明
	/// </summary>
	public LeaderSkillDialogViewController lsinfo;

	/// <summary>下部GUIの表示アニメーション中か</summary>
	private bool isBottomShowAnimation;
	/// <summary>下部GUIの表示アニメーションタイマ</summary>
	private float bottomShowAnimationTimer;
	/// <summary>下部GUIの表示アニメーション時間</summary>
	private const float bottomShowAnimationTime = 0.3f;

	/// <summary>入力ロック中か</summary>
	private bool isLocked;

	/// <summary>表示アニメーションする下部GUI</summary>
	private List<IGameGuiShowAnimation> bottomGuis = new List<IGameGuiShowAnimation>( 8 );

	private static readonly string TAG = "GameGuiController";
	
	/// <summary>
	/// スキル情報を表示する
	/// </summary>
	/// <param name='text'>
	/// 説明文
	/// </param>
	public void ShowSkillInfo( string text, string option, string awk_text, string awk_option )
	{
		
		// With main text present, the main panel shows it and the additional panel shows awk_text
		// or is hidden. Without main text, awk_text moves up into the main panel and the
		// additional panel is hidden. If both texts are empty, the main panel is left as it was.
		if( skillinfo != null && !string.IsNullOrEmpty( text ) ) {
			
				skillinfo.Show( text, option );
			if( askillinfo != null && !string.IsNullOrEmpty( awk_text ) ) {
				askillinfo.Show( awk_text, awk_option );
			} else if( askillinfo != null ) {
				askillinfo.Hide();
			}
			
		} else {
			
			if ( skillinfo != null && !string.IsNullOrEmpty( awk_text ) ) {
				skillinfo.Show( awk_text, awk_option );
			}
			
			if( askillinfo != null ) {
				askillinfo.Hide();
			}
		}
		
	}
	
	/// <summary>
	/// 説明情報を非表示にする
	/// </summary>
	public void HideSkillInfo()
	{
		if( skillinfo != null ) {
			skillinfo.Hide();
		}
		
		if( askillinfo != null ) {
			askillinfo.Hide();
		}
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update() {
		// Only a change in GameManager's setting triggers the reparenting, so the anchors are
		// touched once per switch and not every frame. Resetting localPosition to zero snaps the
		// button onto its new anchor.
		if( isLeftHand != GameManager.Instance.isLeftHand ) {
			isLeftHand = GameManager.Instance.isLeftHand;
			if( isLeftHand == true ) {
				MenuBtn.transform.parent = LeftAnchor.transform;
				MenuBtn.transform.localPosition = Vector3.zero;
			} else {
				MenuBtn.transform.parent = RightAnchor.transform;
				MenuBtn.transform.localPosition = Vector3.zero;
			}
			OnUpdateAutoPlayButtonPosition();
		}
		
		BottomObjShowAnimation( Time.deltaTime );
	}

	/// <summary>
	/// When animated, each entry also gets UpdateShowAnimation(0, 0) and the timer restarts.
	/// Without animation only StartShowAnimation runs and bottomGuis is not emptied, because
	/// clearing happens only at the end of an animated run.
	/// </summary>
	public void StartBottomShowAnimation( bool animated ){
		for( int i = 0; i < bottomGuis.Count; i++ ) {
			bottomGuis[i].StartShowAnimation( animated );
			if ( animated ) {
				bottomGuis[i].UpdateShowAnimation( 0.0f, 0.0f );
			}
		}
		if ( animated ) {
			isBottomShowAnimation = true;
			bottomShowAnimationTimer = 0;
		}
	}

	/// <summary>
	/// 下部GUIの表示アニメーション
	/// </summary>
	private void BottomObjShowAnimation( float deltaTime ) {
		if( !isBottomShowAnimation ) {
			return;
		}

		// Rate follows a quarter sine over 0.3 s and offset rises from -100 to 0. For example, at
		// 0.15 s rate = sin(45°) ≈ 0.707 and offset ≈ -29.3.
		bottomShowAnimationTimer += deltaTime;
		if( bottomShowAnimationTimer < bottomShowAnimationTime ) {
			float rate = Mathf.Sin( 90.0f * bottomShowAnimationTimer / bottomShowAnimationTime * Mathf.Deg2Rad );
			float offset = ( rate - 1.0f ) * 100.0f;
			for( int i = 0; i < bottomGuis.Count; i++ ) {
				bottomGuis[i].UpdateShowAnimation( rate, offset );
			}
		} else {
			// The last step forces the fully shown state (1, 0) before EndShowAnimation, so the
			// final pose does not depend on frame timing. The list is then cleared, so the next
			// show animation only includes GUIs that create calls register again.
			for( int i = 0; i < bottomGuis.Count; i++ ) {
				bottomGuis[i].UpdateShowAnimation( 1.0f, 0.0f );
				bottomGuis[i].EndShowAnimation();
			}
			bottomGuis.Clear();
			bottomShowAnimationTimer = 0;
			isBottomShowAnimation = false;
		}
	}
	
	/// <summary>
	/// 現在開かれているダイアログを閉じる
	/// </summary>
	public void Continue()
	{
		// Forwards only to the friend view; the enemy view is not asked to close anything.
		if( unitViews != null ) {
			
			UnitViewRootController unitview = unitViews.GetComponent<UnitViewRootController>();
			unitview.Continue();
		}
	}
	/// <summary>
	/// フレンド表示オブジェクト(現在)取得
	/// 見えてる表示にアクセスができて便利
	/// </summary>
	/// <returns>
	/// UnitViewRootController
	/// </returns>
	public UnitViewRootController GetActiveUnitView()
	{
		// Null before the first CreateUnitView and after Reset destroys the view.
		if( unitViews == null )
			return null;
		
		return unitViews.GetComponent<UnitViewRootController>();
	}

	/// <summary>
	/// 敵ユニット表示オブジェクト取得
	/// </summary>
	public UnitViewRootController GetEnemyUnitView()
	{
		if( enemyUnitViews == null )
			return null;

		return enemyUnitViews.GetComponent<UnitViewRootController>();
	}

	/// <summary>
	/// ユニット表示を作成する
	/// </summary>
	public void CreateUnitView( UnitViewRootController.DelegateHideLS dlgt, GameMainController gmcontroller )
	{
		// A view created earlier may have been deactivated; it is turned back on before being set
		// up again.
		if( unitViews != null && !unitViews.activeSelf ) {
			unitViews.SetActive( true );
		}

		if( unitViews == null ) {
			unitViews = Instantiate( UnitViewsPrefab );
			unitViews.transform.parent = bottomRoot.transform;
			// Co-op games place the friend view 21 units higher than solo games.
			unitViews.transform.localPosition = new Vector3( 0.0f, gmcontroller.IsCoop ? 21.0f : 0.0f, -600.0f );
		}

		// Setup and registration run on every call, whether the instance is new or reused, so each
		// call adds the view's GUIs to bottomGuis for the next show animation.
		UnitViewRootController unitview = unitViews.GetComponent<UnitViewRootController>();
		unitview.Setup( gmcontroller );
		unitview.SetDelegateHideLS( dlgt );
		unitview.SetGameMainController( gmcontroller );
		unitview.RegisterGameBottomGui( bottomGuis );
	}

	/// <summary>
	/// 敵ユニット表示を作成する
	/// </summary>
	public void CreateEnemyUnitView( UnitViewRootController.DelegateHideLS dlgt, GameMainController gmcontroller )
	{
		// Same lifecycle as CreateUnitView, but under topRoot at the origin. It also registers
		// into bottomGuis, so the enemy view takes part in the same show animation.
		if( enemyUnitViews != null && !enemyUnitViews.activeSelf ) {
			enemyUnitViews.SetActive( true );
		}

		if( enemyUnitViews == null ) {
			enemyUnitViews = Instantiate( EnemyUnitViewsPrefab );
			enemyUnitViews.transform.parent = topRoot.transform;
			enemyUnitViews.transform.localPosition = Vector3.zero;
		}

		UnitViewRootController unitview = enemyUnitViews.GetComponent<UnitViewRootController>();
		unitview.Setup( gmcontroller );
		unitview.SetDelegateHideLS( dlgt );
		unitview.SetGameMainController( gmcontroller );
		unitview.RegisterGameBottomGui( bottomGuis );
	}

	/// <summary>
	/// 指定ユニットの表示をアクティブにする
	/// </summary>
	public void ActiveUnitView( int uid )
	{
		// A uid below 1 is ignored, as is any call made before the friend view exists.
		if( uid < 1 || unitViews == null )
			return;

		UnitViewRootController unitview = unitViews.GetComponent<UnitViewRootController>();
		if( unitview != null ) {
			unitview.ActiveView( uid );
		}
	}

	/// <summary>
	/// ユニットの表示を非アクティブにする
	/// </summary>
	public void InactiveUnitView()
	{
		if( unitViews == null )
			return;

		UnitViewRootController unitview = unitViews.GetComponent<UnitViewRootController>();
		if( unitview != null ) {
			unitview.InactiveView();
		}
	}

	/// <summary>
	/// エールゲージを作成する
	/// </summary>
	public YellGaugeViewController CreateYellGauge()
	{
		// A hidden earlier instance is reactivated; a new one is placed at a fixed spot under
		// bottomRoot.
		if( yellGaugeObj != null && !yellGaugeObj.activeSelf ) {
			yellGaugeObj.SetActive( true );
		}

		if( yellGaugeObj == null ) {
			yellGaugeObj = Instantiate( yellGaugePrefab );
			yellGaugeObj.transform.SetParent( bottomRoot.transform );
			yellGaugeObj.transform.localPosition = new Vector3( -284.0f, -76.0f, -610.0f );
		}

		YellGaugeViewController gauge = yellGaugeObj.GetComponent<YellGaugeViewController>();
		// Added on every call, reused or not, so the gauge slides in with the next
		// StartBottomShowAnimation.
		bottomGuis.Add( (IGameGuiShowAnimation)gauge );
		return gauge;
	}

	/// <summary>
	/// スタンプボタンを作成する
	/// </summary>
	public StampButtonController CreateStampBtn()
	{
		if( stampBtnObj != null && !stampBtnObj.activeSelf ) {
			stampBtnObj.SetActive( true );
		}

		if( stampBtnObj == null ) {
			stampBtnObj = Instantiate( stampBtnPrefab );
			stampBtnObj.transform.SetParent( bottomRoot.transform );
			stampBtnObj.transform.localPosition = new Vector3( 265.0f, -48.0f, -610.0f );
		}

		StampButtonController stampBtn = stampBtnObj.GetComponent<StampButtonController>();
		// Every create call unlocks the stamp button before registering it for the show animation.
		stampBtn.IsLock = false;
		bottomGuis.Add( (IGameGuiShowAnimation)stampBtn );
		return stampBtn;
	}

	/// <summary>
	/// パラメータ倍率ボードを作成する
	/// </summary>
	public NoteBoardController CreateParamRateBoard()
	{
		// Unlike the other create methods, each call instantiates a new inactive board and keeps
		// no reference to it, so the caller owns it and must activate it.
		GameObject board = Instantiate( noteBoardPrefab );
		board.transform.SetParent( middleRoot.transform );
		board.transform.localPosition = new Vector3( 0.0f, 250.0f, 0.0f );
		board.name = "ParamRateBoard";
		board.SetActive( false );

		return board.GetComponent<NoteBoardController>();
	}

	/// <summary>
	/// 入力ロック中か
	/// </summary>
	public bool IsLocked
	{
		get { return isLocked; }
	}

	/// <summary>
	/// タッチをロックする
	/// </summary>
	public void OnLock()
	{
		isLocked = true;
		// Active descendants are searched on each call, so controls created after an earlier lock
		// are covered too. The child named AutoPlayIcon stays touchable while the rest is locked.
		UITouchController[] touches = gameObject.GetComponentsInChildren<UITouchController>();
		foreach( UITouchController touch in touches ) {
			if( touch != null && touch.name != "AutoPlayIcon" ) {
				touch.OnLock();
			}
		}
	}

	/// <summary>
	/// タッチのロックを解除する
	/// </summary>
	public void OffLock()
	{
		isLocked = false;
		// Unlocking covers every found control, AutoPlayIcon included.
		UITouchController[] touches = gameObject.GetComponentsInChildren<UITouchController>();
		foreach( UITouchController touch in touches ) {
			touch.OffLock();
		}
	}

	/// <summary>
	/// タッチ情報を表示しているか
	/// </summary>
	public bool IsShowingSomeTouchInfo
	{
		get
		{
			// True if either the friend view or the enemy view reports touch info on screen; the
			// friend view is checked first.
			if( unitViews != null ) {
				UnitViewRootController unitview = unitViews.GetComponent<UnitViewRootController>();
				if( unitview != null && unitview.IsShowingSomeTouchInfo ) {
					return true;
				}
			}

			if( enemyUnitViews != null ) {
				UnitViewRootController enemyview = enemyUnitViews.GetComponent<UnitViewRootController>();
				if( enemyview != null && enemyview.IsShowingSomeTouchInfo ) {
					return true;
				}
			}

			return false;
		}
	}


}
