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
            // From the second launch on, TopScene opens a note about the birthday once: it is closed as a user closes it.
            if (keepData && Shows("PopupPanel/WebViewPopup(Clone)"))
            {
                Do("tap PopupPanel/WebViewPopup(Clone)/CloseButton");
            }
        }

        // A new install taken through the terms to HomeScene, as a user taps it. Home opens the first-run tutorial over
        // all of Home (its intro, then the choice of a first story); unless firstRun, the server runs without the
        // beginner renewal (m_function_l 15) for this install, whose choice of stories the user may close, and the user
        // closes a time sale Home opens, skips the intro and closes the choice, as one who looks round first does.
        public static void ToHome(bool firstRun = false)
        {
            lock (Server.FunctionFlags)
            {
                if (!firstRun)
                {
                    Server.FunctionFlags[15] = 0;
                }
            }
            try
            {
                Start();
            }
            finally
            {
                lock (Server.FunctionFlags)
                {
                    if (!firstRun)
                    {
                        Server.FunctionFlags.Remove(15);
                    }
                }
            }
            Do("tap ButtonPolicyCheck");
            Do("tap ButtonPrivacyPolicyCheck");
            Do("tap ButtonAgree");
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            if (!firstRun)
            {
                Assert.True(Until(() => Shows("PopupPanel/TutorialIntroPanel(Clone)/mBannerGrid/2/ButtonTitle")));
                CloseHomePopups();
            }
        }

        // A new install whose user has begun the prologue the first-run tutorial offers first (with the server's
        // beginner renewal, its list of prologues), and starts the game again: Home, its popups closed.
        public static void ToHomePastThePrologue()
        {
            const string List = "PopupPanel/SelectPrologueTutorialPanel(Clone)/";
            ToHome(firstRun: true);
            Assert.True(Until(() => Shows("PopupPanel/TutorialIntroPanel(Clone)/mBannerGrid/2/ButtonTitle")));
            EngineHost.RunSeconds(2f);
            Do("tap StoryTimeSalePopup(Clone)/CloseButton");
            Do("tap PopupPanel/TutorialIntroPanel(Clone)/mBannerGrid/0/LabelSkip");
            Assert.True(Until(() => Shows(List + "grid/1/Grid/1/Button")));
            Do("tap " + List + "grid/1/Grid/1/Button");
            Assert.True(Until(() => Shows(List + "confirmPopupTemp/ConfirmPopup")));
            Do("tap " + List + "confirmPopupTemp/ConfirmPopup/okButton");
            Assert.True(Until(() => EngineHost.ActiveScene.StartsWith("StoryScene")));
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            CloseHomePopups();
        }

        // What Home opens over itself, closed as a user closes it: a time sale (as it loads), the notice of My Room's
        // trial, and the tutorial's intro to a user who has not begun a story (skipped, then its title choice closed)
        // where no other popup is over it.
        public static void CloseHomePopups()
        {
            const string Intro = "PopupPanel/TutorialIntroPanel(Clone)/mBannerGrid/";
            EngineHost.RunSeconds(2f);
            if (Shows("PopupPanel/StoryTimeSalePopup(Clone)"))
            {
                Do("tap StoryTimeSalePopup(Clone)/CloseButton");
            }
            if (Shows("PopupPanel/MyRoomStatusMessagePopup(Clone)"))
            {
                Do("tap MyRoomStatusMessagePopup(Clone)/CloseButton");
            }
            if (Shows(Intro + "0/LabelSkip") && Do("tap " + Intro + "0/LabelSkip").StartsWith("tapped"))
            {
                Assert.True(Until(() => Shows("PopupPanel/SelectStoryTutorialPanel(Clone)/buttonTitleChoice")));
                Do("tap PopupPanel/SelectStoryTutorialPanel(Clone)/buttonTitleChoice");
                Assert.True(Until(() => !Shows("PopupPanel/SelectStoryTutorialPanel(Clone)")));
            }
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
