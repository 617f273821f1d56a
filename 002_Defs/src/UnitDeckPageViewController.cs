/*
 * Shows the player's decks as horizontally paged views and switches the active deck on a
 * horizontal flick. Only two deck views exist: the current one and a spare that is repositioned
 * and re-indexed on each switch. Awake creates them and Setup must run before any touch or
 * refresh. Touch events fill a stack of samples, and inputTouchEnd reads it to pick a direction
 * for OnChange. OnChange starts a slide of deckRoot that Update drives through MoveAnim.
 * ChangeFinish then commits the new ActiveDeckIndex, swaps the two views and calls DoRefresh.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

// 汎用ページスクリーン
public class UnitDeckPageViewController : UITouchController
{
	public GameObject deckRoot;
	// サブビュー (1ビュー)
	public GameObject[] Decks;
	public GameObject UnitDeckContentsViewPfb;
	/// <summary>
	/// Each deck view sits at x = deckIndex * deckOffset under deckRoot, and deckRoot is shifted by
	/// the negative of that, so the active deck appears at the origin.
	/// </summary>
	private UnitDeckListContentsViewController currentDeck;
	private UnitDeckListContentsViewController nextDeck;
	// 矢印表示
	public GameObject leftBtnObj;
	public GameObject rightBtnObj;
	/// <summary>
	/// Collected from children in Awake and replayed together by ArrowAnimation.
	/// </summary>
	private UnitDeckPageArrowController[] arrows;
	// タッチ範囲(矢印ボタン等とは違うため判定)
	private BoxCollider touchRange;
	private Camera viewCamera;
	// リスト移動処理
	private float deckOffset = 500.0f;
	private Action playPage;
	private Action stopPage;
	private float animationTimer;
	private float animationTime;
	/// <summary>
	/// Indexed by (int)AnimState: None gets 0, and Left and Right each get a 0.3 s slide.
	/// </summary>
	private readonly float[] animTime = new float[]{ 0.0f, 0.3f, 0.3f };

	private AnimState animState = AnimState.None;
	private float startPosX;
	private float endPosX;
	// 処理間隔
	private static readonly String TAG = "TeamViewController";
	private float intervalTimer = 0;
	private float intervalTime = 1.0f;
	/// フリックチェック用タッチ情報システム変数
	private bool isTouching;
	private bool isMoving;
	/// フリックチェック用タッチ情報
	private struct TouchData
	{
		public TouchData(Vector2 _pos, float _time) {
			pos = _pos;
			time = _time;
		}
		public Vector2 pos;
		public float time;
	}
	/// <summary>
	/// Samples from the current drag, newest on top, so inputTouchEnd checks the most recent
	/// movement first.
	/// </summary>
	private Stack<TouchData> touchStack = new Stack<TouchData>();
	// フリック判定閾値（時間）
	public float flickSpeed = 0.3f;
	// フリック判定閾値
	public float flickLength = 40;
	// フリック状態取得
	public bool Playing {
		get {
			// True while a touch event is being handled or input is blocked, so callers can tell
			// the page is busy.
			return (isTouching || isLock || IsTouchOK() == false);
		}
	}

	/// <summary>
	/// Both deck views come from the same prefab under deckRoot; the null checks keep a second
	/// Awake from creating more.
	/// </summary>
	void Awake() {
		if (currentDeck == null) {
			GameObject view = UnityEngine.Object.Instantiate(UnitDeckContentsViewPfb) as GameObject;
			view.transform.parent = deckRoot.transform;
			currentDeck = view.GetComponent<UnitDeckListContentsViewController>();
		}
		if (nextDeck == null) {
			GameObject view = UnityEngine.Object.Instantiate(UnitDeckContentsViewPfb) as GameObject;
			view.transform.parent = deckRoot.transform;
			nextDeck = view.GetComponent<UnitDeckListContentsViewController>();
		}
		// タッチ範囲
		touchRange = gameObject.GetComponent<BoxCollider>();
		// 矢印アニメ
		arrows = gameObject.GetComponentsInChildren<UnitDeckPageArrowController>();
	}

	/// <summary>
	/// Wraps by a single step only: -1 becomes DECK_NUM_MAX - 1 and DECK_NUM_MAX becomes 0; values
	/// further out pass through unchanged.
	/// </summary>
	private int DeckIndex(int index) {
		if (index < 0) return DeckModel.DECK_NUM_MAX - 1;
		if (index >= DeckModel.DECK_NUM_MAX) return 0;
		return index;
	}

	public void Setup(Action<int> _editAction, Action<UnitModel, Action> _showDetailView, Action _playPage, Action _stopPage) {
		playPage = _playPage;
		stopPage = _stopPage;

		int deckIndex = UserManager.Instance.User.deck.ActiveDeckIndex;
		currentDeck.Setup(_editAction, _showDetailView);
		currentDeck.SetIndex(deckIndex);
		// Positions use the unwrapped index so the spare view sits one slot to the right; deckRoot
		// itself is not moved here.
		currentDeck.gameObject.transform.localPosition = new Vector3(deckIndex * deckOffset, 0.0f, 0.0f);
		nextDeck.Setup(_editAction, _showDetailView);
		nextDeck.SetIndex(DeckIndex(deckIndex + 1));
		nextDeck.gameObject.transform.localPosition = new Vector3((deckIndex + 1) * deckOffset, 0.0f, 0.0f);
	}

	public void SetUnitAnim() {
		lock (this) {
			if (currentDeck.gameObject.activeSelf == true) {
				currentDeck.SetUnitAnims();
			}
			if (nextDeck.gameObject.activeSelf == true) {
				nextDeck.SetUnitAnims();
			}
		}
	}

	public void DestroyUnitAnim() {
		lock (this) {
			currentDeck.DestroyUnitAnim();
			nextDeck.DestroyUnitAnim();
		}
	}

	// use this for initialization
	void Start () {
		if (viewCamera == null) {
			Transform work = transform;
			// Walks up the parent chain to the first object with a Camera, which is used to turn
			// screen touches into rays.
			while (work && work.GetComponent<Camera>() == null) {
				work = work.parent;
			}
			if (work && work.GetComponent<Camera>() != null) {
				viewCamera = work.GetComponent<Camera>();
			}
			// tk2dCameraを使う
			if (viewCamera == null && (bool)tk2dCamera.Instance) {
				viewCamera = tk2dCamera.Instance.ScreenCamera;
			}
			// カスタムカメラを使う
			if (viewCamera == null && (bool)tk2dCustomCamera.inst) {
				viewCamera = tk2dCustomCamera.inst.mainCamera;
			}
			// それも無かったら適当にやる
			if (viewCamera == null) {
				viewCamera = Camera.main;
			}
		}
	}
	// 情報更新再描画
	public void DoRefresh() {
		UserManager user = UserManager.Instance;
		DeckModel deck = user.User.Deck;
		int deckIndex = deck.ActiveDeckIndex;
		currentDeck.gameObject.transform.localPosition = new Vector3(deckIndex * deckOffset, 0.0f, 0.0f);
		currentDeck.SetIndex(deckIndex);
		nextDeck.gameObject.transform.localPosition = new Vector3((deckIndex + 1) * deckOffset, 0.0f, 0.0f);
		nextDeck.SetIndex(DeckIndex(deckIndex + 1));
		// Moves deckRoot so the active deck is centred. With index 2 the current view is at 1000
		// and the root at -1000.
		deckRoot.transform.localPosition = new Vector3(-deckOffset * deckIndex, 0, 0);

		SetActiveBtn(true);
		RefreshDeck();
	}
	// デッキを描画
	private void RefreshDeck(){
		currentDeck.DoRefresh();
		nextDeck.DoRefresh();
	}
	// 表示時に必要な終了処理
	public void Finish() {
		animationTimer = 0;
		animState = AnimState.None;
		OffLock();
	}
	// Update is called once per frame
	void Update () {
		ArrowAnimation();
		if (animState == AnimState.None) return;

		animationTime = animTime[(int)animState];
		animationTimer += Time.deltaTime;

		// Indexed by AnimState like animTime, so Left and Right both run MoveAnim and None runs
		// nothing.
		System.Action[] animActions = new System.Action[] {
			null,
			MoveAnim,
			MoveAnim,
		};

		var act = animActions[(int)animState];
		if (act != null) {
			act();
		}
	}
	// デッキ移動
	private void MoveAnim () {
		// 移動
		if (animationTimer < animationTime) {
			// Eases between the two root positions. At 0.15 s of a 0.3 s slide from 0 to -500 the
			// root is at -250.
			float pos = Mathf.SmoothStep(startPosX, endPosX, animationTimer / animationTime);
			deckRoot.transform.localPosition = new Vector3(pos, 0, 0);
		} else {
			ChangeFinish();
		}
	}
	// 矢印アニメーション
	private void ArrowAnimation() {
		intervalTimer += Time.deltaTime;
		// Replays all arrows about once a second; ChangeFinish clears the timer so the count
		// starts again after a switch.
		if (intervalTimer > intervalTime) {
			foreach (UnitDeckPageArrowController arrow in arrows) {
				arrow.Play();
			}
			intervalTimer = 0;
		}
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable so a disabled page stops getting touch callbacks.
	/// </summary>
	void OnEnable() {
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
	}
	
	void OnDisable() {
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
	}

	private void inputTouchDownEvent(Vector2 pos) {
		// 処理しない文
		if( isTouching == true ||
		    isLock == true ||
            IsTouchOK() == false ||
            GameManager.Instance.IsPlayTutorial ||
		    Decks.Length < 2)return;

		// isTouching blocks the other handlers from running while this one executes, and the
		// finally block always clears it.
		isTouching = true;
		try {
			// タッチ開始
			Ray ray = viewCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
			RaycastHit hit;
			// Tracking starts only when the touch ray hits this object's BoxCollider, so touches
			// elsewhere on screen never start a flick.
			if (touchRange.Raycast(ray, out hit, 100000000.0f)) {
				touchStack.Clear();
				var data = new TouchData(pos, Time.time);
				touchStack.Push(data);
				isMoving = true;
			}
		} finally {
			isTouching = false;
		}
	}

	private void inputTouchMoveEvent(Vector2 pos) {
		// 処理しない文
		if( isTouching == true ||
		    isLock == true ||
            IsTouchOK() == false ||
            GameManager.Instance.IsPlayTutorial ||
		    Decks.Length < 2)return;

		isTouching = true;
		try {
			if( isMoving == false)return;

			// タッチ中
			Ray ray = viewCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
			RaycastHit hit;
			if (touchRange.Raycast(ray, out hit, 100000000.0f)) {
				var data = new TouchData(pos, Time.time);
				touchStack.Push(data);
			}
		} finally {
			isTouching = false;
		}
	}

	private void inputTouchUpEvent(Vector2 pos) {
		inputTouchEnd(pos);
	}

	private void inputTouchCancelEvent(Vector2 pos) {
		inputTouchEnd(pos);
	}
	
	private void inputTouchEnd(Vector2 pos) {
		// 処理しない文
		if( isTouching == true ||
		   isLock == true ||
           IsTouchOK() == false ||
           GameManager.Instance.IsPlayTutorial ||
		   Decks.Length < 2)return;

		isTouching = true;
		try {
			// タッチ終了
			Vector2 endTouchPos = pos;
			float endTouchTime = Time.time;
			// フリックした時間が遅ければreturn
			while( touchStack.Count > 0 ){
				var stackTouch = touchStack.Pop();
				if( endTouchTime - stackTouch.time > flickSpeed ){
					return;
				}
				// Y軸移動量が大きいか、X軸移動量が閾値未満だったら次へ
				float moveY = Mathf.Abs(endTouchPos.y - stackTouch.pos.y);
				float moveX = Mathf.Abs(endTouchPos.x - stackTouch.pos.x);
				if( moveY > moveX || moveX < flickLength){
					continue;
				}

				// A finger moving left reports isLeft, which brings up the next deck (index + 1).
				OnChange( endTouchPos.x < stackTouch.pos.x);
				break;
			}
		}
		finally {
			// The stack and flags are always cleared, so the next gesture starts fresh even after
			// an early return.
			touchStack.Clear();
			isTouching = false;
			isMoving = false;
		}
	}

	private void OnChange( bool isLeft ) {
		OnLock();
		SetActiveBtn(false);
		int deckIndex = UserManager.Instance.User.deck.ActiveDeckIndex;
		if( isLeft == true ) {
			// The spare view is placed in the slot the root will slide to, and then the root moves
			// one deckOffset step. isLeft moves it negative and the other direction moves it
			// positive.
			nextDeck.SetIndex(DeckIndex(deckIndex + 1));
			nextDeck.gameObject.transform.localPosition = new Vector3((deckIndex + 1) * deckOffset, 0.0f, 0.0f);
			nextDeck.DoRefresh();
			// Only the spare view's unit animations are destroyed.
			nextDeck.DestroyUnitAnim();
			animState = AnimState.Left;
			startPosX = deckIndex * -deckOffset;
			endPosX	= startPosX - deckOffset;
			if( playPage != null )playPage();
		}
		else {
			nextDeck.SetIndex(DeckIndex(deckIndex - 1));
			nextDeck.gameObject.transform.localPosition = new Vector3((deckIndex - 1) * deckOffset, 0.0f, 0.0f);
			nextDeck.DoRefresh();
			nextDeck.DestroyUnitAnim();
			animState = AnimState.Right;
			startPosX = deckIndex * -deckOffset;
			endPosX	= startPosX + deckOffset;
            if (playPage != null) playPage();
		}

		animationTimer = 0;
	}

	private void ChangeFinish() {
		int[] animIndexAdds = new int[] { 0, 1, -1 };
		var user = UserManager.Instance.User;
		// Left adds 1 and Right adds -1 to the active index, with wrap. From the last deck, Left
		// gives 0.
		int deckIndex = DeckIndex(user.deck.ActiveDeckIndex + animIndexAdds[(int)animState]);
		user.deck.ActiveDeckIndex = deckIndex;

		// デッキを入れ替え
		if (animState == AnimState.Left || animState == AnimState.Right) {
			// The spare view now shows the new active deck, so the two references swap instead of
			// rebuilding a view.
			var temp = currentDeck;
			currentDeck = nextDeck;
			nextDeck = temp;
		}
		// 更新
		DoRefresh();
		if (stopPage != null) stopPage();

		animationTimer = 0;
		animState = AnimState.None;
		// 矢印の更新を早く
		intervalTimer = 0;
		SetActiveBtn(true);
		OffLock();
	}

	private void ChangeMessage(int index) {
		if( isTouching == true ||
		    isLock == true ||
		    IsTouchOK() == false ||
		    GameManager.Instance.IsPlayTutorial)return;

		// Index 0 is treated as a left flick, moving to the next deck. Any other value moves to
		// the previous deck.
		OnChange(index == 0);
	}

	private void SetActiveBtn(bool active) {
		leftBtnObj.SetActive(active);
		rightBtnObj.SetActive(active);
	}

	enum AnimState {
		None,
		Left,
		Right,
	}
}
