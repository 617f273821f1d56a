// The game server's stand-in: guild and guild battle (GvM) calls.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class Guilds
	{
		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
		}
	}
}
