using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The game's manager lookup run under the engine stand-in's player loop.</summary>
public class EngineTests
{
	/// <summary>A manager whose Awake and Start can be seen (the first commit's managers leave them empty).</summary>
	private sealed class ProbeManager : SingletonMonoBehaviour
	{
		public readonly List<string> calls = new List<string>();

		private void Awake() { calls.Add("Awake"); }

		private void Start() { calls.Add("Start"); }

		protected override void OnDestroy() { }
	}

	[Fact]
	public void GetManagerMakesTheCollectionAddsTheManagerOnceAndRunsAwakeThenStart()
	{
		EngineLoop.Reset();

		ProbeManager manager = SingletonMonoBehaviour.GetManager<ProbeManager>();
		GameObject collection = GameObject.Find("/ManagerCollection");
		Assert.True(collection != null);
		Assert.Same(collection, manager.gameObject);
		Assert.Contains("ManagerCollection", EngineLoop.MissingAssets);
		Assert.Equal(new[] { "Awake" }, manager.calls);

		EngineLoop.Step();
		Assert.Same(manager, SingletonMonoBehaviour.GetManager<ProbeManager>());
		EngineLoop.Step();

		Assert.Single(collection.GetComponents<ProbeManager>());
		Assert.Same(collection, GameObject.Find("/ManagerCollection"));
		Assert.Equal(new[] { "Awake", "Start" }, manager.calls);
	}
}
