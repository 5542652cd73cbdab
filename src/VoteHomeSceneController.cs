using System.Collections;
using UnityEngine;

/// <summary>
/// The home of a character vote: event name and visual, banners, news, the latest votes and the
/// ticket count, with the ways on to voting, the ranking and the ticket exchange.
/// </summary>
public class VoteHomeSceneController : MonoBehaviour
{
    [SerializeField]
    private UILabel voteNameLabel;

    [SerializeField]
    private UITexture voteTexture;

    [SerializeField]
    private UILabel ticketLabel;

    [SerializeField]
    private GameObject feverObject;

    [SerializeField]
    private VoteAnnounceContainer announceContainer;

    [SerializeField]
    private UIGrid newsGrid;

    [SerializeField]
    private GameObject newsBase;

    [SerializeField]
    private UIGrid voteInfoGrid;

    [SerializeField]
    private GameObject voteInfoBase;

    void Awake()
    {
        // The header shows the vote's name as stored by the screen that opened this one.
        CommonSceneManager.AwakeScene(SessionData.Get<string>(SessionDataKey.VOTE_TOP_NAME, Message.VoteHomeSceneName), SelectedFooterButtonType.VOTEOFFICE, true);
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "VoteHomeScene", "", "", ""));
    }

    void Start()
    {
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// Tickets bought or exchanged elsewhere raise UpdateTicketFlag; the count is then loaded
    /// again.
    /// </summary>
    void Update()
    {
        if (VoteHomeDao.UpdateTicketFlag)
        {
            VoteHomeDao.UpdateTicketFlag = false;
            StartCoroutine(UpdateTicketTask());
        }
    }

    private IEnumerator StartTask()
    {
        VoteHomeDao.Reset();
        yield return StartCoroutine(VoteHomeDao.Using());

        MVoteDto voteDto = VoteHomeDao.MVoteEventDto;
        voteNameLabel.text = voteDto.VoteName;
        StartCoroutine(CommonWebRequest.Texture(voteDto.ImgUrl, (Texture2D texture) =>
        {
            voteTexture.mainTexture = texture;
        }));
        SetTicketLabel();
        feverObject.SetActive(VoteHomeDao.MFeverDto != null && VoteHomeDao.MFeverDto.FeverOdds != (int)VOTE_RATE.One);

        announceContainer.setBanner();

        // お知らせ
        newsBase.SetActive(false);
        foreach (MVoteNewsTopicDto dto in VoteHomeDao.VoteNewsTopicList)
        {
            GameObject cell = NGUITools.AddChild(newsGrid.gameObject, newsBase);
            cell.SetActive(true);
            cell.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.DisplayDate;
            cell.transform.Find("TitleLabel").GetComponent<UILabel>().text = dto.VoteTopicsTitle;
            EventDelegate eventDelegate = new EventDelegate(this, "OnTapNews");
            eventDelegate.parameters[0].value = dto.LinkUrl;
            cell.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        newsGrid.Reposition();

        // 最近投票したキャラ
        voteInfoBase.SetActive(false);
        foreach (MVoteInfoDto dto in VoteHomeDao.VoteInfoList)
        {
            GameObject cell = NGUITools.AddChild(voteInfoGrid.gameObject, voteInfoBase);
            cell.SetActive(true);
            cell.transform.Find("NameLabel").GetComponent<UILabel>().text = dto.Name;
            cell.transform.Find("CommentLabel").GetComponent<UILabel>().text = dto.Comment;
            cell.transform.Find("RankLabel").GetComponent<UILabel>().text = string.Format(Message.VoteRankLabel, dto.CurrentRank);
            UITexture charaTexture = cell.transform.Find("CharaTexture").GetComponent<UITexture>();
            StartCoroutine(CommonWebRequest.Texture(dto.ImgUrl, (Texture2D texture) =>
            {
                charaTexture.mainTexture = texture;
            }));
        }
        voteInfoGrid.Reposition();

        StartCoroutine(CommonSceneManager.StartScene());

        // 投票ホーム初着: the tutorial's first page, once a vote.
        if (UserDao.GetDtoVoteTutoriaDisplay(voteDto.MVoteId, VoteTutorialType.VoteHomeFirstTime))
        {
            ShowTutorial(VoteTutorialType.VoteHomeFirstTime, TUTORIAL_PAGE_HOME, null);
        }
    }

    // The vote tutorial's pages (vote_common.php tf=): the first for the vote home, the second for the vote page.
    private const string TUTORIAL_PAGE_HOME = "40cn90ZV90cYRvdnlibF8w";
    private const string TUTORIAL_PAGE_VOTE = "40cn90ZV90cYRvdnlibF8y";

    /// <summary>
    /// Shows a page of the vote tutorial and registers it as seen (VoteTutorialUpdateDao), so the
    /// server's u_vote_tutorial keeps it from showing again for this vote.
    /// </summary>
    private void ShowTutorial(VoteTutorialType type, string page, System.Action onClose)
    {
        int voteId = VoteHomeDao.MVoteEventDto.MVoteId;
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), onClose);
        popup.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/vote_event/vote_common.php?vote={0}&tf={1}", voteId, page));
        StartCoroutine(VoteTutorialUpdateDao.Using(voteId, type));
    }

    private IEnumerator UpdateTicketTask()
    {
        VoteHomeDao.Reset();
        yield return StartCoroutine(VoteHomeDao.Using());
        SetTicketLabel();
    }

    private void SetTicketLabel()
    {
        ticketLabel.text = string.Format(Message.VoteCommonTicketItemLabel, VoteHomeDao.TotalTicketCount.ToString("#,0"));
    }

    /// <summary>
    /// 投票所へ
    /// </summary>
    public void OnTapVoteOffice()
    {
        // 投票ページ初着: the tutorial's second page first, then the vote page.
        if (VoteHomeDao.MVoteEventDto != null && UserDao.GetDtoVoteTutoriaDisplay(VoteHomeDao.MVoteEventDto.MVoteId, VoteTutorialType.VoteFirstTime))
        {
            ShowTutorial(VoteTutorialType.VoteFirstTime, TUTORIAL_PAGE_VOTE, () =>
            {
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
            });
            return;
        }
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
    }

    /// <summary>
    /// ランキングへ
    /// </summary>
    public void OnTapVoteRanking()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
    }

    /// <summary>
    /// キャラコメント一覧
    /// </summary>
    public void OnTapCharaComment()
    {
        VoteCharaCommentPopup popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteCharaCommentPopup"), null).GetComponent<VoteCharaCommentPopup>();
        popup.SetVoteHomeGetTicket(SetTicketLabel);
        popup.ShowCharaCommentPop();
    }

    /// <summary>
    /// 投票券交換
    /// </summary>
    public void OnTapTicket()
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangePopup"), SetTicketLabel);
    }

    /// <summary>
    /// お知らせタップ
    /// </summary>
    public void OnTapNews(string url)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl(url);
    }

    /// <summary>
    /// ストーリー詳細ポップアップ（バナーから）
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    /// <summary>
    /// 開催期間外：ホームへ戻る
    /// </summary>
    public void openGoHomePopup()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        });
        // The OK button and closing the message both go home.
        CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        }, 20, format, false, false, "[0e1438]");
    }
}
