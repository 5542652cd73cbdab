/*
 * Checks the character vote scenes through Harness commands: the vote home with its cast and
 * heart-to-ticket exchange, the vote page with its voting popup and title filter, the ranking with
 * group tabs, and the tutorial pages shown once per vote. ToVoteHome and ToOffice reach the two
 * scenes and close the tutorial page each opens. ExchangeHearts and CastVote each run one whole
 * exchange or vote on a popup that is already open and return its result text. The asserted
 * numbers follow the server's data: 10 hearts at the start, 2 tickets a heart, and each vote's
 * tickets added to a character's total.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    // The character vote.
    public class VoteTests
    {
        /// <summary>
        /// Path prefixes that the tests join with child names. Small lacks the PopupPanel/ part the
        /// other popup prefixes carry.
        /// </summary>
        const string Tutorial = "PopupPanel/WebViewPopup(Clone)";
        const string Exchange = "PopupPanel/VoteTicketExchangePopup(Clone)/Panel/";
        const string Confirm = "PopupPanel/VoteTicketExchangeConfirmPopup(Clone)/";
        const string Office = "UIRoot/MainCamera/ScrollPanel/MultiPanel/Grid/";
        const string Vote = "PopupPanel/VotePopup(Clone)/";
        const string Small = "MessageSmallPopup(Clone)/";

        // Home's vote icon; the tutorial page shown on the first arrival is closed.
        static void ToVoteHome()
        {
            ToHome();
            Do("tap VoteButton");
            // The vote home's tutorial page is waited for before its close is tapped.
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteHomeScene" && Shows(Tutorial)));
            Do("tap " + Tutorial + "/CloseButton");
        }

        // The vote page from the vote home; its tutorial page is closed on the way.
        static void ToOffice()
        {
            Do("tap Controller/OfficeButton");
            // The office's tutorial page is closed before the scene and its first row are waited
            // for. The tutorial test shows this page appears only once, so ToOffice suits installs
            // that have not seen it yet.
            Do("tap " + Tutorial + "/CloseButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteOfficeScene" && Shows(Office + "1/Button")));
        }

        // In the open ticket exchange: hearts typed, exchanged and confirmed; the result message is read and closed.
        static string ExchangeHearts(string hearts)
        {
            Assert.True(Until(() => Shows(Exchange + "ExchangeButton")));
            Do("type " + Exchange + "HeartNum/Label " + hearts);
            Do("tap " + Exchange + "ExchangeButton");
            Assert.False(Shows(Confirm + "MessageContainer"));   // the result shows once exchanged
            // The confirmation's ExchangeButton sends the request; its CloseButton backs out, as
            // the first test shows.
            Do("tap " + Confirm + "ExchangeContainer/ExchangeButton");
            Assert.True(Until(() => Shows(Confirm + "MessageContainer/MessageLabel")));
            string result = Label(Confirm + "MessageContainer/MessageLabel");
            Do("tap " + Confirm + "MessageContainer/CloseButton");
            // Both the result and the exchange popup are closed, which leaves the screen that
            // opened the exchange.
            Do("tap " + Exchange + "CloseButton");
            return result;
        }

        // The open vote popup: a number of tickets picked on the drum roll, voted and confirmed; the thanks closed.
        static string CastVote(string range)
        {
            // range is a child name in the drum roll's grid. In the vote test, "3" sent 3 tickets
            // and "0" sent all 13 that remained.
            Do("tap " + Vote + "drumRollObject");
            Do("tap " + Vote + "drumRollObject/RangeList/ScrollView/Grid/" + range);
            Do("tap " + Vote + "buttonSprite");
            Do("tap PopupPanel/VoteConfirmPopup(Clone)/buttonTrigger");
            Assert.True(Until(() => Shows("PopupPanel/VoteThanksPopup(Clone)")));
            string title = Label("PopupPanel/VoteThanksPopup(Clone)/titleLabel");
            Do("tap PopupPanel/VoteThanksPopup(Clone)/buttonSprite");
            // wait 1 lets the thanks popup close before the caller's next tap.
            Do("wait 1");
            return title;
        }

        [Fact]
        public void VoteHomeShowsTheEventTheCastAndExchangesHeartsForTickets()
        {
            ToVoteHome();
            Assert.Equal("Harbor & Orchard Popularity Vote", Label("HeaderFooterPanel/header/SceneNameLabel"));
            Assert.Equal("Voting is open until the end of January", Label("Controller/newsGrid/newsBase(Clone)/TitleLabel"));
            Assert.Equal("Your tickets: 0", Label("Controller/ticketLabel"));

            Do("tap Controller/CommentButton");
            const string cast = "PopupPanel/VoteCharaCommentPopup(Clone)/ScrollPanel/VoteCharaTable/VoteCharaGrid/";
            Assert.True(Until(() => Shows(cast + "003")));
            Assert.Equal("Mina Calder", Label(cast + "000/RankSprite/CharaNameLabel"));
            Assert.Equal("No. 4", Label(cast + "003/RankSprite/RankLabel"));
            Assert.Equal("...I suppose a vote wouldn't hurt.", Label(cast + "003/CommentBlloon/CommentLabel"));
            Do("tap PopupPanel/VoteCharaCommentPopup(Clone)/CloseButton");

            // A zero is refused before anything is asked of the server; more hearts than owned shows the shortage.
            int exchanges = Requests("/api/use_vote_ticket_exchange_api.php");
            Do("tap Controller/TicketButton");
            // BeforeLabel shows the 10 hearts owned before any exchange.
            Assert.True(Until(() => Label(Exchange + "Point/BeforeLabel") == "10"));
            Do("type " + Exchange + "HeartNum/Label 0");
            Do("tap " + Exchange + "ExchangeButton");
            // A value of 0 is refused with the 1-to-999 message, which is read without Until.
            Assert.Equal("[0e1438]Enter a number from 1 to 999.", Label(Small + "Label"));
            Do("tap " + Small + "Buttons/CenterButton");
            // 11 hearts is one more than the 10 owned.
            Do("type " + Exchange + "HeartNum/Label 11");
            Do("tap " + Exchange + "ExchangeButton");
            Assert.Equal("Not enough hearts.", Label("PopupPanel/VoteTicketExchangePopup(Clone)/ShortagePanel/Label"));
            // Neither refusal reached the exchange endpoint.
            Assert.Equal(exchanges, Requests("/api/use_vote_ticket_exchange_api.php"));
            Do("tap PopupPanel/VoteTicketExchangePopup(Clone)/ShortagePanel/CloseButton");

            // 3 hearts at 2 tickets a heart, once the confirmation's No has closed it without exchanging.
            Do("tap Controller/TicketButton");
            Do("type " + Exchange + "HeartNum/Label 3");
            Do("tap " + Exchange + "ExchangeButton");
            // Do's reply starts with "tapped" when the close tap was taken.
            Assert.StartsWith("tapped", Do("tap " + Confirm + "ExchangeContainer/CloseButton"));
            Assert.True(Until(() => !Shows(Confirm)));
            Assert.Equal(exchanges, Requests("/api/use_vote_ticket_exchange_api.php"));
            // 3 hearts give 6 tickets at 2 a heart and leave 10 - 3 = 7 hearts.
            Assert.Equal("Exchanged. Hearts used: 3, tickets received: 6.", ExchangeHearts("3"));
            Assert.True(Until(() => Label("Controller/ticketLabel") == "Your tickets: 6"));
            Assert.Equal("7", Label("HeaderFooterPanel/header/HeartLabel"));
        }

        [Fact]
        public void VotingWithoutTicketsOffersTheExchangeThenVotesSpendTicketsForTwoCharacters()
        {
            ToVoteHome();
            ToOffice();
            Assert.Equal(new[] { "Silas Brandt", "Juniper Holt", "Theo Varga", "Mina Calder" },
                new[] { "4", "3", "2", "1" }.Select(id => Label(Office + id + "/Name")).ToArray());
            int votes = Requests("/api/post_vote_ticket_api.php");

            // No tickets: the vote goes no further than an offer to exchange hearts, which leads back to the vote.
            Do("tap " + Office + "1/Button");
            Assert.True(Until(() => Label(Vote + "ticketItemLabel") == "Your tickets: 0"));
            Do("tap " + Vote + "buttonSprite");
            Assert.Equal("[0e1438]Not enough vote tickets. Exchange hearts for tickets?", Label(Small + "Label"));
            // LeftButton accepts the offer and opens the exchange popup that ExchangeHearts then
            // runs. 8 hearts give 16 tickets, and no vote has been sent yet.
            Do("tap " + Small + "Buttons/LeftButton");
            Assert.Equal("Exchanged. Hearts used: 8, tickets received: 16.", ExchangeHearts("8"));
            Assert.Equal("Your tickets: 16", Label(Vote + "ticketItemLabel"));
            Assert.Equal(votes, Requests("/api/post_vote_ticket_api.php"));

            // Voting 3 tickets for character 1 leaves 16 - 3 = 13. Drum item "0" then spends all
            // 13 on character 3.
            Assert.Equal("Overall ranking", CastVote("3"));
            Do("tap " + Office + "3/Button");
            Assert.True(Until(() => Label(Vote + "charaObject/Name") == "Juniper Holt"));
            Assert.Equal("Your tickets: 13", Label(Vote + "ticketItemLabel"));
            Assert.Equal("Overall ranking", CastVote("0"));
            var sent = Server.ReceivedOn("/api/post_vote_ticket_api.php").Skip(votes).ToList();
            // Each vote request pairs vote_chara_id with use_ticket: 1:3, then 3:13.
            Assert.Equal(new[] { "1:3", "3:13" }, sent.Select(r => r.Param("vote_chara_id") + ":" + r.Param("use_ticket")).ToArray());

            Do("tap UIRoot/MainCamera/BackLinkButton/BackLinkButtonBase");
            Assert.True(Until(() => Label("Controller/ticketLabel") == "Your tickets: 0"));
            Assert.Equal("Juniper Holt", Label("Controller/voteInfoGrid/voteInfoBase(Clone)/NameLabel"));
            // The vote info grid lists the two characters voted for, the latest vote first.
            Assert.Equal(new[] { "Juniper Holt", "Mina Calder" },
                PlayerCommands.Resolve("Controller/voteInfoGrid").GetComponentsInChildren<UILabel>().Where(l => l.name == "NameLabel").Select(l => l.text).ToArray());

            // The votes count in the ranking and the cast's ranks: Mina's 90 and Juniper's 70 of the data, 3 and 13 more,
            // take Juniper past Theo's 80.
            Do("tap Controller/CommentButton");
            const string cast = "PopupPanel/VoteCharaCommentPopup(Clone)/ScrollPanel/VoteCharaTable/VoteCharaGrid/";
            Assert.True(Until(() => Shows(cast + "003")));
            Assert.Equal(new[] { "No. 1", "No. 3", "No. 2" }, new[] { "000", "001", "002" }.Select(n => Label(cast + n + "/RankSprite/RankLabel")).ToArray());
            Do("tap PopupPanel/VoteCharaCommentPopup(Clone)/CloseButton");
            Do("tap Controller/RankingButton");
            const string overall = "UIRoot/MainCamera/ScrollPanel/MultiPanel/Grid/";
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteRankingScene" && Shows(overall + "4")));
            // 90 + 3 = 93 for character 1 and 70 + 13 = 83 for character 3, which puts it second,
            // above 80.
            Assert.Equal("Votes: 93", Label(overall + "1/Votes"));
            Assert.Equal("Juniper Holt", Label(overall + "2/Name"));
            Assert.Equal("Votes: 83", Label(overall + "2/Votes"));
        }

        [Fact]
        public void TheRankingListsOverallAndGroupRanksAndOpensTheVotePopupForARankedCharacter()
        {
            ToVoteHome();
            Do("tap Controller/RankingButton");
            const string overall = "UIRoot/MainCamera/ScrollPanel/MultiPanel/Grid/";
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteRankingScene" && Shows(overall + "4")));
            // The update label carries today's date and hour as MM/dd, two spaces, HH, then :00.
            Assert.Equal("Updated " + System.DateTime.Now.ToString("MM/dd  HH") + ":00 (updated hourly)", Label("Controller/conditionPanel/UpdateDateLabel"));
            Assert.Equal("Mina Calder", Label(overall + "1/Name"));
            Assert.Equal("Votes: 60", Label(overall + "4/Votes"));

            const string group = "UIRoot/MainCamera/ScrollPanel/GroupPanel/ContentsTable/";
            // The group tab opens on the first group; tapping group 2 re-sorts the list.
            Do("tap Controller/conditionPanel/Tab/Multi/ChangeGroupButton");
            Assert.True(Until(() => Label(group + "CharaScroll/Grid/1/Name") == "Mina Calder"));
            Do("tap " + group + "GroupSort/Grid/2");
            Assert.True(Until(() => Label(group + "CharaScroll/Grid/1/Name") == "Juniper Holt"));
            Assert.Equal("Votes: 38", Label(group + "CharaScroll/Grid/2/Votes"));

            Do("tap " + group + "CharaScroll/Grid/2/Button");
            Assert.True(Until(() => Label(Vote + "charaObject/Name") == "Silas Brandt"));
            Assert.Equal("The Orchard", Label(Vote + "titleLabel"));
            // Opening the vote from a group row fetches the vote numbers with that row's group id,
            // 2.
            Assert.Equal("2", Server.ReceivedOn("/api/get_vote_select_number_api.php").Last().Param("group_id"));
        }

        [Fact]
        public void TheVoteTutorialShowsEachPageOncePerVote()
        {
            ToHome();
            int regist = Requests("/api/tutorial_vote_regist_api.php");
            Do("tap VoteButton");
            Assert.True(Until(() => Shows(Tutorial) && Requests("/api/tutorial_vote_regist_api.php") == regist + 1));
            // The first visit sends tutorial_type 1, exactly once.
            Assert.Equal("1", Server.ReceivedOn("/api/tutorial_vote_regist_api.php").Last().Param("tutorial_type"));
            Do("tap " + Tutorial + "/CloseButton");

            // The vote page's own page comes before the first vote page, then the page is reached.
            Do("tap Controller/OfficeButton");
            // Checked straight after the tap, before the office scene has loaded.
            Assert.True(Shows(Tutorial));
            Assert.True(Until(() => Requests("/api/tutorial_vote_regist_api.php") == regist + 2));
            Assert.Equal("2", Server.ReceivedOn("/api/tutorial_vote_regist_api.php").Last().Param("tutorial_type"));
            Do("tap " + Tutorial + "/CloseButton");
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteOfficeScene"));

            // Seen pages are not shown again.
            Do("tap UIRoot/MainCamera/BackLinkButton/BackLinkButtonBase");
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteHomeScene" && Label("Controller/ticketLabel") != null));
            Do("wait 1");
            Assert.False(Shows(Tutorial));
            Do("tap Controller/OfficeButton");
            Assert.False(Shows(Tutorial));
            Assert.True(Until(() => EngineHost.ActiveScene == "VoteOfficeScene"));
            Assert.Equal(regist + 2, Requests("/api/tutorial_vote_regist_api.php"));
        }

        [Fact]
        public void ChoosingTitlesNarrowsTheVotePageAndResetShowsAll()
        {
            ToVoteHome();
            ToOffice();
            // The group panel stays hidden on the vote page.
            Assert.False(Shows("UIRoot/MainCamera/ScrollPanel/GroupPanel"));
            Do("tap UIRoot/MainCamera/ScrollPanel/MultiPanel/SortPullDownBase/SortPullDown");
            Do("tap UIRoot/MainCamera/ScrollPanel/MultiPanel/SortPullDownBase/SortMenuList/TitleSort");
            const string sort = "PopupPanel/VoteTitleSortPopup(Clone)/";
            // Title 2 of the sort popup is picked; after Decide only rows 3 and 4 remain.
            Assert.Equal("The Clockwork Orchard", Label(sort + "ScrollPanel/Grid/2/Label"));
            Do("tap " + sort + "ScrollPanel/Grid/2");
            Do("tap " + sort + "DecideButton");
            Do("wait 1");
            Assert.True(Shows(Office + "3") && Shows(Office + "4"));
            Assert.False(Shows(Office + "1") || Shows(Office + "2"));

            Do("tap UIRoot/MainCamera/ScrollPanel/MultiPanel/SortPullDownBase/SortPullDown");
            Do("tap UIRoot/MainCamera/ScrollPanel/MultiPanel/SortPullDownBase/SortMenuList/TitleSort");
            // Reset clears the choice, and Decide is still needed to apply it.
            Do("tap " + sort + "ResetButton");
            Do("tap " + sort + "DecideButton");
            Do("wait 1");
            Assert.True(Shows(Office + "1") && Shows(Office + "4"));
        }
    }
}
