/*
 * Shows the team decks as a horizontal strip of deck views that the user drags or flicks to change
 * the active deck. Touch-down, move and up events from BriterenInputManager move `deckRoot`, and
 * at release either snap it back or start a slide through `OnChange`. `Update` then tweens
 * `deckRoot` until `ChangeFinish` rotates the `Decks` array, re-lays it out and reloads only the
 * deck that came into view. `ActiveDeckIndex` on the user's deck model is changed when the slide
 * begins, before the tween runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TeamViewController : UITouchController {
	
	[SerializeField]
	private GameObject deckRoot;
	[SerializeField]
	private GameObject[] Decks;
	[SerializeField]
	private GameObject teamDecoObj;
	
	private TeamDecoController teamDeco;
	
	private BoxCollider touchRange;
	private Camera viewCamera;
	
	/// <summary>
	/// When true, taps on a unit do not open the detail view; `RefreshDeck` sets it back to false.
	/// </summary>
	private bool disabled = false;      /// 無効化
	public bool Disabled {
		get { return disabled; }
		set { disabled = value; }
	}

	private static readonly string TAG = "TeamViewController";
	
	private Func<bool> validator;
	
	/// <summary>
	/// Spacing between neighbouring deck views. It is also the target of a slide and the unit that
	/// the release thresholds and tween times scale with.
	/// </summary>
	private float deckOffset = 460.0f;
	
	/// - other pickup
	public float flickSpeed = 0.3f;
	public float flickLength = 40.0f;
	private struct TouchData {
		public Vector2 pos;
		public float time;
		public TouchData(Vector2 _pos, float _time)
		{
			this.pos = _pos;
			this.time = _time;
		}
	}
	/// <summary>
	/// Touch samples for the current gesture, newest on top. It is cleared at touch-down and after
	/// every release, and read both for flick detection and to tell a tap from a drag.
	/// </summary>
	private Stack<TouchData> touchStack = new Stack<TouchData>();
	/// end - other pickup
	
	// - custom
	private float animationTimer = 0.0f;
	private float animationTime = 0.0f;
	private enum AnimState {
		None = 0,
		Left = 1,
		Right = 2,
	}
	private AnimState animState = AnimState.None;

	private float startPosX = 0.0f;
	private float endPosX = 0.0f;

	private bool isTouching = false;
	private float beforeTouchPosX = 0.0f;
	private bool isMoving = false;
	// end - custom
	
	public void SetUnitDetailViewDelegate(UnitDetailViewDelegate _delegate)
	{
		if (Decks == null) {
			return;
		}
		for(int i = 0; i < Decks.Length; i++) {
			GameObject obj = Decks[i];
			TeamDeckViewController teamDeck = obj.GetComponent<TeamDeckViewController>();
			// Ignores a tap that is the end of a drag. For example, samples 12 pixels apart make
			// the distance larger than 10, so the detail view stays closed. Closing the view
			// resets the strip to the centre, and a second callback refreshes every deck's badges.
			teamDeck.SetUnitDetailViewDelegate(delegate(UnitModel _model) {
				if (GameManager.Instance.IsPlayTutorial) {
					return;
				}
				if(IsValid() == false) {
					return;
				}
				if (touchStack.Count > 1) {
					/// move return
					TouchData[] t = touchStack.ToArray();
					TouchData first = t[0];
					TouchData last = t[t.Length - 1];
					float length = Mathf.Abs(Vector2.Distance(first.pos, last.pos));
					if (length > 10.0f) {
						return;
					}
				}
				if (Disabled == false) {
					_delegate.Open(_model, delegate() {
						deckRoot.transform.localPosition = Vector3.zero;
					}, delegate() {
						UpdateBadges();
					}, true);
				}
			});
		}
	}
	
	public void SetViewCamera(Camera viewCamera) 
	{
		if (Decks == null) {
			return;
		}
		for(int i = 0; i < Decks.Length; i++) {
			GameObject obj = Decks[i];
			TeamDeckViewController teamDeck = obj.GetComponent<TeamDeckViewController>();
			teamDeck.SetViewCamera( viewCamera );
		}
	}
	
	public void SetValidator(Func<bool> validator_)
	{
		this.validator = validator_;
	}
	
	private void Awake()
	{
		teamDeco = teamDecoObj.GetComponent<TeamDecoController>();
		touchRange = gameObject.GetComponent<BoxCollider>();
	}
	
	private void Start()
	{
		// Chooses the camera in this order: the nearest ancestor with a Camera, then the
		// tk2dCamera screen camera, then the custom tk2d camera, then Camera.main. Touch raycasts
		// need this camera.
		if( viewCamera == null )
		{
			// 親を辿りCameraがあれば使用する.
			Transform t = this.transform;
			while( t && t.GetComponent<Camera>() == null ) {
				t = t.parent;
			}
			if( t && t.GetComponent<Camera>() != null ) { viewCamera = t.GetComponent<Camera>(); }
			
			// tk2dCameraを使用
			if( viewCamera == null && tk2dCamera.Instance )	{ viewCamera = tk2dCamera.Instance.ScreenCamera; }
			
			// カスタムtk2dCameraを使用
			if( viewCamera == null && tk2dCustomCamera.inst ) { viewCamera = tk2dCustomCamera.inst.mainCamera; }
			
			// / 最終手段
			if( viewCamera == null ) { viewCamera = Camera.main; }
		}
		
		RefreshDeck ();
	}
	
	public void RefreshDeck (int offsetIndex = 0)
	{
		this.Disabled = false;
		
		UserManager userManager = UserManager.Instance;
		DeckModel activedeck = userManager.User.Deck;
		
		deckRoot.transform.localPosition = Vector3.zero;
		
		int activeDeckIndex = activedeck.ActiveDeckIndex;
		
		// Zero lays out every view and reloads every deck. A nonzero offset only rotates the three
		// views and reloads the one entering from the edge; the other two already show the right
		// decks.
		if (offsetIndex == 0) {
			/// - offset refresh
			for(int i = 0; i < Decks.Length; i++) {
				Decks[i].transform.localPosition =new Vector3(
					-deckOffset + deckOffset * i, 0.0f, 0.0f);
				SetDeck(i, activeDeckIndex);
			}
		} else if (offsetIndex > 0) {
			/// - deck replace index f to 0
			GameObject[] newDecks = new GameObject[Decks.Length];
			// After a left slide, the old centre becomes the left view and the old right view
			// becomes the centre. The old left view wraps around to the right, and only it gets a
			// new deck.
			newDecks[0] = Decks[1];
			newDecks[1] = Decks[2];
			newDecks[2] = Decks[0];
			Decks = newDecks;
			for(int i = 0; i < Decks.Length; i++) {
				Decks[i].transform.localPosition =new Vector3(
					-deckOffset + deckOffset * i, 0.0f, 0.0f);
				if (i == Decks.Length - 1) {
					SetDeck(i, activeDeckIndex);
				}
			}
		} else {
			/// - deck replace index 0 to f
			GameObject[] newDecks = new GameObject[Decks.Length];
			// After a right slide, the old left view wraps around to the left slot. Only that slot
			// is reloaded.
			newDecks[0] = Decks[2];
			newDecks[1] = Decks[0];
			newDecks[2] = Decks[1];
			Decks = newDecks;
			for(int i = 0; i < Decks.Length; i++) {
				Decks[i].transform.localPosition =new Vector3(
					-deckOffset + deckOffset * i, 0.0f, 0.0f);
				if (i == 0) {
					SetDeck(i, activeDeckIndex);
				}
			}
		}
		
		teamDeco.RefreshDeck();
	}
	
	private void SetDeck(int index, int activeDeckIndex)
	{
		TeamDeckViewController teamDeck = Decks[index].GetComponent<TeamDeckViewController>();
		// Slot i shows the deck at `activeDeckIndex + i - 1`. For example, with active deck 0,
		// slot 0 asks for -1, which `DeckIndex` maps to `DECK_NUM_MAX - 1`.
		int deckIndex = DeckIndex(activeDeckIndex + (index - 1));
		teamDeck.SetDeck(deckIndex);
	}
	
	private int DeckIndex(int index)
	{
		// The wrap moves by only one step in either direction, which is enough for the offsets of
		// -1..+1 used here.
		if (index < 0) {
			return DeckModel.DECK_NUM_MAX - 1;
		}
		if (index >= DeckModel.DECK_NUM_MAX) {
			return 0;
		}
		return index;
	}
	
	public void Finish()
	{
		animationTimer = 0.0f;
		animState = AnimState.None;
		OffLock ();
	}
	
	private void Update()
	{
		if (animState == AnimState.None) {
			return;
		}
		animationTimer += Time.deltaTime;
		/// tweener update
		Action[] updateTable = new Action[(int)AnimState.Right + 1] {
			null,
			LeftMoveAnim,
			RightMoveAnim
		};
		(updateTable[(int)animState])();
	}
	
	private void LeftMoveAnim()
	{
		if (animationTimer < animationTime) {
			// Eases `deckRoot` from the release position to `endPosX` over `animationTime`. Once
			// time runs out, the views are rotated and `deckRoot` returns to zero.
			float posx = Mathf.SmoothStep(startPosX, endPosX, animationTimer / animationTime);
			deckRoot.transform.localPosition = new Vector3(posx, 0.0f, 0.0f);
		} else {
			ChangeFinish (true);
		}
	}
	
	private void RightMoveAnim()
	{
		if (animationTimer < animationTime) {
			float posx = Mathf.SmoothStep(startPosX, endPosX, animationTimer / animationTime);
			deckRoot.transform.localPosition = new Vector3(posx, 0.0f, 0.0f);
		} else {
			ChangeFinish (false);
		}
	}
	
	private void UpdateBadges() 
	{
		if (Decks == null) {
			return;
		}
		for(int i = 0; i < Decks.Length; i++) {
			GameObject obj = Decks[i];
			TeamDeckViewController teamDeck = obj.GetComponent<TeamDeckViewController>();
			teamDeck.UpdateBadges();
		}
	}

	private bool IsValid()
	{
		return validator == null || validator();
	}

	private void OnEnable() 
	{
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
	}

	private void OnDisable() 
	{
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
	}

	private void inputTouchDownEvent(Vector2 pos)
	{
		if (IsValid() == false) {
			return;
		}
		// `isTouching` is a re-entry guard that is set for the duration of each handler. Touches
		// during a slide (`isLock`), in the tutorial, or when the validator refuses are all
		// ignored.
		if (isTouching || isLock || IsTouchOK() == false || GameManager.Instance.IsPlayTutorial) {
			return;
		}
		this.isTouching = true;
		try {
			Ray ray = viewCamera.ScreenPointToRay( new Vector3(pos.x, pos.y, 0.0f) );
			RaycastHit hit;
			bool ishit = this.touchRange.Raycast( ray, out hit,  100000000.0f );
			if( ishit ) {
				/// - Other pickup
				touchStack.Clear();
				beforeTouchPosX = pos.x;
				TouchData start = new TouchData(pos, Time.time);
				touchStack.Push(start);
				/// end
				isMoving = true;
			}
		} finally {
			this.isTouching = false;
		}
	}

	private void inputTouchMoveEvent(Vector2 pos)
	{
		if (IsValid() == false) {
			return;
		}
		if (isTouching || isLock || IsTouchOK() == false || GameManager.Instance.IsPlayTutorial) {
			return;
		}
		this.isTouching = true;
		try {
			if (this.isMoving == false) {
				return;
			}
			Ray ray = viewCamera.ScreenPointToRay( new Vector3(pos.x, pos.y, 0.0f) );
			RaycastHit hit;
			bool ishit = this.touchRange.Raycast( ray, out hit,  100000000.0f );
			if( ishit ) {
				/// - Other pickup
				TouchData move = new TouchData(pos, Time.time);
				touchStack.Push(move);
				/// end
				float move_px = (pos.x - beforeTouchPosX) * 0.8f;
				deckRoot.transform.localPosition += new Vector3(move_px, 0.0f, 0.0f);
				beforeTouchPosX = pos.x;
			}
		} finally {
			this.isTouching = false;
		}
	}

	private void inputTouchUpEvent(Vector2 pos)
	{
		inputTouchEnd(pos);
	}
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		inputTouchEnd(pos);
	}
	
	private void inputTouchEnd(Vector2 pos)
	{
		if (isTouching || isLock || IsTouchOK() == false || GameManager.Instance.IsPlayTutorial) {
			return;
		}
		this.isTouching = true;
		try {
			/// - other pickup
			Vector2 upPos = pos;
			float upTime = Time.time;
			bool didFinMove = false;
			// Dragging beyond 30% of `deckOffset` (138 units at 460) commits to a change without
			// checking for a flick.
			if (deckRoot.transform.localPosition.x < -deckOffset * 0.3f) {
				OnChange(true);
				return;
			} else if (deckRoot.transform.localPosition.x > deckOffset * 0.3f) {
				OnChange(false);
			}
			/// flick
			while (touchStack.Count > 0) {
				TouchData touch = touchStack.Pop();
				if ((upTime - touch.time) > flickSpeed) {
					break;
				}
				float horizontalMove = Mathf.Abs(upPos.y - touch.pos.y);
				float verticalMove = Mathf.Abs(upPos.x - touch.pos.x);
				if (horizontalMove > verticalMove || verticalMove < flickLength) {
					/// vertical move only
					continue;
				}
				/// - detect flick
				didFinMove = true;
				OnChange(upPos.x < touch.pos.x);
				break;
			}
			// With no flick, the strip springs back to the centre immediately, with no tween.
			if (didFinMove == false) {
				deckRoot.transform.localPosition = Vector3.zero;
			}
			/// end - other pickup
		} finally {
			// Runs even after the early return above, so every gesture ends with its samples, its
			// last x position and its flags cleared.
			touchStack.Clear();
			beforeTouchPosX = 0.0f;
			this.isTouching = false;
			this.isMoving = false;
		}
	}
	/// end input action
	
	private void OnChange(bool isLeft)
	{
		if (isLock) {
			return;
		}
		OnLock();
		if (isLeft) {
			animState = AnimState.Left;
			startPosX = deckRoot.transform.localPosition.x;
			endPosX = -deckOffset;
			// The tween time is 0.2 seconds per full `deckOffset` still to travel. For example,
			// releasing at -200 with a target of -460 gives 260 / 460 * 0.2 ≈ 0.11 seconds.
			animationTime = Mathf.Abs(endPosX - startPosX) / deckOffset * 0.2f;
			// A left slide brings in the next deck and a right slide the previous one, both
			// wrapping through `DeckIndex`. The model changes before the animation ends.
			int deckindex = UserManager.Instance.User.deck.ActiveDeckIndex + 1;
			UserManager.Instance.User.deck.ActiveDeckIndex = DeckIndex(deckindex);
		} else {
			animState = AnimState.Right;
			startPosX = deckRoot.transform.localPosition.x;
			endPosX = deckOffset;
			animationTime = Mathf.Abs(endPosX - startPosX) / deckOffset * 0.2f;
			int deckindex = UserManager.Instance.User.deck.ActiveDeckIndex - 1;
			UserManager.Instance.User.deck.ActiveDeckIndex = DeckIndex(deckindex);
		}
		animationTimer = 0.0f;
	}
	
	private void ChangeFinish(bool isLeft)
	{
		RefreshDeck(isLeft? 1 : -1);
		animationTimer = 0.0f;
		animState = AnimState.None;
		OffLock ();
	}
	
	/// <summary>
	/// Index 0 slides left (to the next deck) and any other index slides right, under the same
	/// guards as a touch.
	/// </summary>
	private void ChangeMessage(int index) 
	{
		if (isTouching || isLock || IsTouchOK() == false || GameManager.Instance.IsPlayTutorial) {
			return;
		}
		OnChange(index == 0);
	}

}
