/*
 * Scrolls a list camera over scaled content by dragging, continues the motion with decelerating
 * flick inertia, and supports immediate, animated or pinch zoom. Touch events arrive from
 * BriterenInputManager while the component is enabled. A touch-down counts only if it hits the
 * selectView collider first; StartMoving then seeds a history stack. Each move pushes a point and
 * places the camera at its start position plus the summed world delta. On release, the stack is
 * walked backwards to find where the flick began, and inertia is set up from it. Update applies
 * inertia and zoom each frame. SetZoomInternal rebuilds listCameraRect, which bounds every camera
 * placement.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// カメラでドラッグする画面を制御するので、表示する画面とタッチ画面にそれぞれのカメラを描画領域全体に設定することが必要です。
//  前提条件
//  UITouchControllerを継承している事、及びUIDragViewControllerのクラスを継承していることが前提になります。画面スクロールの流れ
//  １）スクロールタッチが開始
//  ２）タッチ量で画面スクロール
//  ３）タッチを離した
//  ４）慣性アニメーション
/// </summary>
public class UIDragViewController : UITouchController, System.IDisposable
{
	/// <summary>慣性を掛ける最低距離</summary>
	private static readonly float FlickLength = 20;
	/// <summary>0.8秒以内の移動を判定する</summary>
	private static readonly float FlickTime = 0.8f;
	/// <summary>速さに対する初速の感度</summary>
	private static readonly float InertiaSensitivity = 0.4f;
	/// <summary>慣性の最大速度</summary>
	private static readonly float InertiaMaxSpeed = 2800;
	/// <summary>慣性の最低速度</summary>
	private static readonly float InertiaMinSpeed = 300;

	/// <summary>タッチ開始時の画面における位置</summary>
	private Vector2 touchDownScreenPosition;
	/// <summary>タッチ開始時のワールド座標における位置</summary>
	private Vector3 touchDownWorldPosition;
	/// <summary>タッチ移動の履歴</summary>
	private readonly Stack pointStack = new Stack();

	/// <summary>画面位置の感度（感度以内の時に移動しない）</summary>
	private static readonly float SensitivityLength = 20f;

	/// <summary>カメラの移動範囲</summary>
	private Rect listCameraRect = new Rect();
	/// <summary>リストカメラ位置補正 </summary>
	[SerializeField]
	private Vector3 offsetListCameraPosition = Vector3.zero;

	/// <summary>コンテンツサイズ</summary>
	private Vector2 contentsSize = Vector2.zero;

	/// <summary>セルの長押し判定時間</summary>
	[SerializeField]
	private float longSelectTime = 0.6f;

	/// <summary>選択中ボタン</summary>
	private UIScrollCellController targetCell = null;

	/// <summary>移動した長さ</summary>
	private Vector3 touchMovelen = Vector3.zero;
	/// <summary>移動スタート時のカメラ位置</summary>
	private Vector3 startCameraPosition = Vector3.zero;

	/// <summary>選択リージョン </summary>
	[SerializeField]
	private GameObject selectView;
	/// <summary>カメラ選択位置補正</summary>
	[SerializeField]
	private float touchOffset;

	/// <summary>タッチ中</summary>
	private bool isTouching = false;
	/// <summary>移動中</summary>
	private bool isMoving = false;
	/// <summary>移動待ち</summary>
	private bool isWaitMoving = false;
	/// <summary>タッチ開始時間</summary>
	private float startTime = -1.0f;

	/// <summary>慣性アニメーション中</summary>
	private bool isInertiaAnimation = false;
	/// <summary>慣性の加速度</summary>
	private float inertiaAcceleration = -1000f;
	/// <summary>慣性の初速度</summary>
	private float inertiaSpeed;
	/// <summary>慣性の方向</summary>
	private Vector2 inertiaDirection;

	/// <summary>リストカメラ</summary>
	[SerializeField]
	private GameObject listCameraObject;
	/// <summary>
	/// Taken from listCameraObject in Awake; tk2dListCamera must also be found there, since most
	/// positioning reads its forceResolution.
	/// </summary>
	private Camera listCamera = null;
	private tk2dCustomCamera tk2dListCamera = null;

	[SerializeField]
	private GameObject selectCameraObject = null;
	private Camera selectCamera = null;

	private BoxCollider selectViewcollider = null;

	/// <summary>コンテンツルート</summary>
	[SerializeField]
	private GameObject contensRoot;
	/// <summary>現在のズーム倍率</summary>
	private float currentZoomRatio = 1;
	/// <summary>目標のズーム倍率</summary>
	private float targetZoomRatio = 1;
	/// <summary>
	/// Seconds left in an animated zoom; zero or less makes the next ZoomUpdate jump straight to
	/// the target.
	/// </summary>
	private float zoomTimer = 0;

	// 左右反転状態
	private int leftHand = -1;
	private bool isLeftHand
	{
		get { return 0 < leftHand; }
		set { leftHand = value ? 1 : 0; }
	}

	public event System.Action<float> OnZoomUpdate;

	public static float PinchCoefficient
	{
		get { return pinchCoefficient; }
		set { pinchCoefficient = value; }
	}

	/// <summary>
	/// Static, so a change through PinchCoefficient affects every instance.
	/// </summary>
	private static float pinchCoefficient = Defs.Coop.PinchCoefficient;
	/// <summary>
	/// Both limits start at 1 and only matter after EnablePinchZoom sets them.
	/// </summary>
	private float minZoomRatio = 1;
	private float maxZoomRatio = 1;
	private bool pinchEnable = false;

	public Camera ListCamera { get { return this.listCamera; } }
	public tk2dCustomCamera Tk2dListCamera { get { return this.tk2dListCamera; } }

	public GameObject SelectCamera
	{
		set
		{
			selectCameraObject = value;
			SetSelectCamera();
		}
	}

	public BoxCollider SelectViewCollider
	{
		get { return selectViewcollider; }
	}

	/// <summary>ズーム中</summary>
	public bool IsZooming
	{
		get { return this.targetZoomRatio != this.currentZoomRatio; }
	}

	/// <summary>アニメーション再生中</summary>
	public bool AnimationPlaying
	{
		get { return this.isInertiaAnimation; }
	}

	/// <summary>ロック時は慣性を停止する</summary>
	public override void OnLock()
	{
		// Stops inertia before the base lock runs, so the camera does not keep sliding while
		// locked.
		this.OnLockBase();
	}

	public override void OffLock()
	{
		base.OffLock();
	}

	private System.Func<bool> validator;

	public void SetValidator(System.Func<bool> validator_)
	{
		validator = validator_;
	}

	/// <summary>本クラスはPrefabからInstantiateして利用するためAwakeで初期化する</summary>
	private void Awake()
	{
		listCamera = listCameraObject.GetComponent<Camera>();
		tk2dListCamera = listCameraObject.GetComponent<tk2dCustomCamera>();
		selectViewcollider = selectView.GetComponent<BoxCollider>();
		// An empty Rect at the origin pins the camera to (0,0) until SetZoomInternal builds the
		// real range.
		this.listCameraRect = new Rect();
	}

	public void Initialize()
	{
		// Only resets drag state; camera, zoom and content are kept.
		Dispose();
	}

	/// <summary>選択カメラとリストカメラ位置の設定</summary>
	private void Start()
	{
		SetSelectCamera();
		SetListCameraRect();
	}

	public void Dispose()
	{
		this.Clear();
	}

	/// <summary>タッチ判断へ来ているキューを削除し、有効判定中のボタン選択をクリア</summary>
	public void Clear()
	{
		targetCell = null;
		isMoving = false;
		this.touchMovelen = Vector3.zero;
	}

	/// <summary>リストカメラの範囲を設定する</summary>
	public void SetListCameraRect(float x, float y, float offsetX, float offsetY, System.Action setAspect)
	{
		if (this.tk2dListCamera == null)
		{
			return;
		}

		this.offsetListCameraPosition = new Vector3(offsetX, offsetY, 0);

		// Gives the list camera a fixed resolution; offsets and limits below are computed from
		// forceResolution.
		this.tk2dListCamera.SetForceResolution(x, y, 0.0f, 0.0f);

		if (setAspect != null)
		{
			setAspect();
		}

		// カメラ位置の補正
		SetListCameraRect();
		// The movement rect is reset and then rebuilt at the ratio in use for the new resolution.
		this.listCameraRect = new Rect();
		var ratio = this.currentZoomRatio;
		// SetZoomInternal acts only when the ratio differs from currentZoomRatio, so zeroing it
		// forces a rebuild at the same ratio.
		this.currentZoomRatio = 0;
		this.SetZoomInternal(ratio);
	}

	/// <summary>コンテンツ設定</summary>
	public void SetContent(GameObject contentObj, float width, float height, float zoomRatio)
	{
		this.contentsSize = new Vector2(width, height);
		contentObj.transform.parent = this.contensRoot.transform;
		contentObj.transform.SetLocalPosition(Vector3.zero);
		GameUtility.ChangeLayersRecursively(contentObj, this.contensRoot.layer);		// レイヤー変更
		// Zeroed for the same reason, so the new content size is applied even if zoomRatio equals
		// the old ratio.
		this.currentZoomRatio = 0;
		SetZoom(zoomRatio);
	}

	/// <summary>コンテンツのズーム倍率を取得する</summary>
	public float GetZoom()
	{
		// The zoom is read back from the content root's scale, which SetZoomInternal writes before
		// SetCameraPos uses it.
		return this.contensRoot.transform.localScale.x;
	}

	/// <summary>コンテンツのズーム倍率を変更する</summary>
	public void SetZoom(float ratio)
	{
		this.targetZoomRatio = ratio;
		this.SetZoomInternal(ratio);
	}

	/// <summary>コンテンツのズーム倍率を変更する(アニメーションあり)</summary>
	public void SetZoom(float ratio, float time)
	{
		this.targetZoomRatio = ratio;
		this.zoomTimer = time;
	}

	/// <summary>カメラ位置を取得する</summary>
	public Vector3 GetCameraPos()
	{
		var pos = this.listCameraObject.transform.localPosition;
		var zoom = this.GetZoom();
		// Converts the camera position to unzoomed content coordinates by adding half the
		// resolution and dividing by zoom. Example: resolution width 640, pos.x -320, zoom 2 gives
		// (-320+320)/2 = 0.
		pos.x = (pos.x + this.tk2dListCamera.forceResolution.x / 2.0f) / zoom;
		pos.y = (pos.y + this.tk2dListCamera.forceResolution.y / 2.0f) / zoom;
		return pos;
	}

	/// <summary>カメラ位置を変更する</summary>
	public void SetCameraPos(Vector3 pos)
	{
		var zoom = this.GetZoom();
		// Inverse of GetCameraPos: 0 at zoom 2 with width 640 gives 0*2-320 = -320, and the result
		// is then clamped to listCameraRect.
		pos.x = pos.x * zoom - this.tk2dListCamera.forceResolution.x / 2.0f;
		pos.y = pos.y * zoom - this.tk2dListCamera.forceResolution.y / 2.0f;
		this.SetListCameraPosition(pos);
	}

	/// <summary>移動できる領域を大きくする</summary>
	public void AddListCameraRectHeight(float len)
	{
		// Re-setting the same position re-clamps the camera to the enlarged range. Any later
		// SetZoomInternal call rebuilds the rect and drops this added height.
		this.listCameraRect.height += len;
		Vector2 pos = this.GetCameraPos();
		this.SetCameraPos(pos);
	}

	/// <summary>強制的に終了する</summary>
	public void Stop()
	{
		EndInertiaAnimation();
	}

	/// <summary>長押し判定を追加する</summary>
	public void BuildCell(UIScrollCellController cell, GameObject target)
	{
		if (cell == null)
		{
			return;
		}

		if (target != null)
		{
			cell.targetObject = target;
		}
		// The target, if given, is stored on the cell before registration; a null cell is ignored.
		BuildCell(cell);
	}

	public void EnablePinchZoom(float minZoomRatio_, float maxZoomRatio_)
	{
		pinchEnable = true;
		minZoomRatio = minZoomRatio_;
		maxZoomRatio = maxZoomRatio_;
	}

	public void DisablePinchZoom()
	{
		pinchEnable = false;
	}

	private void OnEnable()
	{
		// These are static events, so OnDisable must remove the same handlers or the disabled
		// instance would keep receiving touches.
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchPinchEvent += this.inputTouchPinchEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchPinchEvent -= this.inputTouchPinchEvent;
	}

	private void Update()
	{
		// 左右反転のチェック
		if (this.leftHand < 0 || this.isLeftHand != GameManager.Instance.isLeftHand)
		{
			this.isLeftHand = GameManager.Instance.isLeftHand;
			this.SetListCameraLeftHand(this.isLeftHand);
		}

		var deltaTime = Time.deltaTime;
		this.InertiaAnimation(deltaTime);
		this.ZoomUpdate(deltaTime);
	}

	private bool IsValid()
	{
		return validator == null || validator();
	}

	/// <summary>タッチ開始</summary>
	private void inputTouchDownEvent(Vector2 pos)
	{
		if (!IsValid()) return;

		// isWaitMoving rejects a second touch-down that arrives before StartMoving has run for the
		// first.
		if (this.isTouching || isLock || isWaitMoving || !IsTouchOK())
		{
			return;
		}
		this.isTouching = true;
		try
		{
			// touchOffset shifts every touch position in y, and it is applied the same way in move
			// and end, so the stored history stays consistent.
			pos = new Vector2(pos.x, pos.y + this.touchOffset);

			// ドラッグ判定開始
			this.touchDownScreenPosition = pos;
			Vector3 worldPoint = this.touchDownScreenPosition;
			worldPoint.z = 0;
			this.touchDownWorldPosition = this.selectCamera.ScreenToWorldPoint(worldPoint);
			this.startTime = Time.time;
			this.touchMovelen = Vector3.zero;
			// Camera placement during the drag is measured from this position, not moved step by
			// step.
			this.startCameraPosition = this.listCameraObject.transform.localPosition;

			var selectRaycast = this.selectCamera.ScreenPointToRay(this.touchDownScreenPosition);
			RaycastHit selectHit; bool checkOK = false;
			if (this.selectViewcollider.Raycast(selectRaycast, out selectHit, 100000000f))          //中を通過するスプライトでも選べてしまう現象を修正
			{
				// カメラから自身ヒットポジションまでにColliderがあるかをチェック
				if (!Physics.Raycast(selectRaycast, selectHit.distance - 0.01f /* 自身とかのマージンをとる */ ))
				{
					checkOK = true;
				}
			}
			if (!checkOK)
			{
				return;
			}

			// Moves are ignored until StartMoving sets isMoving; isWaitMoving stays true until
			// then.
			this.isWaitMoving = true;
			Invoke("StartMoving", 0.01f);           //タッチしてからスクロールされてしまう状態を改良
		}
		finally
		{
			// isTouching is only a reentry guard for the duration of a handler and is cleared on
			// every exit path.
			isTouching = false;
		}
	}

	/// <summary>タッチ中</summary>
	private void inputTouchMoveEvent(Vector2 pos)
	{
		if (!IsValid()) return;

		if (isTouching || isLock)
		{
			return;
		}
		this.isTouching = true;
		try
		{
			if (!this.isMoving)
			{
				return;
			}

			pos = new Vector2(pos.x, pos.y + this.touchOffset);
			// 感度以上移動が判定を持たせる。
			if (this.targetCell != null)
			{
				// Once the finger is more than 20 screen units from the down point, the pressed
				// cell is flagged as scrolling.
				if (SensitivityLength < (pos - this.touchDownScreenPosition).magnitude)
				{
					this.targetCell.isScrolling = true;
				}
			}

			Vector3 worldPoint = pos;
			worldPoint.z = 0;
			var worldPoint3 = this.selectCamera.ScreenToWorldPoint(worldPoint);
			// The stack cannot be empty here, since StartMoving pushed the down point before
			// isMoving became true.
			GameUtility.ST_POINT prevPoint = (GameUtility.ST_POINT)this.pointStack.Peek();
			this.pointStack.Push(new GameUtility.ST_POINT(worldPoint3, pos, Time.time));
			// Previous minus current makes the camera move opposite to the finger, so the content
			// follows it. Example: the finger moves +10 world units in x, and the camera moves
			// -10.
			Vector3 len = prevPoint.worldPos - worldPoint3;
			this.touchMovelen += len;
			var listCameraPos = this.startCameraPosition + this.touchMovelen;
			// リストカメラの移動させる。
			this.SetListCameraPosition(listCameraPos);
		}
		finally
		{
			isTouching = false;
		}
	}

	/// <summary>タッチ終了</summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		inputTouchEnd(pos);
	}

	/// <summary>タッチ終了処理</summary>
	private void inputTouchEnd(Vector2 pos)
	{
		if (isTouching || isLock)
		{
			return;
		}
		this.isTouching = true;
		try
		{
			// Without an active drag there is no history, so release does nothing beyond the
			// resets in finally.
			if (!this.isMoving)
			{
				return;
			}

			pos = new Vector2(pos.x, pos.y + this.touchOffset);
			Vector3 worldPoint = pos;
			worldPoint.z = 0;
			var stPoint = GameUtility.ST_POINT.Zero();
			var direction = Vector2.zero;
			var screenPoint = pos;
			var processingTime = Time.time;
			// 最後のデータから遡り、同じ方向への移動の始点を探す。
			while (0 < this.pointStack.Count)
			{
				// Points come off newest first. Each one is accepted as the flick start while it
				// is within FlickTime of release and the step toward the newer point stays in the
				// same orthant as the direction found so far.
				GameUtility.ST_POINT point = (GameUtility.ST_POINT)this.pointStack.Pop();
				// 移動時間が一定時間後かスタックが無い場合
				if (point.time + FlickTime < processingTime || this.pointStack.Count < 1)
				{
					// No start point has been taken yet, so there is nothing to measure.
					if(Mathf.Approximately(stPoint.time, 0.0f))
					{
						// キューが一個も無い場合慣性は終了
						break;
					}
				}
				else
				{
					var dir = screenPoint - point.screenPos;
					if (direction == Vector2.zero || MathUtility.AreSameOrthant(dir, direction))
					{
						if (dir != Vector2.zero)
						{
							// 移動の方向ラインを検知する。
							direction = dir;
						}
						stPoint = point;
						screenPoint = point.screenPos;
						continue;
					}
				}
				// 中断
				// 方向が設定されなかった場合に逃げる
				if (direction == Vector2.zero)
				{
					break;
				}

				// Release-to-start vector, which points opposite to the finger's motion, matching
				// how the camera moved during the drag.
				var inertiaDis = stPoint.screenPos - pos;
				var length = inertiaDis.magnitude;
				// 一定距離以下なら慣性を掛けない
				if (length < FlickLength)
				{
					break;
				}

				this.inertiaDirection = inertiaDis;
				this.inertiaDirection.Normalize();
				var time = Time.time - stPoint.time;
				// Example: 200 screen units covered in 0.1 seconds gives 200*0.4/0.1 = 800, under
				// the 2800 cap and above the 300 minimum, so inertia starts.
				this.inertiaSpeed = Mathf.Min((length) * InertiaSensitivity / time, InertiaMaxSpeed);

				// 一定Speed以下なら慣性を掛けない
				if (this.inertiaSpeed < InertiaMinSpeed)
				{
					break;
				}

				this.isInertiaAnimation = true;
				break;
			}
		}
		finally
		{
			isTouching = false;
			// Every release ends the drag and clears the accumulated move, whether or not inertia
			// started.
			isMoving = false;
			this.touchMovelen = Vector3.zero;
		}
	}

	private void inputTouchCancelEvent(Vector2 pos)
	{
		inputTouchEnd(pos);
	}

	/// <summary>ピンチ中</summary>
	private void inputTouchPinchEvent(float deltaPinch)
	{
		if (!this.pinchEnable) {
			return;
		}

		if (!IsValid()) return;

		if (this.isTouching || isLock)
		{
			return;
		}

		// ドラッグをキャンセル
		this.inputTouchCancelEvent(TouchUtility.GetPosition());

		// 距離を倍率に変換
		var deltaZoom = deltaPinch * pinchCoefficient / UnityEngine.Screen.width;

		// Clamped to the limits from EnablePinchZoom and applied at once, without animation.
		var ratio = Mathf.Max(Mathf.Min(this.GetZoom() + deltaZoom, this.maxZoomRatio), this.minZoomRatio);
		this.SetZoom(ratio);
	}

	private void StartMoving()
	{
		// 慣性移動時に単タップを行う場合は移動を停止する
		this.EndInertiaAnimation();

		// Seeding with the down point gives the first move a previous point to Peek and measure
		// from.
		this.pointStack.Clear();
		this.pointStack.Push(new GameUtility.ST_POINT(this.touchDownWorldPosition, this.touchDownScreenPosition, this.startTime));
		this.isMoving = true;
		this.isWaitMoving = false;
	}

	/// <summary>ロック時は慣性を停止する</summary>
	private void OnLockBase()
	{
		Stop();
		base.OnLock();
	}

	#region private　メソッド
	/// <summary>選択カメラを設置する</summary>
	private void SetSelectCamera()
	{
		// An explicitly set object wins. Otherwise the search runs only when no camera is cached:
		// nearest ancestor with a Camera, then the tk2d screen camera, then Camera.main.
		if (this.selectCameraObject != null)
		{
			this.selectCamera = selectCameraObject.GetComponent<Camera>();
		}
		else if (this.selectCamera == null)
		{
			Transform tr = this.transform;

			// 親をたどり CameraがついているGameObjectを探す
			while (tr && tr.GetComponent<Camera>() == null)
			{
				tr = tr.parent;
			}

			if (tr && tr.GetComponent<Camera>() != null)
			{
				this.selectCamera = tr.GetComponent<Camera>();
			}

			// 上方に探しても発見できない場合は、Tk2d の Camera を探す
			if (this.selectCamera == null && tk2dCamera.Instance)
			{
				this.selectCamera = tk2dCamera.Instance.ScreenCamera;
			}

			// 上記でも発見されなかった場合、最後、Main Camera を使用
			if (this.selectCamera == null)
			{
				this.selectCamera = Camera.main;
			}
		}
	}

	/// <summary>リストカメラの位置補正を設定する</summary>
	private void SetListCameraRect()
	{
		// カメラ位置の再校正
		tk2dListCamera.AddOffset(this.offsetListCameraPosition.x, this.offsetListCameraPosition.y);
	}

	private void SetListCameraLeftHand(bool isLeftHand_)
	{
		this.tk2dListCamera.SetLeftHand(isLeftHand_);
	}

	/// <summary>慣性中の計算</summary>
	private void InertiaAnimation(float deltaTime)
	{
		if (!this.isInertiaAnimation)
		{
			return;
		}

		// Distance this frame is v*dt + a*dt*dt/2. Example: speed 800, acceleration -1000, dt 0.02
		// gives 16 - 0.2 = 15.8 units along inertiaDirection, and speed then drops to 780. From
		// 800, motion ends after about 0.8 seconds.
		var length = this.inertiaDirection * (this.inertiaSpeed * deltaTime + (0.5f * this.inertiaAcceleration * deltaTime * deltaTime));
		// 慣性の初速度減少
		this.inertiaSpeed = this.inertiaSpeed + (this.inertiaAcceleration * deltaTime);
		if (this.inertiaSpeed <= 0.0f)
		{
			this.EndInertiaAnimation();
			return;
		}

		// 移動範囲の端に到達したかを判定
		var currentCameraPos = this.listCameraObject.transform.localPosition;
		bool isOverMinX = false;
		bool isOverMinY = false;
		// X座標終了位置確認
		if (this.inertiaDirection.x < 0.0f)
		{
			// This flags only a crossing from inside the range to the edge or beyond during this
			// frame. A camera already resting on the edge is not flagged and is simply clamped.
			if (this.listCameraRect.xMin < currentCameraPos.x && currentCameraPos.x + length.x <= this.listCameraRect.xMin)
			{
				isOverMinX = true;
			}
		}
		else if (0.0f < this.inertiaDirection.x)
		{
			if (currentCameraPos.x < this.listCameraRect.xMax && this.listCameraRect.xMax <= currentCameraPos.x + length.x)
			{
				isOverMinX = true;
			}
		}
		// Y座標終了位置確認
		if (this.inertiaDirection.y < 0.0f)
		{
			if (this.listCameraRect.yMin < currentCameraPos.y && currentCameraPos.y + length.y <= this.listCameraRect.yMin)
			{
				isOverMinY = true;
			}
		}
		else if (0.0f < this.inertiaDirection.y)
		{
			if (currentCameraPos.y < this.listCameraRect.yMax && this.listCameraRect.yMax <= currentCameraPos.y + length.y)
			{
				isOverMinY = true;
			}
		}

		currentCameraPos.x += length.x;
		currentCameraPos.y += length.y;
		this.SetListCameraPosition(currentCameraPos);

		if (isOverMinX)
		{
			// The blocked axis is dropped and speed scales by what remains. Example: direction
			// (0.6,0.8) hits an x edge, becomes (0,0.8), and the speed is multiplied by 0.8.
			this.inertiaDirection.x = 0.0f;
			this.inertiaSpeed *= this.inertiaDirection.magnitude;
		}
		if (isOverMinY)
		{
			this.inertiaDirection.y = 0.0f;
			this.inertiaSpeed *= this.inertiaDirection.magnitude;
		}
		// Both axes blocked ends inertia; the second multiply above has then already made the
		// speed zero.
		if (this.inertiaDirection == Vector2.zero)
		{
			this.EndInertiaAnimation();
		}
	}

	/// <summary>慣性終了</summary>
	private void EndInertiaAnimation()
	{
		this.isInertiaAnimation = false;
	}

	/// <summary>セル設置判断</summary>
	private void BuildCell(UIScrollCellController cell)
	{
		// タッチボタンのカメラのdepthで合わせるのでゼロでよいはず
		int depth = 0;
		// Cells report presses through CellDownEvent and CellUpEvent and ask IsEnableSelect before
		// a long press.
		cell.Build(this.listCamera, this.longSelectTime, depth, CellDownEvent, CellUpEvent, IsEnableSelect);
	}

	/// <summary>コンテンツのズーム倍率アップデート</summary>
	private void ZoomUpdate(float deltaTime)
	{
		if (this.currentZoomRatio != this.targetZoomRatio)
		{
			if (this.zoomTimer <= 0.0f)
			{
				this.SetZoomInternal(this.targetZoomRatio);
			}
			else
			{
				// Lerping by dt over the remaining time gives a linear approach. Example: from 1
				// to 2 with 0.5 seconds left and dt 0.1, t is 0.2, giving 1.2 with 0.4 seconds
				// left; the step where dt reaches the remaining time lands exactly on the target.
				var ratio = Mathf.Lerp(this.currentZoomRatio, this.targetZoomRatio, Mathf.Min(deltaTime / this.zoomTimer, 1.0f));
				this.SetZoomInternal(ratio);
				this.zoomTimer = Mathf.Max(this.zoomTimer - deltaTime, 0.0f);
			}
		}
	}

	/// <summary>コンテンツのズーム倍率を変更する</summary>
	private void SetZoomInternal(float ratio)
	{
		if (this.currentZoomRatio != ratio)
		{
			// The centre is captured in content coordinates before rescaling, so the same content
			// point stays in view afterwards.
			Vector2 pos = this.GetCameraPos();

			// Extra room is content size at this ratio minus the view, floored at 0. Example:
			// width 1000, ratio 1 and resolution 640 give difX 360, so x spans -500 to -140.
			// Content narrower than the view fixes x at -320.
			var difX = Mathf.Max(this.contentsSize.x * ratio - this.tk2dListCamera.forceResolution.x, 0.0f);
			var difY = Mathf.Max(this.contentsSize.y * ratio - this.tk2dListCamera.forceResolution.y, 0.0f);
			this.listCameraRect.Set(-difX / 2.0f - this.tk2dListCamera.forceResolution.x / 2.0f, -difY / 2.0f - this.tk2dListCamera.forceResolution.y / 2.0f, difX, difY);

			this.contensRoot.transform.localScale = new Vector3(ratio, ratio, 1.0f);
			this.SetCameraPos(pos);
			// Updated after SetCameraPos, which already used the new scale through GetZoom.
			this.currentZoomRatio = ratio;

			if (this.OnZoomUpdate != null)
			{
				this.OnZoomUpdate(this.currentZoomRatio);
			}
		}
	}

	private void CellDownEvent(UIScrollCellController cell)
	{
		// Each new press starts as a tap; inputTouchMoveEvent sets isScrolling once the finger
		// moves past SensitivityLength.
		cell.isScrolling = false;
		targetCell = cell;
	}

	private void CellUpEvent(UIScrollCellController source)
	{
		targetCell = null;
	}

	private void SetListCameraPosition(Vector3 pos)
	{
		// Every camera placement passes through here, so listCameraRect is the hard limit for
		// dragging, inertia and zoom.
		pos.x = Mathf.Max(pos.x, this.listCameraRect.xMin);
		pos.x = Mathf.Min(pos.x, this.listCameraRect.xMax);
		pos.y = Mathf.Max(pos.y, this.listCameraRect.yMin);
		pos.y = Mathf.Min(pos.y, this.listCameraRect.yMax);
		this.listCameraObject.transform.localPosition = pos;
	}

	/// <summary>リストカメラが終了位置にいるかを判定する</summary>
	private bool IsListCameraOnEnd()
	{
		Vector3 cameraPos = this.listCameraObject.transform.localPosition;
		// True if either axis sits on either edge of the movement range.
		return Mathf.Approximately(cameraPos.x, listCameraRect.xMin) ||
			Mathf.Approximately(cameraPos.x, listCameraRect.xMax) ||
			Mathf.Approximately(cameraPos.y, listCameraRect.yMin) ||
			Mathf.Approximately(cameraPos.y, listCameraRect.yMax);
	}

	/// <summary>長押し判定を行うか</summary>
	private bool IsEnableSelect(Vector2 screenPos)
	{
		// Long presses are refused while locked, while touch is not allowed, or during inertia.
		if (isLock || !IsTouchOK()) return false;

		// 慣性アニメーション中は長押し判定しない。
		if (this.AnimationPlaying)
		{
			return false;
		}
		return true;
	}
	#endregion
}
