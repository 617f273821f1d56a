using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules that the shared UI decides (dialogs one at a time, list paging, tab switching), through the
/// game classes that use it, under the engine stand-in's player loop.
/// </summary>
public class UiTests : IDisposable
{
	private readonly List<string> errors = new List<string>();

	public UiTests()
	{
		EngineLoop.Reset();
		GameManager.RequestRecalcScreenSize();
		Application.logMessageReceived += (condition, stackTrace, type) =>
		{
			if (type == LogType.Exception || type == LogType.Error)
			{
				errors.Add(condition + "\n" + stackTrace);
			}
		};
	}

	public void Dispose()
	{
		GameManager.RequestRecalcScreenSize();
	}

	/// <summary>
	/// DialogManager shows one dialog at a time: a request while one is up is dropped, and the next
	/// dialog, asked for in the first one's whenEnd, comes up once the first has closed.
	/// </summary>
	[Fact]
	public void DialogsComeOneAfterAnother()
	{
		DialogManager dialogs = MakeManagers();
		SetCachedPrefab(dialogs, "Simple", MakeSimpleDialogPrefab());
		EngineLoop.Step();

		dialogs.ShowSimpleDialog("first", "OK", () => dialogs.ShowSimpleDialog("second", "OK"));
		dialogs.ShowSimpleDialog("dropped", "OK");
		EngineLoop.Run(10);
		SimpleDialogController first = ShownDialog(dialogs);
		Assert.Equal("first", ExplainOf(first));
		Assert.True(dialogs.mask.activeSelf);
		Assert.Equal(1, dialogs.Anchor.transform.childCount);

		first.ReceivedMessage(0);
		EngineLoop.Run(10);
		SimpleDialogController second = ShownDialog(dialogs);
		Assert.True(first == null);
		Assert.Equal("second", ExplainOf(second));
		Assert.True(dialogs.IsShowDialog);

		second.ReceivedMessage(0);
		EngineLoop.Run(10);
		Assert.False(dialogs.IsShowDialog);
		Assert.False(dialogs.mask.activeSelf);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>
	/// The achievement list pages by one view height, stops at the last page and jumps back to the
	/// top; only the rows in view are shown, and the list takes no touch while it moves.
	/// </summary>
	[Fact]
	public void AListPagesByOneViewAndShowsOnlyTheRowsInView()
	{
		MakeManagers();
		var view = new GameObject("AchievementList");
		view.SetActive(false);
		view.AddComponent<UISlideAnimController>();
		var list = view.AddComponent<EtcUserAchievementListViewController>();
		UIScrollViewController scroll = MakeScrollView(view.transform, new Vector3(600f, 300f, 1f));
		view.SetActive(true);
		EngineLoop.Step();
		var cells = new List<GameObject>();
		for (int i = 0; i < 10; i++)
		{
			var cell = new GameObject("Panel" + i);
			cell.AddComponent<UIScrollCellController>();
			scroll.AddCell(cell, null);
			cells.Add(cell);
		}
		EngineLoop.Step();
		Assert.True(scroll.IsTop);
		Assert.Equal(new[] { 0, 1, 2 }, ActiveIndexes(cells));

		list.BottomMessage(true);
		Assert.True(scroll.IsLock);
		EngineLoop.Run(10);
		Assert.False(scroll.IsLock);
		Assert.Equal(-300f, scroll.ListCamera.transform.localPosition.y, 3);
		Assert.Equal(3, scroll.GetShowTopIndex());
		Assert.Equal(new[] { 3, 4, 5 }, ActiveIndexes(cells));

		list.BottomMessage(true);
		EngineLoop.Run(10);
		list.BottomMessage(true);
		EngineLoop.Run(10);
		Assert.True(scroll.IsBottom);
		Assert.Equal(-710f, scroll.ListCamera.transform.localPosition.y, 3);
		Assert.Equal(new[] { 7, 8, 9 }, ActiveIndexes(cells));

		list.TopMessage(false);
		EngineLoop.Run(10);
		Assert.True(scroll.IsTop);
		Assert.Equal(new[] { 0, 1, 2 }, ActiveIndexes(cells));
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>
	/// The menu's tab bar keeps one tab open: the chosen tab's button and view come on and the last
	/// one's go off; a press while a switch settles, or on a locked tab, is refused and its button
	/// pops back up.
	/// </summary>
	[Fact]
	public void TheMenuTabBarKeepsOneTabOpen()
	{
		MakeManagers();
		UITabController tabs = MakeMenuTabs(3, out tk2dUIButton[] buttons, out UITabViewController[] views);
		EngineLoop.Step();
		Assert.True(tabs.IsActive(GameUtility.TabType.Gacha));
		Assert.True(buttons[0].Pressed);
		Assert.Same(views[0], tabs.GetActiveView());

		tabs.GoToTab(GameUtility.TabType.Monster);
		Assert.True(buttons[2].Pressed);
		Assert.False(buttons[0].Pressed);
		Assert.True(views[2].gameObject.activeSelf);
		Assert.False(views[0].gameObject.activeSelf);
		Assert.Same(views[2], tabs.GetActiveView());

		buttons[1].On();
		tabs.GoToTab(GameUtility.TabType.Home);
		Assert.False(buttons[1].Pressed);
		Assert.True(tabs.IsActive(GameUtility.TabType.Monster));

		EngineLoop.Run(10);
		tabs.OnLockTab(GameUtility.TabType.Home);
		buttons[1].On();
		tabs.GoToTab(GameUtility.TabType.Home);
		Assert.False(buttons[1].Pressed);
		Assert.True(buttons[1].Disable);
		Assert.True(tabs.IsActive(GameUtility.TabType.Monster));

		tabs.GoToTab(GameUtility.TabType.Gacha);
		Assert.True(tabs.IsActive(GameUtility.TabType.Gacha));
		Assert.Same(views[0], tabs.GetActiveView());
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>
	/// The boss warning reveals its hexagons one by one and then calls back; a callback that asks
	/// for the warning again gets a new reveal, and its own callback runs when that one ends.
	/// </summary>
	[Fact]
	public void TheBossWarningRunsAShowAskedForWhenTheRevealEnds()
	{
		var root = new GameObject("BossWarning");
		root.SetActive(false);
		var warning = root.AddComponent<Co005BossWarningViewController>();
		SetSerialized(warning, "baseEmergencySprite", Child(root, "Emergency", typeof(tk2dSprite)).GetComponent<tk2dSprite>());
		SetSerialized(warning, "objRoot", Child(root, "Sprites"));
		root.SetActive(true);
		int shown = 0;
		warning.Show(() => { shown++; warning.Show(() => shown++, null); }, null);
		EngineLoop.Run(120);
		Assert.Equal(2, shown);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>
	/// A skill panel made without the awaken tab shows the skill and leader tabs for a unit that
	/// has an awaken skill, as it does for any other unit.
	/// </summary>
	[Fact]
	public void ASkillPanelWithoutAnAwakenTabShowsTwoTabsForAnAwakenedUnit()
	{
		var root = new GameObject("SkillTab");
		root.SetActive(false);
		var tab = root.AddComponent<MenuSkillTabController>();
		GameObject skill = Child(root, "Skill");
		GameObject leader = Child(root, "LSkill");
		foreach (string field in new[] { "skillTitleObj", "skillExplainObj", "skillTurnLabelObj", "leaderSkillTitleObj", "leaderSkillExplainObj" })
		{
			SetSerialized(tab, field, Child(root, field, typeof(UIShadowTextController)));
		}
		GameObject level = Child(root, "SkillLv", typeof(tk2dSlicedSprite));
		Child(level, "Label", typeof(UIShadowTextController));
		SetSerialized(tab, "skillLvObj", level);
		SetSerialized(tab, "skillTurnObj", Child(root, "SkillTurn"));
		SetSerialized(tab, "skillExplainColliderObj", Child(root, "Explain", typeof(BoxCollider)));
		GameObject tab2Root = Child(root, "Tab2");
		SetSerialized(tab, "tab2Root", tab2Root);
		SetSerialized(tab, "tab2Objs", new[] { Child(tab2Root, "SkillTab"), Child(tab2Root, "LSkillTab") });
		root.SetActive(true);

		typeof(MenuSkillTabController).GetMethod("SetUpCommon", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tab, new object[] { 0, 1, 7, 0, true, false });
		Assert.True(tab2Root.activeSelf);
		Assert.True(skill.activeSelf);
		Assert.False(leader.activeSelf);
	}

	/// <summary>
	/// The debug HP field goes on taking input after text that is not a whole number, such as the
	/// minus sign a negative number starts with.
	/// </summary>
	[Fact]
	public void TheDebugHpFieldKeepsRespondingAfterALoneMinusSign()
	{
		UnitController unit = DebugUnit(800, 0, 0);
		GameObject panel = new GameObject("HpPanel");
		var hp = panel.AddComponent<UIGameDebugUnitHpController>();
		InputField input = Child(panel, "Input").AddComponent<InputField>();
		Slider slider = Child(panel, "Slider").AddComponent<Slider>();
		SetSerialized(hp, "hpTextInput", input);
		SetSerialized(hp, "maxHpText", Child(panel, "Max").AddComponent<Text>());
		SetSerialized(hp, "perText", Child(panel, "Per").AddComponent<Text>());
		SetSerialized(hp, "perSlider", slider);
		hp.Setup(unit);

		input.text = "-";
		panel.SendMessage("OnHpInputChange");
		input.text = "500";
		panel.SendMessage("OnHpInputChange");
		Assert.Equal(500, hp.Hp);
		Assert.Equal(50f, slider.value);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>The debug stun panel of a stunned unit, committed with the turn slider untouched, keeps the unit's turns.</summary>
	[Fact]
	public void TheDebugStunPanelKeepsTheUnitsStunTurns()
	{
		UnitController unit = DebugUnit(800, 100, 2);
		GameObject panel = new GameObject("StunPanel");
		var stun = panel.AddComponent<UIGameDebugUnitStunController>();
		Slider turns = Child(panel, "TurnSlider").AddComponent<Slider>();
		SetSerialized(stun, "turnNumSlider", turns);
		SetSerialized(stun, "perSlider", Child(panel, "Slider").AddComponent<Slider>());
		foreach (string field in new[] { "stunText", "perText", "turnNumText" })
		{
			SetSerialized(stun, field, Child(panel, field).AddComponent<Text>());
		}
		stun.Setup(unit);
		turns.value = 10f;
		stun.ReceiveStunTurnSliderChangeMessage();

		stun.Setup(unit);
		Assert.Equal(2, stun.StunTurn);
	}

	/// <summary>A badge's background fill shows the share of its level in its height: level 3 of 5 fills 60 percent.</summary>
	[Fact]
	public void ABadgeFillShowsItsLevelShare()
	{
		var root = new GameObject("Badge");
		root.SetActive(false);
		var badge = root.AddComponent<UnitBadgeItemController>();
		GameObject bg = Child(root, "Bg", typeof(tk2dCustomSprite));
		tk2dCustomSprite bgSprite = bg.GetComponent<tk2dCustomSprite>();
		bgSprite.SetSprite("badge_bg");
		bgSprite.GetCurrentSpriteDef().boundsData[1] = new Vector3(60f, 60f, 0f);
		SetSerialized(badge, "bgObj", bg);
		SetSerialized(badge, "iconObj", Child(root, "Icon", typeof(tk2dSprite)));
		SetSerialized(badge, "flashObj", Child(root, "Flash", typeof(tk2dSprite)));
		root.SetActive(true);

		badge.SetBgRect(3f / 5f);
		Assert.Equal(36f, bgSprite.Size.y, 3);
	}

	/// <summary>A text label set disabled turns its touch collider off, and reads back as disabled.</summary>
	[Fact]
	public void ADisabledTextLabelTakesNoTouch()
	{
		var root = new GameObject("NameInput");
		root.SetActive(false);
		var label = root.AddComponent<UITextLabel>();
		BoxCollider collider = Child(root, "Touch", typeof(BoxCollider)).GetComponent<BoxCollider>();
		root.SetActive(true);
		EngineLoop.Step();
		Assert.False(label.Disabled);

		label.Disabled = true;
		Assert.False(collider.enabled);
		Assert.True(label.Disabled);
	}

	/// <summary>
	/// A battle unit as the debug panels see it: its model (hp of 1000, stun and stun turns given),
	/// with no leader skill on a player's side with no party, on an object that stays asleep, as the
	/// scene's unit prefab is not part of the stand-in world.
	/// </summary>
	private static UnitController DebugUnit(int hp, int stun, int stunTurn)
	{
		var snapshot = new GameUnitModel.GameResumeUnitModel();
		snapshot.id = 101;
		snapshot.stand = GameUtility.UnitStand.Player;
		snapshot.hp = hp;
		snapshot.maxHp = 1000;
		snapshot.stunMax = 100;
		snapshot.stun = stun;
		snapshot.stunTurn = stunTurn;
		snapshot.onStun = stunTurn > 0;
		snapshot.statusCnt = new int[(int)BuffType.End];
		snapshot.statusVal = new int[(int)BuffType.End];
		snapshot.statusOpt = new int[(int)BuffType.End];
		snapshot.statusOpt2 = new int[(int)BuffType.End];
		snapshot.statusIsSeal = new bool[(int)BuffType.End];
		snapshot.statusUnitId = new int[(int)BuffType.End];
		snapshot.statusSkillId = new int[(int)BuffType.End];
		var obj = new GameObject("Unit");
		obj.SetActive(false);
		UnitController unit = obj.AddComponent<UnitController>();
		var model = new GameUnitModel(snapshot);
		SetSerialized(unit, "model", model);
		SetSerialized(unit, "leaderSkillHelper", UnitLeaderSkillHelper.Build(model, null));
		object side = Activator.CreateInstance(typeof(PlayerModel), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { GameUtility.UnitStand.Player }, null);
		SetSerialized(GamePlayManager.Instance, "player", side);
		return unit;
	}

	/// <summary>
	/// The window size GameManager measures through the Android activity, which the engine
	/// stand-in's Java bridge does not answer: the test sets the measured size as a device would
	/// report it.
	/// </summary>
	private static void MeasuredWindow(float width, float height)
	{
		typeof(GameManager).GetField("actualScreenSize", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameManager.Instance, new Vector2(width, height));
		typeof(GameManager).GetField("isActualScreenInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
	}

	/// <summary>The scene's managers that the UI asks (dialogs, overlays, the screen), with the window measured.</summary>
	private static DialogManager MakeManagers()
	{
		var managers = new GameObject("ManagerCollection");
		managers.SetActive(false);
		DialogManager dialogs = AddDialogManager(managers);
		OverlayManager overlays = managers.AddComponent<OverlayManager>();
		overlays.mask = new GameObject("OverlayMask");
		overlays.mask.AddComponent<tk2dReverseSlicedSprite>();
		GameObject overlayCamera = new GameObject("OverlayCamera");
		overlayCamera.AddComponent<Camera>();
		overlays.Anchor = Child(overlayCamera, "Anchor");
		managers.AddComponent<SceneManager>().firstScene = SceneName.None;
		managers.AddComponent<AudioSource>();
		managers.AddComponent<SoundManager>();
		managers.SetActive(true);
		MeasuredWindow(640f, 960f);
		return dialogs;
	}

	/// <summary>
	/// The scene's DialogManager on the managers' object, set up before it wakes: its mask, anchor, pool and camera,
	/// and the one loading dialog it makes and keeps, with the animation that dialog loads from Resources.
	/// </summary>
	internal static DialogManager AddDialogManager(GameObject managers)
	{
		bool active = managers.activeSelf;
		managers.SetActive(false);
		DialogManager dialogs = managers.AddComponent<DialogManager>();
		dialogs.mask = Child(managers, "Mask");
		dialogs.mask.AddComponent<tk2dSlicedSprite>();
		dialogs.viewCameraObj = Child(managers, "DialogCamera");
		dialogs.viewCameraObj.AddComponent<Camera>();
		dialogs.Anchor = Child(dialogs.viewCameraObj, "Anchor");
		dialogs.pool = Child(managers, "Pool");
		var loading = new GameObject("Loading");
		loading.SetActive(false);
		LoadingController controller = loading.AddComponent<LoadingController>();
		controller.MessageDetail = Child(loading, "Message");
		controller.MessageDetail.AddComponent<tk2dTextMesh>();
		GameObject animation = Child(loading, "LoadingAnim");
		animation.AddComponent<SmoothMoves.BoneAnimation>();
		animation.AddComponent<AnimationController>();
		SetSerialized(controller, "animObj", animation);
		SetSerialized(dialogs, "loadingDialog", loading);
		managers.SetActive(active);
		return dialogs;
	}

	/// <summary>
	/// The menu's tab bar as the scene holds it: a view (with contents) and a right- and a
	/// left-hand toggle button a tab, and the overlay parts that it moves.
	/// </summary>
	private static UITabController MakeMenuTabs(int count, out tk2dUIButton[] buttons, out UITabViewController[] views)
	{
		var root = new GameObject("MenuTab");
		root.SetActive(false);
		UITabController tabs = root.AddComponent<UITabController>();
		var viewObjs = new GameObject[count];
		var rights = new GameObject[count];
		var lefts = new GameObject[count];
		buttons = new tk2dUIButton[count];
		views = new UITabViewController[count];
		for (int i = 0; i < count; i++)
		{
			viewObjs[i] = Child(root, "TabView" + i);
			views[i] = viewObjs[i].AddComponent<UITabViewController>();
			views[i].ContentsView = Child(viewObjs[i], "Contents");
			views[i].ContentsView.AddComponent<MenuDebugViewController>();
			rights[i] = TabButton(root, "RightTab" + i, out buttons[i]);
			lefts[i] = TabButton(root, "LeftTab" + i, out _);
		}
		GameObject camera = Child(root, "TabCamera");
		SetSerialized(tabs, "tabCamera", camera.AddComponent<Camera>());
		SetSerialized(tabs, "tabViews", viewObjs);
		SetSerialized(tabs, "rightTabButtons", rights);
		SetSerialized(tabs, "leftTabButtons", lefts);
		SetSerialized(tabs, "homeViewObj", Child(root, "HomeView"));
		foreach (string side in new[] { "RightFrames", "LeftFrames" })
		{
			GameObject frame = Child(Child(root, side), "TabView");
			Part(frame, "DetailSwitch").AddComponent<UnitDetailSwitchController>().gameObject.AddComponent<tk2dUIButton>();
			Part(frame, "MatchingStatus").AddComponent<MatchingStatusIconController>();
			Part(frame, "LoadingIcon").AddComponent<MenuLoadingIconController>();
		}
		Part(root, "PtAssistAdvice").AddComponent<PtAssistAdviceController>();
		root.SetActive(true);
		return tabs;
	}

	private static GameObject TabButton(GameObject root, string name, out tk2dUIButton button)
	{
		GameObject obj = Child(root, name);
		button = obj.AddComponent<tk2dUIButton>();
		button.Type = tk2dUIButton.SwitchType.switching;
		obj.AddComponent<UITabButtonController>();
		return obj;
	}

	/// <summary>An overlay part that stays hidden (and so asleep) while the menu shows no unit.</summary>
	private static GameObject Part(GameObject parent, string name)
	{
		GameObject part = Child(parent, name);
		part.SetActive(false);
		return part;
	}

	/// <summary>A prefab as the scene's resources hold it: kept under an inactive shelf, so it does not run.</summary>
	internal static GameObject MakeSimpleDialogPrefab()
	{
		var shelf = new GameObject("Prefabs");
		shelf.SetActive(false);
		var prefab = new GameObject("SimpleDialog");
		prefab.transform.parent = shelf.transform;
		SimpleDialogController dialog = prefab.AddComponent<SimpleDialogController>();
		dialog.explainTextObj = Child(prefab, "Explain");
		dialog.explainTextObj.AddComponent<tk2dTextMesh>();
		dialog.buttonLabelObj = Child(prefab, "ButtonLabel");
		dialog.buttonLabelObj.AddComponent<tk2dTextMesh>();
		dialog.anchorObj = Child(prefab, "Anchor");
		return prefab;
	}

	/// <summary>DialogManager keeps each prefab it has loaded; the test puts the prefab there, as Resources would give it.</summary>
	internal static void SetCachedPrefab(DialogManager dialogs, string type, GameObject prefab)
	{
		var prefabs = (GameObject[])typeof(DialogManager).GetField("loadPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialogs);
		Type dialogType = typeof(DialogManager).GetNestedType("eDialogType", BindingFlags.NonPublic);
		prefabs[(int)Enum.Parse(dialogType, type)] = prefab;
	}

	internal static SimpleDialogController ShownDialog(DialogManager dialogs)
	{
		return dialogs.Anchor.GetComponentInChildren<SimpleDialogController>();
	}

	internal static string ExplainOf(SimpleDialogController dialog)
	{
		return dialog.explainTextObj.GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>A vertical list of one column of 100-high cells in a view of the given size, with no footer.</summary>
	private static UIScrollViewController MakeScrollView(Transform parent, Vector3 viewSize)
	{
		var root = new GameObject("ScrollView");
		root.transform.parent = parent;
		UIScrollViewController scroll = root.AddComponent<UIScrollViewController>();
		GameObject camera = Child(root, "ListCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCustomCamera>();
		GameObject selectView = Child(root, "SelectView");
		selectView.AddComponent<BoxCollider>().size = viewSize;
		SetSerialized(scroll, "listCameraObject", camera);
		SetSerialized(scroll, "selectView", selectView);
		SetSerialized(scroll, "cellRoot", Child(camera, "CellRoot"));
		scroll.cellNum = 1;
		scroll.cellSize = new Vector2(viewSize.x, 100f);
		scroll.hasFooter = false;
		return scroll;
	}

	private static int[] ActiveIndexes(List<GameObject> cells)
	{
		var shown = new List<int>();
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i].activeSelf)
			{
				shown.Add(i);
			}
		}
		return shown.ToArray();
	}

	/// <summary>A child object; its components wake when the (inactive) root is activated, as a prefab's do.</summary>
	internal static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		foreach (Type type in components)
		{
			child.AddComponent(type);
		}
		return child;
	}

	/// <summary>What the scene sets in a [SerializeField] field.</summary>
	internal static void SetSerialized(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
