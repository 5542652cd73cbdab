/*
 * Drives the bookshelf and the album through the UI. Each test first reaches Home, then seeds the
 * current user's server record (purchased stories, favourites, continue points, read chapters),
 * and only then navigates, so the screens opened afterwards are built from that record. Navigation
 * is by tapping object paths. The checks read labels, the ordered names of active grid children
 * (StoryNames, Albums) and the parameters of the last request the server received on an API path.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // The bookshelf and the album collection.
    public class LibraryTests
    {
        // The server's record of the user this install registered.
        static void ToBookshelf()
        {
            // The scene switch and the header's scene name are waited for together before the help
            // popup is looked for.
            Do("tap HeaderFooterPanel/footer/BookshelfButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "BookshelfScene" && Label("HeaderFooterPanel/header/SceneNameLabel") == "Bookshelf"));
            // The first visit opens the help page over the tutorial's overlay: both are closed.
            Assert.True(Until(() => Shows("PopupPanel/WebViewPopup(Clone)")));
            Do("tap PopupPanel/WebViewPopup(Clone)/CloseButton");
            Do("tap BookshelfTutorial/BackGround");
        }

        static string[] StoryNames()
        {
            // Keeps only active children whose names are all digits, in child order. Story rows
            // are named by digits (0000, 0001 on the reading tabs), so inactive rows and any other
            // children of the grid drop out.
            GameObject grid = PlayerCommands.Resolve("Controller/scrollPanel/StoryGrid");
            return Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i))
                .Where(t => t.gameObject.activeSelf && t.name.All(char.IsDigit)).Select(t => t.Find("Name").GetComponent<UILabel>().text).ToArray();
        }

        [Fact]
        public void BookshelfTabsListTheUsersStoriesAndOpenThem()
        {
            ToHome();
            UserState user = CurrentUser();
            // The two purchases make the Purchase tab show title buttons 1 and 2, and title 2's
            // popup below lists story 201 as Gears in Bloom.
            user.PurchasedGstories.AddRange(new[] { 101, 201 });
            user.GstoryFavorites["101"] = 1;
            user.GstoryFavorites["202"] = 1;
            // Keys are story ids and continue values are scenario ids. Reading lists the two
            // continued stories (102, 202) and Favorite the two favourites (101, 202). Story 202
            // is the one on both lists, so it is Orchard at Dusk.
            user.GstoryContinue["102"] = 10202;
            user.GstoryContinue["202"] = 20201;
            ToBookshelf();

            // Reading is the first tab: the stories being read, each with "read more".
            Assert.Equal(new[] { "The Lighthouse Keeper", "Orchard at Dusk" }, StoryNames());
            Do("tap Controller/conditionPanel/MenuHeader");
            Do("tap Controller/conditionPanel/MenuPanel/MenuListPopup/Favorite");
            Assert.Equal(new[] { "Harbor Lights", "Orchard at Dusk" }, StoryNames());

            // Purchased: one button a title; a title opens its purchased stories, a story its detail.
            Do("tap Controller/conditionPanel/MenuHeader");
            Do("tap Controller/conditionPanel/MenuPanel/MenuListPopup/Purchase");
            Assert.Equal("Lanterns over Harbor Street", Label("Controller/scrollPanel/TitleGrid/1/TitleText"));
            Assert.Equal("The Clockwork Orchard", Label("Controller/scrollPanel/TitleGrid/2/TitleText"));
            Do("tap Controller/scrollPanel/TitleGrid/2/Button");
            Assert.True(Until(() => Label("BookshelfPopup(Clone)/scrollPanel/StoryGrid/201/Label") == "Gears in Bloom"));
            // The popup asks the server for the title's purchased stories, and the last such
            // request must carry m_title_id 2, the button tapped.
            Assert.Equal("2", Server.ReceivedOn("/api/bookshelf_purchased_api.php").Last().Param("m_title_id"));
            Do("tap BookshelfPopup(Clone)/scrollPanel/StoryGrid/201/Button");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Gears in Bloom"));
        }

        [Fact]
        public void ReadMoreOnTheShelfResumesTheStory()
        {
            ToHome();
            CurrentUser().GstoryContinue["102"] = 10202;
            CurrentUser().GstoryContinue["202"] = 20201;
            ToBookshelf();
            // The play-limited story (The Lighthouse Keeper) has no read button: its detail leads.
            Assert.False(Shows("Controller/scrollPanel/StoryGrid/0000/ReadButton"));
            // Rows on this tab are named by position, not story id: 0000 is The Lighthouse Keeper
            // and 0001 is Orchard at Dusk.
            Assert.Equal("Continue reading", Label("Controller/scrollPanel/StoryGrid/0001/ReadButton/Label"));
            // The count is taken before the tap so the wait can tell a new get_script request from
            // earlier ones. Its scenario_id, 20201, is the continue point seeded for story 202.
            int scripts = Requests("/api/get_script_api.php");
            Do("tap Controller/scrollPanel/StoryGrid/0001/ReadButton");
            Assert.True(Until(() => Requests("/api/get_script_api.php") > scripts));
            Assert.Equal("20201", Server.ReceivedOn("/api/get_script_api.php").Last().Param("scenario_id"));
        }

        [Fact]
        public void EmptyBookmarkShelfShowsItsPictureAndKeepsTheNewTabShut()
        {
            ToHome();
            ToBookshelf();
            Do("tap Controller/conditionPanel/MenuHeader");
            Do("tap Controller/conditionPanel/MenuPanel/MenuListPopup/Bookmark");
            Assert.True(Shows("Controller/scrollPanel/TextureFavoriteNoImage"));
            // The new-stories tab is kept shut by disabling its UIButton rather than hiding it, so
            // isEnabled is read instead of Shows.
            Assert.False(PlayerCommands.Resolve("Controller/conditionPanel/NewStoryTab").GetComponent<UIButton>().isEnabled);
        }

        [Fact]
        public void BookmarkedTitlesListTheirNewStoriesAndOpenTheTitlePage()
        {
            ToHome();
            // Bookmarking titles 1 and 2 fills the bookmark tab, hides the empty-shelf picture and
            // enables the new-stories tab that the test above found shut.
            CurrentUser().TitleFavorites["1"] = 1;
            CurrentUser().TitleFavorites["2"] = 1;
            ToBookshelf();
            Do("tap Controller/conditionPanel/MenuHeader");
            Do("tap Controller/conditionPanel/MenuPanel/MenuListPopup/Bookmark");
            Assert.Equal("Lanterns over Harbor Street", Label("Controller/scrollPanel/TitleGrid/1/TitleText"));
            Assert.False(Shows("Controller/scrollPanel/TextureFavoriteNoImage"));
            Do("tap Controller/conditionPanel/NewStoryTab");
            Assert.Equal(new[] { "Harbor Lights", "Gears in Bloom" }, StoryNames());

            // Back on the title list, a title button loads TitleScene with that title's name in
            // the header.
            Do("tap Controller/conditionPanel/TitleListTab");
            Do("tap Controller/scrollPanel/TitleGrid/2/Button");
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene" && Label("HeaderFooterPanel/header/SceneNameLabel") == "The Clockwork Orchard"));
        }

        static void ToAlbum(string title)
        {
            // Read chapters are seeded after ToHome and before My Page opens, so the album screens
            // reached afterwards see them. The title argument is a TitleGrid child name.
            ToHome();
            CurrentUser().ReadChapters.UnionWith(new[] { 1011, 1012, 1021 });   // their pictures are released
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            Do("tap SideGrid/Album");
            // Label gives null until the row exists, so this waits for the chosen title's row. The
            // last wait holds until the popup grid has at least one active picture.
            Assert.True(Until(() => Label("Controller/scrollPanel/TitleGrid/" + title + "/TitleText") != null));
            Do("tap Controller/scrollPanel/TitleGrid/" + title + "/Button");
            Assert.True(Until(() => Albums().Length > 0));
        }

        static string[] Albums()
        {
            GameObject grid = PlayerCommands.Resolve("AlbumListPopup(Clone)/scrollPanel/AlbumGrid");
            // Returns an empty array while the popup is not up, so ToAlbum's wait on Length can
            // poll before the popup exists.
            if (grid == null) return new string[0];
            return Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).gameObject)
                .Where(g => g.activeSelf).Select(g => g.name).ToArray();
        }

        [Fact]
        public void AlbumListsATitlesPicturesAndPreviewsThem()
        {
            ToAlbum("1");
            Assert.Null(Label("Controller/scrollPanel/TitleGrid/2/TitleText"));   // nothing of title 2 read
            Assert.Equal("Lanterns over Harbor Street", Label("AlbumListPopup(Clone)/TitleLabel"));
            // The main tab lists five picture ids across chapters. The special tab switches the
            // same grid to its single picture, 1901.
            Assert.Equal(new[] { "1101", "1102", "1103", "1201", "1202" }, Albums());
            Assert.Equal("1", Server.ReceivedOn("/api/get_album_list_by_title_api.php").Last().Param("title_id"));
            Do("tap AlbumListPopup(Clone)/conditionPanel/SpecialButton");
            Assert.Equal(new[] { "1901" }, Albums());
            Do("tap AlbumListPopup(Clone)/conditionPanel/MainButton");

            // A picture with touch voices: a touch plays the voice with its line.
            Do("tap AlbumListPopup(Clone)/scrollPanel/AlbumGrid/1101/Button");
            Assert.True(Until(() => Shows("AlbumPreviewPopup(Clone)/PopupBackGround/TouchVoiceGrid/TouchVoiceButton2")));
            // (the tap alone: the stand-in's blank voice lasts 0.1 s, shorter than the frames a typed command runs)
            PlayerCommands.Tap("AlbumPreviewPopup(Clone)/PopupBackGround/TouchVoiceGrid/TouchVoiceButton2");
            Assert.True(Until(() => Label("AlbumPreviewPopup(Clone)/PopupBackGround/TouchVoiceCommentBg/Label") == "Over here, by the stall!"));
            // The next picture has no voices: the plain view with its save button.
            Do("tap AlbumPreviewPopup(Clone)/PopupBackGround/NextButton");
            // With no touch voices, the voice grid is hidden and the save button is shown instead.
            Assert.True(Shows("AlbumPreviewPopup(Clone)/PopupBackGround/SaveButton"));
            Assert.False(Shows("AlbumPreviewPopup(Clone)/PopupBackGround/TouchVoiceGrid"));
        }

        [Fact]
        public void AlbumMovieGoesThroughTheMovieSceneAndALockedPictureToItsStory()
        {
            ToAlbum("1");
            // Picture 1103 is not released, so its tap opens the detail of the story it comes from
            // instead of a preview.
            Do("tap AlbumListPopup(Clone)/scrollPanel/AlbumGrid/1103/Button");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            Do("tap StoryDetailPopup(Clone)/CloseButton");
            Assert.True(Until(() => Shows("AlbumListPopup(Clone)/scrollPanel/AlbumGrid/1102/Button")));

            // sawMovie is set before the tap so the wait below can record whether MovieScene was
            // ever active.
            bool sawMovie = false;
            Do("tap AlbumListPopup(Clone)/scrollPanel/AlbumGrid/1102/Button");
            // The |= runs on every poll and latches sawMovie once MovieScene is seen. The && then
            // also needs AlbumListScene, so the wait passes only after the movie scene has come
            // and gone.
            Assert.True(Until(() => (sawMovie |= EngineHost.ActiveScene == "MovieScene") && EngineHost.ActiveScene == "AlbumListScene"));
        }
    }
}
