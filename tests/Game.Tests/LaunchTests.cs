using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Issue 12: launch, registration, terms.
    public class LaunchTests
    {
        [Fact]
        public void FirstStartRegistersAgreesToTermsAndReachesHome()
        {
            int registrations = Requests("/user_registration_api.php");
            Start();
            Assert.Equal(registrations + 1, Requests("/user_registration_api.php"));
            Assert.Matches("^ID: [0-9a-f]+ ", Label("Controller/BackgroundPanel/UinfoLabel"));

            // Agree stays shut until both boxes are checked.
            Assert.Contains("collider is off", Do("tap ButtonAgree OnAgreeButton"));
            Do("tap ButtonPolicyCheck OnPolicyCheckButton");
            Do("tap ButtonPrivacyPolicyCheck OnPrivacyPolicyCheckButton");
            Do("tap ButtonAgree OnAgreeButton");
            Assert.False(Shows("PolicyAgreePopup(Clone)"));

            Do("tap Controller/BackgroundPanel OnTapBackground");
            Assert.True(Until(() => EngineHost.ActiveScene == "HomeScene" && Label("HeaderFooterPanel/header/PointLabel") != null));
            Assert.Equal("Home", Label("HeaderFooterPanel/header/SceneNameLabel"));

            // A second start keeps the stored uid and does not ask for the terms again.
            Start(keepData: true);
            Assert.Equal(registrations + 1, Requests("/user_registration_api.php"));
            Assert.False(Shows("PolicyAgreePopup(Clone)"));
        }
    }
}
