/*
 * UI tests for the My Room screen, driven through scene paths: Do sends a command such as tap,
 * wait, type or tree and returns its text, Label and Shows read the scene, Until polls a
 * condition, and Requests or Server.ReceivedOn inspect what the client sent. ToMyRoom is the
 * common entry: it leaves Home, waits for the room, then clears the notice and touch tutorial so
 * every test starts on a bare room. TapChara, TapToLevelTwo and SkipIntro chain taps into the
 * room's score, level and break cycle. Each test then checks one feature: score gain, character
 * unlock and story, coffee, reward video, memories and messages, closets, background and push
 * notice.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // My Room.
    public class MyRoomTests
    {
        /// <summary>
        /// Path of the room's scroll panel: the prefix of most labels and buttons the tests read or
        /// tap.
        /// </summary>
        const string Room = "UIRoot/MainCamera/ScrollPanel";

        // Home (atHome done there first) → footer My Room; the trial notice that opens on the first visit is closed.
        internal static void ToMyRoom(System.Action atHome = null)
        {
            // atHome runs after Home is reached and before the footer button, so a caller can
            // change state that the room reads as it opens.
            ToHome();
            atHome?.Invoke();
            Do("tap HeaderFooterPanel/footer/VipButton");
            // Until is asserted, so the test stops here if the room's name label never fills in;
            // that label marks the room as loaded.
            Assert.True(Until(() => Label(Room + "/Info/Name/Label") == "Mina Calder"));
            // The wait lets the notice popup appear before its close button is tapped; the
            // tutorial background tap that follows removes the touch tutorial overlay.
            Do("wait 1");
            Do("tap MyRoomStatusMessagePopup(Clone)/CloseButton");
            Do("tap ScrollPanel/TouchTutorialPanel/Background");
        }

        /// <summary>
        /// One tap on the character, then four seconds for the comment, score update and any popup
        /// to settle before the next read.
        /// </summary>
        static void TapChara()
        {
            Do("tap " + Room + "/CharaTexture");
            Do("wait 4");
        }

        // Taps until score_max is reached and the room levels up (the level-up popup is closed).
        static void TapToLevelTwo()
        {
            // From the fresh 20/100, each tap gives 40: the first makes 60, the second 100, which
            // levels up. The check lets a room already at 60 reach the level with a single tap.
            TapChara();
            if (!Shows("MyRoomLevelUpPopup(Clone)"))
            {
                TapChara();
            }
            // The popup must be showing after at most two taps, or the test fails here.
            Assert.True(Shows("MyRoomLevelUpPopup(Clone)"));
            Do("tap MyRoomLevelUpPopup(Clone)/CloseButton");
        }

        // Once the touch tutorial is done, the room opens its intro as it starts again: it is skipped.
        static void SkipIntro()
        {
            // The skip label is polled because the intro opens only after the room restarts.
            Assert.True(Until(() => Shows("TutorialIntroPanel(Clone)/mBannerGrid/0/LabelSkip")));
            Do("tap TutorialIntroPanel(Clone)/mBannerGrid/0/LabelSkip");
        }

        [Fact]
        public void TappingTheCharacterRaisesTheMeterAndLevelsUpUntilTheBreak()
        {
            // Starting state: score 20 of 100 with three taps before a break, since after one tap
            // two are left.
            ToMyRoom();
            Assert.Equal("Mina's attic room", Label("HeaderFooterPanel/header/SceneNameLabel"));
            Assert.Equal("20/100", Label(Room + "/Info/Score/Label"));
            // Baseline count of appeal requests, so the later check measures only the taps of this
            // test.
            int appeals = Requests("/api/myroom_appeal_api.php");

            Do("tap " + Room + "/CharaTexture");
            // The comment is one of two lines, so any one of them passes.
            Assert.Contains(Label(Room + "/RandomComment"), new[] { "You came! I saved you a seat by the window.", "Did you hear that? Oh, it's just the gulls." });
            Do("wait 4");
            // 20 + 40 = 60: one touch is worth 40 points.
            Assert.Equal("60/100", Label(Room + "/Info/Score/Label"));
            Assert.Equal("Taps left before a break: 2", Label(Room + "/Info/LimitTime/Touch/Label"));
            // The score history lists the gain: what it was for and its points.
            Do("tap " + Room + "/Info/Score/History");
            // The web view is found by type; the null check keeps the tree command from running
            // before the popup has created it. Its text holds the history entry with the +40 gain.
            Assert.True(Until(() => Object.FindObjectOfType<WebViewObject>() != null && Do("tree " + Object.FindObjectOfType<WebViewObject>().name).Contains("A touch in Mina's attic room: +40")));
            Do("tap WebViewPopup(Clone)/CloseButton");

            // Second tap: 60 + 40 = 100 reaches the maximum and the level-up popup opens with the
            // level's items.
            TapChara();
            // Mina's closet items of level 2.
            Assert.Equal("Harbor sweater", Label("MyRoomLevelUpPopup(Clone)/mItemGrid/00/Label"));
            Assert.Equal("Lantern night talk", Label("MyRoomLevelUpPopup(Clone)/mItemGrid/01/Label"));
            Do("tap MyRoomLevelUpPopup(Clone)/CloseButton");
            Assert.Equal("2", Label(Room + "/Info/Level/LevelLabel"));
            // The level up resets the score to 0, and the next level needs 120.
            Assert.Equal("0/120", Label(Room + "/Info/Score/Label"));

            // The last touch starts the break; a tap during the break only talks, it asks the server nothing.
            TapChara();
            // Third tap uses the last allowed touch, so the break starts with just under an hour
            // left.
            Assert.Matches("^0:59:\\d\\d left$", Label(Room + "/Info/LimitTime/Time/TimeLabel"));
            TapChara();
            // The break tap sends nothing: three appeal requests for four taps.
            Assert.Equal(appeals + 3, Requests("/api/myroom_appeal_api.php"));
            // Only the third tap counted after the level up: 0 + 40 = 40.
            Assert.Equal("40/120", Label(Room + "/Info/Score/Label"));

            // The break's end is kept: a visit later shows the time left from it, and once it has passed, the taps.
            VisitAgainWithTheBreakEndingIn(20);
            // About twenty minutes were set, and the seconds that pass make the label read 0:19.
            Assert.Matches("^0:19:\\d\\d left$", Label(Room + "/Info/LimitTime/Time/TimeLabel"));
            VisitAgainWithTheBreakEndingIn(0);
            // With the break's end set to now, the break is over and the full five taps are back.
            Assert.Equal("Taps left before a break: 5", Label(Room + "/Info/LimitTime/Touch/Label"));
        }

        /// <summary>
        /// Leaves the room for Home, sets the stored break end of entry 11 to now plus minutes,
        /// then reopens the room, so the room reads the new time as it loads.
        /// </summary>
        static void VisitAgainWithTheBreakEndingIn(int minutes)
        {
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Do("wait 3");
            CloseHomePopups();
            // Written while at Home, before the VipButton tap, so the room sees the changed end
            // time when it starts.
            CurrentUser().MyRoomBreakEnds[11] = System.DateTime.Now.AddMinutes(minutes);
            Do("tap HeaderFooterPanel/footer/VipButton");
            Assert.True(Until(() => Label(Room + "/Info/Name/Label") == "Mina Calder"));
            Do("wait 1");
            // Skipped without polling, after the one-second wait.
            Do("tap TutorialIntroPanel(Clone)/mBannerGrid/0/LabelSkip");   // the intro opens on the first start after the touch tutorial
        }

        [Fact]
        public void UnlockingWithTheKeyAndChangingTheCharacterStartsItsWelcomeStory()
        {
            ToMyRoom();
            Do("tap " + Room + "/CharaChangeBotton");
            Do("wait 1");
            const string list = "MyRoomCharaListPopup(Clone)/mItemGrid/";
            Assert.Equal("Juniper Holt", Label(list + "001/CharaLabel"));
            // The user holds one key at the start.
            Assert.Equal("1", Label("MyRoomCharaListPopup(Clone)/mKeyNumberLabel"));

            Do("tap " + list + "001");
            // The release popup shows the key count after use: 1 - 1 = 0.
            Assert.Equal("0", Label("MyRoomCharaReleasePopup(Clone)/MyRoomKeyNumber/AfterLabel"));
            Do("tap MyRoomCharaReleasePopup(Clone)/UseButton");
            Do("wait 1");
            Assert.True(Shows("MyRoomCharaReleaseSuccessPopup(Clone)"));
            Do("tap MyRoomCharaReleaseSuccessPopup(Clone)/CloseButton");
            Do("wait 1");
            Assert.Equal("0", Label("MyRoomCharaListPopup(Clone)/mKeyNumberLabel"));
            // The NoLabel mark is gone once the character is unlocked.
            Assert.False(Shows(list + "001/NoLabel"));

            // No key left and 55 pt for a 60 pt room: the exchange says the points fall short.
            Do("tap " + list + "002");
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("tap MyRoomCharaReleasePopup(Clone)/UseButton");
            // 55 pt against a 60 pt room falls 5 short, so the exchange popup shows the shortage,
            // and trying the exchange is refused.
            Assert.Equal("Not enough points.", Label("MyRoomCharaExchangePopup(Clone)/ShortageInfoLabel"));
            Do("tap MyRoomCharaExchangePopup(Clone)/ExchangeButton");
            Do("wait 1");
            Assert.Equal("Not enough to exchange", Label("ExchangePopup(Clone)/ExchangeContainer/MessageLabel"));
            Do("tap ExchangePopup(Clone)/ExchangeContainer/CloseButton");
            Do("wait 1");

            Do("tap " + list + "001");
            Do("tap MyRoomCharaListPopup(Clone)/CharaChangeButton/Button");
            // Confirming with the left button saves the change and moves into the story scene.
            Assert.Equal("[0e1438]Change your room's character to Juniper Holt?", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "StoryScene"));
            // The setting request carries the chosen character's id.
            Assert.Equal("21", Server.ReceivedOn("/api/myroom_setting_api.php").Last().Param("chara_id"));
            // Named and read to its end.
            Assert.True(Until(() => Shows("NameInputPopup(Clone)/ButtonSample")));
            Do("wait 1");
            // The sample button fills in a name, and OK starts the novel scene; it is ready once
            // the text label holds text.
            Do("tap NameInputPopup(Clone)/ButtonSample");
            Do("tap NameInputPopup(Clone)/ButtonOk");
            Assert.True(Until(() => EngineHost.ActiveScene == "PlaySceneNovelMode" && !string.IsNullOrEmpty(Label("Controller/_TextLabel"))));
            // A novel: its lines name their speakers.
            Do("tap Controller/_TapArea");
            // The first tap shows a line whose speaker is named.
            Assert.Equal("Juniper", Label("Controller/_NameLabel"));
            // Four more taps reach the end of the story, and its clear popup opens.
            for (int i = 0; i < 4; i++) Do("tap Controller/_TapArea");
            Assert.True(Until(() => Shows("StoryClearPopup(Clone)/ClosePanel")));
            Do("tap StoryClearPopup(Clone)/ClosePanel");

            // Juniper's room has her memories: the picture of the story just read is released.
            Do("tap HeaderFooterPanel/footer/VipButton");
            // The room now shows the new character.
            Assert.True(Until(() => Label(Room + "/Info/Name/Label") == "Juniper Holt"));
            Do("tap " + Room + "/HistoryBotton");
            Assert.True(Until(() => Label("MyRoomMemoryPopup(Clone)/CharaInfo/CharaName") == "Juniper Holt"));
            Do("wait 1");
            Do("tap MyRoomMemoryPopup(Clone)/TabPanel/AlbumTab");
            Assert.True(Until(() => Shows("MyRoomMemoryPopup(Clone)/ScrollPanel/AlbumContainer")));
            // One of the character's two pictures is released by the story just read.
            Assert.Equal("1/2", Label("MyRoomMemoryPopup(Clone)/PossessionNumber"));
        }

        [Fact]
        public void CoffeeEndsTheBreakAndMoreCoffeeIsBoughtWithPoints()
        {
            ToMyRoom();
            const string coffee = "MyRoomCoffeePopup(Clone)/Panel/";

            // Outside a break the coffee cannot be used.
            Do("tap " + Room + "/Info/LimitTime");
            Do("wait 1");
            // The use button's collider is off outside a break, so the tap cannot land and Do
            // reports that.
            Assert.Contains("collider is off", Do("tap " + coffee + "UseButton"));

            // Buying: 0 is refused, 2 cost 20 pt (the amount takes digits only).
            Do("tap " + coffee + "BuyButton");
            // Typing 0 and exchanging opens the message asking for a number from 1 to 999.
            Do("type MyRoomCoffeeExchangePopup(Clone)/Panel/CoffeeNum/Label 0");
            Do("tap MyRoomCoffeeExchangePopup(Clone)/Panel/ExchangeButton");
            Assert.Equal("[0e1438]Please enter a number from 1 to 999.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            // x2 is typed, but the field keeps digits only, so the amount is 2.
            Do("type MyRoomCoffeeExchangePopup(Clone)/Panel/CoffeeNum/Label x2");
            // Two coffees cost 20 pt: 55 - 20 = 35 pt left.
            Assert.Equal("35 pt", Label("MyRoomCoffeeExchangePopup(Clone)/Panel/Point/AfterLabel"));
            Do("tap MyRoomCoffeeExchangePopup(Clone)/Panel/ExchangeButton");
            Do("wait 1");
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Do("wait 1");
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Do("wait 1");
            // The count rises to 5 after buying two, so three were held before.
            Assert.Equal("5", Label(coffee + "ItemCount/BeforeLabel"));
            Do("tap MyRoomCoffeePopup(Clone)/CloseButton");

            // Two taps level the room, and the third tap starts the break the coffee can end.
            TapToLevelTwo();
            TapChara();
            Do("tap " + Room + "/Info/LimitTime");
            Do("wait 1");
            // The coffee popup shows the break time left, just under an hour.
            Assert.Matches("^00:59:\\d\\d$", Label(coffee + "Time/BeforeLabel"));
            Do("tap " + coffee + "UseButton");
            // Using a coffee ends the break and restores five taps; the room restarts, so its
            // intro must be skipped.
            Assert.True(Until(() => Label(Room + "/Info/LimitTime/Touch/Label") == "Taps left before a break: 5"));
            SkipIntro();
            Do("tap " + Room + "/Info/LimitTime");
            Do("wait 1");
            // One coffee was used: 5 - 1 = 4.
            Assert.Equal("4", Label(coffee + "ItemCount/BeforeLabel"));
        }

        [Fact]
        public void TheRewardVideoEndsTheBreak()
        {
            ToMyRoom();
            TapToLevelTwo();
            TapChara();
            Do("tap " + Room + "/Info/LimitTime");
            Do("wait 1");
            // Two reward videos are still allowed today at this break.
            Assert.Equal("2 left today", Label("MyRoomCoffeePopup(Clone)/Panel/CountIcon/Label"));
            int rewards = Requests("/api/reward_play_api.php");
            Do("tap MyRoomCoffeePopup(Clone)/Panel/RewardButton");
            Assert.True(Until(() => Label(Room + "/Info/LimitTime/Touch/Label") == "Taps left before a break: 5"));
            // The video sends exactly one reward request and ends the break like a coffee.
            Assert.Equal(rewards + 1, Requests("/api/reward_play_api.php"));
            SkipIntro();

            // At the next break one video fewer is left today.
            for (int i = 0; i < 5; i++)
            {
                // Each of the five restored taps is followed by closing a level-up popup, which
                // the loop expects every time; the fifth tap starts a new break.
                TapChara();
                Do("tap MyRoomLevelUpPopup(Clone)/CloseButton");
            }
            Do("tap " + Room + "/Info/LimitTime");
            Do("wait 1");
            // One video was used today: 2 - 1 = 1 left.
            Assert.Equal("1 left today", Label("MyRoomCoffeePopup(Clone)/Panel/CountIcon/Label"));
        }

        [Fact]
        public void MemoriesListTheRoomsStoriesAndItsMessagesComeOneByOne()
        {
            // The first level-up ends the touch tutorial; the story tutorial that follows opens the memories.
            ToMyRoom();
            TapToLevelTwo();
            // The story tutorial's background tap opens the memories popup.
            Do("tap " + Room + "/StoryTutorialPanel/Background");
            Do("wait 1");
            const string memory = "MyRoomMemoryPopup(Clone)/";
            Assert.Equal("Harbor Lights", Label(memory + "ScrollPanel/RewardStoryContainer/Grid/00001/Story"));
            Assert.Equal("Not unlocked yet", Label(memory + "ScrollPanel/RewardStoryContainer/Grid/00001/NoLabel"));
            // No story is released yet: 0 of 1.
            Assert.Equal("0/1", Label(memory + "PossessionNumber"));
            Do("tap " + memory + "TabPanel/MessageTab");
            Do("wait 1");
            Assert.Equal("Mina left you a note", Label(memory + "ScrollPanel/MessageContainer/Grid/00001/TitleLabel"));
            Do("tap MyRoomMemoryPopup(Clone)/CloseButton");
            // Closing the memories finishes the tutorial, and the room restarts with its intro.
            SkipIntro();

            // Out of the first-visit tutorial, the room's messages open one after the other.
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Do("wait 3");
            CloseHomePopups();
            Do("tap HeaderFooterPanel/footer/VipButton");
            // Back from Home, the first forced message opens on its own.
            Assert.True(Until(() => Label("MyRoomCompelMessagePopup(Clone)/TitleHeader/Label") == "Mina left you a note"));
            // Baseline for the post requests sent as the messages are skipped.
            int posts = Requests("/api/post_compel_message_api.php");
            Do("tap MyRoomCompelMessagePopup(Clone)/SkipButton");
            Do("wait 1");
            // Skipping one message opens the next.
            Assert.Equal("A knock at the lighthouse", Label("MyRoomCompelMessagePopup(Clone)/TitleHeader/Label"));
            Do("tap MyRoomCompelMessagePopup(Clone)/SkipButton");
            Do("wait 1");
            Assert.False(Shows("MyRoomCompelMessagePopup(Clone)"));
            // Two messages skipped, two requests sent, and no popup left.
            Assert.Equal(posts + 2, Requests("/api/post_compel_message_api.php"));
            // The history button now shows the play icon.
            Assert.True(Shows(Room + "/HistoryBotton/PlayIcon"));
        }

        // Theo, unlocked with the key and made the room character, has a closet of his own.
        [Fact]
        public void EachRoomCharacterHasHisOwnCloset()
        {
            ToMyRoom();
            Do("tap " + Room + "/CharaChangeBotton");
            Do("wait 1");
            const string list = "MyRoomCharaListPopup(Clone)/mItemGrid/";
            // The key is still held here, so after the message popup the release succeeds.
            Do("tap " + list + "002");
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("tap MyRoomCharaReleasePopup(Clone)/UseButton");
            Assert.True(Until(() => Shows("MyRoomCharaReleaseSuccessPopup(Clone)/CloseButton")));
            Do("tap MyRoomCharaReleaseSuccessPopup(Clone)/CloseButton");
            Do("wait 1");
            Do("tap " + list + "002");
            Do("tap MyRoomCharaListPopup(Clone)/CharaChangeButton/Button");
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            // The change is checked by the room scene showing the new character's name.
            Assert.True(Until(() => EngineHost.ActiveScene == "MyRoomScene" && Label(Room + "/Info/Name/Label") == "Theo Varga"));
            Do("tap " + Room + "/ClosetBotton");
            Assert.True(Until(() => Label("MyRoomClosetPopup(Clone)/ScrollPanel/DressContainer/Table/Grid/00000/ItemName") == "Keeper's oilskin"));
            // The new character's closet lists his own item, one of one.
            Assert.True(Until(() => Label("MyRoomClosetPopup(Clone)/PossessionNumber") == "1 / 1"));
        }

        [Fact]
        public void TheClosetChangesTheBackgroundAndTheNoticesAreSet()
        {
            // Home is entered directly, without ToMyRoom, so the status notice text can be read
            // before it is closed.
            ToHome();
            Do("tap HeaderFooterPanel/footer/VipButton");
            Assert.True(Until(() => Label("MyRoomStatusMessagePopup(Clone)/Panel/DateLabel") == "Trial until 12/20"));
            Assert.Equal("Winter trial: trial until 12/20", Label(Room + "/NoticeMessage/Label"));
            Do("tap MyRoomStatusMessagePopup(Clone)/CloseButton");

            Do("tap " + Room + "/ClosetBotton");
            Do("wait 1");
            const string closet = "MyRoomClosetPopup(Clone)/";
            Assert.Equal("Lantern festival coat", Label(closet + "ScrollPanel/DressContainer/Table/Grid/00001/ItemName"));
            Do("tap " + closet + "SettingButton/Button");
            // Setting with no selection changed only gives a message.
            Assert.Equal("[0e1438]Nothing has been changed.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");

            Do("tap " + closet + "TabPanel/BackGroundTab");
            Do("wait 1");
            // Choosing a background that is not held opens the exchange, which buys it with
            // points.
            Do("tap " + closet + "ScrollPanel/BackGroundContainer/Table/Grid/00001");
            Do("tap MyRoomExchangePopup(Clone)/Panel/ExchangeButton");
            Do("wait 1");
            Do("tap ExchangePopup(Clone)/ExchangeContainer/ExchangeButton");
            Do("wait 1");
            Do("tap ExchangePopup(Clone)/MessageContainer/CloseButton");
            Do("wait 1");
            // The tab is reopened so the list is built again with the bought background.
            Do("tap " + closet + "TabPanel/BackGroundTab");
            Do("wait 1");
            Do("tap " + closet + "ScrollPanel/BackGroundContainer/Table/Grid/00001");
            // The NEW badge the list dropped from the room already set does not come back.
            Assert.False(Shows(closet + "ScrollPanel/BackGroundContainer/Table/Grid/00000/NewIcon"));
            Do("tap " + closet + "SettingButton/Button");
            // Setting now lists the chosen background by name for confirmation.
            Assert.Equal("[0e1438]Change to the following?\nHarbor at dawn\n", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyRoomScene" && Label(Room + "/Info/Name/Label") == "Mina Calder"));
            // The last setting request holds the type and the id, each in brackets.
            ReceivedRequest set = Server.ReceivedOn("/api/myroom_setting_api.php").Last();
            Assert.Equal("[3]", set.Param("setting_type"));
            Assert.Equal("[2]", set.Param("setting_id"));
            Assert.Equal("40", Label("HeaderFooterPanel/header/PointLabel"));

            // The end-of-break push notice is switched on.
            Do("tap " + Room + "/Info/LimitTime/NoticeButton");
            // The notice button first opens a web view, whose close leads to the notice popup.
            Do("tap WebViewPopup(Clone)/CloseButton");
            Do("wait 1");
            // The end-of-break notice starts off, and tapping its button group turns it on.
            Assert.True(Shows("MyRoomNoticePopup(Clone)/EndofBreakNotice/ButtonGroup/ButtonOff"));
            Do("tap MyRoomNoticePopup(Clone)/EndofBreakNotice/ButtonGroup");
            Do("wait 1");
            Assert.True(Shows("MyRoomNoticePopup(Clone)/EndofBreakNotice/ButtonGroup/ButtonOn"));
            ReceivedRequest push = Server.ReceivedOn("/api/push_regist_api.php").Last();
            Assert.Equal("6", push.Param("push_type"));
            // Switching on sends a push registration with the ignore flag at 0.
            Assert.Equal("0", push.Param("ignore_push_flag"));
        }
    }
}
