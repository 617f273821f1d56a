/*
 * Shows full-screen overlay views behind a mask transition whose border size Update animates frame
 * by frame. A Show* call stores a whenStart action and starts FadeIn. When the fade-in ends,
 * whenStart instantiates the view, pushes it onto viewStack and starts FadeOut to reveal it. After
 * the fade-out, the top view plays, and when it ends, Close fades in again with isIn false. That
 * fade-in destroys the view and runs whenClose, and the next fade-out ends in Finish, which runs
 * the popped view's callback. Show calls made while either fade runs are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverlayManager : SingletonMonoBehaviour {

	private readonly static string TAG = "OverlayManager";
	/// <summary>
	/// Resources folder that GetView prefixes to each view name.
	/// </summary>
	private readonly static string PrefabPath = "Prefabs/Overlay/";

	public delegate void DialogManagerHandler();

	public delegate void ClickedButtonAtIndex(int index);
	
	public GameObject Anchor;
	public GameObject mask;
	private tk2dReverseSlicedSprite maskSprite;

	private System.Action whenStart;
	private System.Action whenClose;
	private System.Action hideCallback;

	private bool isIn;
	/// <summary>
	/// While either flag is set, IsAnimation makes every Show* method return without doing
	/// anything.
	/// </summary>
	private bool isFadeInAnimation;
	private bool isFadeOutAnimation;
	private float animationTimer;
	/// <summary>
	/// Length of each fade in seconds.
	/// </summary>
	private float animationTime = 0.6f;

	/// <summary>
	/// Border size the mask reaches at the end of a fade-in; FadeIn sets it to half the mask
	/// dimensions.
	/// </summary>
	private int endSize;

	public Camera GetCamera() {
		return Anchor.transform.parent.GetComponent<Camera>();
	}

	private bool IsAnimation { get { return isFadeInAnimation || isFadeOutAnimation; } }

	/// <summary>
	/// Prefabs loaded by name, reused by later GetView calls; Dispose empties the cache.
	/// </summary>
	private Dictionary<string, GameObject> loadPrefabs = new Dictionary<string, GameObject>(UnityUtility.StringComparer);
	
	/// <summary>
	/// Open views. Only the top one is active, and PushView and PopView toggle the one below.
	/// </summary>
	private Stack<OverlayView> viewStack = new Stack<OverlayView>();

	private class OverlayView
	{
		public GameObject view;
		public System.Action hideCallback;

		private OverlayView() {;}

		public OverlayView(GameObject obj, System.Action callback) {
			this.view = obj;
			this.hideCallback = callback;
		}
	}

	/// <summary>
	/// Set by every Show* call. Finish clears it only once the view stack is empty.
	/// </summary>
	private bool isPlaying = false;
	public bool Playing { get{ return isPlaying; } }
	// ---------- Awake, Start ----------

	private static OverlayManager instance;
	public static OverlayManager Instance {
		get
		{
			if( instance == null ) {
				instance = SingletonMonoBehaviour.GetManager<OverlayManager>();
			}
			return instance;
		}
	}

	protected override void OnDestroy() {
		instance = null;
	}

	public void Dispose() {
		loadPrefabs.Clear();
	}

	void Awake() {
		// mask must be assigned before Awake. It stays hidden until the first FadeIn activates it.
		maskSprite = mask.GetComponent<tk2dReverseSlicedSprite>();
		mask.SetActive(false);
	}

	void Start () {
	}

	/// <summary>ガチャカットイン</summary>
	public void ShowGachaCutin (System.Action whenEnd) {

		if(IsAnimation)
		{
			return;
		}

		isPlaying = true;
		// whenStart runs once, when the fade-in finishes, with the screen fully masked.
		whenStart = delegate() {
			GameObject prefab = GetView("GachaView");
			this.PushView(prefab ,whenEnd);
			FadeOut();
		};
		FadeIn(true, true);
	}

	/// <summary>ログインスタンプ表示用</summary>
	public void ShowLoginStamp(LoginBonusType type, LoginBonusModel model, System.Action whenEnd) {
		
		if(IsAnimation)
		{
			return;
		}

		isPlaying = true;
		whenStart = delegate() {
			GameObject prefab = GetView("LoginStampOverlayView");
			LoginStampOverViewController loginStampCtrl = prefab.GetComponent<LoginStampOverViewController>();
			loginStampCtrl.Setup(type, model);
			this.PushView(prefab, whenEnd);
			FadeOut();
		};
		// An empty whenClose replaces whatever an earlier Show* call left behind.
		whenClose = delegate() {
		};
		// animated false ends the fade-in within this call, so whenStart runs before FadeIn
		// returns.
		FadeIn(true, false);
	}

	/// <summary>ログインスタンププレビュー表示用</summary>
	public void ShowLoginStampPreview(System.Action whenEnd) 
	{
		if(IsAnimation)
		{
			return;
		}

		isPlaying = true;
		whenStart = delegate() {
			GameObject prefab = GetView("LoginStampOverlayView");
			LoginStampOverViewController loginStampCtrl = prefab.GetComponent<LoginStampOverViewController>();
			loginStampCtrl.SetupPreview();
			this.PushView(prefab, whenEnd);
			FadeOut();
		};
		FadeIn(true, false);
	}

	public void ShowEvolutionResult(System.Action _whenClose, System.Action whenEnd)
	{
		if(IsAnimation)
		{
			return;
		}

		isPlaying = true;
		whenStart = delegate() {
			GameObject prefab = GetView("UnitEvolutionResultView");
			this.PushView(prefab, whenEnd);
			FadeOut();
		};
		whenClose = _whenClose;
		FadeIn(true, true);
	}
	
	public void ShowAwakenResult(System.Action _whenClose, System.Action whenEnd)
	{
		if(IsAnimation)
		{
			return;
		}
		
		isPlaying = true;
		whenStart = delegate() {
			GameObject prefab = GetView("UnitAwakenResultView");
			
			this.PushView(prefab, whenEnd);
			FadeOut();
		};
		whenClose = _whenClose;
		FadeIn(true, true);
	}

	public void ShowCompositionResult(System.Action _whenClose, System.Action whenEnd)
	{
		if(IsAnimation)
		{
			return;
		}
		
		isPlaying = true;
		whenStart = delegate() {
			GameObject prefab = GetView("UnitCompositionResultView");
			
			this.PushView(prefab, whenEnd);
			FadeOut();
		};
		whenClose = _whenClose;
		FadeIn(true, true);
	}

	public void ShowOverlay(Action<Action<GameObject>> start, Action whenEnd) {

		if(IsAnimation)
		{
			return;
		}

		isPlaying = true;
		whenStart = delegate() {
			if (start != null) {
				// start gets a continuation that it calls with the view. A null view skips the
				// push and sets isIn false, so the fade-out ends in Finish, which runs whenEnd as
				// hideCallback.
				start(delegate(GameObject obj) {
					if (obj != null) {
						obj.transform.parent = this.Anchor.transform;
						this.PushView(obj, whenEnd);
					} else {
						isIn = false;
						hideCallback = whenEnd;
					}
					FadeOut();
				});
			}
		};
		FadeIn(true, true);
	}

	public void ShowOverlayImmediately(GameObject obj, Action whenEnd)
	{
		if(IsAnimation)
		{
			return;
		}

		isPlaying = true;

		if (obj != null)
		{
			obj.transform.parent = Anchor.transform;
		}
		// No mask transition here. The view plays at once, and its end calls DestroyView directly,
		// skipping the closing fade-in.
		this.PushView(obj, whenEnd);
		StartPlay(true);
	}

	public void ForceClose() {
		// DestroyView pops the top view and sets hideCallback to its callback. Clearing it before
		// Finish means that view's whenEnd does not run.
		this.DestroyView();
		this.hideCallback = null;
		this.Finish();
	}

	void Update() {

		float deltaTime = Time.deltaTime;

		this.FadeInAnimation(deltaTime);
		this.FadeOutAnimation(deltaTime);
	}

	private void FadeInAnimation(float deltaTime) {
		if (!isFadeInAnimation) return;

		this.animationTimer += deltaTime;
		if(this.animationTimer < animationTime) {
			// Eases the fade: elapsed time maps to a 0–90° sine, then SmoothStep. Example: at 0.3
			// s, the angle is 45°, sin ≈ 0.707, and SmoothStep gives about 0.79 × endSize.
			var sin = Mathf.Sin(90 * this.animationTimer / animationTime * Mathf.Deg2Rad);
			int size = (int)Mathf.SmoothStep(0, endSize, sin);
			maskSprite.SetBorderSize(size, size, size, size);
		} else {
			FinishFadeIn();
		}
	}

	private void FinishFadeIn() {
		maskSprite.SetBorderSize(endSize, endSize, endSize, endSize);
		animationTimer = 0;
		isFadeInAnimation = false;
		
		// When opening, run whenStart once. When closing, destroy the top view and run whenClose.
		if (isIn) {
			if (whenStart != null) {
				whenStart();
				whenStart = null;
			}
		} else {
			DestroyView();
			if (whenClose != null) {
				whenClose();
				whenClose = null;
			}
		}
	}
	
	private void FadeOutAnimation(float deltaTime) {
		if (!isFadeOutAnimation) return;
		
		this.animationTimer += deltaTime;
		if(this.animationTimer < animationTime) {
			var sin = Mathf.Sin(90 * this.animationTimer / animationTime * Mathf.Deg2Rad);
			// Same easing as the fade-in, but shrinking from endSize to 0.
			int size = (int)Mathf.SmoothStep(endSize, 0, sin);
			maskSprite.SetBorderSize(size, size, size, size);
		} else {
			maskSprite.SetBorderSize(0, 0, 0, 0);
			mask.SetActive(false);
			animationTimer = 0;
			isFadeOutAnimation = false;
			
			// After a reveal, isIn true starts the top view's Play. Otherwise the closing sequence
			// ends in Finish.
			if (isIn) {
				StartPlay();
			} else {
				this.Finish();
			}
		}
	}

	private void StartPlay(bool finishImmediately = false)
	{
		if (viewStack.Count > 0) {

			OverlayView topView = viewStack.Peek();
			IOverlayView overlayView = topView.view.GetComponent(typeof(IOverlayView)) as IOverlayView;
			if (finishImmediately) {
				// finishImmediately makes the end of the view pop it straight away. Otherwise
				// Close runs the masked closing transition first.
				overlayView.Play(this.DestroyView);
			} else {
				overlayView.Play(this.Close);
			}
		}
	}

	private void Close() {
		FadeIn(false, true);
	}

	private void DestroyView() {
		this.PopView();
		FadeOut();
	}

	private void Finish() {

		// isPlaying stays true while views remain on the stack.
		if(viewStack.Count < 1) {
			isPlaying = false;
		}

		if (hideCallback != null) {
			// The callback is cleared before invoking, so a callback that opens another overlay
			// keeps the callback that overlay sets.
			var callback = hideCallback;
			hideCallback = null;
			callback();
		}
	}

	private void FadeIn (bool isIn, bool animated = true) {
		if (!mask.activeSelf) {
			mask.SetActive(true);
		}
		this.isIn = isIn;
		// The mask is four times the larger screen side. Example: a 1920×1080 screen gives size
		// 7680 and endSize 3840.
		int size = (int)(Mathf.Max(GameManager.Instance.GetScreen().y, GameManager.Instance.GetScreen().x) * 4);
		endSize = size / 2;
		maskSprite.dimensions = new Vector2(size, size);
		maskSprite.SetBorderSize(0, 0, 0, 0);
		animationTimer = 0;
		isFadeInAnimation = true;

		// Without animation, the fade-in jumps to its end within this call.
		if (!animated) {
			FinishFadeIn();
		}
	}

	private void FadeOut() {
		animationTimer = 0;
		isFadeOutAnimation = true;
	}
	

	private GameObject GetView(string pName) {
		GameObject view = null;
		// Each prefab is loaded once. Every call returns a new instance parented to Anchor at the
		// local origin.
		if (loadPrefabs.ContainsKey(pName)) {
			view = loadPrefabs[pName];
		} else {
			view = Resources.Load(PrefabPath + pName) as GameObject;
            loadPrefabs[pName] = view;
		}
		GameObject tmpView = UnityEngine.Object.Instantiate(view) as GameObject;
		tmpView.transform.parent = Anchor.transform;
		tmpView.transform.localPosition = Vector3.zero;
		return tmpView;
	}

	private void PushView(GameObject obj, System.Action callback) {
		// The previous top view is hidden, and the new view gets z equal to minus the old count,
		// so a third view sits at -2.
		if(viewStack.Count > 0) {
			var topView = viewStack.Peek();
			topView.view.SetActive(false);
		}
		obj.transform.localPosition = new Vector3(0, 0, viewStack.Count * -1);

		viewStack.Push(new OverlayView(obj, callback));
	}

	private void PopView() {
		var view = viewStack.Pop();
		// The popped view's callback becomes hideCallback for Finish. Its Hided hook runs before
		// the GameObject is destroyed and the view below is reactivated.
		hideCallback = view.hideCallback;
		IOverlayView overlayView = view.view.GetComponent(typeof(IOverlayView)) as IOverlayView;
		overlayView.Hided();
		// 要らなくなったインスタンスを破棄してメモリを空ける
		UnityEngine.Object.Destroy(view.view);
		view = null;

		if(viewStack.Count > 0) {
			view = viewStack.Peek();
			view.view.SetActive(true);
		}
	}
}
