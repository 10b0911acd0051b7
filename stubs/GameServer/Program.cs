// Stand-in for the game's server, started on its own: `dotnet run --project stubs/GameServer -- PORT`
// serves on http://127.0.0.1:PORT/ until the process is stopped.
using System;
using System.Threading;

static class ServerProgram
{
	public static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: GameServer PORT");
			return 2;
		}
		GameServer server = new GameServer();
		server.Start(port);
		Console.WriteLine("Game server on " + server.BaseUrl);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
