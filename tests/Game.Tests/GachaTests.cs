using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Gacha events (and My Room's bonus chance after a paid draw).
    public class GachaTests
    {
        const string Room = "UIRoot/MainCamera/ScrollPanel";
        const string Top = "UIRoot/MainCamera/ScrollPanel/";
        const string Exchange = "GachaPlayExchangePopup(Clone)/";
        const string Detail = "GachaItemDetailPopup(Clone)/";

        // Home → footer My Room (the trial notice and touch tutorial closed) → the event button → the event list.
        static void ToEventList(System.Action atHome = null)
        {
            MyRoomTests.ToMyRoom(atHome);
            Do("tap " + Room + "/EventsBotton");
            Assert.True(Until(() => Label("Controller/eventGrid/1/TitleLabel") != null));
        }

        static void OpenEvent(int id)
        {
            Do("tap Controller/eventGrid/" + id);
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows("Controller/gachaTexture/GachaCaption")));
        }

        // The confirmation's OK, then the draw effect (waited out) to the result.
        static void Draw()
        {
            Do("tap " + Exchange + "ExchangeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventResultScene"));
            Do("wait 2");
        }

        static void FreeDrawThenTop()
        {
            OpenEvent(1);
            Do("tap Controller/gachaTexture");
            Draw();
            Do("tap Controller/eventTopButtonObject");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows(Top + "SubGachaTexture/GachaCaption")));
        }

        [Fact]
        public void TheEventButtonListsTheEventsAndEachOpensItsTop()
        {
            ToEventList();
            Assert.Equal("Lantern Festival", Label("Controller/eventGrid/1/TitleLabel"));
            Assert.Equal("Winter Tales", Label("Controller/eventGrid/2/TitleLabel"));
            Assert.Equal("Summer Nights", Label("Controller/eventGrid/3/TitleLabel"));
            Assert.Equal("Ends 1/31 23:59", Label("Controller/eventGrid/1/EndDateLabel"));

            OpenEvent(1);
            Assert.Equal("Free draws: 1", Label("Controller/gachaTexture/FreeGachaObject/DiscountLabel"));
            Assert.Equal("/4", Label("Controller/infoItemComplete/Meter/MeterNumber/MaxLabel"));
            Do("tap Controller/backSceneButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventListScene" && Label("Controller/eventGrid/2/TitleLabel") != null));
            OpenEvent(2);
            Assert.Equal("40 pt to unlock", Label("Controller/gachaTexture/GachaCaption/ReleaseBackGround/Label"));
            Assert.Equal("2", Server.ReceivedOn("/api/gacha_top_api.php").Last().Param("m_gacha_series_id"));
        }

        [Fact]
        public void DrawsShowThePrizesAndTheirDetailsUntilTheHeartsRunOut()
        {
            ToEventList();
            OpenEvent(1);
            // The first draw is free: the effect, then the prize with Mina's comment.
            Do("tap Controller/gachaTexture");
            Assert.Equal("Hearts: 10 → 10", Label(Exchange + "UseHeartLabel"));
            Draw();
            Assert.Equal("Story: The Night Market", Label("Controller/effectController/charaView/itemDisplayObject/ItemName"));
            Assert.Equal("A story just for    \nus? Read it with me \ntonight.", Label("Controller/effectController/charaView/charaCommentLabel"));
            Do("tap Controller/effectController/charaView/buttonItemThumbnail");
            Assert.Equal("A short story with Mina at the night market.", Label(Detail + "ItemDetail"));
            Do("tap GachaItemDetailPopup(Clone)/CloseButton");
            // The result's Draw again asks for the next draw's hearts.
            Do("tap Controller/gachaPlayButtonObject");
            Assert.Equal("Hearts: 10 → 5", Label(Exchange + "UseHeartLabel"));
            Do("tap " + Exchange + "CloseButton");

            // Two draws for 10 hearts: the list of both prizes, the meter at 3 of 4.
            Do("tap Controller/eventTopButtonObject");
            Assert.True(Until(() => Label(Top + "MultiGachaTexture/GachaCaption/GachaBackGround/Label") == "Uses 10 hearts"));
            Do("tap " + Top + "MultiGachaTexture");
            Assert.Equal("Hearts: 10 → 0", Label(Exchange + "UseHeartLabel"));
            Draw();
            // One rare item guaranteed: the illustration (the rare one left) comes first, then the coat.
            Assert.Equal("Illustration: Harbor at dawn", Label("GachaEventResultPopup(Clone)/ItemList/RareItemBase/ItemName"));
            Assert.Equal("Festival coat", Label("GachaEventResultPopup(Clone)/Grid/0001/ItemName"));
            Do("tap GachaEventResultPopup(Clone)/CloseButton");
            Assert.Equal("3", Label("Controller/meterObject/MeterNumber/GetLabel"));
            Assert.Equal("2", Server.ReceivedOn("/api/gacha_play_api.php").Last().Param("play_number"));

            // Juniper's coat: her room is not open yet, so the closet button tells so.
            Do("tap Controller/effectController/itemGrid/01");
            Do("tap " + Detail + "GoButton");
            Assert.Equal("Juniper Holt is locked", Label("GachaItemDetailNoticePopup(Clone)/Header"));
            Do("tap GachaItemDetailNoticePopup(Clone)/CloseButton");
            Do("tap GachaItemDetailPopup(Clone)/CloseButton");

            // No hearts left (and no coupon received): one more draw asks for the shop instead. (The paid draw's bonus
            // chance is turned down first, and the event's top follows.)
            Assert.True(Until(() => Shows("MyRoomBonusChancePopup(Clone)")));
            Do("tap MyRoomBonusChancePopup(Clone)/CancelButton");
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows(Top + "SubGachaTexture/GachaCaption")));
            int plays = Requests("/api/gacha_play_api.php");
            Do("tap " + Top + "SubGachaTexture");
            Assert.Equal("[0e1438]You need 5 hearts but have 0.", Label("MessageSmallPopup(Clone)/Label"));
            Assert.False(Shows("GachaPlayExchangePopup(Clone)"));
            Assert.Equal(plays, Requests("/api/gacha_play_api.php"));

            // The coat drawn is owned in Juniper's closet (her room chosen and visited, as the server keeps it).
            CurrentUser().MyRoomCharaId = 21;
            CurrentUser().MyRoomVisited.Add(21);
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Tap("HeaderFooterPanel/footer/HomeButton");
            CloseHomePopups();
            Do("tap HeaderFooterPanel/footer/VipButton");
            Assert.True(Until(() => Label(Room + "/Info/Name/Label") == "Juniper Holt"));
            Do("tap " + Room + "/ClosetBotton");
            Assert.True(Until(() => Label("MyRoomClosetPopup(Clone)/PossessionNumber") == "2 / 3"));
        }

        [Fact]
        public void ACouponPaysADrawOnceChosen()
        {
            // Not held before it is received from the gift box.
            ToEventList();
            FreeDrawThenTop();
            Assert.False(Shows(Top + "SubGachaTexture/CouponBalloon"));

            ToEventList(() => MissionTests.ReceiveGifts("4"));
            FreeDrawThenTop();
            Assert.Equal("Coupon available!", Label(Top + "SubGachaTexture/CouponBalloon/Label"));
            Do("tap " + Top + "SubGachaTexture");
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            const string coupons = "CouponGachaListPopup(Clone)/";
            Assert.Equal("Free gacha draw", Label(coupons + "couponPanel/Grid/0000/Name"));
            // Deciding with no coupon chosen is refused.
            Do("tap " + coupons + "SelectButton");
            Assert.Equal("[0e1438]Choose a coupon first.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("tap " + coupons + "couponPanel/Grid/0000/TapField");
            Do("tap " + coupons + "SelectButton");
            Assert.Equal("Coupons: 1 → 0", Label(Exchange + "UseHeartLabel"));
            // The effect skipped: straight to the result.
            Do("tap " + Exchange + "SkipEffectCheck");
            Do("tap " + Exchange + "ExchangeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventResultScene"));
            Do("wait 2");
            Assert.Equal("Festival coat", Label("Controller/effectController/charaView/itemDisplayObject/ItemName"));
            Assert.Equal("902", Server.ReceivedOn("/api/gacha_play_api.php").Last().Param("coupon_m_get_item_id"));
            Assert.Equal("10", Label("HeaderFooterPanel/header/HeartLabel"));
            Do("tap Controller/eventTopButtonObject");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows(Top + "SubGachaTexture/GachaCaption")));
            Assert.False(Shows(Top + "SubGachaTexture/CouponBalloon"));
        }

        // Back numbers are opened with points: too few points for one, the other opened and drawn from.
        [Fact]
        public void ABackNumberOpensForItsPointsAndTooFewPointsAreRefused()
        {
            ToEventList();
            OpenEvent(3);
            Do("tap Controller/gachaTexture");
            Do("tap GachaEventReleasePopup(Clone)/Panel/ExchangeReleaseButton");
            Assert.Equal("[0e1438]You need 60 pt but have 55 pt.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.False(Shows("GachaReleaseExchangePopup(Clone)"));
            Do("tap GachaEventReleasePopup(Clone)/CloseButton");

            Do("tap Controller/backSceneButton");
            Assert.True(Until(() => Label("Controller/eventGrid/2/TitleLabel") != null));
            OpenBackNumber(2);
            Assert.Equal("15", Label("HeaderFooterPanel/header/PointLabel"));
            Assert.Equal("Free draws: 1", Label("Controller/gachaTexture/FreeGachaObject/DiscountLabel"));

            // With 60 pt Summer Nights opens too, and draws its own prizes.
            CurrentUser().FreePoint = 60;
            Do("tap Controller/backSceneButton");
            Assert.True(Until(() => Label("Controller/eventGrid/3/TitleLabel") != null));
            OpenEvent(3);
            Do("tap Controller/gachaTexture");
            Do("tap GachaEventReleasePopup(Clone)/Panel/ExchangeReleaseButton");
            Do("tap GachaReleaseExchangePopup(Clone)/ExchangeButton");
            Do("wait 1");
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows("Controller/gachaTexture/FreeGachaObject")));
            Do("tap Controller/gachaTexture");
            Draw();
            Assert.Equal("Story: Fireflies in the Orchard", Label("Controller/effectController/charaView/itemDisplayObject/ItemName"));
        }

        // Event N's release: its popup, the confirmation, the success message → its top, now running.
        static void OpenBackNumber(int id)
        {
            OpenEvent(id);
            Do("tap Controller/gachaTexture");
            Do("tap GachaEventReleasePopup(Clone)/Panel/ExchangeReleaseButton");
            Assert.Equal("Points: 55 pt → 15 pt", Label("GachaReleaseExchangePopup(Clone)/UseHeartLabel"));
            Do("tap GachaReleaseExchangePopup(Clone)/ExchangeButton");
            Do("wait 1");
            Assert.Equal("[0e1438]\"Winter Tales\" is now unlocked.", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows("Controller/gachaTexture/FreeGachaObject")));
        }

        [Fact]
        public void ThePrizeListShowsWhatIsDrawnAndTheCompletedIllustrationIsSaved()
        {
            ToEventList();
            OpenBackNumber(2);
            Do("tap Controller/gachaTexture");
            Draw();
            Do("tap Controller/itemListButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventItemListScene" && Label("Controller/conditionPanel/Meter/MeterNumber/GetLabel") == "1"));
            const string grid = "Controller/scrollPanel/Grid/";
            Assert.Equal("Story: Snow on the Pier", Label(grid + "001/ItemName"));
            Assert.False(Shows(grid + "001/Mask"));
            Assert.True(Shows(grid + "002/Mask"));
            // A prize not drawn yet: its detail, its button off.
            Do("tap " + grid + "002");
            Assert.Equal("Illustration: Frozen harbor", Label(Detail + "ItemName"));
            Assert.Contains("collider is off", Do("tap " + Detail + "GoButton"));
            Do("tap GachaItemDetailPopup(Clone)/CloseButton");
            Do("tap Controller/scrollPanel/Odds/Button");
            Assert.True(Shows("WebViewPopup(Clone)"));
            // The odds page shows the figures its address carries, each encoded by the caller and again by the web view.
            Assert.Contains("Text#2 \"Normal: 70%\"", Do("tree " + Object.FindObjectOfType<WebViewObject>().name));
            Do("tap WebViewPopup(Clone)/CloseButton");

            // The second (and last) prize completes the illustration, which is then saved.
            Do("tap Controller/EventTopButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows("Controller/gachaTexture/GachaCaption")));
            Do("tap Controller/gachaTexture");
            Draw();
            Do("tap Controller/itemListButton");
            Assert.True(Until(() => Label("Controller/conditionPanel/Meter/MeterNumber/GetLabel") == "2"));
            Do("tap Controller/conditionPanel/CompIllustButton");
            Assert.True(Until(() => Shows("Controller/completePanel/Container/SaveButton")));
            Do("tap Controller/completePanel/Container/SaveButton");
            Do("tap AlbumDownloadPopup(Clone)/PopupBackGround/SaveButton");
            Assert.True(Until(() => Label("MessageSmallPopup(Clone)/Label") == "[0e1438]Saved."));

            // The drawn story prize is a novel (The Lighthouse Keeper): its button opens the novel's story scene.
            Do("tap MessageSmallPopup(Clone)/Buttons/CenterButton");
            Do("tap AlbumDownloadPopup(Clone)/CloseButton");
            Do("tap Controller/conditionPanel/ItemListButton");
            Do("tap " + grid + "001");
            Do("tap " + Detail + "GoButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "StorySceneNovel"));
        }

        // A prize's "Open the closet" opens its character's closet once her room is unlocked, and tells her locked
        // before; a comment set drawn is owned in its character's closet.
        [Fact]
        public void APrizeOpensItsCharactersClosetOnceHerRoomIsUnlocked()
        {
            ToEventList();
            FreeDrawThenTop();
            Do("tap " + Top + "SubGachaTexture");
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Draw();
            Assert.Equal("Festival coat", Label("Controller/effectController/itemGrid/00/Label"));
            BackToTopPastTheBonusChance();
            Do("tap " + Top + "SubGachaTexture");
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Draw();
            Assert.True(Until(() => Label("Controller/effectController/itemGrid/00/Label") == "Festival lines"));
            Do("tap Controller/effectController/itemGrid/00");
            Do("tap " + Detail + "GoButton");
            const string Lines = "MyRoomClosetPopup(Clone)/ScrollPanel/CommentPackContainer/Table/Grid/00002/";
            Assert.True(Until(() => Label(Lines + "ItemName") == "Festival lines"));
            Assert.False(Shows(Lines + "NoLabel"));
            // One tap picks it, as Apply then says.
            Do("tap " + Lines.TrimEnd('/'));
            Do("tap MyRoomClosetPopup(Clone)/SettingButton/Button");
            Assert.Equal("[0e1438]Change to the following?\nFestival lines\n", Label("MessageSmallPopup(Clone)/Label"));
            Do("tap MessageSmallPopup(Clone)/CloseButton");
            Do("tap MyRoomClosetPopup(Clone)/CloseButton");
            Do("tap " + Detail + "CloseButton");

            // Juniper's coat in the prize list: locked, then unlocked with the room key from the notice.
            BackToTopPastTheBonusChance();
            OpenCoat();
            Assert.Equal("Juniper Holt is locked", Label("GachaItemDetailNoticePopup(Clone)/Header"));
            Do("tap GachaItemDetailNoticePopup(Clone)/OpenButton");
            Assert.True(Until(() => Shows("MyRoomCharaListPopup(Clone)/mItemGrid/001")));
            Do("tap MyRoomCharaListPopup(Clone)/mItemGrid/001");
            Do("tap MyRoomCharaReleasePopup(Clone)/UseButton");
            Assert.True(Until(() => Shows("MyRoomCharaReleaseSuccessPopup(Clone)/CloseButton")));
            Do("tap MyRoomCharaReleaseSuccessPopup(Clone)/CloseButton");
            Do("tap MyRoomCharaListPopup(Clone)/CloseButton");
            Do("tap GachaItemDetailNoticePopup(Clone)/CloseButton");
            Do("tap " + Detail + "CloseButton");
            Do("tap Controller/EventTopButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows("Controller/infoItemComplete/GetItemList")));
            OpenCoat();
            Assert.True(Until(() => Label("MyRoomClosetPopup(Clone)/ScrollPanel/DressContainer/Table/Grid/00002/ItemName") == "Festival coat"));
            Assert.False(Shows("GachaItemDetailNoticePopup(Clone)"));
        }

        // The result's way back to the event's top, the paid draw's bonus chance turned down.
        static void BackToTopPastTheBonusChance()
        {
            Do("tap Controller/eventTopButtonObject");
            Assert.True(Until(() => Shows("MyRoomBonusChancePopup(Clone)")));
            Do("tap MyRoomBonusChancePopup(Clone)/CancelButton");
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene" && Shows(Top + "SubGachaTexture/GachaCaption")));
        }

        // From the event's top: the prize list, the coat's detail, its "Open the closet".
        static void OpenCoat()
        {
            Do("tap Controller/infoItemComplete/GetItemList");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventItemListScene" && Label("Controller/scrollPanel/Grid/002/ItemName") == "Festival coat"));
            Do("tap Controller/scrollPanel/Grid/002");
            Do("tap " + Detail + "GoButton");
            EngineHost.RunSeconds(2f);
        }

        // After a draw paid with hearts, a non-member is offered My Room's bonus chance; turning it down
        // is asked once more, then sent, and the event's top follows.
        [Fact]
        public void APaidDrawOffersTheBonusChanceAndItCanBeTurnedDown()
        {
            ToEventList();
            FreeDrawThenTop();
            Do("tap " + Top + "SubGachaTexture");
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.Equal("Hearts: 10 → 5", Label(Exchange + "UseHeartLabel"));
            Draw();
            Do("tap Controller/eventTopButtonObject");
            Do("wait 1");
            Assert.Equal("Become a member now to get free draws: 1", Label("MyRoomBonusChancePopup(Clone)/Message2"));
            Assert.Equal("5 hearts", Label("MyRoomBonusChancePopup(Clone)/Box/Label"));
            Assert.Equal("GachaEventResultScene", EngineHost.ActiveScene);
            Do("tap MyRoomBonusChancePopup(Clone)/CancelButton");
            Assert.Equal("[0e1438]If you close this, the bonus chance will be lost. Close anyway?", Label("MessageSmallPopup(Clone)/Label"));
            int rejects = Requests("/api/post_bonus_chance_reject_api.php");
            Do("tap MessageSmallPopup(Clone)/Buttons/RightButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventTopScene"));
            Assert.Equal(rejects + 1, Requests("/api/post_bonus_chance_reject_api.php"));
            Assert.Equal("1", Server.ReceivedOn("/api/post_bonus_chance_reject_api.php").Last().Param("m_gacha_series_id"));
        }
    }
}
