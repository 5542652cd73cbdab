/*
 * Covers My Page: its web-view pages, news notices, the support id copy, cache clearing, feature
 * flags from master data, the language choice, the profile (review user page editor and the plain
 * name form), push settings, and story reviews. ToMyPage goes Home, then to MyPageScene.
 * ToMyPageWithFeature sets a server feature flag only while navigating. Me finds this install's
 * server user. PageOf returns the path a button opened in the web view. OpenHarborLightsReviews
 * and Row reach and locate reviews. Tests change the server user through Me, then check labels,
 * files and last-request parameters.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // My Page, profile, push settings and reviews.
    public class MyPageTests
    {
        /// <summary>
        /// Path prefixes. Popup is the small message popup under PopupPanel; its label text starts
        /// with a bracketed tag, which every expected message includes.
        /// </summary>
        const string Popup = "PopupPanel/MessageSmallPopup(Clone)";
        const string Edit = "ProfileEditPopup(Clone)/";
        const string Check = "StoryReviewCheckPopup(Clone)/";
        const string Push = "NotificationSettingPopup(Clone)/";
        /// <summary>
        /// Review rows are named by three-digit position, and a Z_ReviewEdit row holds the write
        /// button.
        /// </summary>
        const string Reviews = "StoryReviewPanel/ScrollPanel/ReviewTable/";

        static void ToMyPage()
        {
            ToHome();
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            // Two seconds of frames run after the scene switch before the caller taps.
            EngineHost.RunSeconds(2f);
        }

        // A new install taken to My Page with the master data's feature FUNCTION_L_ID set to FLAG.
        static void ToMyPageWithFeature(int functionLId, int flag)
        {
            // The flag is written under the FunctionFlags lock only for the navigation and removed
            // in finally, even when navigation throws, so the next install gets the default master
            // data. The client keeps what it fetched during ToMyPage, as the skin test shows.
            lock (Server.FunctionFlags)
            {
                Server.FunctionFlags[functionLId] = flag;
            }
            try
            {
                ToMyPage();
            }
            finally
            {
                lock (Server.FunctionFlags)
                {
                    Server.FunctionFlags.Remove(functionLId);
                }
            }
        }

        static UserState Me()
        {
            // The user is found from the latest received request carrying dlap_uid, read under the
            // Received lock. Last throws when no request has one, so Me needs the install to have
            // called the server already.
            lock (Server.Received)
            {
                return Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid"));
            }
        }

        // The page the web view shows after tapping the button.
        static string PageOf(string tap)
        {
            Do("tap " + tap);
            // The URL is read from session data before the close tap, then half a second of frames
            // runs. Only the path is returned, so query strings don't affect the comparisons.
            string url = SessionData.Get<string>(SessionDataKey.WEBVIEW_URL);
            Do("tap PopupPanel/WebViewPopup(Clone)/CloseButton");
            EngineHost.RunSeconds(0.5f);
            return new System.Uri(url).AbsolutePath;
        }

        [Fact]
        public void MyPageOpensItsPagesCopiesTheSupportIdAndClearsTheCache()
        {
            ToMyPage();
            // No news is waiting: the page opens and the server is told nothing.
            int news = Requests("/api/post_notification_api.php");
            Assert.Equal("/webview/news_topics.php", PageOf("SideGrid/NewsTopics"));
            Assert.Equal(news, Requests("/api/post_notification_api.php"));
            // The stand-in's master data has the skin feature off: its button is hidden.
            Assert.False(Shows("SideGrid/Skin"));
            Assert.Equal("/webview/enquete.php", PageOf("SideGrid/Enquete"));
            Assert.Equal("/webview/schedule_list.php", PageOf("SideGrid/Schedule"));
            Assert.Equal("/webview/question_topics.php", PageOf("MiddleButton/Help"));
            Assert.Equal("/webview/howtoplay.php", PageOf("HeightGrid/HowToPlay"));

            // A news notice arrives: Home notes it, and My Page opens the news by itself and tells the server.
            Me().NewsPopups.Add(5);
            // Home is visited with notice 5 waiting, and its popups are closed before My Page is
            // opened again.
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            CloseHomePopups();
            Do("tap HeaderFooterPanel/footer/MypageButton");
            // The post carries "[5]", a bracketed list of the waiting ids. The web view is left on
            // the news page, and the server's list is empty afterwards.
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene" && Requests("/api/post_notification_api.php") == news + 1));
            Assert.Equal("[5]", LastParam("/api/post_notification_api.php", "m_notification_popup_id"));
            Assert.EndsWith("/webview/news_topics.php", new System.Uri(SessionData.Get<string>(SessionDataKey.WEBVIEW_URL)).AbsolutePath);
            Assert.Empty(Me().NewsPopups);
            Do("tap PopupPanel/WebViewPopup(Clone)/CloseButton");
            EngineHost.RunSeconds(1f);

            Do("tap HeightGrid/SupportId/Button");
            // The popup confirms the copy, and the clipboard holds exactly the id shown on the
            // page.
            Assert.Equal("[0e1438]Your support ID was copied.", Label(Popup + "/Label"));
            Assert.Equal(Label("HeightGrid/SupportId/Id"), UniClipboard.Text);
            Do("tap " + Popup + "/Buttons/CenterButton");
            // The inquiry asks first, as it leaves for the browser.
            Do("tap MiddleButton/Inquiry");
            Assert.Equal("[0e1438]This opens your web browser. Continue?", Label(Popup + "/Label"));
            // RightButton declines, so nothing is opened in the browser.
            Do("tap " + Popup + "/Buttons/RightButton");

            // A downloaded file stays when the clearing is declined, and goes when it is confirmed.
            string cached = Path.Combine(Application.temporaryCachePath, "Weekly", "story_101.png");
            // A file placed under temporaryCachePath/Weekly: RightButton (No) keeps it, and
            // LeftButton (Yes) deletes it and the popup confirms.
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            File.WriteAllText(cached, "");
            Do("tap MiddleButton/CacheClear");
            Do("tap " + Popup + "/Buttons/RightButton");
            Assert.True(File.Exists(cached));
            Do("tap MiddleButton/CacheClear");
            Do("tap " + Popup + "/Buttons/LeftButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]The cache was cleared."));
            Assert.False(File.Exists(cached));
        }

        [Fact]
        public void WithTheSkinFeatureOnItsButtonLeadsToTheSkinScene()
        {
            // Function 2 set to 1 during the navigation shows the skin button, which is hidden
            // under the default master data.
            ToMyPageWithFeature(2, 1);
            Do("tap SideGrid/Skin");
            Assert.True(Until(() => EngineHost.ActiveScene == "SkinScene"));
        }

        [Fact]
        public void PickingEnglishAsksForTranslationsAndTheCurrentLanguageAsksNothing()
        {
            ToMyPage();
            int translations = Requests("/api/get_translation_api.php");
            Do("tap SideGrid/Language");
            // The popup marks Japanese as current, and tapping it closes the popup without a
            // translation request.
            Assert.True(Shows("LanguagePopup(Clone)/languageGrid/ja/Check"));
            Assert.Equal("English", Label("LanguagePopup(Clone)/languageGrid/en/Label"));
            Assert.False(Shows("LanguagePopup(Clone)/languageGrid/en/Check"));
            Do("tap LanguagePopup(Clone)/languageGrid/ja");
            EngineHost.RunSeconds(1f);
            Assert.False(Shows("LanguagePopup(Clone)"));
            Assert.Equal(translations, Requests("/api/get_translation_api.php"));

            Do("tap SideGrid/Language");
            Do("tap LanguagePopup(Clone)/languageGrid/en");
            Assert.True(Until(() => Requests("/api/get_translation_api.php") == translations + 1));
            // Picking English sends one translation request with language_code 2.
            Assert.Equal("2", LastParam("/api/get_translation_api.php", "language_code"));

            // A story's detail now shows its caption in English.
            Do("tap HeaderFooterPanel/footer/HomeButton");
            // The wait also needs the first banner, which is tapped once Home's popups are closed.
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Shows("Announce/BannerGrid/0")));
            CloseHomePopups();
            Do("tap Announce/BannerGrid/0");
            const string caption = "StoryDetailPopup(Clone)/scrollPanel/InformationPanel/CaptionLabel";
            Assert.True(Until(() => Label(caption) != null && Label(caption).EndsWith("keep watch.")));
            // The full caption keeps its leading bracketed tag; the wait above checks only its
            // end.
            Assert.Equal("[ffffff]The lanterns of the night market all went dark at once, and Mina needs someone to keep watch.", Label(caption));
        }

        [Fact]
        public void TheProfileIsEditedWithAnIconFromTheListAndAnEmptyNicknameIsRefused()
        {
            ToMyPage();
            Do("tap SideGrid/Profile");
            // A profile with no reviews shows "Ratings: 0" on the user page.
            Assert.True(Until(() => Label("StoryReviewUserPagePopup(Clone)/reviewCountLabel") == "Ratings: 0"));
            Do("tap StoryReviewUserPagePopup(Clone)/editButton");
            // The first edit shows the profile rules first.
            Assert.True(Until(() => Shows(Check + "Policy/ScrollPanel/TextLabel")));
            Do("tap " + Check + "Policy/ButtonClose");
            // After the rules close, the icon list is not open; it opens from a tap on the profile
            // image.
            Assert.False(Shows(Edit + "selectImagePopup"));   // the icon list opens from the image

            Do("tap " + Edit + "profilePopup/Image");
            Assert.True(Until(() => Shows(Edit + "selectImagePopup/ScrollPanel/Acquired/Grid/003402")));
            // Icons 003401 and 003402 are already owned and listed on the acquired tab.
            Assert.True(Shows(Edit + "selectImagePopup/ScrollPanel/Acquired/Grid/003401"));
            // An icon not owned is bought with points, and is owned then.
            Do("tap " + Edit + "selectImagePopup/SelectTab/UnAcquiredButton");
            Assert.True(Until(() => Shows(Edit + "selectImagePopup/ScrollPanel/UnAcquired/Grid/003403/Price")));
            // Buying 003403 takes the price tap, the item popup's exchange button and the exchange
            // popup's button in turn. The icon then appears among the owned.
            Do("tap " + Edit + "selectImagePopup/ScrollPanel/UnAcquired/Grid/003403/Price");
            Do("tap IconItemExchangePopup(Clone)/exchangeButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/ExchangeContainer/ExchangeButton")));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/MessageContainer/CloseButton")));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Assert.True(Until(() => Shows(Edit + "selectImagePopup/ScrollPanel/Acquired/Grid/003403")));
            // The "Not owned" row left up (the first commit keeps it) does not sell the icon again: it is already exchanged.
            Do("tap " + Edit + "selectImagePopup/ScrollPanel/UnAcquired/Grid/003403/Price");
            Do("tap IconItemExchangePopup(Clone)/exchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == Message.ExchangeExchanged));
            Assert.False(Shows("ExchangePopup(Clone)/ExchangeContainer/ExchangeButton"));
            Assert.Equal(35, Me().Points);
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            // The list opened again by the purchase builds one grid on a tab's tap, each icon once.
            Do("tap " + Edit + "selectImagePopup/SelectTab/AcquiredButton");
            EngineHost.RunSeconds(1f);
            // "#2" names a second sibling with the same name; no second Grid means the reopened
            // list built a single grid.
            Assert.False(Shows(Edit + "selectImagePopup/ScrollPanel/Acquired/Grid#2"));
            Do("tap " + Edit + "selectImagePopup/ScrollPanel/Acquired/Grid/003403/ImageTexture");
            // 003403 is tapped and then decided with ButtonSelect.
            Do("tap " + Edit + "selectImagePopup/ButtonSelect");
            EngineHost.RunSeconds(1f);
            // An icon tapped in the list closed without deciding is not the one saved.
            Do("tap " + Edit + "profilePopup/Image");
            Assert.True(Until(() => Shows(Edit + "selectImagePopup/ScrollPanel/Acquired/Grid/003401")));
            Do("tap " + Edit + "selectImagePopup/ScrollPanel/Acquired/Grid/003401/ImageTexture");
            // 003401 is tapped, but the list is left with ExitButton, so 003403 stays the choice
            // that is later saved.
            Do("tap " + Edit + "selectImagePopup/ExitButton");

            int checks = Requests("/api/review_check_api.php");
            // The empty nickname is refused on the client: the review_check request count is
            // unchanged.
            Do("tap " + Edit + "profilePopup/buttonOk");
            Assert.Equal("[0e1438]" + Message.NickNameInputError, Label(Popup + "/Label"));
            Do("tap " + Popup + "/Buttons/CenterButton");
            Assert.Equal(checks, Requests("/api/review_check_api.php"));

            Do("type NickNameInput/LabelNickName Robin");
            Do("type IntroductionInput/LabelIntroduction I read at night.");
            Assert.False(Shows(Edit + "profilePopup/NickNameInput/NoLabel"));
            Do("type FirstNameInput/LabelFirstName Hale");
            Do("type LastNameInput/LabelLastName Ada");
            Do("type YearInput/LabelYear 1995");
            Do("type MonthInput/LabelMonth 4");
            Do("type DayInput/LabelDay 31");
            // A date that does not exist is refused while no birthday is set.
            Do("tap " + Edit + "profilePopup/buttonOk");
            // April 31 1995 does not exist, so the birthday error shows. July 23 then passes
            // through to the check popup.
            Assert.Equal("[0e1438]" + Message.BirthDayInputError, Label(Popup + "/Label"));
            Do("tap " + Popup + "/Buttons/CenterButton");
            Do("type MonthInput/LabelMonth 7");
            Do("type DayInput/LabelDay 23");
            Do("tap " + Edit + "profilePopup/buttonOk");
            Assert.True(Until(() => Label(Check + "ProfileCheck/ScrollPanel/ProfileBlock/NickNameLabel") == "Robin"));
            Assert.Equal("Hale Ada", Label(Check + "ProfileCheck/ScrollPanel/ProfileBlock/NameLabel"));
            // The check popup shows the birthday as yyyy/MM/dd, while the request and the server
            // store it as the number 19950723 (yyyyMMdd).
            Assert.Equal("1995/07/23", Label(Check + "ProfileCheck/ScrollPanel/ProfileBlock/BirthdayLabel"));
            Do("tap " + Check + "ProfileCheck/ButtonRegist");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Your submission is complete."));
            // profile_image_id 3 is icon 003403, the one decided, not 003401, which was tapped
            // last.
            Assert.Equal("3", LastParam("/api/profile_edit_api.php", "profile_image_id"));
            Do("tap " + Popup + "/Buttons/CenterButton");

            Assert.True(Until(() => Label("StoryReviewUserPagePopup(Clone)/nicknameLabel") == "Robin"));
            Assert.Equal("I read at night.", Label("StoryReviewUserPagePopup(Clone)/introductionLabel"));
            // After saving, the edit popup is gone and the user page shows the new name and
            // introduction.
            Assert.False(Shows(Edit));
            Assert.Equal(3, Me().ProfileImageId);
            Assert.Equal("19950723", LastParam("/api/profile_edit_api.php", "birthday"));
            Assert.Equal(19950723, Me().Birthday);
        }

        [Fact]
        public void WithReviewsOffTheProfileButtonOpensTheNameFormWhichRefusesASpace()
        {
            // Function 4 set to 0 makes the profile button open the plain name form instead of the
            // review user page.
            ToMyPageWithFeature(4, 0);
            Do("tap SideGrid/Profile");
            Assert.True(Until(() => Shows("ProfilePopup(Clone)/buttonOk")));
            Assert.False(Shows("StoryReviewUserPagePopup(Clone)"));
            int posts = Requests("/api/post_profile_api.php");
            // "Ro bin" contains a space, so the form refuses it with the nickname error and posts
            // nothing.
            Do("type ProfilePopup(Clone)/NickNameInput/LabelNickName Ro bin");
            Do("type ProfilePopup(Clone)/FirstNameInput/LabelFirstName Hale");
            Do("type ProfilePopup(Clone)/LastNameInput/LabelLastName Ada");
            Do("type YearInput/LabelYear 2001");
            Do("type MonthInput/LabelMonth 2");
            Do("type DayInput/LabelDay 14");
            Do("tap ProfilePopup(Clone)/buttonOk");
            Assert.Equal("[0e1438]" + Message.NickNameInputError, Label(Popup + "/Label"));
            Do("tap " + Popup + "/Buttons/CenterButton");
            Assert.Equal(posts, Requests("/api/post_profile_api.php"));

            // A failed post shows the error alone, not the completion; Retry saves and only then tells so.
            Do("type ProfilePopup(Clone)/NickNameInput/LabelNickName Robin");
            // ForceError makes the next post fail with code 1234. The failure popup must stand
            // alone ("#2" absent), and LeftButton retries.
            Server.ForceError("/api/post_profile_api.php", 1234);
            Do("tap ProfilePopup(Clone)/buttonOk");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Something went wrong (code 1234)."));
            Assert.False(Shows(Popup + "#2"));
            Do("tap " + Popup + "/Buttons/LeftButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Your name was saved."));
            // Two posts in all, the failed one and the retry. The saved record then holds the
            // typed name, the family name and 20010214.
            Assert.Equal(posts + 2, Requests("/api/post_profile_api.php"));
            Assert.Equal("Robin", Me().Nickname);
            Assert.Equal("Ada", Me().FirstName);
            Assert.Equal(20010214, Me().Birthday);
        }

        [Fact]
        public void PushSettingsShowTheUsersNoticesAndSwitchThemAndAllOffIsAskedFirst()
        {
            ToMyPage();
            Do("tap SideGrid/NotificationSetting");
            // The user starts with title 2's notices off (masked), title 1's on, and the overall
            // switch on.
            Assert.True(Until(() => Shows(Push + "titlePanel/TitleGrid/2/TitleMask")));
            Assert.False(Shows(Push + "titlePanel/TitleGrid/1/TitleMask"));
            Assert.True(Shows(Push + "wholeNotification/ButtonGroup/ButtonOn"));
            Assert.False(Shows(Push + "settingPanel/ScrollPanel/SettingTable/Mask"));

            Do("tap " + Push + "wholeNotification/ButtonGroup");
            Assert.True(Until(() => Shows(Push + "wholeNotification/ButtonGroup/ButtonOff")));
            // Switching the overall notice off sends ignore_push_flag 1.
            Assert.Equal("1", LastParam("/api/push_regist_api.php", "ignore_push_flag"));
            Do("tap " + Push + "titlePanel/TitleGrid/2/Button");
            Assert.True(Until(() => !Shows(Push + "titlePanel/TitleGrid/2/TitleMask")));
            Assert.Equal("3", LastParam("/api/push_regist_api.php", "push_type"));
            Assert.Equal("2", LastParam("/api/push_regist_api.php", "title_id"));
            // The title switch sends push_type 3 with title_id 2, and the server keeps an entry
            // [3, 2, 0].
            Assert.Contains(Me().PushNotices, p => p[0] == 3 && p[1] == 2 && p[2] == 0);

            // Turning every notice off is asked first; No changes nothing.
            int regs = Requests("/api/push_regist_api.php");
            Do("tap " + Push + "allNotification/ButtonGroup");
            Assert.Equal("Turn off all notifications? You may miss news and free stories.", Label(Push + "guidePanel/AttentionMessage"));
            Do("tap " + Push + "guidePanel/AttentionMessage/Buttons/RightButton");
            EngineHost.RunSeconds(1f);
            // RightButton is No: after a second, no push_regist request has been added.
            Assert.Equal(regs, Requests("/api/push_regist_api.php"));
            Do("tap " + Push + "allNotification/ButtonGroup");
            Do("tap " + Push + "guidePanel/AttentionMessage/Buttons/LeftButton");
            Assert.True(Until(() => Shows(Push + "settingPanel/ScrollPanel/SettingTable/Mask")));
            // Yes masks the settings table and sends push_type 1.
            Assert.Equal("1", LastParam("/api/push_regist_api.php", "push_type"));
        }

        // Home's first announce banner opens Harbor Lights; its review button opens the list on the header panel.
        static void OpenHarborLightsReviews()
        {
            ToHome();
            Do("tap Announce/BannerGrid/0");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            // The tutorial panel over the detail is tapped twice before the review button is
            // reached.
            Do("tap StoryDetailPopup(Clone)/TutorialPanel/Background");
            Do("tap StoryDetailPopup(Clone)/TutorialPanel/Background");
            Do("tap StoryDetailPopup(Clone)/scrollPanel/InformationPanel/ReviewButton");
            // The wait holds until row 001 has a name, so at least two reviews are listed; then a
            // second of frames runs.
            Assert.True(Until(() => Label(Reviews + "001/Info/Name") != null));
            EngineHost.RunSeconds(1f);
        }

        // The row of the review with this writer's name (other tests' users write reviews too), or null.
        static string Row(string name)
        {
            // Checks rows 000 to 019 by exact name and returns the first match's path, so a review
            // below the twentieth row is not found.
            for (int i = 0; i < 20; i++)
            {
                string row = Reviews + i.ToString("000");
                if (Label(row + "/Info/Name") == name)
                {
                    return row;
                }
            }
            return null;
        }

        [Fact]
        public void TheReviewListSortsAndTakesLikesAndReports()
        {
            OpenHarborLightsReviews();
            // Most liked first, then newest first.
            Assert.NotNull(Row("Pier reader"));
            // Row paths differ only in their zero-padded digits, so ordinal comparison orders them
            // by position. Night owl sits above Pier reader by likes, and below it on the new tab.
            Assert.True(string.CompareOrdinal(Row("Night owl"), Row("Pier reader")) < 0);
            Do("tap StoryReviewPanel/Tab/NewTab");
            Assert.True(Until(() => Row("Night owl") != null && Row("Pier reader") != null && string.CompareOrdinal(Row("Pier reader"), Row("Night owl")) < 0));

            string pier = Row("Pier reader");
            // The path is kept so the like count is read on the same row. One like takes it to 4
            // and sends review id 8001.
            Do("tap " + pier + "/Buttons/Like");
            Assert.True(Until(() => Label(pier + "/Info/LikeCount") == "Like 4"));
            Assert.Equal("8001", LastParam("/api/review_like_api.php", "u_story_review_id"));

            Do("tap " + Row("Night owl") + "/Buttons/Report");
            Assert.True(Until(() => Label("StoryReviewReportPopup(Clone)/ReviewBlock/ReviewUserName/Label") == "Night owl"));
            // No reason chosen: the check refuses the report.
            Do("tap StoryReviewReportPopup(Clone)/ButtonRegist");
            // With no reason chosen, the check shows the empty-report note and its register
            // button's collider is off.
            Assert.True(Until(() => Label(Check + "ReportCheck/NoteLabel") == Message.StoryReviewCheckReportEmptyMessage));
            Assert.Contains("collider is off", Do("tap " + Check + "ReportCheck/ButtonRegist"));
            Do("tap " + Check + "ReportCheck/ButtonCancel");
            // With type 3 and a comment given, the check shows the comment and registers it. The
            // server records review 8003 with report_type 3.
            Do("tap StoryReviewReportPopup(Clone)/ReportBlock/ReportType/Type3/CheckBox");
            Do("type StoryReviewReportPopup(Clone)/ReportBlock/DetailInput/LabelDetail Names a real person.");
            Do("tap StoryReviewReportPopup(Clone)/ButtonRegist");
            Assert.True(Until(() => Label(Check + "ReportCheck/ScrollPanel/ReportComment") == "Names a real person."));
            Do("tap " + Check + "ReportCheck/ButtonRegist");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Your submission is complete."));
            Do("tap " + Popup + "/Buttons/CenterButton");
            Assert.True(Until(() => !Shows("StoryReviewReportPopup(Clone)") && Row("Night owl") != null));
            var report = Server.ReviewReports.Last();
            Assert.Equal(8003, (int)report["u_story_review_id"]);
            Assert.Equal(3, (int)report["report_type"]);
        }

        [Fact]
        public void AReaderOfTheStoryWritesAReviewAndABlockedWordIsRefused()
        {
            OpenHarborLightsReviews();
            // Before a chapter was read to its end, the write button takes no tap.
            Do("tap " + Reviews + "Z_ReviewEdit/ReviewButton");
            // Half a second of frames runs and no edit popup appears, since 101 is not yet in
            // PlayedGstories.
            EngineHost.RunSeconds(0.5f);
            Assert.False(Shows("StoryReviewEditPopup(Clone)"));

            Me().PlayedGstories.Add(101);
            // The new tab is tapped after 101 is added, reloading the table, and the write button
            // then opens the editor.
            Do("tap StoryReviewPanel/Tab/NewTab");
            EngineHost.RunSeconds(1f);
            Do("tap " + Reviews + "Z_ReviewEdit/ReviewButton");
            Assert.True(Until(() => Shows("StoryReviewEditPopup(Clone)")));
            const string block = "StoryReviewEditPopup(Clone)/ReviewBlock/";
            Do("tap StoryReviewEditPopup(Clone)/RatingNumberBlock/ReviewPanel/Review4");
            Do("type " + block + "ReviewTitle/Label Stayed up late");
            // With a blocked word in the comment, the check shows the note and its register
            // collider is off.
            Do("type " + block + "ReviewComment/ScrollPanel/Comment What a stupid ending");
            Do("tap StoryReviewEditPopup(Clone)/ContentHeader/EditButton");
            Assert.True(Until(() => Label(Check + "ReviewCheck/NoteLabel") == "Your review contains words that cannot be used."));
            Assert.Contains("collider is off", Do("tap " + Check + "ReviewCheck/ButtonRegist"));
            Do("tap " + Check + "ReviewCheck/ButtonCancel");

            Do("type " + block + "ReviewComment/ScrollPanel/Comment What an ending");
            Do("tap StoryReviewEditPopup(Clone)/ContentHeader/EditButton");
            // With the word removed the note is empty. Once registered, the review heads the new
            // tab as row 000, and rating 4 is sent.
            Assert.True(Until(() => Label(Check + "ReviewCheck/ScrollPanel/ReviewText") == "What an ending" && Label(Check + "ReviewCheck/NoteLabel") == ""));
            Do("tap " + Check + "ReviewCheck/ButtonRegist");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Your submission is complete."));
            Do("tap " + Popup + "/Buttons/CenterButton");
            Assert.True(Until(() => !Shows("StoryReviewEditPopup(Clone)") && Label(Reviews + "000/Info/ReviewTitle") == "Stayed up late"));
            Assert.Equal("What an ending", Label(Reviews + "000/Review/ReviewComment"));
            Assert.Equal("4", LastParam("/api/review_regist_api.php", "rating_number"));
        }
    }
}
