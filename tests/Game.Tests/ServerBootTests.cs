using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Boot, register and login: the title's own login chain against the game server stand-in, on a
/// device that played before, up to the point where the game goes to the menu.
/// </summary>
public class ServerBootTests : ServerTestBase
{
	[Fact]
	public void TheTitlesLoginChainLoadsTheUserFromTheServerAndGoesToTheMenu()
	{
		TitleController title = MakeTitleScene();
		title.SetUp(false);
		// The flag the title fetches at its start is 3. An earlier run registered this device, and its player has
		// finished the tutorial.
		server.State.World["ralnebex"] = 3;
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWRegisterOperation>(null, null));
		WWWManager.Instance.StartOperations(null);
		EngineLoop.Run(3);
		GameServer.Player player = server.State.Players[0];
		player.Tutorial = (int)GameUtility.TutorialStateNew.Finish;
		player.User["name"] = "Rei";
		player.User["coin"] = 12345L;
		// The game font is in memory as an earlier download left it: the server's bundles are blank placeholders, and
		// a bundle without the font sends the title down its asset-error path.
		var fonts = (IDictionary)typeof(CommonFactory).GetField("fontAssetData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CommonFactory.Instance);
		fonts[GameUtility.FontDataType.Game] = new Dictionary<int, GameObject> { { 1, new GameObject("font") } };
		EngineLoop.Run(5);

		// The start button: register (the device is known already), log in, user data, guild, masters, trade, assets.
		typeof(TitleController).GetMethod("Login", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(title, null);
		TitleShopTests.RunUntil(() => SceneManager.Instance.GoToMenuTab == GameUtility.TabType.Home);

		Assert.Equal(GameUtility.TabType.Home, SceneManager.Instance.GoToMenuTab);
		Assert.Equal(SceneName.Title, SceneManager.Instance.FromScene);
		Assert.Equal(3, Od.sendFlag);
		Assert.Equal(player.Uid, WWWManager.Instance.Uid);
		UserModel user = UserManager.Instance.User;
		Assert.Equal("Rei", user.Name);
		Assert.Equal(12345, user.Coin);
		Assert.Equal((int)player.User["lv"], user.Lv);
		Assert.Equal((int)player.User["mstone"], user.Mstone);
		Assert.Equal(player.Units.Count, user.UnitCount);
		Assert.Equal(3000004, user.GetUnit(2).Id);
		Assert.Equal("Fire Pup", MasterManager.Instance.GetUnit(3000001).name);
		Assert.Equal(GameUtility.TutorialStateNew.Finish, GameManager.Instance.TutorialStateNew);
	}

	/// <summary>
	/// What the game's scene holds for the title: the managers (the server's address set), the scenes with the title
	/// first, and the title's own objects; the loading and asset download dialogs as Resources would give them.
	/// </summary>
	private TitleController MakeTitleScene()
	{
		GameObject managers = Inactive("ManagerCollection");
		managers.AddComponent<WWWManager>().serverURL = server.BaseUrl;
		DialogManager dialogs = managers.AddComponent<DialogManager>();
		dialogs.viewCameraObj = UiTests.Child(managers, "DialogCamera");
		dialogs.viewCameraObj.AddComponent<Camera>();
		dialogs.Anchor = UiTests.Child(dialogs.viewCameraObj, "Anchor");
		dialogs.mask = UiTests.Child(dialogs.viewCameraObj, "Mask");
		dialogs.mask.AddComponent<tk2dSlicedSprite>();
		dialogs.pool = UiTests.Child(managers, "Pool");
		GameObject shelf = Inactive("Prefabs");
		GameObject loading = UiTests.Child(shelf, "LoadingDialog");
		loading.AddComponent<LoadingController>().MessageDetail = UiTests.Child(loading, "Message", typeof(tk2dTextMesh));
		dialogs.LoadingDialogPrefab = loading;
		GameObject download = UiTests.Child(shelf, "AssetDownloadDialog");
		AssetDownloadDialogController downloadDialog = download.AddComponent<AssetDownloadDialogController>();
		downloadDialog.DownloadNum = UiTests.Child(download, "Num", typeof(tk2dTextMesh));
		downloadDialog.ProgressBarObj = UiTests.Child(download, "ProgressBar");
		downloadDialog.ProgressBarObj.AddComponent<tk2dSlicedSprite>();
		managers.AddComponent<AudioSource>();
		SceneManager scenes = managers.AddComponent<SceneManager>();
		scenes.scenes = new[] { Scene<MenuSceneController>("Menu"), Scene<GameSceneController>("Game"), Scene<TitleSceneController>("Title"), Scene<TutorialSceneController>("Tutorial") };
		scenes.firstScene = SceneName.Title;
		scenes.backgroundRoot = new GameObject("Main Camera");

		GameObject root = Inactive("TitleContents");
		TitleController title = root.AddComponent<TitleController>();
		title.BundleVersion = UiTests.Child(root, "BundleVersion", typeof(tk2dTextMesh));
		title.startBtnObj = UiTests.Child(root, "StartButton");
		title.startBtnObj.AddComponent<TitleStartBtnController>();
		title.GoogleSignIn = UiTests.Child(root, "GoogleSignIn");
		title.GoogleSignOut = UiTests.Child(root, "GoogleSignOut");
		title.transferBtnObj = UiTests.Child(root, "TransferButton");
		title.bannerRoot = UiTests.Child(root, "BannerRoot");
		title.bannerObj = UiTests.Child(title.bannerRoot, "Banner");
		title.bannerObj.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		title.InstructionView = UiTests.Child(root, "InstructionView");
		managers.SetActive(true);
		UiTests.SetCachedPrefab(dialogs, "AssetDownLoad", download);
		foreach (GameObject scene in scenes.scenes)
		{
			scene.SetActive(true);
		}
		root.SetActive(true);
		return title;
	}

	private static GameObject Inactive(string name)
	{
		var o = new GameObject(name);
		o.SetActive(false);
		return o;
	}

	private static GameObject Scene<T>(string name) where T : SceneController
	{
		GameObject scene = Inactive(name);
		T controller = scene.AddComponent<T>();
		controller.contentsName = name;
		controller.backgroundName = name;
		return scene;
	}
}
