/*
 * Drives a voting popup for one character. ShowPopup records the character and vote ids and picks
 * the multi or group layout from VoteSelectNumberDao.GroupId. It then fills the title, ticket
 * panels, images and character info, and starts a coroutine that builds a drum-roll list of ticket
 * amounts. An amount picked at startup or by tapping a list entry goes through
 * PostTicketCalculation, which updates every ticket label and stores the amount in useTicket.
 * OnSendButton reads useTicket and opens either the vote confirmation or a ticket-exchange prompt
 * whose callbacks call ShowPopup again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class VotePopup : MonoBehaviour
{
    [Header("PopupTitle")]
    [SerializeField] private UISprite titleBackgroud;
    [SerializeField] private UILabel titleLabel;
    [Header("Chara")]
    [SerializeField] private Transform charaObject;
    [SerializeField] private GameObject groupBackgroud;

    [Header("Ticket")]
    [SerializeField] private GameObject multiTicket;
    [SerializeField] private GameObject groupTicket;
    [Header("DrumRoll")]
    [SerializeField] private GameObject drumRollObject;
    [SerializeField] private GameObject rangeListObject;
    [Header("Label")]
    [SerializeField] private UILabel ticketItemLabel;
    [Header("Button")]
    [SerializeField] private GameObject sendButton;
    [SerializeField] private UISprite buttonSprite;


    /// <summary>
    /// Tab values are kept as int in currentTab; MULTI starts at 1, so the default 0 matches
    /// neither case in SetLayout.
    /// </summary>
    private enum TAB
    {
        MULTI = 1,
        GROUP
    }

    /// <summary>
    /// Set only in Initialize; selects which branch of SetLayout runs.
    /// </summary>
    private int currentTab;

    private UIGrid drumRollGrid;

    /// <summary>
    /// Static, so the character id is shared by every VotePopup instance; it is what the exchange
    /// and back callbacks in OnSendButton pass to ShowPopup.
    /// </summary>
    private static int voteCharaId;
    private int mVoteId;

    /// <summary>
    /// Ticket amount chosen in the drum roll, written only by PostTicketCalculation; it stays 0
    /// until an amount is chosen, and OnSendButton treats 0 like too few tickets.
    /// </summary>
    private int useTicket;
    /// <summary>
    /// Drum-roll entry last tapped; it is never cleared, so when ShowPopup runs again on the same
    /// instance SetDrumRoll centers on this entry instead of the one named "1".
    /// </summary>
    private GameObject chooseCenterObject;

    /// <summary>
    /// Blocks a second send in OnSendButton; ShowPopup sets it back to false.
    /// </summary>
    public bool isDone;

    /// <summary>
    /// Optional callback from SetVoteHomeUseTicket, invoked when the confirm or exchange popup
    /// closes.
    /// </summary>
    private Action useTicketCallBack;

    private Color colorPink;
    private Color colorPurple;

    void Update()
    {

    }

    /// <summary>
    /// Must run before SetLayout, which reads currentTab and both colors; a GroupId of 0 selects
    /// the multi layout and any other value the group layout.
    /// </summary>
    private void Initialize()
    {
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

    /// <summary>
    /// Called by the opener and again by the callbacks in OnSendButton; Initialize comes first
    /// because it sets the tab and colors SetLayout uses, and isDone is reset last so sending works
    /// again.
    /// </summary>
    public void ShowPopup(int charaId, int voteId)
    {
        VotePopup.voteCharaId = charaId;
        mVoteId = voteId;
        Initialize();
        SetLayout();
        SetCharaInfo();
        isDone = false;
    }

    private void SetLayout()
    {
        switch (currentTab)
        {
            case (int)TAB.MULTI:
                titleBackgroud.color = colorPink;
                titleLabel.text = Message.VoteCommonMultiRanking;
                multiTicket.SetActive(true);

                // A fever image is fetched and shown only when FeverOdds differs from
                // VOTE_RATE.One; otherwise the fever object is hidden.
                if (VoteSelectNumberDao.FeverOdds != (int)VOTE_RATE.One)
                {
                    StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.FeverImageFileName, (texture) =>
                    {
                        multiTicket.transform.Find("Fever").gameObject.SetActive(true);
                        multiTicket.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                    }));
                }
                else {
                    multiTicket.transform.Find("Fever").gameObject.SetActive(false);
                }

                groupTicket.SetActive(false);
                charaObject.Find("MultiBackground").gameObject.SetActive(true);
                charaObject.Find("GroupBackground").gameObject.SetActive(false);

                multiTicket.transform.Find("Title").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;
                buttonSprite.color = colorPink;
                // The ticket image gets a fixed width of 200 and a height of 200 divided by its
                // aspect ratio, so a 400x200 texture gives ratio 2 and a 200x100 widget.
                if (VoteSelectNumberDao.ImageFileName != null)
                {
                    multiTicket.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (texture) =>
                    {
                        float ratio = (float)texture.width / (float)texture.height;
                        var backgroundTexture = multiTicket.transform.Find("ImageTexture").GetComponent<UITexture>();
                        backgroundTexture.mainTexture = texture;
                        backgroundTexture.width = 200;
                        backgroundTexture.height = System.Convert.ToInt32(200f / ratio);
                    });
                }
                break;
            case (int)TAB.GROUP:
                titleBackgroud.color = colorPurple;
                titleLabel.text = VoteSelectNumberDao.GroupName;
                multiTicket.SetActive(false);
                if (VoteSelectNumberDao.FeverOdds != (int)VOTE_RATE.One)
                {
                    StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.FeverImageFileName, (texture) =>
                    {
                        groupTicket.transform.Find("Fever").gameObject.SetActive(true);
                        groupTicket.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                    }));
                }
                else
                {
                    groupTicket.transform.Find("Fever").gameObject.SetActive(false);
                }
                groupTicket.SetActive(true);
                charaObject.Find("MultiBackground").gameObject.SetActive(false);
                charaObject.Find("GroupBackground").gameObject.SetActive(true);


                // The group layout has two count labels, one titled with the group name and one
                // with the multi ranking title; PostTicketCalculation fills their numbers.
                groupTicket.transform.Find("GroupTitle").GetComponent<UILabel>().text = VoteSelectNumberDao.GroupName;
                groupTicket.transform.Find("MultiTitle").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;
                buttonSprite.color = colorPurple;
                if (VoteSelectNumberDao.ImageFileName != null)
                {
                    groupTicket.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (texture) =>
                    {
                        float ratio = (float)texture.width / (float)texture.height;
                        var backgroundTexture = groupTicket.transform.Find("ImageTexture").GetComponent<UITexture>();
                        backgroundTexture.mainTexture = texture;
                        backgroundTexture.width = 200;
                        backgroundTexture.height = System.Convert.ToInt32(200f / ratio);
                    });
                }
                break;
            default:
                break;
        }

        // Held ticket count shown with group separators, e.g. 12345 as 12,345 in an English
        // culture.
        ticketItemLabel.text = string.Format(Message.VoteCommonTicketItemLabel, VoteSelectNumberDao.TicketNumber.ToString("#,0"));
        // StartCoroutine runs SetDrumRoll up to its first yield right away, so the initial amount
        // and ticket labels are set before this line returns, while centering happens a frame
        // later.
        StartCoroutine(SetDrumRoll());

        sendButton.transform.Find("Label").GetComponent<UILabel>().text = Message.VotePopupVoteButton;
        // The send handler is bound by method name and appended to the button's onClick list each
        // time SetLayout runs.
        var button = new EventDelegate(this, "OnSendButton");
        buttonSprite.transform.GetComponent<UIEventTrigger>().onClick.Add(button);
    }

    /// <summary>
    /// Fetches the character image and sizes the icon: a ratio of at least 1 gets a 120x120 box,
    /// taller images a width of 100 and a height of 100 divided by the ratio, e.g. 200x400 gives
    /// ratio 0.5 and a 100x200 icon. Name and title are set at once, before the image arrives.
    /// </summary>
    private void SetCharaInfo()
    {
        StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.CharaImgUrl, (texture) =>
        {
            float ratio = (float)texture.width / (float)texture.height;
            if (ratio >= 1f)
            {
                charaObject.transform.Find("Icon").GetComponent<UITexture>().width = 120;
                charaObject.transform.Find("Icon").GetComponent<UITexture>().height = 120;
            }
            else
            {
                charaObject.Find("Icon").GetComponent<UITexture>().width = 100;
                charaObject.Find("Icon").GetComponent<UITexture>().height = System.Convert.ToInt32(100f / ratio);
            }
            charaObject.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
        }));
        charaObject.Find("Name").GetComponent<UILabel>().text = VoteSelectNumberDao.CharaName;
        charaObject.Find("Title").GetComponent<UILabel>().text = VoteSelectNumberDao.CharaTitle;
    }

    /// <summary>
    /// Builds the drum-roll list. Each grid child's name must parse as an integer, because that
    /// name is the amount passed to PostTicketCalculation and OnTapRange; the child named "0"
    /// stands for all held tickets.
    /// </summary>
    private IEnumerator SetDrumRoll()
    {
        // The list is kept active while it is wired, sorted and centered, and is hidden at the end
        // of the coroutine.
        rangeListObject.SetActive(true);
        var DrumRol = drumRollObject.transform.Find("RangeList").gameObject;
        drumRollGrid = DrumRol.transform.Find("ScrollView/Grid").GetComponent<UIGrid>();
        GameObject firstCenterObject = null;
        UICenterOnChild centerOnChild = drumRollGrid.GetComponent<UICenterOnChild>();
        // Every centering, including the CenterOn call below, recolors the entries through
        // OnItemCenter.
        centerOnChild.onCenter = OnItemCenter;
        if (drumRollGrid.GetChildList() != null)
        {
            foreach (var t in drumRollGrid.GetChildList())
            {
                // Each entry gets its own delegate whose single parameter is the entry's
                // transform, so OnTapRange knows which amount was tapped.
                var onTapRange = new EventDelegate(this, "OnTapRange");
                onTapRange.parameters[0].value = t;
                t.GetComponent<UIEventTrigger>().onClick.Add(onTapRange);
                //           名称の数値表記が   全体ならば、  表示を全体に変える
                if (t.gameObject.name == "0")
                {
                    t.gameObject.GetComponent<UILabel>().text = Message.VotePopupRangeAllLabel;
                }
                // On a first show the entry named "1" is the starting choice; after a tap the
                // remembered entry is used, and its amount is recomputed so the labels match the
                // restored selection.
                if (chooseCenterObject == null && t.gameObject.name == "1")
                {
                    firstCenterObject = t.gameObject;
                    PostTicketCalculation(System.Convert.ToInt32(t.gameObject.name));
                }
                else if (chooseCenterObject != null && chooseCenterObject == t.gameObject)
                {
                    firstCenterObject = chooseCenterObject;
                    PostTicketCalculation(System.Convert.ToInt32(chooseCenterObject.name));
                }
            }
        }
        drumRollObject.transform.Find("RangeList/ScrollView").GetComponent<UIScrollView>().enabled = true;
        drumRollGrid.enabled = true;
        drumRollGrid.onCustomSort = SortByNumericNameDesc;//逆に表示
        drumRollGrid.Reposition();//名称の数値で並び変え
        // Waiting one frame lets the reposition settle, so CenterOn works against the sorted grid.
        yield return null;
        if (firstCenterObject != null)
        {
            centerOnChild.CenterOn(firstCenterObject.transform);
        }
        rangeListObject.SetActive(false);//処理が終わるまで見せないようにする
    }

    /// <summary>
    /// Turns a drum-roll amount into the ticket labels and stores it in useTicket. Range 0 means
    /// all held tickets, so TicketNumber is used as the amount and the drum label shows the all
    /// text.
    /// </summary>
    private void PostTicketCalculation(int range)
    {
        if (range == 0)
        {
            drumRollObject.transform.Find("Label").GetComponent<UILabel>().text = Message.VotePopupRangeAllLabel;

            if (VoteSelectNumberDao.FeverOdds != (int)VOTE_RATE.One)
            {
                // With fever, the shown count is the amount times FeverOdds, and the group panel's
                // multi label shows half of it, floored: an amount of 5 at odds 3 shows 15 and 7.
                int rankingTicket = VoteSelectNumberDao.TicketNumber * VoteSelectNumberDao.FeverOdds;
                multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket,
                    rankingTicket.ToString("#,0"));
                var groupTicketNum = rankingTicket * 0.5f;
                groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text =
                    string.Format(Message.VoteCommonRankingTicket, rankingTicket.ToString("#,0"));
                groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text =
                    string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicketNum).ToString("N0"));
            }
            else {
                multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, VoteSelectNumberDao.TicketNumber.ToString("#,0"));
                var groupTicketNum = (float)VoteSelectNumberDao.TicketNumber * 0.5f;
                groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket,
                    VoteSelectNumberDao.TicketNumber.ToString("#,0"));
                groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket,
                    Mathf.Floor(groupTicketNum).ToString("N0"));
            }
            // useTicket keeps the raw ticket count, not the fever-multiplied figure shown in the
            // labels.
            useTicket = VoteSelectNumberDao.TicketNumber;
            return;
        }
        drumRollObject.transform.Find("Label").GetComponent<UILabel>().text = range.ToString();
        if (VoteSelectNumberDao.FeverOdds != (int)VOTE_RATE.One)
        {
            var rankingTicket = range * VoteSelectNumberDao.FeverOdds;
            multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, rankingTicket.ToString("#,0"));
            var groupTicketNum = rankingTicket * 0.5f;
            groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, rankingTicket.ToString("#,0"));
            groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicketNum).ToString("N0"));
        }
        else
        {
            multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, range.ToString("#,0"));
            // Without fever the amount itself is shown, and the group panel's multi label shows
            // half of it rounded down, e.g. 5 gives 2.
            var groupTicketNum = (float)range * 0.5f;
            groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, range.ToString("#,0"));
            groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicketNum).ToString("N0"));
        }
        useTicket = range;
    }

    /// <summary>
    /// Centering callback: every entry other than the centered one gets the same fixed color, and
    /// the centered one gets a distinct color; a null center only resets the others.
    /// </summary>
    private void OnItemCenter(GameObject center)
    {
        foreach (var t in drumRollGrid.GetChildList())
        {
            if (center != t.gameObject)
            {
                t.gameObject.GetComponent<UILabel>().color = new Color(235f / 255f, 235f / 255f, 235f / 255f);
            }
        }
        if (center != null)
        {
            center.GetComponent<UILabel>().color = new Color(33f / 255f, 45f / 255f, 124f / 255f);
        }
    }

    /// <summary>
    /// Grid order: when both names parse as decimals they compare by value ascending, so "10" comes
    /// after "2"; otherwise the names are compared with string.Compare in reverse order.
    /// </summary>
    private int SortByNumericNameDesc(Transform a, Transform b)
    {
        decimal aVal, bVal;
        if (decimal.TryParse(a.name, out aVal) && decimal.TryParse(b.name, out bVal))
        {
            return aVal.CompareTo(bVal);
        }
        return string.Compare(b.name, a.name);
    }

    /// <summary>
    /// Opens the range list if it is hidden, or closes it if it is shown.
    /// </summary>
    public void OnTapDrumRoll()
    {
        if (rangeListObject.activeSelf)
        {
            rangeListObject.SetActive(false);
        }
        else
        {
            rangeListObject.SetActive(true);
        }
    }

    /// <summary>
    /// Bound per entry in SetDrumRoll; it remembers the entry for later shows, recalculates with
    /// its numeric name and closes the list.
    /// </summary>
    public void OnTapRange(Transform t)
    {
        var num = System.Convert.ToInt32(t.gameObject.name);
        chooseCenterObject = t.gameObject;
        PostTicketCalculation(num);
        rangeListObject.SetActive(false);
    }

    /// <summary>
    /// Passes the chosen amount on; the isDone check stops repeated taps from opening more popups
    /// until ShowPopup resets it.
    /// </summary>
    public void OnSendButton()
    {
        if (isDone)
        {
            return;
        }

    isDone = true;
    // An amount above the held tickets, or 0 when nothing was chosen, leads to the ticket-exchange
    // prompt instead of the vote confirmation.
    if (useTicket > VoteSelectNumberDao.TicketNumber || useTicket == 0)
    {
            var message = Message.VoteStatusGoTicketExchange;
            var format = new MessagePopup.Format();
            //[てきけっと変換へ]ボタンタップ
            format.SetButton(Message.Yes,
                () =>
                {
                    // Yes closes the prompt and opens the exchange popup; when that popup closes,
                    // the callback runs and this popup is refilled with the active vote id,
                    // showing the new ticket count and the remembered selection.
                    CommonPopupManager.ClosePopup();
                    CommonPopupManager.ShowPopup(
                        Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangePopup"), () => {
                            if (useTicketCallBack != null)
                            {
                                useTicketCallBack();
                            }
                            ShowPopup(voteCharaId, VoteSelectNumberDao.VoteActiveStatusDto.MVoteId);
                        });
                },
                //[選択へ戻る]ボタンタップ
                Message.No, () =>
                {
                    // No closes the prompt and refills this popup, which also resets isDone.
                    CommonPopupManager.ClosePopup();
                    ShowPopup(voteCharaId, VoteSelectNumberDao.VoteActiveStatusDto.MVoteId);
                });
            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
        }
        else
        {
            // The lookup below relies on this ShowPopup call having put a VoteConfirmPopup into
            // the scene, which then receives the character, vote id and amount.
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteConfirmPopup"), () => {
                if (useTicketCallBack != null)
                {
                    useTicketCallBack();
                }
                });
            FindObjectOfType<VoteConfirmPopup>().ShowConfirmPopup(voteCharaId, mVoteId, useTicket);
        }
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Closes only the range list and leaves the popup open.
    /// </summary>
    public void OnCloseDrumroll()
    {
        if (rangeListObject.activeSelf)
        {
            rangeListObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the callback run when the confirm or exchange popup closes; it may stay unset, since
    /// each call site checks it for null.
    /// </summary>
    public void SetVoteHomeUseTicket(Action callback)
    {
        this.useTicketCallBack = callback;
    }
}
