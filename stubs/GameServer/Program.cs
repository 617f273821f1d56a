// The game server's stand-in: starts the server on 127.0.0.1 at the port given by --port N (0 or none: a free port).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 0;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
			}
			Server server = new Server();
			server.Start(port);
			Console.WriteLine("Game server stand-in listening at " + server.BaseUrl);
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
		}
	}
}
