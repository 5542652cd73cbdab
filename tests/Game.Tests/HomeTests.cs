using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Issue 13: Home and what it offers.
    public class HomeTests
    {
        const string Tabs = "ScrollPanel/Tabs/";
        const string Free = "ScrollPanel/ContentsPanel/SlideContainer/FreeContainer/Free/contentsTable/";
        const string New = "ScrollPanel/ContentsPanel/SlideContainer/NewContainer/New/";
        const string Feature = "ScrollPanel/ContentsPanel/SlideContainer/FeatureContainer/Feature/ContentsTable/";
        const string Ranking = "ScrollPanel/ContentsPanel/SlideContainer/RankingContainer/Ranking/Ranking/StoryBannerTable/";

        // The server's record of the user this install registered.
        static UserState CurrentUser()
        {
            lock (Server.Received)
            {
                return Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid"));
            }
        }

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

        [Fact]
        public void HomeListsTheStandInsStoriesOnEachTab()
        {
            Home();
            Assert.True(Until(() => Label(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/04/Story") != null));
            // The free tab opens first, with the common layouts (titles, popular stories) above its own.
            Assert.Equal("Popular stories", Label(Free + "0000_0003/ContentHeader/Label"));
            Assert.Equal("Harbor Lights", Label(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/01/Story"));
            Assert.Equal("Orchard at Dusk", Label(Free + "0000_0003/StoryBannerTable/BannerPanel/BannerGridPanel/BannerGrid/04/Story"));
            Assert.Equal("Comic", Label(Free + "0000_0002/TitleBannerTable/BannerPanel/BannerGridPanel/BannerGrid/2/AdSprite/Label"));

            // New: the highly recommended story with its character's comment, and the latest releases under it.
            Tab("New");
            Assert.True(Until(() => Label(New + "0001/HighlyPanel/Story") != null));
            Assert.Equal("Gears in Bloom", Label(New + "0001/HighlyPanel/Story"));
            Assert.Equal("Free to read: a night of messages", Label(New + "0001/StoryList/StoryBannerTable/StoryPanel/StoryGrid/0001/CaptionLabel"));

            Tab("Feature");
            Assert.True(Until(() => Label(Feature + "0001/ContentHeader/Label") == "Autumn in the orchard"));

            // Ranking asks the server for its lists and ranks the stories, week first.
            int rankings = Requests("/api/home_ranking_api.php");
            Tab("Ranking");
            Assert.True(Until(() => Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/4/Story") != null));
            Assert.Equal(rankings + 1, Requests("/api/home_ranking_api.php"));
            Assert.Equal("Harbor Lights", Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/1/Story"));
            Assert.Equal("Most read this week", Label(Ranking + "BannerPanel/BannerGridPanel/BannerGrid/1/CaptionLabel"));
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

            // "See more" of a story layout lists its stories, with the sale price where one runs.
            Do("tap " + Free + "0000_0003/MoreStory/Label");
            Assert.True(Until(() => Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/3/Story") != null));
            Assert.Equal("Harbor Lights", Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/0/Story"));
            Assert.Equal("50 pt", Label("SeeMorePopup(Clone)/ScrollPanel/Table/Story/StoryGrid/3/ExchangeButton/SaleObject/AfterPointLabel"));
            Do("tap SeeMorePopup(Clone)/CloseButton OnCloseButton");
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
            // Type 1: a jump to the scene named in the data.
            string tapped = Do("tap " + banners + "0");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"), tapped + " / " + EngineHost.ActiveScene);
        }

        [Fact]
        public void RecommendationsListReviewsAndKeepFavourites()
        {
            ToHome();
            string rows = Free + "0002/Table/";
            Assert.True(Until(() => Label(rows + "2/StoryTitle") != null));
            Assert.Equal("Harbor Lights", Label(rows + "1/StoryTitle"));
            Assert.Equal("Like 14", Label(rows + "1/LikeCount"));
            Assert.Equal("Gears in Bloom", Label(rows + "2/StoryTitle"));

            // Favourite: the server gets the story and the state before the tap; the button turns to "remove".
            Do("tap " + rows + "2/FavoriteButton");
            Assert.True(Until(() => Label(rows + "2/FavoriteButton/Label") == Message.RemoveFromCart));
            Assert.Equal("201", Server.ReceivedOn("/api/story_favorite_api.php").Last().Param("gstory_id"));
            Assert.Equal(1, CurrentUser().GstoryFavorites["201"]);

            // Read: the story's detail, and the review goes into the search history.
            Do("tap " + rows + "1/Read");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            Assert.Equal("7001", Server.ReceivedOn("/api/add_review_search_history_api.php").Last().Param("u_story_review_id"));

            // View all: the popup of every recommended review.
            Do("tap " + Free + "0002/Banner ShowHomeRecommendPopup");
            Assert.True(Until(() => Label("HomeRecommendPopup(Clone)/titleLabel") == "Readers recommend"));
            Assert.Equal(2, PlayerCommands.Resolve("HomeRecommendPopup(Clone)/reviewGrid").transform.childCount);
        }
    }
}
