/*
 * Shows a confirmation for spending vote tickets on one character, then posts the vote.
 * ShowConfirmPopup stores the character, vote and ticket count and picks the total-vote or group
 * tab from VoteSelectNumberDao.GroupId. SetLayout then fills that tab's labels, colours and images
 * and attaches OnSendButton to the send trigger. OnSendButton posts once per showing, guarded by
 * isDone. ShowResultPopup deducts the spent tickets from VoteHomeDao and branches on
 * PostVoteTicketDao.VoteStatus to a thanks popup, a ticket-exchange prompt or a scene load.
 * Closing reshows the VotePopup for the same character and vote.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public class VoteConfirmPopup : MonoBehaviour
{
    /// <summary>
    /// Values stored in currentTab; GROUP is 2 because it follows MULTI = 1.
    /// </summary>
    private enum TAB
    {
        MULTI = 1,
        GROUP,
    }

    /// <summary>
    /// Result codes compared with PostVoteTicketDao.VoteStatus in ShowResultPopup.
    /// </summary>
    private enum VoteStatus
    {
        Insufficient = 0,
        Success = 1,
        NotVote = 2,
        NotPost = 3,
    }

    [Header("PopupTitle")]
    [SerializeField]
    private GameObject titleObject = null;

    [Header("Label")]
    [SerializeField]
    private UILabel charaName = null;

    [SerializeField]
    private Transform ticketLabelObject = null;

    [Header("Ticket")]
    [SerializeField]
    private GameObject multiTicketObject = null;

    [SerializeField]
    private GameObject groupTicketObject = null;

    [Header("Button")]
    [SerializeField]
    private GameObject sendButton = null;

    [SerializeField]
    private UISprite buttonSprite = null;

    [SerializeField]
    private UIEventTrigger buttonTrigger = null;

    [SerializeField]
    private GameObject backButton = null;

    [Header("Message")]
    [SerializeField]
    private UILabel message = null;

    /// <summary>
    /// Stays 0 until Initialize sets it to MULTI or GROUP; at 0 the switch in SetLayout matches
    /// neither case.
    /// </summary>
    private int currentTab = 0;
    /// <summary>
    /// Tickets to spend as given to ShowConfirmPopup; it is sent as use_ticket and drives every
    /// ticket label.
    /// </summary>
    private int ticketCount = 0;
    private int voteCharaId = 0;
    private int mVoteId = 0;
    /// <summary>
    /// Reset to false on each ShowConfirmPopup and set true on the first send, so repeated taps
    /// post only once per showing.
    /// </summary>
    private bool isDone = false;

    /// <summary>
    /// Set in Initialize; pink tints the total-vote tab's title and button, purple the group tab's.
    /// </summary>
    private Color colorPink;
    private Color colorPurple;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// popupの初期化
    /// </summary>
    void Initialize()
    {
        // A group id of 0 selects the total-vote tab, and any other value selects the group tab.
        if (VoteSelectNumberDao.GroupId == 0)
        {
            currentTab = (int)TAB.MULTI;
        }
        else
        {
            currentTab = (int)TAB.GROUP;
        }

        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
    }

    public void ShowConfirmPopup(int charaId, int voteId, int useTicket)
    {
        ticketCount = useTicket;
        voteCharaId = charaId;
        mVoteId = voteId;
        // Initialize must run before SetLayout, which reads currentTab and the two colours that
        // Initialize sets.
        Initialize();
        SetLayout();

        isDone = false;
    }

    void SetLayout()
    {
        charaName.text = string.Format(Message.VoteConfirmPopupCharaName, VoteSelectNumberDao.CharaName);
        // N0 adds digit grouping with no decimals, so 1500 reads as 1,500 under a culture that
        // groups with commas.
        ticketLabelObject.Find("NeedTicket").GetComponent<UILabel>().text = string.Format(Message.VoteConfirmPopupNeedTicket, ticketCount.ToString("N0"));
        ticketLabelObject.Find("OwnTicket").GetComponent<UILabel>().text = string.Format(Message.VoteCommonTicketItemLabel, VoteSelectNumberDao.TicketNumber.ToString("N0"));
        message.text = Message.VoteConfirmMessage;

        switch (currentTab)
        {
            case (int)TAB.MULTI:
                titleObject.GetComponent<UISprite>().color = colorPink;
                titleObject.transform.Find("Label").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;

                multiTicketObject.SetActive(true);
                multiTicketObject.transform.Find("Name").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;
                multiTicketObject.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, ticketCount.ToString());

                // Odds other than VOTE_RATE.One load the fever image and show the multiplied
                // count, so 10 tickets at odds 3 show 30. Otherwise the fever object is hidden and
                // the plain count is shown.
                if (VoteSelectNumberDao.FeverOdds != (int)VOTE_RATE.One)
                {
                    StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.FeverImageFileName, (Texture2D texture) =>
                    {
                        multiTicketObject.transform.Find("Fever").gameObject.SetActive(true);
                        multiTicketObject.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                    }));

                    multiTicketObject.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, (ticketCount * VoteSelectNumberDao.FeverOdds).ToString("N0"));
                }
                else
                {
                    multiTicketObject.transform.Find("Fever").gameObject.SetActive(false);
                    multiTicketObject.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, ticketCount.ToString("N0"));
                }

                groupTicketObject.SetActive(false);

                buttonSprite.color = colorPink;

                if (VoteSelectNumberDao.ImageFileName != null)
                {
                    // The image gets width 200 and a height scaled by its aspect, so a 400×300
                    // texture (ratio about 1.33) gets height 150.
                    multiTicketObject.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (texture) =>
                    {
                        float imgRatio = (float)texture.width / texture.height;
                        UITexture charaSp = this.multiTicketObject.transform.GetComponent<UITexture>();
                        charaSp.mainTexture = texture;
                        charaSp.width = 200;
                        charaSp.height = Convert.ToInt32(200 / imgRatio);
                    });
                }
                break;

            case (int)TAB.GROUP:
                titleObject.GetComponent<UISprite>().color = colorPurple;
                titleObject.transform.Find("Label").GetComponent<UILabel>().text = VoteSelectNumberDao.GroupName;

                groupTicketObject.SetActive(true);
                groupTicketObject.transform.Find("GroupName").GetComponent<UILabel>().text = VoteSelectNumberDao.GroupName;
                groupTicketObject.transform.Find("MultiName").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;

                if (VoteSelectNumberDao.FeverOdds != (int)VOTE_RATE.One)
                {
                    StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.FeverImageFileName, (Texture2D texture) =>
                    {
                        groupTicketObject.transform.Find("Fever").gameObject.SetActive(true);
                        groupTicketObject.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                    }));

                    groupTicketObject.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, (ticketCount * VoteSelectNumberDao.FeverOdds).ToString("N0"));
                    // The group label shows the full count and the total-vote label half of it,
                    // each times the odds and floored. For example, 15 tickets at odds 3 show 45
                    // and floor(7.5 × 3) = 22.
                    groupTicketObject.transform.Find("MultiLabel").GetComponent<UILabel>().text
                        = string.Format(Message.VoteCommonRankingTicket, (Mathf.Floor((ticketCount * 0.5f) * VoteSelectNumberDao.FeverOdds)).ToString("N0"));
                }
                else
                {
                    groupTicketObject.transform.Find("Fever").gameObject.SetActive(false);
                    groupTicketObject.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, ticketCount.ToString("N0"));
                    // Without fever the half is floored directly, so 15 tickets show 15 for the
                    // group and 7 for the total.
                    groupTicketObject.transform.Find("MultiLabel").GetComponent<UILabel>().text
                        = string.Format(Message.VoteCommonRankingTicket, (Mathf.Floor(ticketCount * 0.5f)).ToString("N0"));
                }

                multiTicketObject.SetActive(false);

                buttonSprite.color = colorPurple;

                if (VoteSelectNumberDao.ImageFileName != null)
                {
                    groupTicketObject.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (texture) =>
                    {
                        float imgRatio = (float)texture.width / texture.height;
                        UITexture charaSp = this.groupTicketObject.transform.GetComponent<UITexture>();
                        charaSp.mainTexture = texture;
                        charaSp.width = 200;
                        charaSp.height = Convert.ToInt32(200 / imgRatio);
                    });
                }
                break;

        }

        sendButton.transform.Find("Label").GetComponent<UILabel>().text = Message.VotePopupVoteButton;
        backButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Back;

        // Each SetLayout call appends another delegate; the isDone check in OnSendButton makes the
        // extra calls from one tap return early.
        EventDelegate eventDelegate = new EventDelegate(this, "OnSendButton");
        buttonTrigger.onClick.Add(eventDelegate);
    }

    IEnumerator StartPostTicket()
    {
        // group_id and rate come from VoteSelectNumberDao, so the post uses the group and fever
        // odds loaded for the select-number step.
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("vote_id", mVoteId);
        request.Add("vote_chara_id", voteCharaId);
        request.Add("group_id", VoteSelectNumberDao.GroupId);
        request.Add("use_ticket", ticketCount);
        request.Add("rate", VoteSelectNumberDao.FeverOdds);

        yield return StartCoroutine(PostVoteTicketDao.Using(request));

        ShowResultPopup();
    }

    void ShowResultPopup()
    {
        // NeedTicket is subtracted from the home total before the status switch, so the deduction
        // happens for every result.
        VoteHomeDao.TotalTicketCount -= PostVoteTicketDao.NeedTicket;

        PostVoteTicketDao.Reset();

        switch (PostVoteTicketDao.VoteStatus)
        {
            // Success replaces this popup with the thanks popup and passes a null group name when
            // the group id is 0.
            case (int)VoteStatus.Success:
                CommonPopupManager.ClosePopup();
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteThanksPopup"));
                VoteThanksPopup thanksPopup = UnityEngine.Object.FindObjectOfType<VoteThanksPopup>();
                if (VoteSelectNumberDao.GroupId == 0)
                {
                    thanksPopup.ShowPopup(VoteSelectNumberDao.GroupId, null);
                }
                else
                {
                    thanksPopup.ShowPopup(VoteSelectNumberDao.GroupId, VoteSelectNumberDao.GroupName);
                }
                break;
            case (int)VoteStatus.Insufficient:
                // Insufficient asks whether to exchange tickets. Yes opens the exchange popup with
                // a callback that calls ShowConfirmPopup again; No reshows the confirmation
                // directly. Both use the stored character, vote and ticket count.
                string insufficientMessage = Message.VoteStatusGoTicketExchange;
                MessagePopup.Format insufficientFormat = new MessagePopup.Format();
                insufficientFormat.SetButton(Message.Yes, () =>
                {
                    CommonPopupManager.ClosePopup();
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangePopup"), () =>
                    {
                        ShowConfirmPopup(voteCharaId, mVoteId, ticketCount);
                    });
                }, Message.No, () =>
                {
                    CommonPopupManager.ClosePopup();
                    ShowConfirmPopup(voteCharaId, mVoteId, ticketCount);
                });
                CommonPopupManager.ShowSmallPopupMessage(insufficientMessage, null, 20, insufficientFormat, false, false, "[0e1438]");
                break;
            //ホーム画面に飛ばす
            case (int)VoteStatus.NotVote:
                // NotVote loads the home scene from both the OK button and the popup's own
                // callback.
                MessagePopup.Format notVoteFormat = new MessagePopup.Format();
                notVoteFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                }, 20, notVoteFormat, false, false, "[0e1438]");
                break;
            //起動しなおしてもらう。
            case (int)VoteStatus.NotPost:
                // NotPost loads the vote home scene the same way.
                MessagePopup.Format notPostFormat = new MessagePopup.Format();
                notPostFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, 20, notPostFormat, false, false, "[0e1438]");
                break;
        }
    }

    public void OnSendButton()
    {
        // Ignores taps after the first send until ShowConfirmPopup resets the flag.
        if (isDone)
        {
            return;
        }
        isDone = true;
        StartCoroutine(StartPostTicket());
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
        // Clears the open VotePopup's isDone flag before reshowing it with the same character and
        // vote, so that popup accepts input again.
        VotePopup votePopup = UnityEngine.Object.FindObjectOfType<VotePopup>();
        votePopup.isDone = false;
        votePopup.ShowPopup(voteCharaId, mVoteId);
    }

}
