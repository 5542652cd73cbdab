/*
 * Shows a popup that exchanges hearts for vote tickets. Awake finds the two panels and wires their
 * buttons, and Start runs a coroutine that fetches the ticket-exchange data from the server before
 * SetLayout fills every label from VoteTicketCheckDao and UserDao. Each edit of the count field
 * calls SetExchangeAfter, which previews the heart and ticket totals after the exchange. The
 * exchange button checks the count again and then either swaps to the shortage panel or opens a
 * confirmation popup. When that popup closes, the stored callback runs and the layout is rebuilt
 * from the updated data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.Collections;

/**
 * 投票権を獲得するためのポップアップ
 */
public class VoteTicketPopup : MonoBehaviour
{
    /// <summary>
    /// scrollPanel holds the exchange form, and messagePanel holds the shortage message with its
    /// shop and close buttons; the two are shown in place of each other.
    /// </summary>
    private Transform scrollPanel;
    private Transform messagePanel;
    private UIInput ticketNumInput;
    private const int FIRST_VALUE = 1;
    /// <summary>
    /// Used both as the input field's character limit and as the length bound in Validation, so the
    /// largest count that can be accepted is 999.
    /// </summary>
    private const int MAX_CHAR_CAPITAL = 3;
    /// <summary>
    /// A character class of spaces and symbols; one matching character anywhere in the text is
    /// enough to make Validation return false.
    /// </summary>
    private const string PATTERN_SPECIAL = "[\\\\ \\\u3000\\^\\.\\$\\*\\?\\|\\(\\)\\[\\]\\{\\}\\+\\-,:;_\\&\\#\\'\\\"]";

    [SerializeField]
    private GameObject mHeaderLabel;

    [SerializeField]
    private GameObject iconBackground;

    private Transform heartNumLabelTransform;

    public string inputText;

    /// <summary>
    /// Set through SetVoteHomeGetTicket and run after the confirmation popup closes; it may never
    /// be set, hence the null-conditional call.
    /// </summary>
    private System.Action getTicketCallBack;

    void Awake()
    {
        scrollPanel = transform.Find("Panel");
        messagePanel = transform.Find("ShortagePanel");
        // The input label sits under scrollPanel, so scrollPanel must be found first; Awake runs
        // before Start, so these are ready when SetLayout uses them.
        heartNumLabelTransform = scrollPanel.transform.Find("HeartNum/Label");

        // 交換ボタン
        EventDelegate exchangeOnClickButton = new EventDelegate(this, "OnExchangeButton");
        scrollPanel.Find("ExchangeButton").GetComponent<UIEventTrigger>().onClick.Add(exchangeOnClickButton);

        // 閉じるボタン
        EventDelegate closeOnClickButton = new EventDelegate(this, "OnCloseButton");
        messagePanel.Find("CloseButton").GetComponent<UIEventTrigger>().onClick.Add(closeOnClickButton);

        // ショップボタン
        EventDelegate shopOnClickButton = new EventDelegate(this, "OnShopButton");
        messagePanel.Find("ShopButton").GetComponent<UIEventTrigger>().onClick.Add(shopOnClickButton);
    }

    void Start()
    {
        // Started as a coroutine so that the layout is only built once the server check has
        // answered.
        StartCoroutine(GetTicketTask());
    }
    void Update()
    {
    }

    private string headerLabel = "senkyo_pop_text";

    /// <summary>
    /// 投票券取得情報と投票券交換BOXが存在するかの判定処理
    /// </summary>
    private IEnumerator GetTicketTask()
    {
        var parameterDictionary = new Dictionary<string, object>() {
                {"vote_id", VoteHomeDao.mVoteDto.MVoteId},
        };
        // Waiting on the nested coroutine means VoteTicketCheckDao holds fresh values before
        // SetLayout reads them.
        yield return StartCoroutine(VoteTicketCheckDao.Using("/api/get_vote_ticket_check_api.php", parameterDictionary));
        SetLayout();
        yield break;
    }

    public void SetLayout()
    {
        // 画像URLがあれば画像を取得してセット
        if (VoteTicketCheckDao.ImageFileName != null)
        {
            iconBackground.AddComponent<LazyLoadTexture>()
                .SetUrl(VoteTicketCheckDao.ImageFileName, (texture) =>
                {
                    // The image is scaled to a fixed width of 120 and keeps its aspect ratio: a
                    // 240x160 texture gives a ratio of 1.5 and a height of 80.
                    var imageTime = (float)texture.width / (float)texture.height;
                    UITexture image = iconBackground.transform.Find("ImageTexture").GetComponent<UITexture>();
                    image.mainTexture = texture;
                    image.width = 120;
                    image.height = Convert.ToInt32(120f / imageTime);
                });
        }

        // タイトルラベル
        scrollPanel.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;
        messagePanel.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;

        // 投票券交換BOX名
        scrollPanel.Find("TitleLabel").GetComponent<UILabel>().text =
            string.Format(Message.VoteTicketName, VoteTicketCheckDao.TicketCheckData.Name);

        // ラベル
        scrollPanel.Find("Label").GetComponent<UILabel>().text = Message.VoteTicketLabel;

        // サブラベル
        scrollPanel.Find("SubLabel").GetComponent<UILabel>().text =
            string.Format(Message.VoteTicketSubLabel, VoteTicketCheckDao.TicketExchangeRatio);

        // 入力フォームの初期値設定、入力制限等
        ticketNumInput = heartNumLabelTransform.GetComponent<UIInput>();
        ticketNumInput.value = FIRST_VALUE.ToString();
        ticketNumInput.characterLimit = MAX_CHAR_CAPITAL;
        ticketNumInput.keyboardType = UIInput.KeyboardType.NumberPad;

        // EventDelegate.Set replaces any earlier onChange delegates, so calling SetLayout again
        // after an exchange does not stack handlers.
        EventDelegate.Set(
          ticketNumInput.onChange,
          new EventDelegate.Callback(SetExchangeAfter)
        );

        // 消費側の現在のオブジェクトとポイント獲得側の現在のオブジェクト
        scrollPanel.Find("Point/Title/Label").GetComponent<UILabel>().text = Message.VoteTicketExchangeHeart;
        scrollPanel.Find("Point/BeforeLabel").GetComponent<UILabel>().text =
            string.Format(Message.VoteTicketExchangeHeartLabel, UserDao.Heart);

        scrollPanel.Find("Ticket/Title/Label").GetComponent<UILabel>().text = Message.VoteTicketExchangeTicket;
        scrollPanel.Find("Ticket/BeforeLabel").GetComponent<UILabel>().text =
            string.Format(Message.VoteTicketExchangeTicketLabel, VoteTicketCheckDao.TotalTicketCount);

        // Called directly so the after-exchange labels match the initial value of 1 before the
        // user types anything.
        SetExchangeAfter();

        // 交換を実行するボタン
        scrollPanel.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.VoteTicketExchangeButton;

        // 閉じるボタン
        scrollPanel.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;

        // ショップボタン
        messagePanel.Find("ShopButton/Label").GetComponent<UILabel>().text = Message.Shop;

        // 閉じるボタン
        messagePanel.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

    /// <summary>
    /// 交換ボタンが押されたとき
    /// </summary>
    public void OnExchangeButton()
    {
        // 入力チェック
        string inputText = heartNumLabelTransform.GetComponent<UILabel>().text;
        // The label text is checked with the same rules as the live preview, and nothing is
        // exchanged if it fails.
        if (!Validation(inputText))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.VoteTicketInputError, null, 20);
            return;
        }

        // Validation has limited the text to one to three digits, so this conversion cannot
        // overflow.
        int exchangeTicketCount = Convert.ToInt32(inputText);
        int ownHeartCount = Convert.ToInt32(UserDao.Heart);

        // ハートが足りない時
        if (exchangeTicketCount > ownHeartCount)
        {
            // The requested count is compared one to one with the heart count; on a shortage the
            // form is hidden and the message panel fades in.
            scrollPanel.gameObject.SetActive(false);
            messagePanel.Find("Label").GetComponent<UILabel>().text = Message.VoteTicketShortageLabel;
            SetTweenVisible(messagePanel.gameObject);
            messagePanel.gameObject.SetActive(true);
        }
        else
        {
            if (exchangeTicketCount != 0)
            {
                // ハートが足りある時
                CommonPopupManager.ShowPopup(
                   Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangeConfirmPopup"),
                   () =>
                   {
                       // The callback runs first, and then SetLayout reloads every label so that
                       // the new heart and ticket totals appear.
                       getTicketCallBack?.Invoke();
                       this.SetLayout();
                   }).GetComponent<VoteTicketConfirmPopup>().SetLayout(exchangeTicketCount);
            }
        }
    }
    /// <summary>
    /// 交換出来る投票権数を計算して表示する
    /// </summary>
    public void SetExchangeAfter()
    {
        // Runs on every change of the input field as well as once from SetLayout.
        var inputText = ticketNumInput.value;
        var exchangeTicketCount = 0;

        // Invalid or empty text is treated as zero, so the after-labels then show the current
        // totals unchanged.
        if (!Validation(inputText))
        {
            // 交換しない
            exchangeTicketCount = 0;
        }
        else
        {
            exchangeTicketCount = Convert.ToInt32(inputText);
        }

        // Example: with 10 hearts and input "3" this gives 7; with input "12" it gives -2 and
        // takes the shortage branch.
        int ownHeartCount = UserDao.Heart - exchangeTicketCount;

        // 消費側の後オブジェクト
        if (ownHeartCount >= 0)
        {
            scrollPanel.Find("Point").gameObject.SetActive(true);
            scrollPanel.Find("Point/AfterLabel").GetComponent<UILabel>().text =
                string.Format(Message.VoteTicketExchangeHeartLabel, ownHeartCount);
            scrollPanel.Find("Point/AfterLabel").gameObject.SetActive(true);
            scrollPanel.Find("Point/Icon").gameObject.SetActive(true);
            scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = "";
            scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(false);
        }
        else
        {
            // A negative remainder hides the whole heart group and shows the shortage text in its
            // place.
            scrollPanel.Find("Point").gameObject.SetActive(false);
            scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = Message.VoteTicketShortageLabel;
            scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(true);
        }

        //  ポイント獲得側の後オブジェクト
        // 計算式　（今持っている枚数 + (交換比率 * 交換するChara））
        var ownTicketCount = VoteTicketCheckDao.TotalTicketCount;
        // Example: 2 tickets owned, ratio 5 and input "3" give 2 + 15 = 17 tickets after the
        // exchange.
        var exchangeTicketCalc = exchangeTicketCount * VoteTicketCheckDao.TicketExchangeRatio;
        var ticketResult = ownTicketCount + exchangeTicketCalc;
        scrollPanel.Find("Ticket/AfterLabel").GetComponent<UILabel>().text =
            string.Format(Message.VoteTicketExchangeTicketLabel, ticketResult);
        scrollPanel.Find("Ticket/AfterLabel").gameObject.SetActive(true);
    }

    /**
     * 入力チェック
     */
    public bool Validation(string text)
    {
        // 3桁以下出ない場合はダメ
        if (text.Length == 0 || text.Length > MAX_CHAR_CAPITAL)
        {
            // Empty text and text longer than three characters are rejected first, so the later
            // checks only ever see one to three characters.
            Debug.Log("文字の長さが不正です : " + text);
            return false;
        }

        // 記号が入ってる場合はダメ
        if (Regex.IsMatch(text, PATTERN_SPECIAL))
        {
            Debug.Log("不正です : " + text);
            return false;
        }
        // Rejects anything other than half-width digits, such as letters or full-width digits.
        if (!Regex.IsMatch(text, @"^[0-9]+\z"))
        {
            Debug.Log("不正です : " + text);
            return false;
        }

        // 数字の0の場合はダメ
        // 数値化して入力してるものだけが入る筈だが、念為にチェック
        if (Convert.ToInt32(text) <= 0)
        {
            // Leading zeros pass the earlier checks, so "007" is accepted as 7 while "0" and "000"
            // are rejected here.
            Debug.Log("0個以下です : " + text);
            return false;
        }
        return true;
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /**
     * ショップボタンを押したとき
     * ハートのショップに遷移する
     */
    public void OnShopButton()
    {
        // The heart tab is stored in session data before the shop opens so that the shop starts on
        // it; closing the shop also closes this popup.
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
        CommonPopupManager.ShowPopup(
           Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"),
           () =>
           {
               OnCloseButton();
           });
    }

    /// <summary>
    /// 徐々に表示
    /// </summary>
    private void SetTweenVisible(GameObject gameObject)
    {
        // A new TweenAlpha component is added on each call, fading the object in from 0 to 1 over
        // 0.3 seconds.
        TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.style = UITweener.Style.Once;
        tweenAlpha.from = 0;
        tweenAlpha.to = 1;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

    /// <summary>
    /// 投票券を貰えるポップアップの上で投票券を更新する時に使われる
    /// </summary>
    public void SetVoteHomeGetTicket(System.Action callback)
    {
        // The callback is only stored here and is invoked after a confirmed exchange.
        this.getTicketCallBack = callback;
    }

}
