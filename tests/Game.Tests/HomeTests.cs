using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Home and what it offers.
    public class HomeTests
    {
        const string Tabs = "ScrollPanel/Tabs/";
        const string Free = "ScrollPanel/ContentsPanel/SlideContainer/FreeContainer/Free/contentsTable/";
        const string New = "ScrollPanel/ContentsPanel/SlideContainer/NewContainer/New/";
        const string Feature = "ScrollPanel/ContentsPanel/SlideContainer/FeatureContainer/Feature/ContentsTable/";
        const string Ranking = "ScrollPanel/ContentsPanel/SlideContainer/RankingContainer/Ranking/Ranking/StoryBannerTable/";

        // The server's record of the user this install registered.
        // Home with its first tab slid into place (a tab tap during the slide is dropped).
        static void Home()
        {
            ToHome();
            EngineHost.RunSeconds(1f);
        }

        // Taps a Home tab and lets it slide into place.
        static void Tab(string name)
        {
            Assert.True(Until(() =>
            {
                Do("tap " + Tabs + name + "Tab On" + name + "Tab");
                EngineHost.RunSeconds(1f);
                return Shows("ScrollPanel/ContentsPanel/SlideContainer/" + name + "Container/" + name);
            }));
        }

        // The user has been through the first-run tutorial, and starts the app again a day later.
        static void NextDay(UserState user)
        {
            user.SetTutorial(0, 1, 1);
            user.LastLoginBonusDay = null;
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
        }

        [Fact]
        public void HomeListsTheStandInsStoriesOnEachTab()
        {
            int thumbnails = Requests("/gstory_101.png");
            Home();
            Assert.True(Until(() => Label(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/04/Story") != null));
            // The free tab opens first, with the common layouts (titles, popular stories) above its own.
            Assert.Equal("Popular stories", Label(Free + "0000_0003/ContentHeader/Label"));
            Assert.Equal("Harbor Lights", Label(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/01/Story"));
            Assert.Equal("Orchard at Dusk", Label(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/04/Story"));
            Assert.Equal("Comic & Novel", Label(Free + "0000_0002/TitleBannerTable/BannerPanel/BannerGridPanel/BannerGrid/2/AdSprite/Label"));
            // Two titles fit the layout: no "read more" under it.
            Assert.False(Shows(Free + "0000_0002/MoreStory"));
            // "Read for free" fills its row's two slots.
            const string FreeRow = Free + "0001/storyGrid/Story2Base(Clone)/StoryBannerTable/StoryTable/01/";
            Assert.Equal("Harbor Lights", Label(FreeRow + "Item1/Story"));
            Assert.Equal("Wind-Up Night", Label(FreeRow + "Item2/Story"));
            // Their thumbnails are asked for as they are drawn, and each Loading mark goes off as its image comes.
            Assert.True(Until(() => !Shows(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/01/Loading") && !Shows(FreeRow + "Item1/Loading")));
            Assert.True(Requests("/gstory_101.png") > thumbnails);
            // The top carousel holds the announce layout's three banners only (the Feature tab's layout finds its
            // templates gone).
            Assert.True(Shows("ScrollPanel/Announce/BannerGrid/2"));
            Assert.False(Shows("ScrollPanel/Announce/BannerGrid/3"));

            // New: the highly recommended story with its character's comment, and the latest releases under it.
            Tab("New");
            Assert.True(Until(() => Label(New + "0001/HighlyPanel/Story") != null));
            Assert.Equal("Gears in Bloom", Label(New + "0001/HighlyPanel/Story"));
            Assert.Equal("Free to read: a night of messages", Label(New + "0001/StoryList/StoryBannerTable/StoryPanel/StoryGrid/0001/CaptionLabel"));
            Assert.False(Shows(New + "0001/StoryList/StoryBannerTable/StoryPanel/StoryGrid/0002"));
            // The title filter hides the icon buttons while open (here opened again, the list already moved up for it);
            // deciding the titles picked closes it and brings them back.
            const string Filter = "ScrollPanel/TitleFilter/";
            Do("tap " + Filter + "FilterButton");
            Do("tap " + Filter + "FilterButton");
            Do("tap " + Filter + "FilterButton");
            Assert.False(Shows("IconButtonGroup"));
            Do("tap " + Filter + "FilterPanel/ScrollPanel/Grid/2");
            Do("tap " + Filter + "FilterPanel/DecideButton");
            EngineHost.RunSeconds(5f);
            Assert.False(Shows(Filter + "FilterPanel"));
            Assert.True(Shows("IconButtonGroup"));

            Tab("Feature");
            Assert.True(Until(() => Label(Feature + "0001/ContentHeader/Label") == "Autumn in the orchard"));

            // Ranking asks the server for its lists and ranks the stories, week first.
            int rankings = Requests("/api/home_ranking_api.php");
            Tab("Ranking");
            Assert.True(Until(() => Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/4/Story") != null));
            Assert.Equal(rankings + 1, Requests("/api/home_ranking_api.php"));
            Assert.Equal("Harbor Lights", Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/1/Story"));
            Assert.Equal("A reader favourite", Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/1/CaptionLabel"));
            Assert.Equal("Orchard at Dusk", Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/4/Story"));

            // A second tap on the tab shown is dropped: the ranking is not asked for again.
            Tab("Ranking");
            Assert.Equal(rankings + 1, Requests("/api/home_ranking_api.php"));
        }

        [Fact]
        public void BannersActByTheirActionType()
        {
            Home();
            // Type 4: the story detail popup of the story named in the banner's data.
            Do("tap ScrollPanel/Announce/BannerGrid/0");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            Assert.Equal("101", Server.ReceivedOn("/api/story_detail_api.php").Last().Param("gstory_id"));
            Do("tap StoryDetailPopup(Clone)/CloseButton");

            // "See more" of a story layout lists its stories, with the sale price where one runs.
            Do("tap " + Free + "0000_0003/MoreStory/Label");
            Assert.True(Until(() => Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/3/Story") != null));
            Assert.Equal("Harbor Lights", Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/0/Story"));
            Assert.Equal("50 pt", Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/3/ExchangeButton/SaleObject/AfterPointLabel"));
            Do("tap SeeMorePopup(Clone)/CloseButton");
            Assert.True(Until(() => !Shows("SeeMorePopup(Clone)")));

            Tab("Feature");
            string banners = Feature + "0002/BannerGrid/";
            Assert.True(Until(() => Shows(banners + "3")), Do("tree ScrollPanel/ContentsPanel/SlideContainer/FeatureContainer"));
            // Type 5 asks before leaving for the browser; "No" keeps the user in the game.
            Do("tap " + banners + "1");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") != null));
            Assert.Contains("web browser", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.True(Until(() => !Shows("MessageSmallPopup(Clone)")));
            // Type 7: the see-more popup of the layout named in the data (the titles).
            Do("tap " + banners + "3");
            Assert.True(Until(() => Label("SeeMorePopup(Clone)/ContentHeader/Label") == "Our titles"));
            Do("tap SeeMorePopup(Clone)/CloseButton");
            // Type 1: a jump to the scene named in the data.
            string tapped = Do("tap " + banners + "0");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"), tapped + " / " + EngineHost.ActiveScene);

            // Back home, the news banners: type 3 opens the title page named in the data, type 8 the gacha's top.
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Shows("ScrollPanel/Announce/BannerGrid/1")));
            CloseHomePopups();
            Do("tap ScrollPanel/Announce/BannerGrid/1");
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene" && Label("HeaderFooterPanel/header/SceneNameLabel") == "The Clockwork Orchard"));
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Shows("ScrollPanel/Announce/BannerGrid/2")));
            CloseHomePopups();
            Do("tap ScrollPanel/Announce/BannerGrid/2");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene"));
        }

        [Fact]
        public void DailyFreeSkipsTheWaitWithHeartsAndTheNextCharactersChapterStarts()
        {
            const string Info = "DailyFreePopup(Clone)/scrollPanel/InformationPanel/";
            const string Confirm = "DaiiyFreeExchangeComfirmPopup(Clone)/mExchangeContainer/";
            Home();
            Do("tap " + Free + "0000_0004/BannerGrid/0");
            Assert.True(Until(() => Label(Info + "CharaLabel") == "Theo Varga"));
            Assert.Equal("The Lighthouse Keeper", Label(Info + "StoryLabel"));
            Assert.Equal("Chapter 1: One hundred and twelve steps", Label("DailyFreePopup(Clone)/scrollPanel/StoryTab/StoryGrid/01/Label"));
            Do("tap WebViewPopup(Clone)/CloseButton");   // the first visit's help page

            // Two hearts are too few for the skip (3): the server says so and the button is greyed out.
            CurrentUser().FreeHeart = 2;
            Do("tap " + Info + "Button0");
            Assert.True(Until(() => Label(Confirm + "ExchangeButton/Label") == "Skip for 3 hearts"));
            Assert.False(PlayerCommands.Resolve(Confirm + "ExchangeButton").GetComponent<UIButton>().isEnabled);
            int skips = Requests("/api/use_daily_free_heart_exchange_api.php");
            Assert.Contains("greyed out", Do("tap " + Confirm + "ExchangeButton"));
            Assert.Equal(skips, Requests("/api/use_daily_free_heart_exchange_api.php"));
            Do("tap " + Confirm + "CloseButton");

            // With ten hearts the skip goes through, and the next character's story is the day's free one.
            CurrentUser().FreeHeart = 10;
            Assert.True(Until(() => Label(Info + "CharaLabel") == "Theo Varga" && Shows("WebViewPopup(Clone)")));
            Do("tap WebViewPopup(Clone)/CloseButton");
            Do("tap " + Info + "Button0");
            Assert.True(Until(() => Shows(Confirm + "ExchangeButton")));
            Do("tap " + Confirm + "ExchangeButton");
            Assert.True(Until(() => Label("DaiiyFreeExchangeComfirmPopup(Clone)/succesMessageContainer/MessageLabel") == "Exchange for 3 hearts"));
            Assert.Equal(7, CurrentUser().FreeHeart);
            Do("tap DaiiyFreeExchangeComfirmPopup(Clone)/CloseButton");
            Assert.True(Until(() => Label(Info + "CharaLabel") == "Juniper Holt" && Shows("WebViewPopup(Clone)")));
            Assert.Equal("Wind-Up Night", Label(Info + "StoryLabel"));
            Do("tap WebViewPopup(Clone)/CloseButton");
            Do("tap DailyFreePopup(Clone)/scrollPanel/StoryTab/StoryGrid/01");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel" && Requests("/api/get_script_api.php") > 0));
            Assert.Equal("20301", Server.ReceivedOn("/api/get_script_api.php").Last().Param("scenario_id"));
        }

        [Fact]
        public void TimeSaleCountsDownAndUnlocksItsStoryAtTheSalePrice()
        {
            const string Sale = "StoryTimeSalePopup(Clone)/";
            Home();
            Do("tap " + Sale + "CloseButton");   // the sale popped up at the start
            Do("tap IconButtonGroup/Grid/SaleButton");
            Assert.True(Until(() => Label(Sale + "SalePopup/TitleLabel") == "Orchard at Dusk"));
            System.TimeSpan left = System.TimeSpan.Parse(Label(Sale + "TimeText"));
            Do("wait 2");
            Assert.Equal(left - System.TimeSpan.FromSeconds(2), System.TimeSpan.Parse(Label(Sale + "TimeText")));

            // A coupon could pay; "No" leads to the points exchange at the sale price (50 pt, not 60).
            Do("tap " + Sale + "SalePopup/StoryPurchaseButton");
            Assert.True(Until(() => Shows("GstoryExchangeCouponPopup(Clone)")));
            Assert.Equal("202", Server.ReceivedOn("/api/get_exchange_item_id_api.php").Last().Param("m_gstory_id"));
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "50 pt"));
            // Closing without exchanging leaves the story unbought and the sale on offer.
            Do("tap ExchangePopup(Clone)/ExchangeContainer/CloseButton");
            Do("wait 1");
            Assert.DoesNotContain(202, CurrentUser().PurchasedGstories);
            Assert.True(Shows("IconButtonGroup/Grid/SaleButton"));

            Do("tap IconButtonGroup/Grid/SaleButton");
            Assert.True(Until(() => Shows(Sale + "SalePopup/StoryPurchaseButton")));
            Do("tap " + Sale + "SalePopup/StoryPurchaseButton");
            Assert.True(Until(() => Shows("GstoryExchangeCouponPopup(Clone)")));
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/ExchangeContainer/ExchangeButton")));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == "Exchanged. You now have 5 pt."));
            Assert.Contains(202, CurrentUser().PurchasedGstories);
            // Once bought, the sale closes on the story's detail.
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Assert.True(Until(() => !Shows(Sale) && Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Orchard at Dusk"));
        }

        [Fact]
        public void TheNextDaysStartGivesTheBeginnerComebackLoginAndSetBonusesOnce()
        {
            ToHome();
            UserState user = CurrentUser();
            NextDay(user);

            // The beginner series opens with its effect, then its stamp card: day 1 stamped, 10 pt.
            Assert.True(Until(() => Shows("BeginnerLoginBonusEffectPopup(Clone)")));
            Assert.True(Until(() => Label("BeginnerLoginBonusPopup(Clone)/getPointHeartLabel") == "10pt"));
            Assert.True(Shows("BeginnerLoginBonusPopup(Clone)/pointIcon"));
            Assert.Equal("Story ticket ×1", Label("BeginnerLoginBonusPopup(Clone)/cellGrid/StampCell3/itemLabel"));
            // Today's cell is stamped by its clip, whose end counts the header up from the balance before the bonus.
            Assert.True(Until(() => Shows("BeginnerLoginBonusPopup(Clone)/cellGrid/StampCell1/stampSprite")
                && Label("BeginnerLoginBonusPopup(Clone)/headerPointContainer/PointLabel") == "65"));
            Assert.False(Shows("BeginnerLoginBonusPopup(Clone)/cellGrid/StampCell2/stampSprite"));
            Do("tap BeginnerLoginBonusPopup(Clone)/okButton");
            Assert.True(Until(() => Label("ComeBackBonusPopup(Clone)/getPointHeartLabel") == "20pt"));
            Assert.Equal("Day 2", Label("ComeBackBonusPopup(Clone)/cellGrid/StampCell2/dayLabel"));
            Assert.True(Until(() => Shows("ComeBackBonusPopup(Clone)/cellGrid/StampCell1/stampSprite")
                && Label("ComeBackBonusPopup(Clone)/headerPointContainer/PointLabel") == "85"));
            Do("tap ComeBackBonusPopup(Clone)/okButton");
            // The daily login bonus (day 2 of the week: 5 pt), then the set of the sale period.
            Assert.True(Until(() => Label("LoginBonusPopup(Clone)/getPointLabel") == "5"));
            Assert.Equal("3", Label("LoginBonusPopup(Clone)/cellGrid/StampCell3/backgroundObjList2/dayLabelList2"));
            // Its clip, as the result starts, counts the header's points up by the bonus, from the balance after the cards.
            Assert.Equal("85", Label("LoginBonusPopup(Clone)/headerPointLabel"));
            Assert.True(Until(() => Label("LoginBonusPopup(Clone)/headerPointLabel") == "90", 5f));
            Assert.True(Until(() => Shows("LoginBonusPopup(Clone)/cellGrid/StampCell2/stampSprite")));
            Assert.False(Shows("LoginBonusPopup(Clone)/cellGrid/StampCell3/stampSprite"));
            Do("tap LoginBonusPopup(Clone)/closeButton");
            Assert.True(Until(() => Label("LoginBonusSetPopup(Clone)/TermLabel") == "2026-12-01 to 2027-01-31"));
            // The set gives what the 2nd login has (2 hearts), with its history row.
            Assert.Equal("2 days in total: 2 hearts\n\nYou received your login bonus!", Label("LoginBonusSetPopup(Clone)/Label"));
            Assert.Equal(55 + 10 + 20 + 5, user.FreePoint);
            Assert.Equal(10 + 2, user.FreeHeart);
            Assert.Equal("Login bonus set, total 2", (string)user.HeartHistory[0]["name"]);

            // With no story to go on, the start-up notices end with the day's score notice; opening it puts it away.
            Transform popups = PlayerCommands.Resolve("UIRoot/MainCamera/PopupPanel").transform;
            while (Until(() => popups.childCount > 0 && popups.GetChild(popups.childCount - 1).name.StartsWith("WebViewPopup"), 3f))
            {
                Do("tap WebViewPopup(Clone)/CloseButton");
            }
            Do("tap MyRoomStatusMessagePopup(Clone)/CloseButton");
            Do("tap LoginBonusSetPopup(Clone)/CloseButton");
            Assert.True(Until(() => Label("ScoreClearStoryPanel/ScoreClearStory/Caption") == "The Lighthouse Keeper opens at score 300"));
            Assert.Equal("Theo Varga reached score 300", Label("ScoreClearStoryPanel/ScoreClearStory/Label"));
            CloseHomePopups();
            Do("tap ScoreClearStoryPanel/ScoreClearStory");
            Assert.True(Until(() => !Shows("ScoreClearStoryPanel"), 3f));

            // Starting again the same day gives nothing more, and the sale, which popped up once, stays in its icon.
            int sales = Requests("/api/user_time_sale_api.php");
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => Requests("/api/user_time_sale_api.php") > sales));
            Do("wait 2");
            Assert.False(Shows("StoryTimeSalePopup(Clone)"));
            Assert.False(Shows("BeginnerLoginBonusPopup(Clone)") || Shows("LoginBonusPopup(Clone)") || Shows("BeginnerLoginBonusEffectPopup(Clone)"));
            Assert.Equal(90, user.FreePoint);
        }

        // A day of hearts shows the heart beside its gain, not the point icon: only points switch that on.
        [Fact]
        public void ABonusDayOfHeartsShowsTheHeartNotThePointIcon()
        {
            ToHome();
            UserState user = CurrentUser();
            user.SeriesLogins = 1;
            NextDay(user);
            Assert.True(Until(() => Label("BeginnerLoginBonusPopup(Clone)/getPointHeartLabel") == "×3"));
            Assert.True(Shows("BeginnerLoginBonusPopup(Clone)/heartIcon"));
            Assert.False(Shows("BeginnerLoginBonusPopup(Clone)/pointIcon"));
            Do("tap BeginnerLoginBonusPopup(Clone)/okButton");
            Assert.True(Until(() => Label("ComeBackBonusPopup(Clone)/getPointHeartLabel") == "×5"));
            Assert.False(Shows("ComeBackBonusPopup(Clone)/pointIcon"));
        }

        [Fact]
        public void TheDaysFirstStartShowsItsNoticesTheFavouritesAndTheStoryToGoOn()
        {
            ToHome();
            UserState user = CurrentUser();
            user.TitleFavorites["2"] = 1;
            user.TitleContinue["1"] = 10102;   // Harbor Lights was left before chapter 2
            user.GstoryContinue["101"] = 10102;
            user.LatestGstory = 101;
            user.LatestTitle = 1;
            user.GiveUnlimitedTicket(1, "Day Pass", 24);
            user.UnlimitedTicket["limit_time"] = System.DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");   // it ran out overnight
            NextDay(user);
            Assert.True(Until(() => Shows("BeginnerLoginBonusPopup(Clone)/okButton")));
            Do("tap BeginnerLoginBonusPopup(Clone)/okButton");
            Assert.True(Until(() => Shows("ComeBackBonusPopup(Clone)/okButton")));
            Do("tap ComeBackBonusPopup(Clone)/okButton");
            Assert.True(Until(() => Shows("LoginBonusPopup(Clone)")));
            Do("tap LoginBonusPopup(Clone)/closeButton");

            // The day's two notices open in the web view one after the other, then the favourite titles' list under the
            // my room trial's notice; under them, the ticket that ran out (its "Finish" leads to the shop's word).
            // The user closes what comes up on top each time.
            var seen = new System.Collections.Generic.List<string>();
            Transform popups = PlayerCommands.Resolve("UIRoot/MainCamera/PopupPanel").transform;
            while (Until(() => popups.childCount > 0, 3f) && seen.Count < 10)
            {
                GameObject top = popups.GetChild(popups.childCount - 1).gameObject;
                WebViewObject web = null;   // the page the popup opened: the newest web view
                GameObject newest = EngineHost.Roots().LastOrDefault(r => r.TryGetComponent(out WebViewObject _));
                if (top.name == "WebViewPopup(Clone)" && newest != null) newest.TryGetComponent(out web);
                seen.Add(web != null ? web.Url.Substring(0, web.Url.IndexOf('?')) : Label(top.name + "/Label") ?? Label(top.name + "/Panel/DateLabel") ?? top.name);
                Do("tap " + top.name + (top.name == "FavoriteTitleListPopup(Clone)" ? "/CloseButton" : top.name == "MessageSmallPopup(Clone)"
                    ? (Shows(top.name + "/Buttons/RightButton") ? "/Buttons/RightButton" : "/Buttons/CenterButton") : "/CloseButton"));
                Do("wait 1");
            }
            Assert.Equal(new[] { "https://webview-host.example/webview/news.php", "https://webview-host.example/webview/event_info.php", "Trial until 12/20",
                    "FavoriteTitleListPopup(Clone)", "[0e1438]Day Pass (24:00:00) has run out.", "[0e1438]New tickets are on sale in the shop." },
                seen.Where(x => !x.EndsWith("SalePopup(Clone)") && !x.StartsWith("2 days in total")).ToArray());

            // Then the panel to go on reading, which starts the chapter left off.
            Assert.True(Until(() => Label("ContinueStoryPanel/ContinueStory/Name") == "Chapter 2: The key"));
            Do("tap ContinueStoryPanel/ContinueStory/StartButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "StoryScene" && Requests("/api/get_script_api.php") > 0));
            Assert.Equal("10102", Server.ReceivedOn("/api/get_script_api.php").Last().Param("scenario_id"));

            // Starting again the same day brings no notices, nor the ticket that ran out again.
            int sales = Requests("/api/user_time_sale_api.php");
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => Requests("/api/user_time_sale_api.php") > sales));
            Do("wait 2");
            Assert.False(Shows("WebViewPopup(Clone)") || Shows("FavoriteTitleListPopup(Clone)") || Shows("MyRoomStatusMessagePopup(Clone)"));
            Assert.False(Shows("MessageSmallPopup(Clone)") || Shows("StoryTimeSalePopup(Clone)"));
        }

        // Home tells of a ticket that ran out after the day's bonus cards; an app left during them tells it at
        // its next start.
        [Fact]
        public void ATicketThatRanOutIsToldWhenHomeWasLeftBeforeTellingIt()
        {
            ToHome();
            UserState user = CurrentUser();
            user.GiveUnlimitedTicket(1, "Day Pass", 24);
            user.UnlimitedTicket["limit_time"] = "2026-01-01 00:00:00";
            NextDay(user);
            Assert.True(Until(() => Shows("BeginnerLoginBonusPopup(Clone)/okButton")));
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]Day Pass (24:00:00) has run out."));
        }

        [Fact]
        public void TheNextFreeChapterLeftAtTheClearSceneIsOfferedAtHomeOnce()
        {
            ToHome();
            CurrentUser().SetTutorial(0, 1, 1);
            // With a reading ticket running, The Lighthouse Keeper's first chapter read to its end: the clear scene
            // offers the next one, free.
            CurrentUser().GiveUnlimitedTicket(1, "Day Pass", 24);
            string banner = Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/02";
            Assert.True(Until(() => Shows(banner)));
            Do("tap " + banner);
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "The Lighthouse Keeper"));
            Do("tap StoryDetailPopup(Clone)/scrollPanel/StoryTab/StoryGrid/01");
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonOk")));
            Do("wait 1");
            Do("type NameInputPopup(Clone)/firstNameInput Aoi");
            Do("type NameInputPopup(Clone)/lastNameInput Mori");
            Do("tap NameInputPopup(Clone)/ButtonOk");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && !string.IsNullOrEmpty(Label("Controller/_TextLabel"))));
            for (int i = 0; i < 5; i++)
            {
                Do("tap Controller/_TapArea");
            }
            Assert.True(Until(() => Label("NextStoryFreePopup/NextGstoryPanel/TitleLabel") == "The Lighthouse Keeper"));

            // The app is closed there. On its next start Home first offers the chapter to go on with; closed, the
            // next visit to Home offers the free one.
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => Label("ContinueStoryPanel/ContinueStory/Name") == "Chapter 2: The visitor"));
            CloseHomePopups();
            Do("tap ContinueStoryPanel/CloseButton");
            Assert.False(Shows("NextFreeStoryPanel"));
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => Label("NextFreeStoryPanel/NextFreeStory/Name") == "The Lighthouse Keeper"));
            CloseHomePopups();
            Do("tap NextFreeStoryPanel/CloseButton");

            // Once a start is enough: back at Home, it is not offered again.
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            Do("wait 2");
            Assert.False(Shows("NextFreeStoryPanel"));
        }

        [Fact]
        public void RecommendationsListReviewsAndKeepFavourites()
        {
            ToHome();
            string rows = Free + "0002/Table/";
            // Each story's most liked review from its review list; Gears in Bloom has none, so it is left out.
            Assert.True(Until(() => Label(rows + "1/StoryTitle") != null));
            Assert.Equal("Harbor Lights", Label(rows + "1/StoryTitle"));
            Assert.Equal("Read it in one go", Label(rows + "1/ReviewTitle"));
            Assert.Equal("Like 7", Label(rows + "1/LikeCount"));
            Assert.False(Shows(rows + "2"));

            // Favourite: the server gets the story and the state before the tap; the button turns to "remove".
            Do("tap " + rows + "1/FavoriteButton");
            Assert.True(Until(() => Label(rows + "1/FavoriteButton/Label") == Message.RemoveFromCart));
            Assert.Equal("101", Server.ReceivedOn("/api/story_favorite_api.php").Last().Param("gstory_id"));
            Assert.Equal(1, CurrentUser().GstoryFavorites["101"]);

            // Read: the story's detail, and the review goes into the search history.
            Do("tap " + rows + "1/Read");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            Assert.Equal("8003", Server.ReceivedOn("/api/add_review_search_history_api.php").Last().Param("u_story_review_id"));
            Do("tap StoryDetailPopup(Clone)/CloseButton");

            // View all: the popup of every recommended review.
            Do("tap " + Free + "0002/Banner");
            Assert.True(Until(() => Label("HomeRecommendPopup(Clone)/titleLabel") == "Readers recommend"));
            Assert.Equal(1, PlayerCommands.Resolve("HomeRecommendPopup(Clone)/reviewGrid").transform.childCount);

            // At the next start the favourite is still one.
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => Label(rows + "1/FavoriteButton/Label") != null));
            Assert.Equal(Message.RemoveFromCart, Label(rows + "1/FavoriteButton/Label"));
        }

        // A story started from "View all" brings that popup back on the return to Home, and Home's start goes on
        // to reopen the story's detail over it.
        [Fact]
        public void AStoryReadFromTheRecommendPopupReturnsToIt()
        {
            ToHome();
            Assert.True(Until(() => Shows(Free + "0002/Banner")));
            Do("tap " + Free + "0002/Banner");
            Assert.True(Until(() => Shows("HomeRecommendPopup(Clone)/reviewGrid/reviewBase(Clone)/Read")));
            Do("tap HomeRecommendPopup(Clone)/reviewGrid/reviewBase(Clone)/Read");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            Do("tap StoryDetailPopup(Clone)/scrollPanel/StoryTab/StoryGrid/01");
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonOk")));
            Do("wait 1");
            Do("type NameInputPopup(Clone)/firstNameInput Aoi");
            Do("type NameInputPopup(Clone)/lastNameInput Mori");
            Do("tap NameInputPopup(Clone)/ButtonOk");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode"));
            Do("wait 1");
            Do("tap Controller/_collider");
            Do("wait 1");
            Do("tap Controller/_panel/FinishButton");
            Do("tap Controller/_panel/_YesButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Shows("HomeRecommendPopup(Clone)/reviewGrid/reviewBase(Clone)/Read")));
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
        }
    }
}
