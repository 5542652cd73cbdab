/*
 * Runs the debug panels, the developer test screen and the SDK sample scenes end to end. Each test
 * first calls Installed, which takes an install to Home and stores the newest dlap_uid the fake
 * server received in the static uid. It then restarts the player with keepData and a named scene,
 * drives it with Do, and waits with Until. Checks read both the screen (Label, Shows, and Field
 * over the IMGUI controls drawn last) and the server side (Sent, Requests and the UserState
 * record). Because uid is static and reassigned by every Installed call, Sent always counts
 * requests from the install made most recently.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // The debug panels, the developer test screen and the SDK sample scenes, started as the player's
    // --scene starts them, on the data folder of an install that has reached Home (the developer's device).
    public class DebugTests
    {
        /// <summary>
        /// Path prefix under the DebugPanelRe scene's root; menu rows are reached as Re +
        /// "MENULIST/00n" and the rows of each page as Re + page + "/00n".
        /// </summary>
        const string Re = "Controller/backGround/";

        /// <summary>
        /// Set only by Installed and read by Sent and by the asserts on IDs, so a test must call
        /// Installed before using either.
        /// </summary>
        static string uid;

        // An install taken to Home; returns its server record.
        static UserState Installed()
        {
            ToHome();
            // The lock keeps the server from adding to Received while it is being searched; Last
            // throws if no request so far carried a dlap_uid.
            lock (Server.Received)
            {
                uid = Server.Received.Last(r => r.Param("dlap_uid") != null).Param("dlap_uid");
            }
            return Server.FindUser(uid);
        }

        static int Sent(string path, string param, string value)
        {
            lock (Server.Received)
            {
                // A request counts if its dlap_uid, or its uid when it has no dlap_uid, is this
                // install's and param equals value. The uid fallback is what lets the link request
                // in the sample test be counted.
                return Server.ReceivedOn(path).Count(r => (r.Param("dlap_uid") ?? r.Param("uid")) == uid && r.Param(param) == value);
            }
        }

        // The text of the N-th IMGUI field the screen drew last.
        static string Field(int n)
        {
            // Gives null when no field with that number was drawn last, so callers that call
            // Contains on the result rely on the field being there.
            GUIControl c = GUI.Drawn.FirstOrDefault(x => x.Kind == "Field" && x.Field == n);
            return c != null ? c.Text : null;
        }

        [Fact]
        public void DebugPanelReGivesADebugUserPointsAndHeartsAndSwitchesTheMembership()
        {
            UserState user = Installed();
            // Flags the server record before the panel starts, so the panel reads this user as a
            // debug user.
            user.DebugUser = true;
            // Home's header values before the panel runs; the grants are checked later as +500
            // points and +1000 hearts against them.
            int points = int.Parse(Label("HeaderFooterPanel/header/PointLabel"));
            int hearts = int.Parse(Label("HeaderFooterPanel/header/HeartLabel"));

            Start(keepData: true, scene: "DebugPanelRe");
            // With two roots named Controller, the #2 suffix picks the second one, the panel's.
            Do("tap Controller#2");
            Assert.True(Until(() => Label(Re + "baseInfo/BaseInfoLabelMonth") == "「月額非会員」"));
            Assert.StartsWith("(デバッグ)", Label(Re + "baseInfo/BaseInfoLabelDebugUser"));
            Do("tap " + Re + "MENULIST/001");
            Assert.Equal("500ポイント付与", Label(Re + "ADDITEM/000/Label"));
            // One tap on row 000 (500 points) and two on row 001, which sends debug_type 2 each
            // time. The hearts end 1000 higher, so each 001 tap adds 500.
            Do("tap " + Re + "ADDITEM/000");
            Do("tap " + Re + "ADDITEM/001");
            Do("tap " + Re + "ADDITEM/001");
            Assert.True(Until(() => Sent("/api/debug_button_api.php", "debug_type", "2") == 2));

            // Becoming a member goes back to the top; Home then shows the new balances and the panel the membership.
            Do("tap " + Re + "menuButton");
            Do("tap " + Re + "MENULIST/002");
            Assert.Equal("月額会員になる", Label(Re + "SWITCH/000/Label"));
            Do("tap " + Re + "SWITCH/000");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && (Label("Controller/BackgroundPanel/UinfoLabel") ?? "").StartsWith("ID")));
            EngineHost.RunSeconds(3f);
            Do("tap Controller/BackgroundPanel");
            // Not asserted on its own; the next line joins scene and label into one string, so a
            // failure shows both values.
            Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") == (points + 500).ToString());
            Assert.Equal("HomeScene " + (points + 500), EngineHost.ActiveScene + " " + Label("HeaderFooterPanel/header/PointLabel"));
            Assert.Equal((hearts + 1000).ToString(), Label("HeaderFooterPanel/header/HeartLabel"));
            // Only one Controller exists here, so no #2 suffix is needed.
            Do("tap Controller");   // Home has no root of that name: the panel's is the only one
            Assert.True(Until(() => Label(Re + "baseInfo/BaseInfoLabelMonth") == "「月額会員」"));
            Do("tap " + Re + "MENULIST/002");
            Assert.Equal("月額非会員になる", Label(Re + "SWITCH/000/Label"));
        }

        [Fact]
        public void DebugPanelReOpensAGachasPrizesAndAutoPlaysAnother()
        {
            UserState user = Installed();
            user.DebugUser = true;
            Start(keepData: true, scene: "DebugPanelRe");
            Do("tap Controller#2");
            Assert.True(Until(() => Shows(Re + "MENULIST/003")));
            Do("tap " + Re + "MENULIST/003");
            // Waits for the last row checked; rows 001 and 002 carry the titles of gacha series 1
            // and 2.
            Assert.True(Until(() => Label(Re + "GACHAFULLOPEN/002/Label") != null));
            Assert.Equal("Lantern Festival", Label(Re + "GACHAFULLOPEN/001/Label"));
            Assert.Equal("Winter Tales", Label(Re + "GACHAFULLOPEN/002/Label"));
            Do("tap " + Re + "GACHAFULLOPEN/001");
            // Opening every prize of series 1 leaves 4 plays under key 1 in the server record.
            Assert.True(Until(() => user.GachaPlays.ContainsKey(1) && user.GachaPlays[1] == 4));

            Do("tap " + Re + "menuButton");
            Do("tap " + Re + "MENULIST/004");
            Assert.True(Until(() => Shows(Re + "GACHAFULLOPEN/002")));
            Do("tap " + Re + "GACHAFULLOPEN/002");
            // Auto-playing series 2 first asks in a small popup, and LeftButton goes on.
            Assert.True(Until(() => Shows("MessageSmallPopup(Clone)/Buttons/LeftButton")));
            Do("tap MessageSmallPopup(Clone)/Buttons/LeftButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "GachaEventResultScene"));
            // Exactly one play request names series 2.
            Assert.Equal(1, Sent("/api/gacha_play_api.php", "m_gacha_series_id", "2"));
        }

        [Fact]
        public void DebugPanelReRefusesAUserWhoIsNotADebugUser()
        {
            UserState user = Installed();
            int points = user.Points;
            Start(keepData: true, scene: "DebugPanelRe");
            Do("tap Controller#2");
            Assert.True(Until(() => Shows(Re + "MENULIST/001")));
            Assert.DoesNotContain("デバッグ", Label(Re + "baseInfo/BaseInfoLabelDebugUser"));
            Do("tap " + Re + "MENULIST/001");
            // The refusal shows in a popup, the item page never opens, and the server balance
            // stays at the value read before the tap.
            Assert.Equal("[0e1438]本番はデバッグユーザー\nでないと使えません。", Label("MessageSmallPopup(Clone)/Label"));
            Assert.False(Shows(Re + "ADDITEM"));
            Assert.Equal(points, user.Points);
        }

        [Fact]
        public void DebugPanelReUidResetQuitsAndTheNextStartIsANewInstall()
        {
            Installed();
            Start(keepData: true, scene: "DebugPanelRe");
            Do("tap Controller#2");
            Assert.True(Until(() => Shows(Re + "MENULIST/000")));
            Do("tap " + Re + "MENULIST/000");
            Assert.Equal("UIDリセット", Label(Re + "RESET/002/Label"));
            Do("tap " + Re + "RESET/002");
            // The UID reset ends the app instead of going back to a scene.
            Assert.True(EngineHost.QuitRequested);

            // Counted before the plain restart, so exactly one new registration request proves the
            // kept data no longer held the old install.
            int registrations = Requests("/user_registration_api.php");
            Start(keepData: true);
            Assert.Equal(registrations + 1, Requests("/user_registration_api.php"));
            Assert.True(Shows("ButtonAgree"));
            Assert.True(Until(() => (Label("Controller/BackgroundPanel/UinfoLabel") ?? "").StartsWith("ID: ")));
            // The new ID label must not contain the uid of the install that was reset.
            Assert.DoesNotContain(uid, Label("Controller/BackgroundPanel/UinfoLabel"));
        }

        [Fact]
        public void DebugPanelDumpsTheInstallBooksLocalPushesAndJumpsToAScene()
        {
            Installed();
            Start(keepData: true, scene: "DebugPanel");
            Do("tap Controller#2");
            // The panel shows the UID in the form GameServer.Decode gives, not the raw request
            // parameter.
            Assert.True(Until(() => (Label("Controller/background/LabelPanel/ScrollView/deviceInfo") ?? "").Contains("UID : " + GameServer.Decode(uid))));
            Do("tap Controller/background/Prefs");
            Assert.True(Until(() => Label("Controller/background/LabelPanel/ScrollView/deviceInfo").Contains("POLICY_VERSION : 1")));
            // Adding items works only during play: the panel greys it out.
            Assert.Contains("collider is off", Do("tap Controller/background/AddItem"));

            Do("tap Controller/background/LocalPush");
            Do("tap Controller/background/LocalPanel/LocalPushFive");
            // Only ids 95 to 99 are compared, so other reservations don't matter; 96 and 97 are
            // not booked.
            Assert.Equal(new[] { 95, 98, 99 }, Sdk.PushService.Reservations.Select(r => r.Id).Where(id => id >= 95 && id <= 99).OrderBy(id => id));
            Do("tap Controller/background/LocalPanel/CancelLocalPush");
            Assert.DoesNotContain(Sdk.PushService.Reservations, r => r.Id >= 95 && r.Id <= 99);

            Do("tap Controller/background/SceneChange");
            Assert.Equal("MyPageScene", Label("Controller/background/ScenePanel/SceneButton_MyPageScene/SceneLabel"));
            Do("tap Controller/background/ScenePanel/SceneButton_HomeScene");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            // The panel, kept across scenes, is listed first now; closed, none of its pages is left.
            Do("tap Controller");
            // The tree of the panel, closed on Home, holds no scene buttons.
            Assert.DoesNotContain("SceneButton", Do("tree Controller"));
        }

        [Fact]
        public void TestScreenSendsTheFormsApiAndShowsTheReplyOrTheError()
        {
            Installed();
            Start(keepData: true, scene: "Test");
            // Field 4 shows this install's uid as soon as the screen starts.
            Assert.Equal(uid, Field(4));
            // Field 0 holds the API path, field 1 the JSON body; the reply lands in field 2 and an
            // error in field 3.
            Do("type gui:0 /api/get_mypage_api.php");
            Do("tap gui:通信開始");
            Assert.True(Until(() => Field(2).Contains("\"campaign_list\"")));
            Do("type gui:0 /api/get_vote_home_api.php");
            Do("tap gui:通信開始");
            Assert.True(Until(() => Field(2).Contains("\"vote_event\"")));

            // The server refuses a transfer code nobody holds: the error and a retry are shown.
            Do("type gui:0 /api/get_user_restore_info_api.php");
            Do("type gui:1 {\"restore_type\":2,\"private_code\":\"00000000\",\"password\":\"wrong1\"}");
            Do("tap gui:通信開始");
            // An error shows as code, colon, message in field 3, with field 2 cleared and a retry
            // button drawn.
            Assert.True(Until(() => Field(3) == "1100:No account matches this code and password."));
            Assert.Equal("", Field(2));
            Assert.Contains(GUI.Drawn, c => c.Text == "リトライ");
        }

        [Fact]
        public void TestScreenMovesAnAccountToThisDeviceAndRegistersNoSecondOne()
        {
            // On the first device the raw form registers a transfer password; the reply holds the transfer code.
            Installed();
            // Saved because the next Installed replaces uid with the second install's id.
            string first = uid;
            Start(keepData: true, scene: "Test");
            Do("type gui:0 /api/user_transfer_info_register_api.php");
            Do("type gui:1 {\"password\":\"secret12\"}");
            Do("tap gui:通信開始");
            Assert.True(Until(() => Field(2).Contains("\"private_code\"")));
            // Takes the digits of private_code from the JSON reply in field 2.
            string code = System.Text.RegularExpressions.Regex.Match(Field(2), "\"private_code\":\"(\\d+)\"").Groups[1].Value;

            // On a second device, creating a user again is skipped; the transfer brings the first account here.
            Installed();
            Start(keepData: true, scene: "Test");
            Do("tap gui:User");
            // The User tab shows the current install's uid in field 3.
            Assert.Equal(uid, Field(3));
            int registrations = Requests("/user_registration_api.php");
            Do("tap gui:ユーザ作成開始");
            EngineHost.RunSeconds(1f);
            // After one second the registration count is unchanged: creating a user is skipped on
            // an install that already has one.
            Assert.Equal(registrations, Requests("/user_registration_api.php"));
            Do("type gui:0 " + code);
            Do("type gui:1 secret12");
            Do("tap gui:引き継ぎ開始");
            // Field 3 switches to the first install's id once the transfer is done.
            Assert.True(Until(() => Field(3) == first));
        }

        [Fact]
        public void TestScreenShowsThePushTokenBooksALocalPushAndOpensTheWebView()
        {
            Installed();
            Start(keepData: true, scene: "Test");
            Do("tap gui:push");
            Do("tap gui:get");
            Assert.StartsWith("push-token-", Sdk.PushService.Token);
            Assert.Contains(GUI.Drawn, c => c.Text == "PushToken:" + Sdk.PushService.Token);
            Do("type gui:0 Your story goes on");
            Do("type gui:1 77");
            Do("tap gui:Set");
            // The typed text and id 77 are booked as one reservation due in 5 seconds.
            Assert.Contains(Sdk.PushService.Reservations, r => r.Id == 77 && r.Message == "Your story goes on" && r.Seconds == 5);
            Do("tap gui:Cansel");
            Assert.DoesNotContain(Sdk.PushService.Reservations, r => r.Id == 77);

            Do("tap gui:WebView");
            Do("tap gui:open");
            WebViewObject web = Object.FindObjectOfType<WebViewObject>();
            Assert.Equal("http://test.example:10080/test.html", web.Url);
            Do("tap gui:close");
            // Closing removes the web view object, so none is found.
            Assert.Null(Object.FindObjectOfType<WebViewObject>());
        }

        [Fact]
        public void SampleTopWakesUpDownloadsShowsTheLinkBannerAndGoesOnToTheMainSample()
        {
            Installed();
            Start(keepData: true, scene: "VCSampleSceneTop");
            Assert.Contains("\"VCSampleSceneTop\"", Do("tree Controller/title"));
            // The download group's two files, then the link service's first banner, which opens its store page.
            Assert.True(Until(() => Do("tree Controller/message").Contains("\"DOWNLOAD  100 2/2\"") && Sent("/lead/app/get_so_lead_link.php", "uid", uid) == 1));
            // The download request asks for group list [0].
            Assert.Equal(1, Sent("/download_api.php", "download_group_list", "[0]"));
            Assert.True(Until(() => Requests("/link_banner_lantern.png") > 0));
            Do("tap Controller/image");
            // Tapping the banner makes the device service's last request open the store page under
            // the server's base address.
            Assert.Equal("open store link " + Server.BaseUrl + "lead/store/lantern", Sdk.DeviceService.Requests.Last());
            Assert.True(Until(() => EngineHost.ActiveScene == "VCSampleSceneMain" && Do("tree Controller/title").Contains("\"VCSampleSceneMain\"")));
        }

        [Fact]
        public void SampleMainSendsOnlyPaidPurchasesRestoresAndOpensTheWebView()
        {
            UserState user = Installed();
            // Reset before and in finally so a purchase set here can't carry over into another
            // test.
            Sdk.StoreService.Reset();
            try
            {
                Start(keepData: true, scene: "VCSampleSceneMain");
                EngineHost.RunSeconds(1f);
                // Unpaid, the store cancels and nothing reaches the server.
                Do("tap Controller/Button1");
                EngineHost.RunSeconds(1f);
                Assert.Equal(0, Sent("/purchase_aos_api.php", "dlap_uid", uid));

                int charged = user.ChargePoint;
                Sdk.StoreService.SetPurchase("consumable_1");
                Do("tap Controller/Button1");
                // The consumable adds 10 charge points and the store marks it finished.
                Assert.True(Until(() => user.ChargePoint == charged + 10 && !Sdk.StoreService.IsUnfinished("consumable_1")));
                Sdk.StoreService.SetPurchase("non_consumable_1");
                Do("tap Controller/Button2");
                Assert.True(Until(() => !Sdk.StoreService.IsUnfinished("non_consumable_1")));
                // Two paid purchases, two requests.
                Assert.Equal(2, Sent("/purchase_aos_api.php", "dlap_uid", uid));
                // The restore sends the unlock the store still holds; the server has granted it already.
                Do("tap Controller/Button3");
                // The restore sends a third request, yet the charge points stay at charged + 10.
                Assert.True(Until(() => Sent("/purchase_aos_api.php", "dlap_uid", uid) == 3));
                Assert.Equal(charged + 10, user.ChargePoint);

                Do("tap Controller/Button4");
                WebViewObject web = Object.FindObjectOfType<WebViewObject>();
                Assert.Equal("http://www.sample-studio.example", web.Url);
                Assert.True(web.Visible);
            }
            finally
            {
                Sdk.StoreService.Reset();
            }
        }
    }
}
