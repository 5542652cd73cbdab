using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Reading a story in each mode, and what follows its end.
    public class ReadingTests
    {
        const string Detail = "StoryDetailPopup(Clone)/scrollPanel/";
        const string Name = "NameInputPopup(Clone)/";
        const string Chat = "Controller/_ScrollView/Lines";

        const string Popular = "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/";

        // From Home, a banner or story list opens the detail; its first chapter is started and a name given.
        static void StartChapter(string banner, string story)
        {
            ToHome();
            OpenChapter(banner, story);
            GiveName();
        }

        static void OpenChapter(string banner, string story)
        {
            Assert.True(Until(() => Shows(banner)));
            Do("tap " + banner);
            Assert.True(Until(() => Label(Detail + "InformationPanel/StoryLabel") == story));
            Do("tap " + Detail + "StoryTab/StoryGrid/01");
        }

        static void GiveName()
        {
            Assert.True(Until(() => Shows(Name + "ButtonOk")));
            Do("wait 1");
            Do("type " + Name + "firstNameInput Aoi");
            Do("type " + Name + "lastNameInput Mori");
            Do("tap " + Name + "ButtonOk");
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
                foreach (Transform t in item)
                {
                    if ((t.name == "_label_text" || t.name == "_label") && t.gameObject.activeInHierarchy && t.GetComponent<UILabel>().text != "")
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
            Do("tap " + Chat + "/ChatSerifu(Clone)");
            Until(() => ChatItems().Count > before, 3f);
        }

        // The chat script (two sheets after a choice) through ScriptEngineChatController and ChatController.
        [Fact]
        public void ChatStoryShowsLinesInOrderRecordsTheChoiceAndEnds()
        {
            StartChapter("Announce/BannerGrid/0", "Harbor Lights");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode" && ChatItems().Count == 1));
            Assert.Equal("Are you awake? Every lantern on Harbor Street just went dark.", ChatItems()[0]);
            Assert.Equal("Lanterns over Harbor Street  1話", Label("Controller/_StoryTitle"));
            Assert.Equal("10101", LastParam("/api/story_start_api.php", "scenario_id"));
            Do("wait 1");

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
            Do("tap " + Chat + "/ChatSelectItem(Clone)");
            Assert.True(Until(() => ChatItems().Count == 6));
            Assert.Equal("Really? Bring the blue umbrella, it's starting to drizzle.", ChatItems()[5]);
            TapChat();
            TapChat();
            Assert.Equal("One lantern at the far end of the street flickers back on.", ChatItems().Last());

            // The end: story_end_api gets the choice (sheet 1, first choice), then the clear scene and back to Home, where the
            // chat story (story type 5) was started; its detail leads to the title page.
            TapChat();
            Assert.True(Until(() => Requests("/api/story_end_api.php") == ends + 1));
            Assert.Equal("{\"1\":1}", LastParam("/api/story_end_api.php", "choice_answer"));
            Assert.Equal("10101", LastParam("/api/story_end_api.php", "scenario_id"));
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Shows(Detail + "TitlePanel/TitleButton")));
            Do("tap " + Detail + "TitlePanel/TitleButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene"));

            // The title page opens on its top; its tab bar goes to the main stories.
            Assert.True(Until(() => Shows("TopContainer/PrologueButtonGrid/0")));
            Do("tap ControllPanel/Tabs/MainTab");
            Assert.True(Until(() => Shows("MainContainer/StoryGrid/000/ReadButton")));

            // The title page reads on: the chapter story_end_api named, in chat mode again.
            Do("tap MainContainer/StoryGrid/000/ReadButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode" && ChatItems().Count == 1));
            Assert.Equal("Morning. The lanterns are fine today, but someone left a key on my stall.", ChatItems()[0]);
            Assert.Equal("10102", LastParam("/api/get_script_api.php", "scenario_id"));
        }

        // Chat mode: the second choice takes its own branch (sheet 3), and story_end_api gets it.
        [Fact]
        public void ChatsSecondChoiceTakesItsOwnBranch()
        {
            StartChapter("Announce/BannerGrid/0", "Harbor Lights");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode" && ChatItems().Count == 1));
            Do("wait 1");
            for (int i = 0; i < 5; i++)
            {
                TapChat();
            }
            int ends = Requests("/api/story_end_api.php");
            Do("tap " + Chat + "/ChatSelectItem(Clone)#2");
            Assert.True(Until(() => ChatItems().Count == 6));
            Assert.Equal("Okay. Tell me if you see anyone near the fish stalls.", ChatItems()[5]);
            TapChat();
            Assert.Equal("You see a small light moving between the stalls, and then it is gone.", ChatItems().Last());
            TapChat();
            Assert.True(Until(() => Requests("/api/story_end_api.php") == ends + 1));
            Assert.Equal("{\"1\":2}", LastParam("/api/story_end_api.php", "choice_answer"));
        }

        // Chat mode: the menu's finish (after a No) leaves a chapter read part way for the scene it was started
        // from; starting it again offers to resume, and Yes shows the lines read so far, then the next.
        [Fact]
        public void AChatLeftByTheMenuResumesWhereItStopped()
        {
            StartChapter("Announce/BannerGrid/0", "Harbor Lights");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode" && ChatItems().Count == 1));
            Do("wait 1");
            TapChat();
            TapChat();
            int ends = Requests("/api/story_end_api.php");
            Do("tap Controller/_collider");
            Do("wait 1");
            Do("tap Controller/_panel/FinishButton");
            Do("tap Controller/_panel/_NoButton");
            Do("wait 1");
            Assert.Equal("PlaySceneChatMode", EngineHost.ActiveScene);
            Do("tap Controller/_collider");
            Do("wait 1");
            Do("tap Controller/_panel/FinishButton");
            Do("tap Controller/_panel/_YesButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
            Assert.Equal(ends, Requests("/api/story_end_api.php"));
            // Home opens the story's detail again.
            CloseHomePopups();
            Assert.Equal("Harbor Lights", Label(Detail + "InformationPanel/StoryLabel"));
            Do("tap " + Detail + "StoryTab/StoryGrid/01");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Buttons/LeftButton/Label") == "Yes"));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode" && ChatItems().Count == 3));
            Assert.Equal("The market below your window is a row of grey shapes.", ChatItems()[2]);
            Do("wait 1");
            TapChat();
            Assert.Equal("I shouldn't have asked. It's late.", ChatItems().Last());
        }

        // Novel mode: the name is asked first (an empty one is refused), then one line a tap, story_start and
        // story_end, the urge to read on, and the clear scene offering the story for sale.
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
            Do("tap " + Name + "ButtonOk");
            Assert.Equal("[0e1438]" + Message.NameInputError, Label("MessageSmallPopup(Clone)/Label"));
            Assert.Equal(profiles, Requests("/api/post_profile_api.php"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("type " + Name + "firstNameInput Aoi");
            Do("type " + Name + "lastNameInput Mori");
            Do("tap " + Name + "ButtonOk");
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

            // Chapter 2 is not unlocked for this reader: the clear scene offers the story for sale, not the chapter to read.
            Do("tap Controller/_TapArea");
            Assert.True(Until(() => EngineHost.ActiveScene == "ClearPopupScene" && Label(Sale + "StoryObject/TitleLabel") == "The Lighthouse Keeper"));
            Assert.False(Shows("NextStoryFreePopup"));
        }

        // Novel mode: the menu's finish asks first; No reads on, Yes leaves for Home without story_end_api.
        [Fact]
        public void NovelLeftByItsMenuAsksFirstThenGoesHome()
        {
            StartChapter(Popular + "02", "The Lighthouse Keeper");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Label("Controller/_TextLabel") == "The third winter at the lighthouse began like the other two: with wind."));
            int ends = Requests("/api/story_end_api.php");
            Do("tap Controller/_panel/FinishButton");
            Assert.True(Shows("Controller/_panel#2"));
            // The open dialog covers the story: the tap under it reads nothing on.
            Do("tap Controller/_TapArea");
            Do("tap Controller/_panel/_NoButton");
            Assert.False(Shows("Controller/_panel#2"));
            Do("tap Controller/_TapArea");
            Assert.Equal("Theo counted the steps up to the lamp room, as he did every evening.", Label("Controller/_TextLabel"));

            Do("tap Controller/_panel/FinishButton");
            Do("tap Controller/_panel/_YesButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
            Assert.Equal(ends, Requests("/api/story_end_api.php"));
        }

        // After the end: a reader who bought the story is offered its next chapter beside other stories (one shows its
        // detail); Read plays the chapter story_end_api named, whose end clears a challenge and asks for a rating,
        // and the reader is back at Home.
        [Fact]
        public void AReaderWhoBoughtTheStoryIsLedToTheNextChapterAndBackHome()
        {
            ToHomePastThePrologue();
            Assert.True(Until(() => Shows(Popular + "02")));
            Do("tap " + Popular + "02");
            Assert.True(Until(() => Label(Detail + "InformationPanel/StoryLabel") == "The Lighthouse Keeper"));
            Do("tap " + Detail + "InformationPanel/Button2");
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            Do("tap GstoryExchangePopup(Clone)/PointButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/ExchangeContainer/ExchangeButton")));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/MessageContainer/CloseButton")));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Do("tap " + Detail + "StoryTab/StoryGrid/01");
            GiveName();
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Label("Controller/_TextLabel") != null && Label("Controller/_TextLabel") != ""));
            for (int i = 0; i < 5; i++)
            {
                Do("tap Controller/_TapArea");
            }

            const string Offer = "GstoryReccomendPopup/";
            Assert.True(Until(() => EngineHost.ActiveScene == "ClearPopupScene" && Label(Offer + "NextGstoryPanel/TitleLabel") == "The Lighthouse Keeper"));
            Assert.Equal("Orchard at Dusk", Label(Offer + "ReccomendPanel/Table/202/StoryLabel"));
            Do("tap " + Offer + "ReccomendPanel/Table/202");
            Assert.True(Until(() => Label("ReccomendDetailPopup(Clone)/ReccomendDetailPanel/MessageLabel") == "The orchard's secret continues"));
            Do("tap ReccomendDetailPopup(Clone)/CloseButton");
            Do("tap " + Offer + "NextGstoryPanel/ReadButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Label("Controller/_TextLabel") == "The visitor was soaked through and holding a key with a lighthouse engraved on it."));
            Assert.Equal("10202", LastParam("/api/get_script_api.php", "scenario_id"));

            int points = CurrentUser().Points;
            Do("tap Controller/_TapArea");
            Do("tap Controller/_TapArea");
            Do("tap Controller/_TapArea");
            Assert.True(Until(() => Label("ChallengeClearPopup(Clone)/message/GetItemLabel") == "You got 5 pt!"));
            Assert.Equal("Read on", Label("ChallengeClearPopup(Clone)/header/Label"));
            Assert.Equal(points + 10, CurrentUser().Points);   // and "Read one chapter"'s 5 pt, told next
            Do("tap ChallengeClearPopup(Clone)/closeZone");
            Assert.Equal("Read one chapter", Label("ChallengeClearPopup(Clone)/header/Label"));
            Do("tap ChallengeClearPopup(Clone)/closeZone");

            // The story's last chapter asks for a rating; four stars are sent, and the reader is back at Home.
            Assert.True(Until(() => Label("ReviewPopup/ReviewPanel/TitleLabel") == "The Lighthouse Keeper"));
            Do("tap ReviewPopup/ReviewPanel/Star4");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label(Detail + "InformationPanel/StoryLabel") == "The Lighthouse Keeper"));
            Assert.Equal("4", LastParam("/api/story_rating_regist_api.php", "rating_number"));
            Assert.Equal("102", LastParam("/api/story_rating_regist_api.php", "m_gstory_id"));
        }

        // Normal mode: a choice first goes to story_choice_answer_api, which takes the hearts its script prices it at;
        // without enough hearts the selector stays, and a free choice goes through to its sheet for nothing.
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
            user.FreeHeart = 2;
            user.ChargeHeart = 0;
            Do("tap Controller/_ChoiceRoot/Choice0");
            Assert.True(Until(() => Requests("/api/story_choice_answer_api.php") > 0 && Shows("Controller/_ChoiceRoot/Choice0")));
            Assert.Equal("1", LastParam("/api/story_choice_answer_api.php", "choice_answer"));
            Assert.Equal(2, user.Hearts);

            Do("tap Controller/_ChoiceRoot/Choice1");
            Assert.True(Until(() => Label("Controller/_TextLabel") == "\"Then I'll look until I find one.\""));
            Assert.Equal(2, user.Hearts);
            Assert.Equal("1", LastParam("/api/story_choice_answer_api.php", "sheet_id"));

            Do("tap Controller/_TapArea");
            Assert.True(Until(() => Shows("Controller/_UrgeNext")));
            Assert.Equal("{\"1\":2}", LastParam("/api/story_end_api.php", "choice_answer"));
        }

        // Comic mode: each text of the script is one page (from the DLC), laid out in order.
        [Fact]
        public void ComicStoryLaysOutItsPages()
        {
            int downloads = Requests("/download_api.php");
            StartChapter(Popular + "03", "Gears in Bloom");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneComicMode" && PlayerCommands.Resolve("Controller/_ChildRoot") != null
                && PlayerCommands.Resolve("Controller/_ChildRoot").transform.childCount == 3));
            Assert.Equal("20101", LastParam("/api/story_start_api.php", "scenario_id"));
            Assert.True(Shows("Controller/_ChildRoot/ComicPage(Clone)/_Page"));
            Assert.True(Requests("/download_api.php") > downloads);

            // The first comic shows its guide; a tap on a page hides it and the header, a second brings the header back.
            Assert.True(Shows("Controller/_Guide"));
            Do("tap Controller/_ChildRoot/ComicPage(Clone)/_Page");
            Assert.False(Shows("Controller/_Guide"));
            Assert.False(Shows("Controller/_Header"));
            Do("tap Controller/_ChildRoot/ComicPage(Clone)/_Page");
            Assert.True(Shows("Controller/_Header"));
            // The pages still take taps after a drag (they are no popup over the scene).
            Do("scroll Controller/_ChildRoot/ComicPage(Clone) 0 300");
            Tap("Controller/_ChildRoot/ComicPage(Clone)/_Page");
        }

        // Comic mode's end: a drag past the last page (not one short of it) asks to finish; No stays and asks again
        // at the next drag past it; Yes sends story_end_api and goes back to Home, where the comic (story type 6) was started.
        [Fact]
        public void ComicDraggedPastItsLastPageAsksThenEnds()
        {
            const string Last = "Controller/_ChildRoot/ComicPage(Clone)#3";
            const string Ask = "MessageSmallPopup(Clone)/";
            StartChapter(Popular + "03", "Gears in Bloom");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneComicMode" && Shows(Last)));
            int ends = Requests("/api/story_end_api.php");
            Do("scroll " + Last + " 0 2000");
            Assert.False(Shows(Ask + "Label"));
            Do("scroll " + Last + " 0 1000");
            Assert.Equal("[0e1438]" + Message.ComicStoryPopup, Label(Ask + "Label"));
            Do("tap " + Ask + "Buttons/RightButton");
            Assert.False(Shows(Ask + "Label"));
            Do("scroll " + Last + " 0 600");
            Assert.True(Shows(Ask + "Label"));
            Assert.Equal(ends, Requests("/api/story_end_api.php"));

            Do("tap " + Ask + "Buttons/LeftButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label(Detail + "InformationPanel/StoryLabel") == "Gears in Bloom"));
            Assert.Equal(ends + 1, Requests("/api/story_end_api.php"));
            Assert.Equal("20101", LastParam("/api/story_end_api.php", "scenario_id"));
            Assert.True(Shows(Detail + "StoryTab/StoryGrid/02/ContinueTexture"));   // its next chapter is Gears' own second
        }

        // The second chapter's pages (4-6) come from the DLC as the first's do, so its last page is reached and
        // the chapter ends. The chapter is unlocked for its points (an ad chapter would open in novel mode).
        [Fact]
        public void ComicChapterTwoReachesItsEnd()
        {
            const string Last = "Controller/_ChildRoot/ComicPage(Clone)#3";
            ToHome();
            Assert.True(Until(() => Shows(Popular + "03")));
            Do("tap " + Popular + "03");
            Assert.True(Until(() => Label(Detail + "StoryTab/StoryGrid/02/Label") == "Pages 4-6\n(20 pt)"));
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/ExchangeContainer/ExchangeButton")));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/MessageContainer/CloseButton")));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Assert.True(Until(() => Label(Detail + "StoryTab/StoryGrid/02/Label") == "Pages 4-6\n(Unlocked)"));
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            GiveName();
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneComicMode" && Shows(Last)));
            Assert.Equal("20102", LastParam("/api/story_start_api.php", "scenario_id"));
            int ends = Requests("/api/story_end_api.php");
            Do("scroll " + Last + " 0 2000");
            Do("scroll " + Last + " 0 1000");
            Assert.Equal("[0e1438]" + Message.ComicStoryPopup, Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            Assert.True(Until(() => Requests("/api/story_end_api.php") == ends + 1));
            Assert.Equal("20102", LastParam("/api/story_end_api.php", "scenario_id"));
        }

        const string Clear = "StoryClearPopup(Clone)/";
        const string Sale = Clear + "GStoryPopup/followExchange/";

        // A reader without the story ends its free first chapter: the clear scene offers the story for sale, and no
        // locked chapter to read.
        static void EndTheFreePart(string banner, string story, params string[] taps)
        {
            StartChapter(banner, story);
            Assert.True(Until(() => EngineHost.ActiveScene.StartsWith("PlayScene") && Label("Controller/_TextLabel") != null && Label("Controller/_TextLabel") != ""));
            foreach (string tap in taps)
            {
                Do("tap " + tap);
                Do("wait 1");
            }
            Assert.True(Until(() => Shows(Sale + "StoryObject/TitleLabel")));
            Assert.False(Shows(Clear + "NextStoryFreePopup"));
        }

        // After the free part (story_end_api's gstory_popup_flag: the next chapter is locked for this reader) the
        // story is offered for sale; its chapter alone is not sold, and the story bought with points reads on.
        [Fact]
        public void AtTheEndOfTheFreePartTheStoryIsOfferedAndBoughtReadsOn()
        {
            EndTheFreePart(Popular + "02", "The Lighthouse Keeper", "Controller/_TapArea", "Controller/_TapArea", "Controller/_TapArea", "Controller/_TapArea", "Controller/_TapArea");
            Assert.True(Until(() => Label(Sale + "StoryObject/TitleLabel") == "The Lighthouse Keeper"));
            Assert.StartsWith("Chapter 2: The visitor", Label(Sale + "StoryObject/MessageLabel"));
            Assert.Equal("1022", LastParam("/api/story_end_next_detail_api.php", "next_chapter_id"));
            Assert.Equal("All chapters: 30 pt", Label(Sale + "ButtonObject/StoryPurchaseButton/Label"));
            Assert.Equal("Chapter 2: not sold separately", Label(Sale + "ButtonObject/ChapterPurchaseButton/Label"));
            Assert.Contains("collider is off", Do("tap " + Sale + "ButtonObject/ChapterPurchaseButton"));

            Do("tap " + Sale + "ButtonObject/StoryPurchaseButton");
            Do("tap GstoryExchangePopup(Clone)/PointButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/ExchangeContainer/ExchangeButton")));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/MessageContainer/CloseButton")));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Label("Controller/_TextLabel") == "The visitor was soaked through and holding a key with a lighthouse engraved on it."));
            Assert.Contains(102, CurrentUser().PurchasedGstories);
            Assert.Equal(25, CurrentUser().Points);
        }

        // After a chapter whose next one is open (a reading ticket) the next-episode offer, closed, leads to free
        // stories; one read from its detail is asked for by its story id alone and plays from its start, not the chapter
        // read before.
        [Fact]
        public void AFreeStoryOfferedAfterTheNextEpisodePlaysThatStory()
        {
            const string Free = Clear + "FreeGstoryRecommendPopup/Table/201";
            ToHome();
            CurrentUser().GiveUnlimitedTicket(1, "Day Pass", 24);
            OpenChapter(Popular + "02", "The Lighthouse Keeper");
            GiveName();
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && !string.IsNullOrEmpty(Label("Controller/_TextLabel"))));
            for (int i = 0; i < 5; i++)
            {
                Do("tap Controller/_TapArea");
            }
            Assert.True(Until(() => Shows(Clear + "NextStoryFreePopup/CloseButton")));
            Do("tap " + Clear + "NextStoryFreePopup/CloseButton");
            Assert.True(Until(() => Label(Free + "/StoryLabel") == "Gears in Bloom"));
            Do("tap " + Free);
            Assert.True(Until(() => Label("ReccomendDetailPopup(Clone)/ReccomendDetailPanel/TitleLabel") == "Gears in Bloom"));
            Do("tap ReccomendDetailPopup(Clone)/ReccomendDetailPanel/ReadButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneComicMode" && Shows("Controller/_ChildRoot/ComicPage(Clone)#3")));   // a comic, as its detail starts it
            Assert.Equal("0 201", LastParam("/api/get_script_api.php", "scenario_id") + " " + LastParam("/api/get_script_api.php", "gstory_id"));
        }

        // The offer of a story with coupons asks to use one; the clear scene's own coupon list wants a
        // choice first, and the half-price coupon unlocks the story for half its price before the sale and its next chapter plays.
        [Fact]
        public void TheOfferAfterTheFreePartTakesACouponFromItsList()
        {
            const string List = "CouponNextStoryListPopup(Clone)/";
            EndTheFreePart(Popular + "04", "Orchard at Dusk", "Controller/_TapArea", "Controller/_TapArea", "Controller/_ChoiceRoot/Choice0", "Controller/_TapArea", "Controller/_TapArea");
            Assert.True(Until(() => Label(Sale + "StoryObject/TitleLabel") == "Orchard at Dusk"));
            Do("tap " + Sale + "ButtonObject/StoryPurchaseButton");
            Do("tap GstoryExchangeCouponPopup(Clone)/ExchangeButton");
            Assert.Equal("Half-price story coupon", Label(List + "couponPanel/Grid/0000/Name"));
            Assert.Equal("Beginner reading ticket", Label(List + "couponPanel/Grid/0001/Name"));
            // Each row gets its own coupon's image.
            Assert.True(Until(() => new[] { "0000", "0001" }.All(row => PlayerCommands.Resolve(List + "couponPanel/Grid/" + row + "/Texture").GetComponent<UITexture>().mainTexture != null)));

            Do("tap " + List + "SelectButton");
            Assert.Equal("[0e1438]Choose a coupon first.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");

            Do("tap " + List + "couponPanel/Grid/0000/TapField");
            Do("tap " + List + "SelectButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "30 pt"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/MessageContainer/CloseButton")));
            Assert.Equal("901", LastParam("/api/post_exchange_item_api.php", "coupon_m_get_item_id"));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlayScene" && LastParam("/api/get_script_api.php", "scenario_id") == "20202"));
        }

        // story_end_api's recommend_count (3): the client counts the clears, and from the third on, after a chapter
        // with nothing to follow, shows stories related to the one read; the second clear shows none.
        [Fact]
        public void FromTheThirdClearALastChapterShowsRelatedStories()
        {
            ToHomePastThePrologue();
            CurrentUser().PurchasedGstories.Add(102);
            Assert.True(Until(() => Shows(Popular + "02")));
            Do("tap " + Popular + "02");
            Assert.True(Until(() => Label(Detail + "InformationPanel/StoryLabel") == "The Lighthouse Keeper"));
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            GiveName();
            for (int clear = 1; clear <= 3; clear++)
            {
                if (clear > 1)
                {
                    Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Shows(Detail + "StoryTab/StoryGrid/02")));
                    CloseHomePopups();
                    Do("tap " + Detail + "StoryTab/StoryGrid/02");
                }
                Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Label("Controller/_TextLabel") == "The visitor was soaked through and holding a key with a lighthouse engraved on it."));
                Do("tap Controller/_TapArea");
                Do("tap Controller/_TapArea");
                Do("tap Controller/_TapArea");
                if (clear <= 2)   // "Read on", then "Read one chapter" (the user's first chapter finished counts as the prologue)
                {
                    Assert.True(Until(() => Shows("ChallengeClearPopup(Clone)/closeZone")));
                    Do("tap ChallengeClearPopup(Clone)/closeZone");
                }
                Assert.True(Until(() => Shows("ReviewPopup/ReviewPanel/Star4")));
                Do("tap ReviewPopup/ReviewPanel/Star4");
            }
            Assert.True(Until(() => Label(Clear + "ReccomendPopup/ReccomendPanel/Table/202/StoryLabel") == "Orchard at Dusk"));
            Assert.Equal("The Lighthouse Keeper", Label(Clear + "ReccomendPopup/ReccomendPanel/Table/102/StoryLabel"));
            Assert.Equal("1", LastParam("/api/get_recommend_api.php", "title_id"));
            Do("tap " + Clear + "ReccomendPopup/ReccomendPanel/Table/202");
            Assert.True(Until(() => Label("ReccomendDetailPopup(Clone)/ReccomendDetailPanel/MessageLabel") == "The orchard's secret continues"));
            Do("tap ReccomendDetailPopup(Clone)/CloseButton");
            Do("tap " + Clear + "ClosePanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
        }
    }
}
