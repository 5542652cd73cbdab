using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the game as the player does: the server stand-in (one for the whole run) and the engine stand-in
    // booted afresh at TopScene on a new data folder (a new install), driven by the player's own commands.
    public static class Harness
    {
        static GameServer server;

        public static GameServer Server
        {
            get
            {
                if (server == null)
                {
                    server = new GameServer(GameServer.FreePort());
                    server.Log = null;
                    server.Start();
                }
                return server;
            }
        }

        // A new install at TopScene; keepData starts again on the data folder of the run before (a restart);
        // scene starts at another scene of the table instead, as the player's --scene does (developer screens).
        public static void Start(bool keepData = false, string scene = "TopScene")
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
            if (!keepData || Environment.GetEnvironmentVariable("GAME_DATA_DIR") == null)
            {
                string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            }
            Program.Start(scene);
        }

        // A new install taken through the terms to HomeScene, as a user taps it.
        public static void ToHome()
        {
            Start();
            Do("tap ButtonPolicyCheck OnPolicyCheckButton");
            Do("tap ButtonPrivacyPolicyCheck OnPrivacyPolicyCheckButton");
            Do("tap ButtonAgree OnAgreeButton");
            Do("tap Controller/BackgroundPanel OnTapBackground");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
        }

        // One typed command, as the player runs it; returns what it prints.
        public static string Do(string command)
        {
            return PlayerCommands.Execute(command);
        }

        // A tap that must land; then the animations it starts are let run.
        public static void Tap(string what)
        {
            Assert.StartsWith("tapped", Do("tap " + what));
            EngineHost.RunSeconds(2f);
        }

        // Runs frames until the condition holds (false after maxSeconds of game time).
        public static bool Until(Func<bool> condition, float maxSeconds = 30f)
        {
            return EngineHost.RunUntil(condition, maxSeconds);
        }

        public static bool Shows(string path)
        {
            return PlayerCommands.Resolve(path) != null;
        }

        // The text of the label at PATH, or null.
        public static string Label(string path)
        {
            GameObject go = PlayerCommands.Resolve(path);
            UILabel label;
            return go != null && go.TryGetComponent(out label) ? label.text : null;
        }

        // The value of NAME in the last request on PATH.
        public static string LastParam(string path, string name)
        {
            lock (Server.Received)
            {
                return Server.ReceivedOn(path).Last().Param(name);
            }
        }

        // The server's record of the user of the latest request.
        public static UserState CurrentUser()
        {
            lock (Server.Received)
            {
                return Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid"));
            }
        }

        public static int Requests(string path)
        {
            lock (Server.Received)
            {
                return Server.ReceivedOn(path).Count;
            }
        }
    }
}
