/*
 * Drives the running game with the harness's tap, type and wait commands on UI object paths, then
 * checks what the screens show and what the fake server received, covering the search tab, the
 * search scene, the title page and the links on the feature web page. Every test starts at Home
 * through ToHome, either directly or through a helper. ToSearchTab, OpenFeaturePage and
 * TapFeatureBanner set up a starting screen; the shop tests reuse the last two. Server checks
 * either compare a request count read before a tap with the count after it, or read a parameter of
 * the last request sent to an endpoint.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Search, the title page, in-app web pages.
    public class SearchTests
    {
        /// <summary>
        /// The search endpoint, whose request count and whose tags and free_words parameters the
        /// tests check.
        /// </summary>
        const string SearchApi = "/api/get_search_result_api.php";

        // Home → the search tab: the title list with each title's tags.
        static void ToSearchTab()
        {
            ToHome();
            Do("tap UIRoot/MainCamera/ScrollPanel/Tabs/SearchTab");
            // The first title's #Seaside tag label marks the list and its tags as filled, and
            // callers then tap that tag or its neighbours by path.
            Assert.True(Until(() => Label("Search/_titleGrid/_titleBase(Clone)/_root/#Seaside/_label") == "#Seaside"));
        }

        // The search screen as a scene of its own (the list button, a web page's or a banner's jump to the title list)
        // holds the search tab's parts: its title list with each title's tags, a tag searching as on Home's tab.
        [Fact]
        public void TheListButtonOpensTheSearchScreensTitleListWhoseTagFindsItsTitle()
        {
            ToHome();
            Do("tap HeaderFooterPanel/footer/ListButton");
            // The scene change is not enough on its own: the wait also needs the first title's
            // name, because the next lines read the grid without waiting.
            Assert.True(Until(() => EngineHost.ActiveScene == "SearchTop" && Label("Controller/_titleGrid/_titleBase(Clone)/NameLabel") == "Lanterns over Harbor Street"));
            Assert.Equal("#Seaside", Label("Controller/_titleGrid/_titleBase(Clone)/_root/#Seaside/_label"));
            // The #2 suffix in the path picks the second of the title clones that share one name.
            Assert.Equal("The Clockwork Orchard", Label("Controller/_titleGrid/_titleBase(Clone)#2/NameLabel"));

            // The count is read before the tag tap, so the check below shows that this one tap
            // sent exactly one search.
            int before = Requests(SearchApi);
            Do("tap Controller/_titleGrid/_titleBase(Clone)/_root/#Romance/Btn");
            Assert.True(Until(() => Label("Controller/_tab_title/container/_Grid/_ItemPrefab(Clone)/_text_Title/Root/Title") == "Lanterns over Harbor Street"));
            // The tag search leaves the search tab marked active in the scene's tab bar.
            Assert.True(Shows("Controller/_Tab_Search/TabActive"));
            Assert.Equal(before + 1, Requests(SearchApi));
            // The tapped tag is sent as a one-element JSON array of strings.
            Assert.Equal("[\"#Romance\"]", LastParam(SearchApi, "tags"));
            // Its footer leads back to Home.
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
        }

        [Fact]
        public void TagOnTheTitleListFindsItsTitleWhichOpensTheTitlePage()
        {
            ToSearchTab();
            // The first title carries #Mystery beside #Seaside, so one title row shows more than
            // one tag.
            Assert.Equal("#Mystery", Label("Search/_titleGrid/_titleBase(Clone)/_root/#Mystery/_label"));

            Do("tap Search/_titleGrid/_titleBase(Clone)/_root/#Seaside/Btn");
            // This wait only needs some result row to appear, and the next line names the title,
            // so a wrong result fails as an assertion and not as a timed-out wait.
            Assert.True(Until(() => Label("Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/_text_Title/Root/Title") != null));
            Assert.Equal("Lanterns over Harbor Street", Label("Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/_text_Title/Root/Title"));
            // The last request on the search endpoint carries the tapped tag, which is read
            // straight from the server's log here.
            Assert.Equal("[\"#Seaside\"]", Server.ReceivedOn(SearchApi).Last().Param("tags"));

            Do("tap Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/Background");
            // Tapping a result row's background opens TitleScene, and the header's scene name
            // shows that title.
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene" && Label("HeaderFooterPanel/header/SceneNameLabel") == "Lanterns over Harbor Street"));
        }

        [Fact]
        public void WordSearchListsTheMatchingStoriesAndAnEmptyWordSendsNothing()
        {
            ToSearchTab();
            // Switches from the title results to the story search tab, which holds the input field
            // and the recommendation banners.
            Do("tap Search/_Tab_Search/TabInActive");

            // An empty word is not searched: no request, the recommendations stay.
            int before = Requests(SearchApi);
            Do("tap Search/_InputField/ButtonSearch");
            // With no request expected, a fixed second passes before the count is compared
            // unchanged.
            Do("wait 1");
            Assert.Equal(before, Requests(SearchApi));
            // Recommendation banner 101 is still labelled, so the empty search left the story tab
            // as it was.
            Assert.Equal("Harbor Lights", Label("Search/_tab_story/container/Recommend/BannerGrid/101/Text"));

            Do("type Search/_InputField the");
            Do("tap Search/_InputField/ButtonSearch");
            Assert.True(Until(() => Shows("Search/_tab_story/container/_Grid/_ItemPrefab(Clone)")));
            Assert.Equal(before + 1, Requests(SearchApi));
            // The word is sent like tags, as a one-element JSON array, but under free_words.
            Assert.Equal("[\"the\"]", Server.ReceivedOn(SearchApi).Last().Param("free_words"));
            GameObject grid = PlayerCommands.Resolve("Search/_tab_story/container/_Grid");
            // Keeps only Title labels whose grandparent is _text_StoryOrChara, so other labels
            // named Title in a row stay out; GetComponentsInChildren returns them in hierarchy
            // order, which is the row order.
            string[] titles = grid.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.name == "Title" && l.transform.parent.parent.name == "_text_StoryOrChara").Select(l => l.text).ToArray();
            // Four stories match "the", in this order, so a change in the result order or in a
            // row's layout fails here.
            Assert.Equal(new[] { "Harbor Lights", "The Lighthouse Keeper", "Gears in Bloom", "Orchard at Dusk" }, titles);

            // A story found opens its detail popup.
            Do("tap Search/_tab_story/container/_Grid/_ItemPrefab(Clone)/Background");
            // A story row's background opens its detail popup, as a title row's opens the title
            // page.
            Assert.True(Until(() => Shows("StoryDetailPopup(Clone)")));
        }

        // Home's feature tab: its third banner opens the server's page in the in-app web view.
        internal static void OpenFeaturePage()
        {
            ToHome();
            // Also called by the shop tests, which then tap the page's pass link.
            TapFeatureBanner();
        }

        internal static void TapFeatureBanner()
        {
            // Path to Home's feature container, shared by the wait and the tap below.
            const string Feature = "ScrollPanel/ContentsPanel/SlideContainer/FeatureContainer/Feature";
            Assert.True(Until(() =>
            {
                Do("tap ScrollPanel/Tabs/FeatureTab");
                EngineHost.RunSeconds(1f);
                // Each round of the wait taps the feature tab again and runs the engine for a
                // second before looking for banner 2 of contents table 0002, so a tab tap that did
                // not take is repeated.
                return Shows(Feature + "/ContentsTable/0002/BannerGrid/2");
            }));
            Do("tap " + Feature + "/ContentsTable/0002/BannerGrid/2");
            // Both the popup and the page's OrchardAtDusk link must show, since callers tap links
            // on the page by such names.
            Assert.True(Until(() => Shows("WebViewPopup(Clone)") && Shows("OrchardAtDusk")));
        }

        [Fact]
        public void AWebPagesInAppLinksOpenPopupsAndStartAStory()
        {
            OpenFeaturePage();
            Do("tap OrchardAtDusk");
            // The link opens the story's detail popup, which is checked through its story label.
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Orchard at Dusk"));
            // The page, drawn over the whole UI, hides under the popup its link opened, and comes back when that closes.
            Assert.False(Shows("PopularStories"));
            Do("tap StoryDetailPopup(Clone)/CloseButton");
            Assert.True(Until(() => Shows("PopularStories")));
            Do("tap PopularStories");
            // The PopularStories link opens the see-more popup, where Orchard at Dusk sits in grid
            // slot 3.
            Assert.True(Until(() => Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/3/Story") == "Orchard at Dusk"));
            Do("tap SeeMorePopup(Clone)/CloseButton");
            Do("tap PointShop");
            Assert.True(Until(() => Shows("ShopPopup(Clone)")));
            // This tap names OnCloseButton after the popup's path instead of a child path, and the
            // next wait checks that the popup is gone.
            Do("tap ShopPopup(Clone) OnCloseButton");
            Assert.True(Until(() => !Shows("ShopPopup(Clone)")));

            // A link without the story it names does nothing.
            Do("tap OldLink");
            Do("wait 1");
            // After a second with no popup, the link without its story is shown to have opened
            // nothing.
            Assert.False(Shows("StoryDetailPopup(Clone)"));

            // The chat story plays in the chat reader, once the reader's name is given.
            Do("tap ReadTheFirstNight");
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonOk")));
            // The wait finds the OK button first; then one more second passes before the sample
            // name is chosen.
            Do("wait 1");
            Do("tap NameInputPopup(Clone)/ButtonSample");
            // The sample name is picked before OK, and that pair is what reaches the chat scene
            // below.
            Do("tap NameInputPopup(Clone)/ButtonOk");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneChatMode"));
            // The chat story's script request asks for scenario 10101.
            Assert.Equal("10101", Server.ReceivedOn("/api/get_script_api.php").Last().Param("scenario_id"));
        }

        [Fact]
        public void AWebPagesCouponSetAndMissionLinksOpenTheirPopupsAndOnesWithoutTheirIdsDoNothing()
        {
            OpenFeaturePage();
            // Prefix of the coupon popup, shared by the discount coupon and the reading ticket.
            const string Coupon = "CouponDetailPopup(Clone)/";
            Do("tap HalfPriceCoupon");
            Assert.True(Until(() => Label(Coupon + "commonObj/Name") == "Half-price story coupon"));
            Do("tap " + Coupon + "closeButton");
            Do("tap ReadingTicket");
            // A reading ticket's popup adds a ticket container naming the story it unlocks next,
            // which the plain coupon's check did not read.
            Assert.True(Until(() => Label(Coupon + "ticketContainer/NextStoryContainer/StoryLabel") == "The Lighthouse Keeper"));
            Assert.Equal("Beginner reading ticket", Label(Coupon + "commonObj/Name"));
            // The ticket's limit reads 3 h 0 min, counted from when it is used.
            Assert.Equal("Valid for 3 h 0 min once used", Label(Coupon + "commonObj/Caption/LimitTime"));
            Do("tap " + Coupon + "closeButton");
            // The wait for the popup to close keeps a leftover coupon popup from meeting the
            // checks that follow.
            Assert.True(Until(() => !Shows("CouponDetailPopup(Clone)")));

            Do("tap DuskAndLighthouseSet");
            // The wait is on the set's second slot, 00001; the first slot is then read directly.
            Assert.True(Until(() => Label("BundleDetailPopup(Clone)/scrollPanel/StoryTab/StoryGrid/00001/Label") == "Orchard at Dusk"));
            Assert.Equal("The Lighthouse Keeper", Label("BundleDetailPopup(Clone)/scrollPanel/StoryTab/StoryGrid/00000/Label"));
            Do("tap BundleDetailPopup(Clone)/CloseButton");
            Assert.True(Until(() => !Shows("BundleDetailPopup(Clone)")));

            // A coupon link without its type and a set link without its id open nothing.
            int details = Requests("/api/get_coupon_detail_api.php");
            Do("tap CouponWithoutType");
            Do("tap SetWithoutId");
            Do("wait 1");
            // Neither popup opened after a second, for either of the two links without their ids.
            Assert.False(Shows("CouponDetailPopup(Clone)") || Shows("BundleDetailPopup(Clone)"));
            Assert.Equal(details, Requests("/api/get_coupon_detail_api.php"));

            Do("tap Missions");
            // The missions link opens the challenge popup, where "Top up once" is slot 00001 and
            // "Read one chapter" is 00000.
            Assert.True(Until(() => Label("ChallengePopup(Clone)/ChallengeMenu/ScrollPanel/NormalChallengeContainer/Grid/00001/Name/Label") == "Top up once"));
            Assert.Equal("Read one chapter", Label("ChallengePopup(Clone)/ChallengeMenu/ScrollPanel/NormalChallengeContainer/Grid/00000/Name/Label"));
        }

        [Fact]
        public void AWebPagesMovieLinkPlaysItAndHomeOpensThePageAgain()
        {
            OpenFeaturePage();
            // A trailer link without its movie plays nothing.
            Do("tap TrailerWithoutMovie");
            Do("wait 1");
            Assert.False(Shows("DownloadMoviePanel(Clone)"));
            // Home stays the active scene, so no movie scene was entered either.
            Assert.Equal("HomeScene", EngineHost.ActiveScene);

            bool sawMovie = false;
            Do("tap OrchardTrailer");
            // The OR-assignment runs on every round, so sawMovie latches true once MovieScene has
            // been seen; because && stops early, the whole condition is true only after the movie
            // has played and Home shows the page again with the other trailer's link.
            Assert.True(Until(() => (sawMovie |= EngineHost.ActiveScene == "MovieScene") && EngineHost.ActiveScene == "HomeScene" && Shows("HarborTrailer")));
            // The trailer is saved under persistentDataPath in movie/webview_movie, named after
            // the trailer.
            Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/movie/webview_movie/orchard_trailer.mp4"));
            // Reset so that the first trailer's movie scene does not satisfy the second trailer's
            // wait.
            sawMovie = false;
            Do("wait 2");
            Do("tap HarborTrailer");
            Assert.True(Until(() => (sawMovie |= EngineHost.ActiveScene == "MovieScene") && EngineHost.ActiveScene == "HomeScene" && Shows("OrchardTrailer")));
            Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/movie/webview_movie/harbor_trailer.mp4"));
        }

        [Fact]
        public void TitlePageListsEachCharactersStoriesAndGoesOnReading()
        {
            ToHome();
            UserState user;
            // The user is found from the last request that carried a dlap_uid, and the list is
            // read under a lock on Server.Received.
            lock (Server.Received) user = Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid"));
            user.TitleContinue["1"] = 10102;   // Harbor Lights was read up to chapter 2
            // The continue point for story 101 is set to 10102 as well, matching the title's entry
            // above.
            user.GstoryContinue["101"] = 10102;
            Do("tap UIRoot/MainCamera/ScrollPanel/Tabs/SearchTab");
            // Home is already open from above, so the tab is tapped directly and the tag button is
            // awaited.
            Assert.True(Until(() => Shows("Search/_titleGrid/_titleBase(Clone)/_root/#Seaside/Btn")));
            Do("tap Search/_titleGrid/_titleBase(Clone)/_root/#Seaside/Btn");
            Assert.True(Until(() => Shows("Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/Background")));
            Do("tap Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/Background");
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene" && Shows("TopContainer/PrologueButtonGrid/0")));
            // The [ffffff] prefix is NGUI colour markup, which stays in the label's text and so in
            // the expected string; chapter 2 follows from the 10102 set above.
            Assert.Equal("[ffffff]Continue from: Chapter 2: The key", Label("TopContainer/PrologueButtonGrid/0/ContinueTitleLabel"));

            // The main story: the title's two characters, each with their stories.
            const string Main = "MainContainer/";
            Do("tap ControllPanel/Tabs/MainTab");
            Assert.True(Until(() => Label(Main + "StoryGrid/000/Name") == "Harbor Lights"));
            Assert.Equal("Mina Calder", Label(Main + "CharaContainer/CharaButton/Name"));
            // The count shows the total of two characters for this title.
            Assert.Equal("/2", Label(Main + "CharaContainer/CountMax"));
            Assert.False(Shows(Main + "StoryGrid/000/ExchangeButton"));   // a free story is only read
            // The second character's picture is wired to OnTapChara(1): it looks up that character, not a story of the first.
            Assert.Null(Record.Exception(() => PlayerCommands.Resolve("MainContainer").GetComponent<TitleMainContainer>().OnTapChara(1)));
            Do("tap " + Main + "CharaContainer/RightButton");
            // The right button moves to the second character, whose first story heads the grid.
            Assert.True(Until(() => Label(Main + "StoryGrid/000/Name") == "The Lighthouse Keeper"));
            Assert.Equal("Theo Varga", Label(Main + "CharaContainer/CharaButton/Name"));
            // The character's picture opens the introduction popup, which is closed before the
            // story's buttons are checked.
            Do("tap " + Main + "CharaContainer/CharaButton");
            Assert.True(Until(() => Shows("CharaIntroductionPopup(Clone)")));
            Do("tap CharaIntroductionPopup(Clone)/CloseButton");

            // A play-limited story offers no read or unlock button: its detail leads.
            Assert.False(Shows(Main + "StoryGrid/000/ReadButton") || Shows(Main + "StoryGrid/000/ExchangeButton"));

            // Back on the top, "continue" starts the chapter the reading stopped at.
            Do("tap ControllPanel/Tabs/TopTab");
            // Back on the top tab, the continue button in prologue slot 0 is tapped.
            Do("tap TopContainer/PrologueButtonGrid/0");
            // The scene name is matched by prefix, and at least one script request must have been
            // made.
            Assert.True(Until(() => EngineHost.ActiveScene.StartsWith("StoryScene") && Requests("/api/get_script_api.php") > 0));
            // The script asked for is 10102, the chapter stored on the user at the start.
            Assert.Equal("10102", Server.ReceivedOn("/api/get_script_api.php").Last().Param("scenario_id"));
        }

        [Fact]
        public void TitlePageFavouriteTurnsOnThenOffAndUnlockingOffersACoupon()
        {
            ToSearchTab();
            Do("tap Search/_titleGrid/_titleBase(Clone)/_root/#Fantasy/Btn");
            // The #Fantasy tag finds The Clockwork Orchard, the title used for favourites and
            // unlocking here.
            Assert.True(Until(() => Label("Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/_text_Title/Root/Title") == "The Clockwork Orchard"));
            Do("tap Search/_tab_title/container/_Grid/_ItemPrefab(Clone)/Background");
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene" && Shows("TopContainer")));
            Assert.Equal("The Clockwork Orchard", Label("HeaderFooterPanel/header/SceneNameLabel"));

            const string FavouriteApi = "/api/title_favorite_api.php";
            int before = Requests(FavouriteApi);
            Do("tap ControllPanel/Tabs/FavoriteButton");
            // The wait is on the request count rising by one, since the favourite state is checked
            // through the requests.
            Assert.True(Until(() => Requests(FavouriteApi) == before + 1));
            // Each favourite tap also brings up a web view popup, which has to be closed before
            // the button can be tapped again.
            Assert.True(Shows("WebViewPopup(Clone)"));
            Do("wait 1");
            Do("tap WebViewPopup(Clone)/CloseButton");
            Do("tap ControllPanel/Tabs/FavoriteButton");
            Assert.True(Until(() => Requests(FavouriteApi) == before + 2));
            // The flag sent is the state before the tap: off, then on.
            var sent = Server.ReceivedOn(FavouriteApi).Skip(before).Select(r => r.Param("favorite_flag") + "/" + r.Param("title_id")).ToArray();
            // Both requests are for title 2, with flag 0 and then 1.
            Assert.Equal(new[] { "0/2", "1/2" }, sent);

            // Unlocking asks the server for the story's coupons: with one, the coupon is offered first.
            const string Main = "MainContainer/";
            Do("tap ControllPanel/Tabs/MainTab");
            // The second character's first story is Orchard at Dusk, a story that can be unlocked.
            Do("tap " + Main + "CharaContainer/RightButton");
            Assert.True(Until(() => Label(Main + "StoryGrid/000/Name") == "Orchard at Dusk"));
            // The exchange button carries a sale marker.
            Assert.True(Shows(Main + "StoryGrid/000/ExchangeButton/SaleObject"));
            Do("tap " + Main + "StoryGrid/000/ExchangeButton");
            Assert.True(Until(() => Shows("GstoryExchangeCouponPopup(Clone)")));
            // The coupon list is requested for story id 202.
            Assert.Equal("202", Server.ReceivedOn("/api/get_coupon_list_api.php").Last().Param("m_gstory_id"));
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            // Closing the coupon offer leads on to the exchange popup, where the story title is
            // wrapped in quotes.
            Assert.True(Until(() => Label("GstoryExchangePopup(Clone)/StoryTitleLabel") == "\"Orchard at Dusk\""));
        }
    }
}
