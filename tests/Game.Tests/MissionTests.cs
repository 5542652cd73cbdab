/*
 * Exercises the mission popup and what hangs off it: normal and limited mission lists, a tap
 * mission cleared on a confirm, jumps from missions to other screens, the gift tab, the reward
 * roulette, the campaign list, and coupons received as gifts. The helpers build on each other.
 * OpenMissions goes Home and opens the popup. SayHello clears mission 3 so the clear tab takes
 * taps. ReceiveGifts uses SayHello to reach the gift panel, and the coupon test runs it before
 * restarting the game. The checks read labels, the server-side user, and the parameters of the
 * last request on an API path.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Missions, the roulette, campaigns and coupons.
    public class MissionTests
    {
        /// <summary>
        /// Path prefix inside the open mission popup; every path joined to it assumes that popup is
        /// up.
        /// </summary>
        const string Menu = "ChallengePopup(Clone)/ChallengeMenu/";

        static void OpenMissions()
        {
            ToHome();
            // Five seconds of frames run at Home before the footer tap. The wait on row 00001's
            // label then confirms the normal list was built.
            EngineHost.RunSeconds(5f);
            Tap("HeaderFooterPanel/footer/ChallengeButton");
            Assert.True(Until(() => Label(Menu + "ScrollPanel/NormalChallengeContainer/Grid/00001/Name/Label") != null));
        }

        // "Say hello" cleared (+3 pt), the missions opened again: a tab of clears, greyed while there are none, takes taps.
        static void SayHello()
        {
            // Row 00002 is the tap mission. It is confirmed with the center button and its thanks
            // popup is closed. The mission popup is then closed and reopened, so the clear tab is
            // rebuilt with the new clear.
            Tap(Menu + "ScrollPanel/NormalChallengeContainer/Grid/00002");
            Tap("MessageSmallPopup(Clone)/Buttons/CenterButton");
            Tap("ChallengeThanksPopup(Clone)/Button");
            Tap("ChallengePopup(Clone)/CloseButton");
            Tap("HeaderFooterPanel/footer/ChallengeButton");
        }

        // Home → the missions' gift tab (by a clear): the gifts received → Home.
        internal static void ReceiveGifts(params string[] gifts)
        {
            // Starts from Home with the mission popup shut and ends there. Each gift is a GiftTab
            // grid child name, which is the stock id sent on receiving (row 1 sends u_stock_id 1).
            // SayHello runs first because the clear tab, and with it the gift panel, stays greyed
            // until something is cleared.
            Tap("HeaderFooterPanel/footer/ChallengeButton");
            SayHello();
            Tap(Menu + "ControllePanel/Tab/ClearChallengeTab");
            Tap(Menu + "GiftPanel");
            foreach (string gift in gifts)
            {
                Tap("HeaderFooterPanel/CampaignPanel/GiftTab/Grid/" + gift + "/ReceiveButton");
            }
            Tap("HeaderFooterPanel/CampaignPanel/CloseButton");
            Tap("ChallengePopup(Clone)/CloseButton");
        }

        [Fact]
        public void MissionsListTheirTabsAndATapMissionIsCleared()
        {
            OpenMissions();
            const string Normal = Menu + "ScrollPanel/NormalChallengeContainer/Grid/";
            Assert.Equal("Read one chapter", Label(Normal + "00000/Name/Label"));
            Assert.Equal("+3 hearts", Label(Normal + "00001/Add/Label"));
            // Do returns the harness's answer as text. "collider is off" is how a tap on the
            // greyed tab comes back.
            Assert.Contains("collider is off", Do("tap " + Menu + "ControllePanel/Tab/ClearChallengeTab"));   // nothing cleared yet

            Tap(Normal + "00002");
            Assert.Contains("Say hello?", Label("MessageSmallPopup(Clone)/Label"));
            Tap("MessageSmallPopup(Clone)/Buttons/CenterButton");
            Assert.True(Until(() => Shows("ChallengeThanksPopup(Clone)")));
            // Row 00002 sends m_challenge_id 3, so mission ids are not row positions. Its +3 pt
            // takes the header from 55 to 58.
            Assert.Equal("3", LastParam("/api/check_challenge_api.php", "m_challenge_id"));
            Assert.Equal("58", Label("HeaderFooterPanel/header/PointLabel"));
            Assert.Equal("Say hello", (string)CurrentUser().PointHistory[0]["name"]);
            Tap("ChallengeThanksPopup(Clone)/Button");

            // Cleared: counted, and shown done: a tap asks nothing more.
            Assert.True(Until(() => Label(Normal + "00002/Bar/Label") == "1/1"));
            // A cleared tap mission no longer opens the confirmation: the tap comes back as
            // "cannot be tapped" and no popup is shown.
            Assert.EndsWith("cannot be tapped", Do("tap " + Normal + "00002"));
            Assert.False(Shows("MessageSmallPopup(Clone)"));

            // The limited tab is waited for before it is tapped; its row 00000 starts at 0/3.
            Assert.True(Until(() => Shows(Menu + "ControllePanel/Tab/LimitedChallengeTab")));
            Tap(Menu + "ControllePanel/Tab/LimitedChallengeTab");
            Assert.True(Until(() => Label(Menu + "ScrollPanel/LimitedChallengeContainer/Grid/00001/Name/Label") == "Holiday greeting"));
            Assert.Equal("0/3", Label(Menu + "ScrollPanel/LimitedChallengeContainer/Grid/00000/Bar/Label"));
            // Opened again, the clears' tab lists this user's one clear.
            Tap("ChallengePopup(Clone)/CloseButton");
            Tap("HeaderFooterPanel/footer/ChallengeButton");
            Tap(Menu + "ControllePanel/Tab/ClearChallengeTab");
            Assert.True(Until(() => Label(Menu + "ScrollPanel/ClearChallengeContainer/Grid/00000/Name/Label") == "Say hello"));
            Assert.True(Shows(Menu + "ScrollPanel/ClearChallengeContainer/Grid/00000/NewClear"));
            // Exactly one clear: row 00000 is flagged NewClear and there is no row 00001.
            Assert.False(Shows(Menu + "ScrollPanel/ClearChallengeContainer/Grid/00001"));
        }

        [Fact]
        public void MissionsJumpToAStoryTheShopDailyFreeSettingsAndATitle()
        {
            OpenMissions();
            const string Normal = Menu + "ScrollPanel/NormalChallengeContainer/Grid/";
            // Each row jumps elsewhere: 00000 to a story's detail, 00005 to the daily free list,
            // 00006 to notification settings, 00001 to the shop and 00003 to a title.
            Tap(Normal + "00000");
            Assert.True(Until(() => Label("StoryDetailPopup(Clone)/scrollPanel/InformationPanel/StoryLabel") == "Harbor Lights"));
            Tap("StoryDetailPopup(Clone)/CloseButton");

            Tap(Normal + "00005");
            Assert.Equal("Free today: chapter 1", Label("DailyFreePopup(Clone)/scrollPanel/InformationPanel/CaptionLabel"));
            // On its first visit the daily free list opens a help page on top, which is closed
            // before the list itself.
            Tap("WebViewPopup(Clone)/CloseButton");   // the first visit's help page
            Tap("DailyFreePopup(Clone)/CloseButton");

            Tap(Normal + "00006");
            Assert.True(Shows("NotificationSettingPopup(Clone)/settingPanel"));
            Tap("NotificationSettingPopup(Clone)/CloseButton");

            Tap(Normal + "00001");
            // The shop opens on its age check, which is answered with AgeType3Button before the
            // shop is closed.
            Assert.True(Until(() => Shows("ShopPopup(Clone)/AgeVerify")));
            Tap("ShopPopup(Clone)/AgeVerify/AgeType3Button");
            Tap("ShopPopup(Clone)/CloseButton");

            // The title jump asks first: "No" stays, "Yes" opens the title page.
            Tap(Normal + "00003");
            Assert.EndsWith("Open this title's page?", Label("MessageSmallPopup(Clone)/Label"));
            // RightButton is No and leaves the scene at Home; LeftButton is Yes and loads
            // TitleScene.
            Tap("MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.Equal("HomeScene", EngineHost.ActiveScene);
            Tap(Normal + "00003");
            Tap("MessageSmallPopup(Clone)/Buttons/LeftButton");
            // Once TitleScene is up, the server user's clear ids are read. Sorted and joined, they
            // must be exactly 4,6, so the story detail, settings and shop jumps cleared nothing.
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene"));
            // The daily free story and the title page opened clear their missions.
            Assert.True(Until(() => string.Join(",", CurrentUser().ChallengeClears.Select(x => (int)x["m_challenge_id"]).OrderBy(i => i)) == "4,6"));
        }

        [Fact]
        public void TheGiftTabReceivesGiftsIntoTheBalance()
        {
            OpenMissions();
            SayHello();
            Tap(Menu + "ControllePanel/Tab/ClearChallengeTab");
            Tap(Menu + "GiftPanel");
            const string Gifts = "HeaderFooterPanel/CampaignPanel/GiftTab/Grid/";
            // Gift rows are named by stock id; the wait on row 5 holds until the list has loaded.
            Assert.True(Until(() => Label(Gifts + "5/NameLabel") == "Autumn reading coupon"));
            Assert.Equal("From the Harbor Lights team", Label(Gifts + "1/SendLabel"));

            // Stock 1 is worth 30 pt. The header goes from 58 (after SayHello's +3) to 88, the row
            // leaves the grid, and u_stock_id 1 is sent.
            Tap(Gifts + "1/ReceiveButton");
            Assert.Equal("Received 30 pt", Label("GiftGetPopup(Clone)/PointLabel"));
            Assert.Equal("1", LastParam("/api/stock_receive_api.php", "u_stock_id"));
            Assert.False(Shows(Gifts + "1"));
            Assert.Equal("88", Label("HeaderFooterPanel/header/PointLabel"));
            Tap("GiftGetPopup(Clone)/CloseButton");
            // Stock 2 pays hearts, shown in the same popup label.
            Tap(Gifts + "2/ReceiveButton");
            Assert.Equal("Received 5 hearts", Label("GiftGetPopup(Clone)/PointLabel"));

            // Closing the panel goes back to the missions.
            Tap("GiftGetPopup(Clone)/CloseButton");
            Tap("HeaderFooterPanel/CampaignPanel/CloseButton");
            // The RewardButton showing means the mission popup is on top again.
            Assert.True(Shows(Menu + "ControllePanel/RewardButton"));
        }

        [Fact]
        public void TheRouletteSpinsAfterTheVideoAndShowsThePrize()
        {
            OpenMissions();
            // A new user starts with three spins, formatted into the button label.
            Assert.Equal(string.Format(Message.ChallengeRewardRemaining, 3), Label(Menu + "ControllePanel/RewardButton/Label"));
            Tap(Menu + "ControllePanel/RewardButton");
            const string Roulette = "RoulettePopup(Clone)/";
            Assert.True(Until(() => Label(Roulette + "RouletteContainer/CountIcon/Label") != null));
            Assert.Contains("30 points", Do("tree " + Roulette + "RouletteContainer/RouletteBoardWrap"));

            // Counted before the tap: the video button must send exactly one reward_play request
            // before the stop is tapped.
            int plays = Requests("/api/reward_play_api.php");
            Tap(Roulette + "RouletteContainer/Button/ButtonViewing");
            Assert.Equal(plays + 1, Requests("/api/reward_play_api.php"));
            Tap(Roulette + "RouletteContainer/Button/ButtonStop");
            // A wait limit of 120 is passed for the wheel to stop and the prize to show.
            Assert.True(Until(() => Label(Roulette + "ResultContainer/PrizeLabel") == "10 points", 120f));
        }

        [Fact]
        public void WithNoSpinsLeftTheRouletteOffersNoVideoUntilTheNextDay()
        {
            ToHome();
            // Server.Received is searched under its lock. The latest request carrying dlap_uid
            // names this install's user, whose spins are set to 0 before the mission popup opens.
            lock (Server.Received)
            {
                Server.FindUser(Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid")).RouletteRemaining = 0;
            }
            // Five seconds of frames run before the footer tap, as in OpenMissions.
            EngineHost.RunSeconds(5f);
            Tap("HeaderFooterPanel/footer/ChallengeButton");
            Assert.True(Until(() => Label(Menu + "ControllePanel/RewardButton/Label") == Message.ChallengeRewardEnd));
            Tap(Menu + "ControllePanel/RewardButton");
            Assert.True(Until(() => Shows("RoulettePopup(Clone)/RouletteContainer/Button/ButtonNoViewing")));
            Assert.False(Shows("RoulettePopup(Clone)/RouletteContainer/Button/ButtonViewing"));
            Assert.False(Shows("RoulettePopup(Clone)/RouletteContainer/CountIcon"));
            // The hidden video button takes no tap: no spin is asked for.
            int plays = Requests("/api/reward_play_api.php");
            // A hidden button comes back as "no active object", and the request count stays the
            // same.
            Assert.StartsWith("no active object", Do("tap RoulettePopup(Clone)/RouletteContainer/Button/ButtonViewing"));
            Assert.Equal(plays, Requests("/api/reward_play_api.php"));

            // A day later, the day's spins are back.
            Do("tap RoulettePopup(Clone)/RouletteContainer/CloseButton");
            Do("tap ChallengePopup(Clone)/CloseButton");
            // RouletteDay is written as yesterday's yyyy-MM-dd date; on reopening, the label shows
            // three spins again.
            CurrentUser().RouletteDay = System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            Tap("HeaderFooterPanel/footer/ChallengeButton");
            Assert.True(Until(() => Label(Menu + "ControllePanel/RewardButton/Label") == string.Format(Message.ChallengeRewardRemaining, 3)));
        }

        [Fact]
        public void CampaignListSortsTitlesAndACampaignOpensItsPage()
        {
            ToHome();
            Tap("HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            // Two seconds of frames run at My Page before the side button is tapped.
            EngineHost.RunSeconds(2f);
            Tap("ScrollPanel/BlockButton/SideGrid/Campaign");
            const string Titles = "CampaignListPopup(Clone)/campaignPanel/TitleGrid";
            Assert.True(Shows(Titles + "/1/Button"));
            // Newest campaign first (title 2's started later); ending soonest first puts title 1 (ends earlier) on top.
            Assert.Equal("2", PlayerCommands.Resolve(Titles).transform.GetChild(0).name);
            // "type" on the pull-down picks the entry with that text and answers "picked". After
            // it, child 0 of the grid is title 1's.
            Assert.StartsWith("picked", Do("type CampaignListPopup(Clone)/SortPullDownBase/SortPullDown " + Message.CampaignNearofEndSelectLabel));
            Assert.Equal("1", PlayerCommands.Resolve(Titles).transform.GetChild(0).name);

            Tap(Titles + "/1/Button");
            Assert.Equal("Harbor Street winter lanterns", Label("CampaignPopup(Clone)/scrollPanel/CampaignGrid/1/Label"));
            // The campaign already received is not among the running ones.
            Assert.DoesNotContain("launch gift", Do("tree CampaignPopup(Clone)"));
            Tap("CampaignPopup(Clone)/scrollPanel/CampaignGrid/1");
            Assert.True(Shows("WebViewPopup(Clone)"));
            // The opened page is checked on the WebViewObject found in the scene, by the campaign
            // page path and its ca query.
            Assert.Contains("/webview/campaign_item.php?ca=", Object.FindObjectOfType<WebViewObject>().Url);
        }

        [Fact]
        public void CouponsFromGiftsArriveAtTheNextStartAndLeadToTheirStoriesGachaAndTitle()
        {
            // The first-run intro taken into a prologue (the start-up notices come only once it is done), four
            // coupon gifts received, and the game started again.
            ToHomePastThePrologue();
            // Gifts 3 to 6 are the four coupon stocks. Start(keepData: true) restarts the game
            // with the saved data kept, so the received coupons come up as notices after the
            // background tap.
            ReceiveGifts("3", "4", "5", "6");
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");

            // The story coupon: its stories, narrowed to a title, open their detail. (The sale popped up once already.)
            const string Reward = "RewardGetPopup(Clone)/";
            const string Coupon = "CouponDetailPopup(Clone)/";
            // Each RewardGetPopup notice is checked by its text; its CheckButton then opens that
            // coupon's detail.
            Assert.True(Until(() => Label(Reward + "DetailLabel") == "Winter lanterns: you got Half-price story coupon x1."));
            Tap(Reward + "CheckButton");
            Assert.Equal("Stories this coupon is good for", Label(Coupon + "targetLabel"));
            Assert.Equal("The Lighthouse Keeper", Label(Coupon + "storyContainer/StoryGrid/000/Name"));
            Assert.Equal("Orchard at Dusk", Label(Coupon + "storyContainer/StoryGrid/001/Name"));
            // The sort tapped twice in quick succession lists the stories once, in their first order again.
            Do("tap " + Coupon + "storyContainer/StoryHeader/SelectBox");
            Tap(Coupon + "storyContainer/StoryHeader/SelectBox");
            Assert.Equal("The Lighthouse Keeper", Label(Coupon + "storyContainer/StoryGrid/000/Name"));
            Assert.False(Shows(Coupon + "storyContainer/StoryGrid/002"));
            Assert.False(Shows(Coupon + "gachaContainer") || Shows(Coupon + "bgGacha"));   // only the story coupon's parts
            // grid/2 narrows the list to title 2's stories, leaving only Orchard at Dusk at row
            // 000.
            Tap(Coupon + "grid/2/Button");
            Assert.Equal("Orchard at Dusk", Label(Coupon + "storyContainer/StoryGrid/000/Name"));
            Assert.False(Shows(Coupon + "storyContainer/StoryGrid/001"));
            Tap(Coupon + "storyContainer/StoryGrid/000");
            Assert.True(Until(() => Shows("StoryDetailPopup(Clone)")));
            Tap("StoryDetailPopup(Clone)/CloseButton");
            Tap(Coupon + "closeButton");
            Tap(Reward + "CloseButton");

            // The gacha coupon leads to its gacha.
            Assert.Contains("Free gacha draw", Label(Reward + "DetailLabel"));
            Tap(Reward + "CheckButton");
            Assert.Equal("Gachas this coupon is good for", Label(Coupon + "targetLabel"));
            Assert.True(Shows(Coupon + "gachaContainer/GachaGrid/0001"));
            // The detail request sends the coupon's item id, 902 for the gacha coupon.
            Assert.Equal("902", LastParam("/api/get_coupon_detail_api.php", "m_get_item_id"));
            Assert.Equal("1", Label(Coupon + "commonObj/Count/Number"));   // the one received, as the gacha counts it
            Tap(Coupon + "closeButton");
            // Cancel dismisses this notice, and the next one is checked straight after.
            Tap(Reward + "CancelButton");

            // A coupon the server no longer lists: its detail closes at once, and the notice with it.
            Assert.Contains("Autumn reading coupon", Label(Reward + "DetailLabel"));
            Tap(Reward + "CheckButton");
            Assert.False(Shows("CouponDetailPopup(Clone)"));

            // The reading ticket leads to the title of the story last read with it.
            Assert.Equal("Welcome: you got Beginner reading ticket x1.", Label(Reward + "DetailLabel"));
            Tap(Reward + "CheckButton");
            Assert.Equal("The Lighthouse Keeper", Label(Coupon + "ticketContainer/NextStoryContainer/StoryLabel"));
            Tap(Coupon + "ticketContainer/NextStoryContainer/Button");
            Assert.True(Until(() => EngineHost.ActiveScene == "TitleScene"));
        }
    }
}
