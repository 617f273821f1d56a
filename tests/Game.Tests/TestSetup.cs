using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world in static state, as the engine does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test on a new engine world with a data folder of its own, and a game server stand-in of its own on a free
/// loopback port; all of it is gone after the test.
/// </summary>
public abstract class ServerTestBase : IDisposable
{
	protected readonly string dataPath;
	protected readonly GameServer.Server server = new GameServer.Server();

	protected ServerTestBase()
	{
		dataPath = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
		server.Start(0);
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		server.Stop();
		if (Directory.Exists(dataPath))
		{
			Directory.Delete(dataPath, true);
		}
	}
}
