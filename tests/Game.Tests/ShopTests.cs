/*
 * Tests the shop popup against the StoreService store and the fake server, covering prices, the
 * age pane, purchases of points and tickets, joining the pass and changing its bonus, restore, and
 * history. Before StoreService.SetPurchase names a product, a buy tap sends no receipt to
 * /purchase_aos_api.php; after it, the receipt reaches the server and IsUnfinished turns false for
 * that product. Most tests open the shop through Home or OpenShopFromHeader, which call
 * StoreService.Reset and then answer the age pane. One test reaches the pass through the search
 * tests' feature page helpers instead.
 */
using System.Linq;
using Sdk;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // The shop, purchases, subscriptions, restore and history.
    public class ShopTests
    {
        /// <summary>
        /// Path prefixes for the shop menu, its scroll contents and its tab bar.
        /// </summary>
        const string Shop = "ShopPopup(Clone)/ShopMenu/";
        const string Scroll = Shop + "ShopScroll/";
        const string Tabs = Shop + "TabPanel/ShopTab/";

        // Home with its start-up popups opened (the shop goes above them).
        static void Home()
        {
            // The store is reset before Home, so that a purchase set by an earlier test does not
            // carry into this one.
            StoreService.Reset();
            ToHome();
            EngineHost.RunSeconds(5f);
        }

        // Home → the header's point button → the age pane answered "20 or over" → the shop.
        static void OpenShopFromHeader()
        {
            Home();
            Tap("HeaderFooterPanel/header/PointLabel");
            Assert.True(Until(() => Shows("ShopPopup(Clone)/AgeVerify")));
            Tap("ShopPopup(Clone)/AgeVerify/AgeType3Button");
            // The label on pack 001 is filled once the store's prices have loaded.
            Assert.True(Until(() => Label(Scroll + "PointContainer/001/BuyButton/Label") != null));
        }

        [Fact]
        public void PointsShowStorePricesAndOnlyAPaidPurchaseRaisesTheBalance()
        {
            OpenShopFromHeader();
            // The first visit's coach mark: a tap turns its picture into its note (marked seen), the next closes it.
            Tap(Shop + "TutorialPanel/Background");
            // The first tap shows TutorialMessage8 as the note.
            Assert.Equal(Message.TutorialMessage8, Label(Shop + "TutorialPanel/MessageLabel/Label"));
            // The coach mark is registered with the server as tutorial id 9, a different number
            // from the message's.
            Assert.True(Until(() => LastParam("/api/tutorial_regist_api.php", "tutorial_id") == "9"));
            Tap(Shop + "TutorialPanel/Background");
            Assert.False(Shows(Shop + "TutorialPanel"));
            Assert.Equal("100 pt", Label(Scroll + "PointContainer/000/Name"));
            // Prices come from the store as formatted yen strings.
            Assert.Equal("¥120", Label(Scroll + "PointContainer/000/BuyButton/Label"));
            Assert.Equal("¥600", Label(Scroll + "PointContainer/001/BuyButton/Label"));
            // A new account starts with 55 pt, the balance the history test adds up.
            Assert.Equal("55 pt", Label(Shop + "PointLabel"));

            // The store answers unpaid: nothing reaches the server and the balance stays.
            int purchases = Requests("/purchase_aos_api.php");
            Tap(Scroll + "PointContainer/001/BuyButton");
            // The check runs after one engine second, with no wait condition, since nothing is
            // expected.
            EngineHost.RunSeconds(1f);
            Assert.Equal(purchases, Requests("/purchase_aos_api.php"));
            Assert.Equal("55 pt", Label(Shop + "PointLabel"));

            // Paid: the receipt goes to the server and the balance goes up by 500 + 50 free.
            StoreService.SetPurchase("points_550");
            Tap(Scroll + "PointContainer/001/BuyButton");
            // 55 pt plus the 550 pt pack gives 605 pt.
            Assert.True(Until(() => Label(Shop + "PointLabel") == "605 pt"));
            // The receipt sent holds the product id, and pf_price is the store's display price.
            Assert.Contains("points_550", LastParam("/purchase_aos_api.php", "purchase_data"));
            Assert.Equal("¥600", LastParam("/purchase_aos_api.php", "pf_price"));
            // After the server has taken the receipt, the store purchase is no longer unfinished.
            Assert.False(StoreService.IsUnfinished("points_550"));
            // The header shows the same balance without its unit.
            Assert.True(Until(() => Label("HeaderFooterPanel/header/PointLabel") == "605"));
        }

        [Fact]
        public void TheMonthlyLimitOfAnUnder16RefusesABigPack()
        {
            Home();
            // The heart label opens the shop too, through the same age pane.
            Tap("HeaderFooterPanel/header/HeartLabel");
            Assert.True(Until(() => Shows("ShopPopup(Clone)/AgeVerify")));
            // Answering under 16 brings up a message about the ¥5000 monthly limit before the
            // shop.
            Tap("ShopPopup(Clone)/AgeVerify/AgeType1Button");
            Assert.True(Until(() => Shows("MessageSmallPopup(Clone)")));
            Assert.Contains("¥5000 monthly limit", Label("MessageSmallPopup(Clone)/Label"));
            Tap("MessageSmallPopup(Clone)/Buttons/LeftButton");
            // Closing the message leaves the shop on hearts, where pack 001 is ¥600.
            Assert.True(Until(() => Label(Scroll + "HeartContainer/001/BuyButton/Label") == "¥600"));

            // Even a paid ¥5,800 pack is refused before the store is asked.
            Tap(Tabs + "PointTab");
            // The price label has a thousands separator, but the limit message has none.
            Assert.True(Until(() => Label(Scroll + "PointContainer/002/BuyButton/Label") == "¥5,800"));
            StoreService.SetPurchase("points_5000");
            int purchases = Requests("/purchase_aos_api.php");
            Tap(Scroll + "PointContainer/002/BuyButton");
            Assert.True(Until(() => Shows("MessageSmallPopup(Clone)")));
            Assert.Contains("only ¥5000 is left", Label("MessageSmallPopup(Clone)/Label"));
            Assert.Equal(purchases, Requests("/purchase_aos_api.php"));
            // The refused purchase is still unfinished in the store, because no receipt was sent.
            Assert.True(StoreService.IsUnfinished("points_5000"));
            // Reset here, because the unfinished purchase would otherwise stay for later tests.
            StoreService.Reset();
        }

        [Fact]
        public void MyPagesShopButtonOpensTheShopOnThePass()
        {
            Home();
            Tap("HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            Tap("ScrollPanel/TopButton/ShopButton");
            Assert.True(Until(() => Shows("ShopPopup(Clone)/AgeVerify")));
            Tap("ShopPopup(Clone)/AgeVerify/AgeType3Button");
            Assert.True(Until(() => Label(Scroll + "SubscribeContainer/30_BuyNewPlan/BuyButton/Label") == "Join Story Pass Plus: ¥980 a month"));
            // From MyPage the shop opens on the pass plans, with the point packs hidden.
            Assert.False(Shows(Scroll + "PointContainer"));
        }

        [Fact]
        public void AWebPagesPassLinkOffersThePlansToJoinAndAMemberTheShopsPassTab()
        {
            // This test reaches the feature page without Home, so it resets the store itself.
            StoreService.Reset();
            SearchTests.OpenFeaturePage();
            Tap("JoinThePass");
            // The page's pass link opens a subscription popup that has its own age pane.
            Assert.True(Until(() => Shows("ShopSubscriptionPopup(Clone)/AgeVerify")));
            Tap("ShopSubscriptionPopup(Clone)/AgeVerify/AgeType3Button");
            const string Plan = "ShopSubscriptionPopup(Clone)/ShopMenu/Scroll/SubscribeContainer/30_BuyNewPlan/";
            Assert.True(Until(() => Label(Plan + "BuyButton/Label") == "Join Story Pass Plus: ¥980 a month"));
            Assert.Equal("350 pt", Label(Plan + "Texture/IconPoint/Item"));
            // The two bonus types are points only, or fewer points plus hearts.
            Assert.Equal("150 pt + 35 hearts", Label(Plan + "Texture/IconHalf/Item"));

            // Unpaid, the store cancels and nothing is sent; paid, the pass is joined and the shop shows the member.
            Tap(Plan + "BuyButton");
            // Picking the points bonus leads to the confirmation.
            Tap("ShopSubscriptionSelectPopup(Clone)/Scroll/IconPoint/Tap");
            int purchases = Requests("/purchase_aos_api.php");
            Tap("ShopSubscriptionConfirmPopup(Clone)/YesButton");
            // The first Yes, still unpaid, sends no receipt and leaves the confirmation open for
            // the second Yes.
            Assert.Equal(purchases, Requests("/purchase_aos_api.php"));
            StoreService.SetPurchase("story_pass_plus");
            Tap("ShopSubscriptionConfirmPopup(Clone)/YesButton");
            Assert.True(Until(() => Label(Shop + "NewSubscriptionStatus/Label") == "Member" && !Shows("ShopSubscriptionPopup(Clone)")));
            // The points bonus is sent as select id 1; the half bonus in the subscribe test is 2.
            Assert.Equal("1", LastParam("/api/post_subscription_select_api.php", "m_subscription_select_id"));

            // A member following the link again gets the shop on its pass tab.
            Tap("ShopPopup(Clone)/CloseButton");
            Assert.True(Until(() => !Shows("ShopPopup(Clone)")));
            // Joining closed the popups under the shop, the web page with them: its banner opens it again.
            Assert.False(Shows("WebViewPopup(Clone)"));
            // The feature banner is tapped again without going back to Home.
            SearchTests.TapFeatureBanner();
            Tap("JoinThePass");
            // For a member, the link opens the shop on member info, with the point packs hidden.
            Assert.True(Until(() => Shows(Scroll + "SubscribeContainer/40_MemberInfo") && !Shows(Scroll + "PointContainer")));
            Assert.False(Shows("ShopSubscriptionPopup(Clone)"));
        }

        [Fact]
        public void UnlimitedTicketsAreListedAndAPaidOneIsSentToTheServer()
        {
            OpenShopFromHeader();
            Tap(Tabs + "UnlimitedTicketTab");
            Assert.True(Until(() => Label(Scroll + "TicketContainer/001/BuyButton/Label") == "¥800"));
            // The ticket name holds no line break, unlike the next ticket's name.
            Assert.Equal("Day Pass (24 hours)", Label(Scroll + "TicketContainer/000/Name"));
            Assert.Equal("Weekend Pass\n(72 hours)", Label(Scroll + "TicketContainer/001/Name"));

            int purchases = Requests("/purchase_aos_api.php");
            Tap(Scroll + "TicketContainer/000/BuyButton");
            // The unpaid tap is checked at once, with no wait.
            Assert.Equal(purchases, Requests("/purchase_aos_api.php"));
            StoreService.SetPurchase("ticket_24h");
            Tap(Scroll + "TicketContainer/000/BuyButton");
            // The wait needs both the receipt request and the store purchase being finished.
            Assert.True(Until(() => Requests("/purchase_aos_api.php") == purchases + 1 && !StoreService.IsUnfinished("ticket_24h")));
            Assert.Contains("ticket_24h", LastParam("/purchase_aos_api.php", "purchase_data"));
        }

        [Fact]
        public void SubscribingPicksABonusTypeAndAMemberCanChangeIt()
        {
            OpenShopFromHeader();
            Tap(Tabs + "SubscribeTab");
            Assert.True(Until(() => Label(Scroll + "SubscribeContainer/30_BuyNewPlan/BuyButton/Label") == "Join Story Pass Plus: ¥980 a month"));
            // The older plan is offered beside the Plus plan at ¥480.
            Assert.Equal("Join Story Pass: ¥480 a month", Label(Scroll + "SubscribeContainer/50_BuyOldPlan/BuyButton/Label"));

            Tap(Scroll + "SubscribeContainer/30_BuyNewPlan/BuyButton");
            Assert.Equal("350 pt", Label("ShopSubscriptionSelectPopup(Clone)/Scroll/IconPoint/Item"));
            Assert.Equal("150 pt + 35 hearts", Label("ShopSubscriptionSelectPopup(Clone)/Scroll/IconHalf/Item"));
            // The hearts-and-points bonus is the one picked here.
            Tap("ShopSubscriptionSelectPopup(Clone)/Scroll/IconHalf/Tap");
            Assert.True(Shows("ShopSubscriptionConfirmPopup(Clone)"));

            // Unpaid, the store cancels: no receipt reaches the server and the confirmation stays.
            int purchases = Requests("/purchase_aos_api.php");
            Tap("ShopSubscriptionConfirmPopup(Clone)/YesButton");
            Assert.Equal(purchases, Requests("/purchase_aos_api.php"));
            Assert.True(Shows("ShopSubscriptionConfirmPopup(Clone)"));

            StoreService.SetPurchase("story_pass_plus");
            Tap("ShopSubscriptionConfirmPopup(Clone)/YesButton");
            // The half bonus is sent as select id 2.
            Assert.True(Until(() => Requests("/api/post_subscription_select_api.php") > 0 && LastParam("/api/post_subscription_select_api.php", "m_subscription_select_id") == "2"));
            Assert.Contains("story_pass_plus", LastParam("/purchase_aos_api.php", "purchase_data"));
            // The server's user record holds the joined plan as its first subscription history
            // entry.
            Assert.Equal("Story Pass Plus ¥980", CurrentUser().SubscriptionHistory[0]["planname"] + " " + CurrentUser().SubscriptionHistory[0]["name"]);

            // A member: the shop opens again on the pass, now with the bonus type buttons.
            const string Buttons = Scroll + "SubscribeContainer/40_MemberInfo/Frame/NewPlan/Buttons/";
            Assert.True(Until(() => Shows(Buttons + "HalfSelectButton") && !Shows("ShopSubscriptionConfirmPopup(Clone)")));
            Assert.Equal("Member", Label(Shop + "NewSubscriptionStatus/Label"));
            // The end date is one month after today on the local clock, in yyyy/MM/dd.
            Assert.Equal("Valid until " + System.DateTime.Now.AddMonths(1).ToString("yyyy/MM/dd"), Label(Scroll + "SubscribeContainer/40_MemberInfo/Frame/NewPlan/Continue/EndDate"));
            Tap(Buttons + "HalfSelectButton");
            Assert.True(Shows("ShopSubscriptionChangeConfirmPopup(Clone)"));
            int selects = Requests("/api/post_subscription_select_api.php");
            Tap("ShopSubscriptionChangeConfirmPopup(Clone)/YesButton");
            // Confirming a change of bonus sends exactly one more select request.
            Assert.True(Until(() => Requests("/api/post_subscription_select_api.php") == selects + 1));
        }

        [Fact]
        public void RestoreFindsNothingUnpaidAndBringsBackAPaidPass()
        {
            OpenShopFromHeader();
            Tap(Tabs + "SubscribeTab");
            string restore = Scroll + "SubscribeContainer/70_RestoreButton/RestoreButton";
            Assert.True(Until(() => Shows(restore)));

            Tap(restore);
            // The left button confirms the restore.
            Tap("MessageSmallPopup(Clone)/Buttons/LeftButton");
            // ?? "" covers the time before the message exists, and EndsWith lets other text come
            // before the message.
            Assert.True(Until(() => (Label("MessageSmallPopup(Clone)/Label") ?? "").EndsWith(Message.ShopSubscribeRestoreNone)));
            // The centre button closes the result so that restore can be tapped again.
            Tap("MessageSmallPopup(Clone)/Buttons/CenterButton");

            StoreService.SetPurchase("story_pass_monthly");
            int purchases = Requests("/purchase_aos_api.php");
            Tap(restore);
            Tap("MessageSmallPopup(Clone)/Buttons/LeftButton");
            Assert.True(Until(() => (Label("MessageSmallPopup(Clone)/Label") ?? "").EndsWith(Message.ShopSubscribeRestoreSuccess)));
            // Restoring the paid pass sends one receipt.
            Assert.Equal(purchases + 1, Requests("/purchase_aos_api.php"));
            Assert.False(StoreService.IsUnfinished("story_pass_monthly"));
        }

        [Fact]
        public void HistoryListsPointsHeartsTicketsAndPasses()
        {
            Home();
            Tap("HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            Tap("ScrollPanel/TopButton/HistoryButton");
            const string History = Shop + "HistoryScroll/";
            // The day's login bonus over the welcome gift: the rows add up to the balance (55 pt).
            Assert.True(Until(() => Label(History + "PointHistoryContainer/Grid/00000/ReasonLabel") == "Login bonus: 5 points"));
            Assert.Equal("+5 pt", Label(History + "PointHistoryContainer/Grid/00000/PointLabel"));
            Assert.Equal("Welcome gift", Label(History + "PointHistoryContainer/Grid/00001/ReasonLabel"));
            // 5 pt from the login bonus plus 50 pt from the gift gives the 55 pt balance.
            Assert.Equal("+50 pt", Label(History + "PointHistoryContainer/Grid/00001/PointLabel"));

            Tap(Shop + "TabPanel/HistoryTab/HeartHistoryTab");
            // The hearts history holds the welcome gift.
            Assert.True(Until(() => Label(History + "HeartHistoryContainer/Grid/00000/ReasonLabel") == "Welcome gift"));
            Tap(Shop + "TabPanel/HistoryTab/UnlimitedTicketHistoryTab");
            // A new account has used no ticket and paid for no pass.
            Assert.True(Until(() => Label(History + "UnlimitedTicketHistoryContainer/Grid/Label") == Message.NoHistory));
            Tap(Shop + "TabPanel/HistoryTab/SubscribeHistoryTab");
            Assert.True(Until(() => Label(History + "SubscribeHistoryContainer/Grid/Label") == Message.NoHistory));

            // The balance detail from MyPage.
            Tap("ShopPopup(Clone)/CloseButton");
            Tap("ScrollPanel/TopButton/ShopDetailButton");
            // The detail popup opened from MyPage shows the same 55 pt.
            Assert.Equal("55 pt", Label("ShopDetailPopup(Clone)/Point/RemainLabel/Point"));
        }
    }
}
