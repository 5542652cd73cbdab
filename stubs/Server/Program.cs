// Stand-in for the game's server (not rebuilt): console entry; the server itself is GameServer.
using System;
using System.Threading;

internal static class Program
{
    public static int Main(string[] args)
    {
        int port = 8080;
        string dataDir = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length)
            {
                port = int.Parse(args[++i]);
            }
            else if (args[i] == "--data" && i + 1 < args.Length)
            {
                dataDir = args[++i];
            }
        }

        using (GameServer server = new GameServer(port, dataDir))
        {
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("server stand-in listening on " + server.BaseUrl + " (data: " + server.DataDir + ")");
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
        }
        return 0;
    }
}
