/*
 * Walks a new install through the first-run tutorial: the intro pages, the choice of a starting
 * title, the title quiz, the prologue list shown when server function flag 15 is on, and the
 * footer coach marks on the next start. FirstHome sets the flag, reaches Home and stores the
 * install's uid in a static field. Sent then filters the server's received requests by that uid,
 * so FirstHome must run before Sent, and each test reads only its own install's requests. Restart
 * relaunches on kept data and closes the same popups FirstHome does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // The first-run tutorial.
    public class TutorialTests
    {
        /// <summary>
        /// Path prefixes that the tests join with child names. The intro's pages are numbered 0 to
        /// 2 under its banner grid.
        /// </summary>
        const string Intro = "PopupPanel/TutorialIntroPanel(Clone)/mBannerGrid/";
        const string Select = "PopupPanel/SelectStoryTutorialPanel(Clone)/";
        const string Quiz = "PopupPanel/TitleRecommendPopup(Clone)/";
        const string CoachMarks = "HeaderFooterPanel/TutorialPanel/";

        /// <summary>
        /// Set by FirstHome and read by Sent. Being static, it holds the uid of the latest first
        /// run in this class.
        /// </summary>
        static string uid;

        // A new install at Home: the intro opens (a time sale the stand-in pops up over it is closed first).
        // The server's beginner renewal (m_function_l 15) is on or off for it: it picks the title choice shown.
        static void FirstHome(bool renewal = false)
        {
            // The flag is written and removed under the dictionary's lock. The finally removes it
            // even when ToHome fails, so the flag is never left set for later runs.
            lock (Server.FunctionFlags)
            {
                Server.FunctionFlags[15] = renewal ? 1 : 0;
            }
            try
            {
                ToHome(firstRun: true);
            }
            finally
            {
                lock (Server.FunctionFlags)
                {
                    Server.FunctionFlags.Remove(15);
                }
            }
            lock (Server.Received)
            {
                // The last received request carrying dlap_uid belongs to the install ToHome just
                // started.
                uid = Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid");
            }
            Assert.True(Until(() => Shows(Intro + "2/ButtonTitle")));
            // After two seconds, each popup that may cover the intro is closed only if it is
            // showing, since either may be absent.
            EngineHost.RunSeconds(2f);
            if (Shows("PopupPanel/StoryTimeSalePopup(Clone)"))
            {
                Do("tap StoryTimeSalePopup(Clone)/CloseButton");
            }
            if (Shows("PopupPanel/MyRoomStatusMessagePopup(Clone)"))
            {
                Do("tap MyRoomStatusMessagePopup(Clone)/CloseButton");
            }
        }

        // What this install sent on PATH.
        static List<ReceivedRequest> Sent(string path)
        {
            lock (Server.Received)
            {
                // The requests are filtered to this install's uid and copied to a list while the
                // lock is held. Callers can then count and index the result after the lock is
                // released.
                return Server.ReceivedOn(path).Where(r => r.Param("dlap_uid") == uid).ToList();
            }
        }

        // The game started again, to Home (its time sale and My Room's trial notice closed).
        static void Restart()
        {
            Start(keepData: true);
            // Unlike FirstHome, this taps the TopScene background itself. It then waits for the
            // header's point label before treating Home as ready.
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            EngineHost.RunSeconds(2f);
            if (Shows("PopupPanel/StoryTimeSalePopup(Clone)"))
            {
                Do("tap StoryTimeSalePopup(Clone)/CloseButton");
            }
            if (Shows("PopupPanel/MyRoomStatusMessagePopup(Clone)"))
            {
                Do("tap MyRoomStatusMessagePopup(Clone)/CloseButton");
            }
        }

        [Fact]
        public void FirstStartWalksTheIntroToAPrologueAndTheNextStartShowsTheCoachMarksInstead()
        {
            FirstHome();
            // Home under the intro takes no tap.
            Assert.Contains("TutorialIntroPanel(Clone) is open over it", Do("tap HeaderFooterPanel/footer/MypageButton"));
            Do("tap " + Intro + "0/LabelNext");
            Do("tap " + Intro + "1/LabelNext");
            Do("tap " + Intro + "2/ButtonTitle");

            // The title choice lists the server's tutorial titles, each with its caption.
            Assert.True(Until(() => Label(Select + "scrollPanel/Grid/002/CaptionLabel") != null));
            Assert.False(Shows("PopupPanel/TutorialIntroPanel(Clone)"));
            Assert.Equal("[ffffff]Start with a winter night at the lighthouse with Theo.", Label(Select + "scrollPanel/Grid/001/CaptionLabel"));
            Assert.Equal("[fefae0]Or wind every tree in one night with Juniper and Silas.", Label(Select + "scrollPanel/Grid/002/CaptionLabel"));

            // Title 1's prologue marks the first-run step and starts its prologue story.
            Do("tap " + Select + "scrollPanel/Grid/001/ProloguePanel/Button");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel" && Sent("/api/get_script_api.php").Count > 0));
            // Title 1's prologue is story 102 and opens in StorySceneNovel. The quiz test's title
            // starts 203 in StoryScene instead.
            Assert.Equal("102", Sent("/api/get_script_api.php").Last().Param("gstory_id"));
            // tutorial_id 1 with display_flag 1 is what lets the later Restart skip the intro. The
            // close-without-story test shows that without it the intro comes back.
            Assert.Contains(Sent("/api/tutorial_regist_api.php"), r => r.Param("tutorial_id") == "1" && r.Param("display_flag") == "1");

            // The next start skips the intro; the footer's coach marks come one by one, each marked as seen.
            Restart();
            Assert.False(Shows("PopupPanel/TutorialIntroPanel(Clone)"));
            Assert.Equal(Message.TutorialMessage14, Label(CoachMarks + "MessageLabel4/Label"));
            // Each coach mark is closed through its own mask: mask2, then maskBeginnerItem, then
            // mask. The panel hides after the third.
            Do("tap HeaderFooterPanel/mask2");
            Assert.True(Until(() => Label(CoachMarks + "BeginnerItemMessageLabel/Label") == Message.TutorialMessage26));
            Assert.False(Shows(CoachMarks + "MessageLabel4"));
            // The first mark's tap hides its mask and turns the background's button back on for the next marks.
            Assert.False(Shows("HeaderFooterPanel/mask2"));
            Assert.DoesNotContain("greyed out", Do("tap " + CoachMarks + "Background"));
            Do("tap HeaderFooterPanel/maskBeginnerItem");
            Assert.True(Until(() => Label(CoachMarks + "MessageLabel5/Label") == Message.TutorialMessage25));
            Do("tap HeaderFooterPanel/mask");
            Assert.True(Until(() => !Shows("HeaderFooterPanel/TutorialPanel")));
            // Once the marks are done, tutorial ids 3 and 23 have both been sent.
            Assert.Contains(Sent("/api/tutorial_regist_api.php"), r => r.Param("tutorial_id") == "3");
            Assert.Contains(Sent("/api/tutorial_regist_api.php"), r => r.Param("tutorial_id") == "23");
        }

        [Fact]
        public void TheQuizFollowsItsQuestionsToATitleWhosePrologueStarts()
        {
            FirstHome();
            // Skipping from page 0 goes straight to the title choice.
            Do("tap " + Intro + "0/LabelSkip");
            Assert.True(Until(() => Shows(Select + "scrollPanel/Grid/002")));
            Do("tap SelectStoryTutorialPanel(Clone) OnTitleRecommendButton");
            Assert.True(Until(() => Label(Quiz + "DispryLabel") == "What kind of evening are you in the mood for?" && Shows(Quiz + "ContentGrid/1")));

            // An answer with a next question asks it; an answer with a title shows that title's result.
            Do("tap " + Quiz + "ContentGrid/1");
            Assert.True(Until(() => Label(Quiz + "DispryLabel") == "Do you like to read in words or in pictures?" && Shows(Quiz + "ContentGrid/1")));
            // After answer 1 to the first question, the next question is fetched with question id
            // 2.
            Assert.Equal("2", Sent("/api/get_title_recommend_api.php").Last().Param("m_title_recommend_question_id"));
            Do("tap " + Quiz + "ContentGrid/1");
            Assert.True(Until(() => Shows(Quiz + "ResultDisplay")));
            Assert.Equal("[fefae0]A mystery among ticking trees", Label(Quiz + "tutorialPanelBase/CaptionLabel"));

            Do("tap " + Quiz + "tutorialPanelBase/ProloguePanel/Button");
            Assert.True(Until(() => EngineHost.ActiveScene == "StoryScene" && Sent("/api/get_script_api.php").Count > 0));
            Assert.Equal("203", Sent("/api/get_script_api.php").Last().Param("gstory_id"));
        }

        [Fact]
        public void ClosingTheTitleChoiceWithoutAStoryBringsTheTutorialBackNextStart()
        {
            FirstHome();
            Do("tap " + Intro + "0/LabelSkip");
            Assert.True(Until(() => Shows(Select + "buttonTitleChoice")));
            // buttonTitleChoice closes the choice with no prologue started, so no tutorial_id 1 is
            // sent.
            Do("tap " + Select + "buttonTitleChoice");
            Assert.True(Until(() => !Shows("PopupPanel/SelectStoryTutorialPanel(Clone)")));
            Assert.Equal("HomeScene", EngineHost.ActiveScene);
            Assert.DoesNotContain(Sent("/api/tutorial_regist_api.php"), r => r.Param("tutorial_id") == "1");

            Restart();
            Assert.True(Until(() => Shows(Intro + "2/ButtonTitle")));
            Assert.False(Shows(CoachMarks + "MessageLabel4"));
        }

        [Fact]
        public void WithTheBeginnerRenewalTheProloguesAreListedAndConfirmedBeforeOneStarts()
        {
            const string List = "PopupPanel/SelectPrologueTutorialPanel(Clone)/";
            FirstHome(renewal: true);
            Do("tap " + Intro + "0/LabelSkip");
            // With flag 15 on, skipping the intro opens SelectPrologueTutorialPanel instead of the
            // title choice. Its captions come without the bracketed prefix the title choice puts
            // on them.
            Assert.True(Until(() => Label(List + "grid/1/Grid/2/Caption") != null));
            Assert.Equal("Start with a winter night at the lighthouse with Theo.", Label(List + "grid/1/Grid/1/Caption"));
            Assert.Equal("Or wind every tree in one night with Juniper and Silas.", Label(List + "grid/1/Grid/2/Caption"));

            // Back on the confirmation changes nothing; OK on the other title marks the step and starts its prologue.
            Do("tap " + List + "grid/1/Grid/1/Button");
            Assert.True(Until(() => Shows(List + "confirmPopupTemp/ConfirmPopup")));
            Assert.Equal("Lanterns over Harbor Street", Label(List + "confirmPopupTemp/ConfirmPopup/titleLabel"));
            // Back hides the confirmation, and nothing is registered.
            Do("tap " + List + "confirmPopupTemp/ConfirmPopup/backButton");
            Assert.False(Shows(List + "confirmPopupTemp"));
            Assert.Empty(Sent("/api/tutorial_regist_api.php"));
            Do("tap " + List + "grid/1/Grid/2/Button");
            Assert.True(Until(() => Shows(List + "confirmPopupTemp/ConfirmPopup")));
            Assert.Equal("The Clockwork Orchard", Label(List + "confirmPopupTemp/ConfirmPopup/titleLabel"));
            Do("tap " + List + "confirmPopupTemp/ConfirmPopup/okButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "StoryScene" && Sent("/api/get_script_api.php").Count > 0));
            // Three more seconds give a second start time to appear. Assert.Single then fails on
            // any extra script or regist request.
            EngineHost.RunSeconds(3f);
            // Only the confirmed prologue starts, once (the first choice's OK does not stay wired).
            Assert.Equal("203", Assert.Single(Sent("/api/get_script_api.php")).Param("gstory_id"));
            ReceivedRequest regist = Assert.Single(Sent("/api/tutorial_regist_api.php"));
            // tutorial_id and display_flag are joined with a space so one assertion checks both
            // values are 1.
            Assert.Equal("1 1", regist.Param("tutorial_id") + " " + regist.Param("display_flag"));
        }
    }
}
