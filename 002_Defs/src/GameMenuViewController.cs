/*
 * Runs the in-game menu overlay. Build fills the header labels from the current game state, packs
 * the visible buttons into slots, registers everything with the slide animator and starts hidden.
 * Each Show…View method loads a sub-view prefab into Next, slides the menu out, and then shows
 * that sub-view with HidNextView as its handler. HidNextView either slides the menu back in or
 * starts giving up. Giving up sends a quit request whose result returns through Complete and
 * QuitCallBack, which either leaves for the menu scene or offers a retry.
 */
using System.Collections.Generic;
using UnityEngine;

// ゲームメニュー View
public class GameMenuViewController : MonoBehaviour, WWWManagerDelegate, IGameOverlayView {

	/// <summary>
	/// Resources folder for the sub-view prefabs; each Show…View appends a prefab name, e.g.
	/// "Prefabs/Game/Menu/" + "OptionView".
	/// </summary>
	protected string prefabPath = "Prefabs/Game/Menu/";
	public GameObject DungeonName;
	public GameObject FloorName;
	public GameObject AreaName;
	/// <summary>
	/// Inspector order defines slot order: Build reuses the buttons' starting local positions as
	/// slots and assigns them in this order.
	/// </summary>
	public GameObject[] Buttons;

	private UISlideAnimController slideAnim;

	/// <summary>
	/// Set by Build only if an ancestor's subtree holds a SpriteFader with NameId "AttrIcon"; it
	/// stays null otherwise, so every use is null-checked.
	/// </summary>
	private SpriteFader attrIconFader;

	[SerializeField]
	private TextLabel textLabel;

	[System.Serializable]
	class TextLabel
	{
		public tk2dTextMesh gameBattleMenuTop;
		public tk2dTextMesh gameGvmMenuTop;
		public tk2dTextMesh buttonOption;
		public tk2dTextMesh buttonExplain;
		public tk2dTextMesh buttonGiveUp;
		public tk2dTextMesh buttonGetItems;
		public tk2dTextMesh buttonReturn;
		public tk2dTextMesh buttonAttr;

		/// <summary>
		/// The two top labels and the font assignments are null-checked because a prefab may lack
		/// them; the SetText calls receive the fields directly.
		/// </summary>
		public void Setup()
		{
			if(gameBattleMenuTop != null)
			{
				UnityUtility.SetText(gameBattleMenuTop, StringUtility.Game.OverlayView.GameBattleMenu.TOP);
				gameBattleMenuTop.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);
			}
			if(gameGvmMenuTop != null)
			{
				UnityUtility.SetText(gameGvmMenuTop, StringUtility.Game.OverlayView.GameGvmMenu.TOP);
				gameGvmMenuTop.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);
			}

			UnityUtility.SetText(buttonOption, StringUtility.Game.OverlayView.GameMenu.OPTION);
			UnityUtility.SetText(buttonExplain, StringUtility.Game.OverlayView.GameMenu.EXPLAIN);
			UnityUtility.SetText(buttonGiveUp, StringUtility.Game.OverlayView.GameMenu.GIVE_UP);
			UnityUtility.SetText(buttonGetItems, StringUtility.Game.OverlayView.GameMenu.GET_ITEMS);
			UnityUtility.SetText(buttonAttr, StringUtility.Game.OverlayView.GameMenu.ATTR);
			UnityUtility.SetText(buttonReturn, StringUtility.BACK);

			if(buttonOption != null)
				buttonOption.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);

			if(buttonExplain != null)
				buttonExplain.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);

			if(buttonGiveUp != null)
				buttonGiveUp.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);

			if(buttonGetItems != null)
				buttonGetItems.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);

			if(buttonAttr != null)
				buttonAttr.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);

			if(buttonReturn != null)
				buttonReturn.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);
		}
	}

	private GameObject next;
	/// <summary>
	/// The setter parents a new sub-view under this menu at local origin. While Next is non-null,
	/// Update ignores input and no other sub-view can open.
	/// </summary>
	private GameObject Next
	{
		get
		{
			return next;
		}
		set
		{
			next = value;
			if(next != null)
			{
				next.transform.parent = this.gameObject.transform;
				next.transform.localPosition = Vector3.zero;
			}
		}
	}
	private IGameMain helper;
	private bool cached;
	private bool isTouchAndroidReturnKey;
	private bool isAndroidReturnKeyLock;
	/// <summary>
	/// Sub-views pass an index back; HidNextView treats 0 as "back" and any other value as a
	/// confirmed give-up.
	/// </summary>
	public delegate void GameMenuViewHandler(int index);

	/// <summary>
	/// Set from the retry dialog so that the next WWWQuitRequest calls WWWManager.Retry instead of
	/// building a new request.
	/// </summary>
	private bool isRetry;
	private WWW_RESULT rCode;
	private WWW_ERROR_CODE errorCode;

	/// <summary>
	/// Uses slideAnim, so it must run after Awake.
	/// </summary>
	public void Build(IGameMain _helper, bool _cached)
	{
		this.helper = _helper;
		this.cached = _cached;

		var slideObjects = new List<GameObject>();
		if(DungeonName != null)
		{
			slideObjects.Add(DungeonName);
		}
		if(FloorName != null)
		{
			slideObjects.Add(FloorName);
		}
		if(AreaName != null)
		{
			slideObjects.Add(AreaName);
		}

		// Slots are captured from every non-null button before any button is hidden, so removing
		// one cannot shift the saved positions.
		var positions = new List<Vector3>();
		textLabel.Setup();
		foreach(var button in Buttons)
		{
			if(button == null) continue;

			positions.Add(button.transform.localPosition);
		}

		int n = 0;
		foreach(var button in Buttons)
		{
			if(button == null) continue;

			if(button.name == "GetItems")
			{
				if(GamePlayManager.Instance.IsChallenge)
				{
					UnityUtility.Deactive(button);
					continue;
				}
				else
				{
					UnityUtility.Active(button);
				}
			}

			// E.g. buttons A, GetItems, C at p0, p1, p2: in challenge mode GetItems is skipped, so
			// A gets p0 and C gets p1, closing the gap and leaving p2 unused.
			button.transform.localPosition = positions[n++];

			slideObjects.Add(button);
		}

		if(DungeonName != null)
		{
			var objectName = DungeonName.GetComponentInChildren<tk2dTextMesh>();
			objectName.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);
			if(GamePlayManager.Instance.IsMpMode)
			{
				UnityUtility.SetText(objectName, StringUtility.Game.OverlayView.MpGameMenu.TOP);
			}
			else
			{
				UnityUtility.SetText(objectName, GamePlayManager.Instance.DungeonModel.name);
			}
		}
		if(FloorName != null)
		{
			var objectName = FloorName.GetComponentInChildren<tk2dTextMesh>();
			objectName.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);
			string name;
			if(GamePlayManager.Instance.IsMpMode)
			{
				if(UnityUtility.IsNullOrEmpty(GamePlayManager.Instance.DungeonModel.name))
				{
					// Keeps the last three digits of the path id, e.g. 12034 gives 34.
					int pos = GameManager.Instance.MapPathId % 1000;
					name = MpUtility.GetMapPosStr(pos);
				}
				else
				{
					name = GamePlayManager.Instance.DungeonModel.name;
				}
			}
			else
			{
				name = GamePlayManager.Instance.FloorModel.name;
			}
			UnityUtility.SetText(objectName, string.Format("ー {0} ー", name));
		}
		if(AreaName != null)
		{
			var objectName = AreaName.GetComponentInChildren<tk2dTextMesh>();
			objectName.font = CommonFactory.Instance.GetFontData(GameUtility.FontDataType.Game);
			// AreaIndex is zero-based, so index 2 of 5 areas shows "3/5".
			UnityUtility.SetText(objectName, string.Format("エリア数 {0}/{1}", UnityUtility.NumString(GamePlayManager.Instance.AreaIndex + 1), UnityUtility.NumString(GamePlayManager.Instance.AreaNum)));
		}

		slideAnim.SetCell(slideObjects);

		// Hidden instantly, not animated, so the menu stays off-screen until Show is called.
		slideAnim.Hide(0, false, null);

		// 常時親達から子を制御するオブジェクトを参照する
		for (Transform child = gameObject.transform.parent; child != null; child = child.gameObject.transform.parent)
		{
			var objectNameScript = child.gameObject.GetComponentInChildren<SpriteFader>();
			if(objectNameScript != null && objectNameScript.NameId == "AttrIcon")
			{
				attrIconFader = objectNameScript;
				break;
			}
		}
	}

	/// <summary>
	/// Always reports false, whatever the slide animator is doing.
	/// </summary>
	public bool AnimPlaying { get { return false;} }

	public bool Cached { get { return cached;} }

	void Awake()
	{
		this.slideAnim = this.gameObject.GetComponent<UISlideAnimController>();
	}

	// Use this for initialization
	void Start () 
	{
	}

	private void LockAndroidReturnKey(float unlockTime = 0.3f)
	{
		this.isAndroidReturnKeyLock = true;
		// Invoke finds the method by its name string, so renaming UnLockAndroidReturnKey would
		// leave the lock set for good.
		base.Invoke("UnLockAndroidReturnKey", unlockTime);
	}

	private void UnLockAndroidReturnKey()
	{
		this.isAndroidReturnKeyLock = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if(DialogManager.Instance.IsShowDialog || Next != null)
		{
			return;
		}

		// GetKey is true on every frame the key is held. isTouchAndroidReturnKey makes one press
		// act once until release, and the lock adds a 0.3 s cooldown; a press during the cooldown
		// is still consumed.
		if (Input.GetKey (KeyCode.Escape)) {

			if (this.isTouchAndroidReturnKey) {
				return;
			}

			this.isTouchAndroidReturnKey = true;

			if (this.isAndroidReturnKeyLock) {
				return;
			}

			this.Return (0);

			this.LockAndroidReturnKey ();
		} else {
			this.isTouchAndroidReturnKey = false;
		}
	}

	/// <summary>
	/// callback and effectCallback are not used. The call is ignored while a slide is running.
	/// </summary>
	public void Show(System.Action callback, bool animated, System.Action effectCallback)
	{
		if(slideAnim.Playing)
		{
			return;
		}

		slideAnim.Show(0, animated, null);

		if(attrIconFader != null)
		{
			attrIconFader.OnShow(null, animated);
		}
	}

	/// <summary>
	/// callback is invoked unconditionally when the slide-out ends, so it must be non-null; nothing
	/// happens if a slide is already running.
	/// </summary>
	public void Hide(System.Action callback)
	{
		if(slideAnim.Playing)
		{
			return;
		}

		slideAnim.Hide(0, true, () => 
			{
				callback();
			});

		if(attrIconFader != null)
		{
			attrIconFader.OnHide(null, true);
		}
	}

	private void ShowOptionView()
	{
		if(slideAnim.Playing || Next != null)
		{
			return;
		}

		Next = Instantiate(Resources.Load(prefabPath + "OptionView")) as GameObject;

		// Next is read when the slide-out finishes. Its GameMenuView is then shown with
		// HidNextView as the handler.
		slideAnim.Hide(0, true, ()=>
			{
				var SettingView = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
				SettingView.Show(HidNextView);
			});
	}

	private void ShowGetItemView()
	{
		if(slideAnim.Playing || Next != null)
		{
			return;
		}

		Next = Instantiate(Resources.Load(prefabPath + "GetItemView")) as GameObject;

		slideAnim.Hide(0, true, ()=>
			{
				var SettingView = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
				SettingView.Show(HidNextView);
			});
	}

	private void ShowGiveUpView()
	{
		if(slideAnim.Playing || Next != null)
		{
			return;
		}

		// Challenge and 1x1 co-op take precedence over battle; every other mode uses the default
		// give-up prefab.
		if(GamePlayManager.Instance.IsChallenge || GamePlayManager.Instance.IsCoop1x1)
		{
			Next = Instantiate(Resources.Load(prefabPath + "ChallengeGiveUpView")) as GameObject;
		}
		else if (GamePlayManager.IsBattle)
		{
			Next = Instantiate(Resources.Load(prefabPath + "BattleGiveUpView")) as GameObject;
		}
		else
		{
			Next = Instantiate(Resources.Load(prefabPath + "GiveUpView")) as GameObject;
		}

		slideAnim.Hide(0, true, ()=>
			{
				var SettingView = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
				SettingView.Show(HidNextView);
			});
	}

	private void ShowExplainView()
	{
		if(slideAnim.Playing || Next != null)
		{
			return;
		}

		Next = Instantiate(Resources.Load(prefabPath + "ExplainView")) as GameObject;

		slideAnim.Hide(0, true, ()=>
			{
				var SettingView = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
				SettingView.Show(HidNextView);
			});
	}

	private void ShowAttrView()
	{
		if(slideAnim.Playing || Next != null)
		{
			return;
		}

		Next = Instantiate(Resources.Load(prefabPath + "AttrView")) as GameObject;

		slideAnim.Hide(0, true, ()=>
			{
				var SettingView = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
				SettingView.Show(HidNextView);
			});
	}

	private void HidNextView(int index)
	{
		// Destroys the sub-view and then clears Next, so Update and the Show…View guards work
		// again.
		Destroy(next);
		Next = null;
		if(index == 0)
		{
			slideAnim.Show(0, true, null);
		}
		else
		{
			GiveUp();
		}
	}

	/// <summary>
	/// index is ignored. Closing is refused while the menu slide or the attribute icon fader is
	/// playing.
	/// </summary>
	private void Return(int index)
	{
		if(slideAnim.Playing)
		{
			return;
		}

		if(attrIconFader != null && attrIconFader.IsPlaying)
		{
			return;
		}

		helper.CloseMenu();
	}

	/// <summary>
	/// Pawns and assault state are cleared before the request is sent, so they stay cleared even if
	/// the request fails.
	/// </summary>
	void GiveUp()
	{
		GamePlayManager.Instance.ClearPawn();
		GamePlayManager.Instance.ResetAssault();
		WWWQuitRequest();
	}

	private void WWWQuitRequest()
	{
		// The loading dialog stays up until Complete hides it.
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
		if(isRetry)
		{
			isRetry = false;
			WWWManager.Instance.Retry(this);
			return;
		}
		if (GamePlayManager.IsBattle)
		{
			GamePlayManager.Instance.BattleGiveUpRequest(this);
			return;
		}
		GamePlayManager.Instance.QuitRequest(this, GamePlayManager.Instance.IsMpMode);
	}

	private void QuitCallBack()
	{
		if(rCode != WWW_RESULT.SUCCESS)
		{
			// Requires helper to be a GameMainController. A true result means CheckCode already
			// handled the error, so no retry dialog is shown.
			if((helper as GameMainController).WebHelper.CheckCode(false, true, errorCode))
			{
				return;
			}

			// Retry sets isRetry and re-sends once the dialog has hidden; the other choice slides
			// the menu back in without giving up.
			DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => 
				{
					isRetry = true;
					DialogManager.Instance.Hide(WWWQuitRequest);
				},
				() => 
				{
					slideAnim.Show(0, true, null);
				}, false);

			return;
		}

		helper.GoToMenu();
	}

	/// <summary>
	/// WWWManagerDelegate callback: it stores the outcome and runs QuitCallBack only after the
	/// loading dialog has been hidden.
	/// </summary>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		this.rCode = rCode;
		this.errorCode = errorCode;
		DialogManager.Instance.Hide(QuitCallBack);
	}
}
