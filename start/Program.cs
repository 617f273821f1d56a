// The start: the engine's part and no more. It makes what the game's one scene holds, with the values the scene sets,
// hosts the game server stand-in unless given a server, runs the engine stand-in's player loop and logs what the game does.
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	private const string Usage = "usage: dotnet run --project start -- [--frames N] [--server URL] [--data DIR]";

	public static int Main(string[] args)
	{
		int frames = 600;
		string server = null, data = null;
		for (int i = 0; i < args.Length; i += 2)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			if (value != null && args[i] == "--frames" && int.TryParse(value, out frames)) continue;
			if (value != null && args[i] == "--server") { server = value.EndsWith("/") ? value : value + "/"; continue; }
			if (value != null && args[i] == "--data") { data = value; continue; }
			Console.Error.WriteLine(Usage);
			return 2;
		}
		// Debug writes to the console itself; the log below carries its lines once, with the start's own.
		TextWriter console = Console.Out;
		Console.SetOut(TextWriter.Null);
		Run(frames, server, data, console.WriteLine);
		return 0;
	}

	/// <summary>
	/// Makes the scene, steps up to <paramref name="frames"/> frames and returns why it stopped: at the frame limit, when
	/// the game quits, or once a prefab of a scene's own (Prefabs/Scene/...) is not there, since nothing can follow it.
	/// </summary>
	public static string Run(int frames, string serverUrl, string dataPath, Action<string> log)
	{
		GameServer.Server server = null;
		if (serverUrl == null)
		{
			server = new GameServer.Server();
			server.Start(0);
			serverUrl = server.BaseUrl;
		}
		EngineLoop.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
		log("start: server " + serverUrl + (server != null ? " (the game server stand-in)" : "") + ", data folder " + EngineLoop.DataPath);

		string sceneMissing = null;
		Application.LogCallback onLog = (text, stack, type) =>
			log(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stack : ""));
		Action<string> onMissing = path =>
		{
			log("start: not there: " + path);
			if (sceneMissing == null && path.StartsWith("Prefabs/Scene/")) sceneMissing = path;
		};
		Application.logMessageReceived += onLog;
		EngineLoop.MissingAsset += onMissing;
		try
		{
			using (new ServerCalls(log))
			{
				SceneManager sceneManager = MakeScene(serverUrl, log);
				SceneName scene = SceneName.None;
				string end = "the frame limit (" + frames + ") was reached";
				for (int frame = 1; frame <= frames; frame++)
				{
					EngineLoop.Step();
					if (sceneManager.Scene != scene)
					{
						scene = sceneManager.Scene;
						log("start: frame " + frame + ": SceneManager is making the " + scene + " scene");
					}
					if (sceneMissing != null)
					{
						end = "frame " + frame + ": the " + scene + " scene's prefab " + sceneMissing + " is not there (no prefabs are written); nothing more can happen";
						break;
					}
					if (EngineLoop.QuitRequested)
					{
						end = "frame " + frame + ": the game quit";
						break;
					}
				}
				log("start: stopped: " + end);
				log("start: managers on /ManagerCollection: " + string.Join(", ", Array.ConvertAll(sceneManager.GetComponents<SingletonMonoBehaviour>(), c => c.GetType().Name)));
				GameManager game = sceneManager.GetComponent<GameManager>();
				if (game != null) log("start: settings in GameManager: left hand " + game.isLeftHand + ", eco " + game.EcoMode + ", MpRate " + game.MpRate + ", map path " + game.MapPathId);
				SaveManager save = sceneManager.GetComponent<SaveManager>();
				var errors = save != null ? save.LoadErrorLog() : null;
				if (errors != null)
				{
					foreach (var error in errors) log("start: error the game saved (" + (WWW_ERROR_CODE)error.Key + "): " + error.Value);
				}
				log("start: save files " + string.Join(", ", Array.ConvertAll(Directory.GetFiles(EngineLoop.DataPath), Path.GetFileName)));
				return end;
			}
		}
		finally
		{
			Application.logMessageReceived -= onLog;
			EngineLoop.MissingAsset -= onMissing;
			if (server != null) server.Stop();
		}
	}

	/// <summary>
	/// The objects of the game's one scene with the values the scene sets; the game adds the rest itself. They are made
	/// inactive and then woken, ManagerCollection first, so that each Awake finds the scene whole, as on a scene load;
	/// Initializer is added first, so its Start runs before SceneManager's.
	/// </summary>
	private static SceneManager MakeScene(string serverUrl, Action<string> log)
	{
		GameObject initializer = Root("Initializer");
		initializer.AddComponent<Initializer>();
		GameObject setFps = Root("SetFPS");
		setFps.AddComponent<SetFPS>();

		GameObject managers = Root("ManagerCollection");
		WWWManager www = managers.AddComponent<WWWManager>();
		www.serverURL = serverUrl;
		// The pages the game opens (GameUtility's and WWWManager's URL_* and REBOOT_URL): each a page under the server's
		// address, named after its field.
		foreach (FieldInfo field in typeof(GameUtility).GetFields().Concat(typeof(WWWManager).GetFields()).Where(f => f.Name.StartsWith("URL_") || f.Name == "REBOOT_URL"))
		{
			object owner = field.IsStatic ? null : www;
			string page = serverUrl + "pages/" + field.Name;
			string[] pages = field.FieldType == typeof(string) ? new[] { page } : ((string[])field.GetValue(owner)).Select((s, i) => page + "_" + (i + 1)).ToArray();
			field.SetValue(owner, field.FieldType == typeof(string) ? pages[0] : pages);
			log("start: page " + field.Name + ": " + string.Join(", ", pages));
		}
		www.environment = WWWManager.Environment.Distribution0;
		DialogManager dialogs = managers.AddComponent<DialogManager>();
		dialogs.viewCameraObj = Child(managers, "DialogCamera");
		dialogs.viewCameraObj.AddComponent<Camera>();
		dialogs.Anchor = Child(dialogs.viewCameraObj, "Anchor");
		dialogs.mask = Child(dialogs.viewCameraObj, "Mask");
		dialogs.mask.AddComponent<tk2dSlicedSprite>();
		dialogs.pool = Child(managers, "Pool");
		// SoundManager takes the scene's AudioSource for its music.
		managers.AddComponent<AudioSource>();

		// The camera the scene backgrounds are laid under.
		GameObject camera = Root("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCustomCamera>();

		// One object a scene, in SceneName order; a scene's factory prefab carries the factory its name names.
		SceneManager sceneManager = managers.AddComponent<SceneManager>();
		sceneManager.scenes = new GameObject[]
		{
			Scene<MenuSceneController>("Menu", "MenuFactory"),
			Scene<GameSceneController>("Game", "GameFactory"),
			Scene<TitleSceneController>("Title", null),
			Scene<TutorialSceneController>("Tutorial", "TutorialFactory"),
		};
		sceneManager.firstScene = SceneName.Title;
		sceneManager.backgroundRoot = camera;

		managers.SetActive(true);
		Root("Factory").SetActive(true);
		foreach (GameObject o in sceneManager.scenes) o.SetActive(true);
		camera.SetActive(true);
		initializer.SetActive(true);
		setFps.SetActive(true);
		return sceneManager;
	}

	private static GameObject Root(string name)
	{
		GameObject o = new GameObject(name);
		o.SetActive(false);
		return o;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject o = new GameObject(name);
		o.transform.parent = parent.transform;
		return o;
	}

	private static GameObject Scene<T>(string name, string factoryName) where T : SceneController
	{
		GameObject scene = Root(name);
		T controller = scene.AddComponent<T>();
		controller.contentsName = name;
		controller.backgroundName = name;
		controller.factoryName = factoryName;
		return scene;
	}

	/// <summary>Logs each request the game sends to the server, from the runtime's own HTTP events.</summary>
	private sealed class ServerCalls : EventListener
	{
		private readonly Action<string> log;

		public ServerCalls(Action<string> log) { this.log = log; }

		protected override void OnEventSourceCreated(EventSource source)
		{
			if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
		}

		protected override void OnEventWritten(EventWrittenEventArgs e)
		{
			if (log != null && e.EventName == "RequestStart") log("server call: " + e.Payload[3]);
		}
	}
}
