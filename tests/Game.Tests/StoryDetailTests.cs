using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Issue 15: story detail and the ways to unlock a chapter.
    public class StoryDetailTests
    {
        const string Detail = "StoryDetailPopup(Clone)/scrollPanel/";
        const string Info = Detail + "InformationPanel/";

        static UserState CurrentUser()
        {
            lock (Server.Received)
            {
                return Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid"));
            }
        }

        static string LastParam(string path, string name)
        {
            lock (Server.Received)
            {
                return Server.ReceivedOn(path).Last().Param(name);
            }
        }

        // Home's first announce banner opens the detail of "Harbor Lights"; its tutorial is tapped away.
        static void OpenHarborLights()
        {
            ToHome();
            Do("tap Announce/BannerGrid/0");
            Assert.True(Until(() => Label(Info + "StoryLabel") == "Harbor Lights"));
            Do("tap StoryDetailPopup(Clone)/TutorialPanel/Background");
            Do("tap StoryDetailPopup(Clone)/TutorialPanel/Background");
        }

        static void NextStory(string name)
        {
            Do("tap " + Detail + "NextPanel/NextStoryButton OnTapNextStory");
            Assert.True(Until(() => Label(Info + "StoryLabel") == name));
        }

        [Fact]
        public void DetailShowsTheStoryAndItsButtonsWork()
        {
            OpenHarborLights();
            Assert.Equal("Chapter 1: Lights out\n(Free chapter)", Label(Detail + "StoryTab/StoryGrid/01/Label"));
            Assert.Equal("Reviews (1)", Label(Info + "ReviewButton/Label"));
            Assert.True(Shows(Detail + "AlbumTab/ThumbnailGrid/01"));

            // Favourite: the server gets the flag before the tap and answers the new one.
            Do("tap " + Info + "Button3");
            Assert.True(Until(() => Label(Info + "Button3/Label") == "Remove from cart"));
            Assert.Equal(1, CurrentUser().GstoryFavorites["101"]);

            Do("tap " + Info + "BestStoryPanel/BestListPopup SelectBest2");
            Assert.True(Until(() => Requests("/api/best_story_regist_api.php") > 0 && LastParam("/api/best_story_regist_api.php", "gstory_id") == "101"));
            Assert.Equal("2", LastParam("/api/best_story_regist_api.php", "rank"));

            // Next: a paid story with a free first chapter; previous goes back.
            NextStory("The Lighthouse Keeper");
            Assert.Equal("Buy for 30 pt", Label(Info + "Button2/Label"));
            Assert.Equal("Chapter 2: The visitor\n(30 pt)", Label(Detail + "StoryTab/StoryGrid/02/Label"));
            Assert.Equal("Add to cart", Label(Info + "Button3/Label"));
            Do("tap " + Detail + "PreviousPanel/PreviousStoryButton OnTapPreviousStory");
            Assert.True(Until(() => Label(Info + "StoryLabel") == "Harbor Lights"));
            Assert.Equal("Remove from cart", Label(Info + "Button3/Label"));
        }

        [Fact]
        public void PointsUnlockAStoryAndReadStartsIt()
        {
            OpenHarborLights();
            NextStory("The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            Do("tap GstoryExchangePopup(Clone)/PointButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "30 pt"));
            Assert.Equal("55 pt", Label("ExchangePopup(Clone)/ExchangeContainer/OwnPoint"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == "Exchanged. You now have 25 pt."));
            Assert.Equal("25", Label("HeaderFooterPanel/header/PointLabel"));
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Assert.True(Until(() => Label(Detail + "StoryTab/StoryGrid/02/Label") == "Chapter 2: The visitor\n(Unlocked)"));
            Assert.Equal("Read more", Label(Info + "Button2/Label"));

            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel"));
            Assert.Equal("10202", LastParam("/api/get_script_api.php", "scenario_id"));
        }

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
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/MessageLabel") == "Not enough to exchange"));
            Assert.Equal("20 pt", Label("ExchangePopup(Clone)/ExchangeContainer/OwnPoint"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows("ShopPopup(Clone)")));
            Assert.DoesNotContain(202, CurrentUser().PurchasedGstories);
            Assert.Equal(20, CurrentUser().Points);
        }

        // A story banner of Home's free tab, by its place in the "Popular stories" row.
        static void OpenFromHome(string banner, string name)
        {
            string path = "FreeContainer/Free/contentsTable/0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/" + banner;
            Assert.True(Until(() => Shows(path)));
            Do("tap " + path);
            Assert.True(Until(() => Label(Info + "StoryLabel") == name));
        }

        [Fact]
        public void ACouponUnlocksAStoryWithoutSpendingPoints()
        {
            ToHome();
            OpenFromHome("04", "Orchard at Dusk");
            Do("tap " + Info + "Button2");
            Assert.Equal("Coupons apply to the price before the sale (60 pt).", Label("GstoryExchangeCouponPopup(Clone)/AttentionLabel"));
            Do("tap GstoryExchangeCouponPopup(Clone)/ExchangeButton OnTapExchangeButton");
            Assert.True(Until(() => Label("CouponStoryListPopup(Clone)/couponPanel/Grid/0000/Name") == "Half-price story coupon"));

            // Deciding before choosing a coupon only asks for one.
            Do("tap CouponStoryListPopup(Clone)/SelectButton");
            Assert.Equal("[0e1438]Choose a coupon first.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");

            Do("tap CouponStoryListPopup(Clone)/couponPanel/Grid/0000/TapField");
            Do("tap CouponStoryListPopup(Clone)/SelectButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/ExchangeContainer/ItemPoint") == "0 pt"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Label("ExchangePopup(Clone)/MessageContainer/MessageLabel") == "Exchanged. You now have 55 pt."));
            Assert.Equal("901", LastParam("/api/post_exchange_item_api.php", "coupon_m_get_item_id"));
            Assert.Contains(202, CurrentUser().PurchasedGstories);
            Assert.Equal(55, CurrentUser().Points);
        }

        [Fact]
        public void AMemberTicketUnlocksAStoryAndANonMemberCannotUseOne()
        {
            ToHome();
            OpenFromHome("02", "The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            Assert.Contains("collider is off", Do("tap GstoryExchangePopup(Clone)/TicketButton"));
            Do("tap GstoryExchangePopup(Clone)/CloseButton OnCloseButton");
            Do("tap " + Info + "CloseButton OnCloseButton");

            // A member (one month of the plan) with one story ticket.
            CurrentUser().SubscriptionMonths = 1;
            OpenFromHome("02", "The Lighthouse Keeper");
            Do("tap " + Info + "Button2");
            Do("tap GstoryExchangePopup(Clone)/TicketButton");
            Assert.True(Until(() => Shows("GstoryExchangeTicketPopup(Clone)")));
            Do("tap GstoryExchangeTicketPopup(Clone)/ExchangeButton OnExchangeButton");
            Assert.True(Until(() => Shows("MessageSmallPopup(Clone)")));
            Assert.Equal(0, CurrentUser().MemberStoryTickets);
            Assert.Contains(102, CurrentUser().PurchasedGstories);
            Assert.Equal(55, CurrentUser().Points);
        }

        [Fact]
        public void WatchingAnAdStartsARewardChapter()
        {
            OpenHarborLights();
            Assert.Equal("Chapter 3: First light\n(Watch an ad)", Label(Detail + "StoryTab/StoryGrid/03/Label"));
            Do("tap " + Detail + "StoryTab/StoryGrid/03");
            Assert.True(Until(() => Label("RewardPopup(Clone)/mPlayRewardContainer/MessageLabel") == "Watch a short ad to read Harbor Lights chapter 3?"));
            Do("tap RewardPopup(Clone)/mPlayRewardButton OnPlayRewardButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel" && Requests("/api/get_script_api.php") > 0 && LastParam("/api/get_script_api.php", "scenario_id") == "10103"));
            Assert.Equal("505", LastParam("/api/reward_play_api.php", "m_exchange_item_id"));
        }

        [Fact]
        public void ARewardChapterOfAStoryWithoutAdsSaysSo()
        {
            ToHome();
            OpenFromHome("03", "Gears in Bloom");
            int rewards = Requests("/api/reward_play_api.php");
            Do("tap " + Detail + "StoryTab/StoryGrid/02");
            Assert.True(Until(() => Label("RewardPopup(Clone)/mMessageContainer/MessageLabel") == "No ad can be played for this chapter."));
            Assert.False(Shows("RewardPopup(Clone)/mPlayRewardContainer"));
            Assert.Equal(rewards, Requests("/api/reward_play_api.php"));
        }

        [Fact]
        public void ABundleUnlocksItsStoriesForLessAndCountsWhatIsOwned()
        {
            ToHome();
            CurrentUser().FreePoint = 100;
            OpenFromHome("04", "Orchard at Dusk");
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
            Assert.True(Until(() => Shows("BundleDetailPopup(Clone)/scrollPanel/InformationPanel/Mask")));
            Assert.Contains("collider is off", Do("tap BundleDetailPopup(Clone)/scrollPanel/InformationPanel/Button2"));
            Assert.Equal(30, CurrentUser().Points);
        }
    }
}
