/*
 * Drives the game end to end through the Harness helpers. Each test starts the game, taps UI paths
 * with Do, reads labels, and counts or inspects the requests the fake Server received. The tests
 * cover first-run registration and terms consent, the policy texts, and how forced server error
 * codes lead to retry, maintenance, update and renew popups. Request counts are read first and
 * compared as differences, so assertions measure only the calls made afterwards. Start(keepData:
 * true) starts again with stored data kept, which is how the second-start checks see the saved uid
 * and agreement.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Launch, registration, terms.
    public class LaunchTests
    {
        [Fact]
        public void FirstStartRegistersAgreesToTermsAndReachesHome()
        {
            // The count is taken before Start, so the later check measures only the registration
            // this start sends.
            int registrations = Requests("/user_registration_api.php");
            Start();
            Assert.Equal(registrations + 1, Requests("/user_registration_api.php"));
            // The label must read "ID: " followed by lowercase hex digits and a space, for example
            // "ID: 3fa9 ".
            Assert.Matches("^ID: [0-9a-f]+ ", Label("Controller/BackgroundPanel/UinfoLabel"));

            // Agree stays shut until both boxes are checked.
            Assert.Contains("collider is off", Do("tap ButtonAgree"));
            Do("tap ButtonPolicyCheck");
            Do("tap ButtonPrivacyPolicyCheck");
            Do("tap ButtonAgree");
            Assert.False(Shows("PolicyAgreePopup(Clone)"));

            // Until polls until both conditions hold, since the header point label may appear only
            // after the switch to HomeScene.
            Do("tap Controller/BackgroundPanel");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            Assert.Equal("Home", Label("HeaderFooterPanel/header/SceneNameLabel"));

            // A second start keeps the stored uid and does not ask for the terms again.
            Start(keepData: true);
            // The count is unchanged from after the first start, so the stored uid was reused and
            // no new registration was sent.
            Assert.Equal(registrations + 1, Requests("/user_registration_api.php"));
            Assert.False(Shows("PolicyAgreePopup(Clone)"));
        }

        [Fact]
        public void AnAdIdIsRegisteredWithoutTheDeviceBeforeConsent()
        {
            int adRegistrations = Requests("/ad_registration_api.php");
            // The finally block resets the ad id to empty even if Start throws, so later tests do
            // not start with this id.
            Sdk.DeviceService.AdId = "ad-0042";
            try
            {
                Start();
            }
            finally
            {
                Sdk.DeviceService.AdId = "";
            }
            // Index adRegistrations picks the first request sent during this test, because earlier
            // requests take the lower indices.
            ReceivedRequest sent = Server.ReceivedOn("/ad_registration_api.php")[adRegistrations];
            Assert.Equal("ad-0042", sent.Param("ad_id"));
            // device_uid is sent empty because no consent has been given at this point.
            Assert.Equal("", sent.Param("device_uid"));
        }

        [Fact]
        public void TermsAndPrivacyTextsComeFromTheServerAndMyPageShowsThemReadOnly()
        {
            Start();
            Do("tap ButtonPolicy");
            Assert.True(Until(() => Shows("PolicyPopup(Clone)/Panel/LabelPolicyText(Clone)")));
            Assert.StartsWith("Terms of use", Label("PolicyPopup(Clone)/Panel/LabelPolicyText(Clone)"));
            Do("tap PolicyPopup(Clone)/Button");
            Do("tap ButtonPrivacyPolicy");
            Assert.True(Until(() => Shows("PolicyPopup(Clone)/Panel/LabelPolicyText(Clone)")));
            Assert.StartsWith("Privacy policy", Label("PolicyPopup(Clone)/Panel/LabelPolicyText(Clone)"));
            Do("tap PolicyPopup(Clone)/Button");

            ToHome();
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            // Waiting lets MyPage finish loading before the baseline is read, so the count covers
            // only the tap below.
            EngineHost.RunSeconds(2f);
            int policyRequests = Requests("/api/get_privacy_policy_api.php");
            Do("tap HeightGrid/PrivacyPolicy");
            Assert.True(Until(() => Shows("PolicyPopup(Clone)/Panel/LabelPolicyText(Clone)")));
            Assert.StartsWith("Privacy policy", Label("PolicyPopup(Clone)/Panel/LabelPolicyText(Clone)"));
            // Exactly one new request shows that MyPage fetches the text from the server again.
            Assert.Equal(policyRequests + 1, Requests("/api/get_privacy_policy_api.php"));
            // Read-only means neither the agree button nor the not-agree button is present.
            Assert.False(Shows("PolicyPopup(Clone)/ButtonAgree"));
            Assert.False(Shows("PolicyPopup(Clone)/ButtonNotAgree"));
        }

        /// <summary>
        /// Path of the shared message popup used for refusal, API errors, maintenance and renew
        /// notices.
        /// </summary>
        const string ErrorPopup = "PopupPanel/MessageSmallPopup(Clone)";

        // Not agreeing only says the terms are needed: the popup stays, nothing is stored, the next start asks again.
        [Fact]
        public void RefusingTheTermsKeepsThePopupAndStoresNoAgreement()
        {
            Start();
            Do("tap PolicyAgreePopup(Clone)/ButtonNotAgree");
            Assert.Equal("[0e1438]You need to agree to the terms to play.", Label(ErrorPopup + "/Label"));
            Do("tap " + ErrorPopup + "/Buttons/CenterButton");
            Assert.True(Shows("PolicyAgreePopup(Clone)"));
            // POLICY_VERSION is not stored, so no agreement was recorded.
            Assert.False(SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION"));

            Start(keepData: true);
            Assert.True(Shows("PolicyAgreePopup(Clone)"));
        }

        /// <summary>
        /// Used as the sign that loading the top screen got past the failed call.
        /// </summary>
        static bool TopShowsUid()
        {
            string uid = Label("Controller/BackgroundPanel/UinfoLabel");
            return uid != null && uid.StartsWith("ID: ");
        }

        [Fact]
        public void AnApiErrorShowsTheRetryPopupAndRetrySendsAgain()
        {
            int userCalls = Requests("/api/user_api.php");
            Server.ForceError("/api/user_api.php", 1234);
            Start();
            Assert.Contains("code 1234", Label(ErrorPopup + "/Label"));
            Assert.False(TopShowsUid());

            // LeftButton is the retry, and the check expects the resent call to carry retry_count
            // "1".
            Do("tap " + ErrorPopup + "/Buttons/LeftButton");
            Assert.True(Until(TopShowsUid));
            // Two calls in total: the failed one and the retry, which sits at index userCalls + 1.
            Assert.Equal(userCalls + 2, Requests("/api/user_api.php"));
            Assert.Equal("1", Server.ReceivedOn("/api/user_api.php")[userCalls + 1].Param("retry_count"));
        }

        [Fact]
        public void MaintenanceShowsTheServersMessageAndOkTriesAgain()
        {
            int topCalls = Requests("/api/top_api.php");
            // The popup shows the message passed to ForceError.
            Server.ForceError("/api/top_api.php", 7000, 1, "Closed for maintenance until 15:00.");
            Start();
            Assert.Contains("Closed for maintenance until 15:00.", Label(ErrorPopup + "/Label"));

            // The center OK button sends top_api again, so two top calls are counted in total.
            Do("tap " + ErrorPopup + "/Buttons/CenterButton");
            Assert.True(Until(TopShowsUid));
            Assert.Equal(topCalls + 2, Requests("/api/top_api.php"));
        }

        [Fact]
        public void PartialMaintenanceShowsItsMessageAndGoesBackToTop()
        {
            ToHome();
            // Code 7001 on MyPage shows a maintenance text, and OK returns to TopScene, where the
            // uid shows again.
            Server.ForceError("/api/get_mypage_api.php", 7001);
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => Shows(ErrorPopup)));
            Assert.Contains("under maintenance", Label(ErrorPopup + "/Label"));

            Do("tap " + ErrorPopup + "/Buttons/CenterButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopShowsUid()));
        }

        [Fact]
        public void AForcedUpdateShowsTheUpdatePopupAndKeepsItUp()
        {
            ToHome();
            int myPageCalls = Requests("/api/get_mypage_api.php");
            // Code 8000 opens the update popup instead of the message popup.
            Server.ForceError("/api/get_mypage_api.php", 8000);
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => Shows("PopupPanel/UpdateMessagePopup(Clone)")));
            Assert.False(Shows(ErrorPopup));

            Do("tap PopupPanel/UpdateMessagePopup(Clone)/OkButton");
            // After two seconds the popup is still up, the scene is still MyPage and no further
            // MyPage request has been sent.
            EngineHost.RunSeconds(2f);
            Assert.True(Shows("PopupPanel/UpdateMessagePopup(Clone)"));
            Assert.Equal("MyPageScene", EngineHost.ActiveScene);
            Assert.Equal(myPageCalls + 1, Requests("/api/get_mypage_api.php"));
        }

        [Fact]
        public void RenewDataFlagShowsTheUpdateNoticeAndGoesBackToTop()
        {
            ToHome();
            // The forced renew response shows the updating-data notice, and its OK returns to
            // TopScene.
            Server.ForceRenew("/api/get_mypage_api.php");
            Do("tap HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => Shows(ErrorPopup)));
            Assert.Contains("Updating data", Label(ErrorPopup + "/Label"));

            Do("tap " + ErrorPopup + "/Buttons/CenterButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "TopScene" && TopShowsUid()));
        }
    }
}
