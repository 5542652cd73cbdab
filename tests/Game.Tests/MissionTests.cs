using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // Issue 19: missions, the roulette, campaigns and coupons.
    public class MissionTests
    {
        const string Menu = "ChallengePopup(Clone)/ChallengeMenu/";

        // A tap that must land; then the animations it starts are let run.
        static void Tap(string what)
        {
            Assert.StartsWith("tapped", Do("tap " + what));
            EngineHost.RunSeconds(2f);
        }

        static string LastParam(string path, string name)
        {
            lock (Server.Received)
            {
                return Server.ReceivedOn(path).Last().Param(name);
            }
        }

        static void OpenMissions()
        {
            ToHome();
            EngineHost.RunSeconds(5f);
            Tap("HeaderFooterPanel/footer/ChallengeButton");
            Assert.True(Until(() => Label(Menu + "ScrollPanel/NormalChallengeContainer/Grid/00001/Name/Label") != null));
        }

        [Fact]
        public void MissionsListTheirTabsAndATapMissionIsCleared()
        {
            OpenMissions();
            const string Normal = Menu + "ScrollPanel/NormalChallengeContainer/Grid/";
            Assert.Equal("Read one chapter", Label(Normal + "00000/Name/Label"));
            Assert.Equal("+3 hearts", Label(Normal + "00001/Add/Label"));

            Tap(Normal + "00002");
            Assert.Contains("Say hello?", Label("MessageSmallPopup(Clone)/Label"));
            Tap("MessageSmallPopup(Clone)/Buttons/CenterButton");
            Assert.True(Until(() => Shows("ChallengeThanksPopup(Clone)")));
            Assert.Equal("3", LastParam("/api/check_challenge_api.php", "m_challenge_id"));
            Tap("ChallengeThanksPopup(Clone)/Button OnClose");

            Assert.True(Until(() => Shows(Menu + "ControllePanel/Tab/LimitedChallengeTab")));
            Tap(Menu + "ControllePanel/Tab/LimitedChallengeTab OnLimitedChallengeButton");
            Assert.True(Until(() => Label(Menu + "ScrollPanel/LimitedChallengeContainer/Grid/00001/Name/Label") == "Holiday greeting"));
            Assert.Equal("1/3", Label(Menu + "ScrollPanel/LimitedChallengeContainer/Grid/00000/Bar/Label"));
            Tap(Menu + "ControllePanel/Tab/ClearChallengeTab OnClearChallengeButton");
            Assert.True(Until(() => Label(Menu + "ScrollPanel/ClearChallengeContainer/Grid/00001/Name/Label") == "Agree to the terms"));
        }

        [Fact]
        public void AMissionJumpsToTheShop()
        {
            OpenMissions();
            Tap(Menu + "ScrollPanel/NormalChallengeContainer/Grid/00001");
            Assert.True(Until(() => Shows("ShopPopup(Clone)/AgeVerify")));
        }

        [Fact]
        public void TheRouletteSpinsAfterTheVideoAndShowsThePrize()
        {
            OpenMissions();
            Assert.Equal("Challenge reward remaining: 3", Label(Menu + "ControllePanel/RewardButton/Label"));
            Tap(Menu + "ControllePanel/RewardButton OnRewardButton");
            const string Roulette = "RoulettePopup(Clone)/";
            Assert.True(Until(() => Label(Roulette + "RouletteContainer/CountIcon/Label") != null));
            Assert.Contains("30 points", Do("tree " + Roulette + "RouletteContainer/RouletteBoardWrap"));

            int plays = Requests("/api/reward_play_api.php");
            Tap(Roulette + "RouletteContainer/Button/ButtonViewing OnClickStart");
            Assert.Equal(plays + 1, Requests("/api/reward_play_api.php"));
            Tap(Roulette + "RouletteContainer/Button/ButtonStop OnClickStop");
            Assert.True(Until(() => Label(Roulette + "ResultContainer/PrizeLabel") == "10 points", 120f));
        }

        [Fact]
        public void CampaignListShowsTitlesWithRunningCampaigns()
        {
            ToHome();
            Tap("HeaderFooterPanel/footer/MypageButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "MyPageScene"));
            EngineHost.RunSeconds(2f);
            Tap("ScrollPanel/BlockButton/SideGrid/Campaign OnCampaignButton");
            Assert.True(Shows("CampaignListPopup(Clone)/campaignPanel/TitleGrid/1/Button"));
            Assert.True(Shows("CampaignListPopup(Clone)/campaignPanel/TitleGrid/2/Button"));

            Tap("CampaignListPopup(Clone)/campaignPanel/TitleGrid/1/Button");
            Assert.Equal("Harbor Street winter lanterns", Label("CampaignPopup(Clone)/scrollPanel/CampaignGrid/1/Label"));
            // The campaign already received is not among the running ones.
            Assert.DoesNotContain("launch gift", Do("tree CampaignPopup(Clone)"));
        }
    }
}
