// Stand-in for the game's server (not rebuilt): console entry; the server itself is GameServer.
using System;
using System.Collections.Generic;
using System.Threading;

internal static class Program
{
    public static int Main(string[] args)
    {
        int port = 8080;
        string dataDir = null;
        List<string> forced = new List<string>();
        bool debugUsers = false;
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
            else if (args[i] == "--debug-users")
            {
                debugUsers = true;
            }
            else if ((args[i] == "--force-error" || args[i] == "--force-renew") && i + 1 < args.Length)
            {
                forced.Add(args[i] + " " + args[++i]);
            }
        }

        using (GameServer server = new GameServer(port, dataDir))
        {
            server.Log = Console.Out;
            server.EveryoneDebug = debugUsers;
            foreach (string f in forced)
            {
                Force(server, f);
            }
            server.Start();
            Console.WriteLine("server stand-in listening on " + server.BaseUrl + " (data: " + server.DataDir + ")");
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
        }
        return 0;
    }

    // "--force-error PATH=CODE[xTIMES]" or "--force-renew PATH[xTIMES]": the next call(s) on PATH answer so.
    static void Force(GameServer server, string option)
    {
        string[] parts = option.Split(' ', 2);
        string spec = parts[1];
        int times = 1;
        int x = spec.LastIndexOf('x');
        if (x > 0 && int.TryParse(spec.Substring(x + 1), out times))
        {
            spec = spec.Substring(0, x);
        }
        else
        {
            times = 1;
        }
        if (parts[0] == "--force-renew")
        {
            server.ForceRenew(spec, times);
            return;
        }
        int eq = spec.LastIndexOf('=');
        server.ForceError(spec.Substring(0, eq), int.Parse(spec.Substring(eq + 1)), times);
    }
}
