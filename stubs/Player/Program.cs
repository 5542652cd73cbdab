// The host's part (stands in for the Unity player): boots the engine stand-in at TopScene (or the scene --scene names) and reads typed commands; see README.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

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
        SceneTable.Fill();
        EngineHost.Boot();
        SceneManager.LoadScene(scene);
        EngineHost.RunSeconds(3f);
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
}
