/*
 * Drives the game through Harness commands to check account transfer between installs, registering
 * a transfer ID and password, restoring a deleted account, and the transfer reminder. The helpers
 * chain into the tests: RegisterFromMyPage reaches the transfer popup and hands off to Register,
 * TransferFromTop submits from the title scene, and TopUid reads the account shown there so a test
 * can compare IDs before and after a step. Tests that act as a second device save GAME_DATA_DIR
 * before a fresh Start() and set it back before Start(keepData: true), so that start runs on the
 * first install's data again.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Account transfer and restore.
    public class TransferTests
    {
        /// <summary>
        /// Path of the shared small message popup. Confirmations and results are read from its
        /// Label and closed with LeftButton, which goes ahead, or CenterButton, which dismisses a
        /// result.
        /// </summary>
        const string Popup = "PopupPanel/MessageSmallPopup(Clone)";

        // The uid TopScene shows.
        static string TopUid()
        {
            // The label must begin with "ID: ", then lowercase hex digits, then a space; for "ID:
            // 3fa9 Lv 1" the group is "3fa9". A missing label becomes "", so the match fails and
            // null comes back, which lets Until conditions compare the result without a null
            // check.
            Match m = Regex.Match(Label("Controller/BackgroundPanel/UinfoLabel") ?? "", "^ID: ([0-9a-f]+) ");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// In these tests, each Start() without keepData is followed by this helper, and it is
        /// called again wherever PolicyAgreePopup reappears. Both checkboxes are ticked before
        /// Agree is tapped.
        /// </summary>
        static void AgreeToTerms()
        {
            Do("tap ButtonPolicyCheck");
            Do("tap ButtonPrivacyPolicyCheck");
            Do("tap ButtonAgree");
        }

        // From HomeScene: My Page's transfer button, the register tab, an id and a password typed twice.
        static void RegisterFromMyPage(string id, string password)
        {
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            // Runs the engine two seconds after the scene switch before the transfer button is
            // tapped.
            EngineHost.RunSeconds(2f);
            Do("tap HeightGrid/TransferButton");
            Assert.True(Until(() => Shows("TransferPopup(Clone)")));
            // The popup opens with the register panel hidden, which is why Register switches tabs
            // first.
            Assert.False(Shows("TransferPopup(Clone)/register"));
            Register(id, password);
        }

        /// <summary>
        /// Only fills the form and taps register. The caller reads or answers the popup that
        /// follows, so the same steps serve the My Page route and the TopScene route in the
        /// short-ID test.
        /// </summary>
        static void Register(string id, string password)
        {
            Do("tap TransferPopup(Clone)/tab_transfer");
            Do("type register_input_id/Label " + id);
            Do("type register_input_password/Label " + password);
            Do("type register_input_password_confirm/Label " + password);
            Do("tap TransferInfo/Button_register");
        }

        // From TopScene: the transfer button, the transfer tab's id and password, submit and confirm.
        static void TransferFromTop(string id, string password)
        {
            Do("tap Controller/BackgroundPanel/ButtonTransfer");
            Assert.True(Until(() => Shows("TransferPopup(Clone)")));
            Do("type transfer_input_id/Label " + id);
            Do("type transfer_input_password/Label " + password);
            Do("tap transfer/Button_transfer");
            // The confirmation quotes the typed ID and is checked before LeftButton accepts it.
            Assert.Equal("[0e1438]Move your data with code " + id + "?", Label(Popup + "/Label"));
            Do("tap " + Popup + "/Buttons/LeftButton");
        }

        [Fact]
        public void ARegisteredIdMovesTheAccountToANewDevice()
        {
            ToHome();
            // The uid carried by the last home_common_api request is this install's account. It is
            // kept to prove later that the account followed the transfer.
            string first = Server.ReceivedOn("/api/home_common_api.php")[^1].Param("dlap_uid");
            RegisterFromMyPage("story42", "secret1");
            Assert.Equal("[0e1438]Register ID story42 with password secret1?", Label(Popup + "/Label"));
            Do("tap " + Popup + "/Buttons/LeftButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Transfer ID story42 registered: secret1"));
            // The server now holds the ID as the account's PrivateCode.
            Assert.Equal("story42", Server.FindUser(first).PrivateCode);

            // A new install on another device takes the account over with that id and password.
            string oldDevice = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            // A fresh Start() makes a second install, whose new uid must differ from the first.
            Start();
            AgreeToTerms();
            string second = TopUid();
            Assert.NotEqual(first, second);
            TransferFromTop("story42", "secret1");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Your data was moved."));
            Do("tap " + Popup + "/Buttons/CenterButton");
            // After the move, the new install's TopScene shows the first account's uid.
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopUid() == first));
            Assert.Equal("story42", Server.ReceivedOn("/user_transfer_api.php")[^1].Param("private_code"));
            // The new device goes on to Home; the old one's next start is told the account has moved.
            Assert.True(Until(() => Shows("PolicyAgreePopup(Clone)")));
            AgreeToTerms();
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            // GAME_DATA_DIR goes back to the first install's value, so the keepData start runs as
            // the old device and gets the transferred error.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDevice);
            Start(keepData: true);
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]" + Message.ApiErrorTransferred));
        }

        // After a server restart, a device that an earlier run registered keeps its ID, and a new install gets one of its own.
        [Fact]
        public void AnInstallFromBeforeARestartKeepsItsIdBesideANewInstall()
        {
            Start();
            AgreeToTerms();
            // This device's ID as an earlier run of the server issued it, past the next one this run would give.
            string earlier = GameServer.Encode((Server.FindUser(TopUid()).Id + 2).ToString());
            // Writing UID into permanent data makes the kept device present the earlier ID at its
            // next start.
            SolteDor.VCPermanentData.SetData("UID", earlier);
            string oldDevice = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            Start(keepData: true);
            Assert.Equal(earlier, TopUid());

            // A second, fresh install appears between the two starts of the old one.
            Start();
            AgreeToTerms();
            Assert.NotEqual(earlier, TopUid());
            // Back on the old device's data, the earlier ID still reaches Home.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDevice);
            Start(keepData: true);
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
        }

        [Fact]
        public void AWrongIdOrPasswordLeavesTheAccountAsItWas()
        {
            Start();
            AgreeToTerms();
            string uid = TopUid();
            // Counting transfer requests before the attempt shows that exactly one went out. The
            // failure therefore came back from the server rather than from a check in the client.
            int transfers = Requests("/user_transfer_api.php");
            TransferFromTop("nobody99", "secret1");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Moving your data failed."));
            Assert.Equal(transfers + 1, Requests("/user_transfer_api.php"));
            Do("tap " + Popup + "/Buttons/CenterButton");
            // After a restart on kept data, the same uid shows, so nothing was moved.
            Start(keepData: true);
            Assert.Equal(uid, TopUid());
        }

        [Fact]
        public void RegisteringRefusesAShortIdAndAnIdAnotherAccountHolds()
        {
            ToHome();
            // The first account takes the ID taken77, so the second install's attempt collides
            // with it.
            RegisterFromMyPage("taken77", "secret1");
            Do("tap " + Popup + "/Buttons/LeftButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Transfer ID taken77 registered: secret1"));

            // A second install opens the transfer popup from TopScene and registers from there.
            Start();
            AgreeToTerms();
            Do("tap Controller/BackgroundPanel/ButtonTransfer");
            Assert.True(Until(() => Shows("TransferPopup(Clone)")));
            int registers = Requests("/api/user_transfer_info_register_api.php");
            // "abc" has 3 characters, fewer than the 6 the message asks for. The refusal is read
            // straight after the tap, without Until and with no confirmation before it.
            Register("abc", "secret1");
            Assert.Equal("[0e1438]Please enter an ID and password of 6 to 24 letters or numbers. The two passwords must match.", Label(Popup + "/Label"));
            Do("tap " + Popup + "/Buttons/CenterButton");

            // Only the ID is retyped. The passwords from the refused attempt stay in their fields,
            // which lets this attempt pass to the confirmation.
            Do("type register_input_id/Label taken77");
            Do("tap TransferInfo/Button_register");
            Do("tap " + Popup + "/Buttons/LeftButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]This ID is already in use. Please choose another one."));
            // The register endpoint's count is unchanged, so neither attempt made a register call.
            Assert.Equal(registers, Requests("/api/user_transfer_info_register_api.php"));
        }

        [Fact]
        public void TopSceneRemindsOfTransferAfterFourteenDays()
        {
            Start();
            AgreeToTerms();
            // A fresh install opens no reminder.
            Assert.False(Shows("TransferPopup(Clone)"));
            // Two weeks pass: the reminder's reference date is 15 days old at the next start.
            SolteDor.VCPermanentData.SetData("TRANSFER_REMIND_REFERENCE_DATE", DateTime.Now.AddDays(-15).ToString(CultureInfo.InvariantCulture));
            // With the date 15 days back, past the fourteen in the test's name, the kept-data
            // start opens the transfer popup unasked.
            Start(keepData: true);
            Assert.True(Shows("TransferPopup(Clone)"));
        }

        // The path of the missions list row with this name, or null.
        static string MissionRow(string name)
        {
            // Checks rows 00000 to 00019 in order; i = 7 gives "00007". The first row whose name
            // matches wins, and a mission placed below the twentieth row yields null.
            for (int i = 0; i < 20; i++)
            {
                string row = "NormalChallengeContainer/Grid/" + i.ToString("00000");
                if (Label(row + "/Name/Label") == name)
                {
                    return row;
                }
            }
            return null;
        }

        [Fact]
        public void TheTransferMissionOpensTheTransferPopup()
        {
            ToHome();
            Do("tap HeaderFooterPanel/footer/ChallengeButton");
            string row = null;
            // row is assigned inside the Until condition, so the path found on the passing check
            // is kept for the tap.
            Assert.True(Until(() => (row = MissionRow("Keep your data safe")) != null));
            int statusCalls = Requests("/api/get_user_transfer_status_api.php");
            Do("tap " + row);
            Assert.True(Until(() => Shows("TransferPopup(Clone)")));
            // Opening from the mission makes exactly one more transfer-status request.
            Assert.True(Until(() => Requests("/api/get_user_transfer_status_api.php") == statusCalls + 1));
        }

        // An account-deleted reply (the server deletes the account on a forced 1004).
        static string DeleteAccountOnMyPage()
        {
            ToHome();
            // The uid is read before the forced error because the deleted account's ID is what
            // callers compare against afterwards.
            string uid = Server.ReceivedOn("/api/home_common_api.php")[^1].Param("dlap_uid");
            // The next My Page request answers 1004, which sends the game to UserRestoreScene.
            Server.ForceError("/api/get_mypage_api.php", 1004);
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "UserRestoreScene"));
            EngineHost.RunSeconds(1f);
            return uid;
        }

        [Fact]
        public void ADeletedAccountIsRestoredAfterConfirmingItsNames()
        {
            string uid = DeleteAccountOnMyPage();
            UserState user = Server.FindUser(uid);
            Assert.True(user.Deleted);
            // The names are set on the server's record between deletion and Restore. The confirm
            // panel is then expected to show these values.
            user.Nickname = "Robin";
            user.LastName = "Hale";
            user.FirstName = "Ada";

            Do("tap AnnouncePanel/RestoreButton");
            Assert.True(Until(() => !Shows("Controller/AnnouncePanel") && Label("ConfirmPanel/NickName/Label") == "Robin"));
            // The last two name labels are read half a second later, without Until.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal("Hale", Label("ConfirmPanel/LastName/Label"));
            Assert.Equal("Ada", Label("ConfirmPanel/FirstName/Label"));

            Do("tap ConfirmPanel/YesButton");
            Assert.True(Until(() => !Shows("Controller/ConfirmPanel") && Shows("Controller/ResultPanel")));
            Assert.False(user.Deleted);
            // The plain restore sends restore_type 1. The transfer-then-restore test checks
            // private_code on the same endpoint instead.
            Assert.Equal("1", Server.ReceivedOn("/api/user_restore_api.php")[^1].Param("restore_type"));

            Do("tap ResultPanel/TopButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopUid() == uid));
        }

        // The restore scene holds no header, so nothing there calls the game API again.
        [Fact]
        public void ALaunchWithADeletedAccountReachesTheRestoreSceneOnceAndRestoresIt()
        {
            ToHome();
            string uid = Server.ReceivedOn("/api/home_common_api.php")[^1].Param("dlap_uid");
            // The comeback-bonus call made on the kept-data launch answers 1004, and the launch
            // lands in UserRestoreScene.
            Server.ForceError("/api/comeback_bonus_regist_api.php", 1004);
            // Counts the UserRestoreScene views logged before the launch. After five seconds
            // exactly one more must exist, so the scene was entered once.
            int views = Server.ReceivedOn("/api/event_log_api.php").FindAll(r => r.Param("screen") == "UserRestoreScene").Count;
            Start(keepData: true);
            Assert.True(Until(() => EngineHost.ActiveScene == "UserRestoreScene"));
            EngineHost.RunSeconds(5f);
            Assert.Equal(views + 1, Server.ReceivedOn("/api/event_log_api.php").FindAll(r => r.Param("screen") == "UserRestoreScene").Count);
            // The confirm panel stays hidden until Restore is tapped.
            Assert.False(Shows("Controller/ConfirmPanel"));

            Do("tap AnnouncePanel/RestoreButton");
            Assert.True(Until(() => Shows("Controller/ConfirmPanel") && !Shows("Controller/AnnouncePanel")));
            EngineHost.RunSeconds(0.5f);
            Do("tap ConfirmPanel/YesButton");
            Assert.True(Until(() => Shows("Controller/ResultPanel") && !Shows("Controller/ConfirmPanel")));
            Assert.False(Server.FindUser(uid).Deleted);
            Do("tap ResultPanel/TopButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopUid() == uid));
        }

        [Fact]
        public void ResetOnTheRestoreSceneRegistersANewAccount()
        {
            string uid = DeleteAccountOnMyPage();
            // One more registration request, a uid unlike the deleted one and the terms popup
            // together show that Reset made a new account.
            int registrations = Requests("/user_registration_api.php");
            Do("tap AnnouncePanel/ResetButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopUid() != null));
            Assert.Equal(registrations + 1, Requests("/user_registration_api.php"));
            Assert.NotEqual(uid, TopUid());
            Assert.True(Until(() => Shows("PolicyAgreePopup(Clone)")));
        }

        [Fact]
        public void TransferringADeletedAccountRestoresItFirst()
        {
            ToHome();
            string first = Server.ReceivedOn("/api/home_common_api.php")[^1].Param("dlap_uid");
            RegisterFromMyPage("gone55", "secret1");
            Do("tap " + Popup + "/Buttons/LeftButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Transfer ID gone55 registered: secret1"));
            Do("tap " + Popup + "/Buttons/CenterButton");
            // The transfer popup is closed so the footer can be reached.
            Do("tap TransferPopup(Clone)/CloseButton");
            // My Page's own footer button is greyed out there: My Page is opened again from Home.
            Do("tap HeaderFooterPanel/footer/HomeButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene"));
            // Home's own popups are closed first so the My Page tap lands on the footer.
            CloseHomePopups();
            // The 1004 now deletes the account that owns gone55.
            Server.ForceError("/api/get_mypage_api.php", 1004);
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "UserRestoreScene"));

            Start();
            AgreeToTerms();
            // Because the target account is deleted, the transfer leads to the restore scene. The
            // move is reported only after Yes on its confirm panel.
            TransferFromTop("gone55", "secret1");
            Assert.True(Until(() => EngineHost.ActiveScene == "UserRestoreScene"));
            EngineHost.RunSeconds(1f);
            Do("tap AnnouncePanel/RestoreButton");
            Assert.True(Until(() => Shows("Controller/ConfirmPanel") && !Shows("Controller/AnnouncePanel")));
            EngineHost.RunSeconds(0.5f);
            Do("tap ConfirmPanel/YesButton");
            Assert.True(Until(() => Label(Popup + "/Label") == "[0e1438]Your data was moved."));
            Do("tap " + Popup + "/Buttons/CenterButton");
            Assert.True(Until(() => Shows("Controller/ResultPanel") && !Shows("Controller/ConfirmPanel")));
            // The restore request carried the transfer ID as private_code, tying the restore to
            // the transfer.
            Assert.Equal("gone55", Server.ReceivedOn("/api/user_restore_api.php")[^1].Param("private_code"));

            Do("tap ResultPanel/TopButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopUid() == first));
        }
    }
}
