/*
 * Confirms an exchange of hearts for vote tickets and then shows the result. Awake caches the
 * exchange and message containers and labels their buttons, so SetLayout, which computes the
 * ticket amount and binds the handlers, must be called after it. The Yes button starts a coroutine
 * that posts the exchange to the server and copies the new ticket total into the shared counters.
 * It then swaps the exchange view for a result message that fades in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VoteTicketConfirmPopup : MonoBehaviour {

    private Transform mExchangeContainer;
    private Transform mExchangeButton;
    private Transform mCloseButton;
    private Transform mMessageContainer;
    private Transform mMessageClosebutton;

    private string mItemName = "";
    private int useExchangeHeart;
    private int getExchangeTicket;
    private int needHeart;
    private string headerLabel = "senkyo_pop_text";

    private int checkResultStatus;
    private const string PARAM_KEY_NAME = "m_exchange_item_id";

    private int mExchangeItemId;
    private int mExchangeCount;
    private int mExchangePoint;
    private int mTotalPoint;
    private bool mExchangeFlag;

    private int exchangeHeart;
    private int exchangeTicket;

    void Awake()
    {
        mExchangeContainer = transform.Find("ExchangeContainer");
        mExchangeButton = mExchangeContainer.Find("ExchangeButton");
        mCloseButton = mExchangeContainer.Find("CloseButton");
        mMessageContainer = this.transform.Find("MessageContainer");
        mMessageClosebutton = mMessageContainer.Find("CloseButton");
        
        mExchangeButton.Find("Label").GetComponent<UILabel>().text = Message.Yes;
        mCloseButton.Find("Label").GetComponent<UILabel>().text = Message.No;
        mMessageContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

	void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Tickets are hearts times VoteTicketCheckDao.TicketExchangeRatio, e.g. 5 hearts at ratio 10
    /// give 50 tickets; both numbers go into the confirmation text and later into the request.
    /// </summary>
    public void SetLayout(int heart)
    {
        mExchangeContainer.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;//ポップアップタイトルテクスチャファイル名
        mMessageContainer.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;

        useExchangeHeart = heart;
        getExchangeTicket = heart * VoteTicketCheckDao.TicketExchangeRatio;
        mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketConfirmLabel, useExchangeHeart, getExchangeTicket);
        mExchangeContainer.Find("MessageSubLabel").GetComponent<UILabel>().text = Message.VoteTicketConfirmSubLabel;

        // Handlers are bound by method name and appended to each button's onClick list each time
        // SetLayout is called.
        EventDelegate onClickUseButton = new EventDelegate(this, "OnTapUseButton");
        mExchangeButton.GetComponent<UIEventTrigger>().onClick.Add(onClickUseButton);
        EventDelegate onClickCloseButton = new EventDelegate(this, "OnTapCloseButton");
        mCloseButton.GetComponent<UIEventTrigger>().onClick.Add(onClickCloseButton);
        EventDelegate onClickMessageCloseButtton = new EventDelegate(this, "OnTapMessageCloseButton");
        mMessageClosebutton.GetComponent<UIEventTrigger>().onClick.Add(onClickMessageCloseButtton);
    }


    public void OnTapUseButton()
    {
        StartCoroutine(ShowExchangeTask());
    }
    /// <summary>
    /// The result view is shown only after the request coroutine has finished and the counters have
    /// been updated.
    /// </summary>
    private IEnumerator ShowExchangeTask()
    {
        yield return StartCoroutine(UseExchangeHeartInfo());

        SetResultDisplay();
    }

    private IEnumerator UseExchangeHeartInfo()
    {
        var voteId = VoteHomeDao.mVoteDto.MVoteId;
        string responseData = "";
        IDictionary<string, object> param = new Dictionary<string, object>();

        param.Add("vote_id", voteId);
        param.Add("use_heart", useExchangeHeart);
        param.Add("get_ticket", getExchangeTicket);

        // The response text is captured by the callback; the request enumerator is then stepped by
        // hand, one frame per step, until it ends.
        var process = CommonWebRequest.Api("/api/use_vote_ticket_exchange_api.php", param, (response) =>
        {
            responseData = response;
        },true);
        while (process.MoveNext())
        {
            yield return null;
        }

        // The response must be a JSON object with total_heart and after_count; after_count becomes
        // the held ticket count in all three DAOs, so VotePopup shows it when it is refilled after
        // this popup closes.
        var jsonData = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        exchangeHeart = System.Convert.ToInt32(jsonData["total_heart"]);
        exchangeTicket = System.Convert.ToInt32(jsonData["after_count"]);
        VoteSelectNumberDao.TicketNumber = exchangeTicket;
        VoteHomeDao.TotalTicketCount = exchangeTicket;
        VoteTicketCheckDao.TotalTicketCount = exchangeTicket;
    }


    /// <summary>
    /// Hides the exchange view and shows the message view with the hearts used and the tickets
    /// gained.
    /// </summary>
    private void SetResultDisplay()
    {
        mExchangeContainer.gameObject.SetActive(false);
        mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketConfirmLabel2, useExchangeHeart, getExchangeTicket);
        mMessageContainer.Find("MessageSubLabel").GetComponent<UILabel>().text = Message.VoteTicketSubMessage;
        SetTweenVisible(mMessageContainer.gameObject);
        mMessageContainer.gameObject.SetActive(true);
    }

    public void OnTapCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    public void OnTapMessageCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Adds a new TweenAlpha that fades the object from 0 to 1 over 0.3 seconds; ResetToBeginning
    /// sets it to alpha 0 before PlayForward starts.
    /// </summary>
    private void SetTweenVisible(GameObject gameObject)
    {
        var tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0;
        tween.to = 1;
        tween.duration = 0.3f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }
}
