/*
 * Scrolls a grid of cells by moving a dedicated list camera over them, while the cells stay fixed
 * under cellRoot in slots computed from their index, cellNum and cellSize. Touch events from
 * BriterenInputManager drag the camera. On release, a flick found in the recent touch samples
 * starts a decelerating inertia move. Every Update syncs the left-hand camera setting, activates
 * the cells whose rows fall inside the select view, then steps the return, inertia, top and bottom
 * animations. The range runs from topListCameraPosition (captured in Awake or SetListCameraRect)
 * to GetContentsBottomPosition (derived from Count), and SetListCameraPosition ignores moves until
 * Start has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スクロールコントローラー
/// </summary>
public class UIScrollViewController : UITouchController {
	/// <summary>
	/// True scrolls along y and false along x. It picks the axis for every position calculation,
	/// and decides whether cellNum counts columns (vertical) or rows (horizontal).
	/// </summary>
	[SerializeField]
	private bool isVflick = true;

	/// <summary>
	/// Scrolling moves this object's local position, not the cells. In vertical mode, scrolling
	/// down lowers its y. In horizontal mode, scrolling on raises its x.
	/// </summary>
	[SerializeField]
	private GameObject listCameraObject;			// ◆スクロールカメラ

	private Camera listCamera;						// ◆スクロールカメラ
	public Camera ListCamera {
		get {
			return listCamera;
		}
	}
	private tk2dCustomCamera tk2dListCamera;		// ◆スクロールカメラ
	public tk2dCustomCamera Tk2dListCamera {
		get {
			return tk2dListCamera;
		}
	}

	/// <summary>
	/// ResetCellSize reparents every laid-out cell or model under this transform.
	/// </summary>
	[SerializeField]
	private GameObject cellRoot;

	/// <summary>
	/// Shown while the controller is locked and hidden when unlocked. The scroll bar is disabled
	/// and re-enabled only when a mask is assigned.
	/// </summary>
	[SerializeField]
	private GameObject mask;

	public int cellNum = 4;							// スクロールが縦方向の時、コンテンツキューブ(例：顔コンテンツのシェイプ)の横に並ぶ数
													// スクロールが横方向の時、コンテンツキューブの縦に並ぶ数
	public Vector2 cellAnchorOffset = Vector2.zero;	// cellRootコンテンツ表示エリアにて、近づく
													// イメージは左上基準
	public Vector2 cellSize = Vector2.one;			// cellRootコンテンツ表示エリアにて、コンテンツキューブの１つの大きさ

	public bool hasFooter = true;					// フッター

	/// <summary>
	/// Three separate cell stores: plain controller objects, objects added with an optional target,
	/// and models. Each list numbers its grid slots from zero on its own.
	/// </summary>
	List<GameObject> cellArray = new List<GameObject>();
	List<GameObject> cellList = new List<GameObject>();
	List<UIScrollCellModel> modelArray = new List<UIScrollCellModel>();

	public List<GameObject> CellArray {
		get {
			return cellArray;
		}
	}
	public List<GameObject> CellList {
		get {
			return cellList;
		}
	}
	public List<UIScrollCellModel> ModelArray {
		get {
			return modelArray;
		}
	}

	public void Remove(UIScrollCellModel model)
	{
		if (model != null) {
			model.Remove ();
			modelArray.Remove (model);
		}
	}

	public void RemoveAll()
	{
		if (modelArray == null || modelArray.Count == 0) {
			return;
		}

		for (int i = 0; i < modelArray.Count; i++) {
			var model = modelArray [i];
			model.Remove ();
		}

		modelArray.Clear ();
	}

	/// <summary>
	/// Takes the first non-empty list in a fixed priority order. With 3 entries in cellArray and 5
	/// in modelArray it returns 3, and layout, the scroll bar and the bottom bound are all computed
	/// from that one value.
	/// </summary>
	public int Count {
		get {
			if (CellArray != null && CellArray.Count > 0) {
				return CellArray.Count;
			}
			if (CellList != null && CellList.Count > 0) {
				return CellList.Count;
			}
			if (ModelArray != null && ModelArray.Count > 0) {
				return ModelArray.Count;
			}
			return 0;
		} 
	}

	/// <summary>
	/// Assigning an object makes SetSelectCamera use that object's Camera right away for touch and
	/// selection raycasts.
	/// </summary>
	public GameObject SelectCamera {
		set {
			selectCameraObject = value;
			SetSelectCamera ();
		}
	}

	/// <summary>
	/// Overscrolling past the top (y above the top bound) also counts as being at the top.
	/// </summary>
	public bool IsTop {
		get {
			float currentY = listCameraObject.transform.localPosition.y;
			float topY = topListCameraPosition.y;
			return Mathf.Approximately (currentY, topY) || topY < currentY;
		}
	}

	/// <summary>
	/// Overscrolling past the bottom bound (y below it) also counts as being at the bottom.
	/// </summary>
	public bool IsBottom {
		get {
			float currentY = listCameraObject.transform.localPosition.y;
			float bottomY = GetContentsBottomPosition ().y;
			return Mathf.Approximately (currentY, bottomY) || currentY < bottomY;
		}
	}

	/// <summary>
	/// Passed to every cell's Build as its long-press duration in seconds.
	/// </summary>
	[SerializeField]
	private float longSelectTime = 0.6f;

	/// <summary>
	/// Its BoxCollider size is the visible area. It sets the layout origin, page distance, bottom
	/// bound and visible rows, and raycasts against it decide whether a touch may scroll or select.
	/// </summary>
	[SerializeField]
	private GameObject selectView;					// ◆タッチ/セル選択
													// この領域に入ったセルを選択/タッチできる
													// UIScrollView参照

	[SerializeField]
	private GameObject selectCameraObject;

	/// <summary>
	/// Chooses which bound ReturnAnimation snaps to when its timer runs out.
	/// </summary>
	GameUtility.Dir returnDirection = GameUtility.Dir.None;
	Vector3 startMovePosition = Vector3.zero;
	float returnAnimationTime = 0.3f;

	/// <summary>
	/// Constant deceleration for inertia, in units per second squared, used in s = v0·t + ½·a·t².
	/// </summary>
	float inertiaFriction = -800f;
	Vector3 startInertiaPosition = Vector3.zero;
	GameUtility.Dir inertiaDirection = GameUtility.Dir.None;
	Vector3 topListCameraPosition = Vector3.zero;
	Vector3 startCameraPosition = Vector3.zero;
	/// <summary>
	/// Touch samples of type ST_POINT, newest on top. StartMoving seeds it with the touch-down
	/// point, each move pushes one, and inputTouchEnd pops them to find where the flick began.
	/// </summary>
	Stack pointStack = new Stack();

	float scrollAnimationTime = 0.2f;
	Vector3 startScrollCameraPosition = Vector3.zero;

	private Camera selectCamera;
	/// <summary>
	/// Picks the camera in order: the explicit selectCameraObject, then the first Camera found
	/// walking up from this transform, then tk2dCamera.Instance.ScreenCamera, then Camera.main. The
	/// search runs only while selectCamera is still null, so a camera found earlier is kept.
	/// </summary>
	private void SetSelectCamera() {
		if (selectCameraObject != null) {
			selectCamera = selectCameraObject.GetComponent<Camera> ();
		}
		else if (selectCamera == null) {
			Transform tf = this.transform;
			while (tf) {
				if (tf.GetComponent<Camera> ()) {
					break;
				}
				tf = tf.parent;
			}
			if (tf && tf.GetComponent<Camera> ()) {
				selectCamera = tf.GetComponent<Camera> ();
			}
			if (selectCamera == null) {
				if (tk2dCamera.Instance) {
					selectCamera = tk2dCamera.Instance.ScreenCamera;
				}
			}
			if (selectCamera == null) {
				selectCamera = Camera.main;
			}
		}
	}

	BoxCollider selectViewcollider;
	public BoxCollider SelectViewCollider {
		get {
			return selectViewcollider;
		}
	}

	[SerializeField]
	private GameObject scrollBarObject;
	private UIScrollBarController scrollBar;
	[SerializeField]
	private float touchOffset;

	/// <summary>
	/// Re-entrancy guard for the input handlers. Each handler sets it and clears it in a finally
	/// block, so early returns cannot leave it stuck.
	/// </summary>
	private bool isTouching = false;
	/// <summary>
	/// -1 means not yet synced. The isLeftHand setter only ever writes 0 or 1.
	/// </summary>
	private int leftHand = -1;
	private float touchMovelen;
	/// <summary>
	/// True from StartMoving until the touch ends. While set, CheckReturnAnimation leaves the
	/// overscroll alone.
	/// </summary>
	private bool isMoving;
	/// <summary>
	/// Covers the 0.01 s gap between touch-down and StartMoving, and blocks a second touch-down in
	/// that window.
	/// </summary>
	private bool isWaitMoving;
	private bool isReturnAnimation;
	private bool isInertiaAnimation;
	private bool isTopAnimation;
	private bool isBottomAnimation;

	// 開始点
	Vector2 touchDownScreenPosition;
	Vector3 touchDownWorldPosition;
	private float startTime;

	static string TAG = "UIScrollViewController";
	/// <summary>
	/// Minimum flick distance in screen units: 20 when vertical and 40 when horizontal. flickTime
	/// is the oldest sample age, in seconds, still counted toward a flick.
	/// </summary>
	static readonly float VflickLength = 20;
	static readonly float HflickLength = 40;
	static readonly float flickTime = 0.8f;
	float returnAnimationTimer = 0f;
	float returnAnimationLength = 0f;
	float inertiaFirstSpeed = 0f;
	float inertiaAnimationTimer = 0f;
	float inertiaDisplacement = 0f;
	float scrollAnimationTimer = 0f;
	float scrollMoveLength = 0f;

	/// <summary>
	/// Distance past a bound that inertia may travel before it stops and the return animation takes
	/// over.
	/// </summary>
	static readonly float inertiaToReturnOffset = 100f;
	/// <summary>
	/// Converts flick speed in screen units per second into inertia start speed. Speeds below the
	/// minimum start no inertia, and speeds above the maximum are capped.
	/// </summary>
	static readonly float inertiaSensitivity = 0.4f;
	static readonly float inertiaMaxSpeed = 2800f;
	static readonly float inertiaMinSpeed = 300f;
	/// <summary>
	/// Furthest a drag may pull the camera beyond either bound.
	/// </summary>
	static readonly float MaxOverLength = 200f;

	/// <summary>
	/// The getter treats both -1 and 0 as false, so Update needs the leftHand &lt; 0 test to force
	/// the first sync.
	/// </summary>
	bool isLeftHand {
		get {
			return leftHand > 0;
		}
		set {
			leftHand = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Stops animations before locking, then shows the mask and disables the scroll bar if a mask
	/// exists.
	/// </summary>
	public override void OnLock()
	{
		OnLockBase ();
		if (mask != null) {
			UnityUtility.Active (mask);
			if (scrollBar != null) {
				scrollBar.Disable = true;
			}
		}
	}

	/// <summary>
	/// Locks without touching the mask. Animated Top and Bottom use it, and their animations call
	/// OffLock when they finish.
	/// </summary>
	private void OnLockBase()
	{
		Stop ();
		base.OnLock ();
	}

	/// <summary>
	/// Also runs at the end of every top or bottom animation, so the mask is hidden and the bar is
	/// re-enabled then as well.
	/// </summary>
	public override void OffLock()
	{
		base.OffLock ();
		if (mask != null) {
			UnityUtility.Deactive (mask);
			if (scrollBar != null) {
				scrollBar.Disable = false;
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( bool goToTop ) {
		
		// 全セル削除
		Dispose();

		// Jumps without animation. Before Start, SetListCameraPosition ignores the move.
		if (goToTop) {
			// 一番上へ移動
			Top (false, false);
		}
	}

	/// <summary>
	/// 全セル削除
	/// </summary>
	public void Dispose() {
		// Destroys the objects in both GameObject lists and calls Remove on each model, then Clear
		// empties all three lists.
		for( int i = 0 ; i < cellArray.Count ; i++ ) {
			GameObject obj = cellArray[i];
			GameObject.Destroy( obj );
		}
		for( int i = 0 ; i < cellList.Count ; i++ ) {
			GameObject obj = cellList[i];
			GameObject.Destroy( obj );
		}
		for( int i = 0 ; i < ModelArray.Count ; i++ ) {
			UIScrollCellModel model = ModelArray[i];
			model.Remove ();
		}

		Clear();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( bool goToTop, System.Action<GameObject> destAction ) {

		// 全セル削除
		Dispose( destAction );

		if (goToTop) {
			// 一番上へ移動
			Top (false, false);
		}
	}

	/// <summary>
	/// 全セル削除
	/// </summary>
	public void Dispose( System.Action<GameObject> destAction ) {
		// Passes each object to destAction instead of destroying it, when one is given. Models are
		// not touched here and are only dropped from modelArray by Clear.
		for( int i = 0 ; i < cellArray.Count ; i++ ) {
			GameObject obj = cellArray[i];
			if (destAction == null) {
				GameObject.Destroy( obj );
			} else {
				destAction (obj);
			}
		}
		for( int i = 0 ; i < cellList.Count ; i++ ) {
			GameObject obj = cellList[i];
			if (destAction == null) {
				GameObject.Destroy( obj );
			} else {
				destAction (obj);
			}
		}

		Clear();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( bool goToTop, System.Action<UIScrollCellModel> destAction ) {

		// 全セル削除
		Dispose( destAction );

		if (goToTop) {
			// 一番上へ移動
			Top (false, false);
		}
	}

	/// <summary>
	/// 全セル削除
	/// </summary>
	public void Dispose( System.Action<UIScrollCellModel> destAction ) {
		// Handles models only. Objects in cellArray and cellList are not destroyed, just dropped
		// from their lists by Clear.
		for( int i = 0 ; i < ModelArray.Count ; i++ ) {
			UIScrollCellModel model = ModelArray[i];
			if (destAction == null) {
				model.Remove ();
			} else {
				destAction (model);
			}
		}

		Clear();
	}
		
	/// <summary>
	/// クリア
	/// </summary>
	public void Clear() {
		// Empties the lists without destroying anything. It also drops the touched cell and the
		// drag distance, then re-inits the scroll bar, which now sees Count 0.
		cellArray.Clear();
		cellList.Clear();
		modelArray.Clear();
		targetCell = null;
		isMoving = false;
		touchMovelen = 0f;
		InitializedScrollBar();
	}

	/// <summary>
	/// Shifts the top bound along the scroll axis. The bottom bound is derived from the top, so it
	/// moves by the same amount.
	/// </summary>
	public void AddListCameraTopPosition(float len) {
		if (isVflick) {
			topListCameraPosition.y += len;
		} else {
			topListCameraPosition.x += len;
		}
		RecalcScrollBar ();
	}

	/// <summary>
	/// 処理開始
	/// </summary>
	void Awake() {
		// listCameraObject and selectView must be assigned, because these lookups are not
		// null-checked.
		listCamera = listCameraObject.GetComponent<Camera>();
		tk2dListCamera = listCameraObject.GetComponent<tk2dCustomCamera>();

		selectViewcollider = selectView.GetComponent<BoxCollider>();

		if (scrollBarObject != null) {
			scrollBar = scrollBarObject.GetComponent<UIScrollBarController>();
		}

		// The camera's scene position becomes the top bound, so the camera must start out placed
		// at the top.
		topListCameraPosition = listCameraObject.transform.localPosition;
	}

	/// <summary>
	/// 開始
	/// </summary>
	void Start() {

		// The select camera must exist before any touch raycast. isInitialization is set last,
		// which lets SetListCameraPosition and DoGoToIndex proceed.
		SetSelectCamera ();

		SetListCameraRect ();

		InitializedScrollBar ();
		isInitialization = true;

		if (!isLock) {
			if (mask != null) {
				UnityUtility.Deactive (mask);
				if (scrollBar != null) {
					scrollBar.Disable = false;
				}
			}
		}
	}

	[SerializeField]
	Vector3 offsetListCameraPosition = Vector3.zero;										// 表示領域の左上

	bool isInitialization = false;

	/// <summary>
	/// Returns to the old top first so the camera sits at its top before the resolution and offset
	/// change. The position left after AddOffset is then recorded as the new top bound.
	/// </summary>
	public void SetListCameraRect(float x, float y, float offsetX, float offsetY, System.Action setAspect) {
		if (tk2dListCamera == null) {
			return;
		}
		
		Top (false, false);

		offsetListCameraPosition = new Vector3 (offsetX, offsetY, 0f);

		tk2dListCamera.SetForceResolution (x, y, 0f, 0f);

		if (setAspect != null) {
			setAspect.Invoke ();
		}

		SetListCameraRect ();

		topListCameraPosition = listCameraObject.transform.localPosition;
		InitializedScrollBar ();
	}

	/// <summary>
	/// カメラの表示領域の左上端をずらす
	/// </summary>
	private void SetListCameraRect() {
		tk2dListCamera.AddOffset (offsetListCameraPosition.x, offsetListCameraPosition.y);		// 左上端をoffsetだけずらす
	}

	/// <summary>
	/// Passes the current left-hand setting from GameManager to the tk2d list camera.
	/// </summary>
	private void SetListCameraLeftHand(bool isLeftHand_) {
		tk2dListCamera.SetLeftHand (isLeftHand_);
	}

	/// <summary>
	/// Converts the visible row range into item indices and applies it to all three lists. For
	/// example, with cellNum 4, topIndex 2 and endIndex 5, items 8 to 23 are active and the rest
	/// inactive.
	/// </summary>
	public void SetRenderCell()
	{
		// どのセルを表示するか選択
		if (Count < 1) {
			return;
		}

		int topIndex, endIndex;
		GetShowTopEndIndex (out topIndex, out endIndex);
		int showStartIndex = topIndex * cellNum;
		if (showStartIndex < 0) {
			showStartIndex = 0;
		}
		int showEndIndex = (endIndex + 1) * cellNum - 1;
		if (showEndIndex < 0) {
			showEndIndex = 0;
		}

		for (int i = 0; i < CellArray.Count; i++) {
			GameObject obj = CellArray [i];
			if (i < showStartIndex || i > showEndIndex) {
				UnityUtility.Deactive (obj);
			} else {
				UnityUtility.Active (obj);
				ActiveCell (obj);
			}
		}

		for (int i = 0; i < CellList.Count; i++) {
			GameObject obj = CellList [i];
			if (i < showStartIndex || i > showEndIndex) {
				UnityUtility.Deactive (obj);
			} else {
				UnityUtility.Active (obj);
				ActiveCell (obj);
			}
		}

		for (int i = 0; i < ModelArray.Count; i++) {
			UIScrollCellModel model = ModelArray[i];
			if (i < showStartIndex || i > showEndIndex) {
				model.Deactive ();
			} else {
				model.Active ();
			}
		}
	}

	/// <summary>
	/// SetRenderCell runs every Update, so OnShow is called every frame while a cell stays in view,
	/// not just once.
	/// </summary>
	void ActiveCell( GameObject obj ) {
		var scroll = obj.GetComponent<UIScrollCellController> ();
		if (scroll != null) {
			scroll.OnShow ();
		}
	}

	/// <summary>
	/// 定期処理
	/// </summary>
	void Update() {

		// Re-syncs on the first frame (leftHand -1) and whenever the GameManager setting flips.
		if (leftHand < 0 || isLeftHand != GameManager.Instance.isLeftHand) {
			isLeftHand = GameManager.Instance.isLeftHand;
			SetListCameraLeftHand (isLeftHand);
		}

		SetRenderCell ();

		float deltaTime = Time.deltaTime;

		// CheckReturnAnimation may start a return before the steps run. It skips while inertia or
		// a scripted scroll is playing, so those finish or stop before the bounce back begins.
		CheckReturnAnimation();
		ReturnAnimation(deltaTime);
		InertiaAnimation (deltaTime);
		TopAnimation (deltaTime);
		BottomAnimation (deltaTime);
	}


	Vector3 moveEndPosition = Vector3.zero;
	/// <summary>
	/// 戻りアニメーション
	/// </summary>
	private void ReturnAnimation(float deltaTime) {
		if (!isReturnAnimation) {
			return;
		}
		returnAnimationTimer += deltaTime;
		if (returnAnimationTimer < returnAnimationTime) {
			float radian = (90 * returnAnimationTimer / returnAnimationTime) * Mathf.Deg2Rad;
			float distance = Mathf.Sin(radian) * returnAnimationLength;
			if (isVflick) {
				SetListCameraPosition (new Vector3 (startMovePosition.x, startMovePosition.y - distance, startMovePosition.z));
			} else {
				SetListCameraPosition (new Vector3 (startMovePosition.x - distance, startMovePosition.y, startMovePosition.z));
			}
		} else {
			SetListCameraPosition ((returnDirection == GameUtility.Dir.Top) ? topListCameraPosition : GetContentsBottomPosition ());
			EndReturnAnimation ();
		}
	}
	/// <summary>
	/// 戻りアニメーション終了
	/// </summary>
	private void EndReturnAnimation() {
		returnAnimationTimer = 0f;
		isReturnAnimation = false;
	}

	/// <summary>
	/// 慣性アニメーション
	/// </summary>
	private void InertiaAnimation(float deltaTime)
	{
		if (!isInertiaAnimation) {
			return;
		}

		inertiaAnimationTimer += deltaTime;
		float distance = inertiaFirstSpeed * inertiaAnimationTimer + 0.5f * inertiaFriction* Mathf.Pow(inertiaAnimationTimer, 2f);
		if (inertiaDisplacement > distance) {
			EndInertiaAnimation ();
			return;
		}
		inertiaDisplacement = distance;
		// Top inertia lowers y and Bottom raises it. Right lowers x and Left raises it. This keeps
		// inertia in the same direction the drag was moving the camera.
		if (isVflick) {
			if (inertiaDirection == GameUtility.Dir.Bottom) {
				distance *= -1f;
			}
			SetListCameraPosition (new Vector3 (startInertiaPosition.x, startInertiaPosition.y - distance, startInertiaPosition.z));
		} else {
			if (inertiaDirection == GameUtility.Dir.Right) {
				distance *= -1f;
			}
			SetListCameraPosition (new Vector3 (startInertiaPosition.x + distance, startInertiaPosition.y, startInertiaPosition.z));
		}
		// 限界を超えた場合は停止させる
		Vector3 bottomPos = GetContentsBottomPosition ();
		// Each direction is checked against the bound it heads toward. Top lowers y toward the
		// bottom bound, Left raises x toward it, and the others head to the top bound. Moving more
		// than 100 past it ends inertia so the return animation can pull back.
		switch (inertiaDirection) {
		case GameUtility.Dir.Top:
			if (Mathf.Abs (listCameraObject.transform.localPosition.y - bottomPos.y) > inertiaToReturnOffset) {
				if (listCameraObject.transform.localPosition.y < bottomPos.y) {
					EndInertiaAnimation ();
				}
			}
			break;
		case GameUtility.Dir.Bottom:
			if (Mathf.Abs (listCameraObject.transform.localPosition.y - topListCameraPosition.y) > inertiaToReturnOffset) {
				if (listCameraObject.transform.localPosition.y > topListCameraPosition.y) {
					EndInertiaAnimation ();
				}
			}
			break;
		case GameUtility.Dir.Left:
			if (Mathf.Abs (listCameraObject.transform.localPosition.x - bottomPos.x) > inertiaToReturnOffset) {
				if (listCameraObject.transform.localPosition.x > bottomPos.x) {
					EndInertiaAnimation ();
				}
			}
			break;
		case GameUtility.Dir.Right:
			if (Mathf.Abs (listCameraObject.transform.localPosition.x - topListCameraPosition.x) > inertiaToReturnOffset) {
				if (listCameraObject.transform.localPosition.x < topListCameraPosition.x) {
					EndInertiaAnimation ();
				}
			}
			break;
		}
	}

	/// <summary>
	/// トップアニメーション
	/// </summary>
	private void TopAnimation(float deltaTime) {
		if (!isTopAnimation) {
			return;
		}

		scrollAnimationTimer += deltaTime;
		if (scrollAnimationTimer < scrollAnimationTime) {
			float angle= (90 * scrollAnimationTimer) / scrollAnimationTime;
			float distance = Mathf.Sin (Mathf.Deg2Rad * angle) * scrollMoveLength;
			SetListCameraPosition (new Vector3 (startScrollCameraPosition.x, startScrollCameraPosition.y + distance, startScrollCameraPosition.z));
		} else {
			SetListCameraPosition (moveEndPosition);
			scrollAnimationTimer = 0f;
			OffLock ();
			isTopAnimation = false;
		}
	}

	/// <summary>
	/// ボトムアニメーション
	/// </summary>
	private void BottomAnimation(float deltaTime) {
		if (!isBottomAnimation) {
			return;
		}

		scrollAnimationTimer += deltaTime;
		if (scrollAnimationTimer < scrollAnimationTime) {
			float angle= (90 * scrollAnimationTimer) / scrollAnimationTime;
			float distance = Mathf.Sin (Mathf.Deg2Rad * angle) * scrollMoveLength;
			SetListCameraPosition (new Vector3 (startScrollCameraPosition.x, startScrollCameraPosition.y + distance, startScrollCameraPosition.z));
		} else {
			SetListCameraPosition (moveEndPosition);
			scrollAnimationTimer = 0f;
			OffLock ();
			isBottomAnimation = false;
		}
	}

	/// <summary>
	/// 慣性アニメーション終了
	/// </summary>
	private void EndInertiaAnimation()
	{
		inertiaDisplacement = 0f;
		inertiaAnimationTimer = 0f;
		isInertiaAnimation = false;
	}

	/// <summary>
	/// 戻し要求確認
	/// </summary>
	private void CheckReturnAnimation() {
		if (AnimationPlaying || isMoving) {
			return;
		}

		if (isVflick) {
			if (listCameraObject.transform.localPosition.y > topListCameraPosition.y) {
				isReturnAnimation = true;
				returnDirection = GameUtility.Dir.Top;
				startMovePosition = listCameraObject.transform.localPosition;
				returnAnimationTimer = 0f;
				returnAnimationLength = listCameraObject.transform.localPosition.y - topListCameraPosition.y;
			} else {
				Vector3 bottomPos = GetContentsBottomPosition ();
				if (listCameraObject.transform.localPosition.y < bottomPos.y) {
					isReturnAnimation = true;
					returnDirection = GameUtility.Dir.Bottom;
					startMovePosition = listCameraObject.transform.localPosition;
					returnAnimationTimer = 0f;
					returnAnimationLength = listCameraObject.transform.localPosition.y - bottomPos.y;
				}
			}
		} else {
			// In horizontal mode the top bound is the smallest x and the bottom bound the largest,
			// the reverse of the vertical comparisons.
			if (listCameraObject.transform.localPosition.x < topListCameraPosition.x) {
				isReturnAnimation = true;
				returnDirection = GameUtility.Dir.Top;
				startMovePosition = listCameraObject.transform.localPosition;
				returnAnimationTimer = 0f;
				returnAnimationLength = listCameraObject.transform.localPosition.x - topListCameraPosition.x;
			} else {
				Vector3 bottomPos = GetContentsBottomPosition ();
				if (listCameraObject.transform.localPosition.x > bottomPos.x) {
					isReturnAnimation = true;
					returnDirection = GameUtility.Dir.Bottom;
					startMovePosition = listCameraObject.transform.localPosition;
					returnAnimationTimer = 0f;
					returnAnimationLength = listCameraObject.transform.localPosition.x - bottomPos.x;
				}
			}
		}
	}

	/// <summary>
	/// セルを追加する
	/// </summary>
	public void AddCell( UIScrollCellController cell ) {
		BuildCell( cell );
		ResetCellSize( cell, cellArray.Count );
		cellArray.Add( cell.gameObject );
		UnityUtility.Deactive (cell.gameObject);
		InitializedScrollBar(  );
		RecalcBar ();
	}

	/// <summary>
	/// セルを追加する
	/// </summary>
	public void AddCell( GameObject obj, GameObject target = null ) {
		var cell = obj.GetComponent<UIScrollCellController> ();
		if (cell == null) {
			return;
		}
		if (target != null) {
			cell.targetObject = target;
		}
		BuildCell( cell );
		ResetCellSize( cell, cellList.Count );
		cellList.Add( obj );
		UnityUtility.Deactive (obj);
		InitializedScrollBar(  );
		RecalcBar ();
	}

	/// <summary>
	/// セルを追加する
	/// </summary>
	public void AddCell( UIScrollCellModel model ) {
		BuildModel( model );
		ResetCellSize( model, modelArray.Count );
		modelArray.Add( model );
		model.Deactive ();
		InitializedScrollBar(  );
		RecalcBar ();
	}

	/// <summary>
	/// Places slot count in the grid. The origin is the select view's left edge plus half a cell
	/// plus the anchor offset. Vertically, count 6 with cellNum 4 gives column 2, row 1. With view
	/// width 400, cell (100,120) and zero offset, the cell lands at (50, -180).
	/// </summary>
	public void ResetCellSize( UIScrollCellController cell, int count ) {
		Vector2 pos = new Vector2( -selectViewcollider.size.x * 0.5f + cellSize.x * 0.5f + cellAnchorOffset.x, -cellSize.y * 0.5f + cellAnchorOffset.y );
		int ix;
		int iy;
		if (isVflick) {
			ix = count % cellNum;
			iy = count / cellNum;
		} else {
			ix = count / cellNum;
			iy = count % cellNum;
		}
		cell.transform.parent = cellRoot.transform;
		cell.transform.localPosition = new Vector3( pos.x + ix * cellSize.x, pos.y - iy * cellSize.y, 0 );
		InitializedScrollBar(  );
	}
	/// <summary>
	/// Same layout as the controller version, applied through the model's Parent and LocalPosition.
	/// </summary>
	public void ResetCellSize( UIScrollCellModel cell, int count ) {
		Vector2 pos = new Vector2( -selectViewcollider.size.x * 0.5f + cellSize.x * 0.5f + cellAnchorOffset.x, -cellSize.y * 0.5f + cellAnchorOffset.y );
		int ix;
		int iy;
		if (isVflick) {
			ix = count % cellNum;
			iy = count / cellNum;
		} else {
			ix = count / cellNum;
			iy = count % cellNum;
		}
		cell.Parent = cellRoot.transform;
		cell.LocalPosition = new Vector3( pos.x + ix * cellSize.x, pos.y - iy * cellSize.y, 0 );
		InitializedScrollBar(  );
	}
		
	/// <summary>
	/// Content length is the row count, rounded up, times the cell size. For example, 10 items with
	/// cellNum 4 gives 2 full rows plus 1, so 3 × 120 = 360.
	/// </summary>
	private void InitializedScrollBar() {
		if (scrollBar != null) {
			int over = ((Count % cellNum) > 0) ? 1 : 0;
			float contentsLength = isVflick ? cellSize.y * ( Count / cellNum + over ) : cellSize.x * ( Count / cellNum + over );
			scrollBar.Initialize( selectViewcollider.size, contentsLength, isVflick );
		}
	}

	/// <summary>
	/// Re-inits the bar, then passes the camera's signed offset from the top so the bar matches a
	/// moved top bound.
	/// </summary>
	private void RecalcScrollBar() {
		InitializedScrollBar ();

		if (scrollBar != null) {
			Vector3 currentPosition = listCameraObject.transform.localPosition;
			float y = isVflick ? currentPosition.y - topListCameraPosition.y : currentPosition.x - topListCameraPosition.x;
			scrollBar.Move (y );
		}
	}

	/// <summary>
	/// 一番上に移動
	/// </summary>
	public void Top( bool page, bool animated ) {
		Top (page, topListCameraPosition, animated);
	}

	/// <summary>
	/// Page mode moves up one select-view height, capped at the top bound. For example, y -500 with
	/// height 300 and top 0 gives -200. Animated moves lock input until TopAnimation finishes.
	/// Otherwise the camera jumps.
	/// </summary>
	private void Top( bool page, Vector3 endPos, bool animated ) {
		Stop ();

		isReturnAnimation = false;
		returnAnimationTimer = 0f;
		isBottomAnimation = false;
		startScrollCameraPosition = listCameraObject.transform.localPosition;

		if (page) {
			float distance = startScrollCameraPosition.y + selectViewcollider.size.y;
			if (distance > topListCameraPosition.y) {
				distance = topListCameraPosition.y;
			}
			moveEndPosition = new Vector3 (startScrollCameraPosition.x, distance, startScrollCameraPosition.z);
		} else {
			moveEndPosition = endPos;
		}

		if (animated) {
			OnLockBase ();
			scrollMoveLength = moveEndPosition.y - startScrollCameraPosition.y;
			scrollAnimationTimer = 0;
			isTopAnimation = true;
		} else {
			SetListCameraPosition (moveEndPosition);
		}
	}

	/// <summary>
	/// 一番下に移動
	/// </summary>
	public void Bottom( bool page, bool animated ) {
		Bottom (page, GetContentsBottomPosition (), animated);
	}

	/// <summary>
	/// Page mode moves down one view height less backLen, floored at the bottom bound. backLen is 0
	/// in every call shown here.
	/// </summary>
	private void Bottom( bool page, Vector3 endPos, bool animated, float backLen = 0f ) {
		Stop ();

		isReturnAnimation = false;
		returnAnimationTimer = 0f;
		isTopAnimation = false;
		startScrollCameraPosition = listCameraObject.transform.localPosition;

		if (page) {
			float distance = startScrollCameraPosition.y - selectViewcollider.size.y + backLen;
			var bottomPos = GetContentsBottomPosition ();
			if (distance < bottomPos.y) {
				distance = bottomPos.y;
			}
			moveEndPosition = new Vector3 (startScrollCameraPosition.x, distance, startScrollCameraPosition.z);
		} else {
			moveEndPosition = endPos;
		}

		if (animated) {
			OnLockBase ();
			scrollMoveLength = moveEndPosition.y - startScrollCameraPosition.y;
			scrollAnimationTimer = 0;
			isBottomAnimation = true;
		} else {
			SetListCameraPosition (moveEndPosition);
		}
	}

	/// <summary>
	/// Runs as a coroutine so a call made before Start can wait for initialization.
	/// </summary>
	public void GoToIndex( int index, bool animated ) {
		StartCoroutine (DoGoToIndex (index, animated));
	}

	/// <summary>
	/// The target y is top minus anchor minus index rows, kept above the bottom bound. For example,
	/// top 0, cell 120 and index 3 give -360, raised to -200 if that is the bottom. A lower target
	/// goes through Bottom and a higher one through Top.
	/// </summary>
	IEnumerator DoGoToIndex( int index, bool animated ) {
		while (!isInitialization) {
			yield return new WaitForFixedUpdate ();			// 普通ではStart()前に来る
		}
		Vector3 bottomPos = GetContentsBottomPosition ();
		float toPosY = Mathf.Max (topListCameraPosition.y - cellAnchorOffset.y - (cellSize.y * index), bottomPos.y);
		float fromPosY = listCameraObject.transform.localPosition.y;
		Vector3 endPos = new Vector3 (listCameraObject.transform.localPosition.x, toPosY, listCameraObject.transform.localPosition.z);

		if (fromPosY > toPosY) {
			Bottom( false, endPos, animated );
		} else {
			Top( false, endPos, animated );
		}
	}

	/// <summary>
	/// 位置再計算
	/// </summary>
	private void RecalcBar() {
		SetListCameraPosition( listCameraObject.transform.localPosition );
	}

	/// <summary>
	/// 停止
	/// </summary>
	public void Stop() {
		EndInertiaAnimation();
		isTopAnimation = false;
		isBottomAnimation = false;
	}

	/// <summary>
	/// すべての処理、停止
	/// </summary>
	public void AbortMoving() {
		Stop ();
		isTouching = false;
		isMoving = false;
		touchMovelen = 0f;
	}

	/// <summary>
	/// アニメーション中
	/// </summary>
	public bool AnimationPlaying {
		get {
			return (isInertiaAnimation || isTopAnimation || isBottomAnimation);
		}
	}

	/// <summary>
	/// Counts whole rows scrolled past the top, giving 0 when overscrolled. For example, top 0, y
	/// -250 and a 120 cell height give 2.
	/// </summary>
	public int GetShowTopIndex()
	{
		if (isVflick) {
			if (listCameraObject.transform.localPosition.y > topListCameraPosition.y) {
				return 0;
			}
		} else {
			if (listCameraObject.transform.localPosition.x < topListCameraPosition.x) {
				return 0;
			}
		}

		float len = isVflick ? Mathf.Abs (listCameraObject.transform.localPosition.y - cellAnchorOffset.y - topListCameraPosition.y) : Mathf.Abs (listCameraObject.transform.localPosition.x - cellAnchorOffset.x - topListCameraPosition.x);
		int index = isVflick ? (int)(len / cellSize.y) : (int)(len / cellSize.x);
		index = index < 0 ? 0 : index;
		return index;
	}

	/// <summary>
	/// Works in whole units. For example, top 0, y -250, view height 300 and cell 120 give
	/// topIndex_ 250 and endLen 550, so rows 2 to 4 are visible. The cell size along the axis must
	/// be at least 1, or the integer size becomes 0.
	/// </summary>
	public void GetShowTopEndIndex( out int topIndex, out int endIndex )
	{
		int topIndex_ = isVflick ? (int)Mathf.Abs (listCameraObject.transform.localPosition.y - cellAnchorOffset.y - topListCameraPosition.y) : (int)Mathf.Abs (listCameraObject.transform.localPosition.x - cellAnchorOffset.x - topListCameraPosition.x);
		if (isVflick) {
			if (listCameraObject.transform.localPosition.y > topListCameraPosition.y) {
				topIndex_ = 0;
			}
		} else {
			if (listCameraObject.transform.localPosition.x < topListCameraPosition.x) {
				topIndex_ = 0;
			}
		}

		int endLen = isVflick ? topIndex_ + (int)( selectViewcollider.size.y ) : topIndex_ + (int)( selectViewcollider.size.x );

		int size = isVflick ? (int)cellSize.y : (int)cellSize.x;
		topIndex = topIndex_ / size;
		topIndex = next (topIndex);
		endIndex = endLen / size;
		if (endLen % size > 0) {
			endIndex += 1;
		}
		endIndex -= 1;
		endIndex = next (endIndex);

		int next( int index ) {
			return index < 0 ? 0 : index;
		}
	}

	/// <summary>
	/// セルを構築する
	/// </summary>
	private void BuildCell( UIScrollCellController cell ) {

		cell.Build( listCamera, longSelectTime, Count,
			new System.Action<UIScrollCellController>( CellDownEvent ),
			new System.Action<UIScrollCellController>( CellUpEvent ),
			new System.Func<Vector2, bool>( IsEnableSelect ) );

	}
	private void BuildModel( UIScrollCellModel cell ) {

		cell.Build( listCamera, longSelectTime, Count,
			new System.Action<UIScrollCellController>( CellDownEvent ),
			new System.Action<UIScrollCellController>( CellUpEvent ),
			new System.Func<Vector2, bool>( IsEnableSelect ) );
	}

	/// <summary>
	/// Content length is rows times cell size plus the anchor, plus 10 when hasFooter. Shorter
	/// content than the view pins the bottom bound to the top. For example, 10 items, cellNum 4,
	/// cell 120, view 300 and a footer give 370, so the bottom is top minus 80.
	/// </summary>
	Vector3 GetContentsBottomPosition()
	{
		int over = ((Count % cellNum) > 0) ? 1 : 0;
			float contentsLength = isVflick ? cellSize.y * ( Count / cellNum + over ) + cellAnchorOffset.y : cellSize.x * ( Count / cellNum + over ) + cellAnchorOffset.x;;

		float footerOffset = 10f;

		if (hasFooter) {
			contentsLength += footerOffset;

		}

		if (isVflick) {
			if (contentsLength < selectViewcollider.size.y) {
				return topListCameraPosition;
			} else {
				return new Vector3 (topListCameraPosition.x, topListCameraPosition.y - ((contentsLength - selectViewcollider.size.y) + footerOffset) , topListCameraPosition.z);
			}
		} else {
			if (contentsLength < selectViewcollider.size.x) {
				return topListCameraPosition;
			} else {
				return new Vector3 (topListCameraPosition.x + ((contentsLength - selectViewcollider.size.x) + footerOffset), topListCameraPosition.y, topListCameraPosition.z);
			}
		}
	}

	/// <summary>
	/// The cell under the finger. It is set on cell down and cleared on cell up or Clear, and a
	/// long enough drag marks it as scrolling.
	/// </summary>
	UIScrollCellController targetCell;

	/// <summary>
	/// Resets isScrolling so a fresh press starts as a tap until the drag exceeds
	/// sensitivityLength.
	/// </summary>
	private void CellDownEvent( UIScrollCellController cell ) {
		// セル上でタッチされ、その情報がUIScrollCellControllerに伝えられる
		cell.isScrolling = false;
		targetCell = cell;
	}

	private void CellUpEvent( UIScrollCellController source ) {
		targetCell = null;
	}

	/// <summary>
	/// inpute(input.onTouchDown経由)
	/// </summary>

	private void OnEnable() {
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
	}

	private void OnDisable() {
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
	}

	/// <summary>
	/// デバイスが縦置きの時の座標から、横置き時の座標へ
	/// </summary>
	Vector3 convertWorldPosition(Vector3 pos)
	{
		// Rotation=90に対応する必要は今のところない
		return pos;
	}

	/// <summary>
	/// Every camera move goes through here. Before Start it does nothing. Otherwise the scroll bar
	/// gets the signed offset from the top bound before the camera is placed.
	/// </summary>
	private void SetListCameraPosition(Vector3 pos) {
		if (!isInitialization) {
			return;
		}

		if (scrollBar != null) {
			// どれだけ動いたか。scrollBarの方で全体の長さとか計算してる
			float contentsMoving = isVflick ? pos.y - topListCameraPosition.y : pos.x - topListCameraPosition.x;

			// 移動範囲の比率を座標に適用
			scrollBar.Move (contentsMoving);
		}

		listCameraObject.transform.localPosition = pos;
	}

	/// <summary>
	/// Caches the last screen point and result so repeated queries at the same spot skip the
	/// raycasts.
	/// </summary>
	Vector2 beforeSelectScreenPos = Vector3.zero;
	bool isEnableSelect = false;
	/// <summary>
	/// Screen distance from touch-down beyond which a pressed cell is marked as scrolling.
	/// overMoveRate scales drag steps that would end outside the bounds.
	/// </summary>
	readonly float sensitivityLength = 20f;
	readonly float overMoveRate = 0.3f;

	/// <summary>
	/// 選択可能か
	/// </summary>
	private bool IsEnableSelect( Vector2 screenPos ) {
		if (isLock || !IsTouchOK ()) {
			return false;
		}
		if (AnimationPlaying) {
			return false;
		}

		// 同じ位置なら前回の判定を使う
		if (Mathf.Approximately (beforeSelectScreenPos.x, screenPos.x) && Mathf.Approximately (beforeSelectScreenPos.y, screenPos.y)) {
			return isEnableSelect;
		}
		beforeSelectScreenPos = screenPos;

		Ray ray = selectCamera.ScreenPointToRay (new Vector3 (screenPos.x, screenPos.y + touchOffset, 0f));
		RaycastHit hit;
		isEnableSelect = selectViewcollider.Raycast (ray, out hit, 1e+08f) && !Physics.Raycast (ray, hit.distance - 0.01f);
		return isEnableSelect;
	}

	/// <summary>
	/// Records where and when the touch began and the camera's start position. A drag is armed only
	/// when the select view is the frontmost collider, and StartMoving runs 0.01 s later through
	/// Invoke.
	/// </summary>
	private void inputTouchDownEvent( Vector2 pos ) {
		if (isTouching || isLock || isWaitMoving || !IsTouchOK ()) {
			return;
		}

		isTouching = true;
		try {
			pos = new Vector2 (pos.x, pos.y + touchOffset);
			touchDownScreenPosition = pos;

			Vector3 screenPos = touchDownScreenPosition;
			screenPos.z = 0f;
			touchDownWorldPosition = convertWorldPosition (selectCamera.ScreenToWorldPoint (screenPos));
			startTime = Time.time;
			touchMovelen = 0f;
			startCameraPosition = listCameraObject.transform.localPosition;

			// 選択領域の手前に他のコライダーがあればスクロールしない
			Ray ray = selectCamera.ScreenPointToRay (touchDownScreenPosition);
			RaycastHit hit;
			bool isHitSelectView = selectViewcollider.Raycast (ray, out hit, 1e+08f) && !Physics.Raycast (ray, hit.distance - 0.01f);
			if (!isHitSelectView) {
				return;
			}

			isWaitMoving = true;
			Invoke ("StartMoving", 0.01f);
		} finally {
			isTouching = false;
		}
	}

	/// <summary>
	/// Cancels the return and inertia so the finger takes over, and seeds pointStack with the
	/// touch-down sample.
	/// </summary>
	private void StartMoving() {
		EndReturnAnimation ();
		EndInertiaAnimation ();
		pointStack.Clear ();
		pointStack.Push (new GameUtility.ST_POINT (touchDownWorldPosition, touchDownScreenPosition, startTime));
		isMoving = true;
		isWaitMoving = false;
	}

	/// <summary>
	/// Ignored until StartMoving has set isMoving. The step is the world delta from the previous
	/// sample, negated so the content follows the finger.
	/// </summary>
	private void inputTouchMoveEvent( Vector2 pos ) {
		if (isTouching || isLock) {
			return;
		}

		isTouching = true;
		try {
			if (!isMoving) {
				return;
			}

			pos = new Vector2 (pos.x, pos.y + touchOffset);

			// 一定以上動いたらセルのタッチを無効にする
			if (targetCell != null && (pos - touchDownScreenPosition).magnitude > sensitivityLength) {
				targetCell.isScrolling = true;
			}

			Vector3 screenPos = pos;
			screenPos.z = 0f;
			Vector3 worldPos = convertWorldPosition (selectCamera.ScreenToWorldPoint (screenPos));
			GameUtility.ST_POINT lastPoint = (GameUtility.ST_POINT)pointStack.Peek ();
			pointStack.Push (new GameUtility.ST_POINT (worldPos, pos, Time.time));

			float moveLength = -(isVflick ? worldPos.y - lastPoint.worldPos.y : worldPos.x - lastPoint.worldPos.x);

			// 範囲外では動きを鈍くする
			if (isVflick) {
				// A step that would leave the range is scaled by 0.3. For example, 10 units past
				// the bound becomes 3.
				float nextY = startCameraPosition.y + touchMovelen + moveLength;
				if (nextY > topListCameraPosition.y || nextY < GetContentsBottomPosition ().y) {
					moveLength *= overMoveRate;
				}
			} else {
				float nextX = startCameraPosition.x + touchMovelen + moveLength;
				if (nextX < topListCameraPosition.x || nextX > GetContentsBottomPosition ().x) {
					moveLength *= overMoveRate;
				}
			}
			touchMovelen += moveLength;

			// The camera position is the drag start plus the accumulated distance, clamped to 200
			// beyond either bound.
			if (isVflick) {
				float y = startCameraPosition.y + touchMovelen;
				if (y > topListCameraPosition.y + MaxOverLength) {
					y = topListCameraPosition.y + MaxOverLength;
				} else if (y < GetContentsBottomPosition ().y - MaxOverLength) {
					y = GetContentsBottomPosition ().y - MaxOverLength;
				}
				SetListCameraPosition (new Vector3 (startCameraPosition.x, y, startCameraPosition.z));
			} else {
				float x = startCameraPosition.x + touchMovelen;
				if (x < topListCameraPosition.x - MaxOverLength) {
					x = topListCameraPosition.x - MaxOverLength;
				} else if (x > GetContentsBottomPosition ().x + MaxOverLength) {
					x = GetContentsBottomPosition ().x + MaxOverLength;
				}
				SetListCameraPosition (new Vector3 (x, startCameraPosition.y, startCameraPosition.z));
			}
		} finally {
			isTouching = false;
		}
	}

	private void inputTouchUpEvent( Vector2 pos ) {
		inputTouchEnd (pos);
	}

	/// <summary>
	/// Pops samples newest first. The loop stops at a sample older than 0.8 s, at the last
	/// remaining sample, or at a change in direction. flickStartPoint ends as the oldest sample of
	/// the same-direction run.
	/// </summary>
	private void inputTouchEnd( Vector2 pos ) {
		if (isTouching || isLock) {
			return;
		}

		isTouching = true;
		try {
			if (!isMoving) {
				return;
			}

			pos = new Vector2 (pos.x, pos.y + touchOffset);

			// 同じ向きに動いていた区間の始点を探す
			GameUtility.ST_POINT flickStartPoint = GameUtility.ST_POINT.Zero ();
			int flickSign = 0;
			Vector2 prevScreenPos = pos;
			bool isFlick = false;
			while (pointStack.Count > 0) {
				GameUtility.ST_POINT point = (GameUtility.ST_POINT)pointStack.Pop ();
				// Stopping on age or on the last sample counts as a flick only if at least one
				// sample was taken as the start point.
				if (Time.time - point.time > flickTime || pointStack.Count < 1) {
					isFlick = !Mathf.Approximately (flickStartPoint.time, 0f);
					break;
				}

				// Newer minus older screen coordinate, so a positive sign means the finger moved
				// up or right.
				float diff = isVflick ? prevScreenPos.y - point.screenPos.y : prevScreenPos.x - point.screenPos.x;
				int sign = diff > 0f ? 1 : (diff < 0f ? -1 : 0);
				if (flickSign != 0 && sign != 0 && sign != flickSign) {
					isFlick = true;
					break;
				}

				if (sign != 0) {
					flickSign = sign;
				}
				flickStartPoint = point;
				prevScreenPos = point.screenPos;
			}

			// No flick, or no movement along the axis, ends the touch without inertia.
			if (!isFlick || flickSign == 0) {
				return;
			}

			float flickLength = isVflick ? Mathf.Abs (pos.y - flickStartPoint.screenPos.y) : Mathf.Abs (pos.x - flickStartPoint.screenPos.x);
			if (flickLength < (isVflick ? VflickLength : HflickLength)) {
				return;
			}

			// 慣性アニメーション開始
			if (isVflick) {
				inertiaDirection = flickSign > 0 ? GameUtility.Dir.Top : GameUtility.Dir.Bottom;
			} else {
				inertiaDirection = flickSign > 0 ? GameUtility.Dir.Right : GameUtility.Dir.Left;
			}
			float flickDuration = Time.time - flickStartPoint.time;
			// Speed is distance × 0.4 / duration. For example, 150 units in 0.1 s gives 600, which
			// is above the 300 minimum and below the 2800 cap.
			inertiaFirstSpeed = flickLength * inertiaSensitivity / flickDuration;
			if (inertiaFirstSpeed < inertiaMinSpeed) {
				return;
			}
			if (inertiaFirstSpeed > inertiaMaxSpeed) {
				inertiaFirstSpeed = inertiaMaxSpeed;
			}
			startInertiaPosition = listCameraObject.transform.localPosition;
			inertiaAnimationTimer = 0f;
			isInertiaAnimation = true;
		} finally {
			// Always clears the drag so CheckReturnAnimation can act on the next Update.
			isTouching = false;
			isMoving = false;
			touchMovelen = 0f;
		}
	}

	private void inputTouchMoveDeltaEvent( Vector2 dpos ) {
	}

	/// <summary>
	/// A cancelled touch is treated like a release, so it can still start inertia.
	/// </summary>
	private void inputTouchCancelEvent( Vector2 pos ) {
		inputTouchEnd (pos);
	}

	private void inputTouchPinchEvent( float dist ) {
	}

	private void inputTouchFlickEvent( Vector2 pos ) {
	}

	/// <summary>
	/// Sorts only cellArray and reassigns grid slots in the new order. The camera stays where it
	/// is.
	/// </summary>
	public void Sort( IComparer<GameObject> sorter ) {

		if (Count == 0 ) {
			return;
		}

		Stop ();

		// スクロール位置移動はしない

		cellArray.Sort( sorter );

		int count = 0;
		for( int i = 0 ; i < cellArray.Count ; i++ ) {
			GameObject obj = cellArray[i];
			ResetCellSize( obj.GetComponent<UIScrollCellController>(), count++ );
		}

		RecalcBar ();
	}

	/// <summary>
	/// Sorts modelArray and re-lays out every model from slot 0.
	/// </summary>
	public void Sort( IComparer<UIScrollCellModel> sorter ) {
		if (Count == 0) {
			return;
		}

		Stop ();

		modelArray.Sort( sorter );
		int count = 0;
		foreach( UIScrollCellModel cell in modelArray ) {
			ResetCellSize( cell, count++ );
		}
		RecalcBar ();
	}

	/// <summary>
	/// Keeps element 0 in the first slot and sorts the rest behind it.
	/// </summary>
	public void SortWithoutFirst( IComparer<GameObject> sorter ) {

		if (Count == 0) {
			return;
		}

		Stop ();

		GameObject head = cellArray [0];
		cellArray.RemoveAt (0);
		cellArray.Sort( sorter );
		cellArray.Insert (0, head);

		int count = 0;
		for( int i = 0 ; i < cellArray.Count ; i++ ) {
			GameObject obj = cellArray[i];
			ResetCellSize( obj.GetComponent<UIScrollCellController>(), count++ );
		}
		RecalcBar ();
	}

	public void SortWithoutFirst( IComparer<UIScrollCellModel> sorter ) {
		if (Count == 0) {
			return;
		}

		Stop ();

		UIScrollCellModel head = modelArray [0];
		modelArray.RemoveAt (0);
		modelArray.Sort( sorter );
		modelArray.Insert (0, head);

		int count = 0;
		foreach( UIScrollCellModel cell in modelArray ) {
			ResetCellSize( cell, count++ );
		}
		RecalcBar ();
	}

	/// <summary>
	/// Sorts only the index..index+count span, but re-lays out the whole list.
	/// </summary>
	public void SortRange( int index, int count, IComparer<GameObject> sorter ) {
		if (Count == 0) {
			return;
		}

		Stop ();

		cellArray.Sort( index, count, sorter );

		int count_ = 0;
		for( int i = 0 ; i < cellArray.Count ; i++ ) {
			GameObject obj = cellArray[i];
			ResetCellSize( obj.GetComponent<UIScrollCellController>(), count_++ );
		}
		RecalcBar ();
	}

	public void SortRange( int index, int count, IComparer<UIScrollCellModel> sorter ) {
		if (Count == 0) {
			return;
		}

		Stop ();

		modelArray.Sort( index, count, sorter );

		int count_ = 0;
		foreach( UIScrollCellModel cell in modelArray ) {
			ResetCellSize (cell, count_++ );
		}
		RecalcBar ();
	}
}
