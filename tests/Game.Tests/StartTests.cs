using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start (the boot): the scene made as the engine would, then the game's own Initializer and SceneManager at work.
/// </summary>
public class StartTests : IDisposable
{
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));

	public StartTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void BootMigratesTheSaveLoadsTheSettingsAndMakesTheTitleSceneUpToItsFirstPrefab()
	{
		// What an older version of the game left in the data folder: settings, and save values from before migration.
		EngineLoop.DataPath = dataPath;
		SaveManager old = SaveManager.Instance;
		old.SaveLeftHand(true);
		old.SaveEco(2);
		old.SaveComm(true);
		old.SaveCoopMapPathId(7);
		old.SaveArrowAlpha(2);
		old.SaveExtTutorialFlag(2048);
		EngineLoop.Reset();

		var log = new List<string>();
		string end = Program.Run(30, null, dataPath, log.Add);

		// The managers the game made for itself on the scene's /ManagerCollection.
		GameObject managers = GameObject.Find("/ManagerCollection");
		Assert.Same(managers, SaveManager.Instance.gameObject);
		Assert.Same(managers, GameManager.Instance.gameObject);
		Assert.Same(managers, SoundManager.Instance.gameObject);
		Assert.Single(managers.GetComponents<SceneManager>());
		// Initializer: the migration ran (arrow alpha 2 becomes 3, tutorial bit 2048 brings 0x20000), then the settings
		// went into the managers (the communication flag inverted).
		Assert.Equal(3, SaveManager.Instance.LoadArrowAlpha());
		Assert.Equal(2048 | 0x20000, SaveManager.Instance.LoadExtTutorialFlag());
		Assert.True(GameManager.Instance.isLeftHand);
		Assert.Equal(2, GameManager.Instance.EcoMode);
		Assert.False(GameManager.Instance.MpRate);
		Assert.Equal(7, GameManager.Instance.MapPathId);
		Assert.Null(SaveManager.Instance.LoadErrorLog());
		// SceneManager is making the title through TitleSceneController and stops at its background, the first prefab.
		Assert.Equal(SceneName.Title, SceneManager.Instance.Scene);
		Assert.Equal(new[] { "Prefabs/Scene/Backgrounds/Title" }, EngineLoop.MissingAssets);
		Assert.StartsWith("frame 1: the Title scene's prefab Prefabs/Scene/Backgrounds/Title is not there", end);
		Assert.Contains("start: frame 1: SceneManager is making the Title scene", log);
		// The pages the game opens are pages of the server on this machine.
		Assert.Contains(log, line => line.StartsWith("start: page URL_HELP: http://127.0.0.1:") && line.EndsWith("/pages/URL_HELP"));
		Assert.EndsWith("/pages/URL_HELP", GameUtility.URL_HELP);
	}
}
