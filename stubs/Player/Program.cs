// The host's part (stands in for the Unity player): boots the engine stand-in at TopScene (or the scene --scene names) and reads typed commands; see README.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "TopScene";
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--server")
            {
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", args[i + 1]);
            }
            if (args[i] == "--webview")
            {
                Environment.SetEnvironmentVariable("GAME_WEBVIEW_URL", args[i + 1]);
            }
            if (args[i] == "--scene")
            {
                scene = args[i + 1];
            }
        }
        Start(scene);
        string line;
        while (!PlayerCommands.QuitRequested && !EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            string output = PlayerCommands.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        return 0;
    }

    // Boots the engine stand-in at SCENE; a developer's panel opens over the game once TopScene's start has run.
    public static void Start(string scene)
    {
        SceneTable.Fill();
        EngineHost.Boot();
        if (SceneTable.OverGame(scene))
        {
            EngineHost.LoadScene("TopScene");
            EngineHost.RunSeconds(3f);
            EngineHost.AddScene(scene);
        }
        else
        {
            EngineHost.LoadScene(scene);
        }
        EngineHost.RunSeconds(3f);
    }
}
