using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Issue 16 (and issue 9's chat script test): reading a story in each mode, and what follows its end.
    public class ReadingTests
    {
        const string Detail = "StoryDetailPopup(Clone)/scrollPanel/";
        const string Name = "NameInputPopup(Clone)/";
        const string Chat = "Controller/_ChildRoot";

        static string LastParam(string path, string name)
        {
            lock (Server.Received)
            {
                return Server.ReceivedOn(path).Last().Param(name);
            }
        }

        const string Popular = "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/";

        static UserState CurrentUser()
        {
            lock (Server.Received)
            {
                return Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid"));
            }
        }

        // From Home, a banner or story list opens the detail; its first chapter is started and a name given.
        static void StartChapter(string banner, string story)
        {
            ToHome();
            Assert.True(Until(() => Shows(banner)));
            Do("tap " + banner);
            Assert.True(Until(() => Label(Detail + "InformationPanel/StoryLabel") == story));
            Do("tap " + Detail + "StoryTab/StoryGrid/01");
            Assert.True(Until(() => Shows(Name + "ButtonOk")));
            Do("wait 1");
            Do("type " + Name + "firstName Aoi");
            Do("type " + Name + "lastName Mori");
            Do("tap " + Name + "ButtonOk OnPressOkButton");
        }

        // The texts of the chat's items, top to bottom (lines and choices).
        static List<string> ChatItems()
        {
            List<string> texts = new List<string>();
            GameObject root = PlayerCommands.Resolve(Chat);
            if (root == null)
            {
                return texts;
            }
            foreach (Transform item in root.transform)
            {
                foreach (string part in new[] { "_label_text", "_label" })
                {
                    Transform t = item.Find(part);
                    if (t != null && t.gameObject.activeInHierarchy && t.GetComponent<UILabel>().text != "")
                    {
                        texts.Add(t.GetComponent<UILabel>().text);
                    }
                }
            }
            return texts;
        }

        static void TapChat()
        {
            int before = ChatItems().Count;
            Do("tap " + Chat + "/ChatSerifu(Clone) OnTap");
            Until(() => ChatItems().Count > before, 3f);
        }

        // Issue 9's test: the chat script (two sheets after a choice) through ScriptEngineChatController and ChatController.
        [Fact(Skip = "being written")]
        public void ChatStoryShowsLinesInOrderRecordsTheChoiceAndEnds()
        {
            StartChapter("Announce/BannerGrid/0", "Harbor Lights");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode" && ChatItems().Count == 1));
            Assert.Equal("Are you awake? Every lantern on Harbor Street just went dark.", ChatItems()[0]);
            Assert.Equal("Lanterns over Harbor Street  1話", Label("Controller/_StoryTitle"));
            Assert.Equal("10101", LastParam("/api/story_start_api.php", "scenario_id"));

            // Four taps show the other lines, a fifth the choices.
            for (int i = 0; i < 5; i++)
            {
                TapChat();
            }
            Assert.Equal(new[]
            {
                "Are you awake? Every lantern on Harbor Street just went dark.",
                "All of them. At the same moment. Even the ones on the boats.",
                "The market below your window is a row of grey shapes.",
                "I shouldn't have asked. It's late.",
                "Will you keep watch with me?",
                "I'm coming down.",
                "I'll watch from my window.",
            }, ChatItems());

            // The selector waits: a tap on a line adds nothing.
            TapChat();
            Assert.Equal(7, ChatItems().Count);

            int ends = Requests("/api/story_end_api.php");
            Do("tap " + Chat + "/ChatSelectItem(Clone) Button_Selected");
            Assert.True(Until(() => ChatItems().Count == 6));
            Assert.Equal("Really? Bring the blue umbrella, it's starting to drizzle.", ChatItems()[5]);
            TapChat();
            TapChat();
            Assert.Equal("One lantern at the far end of the street flickers back on.", ChatItems().Last());

            // The end: story_end_api gets the choice (sheet 1, first choice), then the clear scene and back to the title.
            TapChat();
            Assert.True(Until(() => Requests("/api/story_end_api.php") == ends + 1));
            Assert.Equal("{\"1\":1}", LastParam("/api/story_end_api.php", "choice_answer"));
            Assert.Equal("10101", LastParam("/api/story_end_api.php", "scenario_id"));
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene"));
        }

        // Novel mode: the name is asked first (an empty one is refused), then one line a tap, story_start and
        // story_end, the urge to read on, and the clear scene offering the next episode.
        [Fact]
        public void NovelStoryAsksANameReadsLineByLineAndOffersTheNextEpisode()
        {
            ToHome();
            Assert.True(Until(() => Shows(Popular + "02")));
            Do("tap " + Popular + "02");
            Assert.True(Until(() => Label(Detail + "InformationPanel/StoryLabel") == "The Lighthouse Keeper"));
            Do("tap " + Detail + "StoryTab/StoryGrid/01");
            Assert.True(Until(() => Shows(Name + "ButtonOk")));
            Do("wait 1");
            int profiles = Requests("/api/post_profile_api.php");
            Do("tap " + Name + "ButtonOk OnPressOkButton");
            Assert.Equal("[0e1438]Please enter a name.", Label("MessageSmallPopup(Clone)/Label"));
            Assert.Equal(profiles, Requests("/api/post_profile_api.php"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("type " + Name + "firstName Aoi");
            Do("type " + Name + "lastName Mori");
            Do("tap " + Name + "ButtonOk OnPressOkButton");
            Assert.Equal(profiles + 1, Requests("/api/post_profile_api.php"));

            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Label("Controller/_TextLabel") != null && Label("Controller/_TextLabel") != ""));
            Assert.Equal("10201", LastParam("/api/story_start_api.php", "scenario_id"));
            Assert.Equal("The third winter at the lighthouse began like the other two: with wind.", Label("Controller/_TextLabel"));
            Do("tap Controller/_TapArea");
            Assert.Equal("Theo counted the steps up to the lamp room, as he did every evening.", Label("Controller/_TextLabel"));
            Do("tap Controller/_TapArea");
            Assert.Equal("Theo", Label("Controller/_NameLabel"));
            Assert.Equal("\"One hundred and twelve. Still one hundred and twelve.\"", Label("Controller/_TextLabel"));
            Do("tap Controller/_TapArea");
            Assert.Equal("Then, for the first time in three winters, someone knocked on the door.", Label("Controller/_TextLabel"));

            int ends = Requests("/api/story_end_api.php");
            Do("tap Controller/_TapArea");
            Assert.True(Until(() => Shows("Controller/_UrgeNext")));
            Assert.Equal(ends + 1, Requests("/api/story_end_api.php"));
            Assert.Equal("10201", LastParam("/api/story_end_api.php", "scenario_id"));
            Assert.Null(LastParam("/api/story_end_api.php", "choice_answer"));

            // The clear scene offers chapter 2, which story_end_api named; it is not unlocked, and the server refuses it.
            Do("tap Controller/_TapArea");
            Assert.True(Until(() => EngineHost.ActiveScene == "ClearPopupScene" && Label("NextStoryFreePopup/NextGstoryPanel/TitleLabel") == "The Lighthouse Keeper"));
            Do("tap NextStoryFreePopup/NextGstoryPanel/ReadButton OnStoryButton");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]This chapter has not been unlocked."));
            Assert.Equal("10202", LastParam("/api/get_script_api.php", "scenario_id"));
        }

        // Normal mode: a choice first goes to story_choice_answer_api, which takes its hearts; without
        // enough hearts the selector stays, with them the choice goes through to its sheet.
        [Fact]
        public void NormalStoryChoicePaysThroughTheChoiceApi()
        {
            StartChapter(Popular + "04", "Orchard at Dusk");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlayScene" && Label("Controller/_TextLabel") == "At dusk the orchard ticks louder, as if it were counting down to something."));
            Do("tap Controller/_TapArea");
            Do("tap Controller/_TapArea");
            Assert.Equal("\"Try the oldest tree.\"", Label("Controller/_ChoiceRoot/Choice0"));
            Assert.Equal("\"There are no doors in an orchard.\"", Label("Controller/_ChoiceRoot/Choice1"));

            UserState user = CurrentUser();
            int hearts = user.Hearts;
            user.FreeHeart = 2;
            user.ChargeHeart = 0;
            Do("tap Controller/_ChoiceRoot/Choice1");
            Assert.True(Until(() => Requests("/api/story_choice_answer_api.php") > 0 && Shows("Controller/_ChoiceRoot/Choice1")));
            Assert.Equal("2", LastParam("/api/story_choice_answer_api.php", "choice_answer"));
            Assert.Equal(2, user.Hearts);

            user.FreeHeart = hearts;
            Do("tap Controller/_ChoiceRoot/Choice1");
            Assert.True(Until(() => Label("Controller/_TextLabel") == "\"Then I'll look until I find one.\""));
            Assert.Equal(hearts - 3, user.Hearts);
            Assert.Equal("1", LastParam("/api/story_choice_answer_api.php", "sheet_id"));

            Do("tap Controller/_TapArea");
            Assert.True(Until(() => Shows("Controller/_UrgeNext")));
            Assert.Equal("{\"1\":2}", LastParam("/api/story_end_api.php", "choice_answer"));
        }

        // Comic mode: each text of the script is one page, laid out in order.
        [Fact]
        public void ComicStoryLaysOutItsPages()
        {
            StartChapter(Popular + "03", "Gears in Bloom");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneComicMode" && PlayerCommands.Resolve("Controller/_ChildRoot") != null
                && PlayerCommands.Resolve("Controller/_ChildRoot").transform.childCount == 3));
            Assert.Equal("20101", LastParam("/api/story_start_api.php", "scenario_id"));
            Assert.True(Shows("Controller/_ChildRoot/ComicPage(Clone)/_Page"));
        }
    }
}
