/*
 * Drives the story detail popup through the UI and checks each way a chapter can be opened:
 * points, a half-price coupon, a member story ticket, an ad, a bundle, a reading ticket, a gift,
 * play-limited early release and the beginner ticket. Each test reaches Home, opens a story
 * through a helper (OpenHarborLights, NextStory, OpenFromHome or ChooseTheBeginnerTicket), then
 * taps objects by hierarchy path and waits for labels with Until. Results are checked three ways:
 * on screen, in the parameters of the last server request (LastParam and Requests), and in the
 * user record from CurrentUser. Several point sums assume the user reaches Home with 55 points, as
 * the exchange and ticket tests assert.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Story detail and the ways to unlock a chapter.
    public class StoryDetailTests
    {
        /// <summary>
        /// Hierarchy path of the detail popup's scroll panel; every detail lookup below is built on
        /// it, so a renamed popup or panel only needs changing here and in Info.
        /// </summary>
        const string Detail = "StoryDetailPopup(Clone)/scrollPanel/";
        /// <summary>
        /// Path of the information panel inside Detail. It holds the story label and the numbered
        /// buttons (Button0 to Button3, ButtonBestStory) whose labels the tests read.
        /// </summary>
        const string Info = Detail + "InformationPanel/";

        // Home's first announce banner opens the detail of "Harbor Lights"; its tutorial is tapped away.
        static void OpenHarborLights(params int[] readChapters)
        {
            ToHome();
            // The chapters are marked read before the banner is tapped, so the detail is built
            // with them already read. The album test passes 1011 and 1012 to release the first two
            // pictures.
            CurrentUser().ReadChapters.UnionWith(readChapters);
            Do("tap Announce/BannerGrid/0");
            // The title label is the signal that the detail for the tapped banner has loaded.
            // Later lookups would find nothing before that, so the tutorial taps come after this
            // wait.
            Assert.True(Until(() => Label(Info + "StoryLabel") == "Harbor Lights"));
            Do("tap StoryDetailPopup(Clone)/TutorialPanel/Background");
            Do("tap StoryDetailPopup(Clone)/TutorialPanel/Background");
        }

        /// <summary>
        /// Taps the detail's next-story button and waits for the given title. It only works while a
        /// detail is open, and the caller passes the title the next story is expected to have.
        /// </summary>
        static void NextStory(string name)
        {
            Do("tap " + Detail + "NextPanel/NextStoryButton");
            Assert.True(Until(() => Label(Info + "StoryLabel") == name));
        }

        /// <summary>
        /// Walks the detail of "Harbor Lights" (gstory 101): chapter labels, review count, album,
        /// favourite, best-story rank, the title guide, and paging to the next story and back.
        /// </summary>
        [Fact]
        public void DetailShowsTheStoryAndItsButtonsWork()
        {
            OpenHarborLights();
            Assert.Equal("Chapter 1: Lights out\n(Free chapter)", Label(Detail + "StoryTab/StoryGrid/01/Label"));
            // As many reviews as its review list holds: the data set's two and those users wrote.
            Assert.Equal("Reviews (" + (2 + Server.UserReviews.Count(r => (int)r["m_gstory_id"] == 101)) + ")", Label(Info + "ReviewButton/Label"));
            // The album tab shows a first thumbnail even though no chapter was passed as read; the
            // album test adds read chapters to release pictures.
            Assert.True(Shows(Detail + "AlbumTab/ThumbnailGrid/01"));
            Assert.False(Shows(Detail + "PreviousPanel"));   // the first story of its title has none before it

            // Favourite: the server gets the flag before the tap and answers the new one.
            Do("tap " + Info + "Button3");
            Assert.True(Until(() => Label(Info + "Button3/Label") == "Remove from cart"));
            // The favourite is checked on the user's server-side record under the story id as a
            // string key, not only on the relabelled button.
            Assert.Equal(1, CurrentUser().GstoryFavorites["101"]);

            // A closed list means the Best2 tap below only works once ButtonBestStory has opened
            // the panel.
            Assert.False(Shows(Info + "BestStoryPanel"));   // the list opens on its button
            Do("tap " + Info + "ButtonBestStory");
            Do("tap " + Info + "BestStoryPanel/BestListPopup/Best2");
            // Requests is checked first so that LastParam is only read once at least one
            // registration request has been sent. The rank chosen is Best2, sent as "2" on the
            // next line.
            Assert.True(Until(() => Requests("/api/best_story_regist_api.php") > 0 && LastParam("/api/best_story_regist_api.php", "gstory_id") == "101"));
            Assert.Equal("2", LastParam("/api/best_story_regist_api.php", "rank"));
            Do("tap " + Info + "Button0");
            Assert.Contains("/webview/common_title.php?", Object.FindObjectOfType<WebViewObject>().Url);
            Do("tap WebViewPopup(Clone)/CloseButton");

            // Next: a paid story with a free first chapter; previous goes back.
            NextStory("The Lighthouse Keeper");
            // The price on Button2 matches the price shown for chapter 2 on the next line, because
            // chapter 1 of this story is free.
            Assert.Equal("30 pt", Label(Info + "Button2/Label"));
            Assert.Equal("Chapter 2: The visitor\n(30 pt)", Label(Detail + "StoryTab/StoryGrid/02/Label"));
            // Favourite state is per story: the next story starts unfavourited, and going back
            // shows that 101 kept its flag.
            Assert.Equal("Add to cart", Label(Info + "Button3/Label"));
            Do("tap " + Detail + "PreviousPanel/PreviousStoryButton");
            Assert.True(Until(() => Label(Info + "StoryLabel") == "Harbor Lights"));
            Assert.Equal("Remove from cart", Label(Info + "Button3/Label"));
            Assert.True(Shows(Info + "ButtonBestStory/MarkSprite"));   // the rank chosen is kept, until "Not set" is chosen
            Do("tap " + Info + "ButtonBestStory");
            Do("tap " + Info + "BestStoryPanel/BestListPopup/Unselected");
            // Choosing "Unselected" sends rank "0", and the button returns to its default sprite.
            // The wait covers both the request and the sprite change.
            Assert.True(Until(() => LastParam("/api/best_story_regist_api.php", "rank") == "0" && Shows(Info + "ButtonBestStory/DefaultSprite")));

            // The title guide, a page of the code's own web host, comes from the server stand-in: the guide of the story's
            // title, whose links act.
            Do("tap " + Info + "Button0");
            // The last root that carries a WebViewObject is taken as the newest guide, so an
            // earlier web view still in the root list is not picked by mistake.
            WebViewObject guide = EngineHost.Roots().Last(r => r.TryGetComponent(out WebViewObject _)).GetComponent<WebViewObject>();
            Assert.StartsWith("https://webview-host.example/webview/common_title.php?", guide.Url);
            // Do("tree ...") returns a text dump of the guide's hierarchy, and the test matches
            // the heading line in it.
            Assert.Contains("Heading \"Guide: Lanterns over Harbor Street\"", Do("tree " + guide.name));
            Do("tap " + guide.name + "/TitlePage");
            // A link in the guide changes scene. Both the scene name and the header title are
            // awaited, so the test passes only after the title scene has shown the guide's title.
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene" && Label("HeaderFooterPanel/header/SceneNameLabel") == "Lanterns over Harbor Street"));
        }

        /// <summary>
        /// Buys chapter 2 of "The Lighthouse Keeper" with points: 30 pt from 55 leaves 25. Tapping
        /// the chapter afterwards starts it in the novel story scene.
        /// </summary>
        [Fact]
        public void PointsUnlockAStoryAndReadStartsIt()
        {
            OpenHarborLights();
            NextStory("The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            // The coupon offer opens first. Closing it leads to the exchange popup, where the
            // point route is chosen.
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            Do("tap GstoryExchangePopup(Clone)/PointButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "30 pt"));
            // The user holds 55 pt and the item costs 30, so the expected balance is 55 − 30 = 25,
            // checked in the message and in the header on the next lines.
            Assert.Equal("55 pt", Label("ExchangePopup(Clone)/ExchangeContainer/OwnPoint"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == "Exchanged. You now have 25 pt."));
            Assert.Equal("25", Label("HeaderFooterPanel/header/PointLabel"));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            // After the message closes, the grid relabels chapter 2 as unlocked and Button2
            // changes from a price to "Continue reading".
            Assert.True(Until(() => Label(Detail + "StoryTab/StoryGrid/02/Label") == "Chapter 2: The visitor\n(Unlocked)"));
            Assert.Equal("Continue reading", Label(Info + "Button2/Label"));

            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel"));
            // Reading the unlocked chapter requests its script; 10202 is the scenario id the tests
            // expect for this chapter.
            Assert.Equal("10202", LastParam("/api/get_script_api.php", "scenario_id"));
        }

        /// <summary>
        /// Orchard at Dusk's chapter 2 costs 50, and the user is given 20 in total. The exchange
        /// popup reports the shortfall, and its button sends the user to the shop instead of
        /// buying.
        /// </summary>
        [Fact]
        public void TooFewPointsOpenTheShopInsteadOfExchanging()
        {
            ToHome();
            CurrentUser().FreePoint = 20;
            CurrentUser().ChargePoint = 0;
            // Orchard at Dusk's second chapter costs 50.
            const string banner = "FreeContainer/Free/contentsTable/0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/04";
            Assert.True(Until(() => Shows(banner)));
            Do("tap " + banner);
            Assert.True(Until(() => Label(Info + "StoryLabel") == "Orchard at Dusk"));
            // Tapping a priced chapter in the grid opens the exchange popup directly; there is no
            // Button2 step here.
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/MessageLabel") == "Not enough to exchange"));
            Assert.Equal("20 pt", Label("ExchangePopup(Clone)/ExchangeContainer/OwnPoint"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ShopPopup(Clone)")));
            // The shop opening must leave the user's purchases and points untouched: story 202 is
            // not owned and the balance stays 20.
            Assert.DoesNotContain(202, CurrentUser().PurchasedGstories);
            Assert.Equal(20, CurrentUser().Points);
        }

        // A story banner of Home's free tab, by its place in the "Popular stories" row.
        static void OpenFromHome(string banner, string name)
        {
            // The banners sit in one grid under Home's free tab, addressed by index: "02" opens
            // The Lighthouse Keeper and "04" opens Orchard at Dusk in these tests.
            string path = "FreeContainer/Free/contentsTable/0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/" + banner;
            // The banner may not be shown right after Home loads, so the test waits before tapping
            // it.
            Assert.True(Until(() => Shows(path)));
            Do("tap " + path);
            Assert.True(Until(() => Label(Info + "StoryLabel") == name));
        }

        /// <summary>
        /// Uses the half-price coupon on Orchard at Dusk. The coupon halves the pre-sale price (60
        /// → 30), so 55 pt leaves 25. After that the coupon is gone, both from the next story's
        /// unlock and from the campaign page.
        /// </summary>
        [Fact]
        public void AHalfPriceCouponUnlocksAStoryOnce()
        {
            ToHome();
            OpenFromHome("04", "Orchard at Dusk");
            Do("tap " + Info + "Button2");
            Assert.Equal("Coupons apply to the price before the sale (60 pt).", Label("GstoryExchangeCouponPopup(Clone)/AttentionLabel"));
            Do("tap GstoryExchangeCouponPopup(Clone)/ExchangeButton");
            Assert.True(Until(() => Label("CouponStoryListPopup(Clone)/couponPanel/Grid/0000/Name") == "Half-price story coupon"));
            // Each row gets its own coupon's image.
            Assert.True(Until(() => new[] { "0000", "0001" }.All(row => PlayerCommands.Resolve("CouponStoryListPopup(Clone)/couponPanel/Grid/" + row + "/Texture").GetComponent<UITexture>().mainTexture != null)));

            // Deciding before choosing a coupon only asks for one.
            Do("tap CouponStoryListPopup(Clone)/SelectButton");
            // The message label text starts with "[0e1438]", which the tests match as part of the
            // label text here and in every MessageSmallPopup check.
            Assert.Equal("[0e1438]Choose a coupon first.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");

            Do("tap CouponStoryListPopup(Clone)/couponPanel/Grid/0000/TapField");
            Do("tap CouponStoryListPopup(Clone)/SelectButton");
            // Half the price before the sale.
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "30 pt"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == "Exchanged. You now have 25 pt."));
            // The exchange request carries the chosen coupon's item id, "901" for the coupon in
            // row 0000, alongside the story bought.
            Assert.Equal("901", LastParam("/api/post_exchange_item_api.php", "coupon_m_get_item_id"));
            // Story 202 is now owned and points went 55 → 25, the same balance as the plain 30 pt
            // exchange.
            Assert.Contains(202, CurrentUser().PurchasedGstories);
            Assert.Equal(25, CurrentUser().Points);

            // Used up: the next story's unlock offers no coupon.
            Tap("ExchangePopup(Clone)/MessageContainer/CloseButton");
            Tap("StoryDetailPopup(Clone)/CloseButton");
            OpenFromHome("02", "The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            // The exchange popup for the next story opens without the coupon popup in front of it.
            // This is the check that the coupon was used up.
            Assert.True(Until(() => Label("GstoryExchangePopup(Clone)/StoryTitleLabel") == "\"The Lighthouse Keeper\""));
            Assert.False(Shows("GstoryExchangeCouponPopup(Clone)"));

            // Nor does the campaign page's coupon link at the next start (which loads the campaigns): its popup closes.
            CurrentUser().SetTutorial(0, 1, 1);   // past the first-run tutorial
            Start(keepData: true);
            Do("tap TransferPopup(Clone)/CloseButton");   // a buyer is reminded of the transfer, then of the birthday
            Do("tap PopupPanel/WebViewPopup(Clone)/CloseButton");
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
            // Clears Home's start-up popups so the footer taps below reach My Page.
            CloseHomePopups();
            Tap("HeaderFooterPanel/footer/MypageButton");
            Tap("ScrollPanel/BlockButton/SideGrid/Campaign");
            Tap("CampaignListPopup(Clone)/campaignPanel/TitleGrid/1/Button");
            Tap("CampaignPopup(Clone)/scrollPanel/CampaignGrid/1");
            Tap("HalfPriceCoupon");
            // Tapping the coupon link on the campaign page opens no coupon detail, because the
            // user no longer holds the coupon.
            Assert.False(Shows("CouponDetailPopup(Clone)"));
        }

        /// <summary>
        /// Without the subscription, the ticket button's collider is off. With one month of it, the
        /// single member ticket unlocks story 102 and leaves the points untouched.
        /// </summary>
        [Fact]
        public void AMemberTicketUnlocksAStoryAndANonMemberCannotUseOne()
        {
            ToHome();
            OpenFromHome("02", "The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            // Do reports "collider is off" when the target cannot receive the tap. This is how the
            // test proves a non-member cannot start the ticket exchange.
            Assert.Contains("collider is off", Do("tap GstoryExchangePopup(Clone)/TicketButton"));
            Do("tap GstoryExchangePopup(Clone)/CloseButton");
            // Closing both popups means the next OpenFromHome rebuilds the detail after the
            // subscription change.
            Do("tap StoryDetailPopup(Clone)/CloseButton");

            // A member (one month of the plan) with one story ticket.
            CurrentUser().SubscriptionMonths = 1;
            OpenFromHome("02", "The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            Do("tap GstoryExchangeCouponPopup(Clone)/CloseButton");
            Do("tap GstoryExchangePopup(Clone)/TicketButton");
            Assert.True(Until(() => Shows("GstoryExchangeTicketPopup(Clone)")));
            Do("tap GstoryExchangeTicketPopup(Clone)/ExchangeButton");
            Assert.True(Until(() => Shows("MessageSmallPopup(Clone)")));
            // The user starts with one member ticket and has none left: the unlock consumed
            // exactly one.
            Assert.Equal(0, CurrentUser().MemberStoryTickets);
            Assert.Contains(102, CurrentUser().PurchasedGstories);
            // Points stay at 55, so the ticket, not points, paid for story 102.
            Assert.Equal(55, CurrentUser().Points);
        }

        // The ad chapter of a novel story, found by search: the ad watched opens it and it reads in novel mode.
        [Fact]
        public void WatchingAnAdStartsARewardChapter()
        {
            // Search is opened from Home's tabs. The first result for "harvest" leads to Harvest
            // Evening's detail, whose first chapter is offered for an ad.
            ToHome();
            Do("tap UIRoot/MainCamera/ScrollPanel/Tabs/SearchTab");
            Do("tap Search/_Tab_Search/TabInActive");
            Do("type Search/_InputField harvest");
            Do("tap Search/_InputField/ButtonSearch");
            // Search results arrive as cloned item prefabs. The test waits for the first one
            // before tapping its background.
            Assert.True(Until(() => Shows("Search/_tab_story/container/_Grid/_ItemPrefab(Clone)")));
            Do("tap Search/_tab_story/container/_Grid/_ItemPrefab(Clone)/Background");
            Assert.True(Until(() => Label(Detail + "StoryTab/StoryGrid/01/Label") == "Chapter 1: The lantern walk\n(Watch an ad)"));
            Do("tap " + Detail + "StoryTab/StoryGrid/01");
            // The reward popup names the story in its question, so this also checks that the right
            // story was tapped.
            Assert.True(Until(() => Label("RewardPopup(Clone)/mPlayRewardContainer/MessageLabel") == "Watch a short ad to read Harvest Evening?"));
            Do("tap RewardPopup(Clone)/mPlayRewardContainer/mPlayRewardButton");
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonOk")));
            Do("wait 1");
            // The sample name fills the name prompt, and ButtonOk then starts the chapter.
            Do("tap NameInputPopup(Clone)/ButtonSample");
            Do("tap NameInputPopup(Clone)/ButtonOk");
            // The wait covers both the novel-mode scene and its first line of text, so the chapter
            // has really started and not just loaded the scene.
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode"
                && Label("Controller/_TextLabel") == "On the last evening of harvest week, the valley carries its lanterns into the orchard."));
            // The reward request names exchange item "505" and the script request names scenario
            // "20401". These are the ids the tests expect for this ad chapter.
            Assert.Equal("505", LastParam("/api/reward_play_api.php", "m_exchange_item_id"));
            Assert.Equal("20401", LastParam("/api/get_script_api.php", "scenario_id"));
        }

        /// <summary>
        /// With 100 free points, the Dusk &amp; Lighthouse bundle costs 70 and leaves 30. It
        /// unlocks both stories 102 and 202, and afterwards its exchange button is masked and no
        /// longer tappable.
        /// </summary>
        [Fact]
        public void ABundleUnlocksItsStoriesForLessAndCountsWhatIsOwned()
        {
            ToHome();
            CurrentUser().FreePoint = 100;
            OpenFromHome("04", "Orchard at Dusk");
            // The balloon on Button1 names the bundle, and tapping it opens the bundle detail. Its
            // grid lists The Lighthouse Keeper first (00000) and Orchard at Dusk second (00001).
            Assert.Equal("Also in the Dusk & Lighthouse set", Label(Info + "Button1/BalloonObject/BalloonLabel"));
            Do("tap " + Info + "Button1");
            Assert.True(Until(() => Label("BundleDetailPopup(Clone)/scrollPanel/StoryTab/StoryGrid/00001/Label") == "Orchard at Dusk"));
            Assert.Equal("The Lighthouse Keeper", Label("BundleDetailPopup(Clone)/scrollPanel/StoryTab/StoryGrid/00000/Label"));
            Do("tap BundleDetailPopup(Clone)/scrollPanel/InformationPanel/Button2");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "70 pt"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == "Exchanged. You now have 30 pt."));
            Assert.Contains(102, CurrentUser().PurchasedGstories);
            Assert.Contains(202, CurrentUser().PurchasedGstories);

            // Once bought, the bundle cannot be exchanged again.
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            // The mask over the information panel marks the bundle as owned, and the next line
            // shows its Button2 no longer takes taps.
            Assert.True(Until(() => Shows("BundleDetailPopup(Clone)/scrollPanel/InformationPanel/Mask")));
            Assert.Contains("collider is off", Do("tap BundleDetailPopup(Clone)/scrollPanel/InformationPanel/Button2"));
            Assert.Equal(30, CurrentUser().Points);
        }

        /// <summary>
        /// Buys a day pass in the shop through the store service and opens its title and story
        /// lists from the header. A paid chapter of a listed story then reads as free, with no
        /// points spent.
        /// </summary>
        [Fact]
        public void TheReadingTicketOpensItsTitlesStoriesAndNotOthers()
        {
            // A day pass bought in the shop (the store stand-in told this purchase is paid).
            ToHome();
            Do("wait 5");
            Do("tap HeaderFooterPanel/header/PointLabel");
            // The shop asks for age verification first. AgeType3Button answers it and the menu
            // opens after a short wait.
            Assert.True(Until(() => Shows("ShopPopup(Clone)/AgeVerify")));
            Do("tap ShopPopup(Clone)/AgeVerify/AgeType3Button");
            Do("wait 2");
            Do("tap ShopPopup(Clone)/ShopMenu/TabPanel/ShopTab/UnlimitedTicketTab");
            const string pass = "ShopPopup(Clone)/ShopMenu/ShopScroll/TicketContainer/000/";
            Assert.True(Until(() => Label(pass + "Name") == "Day Pass (24 hours)"));
            // The purchase result is set before the buy tap so the store service has it ready when
            // the shop asks.
            Sdk.StoreService.SetPurchase("ticket_24h");
            Do("tap " + pass + "BuyButton");
            // Both conditions must hold: the ticket is on the user record, and the store no longer
            // counts the purchase as unfinished.
            Assert.True(Until(() => CurrentUser().UnlimitedTicket != null && !Sdk.StoreService.IsUnfinished("ticket_24h")));
            // Resets the store service after the purchase completes, so the queued day-pass
            // purchase does not carry into later steps.
            Sdk.StoreService.Reset();
            Do("tap ShopPopup(Clone)/CloseButton");
            Do("tap HeaderFooterPanel/footer/HomeButton");
            // The label may still be null while the header builds; ?. and == true turn that into
            // false rather than a null reference exception.
            Assert.True(Until(() => Label("HeaderFooterPanel/header/UnlimitedTicketLabel")?.EndsWith("left") == true));
            Do("tap HeaderFooterPanel/header/UnlimitedTicketLabel/UnlimitedTicketBack");
            const string titles = "UnlimitedTicketTitlePopup(Clone)/scrollPanel/TitleGrid/";
            Assert.True(Until(() => Label(titles + "001/Label") == "The Clockwork Orchard"));
            // The pass lists two titles, Lanterns over Harbor Street at 000 and The Clockwork
            // Orchard at 001. Its stories under the first title are Harbor Lights and The
            // Lighthouse Keeper.
            Assert.Equal("Lanterns over Harbor Street", Label(titles + "000/Label"));
            Do("tap " + titles + "000/Button");
            const string stories = "UnlimitedTicketPopup(Clone)/scrollPanel/StoryGrid/";
            Assert.True(Until(() => Label(stories + "001/Label") == "The Lighthouse Keeper"));
            Assert.Equal("Harbor Lights", Label(stories + "000/Label"));

            // A paid chapter of a story on the ticket reads without an exchange.
            Do("tap " + stories + "001/Button");
            Assert.True(Until(() => Label(Detail + "StoryTab/StoryGrid/02/Label") == "Chapter 2: The visitor\n(Free chapter)"));
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel" && Requests("/api/get_script_api.php") > 0 && LastParam("/api/get_script_api.php", "scenario_id") == "10202"));
            // The balance is still 55, so reading the ticketed chapter cost nothing.
            Assert.Equal(55, CurrentUser().Points);
        }

        /// <summary>
        /// Gives the user reading ticket id 1 and opens Orchard at Dusk, a story outside that
        /// ticket's list. Its chapter 2 keeps its 50 pt price.
        /// </summary>
        [Fact]
        public void AStoryOffTheReadingTicketKeepsItsPrice()
        {
            ToHome();
            CurrentUser().GiveUnlimitedTicket(1, "Day Pass", 24);
            // The app learns of the ticket from the server's next reply: the detail, opened again, asks for its stories.
            OpenFromHome("04", "Orchard at Dusk");
            Do("tap StoryDetailPopup(Clone)/CloseButton");
            OpenFromHome("04", "Orchard at Dusk");
            Assert.Equal("1", LastParam("/api/get_unlimited_ticket_story_list_api.php", "m_unlimited_ticket_id"));
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            // The exchange still shows 50 pt, the sale price, so the ticket did not make this
            // chapter free.
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "50 pt"));
        }

        /// <summary>
        /// Gifts stories to the support id read from My Page. An id matching no user gets the error
        /// message; The Lighthouse Keeper costs 30 pt, and Orchard at Dusk is gifted at its 60 pt
        /// pre-sale price with the sale note shown.
        /// </summary>
        [Fact]
        public void AStoryIsGiftedBySupportIdAndAnUnknownIdIsRefused()
        {
            ToHome();
            Do("tap HeaderFooterPanel/footer/MypageButton");
            // The support id label is read only once it exists; before My Page loads, Label
            // returns null.
            Assert.True(Until(() => Label("ScrollPanel/Button/HeightGrid/SupportId/Id") != null));
            string friendId = Label("ScrollPanel/Button/HeightGrid/SupportId/Id");
            UserState friend = CurrentUser();

            OpenHarborLights();
            NextStory("The Lighthouse Keeper");
            Do("tap " + Detail + "SNSPanel/GiftButton");
            Assert.Equal("[0e1438]Send \"The Lighthouse Keeper\" as a gift?", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            const string gift = "GiftPopup(Clone)/";
            Do("type " + gift + "Gift/SupportIdInput/LabelSupportId 39393939");
            Do("tap " + gift + "Gift/Button");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]" + Message.SupportIdErrorMessage));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");

            Do("type " + gift + "Gift/SupportIdInput/LabelSupportId " + friendId);
            Do("tap " + gift + "Gift/Button");
            Assert.True(Until(() => Label(gift + "Confirm/UseCoins/Detail") == "30 pt (you have 55 pt)"));
            Assert.Equal("Lanterns over Harbor Street: The Lighthouse Keeper", Label(gift + "Confirm/GiftStory/Detail"));
            Assert.False(Shows(gift + "Confirm/UseCoins/Exception"));   // not on sale: no sale note
            Do("tap " + gift + "Confirm/Button");
            Assert.True(Until(() => Label("GiftCompletePopup(Clone)/Label") == "Your gift has been sent."));
            Assert.Contains(102, friend.PurchasedGstories);
            Assert.Equal(25, CurrentUser().Points);

            // A story on sale (50 pt, 60 before) is gifted at its price before the sale, as the note says.
            CurrentUser().FreePoint += 35;
            Do("tap GiftCompletePopup(Clone)/CloseButton");
            Do("tap StoryDetailPopup(Clone)/CloseButton");
            OpenFromHome("04", "Orchard at Dusk");
            Do("tap " + Detail + "SNSPanel/GiftButton");
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            Do("type " + gift + "Gift/SupportIdInput/LabelSupportId " + friendId);
            Do("tap " + gift + "Gift/Button");
            Assert.True(Until(() => Label(gift + "Confirm/UseCoins/Detail") == "60 pt (you have 60 pt)"));
            Assert.True(Shows(gift + "Confirm/UseCoins/Exception"));
            Do("tap " + gift + "Confirm/Button");
            Assert.True(Until(() => Label("GiftCompletePopup(Clone)/Label") == "Your gift has been sent."));
            Assert.Equal(0, CurrentUser().Points);
        }

        /// <summary>
        /// Story 102 is marked owned, so Button3 offers a bulk download. It fetches the script list
        /// for 102, reports 2/2, and writes both chapter files under the persistent data path.
        /// </summary>
        [Fact]
        public void AnOwnedStoryDownloadsAllItsChaptersAtOnce()
        {
            ToHome();
            CurrentUser().PurchasedGstories.Add(102);
            OpenFromHome("02", "The Lighthouse Keeper");
            Assert.Equal(Message.StoryDownload, Label(Info + "Button3/Label"));

            Do("tap " + Info + "Button3");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]" + Message.BulkDownloadComp));
            Assert.Equal("2/2", Label("BulkStoryDownloadPanel(Clone)/countInfo"));
            Assert.Equal("102", LastParam("/api/get_script_list_api.php", "gstory_id"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Assert.True(Until(() => Label(Info + "Button3/Label") == Message.ReStoryDownload));
            string story = System.IO.Path.Combine(Application.persistentDataPath, "Story", "1", "102");
            // GetFiles gives no fixed order, so the names are sorted before the comparison with
            // the two expected chapter files.
            Assert.Equal(new[] { "910201.bytes", "910202.bytes" }, System.IO.Directory.GetFiles(story).Select(System.IO.Path.GetFileName).OrderBy(f => f));
        }

        /// <summary>
        /// With chapters 1 and 2 read, thumbnail 01 saves a picture, 02 plays a movie and returns
        /// to Home, and the unreleased 03 cannot be tapped.
        /// </summary>
        [Fact]
        public void TheDetailsAlbumSavesAPicturePlaysAMovieAndKeepsALockedOneShut()
        {
            OpenHarborLights(1011, 1012);   // chapters 1 and 2 read: their pictures are released, the 3rd's is not
            // Do returns "cannot be tapped" for thumbnail 03, whose chapter is unread.
            Assert.Contains("cannot be tapped", Do("tap " + Detail + "AlbumTab/ThumbnailGrid/03"));
            Do("tap " + Detail + "AlbumTab/ThumbnailGrid/01");
            Do("tap AlbumDownloadPopup(Clone)/PopupBackGround/SaveButton");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]" + Message.SavedMessage));
            // The saved file is named after story 101 and picture 1 under the Still folder of the
            // persistent data path.
            Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/Still/album_101_1.png"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("tap AlbumDownloadPopup(Clone)/CloseButton");

            // The movie plays in the movie scene, then Home comes back with the detail open again.
            bool sawMovie = false;
            Do("tap " + Detail + "AlbumTab/ThumbnailGrid/02");
            // `sawMovie |= ...` is evaluated on every check and stays true once MovieScene has
            // been seen. The condition therefore only passes if the movie scene ran before Home
            // came back with Harbor Lights' detail.
            Assert.True(Until(() => (sawMovie |= EngineHost.ActiveScene == "MovieScene") && EngineHost.ActiveScene == "HomeScene" && Label(Info + "StoryLabel") == "Harbor Lights"));
        }

        /// <summary>
        /// Chapter 2 of story 102 is on a wait that has just started. Releasing it early costs 10
        /// pt: with 5 pt the user is sent to the shop, and with 55 pt it opens, leaving 45, and is
        /// afterwards listed as unlocked.
        /// </summary>
        [Fact]
        public void APlayLimitedChapterOpensEarlyForPointsAndTooFewOffersTheShop()
        {
            ToHome();
            // The wait starts now, so the detail shows a time remaining on Button2 rather than an
            // open chapter.
            CurrentUser().PlayLimited[102] = System.DateTime.Now;
            CurrentUser().FreePoint = 5;
            OpenFromHome("02", "The Lighthouse Keeper");
            Assert.Equal("Read Chapter 2: The visitor", Label(Info + "Button2/Label"));
            Assert.EndsWith(" left", Label(Info + "Button2/Remaining"));

            Do("tap " + Info + "Button2");
            // The message is formatted with the cost 10 and the 5 pt owned, the same values the
            // test set.
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]" + string.Format(Message.TimeRelease_LackPt, 10, 5)));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            Assert.True(Until(() => Shows("ShopPopup(Clone)")));
            // Visiting the shop from the shortfall message spends nothing, and closing it returns
            // to the unchanged detail.
            Assert.Equal(5, CurrentUser().Points);
            Do("tap ShopPopup(Clone) OnCloseButton");
            Assert.True(Until(() => Label(Info + "Button2/Label") == "Read Chapter 2: The visitor"));

            CurrentUser().FreePoint = 55;
            Do("tap " + Info + "Button2");
            Assert.True(Until(() => Shows("ExchangePopup(Clone)/ExchangeContainer/LoveChoiceMessageLabel")));
            // The exchange pane alone, asking for the unlock with the points owned and left.
            Assert.Equal(string.Format(Message.TimeRelease_Confirm, 10, "Chapter 2: The visitor"), Label("ExchangePopup(Clone)/ExchangeContainer/MessageLabel"));
            Assert.Equal("55 pt", Label("ExchangePopup(Clone)/ExchangeContainer/OwnPoint"));
            Assert.Equal("45 pt", Label("ExchangePopup(Clone)/ExchangeContainer/DiffPoint"));
            // Only the exchange container is shown for this confirmation; neither message
            // container appears.
            Assert.False(Shows("ExchangePopup(Clone)/MessageContainer") || Shows("ExchangePopup(Clone)/MessageFreeStoryContainer"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "StoryScene" && Requests("/api/get_script_api.php") > 0 && LastParam("/api/get_script_api.php", "scenario_id") == "10202"));
            // The release request names the chapter as "1022". The script request that follows
            // asks for scenario "10202", as in the points test.
            Assert.Equal("1022", LastParam("/api/post_play_limit_release_api.php", "chapter_id"));
            Assert.Equal(45, CurrentUser().Points);

            // The next visit lists the chapter paid for as unlocked, not priced again; with every chapter open
            // nothing is offered for sale.
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonOk")));
            Do("wait 1");
            Do("tap NameInputPopup(Clone)/ButtonSample");
            Do("tap NameInputPopup(Clone)/ButtonOk");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && Shows("Controller/_panel")));
            // Finishing the chapter and confirming returns to Home with the story's detail open
            // again, where the labels are checked.
            Do("tap Controller/_panel/FinishButton");
            Do("tap Controller/_panel/_YesButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label(Info + "StoryLabel") == "The Lighthouse Keeper"));
            Assert.Equal("Chapter 2: The visitor\n(Unlocked)", Label(Detail + "StoryTab/StoryGrid/02/Label"));
            Assert.Equal("Continue reading", Label(Info + "Button2/Label"));
        }

        // A day after chapter 1 was read its wait is over: the next chapter plays from the detail without points.
        [Fact]
        public void APlayLimitedChapterOpensFreeOnceItsWaitIsOver()
        {
            ToHome();
            // The wait began a day earlier, so the detail reports the next chapter as open, and
            // tapping it plays without points.
            CurrentUser().PlayLimited[102] = System.DateTime.Now.AddDays(-1);
            OpenFromHome("02", "The Lighthouse Keeper");
            Assert.EndsWith("Next chapter is open", Label(Info + "Button2/Remaining"));
            Assert.Equal("Download the story", Label(Info + "Button3/Label"));   // every chapter open: nothing to buy
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonOk")));
            // The script request for chapter 2 goes out, and the balance stays at 55.
            Assert.Equal("10202", LastParam("/api/get_script_api.php", "scenario_id"));
            Assert.Equal(55, CurrentUser().Points);
        }

        /// <summary>
        /// Button1 with a running wait shows the FirstRemind message. Confirming sends a wait-reset
        /// request for story 102 and starts chapter 1 (scenario "10201").
        /// </summary>
        [Fact]
        public void ReadingAPlayLimitedStoryFromTheStartResetsItsWait()
        {
            ToHome();
            CurrentUser().PlayLimited[102] = System.DateTime.Now;
            OpenFromHome("02", "The Lighthouse Keeper");
            Do("tap " + Info + "Button1");
            Assert.Equal("[0e1438]" + Message.FirstRemind, Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            // StartsWith accepts any scene whose name begins with StoryScene. The wait also needs
            // both the reset request and the chapter 1 script request.
            Assert.True(Until(() => EngineHost.ActiveScene.StartsWith("StoryScene") && Requests("/api/post_play_limit_reset_api.php") > 0 && Requests("/api/get_script_api.php") > 0 && LastParam("/api/get_script_api.php", "scenario_id") == "10201"));
            Assert.Equal("102", LastParam("/api/post_play_limit_reset_api.php", "gstory_id"));
        }

        // Orchard at Dusk's buy button → the coupon list → its second coupon, the beginner reading ticket.
        static void ChooseTheBeginnerTicket()
        {
            OpenFromHome("04", "Orchard at Dusk");
            Do("tap " + Info + "Button2");
            Do("tap GstoryExchangeCouponPopup(Clone)/ExchangeButton");
            Assert.True(Until(() => Label("CouponStoryListPopup(Clone)/couponPanel/Grid/0001/Name") == "Beginner reading ticket"));
            Do("tap CouponStoryListPopup(Clone)/couponPanel/Grid/0001/TapField");
            Do("tap CouponStoryListPopup(Clone)/SelectButton");
            Assert.Equal("Valid for 3:00", Label("BeginnerTicketUsePopup(Clone)/verticalPanel/LimitLabel"));
        }

        /// <summary>
        /// Using the beginner ticket closes the coupon list and makes every chapter free. Button1
        /// still opens the bundle without starting a story, and after the ticket expires the next
        /// start announces it.
        /// </summary>
        [Fact]
        public void TheBeginnerTicketFromTheCouponListOpensEveryChapter()
        {
            ToHome();
            ChooseTheBeginnerTicket();
            Do("tap BeginnerTicketUsePopup(Clone)/verticalPanel/UseButton");
            Assert.True(Until(() => !Shows("CouponStoryListPopup(Clone)") && Label(Detail + "StoryTab/StoryGrid/02/Label") == "Chapter 2: The door\n(Free chapter)"));
            // The exchange request carries the ticket's item id "904" under ticket_m_get_item_id,
            // where the coupon test sent coupon_m_get_item_id.
            Assert.Equal("904", LastParam("/api/post_exchange_item_api.php", "ticket_m_get_item_id"));
            // Button 1 still offers the bundle, and opens it alone.
            int scripts = Requests("/api/get_script_api.php");
            Assert.Equal(Message.StoryBundle, Label(Info + "Button1/Label"));
            Do("tap " + Info + "Button1");
            Assert.True(Until(() => Shows("BundleDetailPopup(Clone)/CloseButton")));
            EngineHost.RunSeconds(1f);
            Assert.Equal(("HomeScene", scripts), (EngineHost.ActiveScene, Requests("/api/get_script_api.php")));
            Do("tap BundleDetailPopup(Clone)/CloseButton");
            OpenFromHome("04", "Orchard at Dusk");
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            // Chapter 2 reads under the ticket (scenario "20202") while the balance stays 55.
            Assert.True(Until(() => Requests("/api/get_script_api.php") > 0 && LastParam("/api/get_script_api.php", "scenario_id") == "20202"));
            Assert.Equal(55, CurrentUser().Points);

            // Past its time the ticket has run out, and the next start at Home says so.
            CurrentUser().UsedBeginnerTicket["limit_time"] = "2026-01-01 00:00:00";
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]Beginner reading ticket (03:00:00) has run out."));
        }

        // A ticket that runs out while the app is open is told once, by the screen that tells first: a story
        // detail opened once the news has come, or My Page as it opens; Home says nothing more.
        [Fact]
        public void ATicketThatRunsOutWhileTheAppIsOpenIsToldOnce()
        {
            // The message label that every run-out notice in this test is read from.
            const string Said = "MessageSmallPopup(Clone)/Label";
            ToHome();
            ChooseTheBeginnerTicket();
            Do("tap BeginnerTicketUsePopup(Clone)/verticalPanel/UseButton");
            // Waits until the user record has the used ticket, so that its limit_time can be
            // overwritten on the next line.
            Assert.True(Until(() => !Shows("CouponStoryListPopup(Clone)") && CurrentUser().UsedBeginnerTicket != null));
            CurrentUser().UsedBeginnerTicket["limit_time"] = "2026-01-01 00:00:00";
            int told = 0;
            for (int i = 0; i < 3; i++)
            {
                Do("tap StoryDetailPopup(Clone)/CloseButton");
                Do("tap FreeContainer/Free/contentsTable/0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/04");
                // Either the detail title or a message ends the wait, because the notice can come
                // before the detail shows.
                Assert.True(Until(() => Label(Info + "StoryLabel") == "Orchard at Dusk" || Label(Said) != null));
                if (Label(Said) == "[0e1438]Beginner reading ticket (03:00:00) has run out.")
                {
                    told++;
                    Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
                    Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
                    // After the notice is dismissed, the detail for Orchard at Dusk must still
                    // open.
                    Assert.True(Until(() => Label(Info + "StoryLabel") == "Orchard at Dusk"));
                }
            }
            Assert.Equal(1, told);

            // A day pass is added and expired at once. My Page must announce it with the pass name
            // and its 24-hour length.
            CurrentUser().GiveUnlimitedTicket(1, "Day Pass", 24);
            CurrentUser().UnlimitedTicket["limit_time"] = "2026-01-01 00:00:00";
            Do("tap StoryDetailPopup(Clone)/CloseButton");
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => Label(Said) == "[0e1438]Day Pass (24:00:00) has run out."));
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            // The time-sale request count is recorded before going Home. A new request shows Home
            // has loaded, and two seconds later no further message may be shown.
            int sales = Requests("/api/user_time_sale_api.php");
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => Requests("/api/user_time_sale_api.php") > sales));
            Do("wait 2");
            Assert.False(Shows("MessageSmallPopup(Clone)"));
        }

        /// <summary>
        /// While a reading ticket is active, pressing Use on the beginner ticket shows
        /// BeginnerTicketUsingNotice. It sends no exchange request and leaves the user without a
        /// used beginner ticket.
        /// </summary>
        [Fact]
        public void TheBeginnerTicketWaitsWhileAReadingTicketRuns()
        {
            ToHome();
            CurrentUser().GiveUnlimitedTicket(1, "Day Pass", 24);
            ChooseTheBeginnerTicket();
            int exchanges = Requests("/api/post_exchange_item_api.php");
            Do("tap BeginnerTicketUsePopup(Clone)/verticalPanel/UseButton");
            // The notice text is matched inside the MessagePopup's hierarchy dump, quoted as it
            // appears there.
            Assert.Contains("\"" + Message.BeginnerTicketUsingNotice + "\"", Do("tree MessagePopup(Clone)"));
            // The exchange count recorded before the tap is unchanged, so the ticket was not
            // spent.
            Assert.Equal(exchanges, Requests("/api/post_exchange_item_api.php"));
            Assert.Null(CurrentUser().UsedBeginnerTicket);
        }
    }
}
