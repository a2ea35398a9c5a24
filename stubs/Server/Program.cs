// The game-server stand-in: the console start. `dotnet run --project stubs/Server -- PORT [manifestFolder] [latestBuildId]`.
using System;
using System.Threading;

namespace StandInServer
{
	/// <summary>
	/// Starts the server from its arguments and blocks forever; bad usage returns 2.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || !int.TryParse(args[0], out int port))
			{
				Console.Error.WriteLine("usage: Server PORT [manifestFolder] [latestBuildId]");
				return 2;
			}
			GameServer server = new GameServer(port);
			if (args.Length > 1) server.loadManifest(args[1]);
			if (args.Length > 2) server.latestBuildId = int.Parse(args[2]);
			server.log = Console.WriteLine;
			server.Start();
			Console.WriteLine("game server stand-in on " + server.baseUrl + (server.manifestVersion == null ? ", no manifest" : ", manifest " + server.manifestVersion) + "; Ctrl+C stops it");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
