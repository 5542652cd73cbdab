/*
 * Shows a paged, sortable list of reviews for one story in a panel that slides up from below and
 * can be dragged down to close. OnTapReviewList stores the story id, pushes it onto gstoryIdList
 * and runs StartTask. StartTask fetches one page through StoryReviewListDao, then SetLayout fills
 * the header, the tabs, one cloned row per review and the pager. Tab, pager, edit, report and
 * profile actions change shared state (NOW_TAB, nowPage, gstoryId) and call Restart, which clears
 * the built rows with DestroyList and runs StartTask again. isRoll blocks tab and page taps until
 * that reload finishes, and closing slides the panel down, clears the rows, resets the page and
 * pops the last story id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// [クラス名]	StoryReviewPanel
/// [概要]		みんなのレビューをリスト表示するクラス
/// </summary>
public class StoryReviewPanel : MonoBehaviour {
    #region オブジェクト
    /// <summary>
    /// Root of the list UI. The other Transform fields below are found under it in Awake, and its
    /// UIPanel alpha is set to 0 by hooks passed to network calls and back to 1 afterwards.
    /// </summary>
    private GameObject storyReviewPanel;        // みんなのレビュー一覧
    private Transform header;                   // ヘッダー
    private Transform scrollPanel;              // スクロールView_画面内のパネル
    private Transform tab;                      // 表示切替のタブ
    private Transform newTab;                   // 新着順タブ
    private Transform likeTab;                  // 評価順タブ
    private UITable reviewTable;                // みんなのレビュー一覧のUITable
    private GameObject reviewBase;              // レビュー表示のベース
    private Transform reviewEdit;               // レビューを書くボタン
    private Transform pager;                    // ページ送り
    private Transform pageTable;                // ページ送りのテーブル
    private Transform pageGrid;                 // ページ送りのグリッド
    private Transform pageStart;                // 最初のページへ戻る
    private Transform pagePrev;                 // 前のページへ戻る
    private Transform pageEnd;                  // 最後のページへ進む
    private Transform pageNext;                 // 次のページへ進む
    private Transform noDataLabel;              // 「レビューがありません」
    #endregion

    #region 変数
    /// <summary>
    /// Story whose reviews are requested, sent as m_gstory_id in StartTask. OnTapProfile can
    /// restore it from gstoryIdList when the user page popup closes.
    /// </summary>
    private int gstoryId;                       // StoryID
    /// <summary>
    /// Set only by OnTapReviewList, so only the first StartTask after opening plays the slide-in
    /// tween; Restart reloads leave it false and keep the panel where it is.
    /// </summary>
    private bool firstFlag;                     // 初期化FLAG
    private int nowPage;                        // 現在のページ番号
    /// <summary>
    /// Set when returning from the user page popup so StartTask snaps the panel to local position
    /// zero instead of animating it.
    /// </summary>
    private bool backFlag;                      // 戻ってきたときのFLAG
    /// <summary>
    /// Reload lock: tab and pager taps set it and return early while it is true; only the end of
    /// StartTask clears it.
    /// </summary>
    private bool isRoll;                        // ロール中FLAG
    /// <summary>
    /// Also sent to the server as sort_type (0 new, 1 by rating). Awake overwrites this initializer
    /// with LIKE, so the list first opens sorted by rating.
    /// </summary>
    private int NOW_TAB = (int)MAIN_TAB.NEW;    // 現在のタブ

    // 色設定
    private Color colorPink;
    private Color colorGray;
    private Color colorWhite;
    /// <summary>
    /// Used only by SetGoBackPage for pager arrows that cannot be used.
    /// </summary>
    private Color colorLightGray;
    #endregion

    #region 定数
    // FLAG
    private const int FLAG_OFF = 0;             // OFF
    /// <summary>
    /// Compared with the int flags on StoryReviewListDto (SpoilFlag, LikeFlag, ReportFlag,
    /// PickUpFlag); ChangeLike treats any value other than FLAG_ON as off.
    /// </summary>
    private const int FLAG_ON  = 1;             // ON

    // ページング
    private const int PAGE_DEFAULT = 1;         // デフォルト値
    /// <summary>
    /// Page buttons per pager block; CreatePager groups pages as 1–5, 6–10 and so on.
    /// </summary>
    private const int PAGER_COUNT  = 5;         // 表示数

    // 表示調整
    private const int DEFAULT_COMMENT_LINE = 13;    // 既定値：レビュー文章の最大行数
    /// <summary>
    /// CreateReview caps the collapsed review text at DEFAULT_COMMENT_LINE lines. It compares
    /// DEFAULT_COMMENT_SIZE with the label widget's measured height (localSize.y), not with a font
    /// size, to decide whether the "read next" button is shown.
    /// </summary>
    private const int DEFAULT_COMMENT_SIZE = 482;   // 既定値：レビュー文章の文字の大きさ

    // ポップアップのリソース
    private const string RESOURCE_REVIEW_EDIT = "Prefabs/Popup/StoryReview/StoryReviewEditPopup";
    /// <summary>
    /// Prefab paths loaded with Resources.Load each time the edit, user page or report popup is
    /// opened.
    /// </summary>
    private const string RESOURCE_USERPAGE    = "Prefabs/Popup/StoryReview/StoryReviewUserPagePopup";
    private const string RESOURCE_REPORT      = "Prefabs/Popup/StoryReview/StoryReviewReportPopup";

    // タブ
    public enum MAIN_TAB
    {
        /// <summary>
        /// Values are sent unchanged as sort_type and also select the highlighted tab in
        /// SetChangeTab.
        /// </summary>
        NEW = 0,
        LIKE = 1,
    };
    #endregion

    #region パネルを下げたかどうか

    /// <summary>
    /// Position of touch 0 recorded on TouchPhase.Began; reset to zero when the drag ends.
    /// </summary>
    private Vector2 _tapStartPosition;              //タップ開始地点
    private Vector2 _tapNowPosition;                //タップ現在地点
    /// <summary>
    /// Converts screen pixels to UI units against an 854-unit reference height. Awake sets it to
    /// 854 / Screen.height, so on a 1708-pixel-high screen it is 0.5.
    /// </summary>
    private float mScreenRate = 1.0f;               //端末の比
    /// <summary>
    /// Set by pressing the header. While it is true, Update calls dragClosePanel every frame; it is
    /// cleared when the touch ends.
    /// </summary>
    private bool isDrag;                            //画面をドラッグしたか

    //投稿リスト
    List<int> gstoryIdList = new List<int>(); 
    #endregion
    #region Init

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // The lookups below depend on these exact child names: a missing child makes Find return
        // null and the next member access throws. The root starts inactive until ReviewListOpen
        // activates it.
        this.storyReviewPanel = this.transform.Find("StoryReviewPanel").gameObject;
        this.storyReviewPanel.SetActive(false);
        this.header = this.storyReviewPanel.transform.Find("Header");
        this.scrollPanel = this.storyReviewPanel.transform.Find("ScrollPanel");
        this.tab = this.storyReviewPanel.transform.Find("Tab");
        this.newTab = this.tab.Find("NewTab");
        this.likeTab = this.tab.Find("LikeTab");
        // ReviewTable holds the generated rows plus three fixed children (Z_ReviewEdit, Z_Pager,
        // NoDataLabel) that DestroyList keeps. ReviewBase is the template cloned once per review.
        this.reviewTable = scrollPanel.Find("ReviewTable").GetComponent<UITable>();
        this.reviewBase = scrollPanel.Find("ReviewBase").gameObject;
        this.reviewEdit = reviewTable.transform.Find("Z_ReviewEdit");
        this.pager = reviewTable.transform.Find("Z_Pager");
        this.pageTable = pager.transform.Find("PageTable");
        this.pageGrid = pageTable.Find("PageGrid");
        this.pageStart = pageTable.Find("PageBack/Start");
        this.pagePrev = pageTable.Find("PageBack/Prev");
        this.pageEnd = pageTable.Find("PageGo/End");
        this.pageNext = pageTable.Find("PageGo/Next");
        this.noDataLabel = reviewTable.transform.Find("NoDataLabel");

        // ヘッダー：閉じるボタン
        UIButton closeButton = storyReviewPanel.transform.Find("Header/CloseButton").GetComponent<UIButton>();
        // EventDelegate binds by method name, so the target method must keep the name
        // OnTapCloseReviewList.
        EventDelegate onTapCloseReviewList = new EventDelegate(this, "OnTapCloseReviewList");
        closeButton.onClick.Add(onTapCloseReviewList);

        // ヘッダー：プレス
        UIEventTrigger pressHeader = header.GetComponent<UIEventTrigger>();
        // A press on the header starts drag tracking; the drag itself is read from touch input in
        // dragClosePanel.
        EventDelegate onPressHeader = new EventDelegate(this, "OnPressHeader");
        pressHeader.onPress.Add(onPressHeader);

        // 初期化
        nowPage = PAGE_DEFAULT;
        // Overrides the field initializer, so the first list shown is sorted by rating.
        NOW_TAB = (int)MAIN_TAB.LIKE;
        colorPink  = PortalConfig.COLOR_PINK;
        colorGray  = PortalConfig.COLOR_GRAY;
        colorWhite = PortalConfig.COLOR_WHITE;
        colorLightGray = new Color(0.827451f, 0.827451f, 0.827451f); // 「D3D3D3」ライトグレー

        SetChangeTabEvent();

        // Screen.height is read once here, so a later change in screen height does not update the
        // drag scale.
        mScreenRate = 854.0f / Screen.height;

        storyReviewPanel.layer = LayerMask.NameToLayer("Popup");
        scrollPanel.gameObject.layer = LayerMask.NameToLayer("Popup");
    }

    void Update()
    {
        // Drag tracking runs only after OnPressHeader; dragClosePanel clears isDrag itself when
        // the touch ends.
        if (isDrag)
        {
            dragClosePanel();
        }
    }

    #endregion

    #region ボタン押下イベント

    /// <summary>
    /// ボタンイベント：みんなのレビュー一覧の表示
    /// </summary>
    /// <param name="id">作品ID</param>
    public void OnTapReviewList(int id)
    {
        // Each open pushes the id and each ReviewListClose pops the last entry, so the list works
        // as a stack of opened stories that OnTapProfile reads back.
        gstoryId = id;
        gstoryIdList.Add(gstoryId);
        // Makes the coming StartTask play the slide-in; StartTask clears it right after.
        firstFlag = true;
        StartCoroutine(StartTask());
    }
    
    /// <summary>
    /// ボタンイベント：閉じるボタン
    /// </summary>
    public void OnTapCloseReviewList()
    {
        StartCoroutine(ReviewListClose());
    }
    #endregion

    #region みんなのレビュー一覧

    /// <summary>
    /// タスク開始
    /// </summary>
    IEnumerator StartTask()
    {
        // 作品情報の初期化
        StoryReviewListDao.Reset();
            
        // みんなのレビュー一覧の取得
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        // The values are read from the fields when the request is built, so tab and pager handlers
        // must set NOW_TAB and nowPage before calling Restart.
        requestData.Add("m_gstory_id", gstoryId);
        requestData.Add("sort_type", NOW_TAB);
        requestData.Add("page", nowPage);
        // The delegate passed to Using hides the whole panel; the next line shows it again once
        // Using finishes, whichever path it took.
        yield return StartCoroutine(StoryReviewListDao.Using(requestData, delegate
        {
            storyReviewPanel.GetComponent<UIPanel>().alpha = 0;
        }));
        storyReviewPanel.GetComponent<UIPanel>().alpha = 1;

        // 初回のみ、パネルを下げる
        if (firstFlag)
        {
            // Started without yield, so the slide-in runs while the layout is built. -854 puts the
            // panel one reference height below its rest position.
            StartCoroutine(ReviewListOpen(-854f));
            firstFlag = false;
        }

        if (backFlag)
        {
            // After the user page popup the panel is placed at its open position at once, with no
            // tween.
            storyReviewPanel.transform.localPosition = Vector3.zero;
            backFlag = false;
        }

        // みんなのレビュー画面を表示する
        SetLayout();

        // Waits before the table is laid out again and the scroll view is reset to the top. The
        // scroll panel's alpha was set to 0 by DestroyList and is restored only here.
        yield return new WaitForSeconds(0.1f);
        reviewTable.Reposition();
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        scrollPanel.GetComponent<UIPanel>().alpha = 1;

        // Releases the lock taken by OnTapNewTab, OnTapLikeTab and OnTapPager; it is released only
        // when StartTask reaches this line.
        isRoll = false;
    }

    /// <summary>
    /// みんなのレビュー画面を表示する
    /// </summary>
    private void SetLayout()
    {
        // 作品情報の取得
        MGstoryDto storyDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        // Missing story master data hides the panel and shows a small error popup whose OK button
        // closes that popup.
        if (storyDto == null)
        {
            storyReviewPanel.SetActive(false);
                    
            // エラーメッセージ
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.OK, delegate
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileFailed, null, 20, format);
        }
        else
        {
            // ヘッダー表示
            header.Find("StoryLabel").GetComponent<UILabel>().text = storyDto.Name;
            // The header image loads asynchronously, and its texture is replaced when the download
            // callback fires.
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);
            header.Find("TitleLabel").GetComponent<UILabel>().text = titleDto.Name;
            StartCoroutine(CommonWebRequest.Texture(storyDto.ImgUrl, delegate(Texture2D texture)
            { 
                header.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            }));
        }

        // 現在のタブでページ設定
        SetChangeTab(NOW_TAB);

        // レビュー状態で、ボタンの色と説明文の文章を変化
        int reportStatus   = 0;
        // Both values stay 0 when there is no OwnReviewDic, and storyClearFlag 0 greys the
        // buttons, so without that dictionary the write button never gets a handler.
        int storyClearFlag = 0;
        IDictionary<string, object> reviewDic = StoryReviewListDao.OwnReviewDic;
        if (reviewDic != null)
        {
            reportStatus   = Convert.ToInt32(reviewDic["report_status"]);
            storyClearFlag = Convert.ToInt32(reviewDic["story_clear_flag"]);
        }

        EventDelegate onTapReview = new EventDelegate(this, "OnTapReview");
        // parameters[0] is OnTapReview's gstoryId argument; EventDelegate passes it when the click
        // fires.
        onTapReview.parameters[0].value = this.gstoryId;

        UIEventTrigger reportEventTrigger = header.transform.Find("ReviewButton").GetComponent<UIEventTrigger>();
        // Both triggers are cleared on every layout so reloads do not stack duplicate OnTapReview
        // handlers. The grey branch leaves them empty, which is what makes those buttons do
        // nothing.
        reportEventTrigger.onClick.Clear();
        Transform editButton = reviewEdit.transform.Find("ReviewButton");
        editButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewWrite;
        UIEventTrigger editEventTrigger = editButton.GetComponent<UIEventTrigger>();
        editEventTrigger.onClick.Clear();

        // レビューを書くボタンをグレーに変更
        if (reportStatus == 2 || storyClearFlag == 0)
        {
            // Report status 2 (the same value that hides a row behind the judge notice in
            // CreateReview) or an uncleared story leaves both buttons grey with no handler.
            // Otherwise both turn pink and get the handler.
            header.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorGray;
            reviewEdit.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorGray;
        }
        else
        {
            reportEventTrigger.onClick.Add(onTapReview);
            editEventTrigger.onClick.Add(onTapReview);
            header.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorPink;
            reviewEdit.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorPink;
        }

        // ヘルプ表示
        header.transform.Find("Note").GetComponent<UILabel>().text = Message.StoryReviewLisNoteTop;
        reviewEdit.transform.Find("Note").GetComponent<UILabel>().text = Message.StoryReviewListNoteBottom;

        // レビュー一覧の表示
        IList<StoryReviewListDto> reviewList = new List<StoryReviewListDto>();
        reviewList = StoryReviewListDao.ReviewList;
        // On an empty page the notice is shown, the pager is hidden and the method returns before
        // any row is made; StartTask still repositions the table afterwards.
        if (reviewList.Count <= 0)
        {
            // レビュー無し
            noDataLabel.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewListNoReview;
            noDataLabel.gameObject.SetActive(true);
            pager.gameObject.SetActive(false);
            return;
        }
        else
        {
            noDataLabel.gameObject.SetActive(false);
                    
            // レビュー数分表示
            int index = 0;
            // index becomes the row's zero-padded name in CreateReview.
            foreach(StoryReviewListDto dto in reviewList)
            {
                CreateReview(index, dto);
                index++;
            }

            // ページング設定
            pager.gameObject.SetActive(true);
            // MaxPage comes from the same response as ReviewList. The page label is formatted with
            // the current page first and the maximum second.
            CreatePager(StoryReviewListDao.MaxPage);
            pager.Find("NowPage").GetComponent<UILabel>().text = string.Format(Message.NowPage, nowPage.ToString(), StoryReviewListDao.MaxPage.ToString());
        }

        // グリッド初期化
        reviewTable.Reposition();

    }

    /// <summary>
    /// ボタンイベント：レビューを書く
    /// </summary>
    /// <param name="gstoryId">作品ID</param>
    void OnTapReview(int gstoryId)
    {
        // The list is hidden while the edit popup is open. On close it is shown again and
        // reloaded, so the button state and any new review come from a fresh request.
        storyReviewPanel.SetActive(false);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>(RESOURCE_REVIEW_EDIT), delegate
        {
            storyReviewPanel.SetActive(true);
            Restart();
        }).GetComponent<StoryReviewEditPopup>().ShowPopup(gstoryId);
    }

    #endregion

    #region レビュー

    /// <summary>
    /// レビュー作成
    /// </summary>
    /// <param name="index">Table配下でのindex</param>
    /// <param name="dto">レビューの情報</param>
    void CreateReview(int index, StoryReviewListDto dto)
    {
        if (dto == null)
        {
            return;
        }

        // Clone of the template parented directly under the table. "D3" pads the index to three
        // digits, so 7 becomes "007" and name order matches numeric order up to 999.
        GameObject obj = Instantiate(reviewBase, reviewTable.transform) as GameObject;
        obj.name = index.ToString("D3");

        Transform info  = obj.transform.Find("Info");
        Transform review = obj.transform.Find("Review");
        Transform buttons = obj.transform.Find("Buttons");
        Transform attention = obj.transform.Find("Attention");
        GameObject comment = review.Find("ReviewComment").gameObject;
        // 評価の高い投稿に当たっているならばピックアップのタグを表示
        GameObject pickUpTag = review.transform.Find("PickUpBatch").gameObject;

        // Attention and the pick-up tag start off on each clone and are turned on only by the
        // checks below.
        attention.gameObject.SetActive(false);
        pickUpTag.SetActive(false);

        // Info：名前、いいね、日付
        info.Find("Name").GetComponent<UILabel>().text = dto.Nickname;
        // Shows the localized "like" word followed by the count, e.g. a count of 12 gives that
        // word plus " 12".
        info.Find("LikeCount").GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", Convert.ToString(dto.LikeCount));
        info.Find("Date").GetComponent<UILabel>().text = dto.EditDate;
        //名前の横に配置しているいいねアイコンの隙間を埋めるために桁数に合わせて移動をさせます
        int num = 1;
        // num is the integer part of log10 of the count, with 1 used for zero or negative counts.
        // Examples: 0 likes gives 1 (8 units left), 5 gives 0 (no shift), 25 gives 1 (8 units) and
        // 250 gives 2 (16 units).
        if (dto.LikeCount > 0)
        {
            num = (int)Mathf.Log10(dto.LikeCount);
        }
        // The offset starts from the fresh clone's template position, so it does not build up
        // across reloads. OnTapLike changes the count without running this shift again.
        info.Find("LikeIcon").transform.localPosition = new Vector3(info.Find("LikeIcon").transform.localPosition.x - (8 * num),
                                                                    info.Find("LikeIcon").transform.localPosition.y,
                                                                    info.Find("LikeIcon").transform.localPosition.z);
        // Info：アイコン
        string profileImgUrl = "";
        // An empty URL (no DAO, or no image for ImageId) shows NoImage. Otherwise NoImage is
        // hidden at once and Icon appears when the texture arrives.
        if (MasterDao.MProfileImageDao != null)
        {
            profileImgUrl = MasterDao.MProfileImageDao.GetProfileImage(dto.ImageId);
        }
        if (profileImgUrl != "")
        {
            StartCoroutine(CommonWebRequest.Texture(profileImgUrl, delegate(Texture2D texture)
            {
                info.Find("Icon").gameObject.SetActive(true);
                info.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
            }));
            info.Find("NoImage").gameObject.SetActive(false);
        }
        else
        {
            info.Find("NoImage").gameObject.SetActive(true);
        }

        // Info：評価パネル、レビュータイトル
        SetReviewPanel(info, dto.RatingNumber);
        info.Find("ReviewTitle").GetComponent<UILabel>().text = dto.ReviewTitle;
            
        // Review：感想文
        comment.GetComponent<UILabel>().text = dto.Comment;
        // The height is read right after the full text is assigned and before the line cap is set.
        // A value above DEFAULT_COMMENT_SIZE makes the Next button visible so the reader can
        // expand the text.
        float height = comment.GetComponent<UIWidget>().localSize.y;
        comment.GetComponent<UILabel>().maxLineCount = DEFAULT_COMMENT_LINE;

        // Button：次へ
        if (height > DEFAULT_COMMENT_SIZE)
        {
            buttons.Find("Next").GetComponent<UILabel>().text = Message.StoryReviewReadNext;
            buttons.Find("Next").gameObject.SetActive(true);
        }
        // 表示切替
        if (dto.SpoilFlag == FLAG_ON || dto.ReportStatus == 2)
        {
            // Report status 2 takes precedence over the spoiler flag: judged rows show the Judge
            // notice and others the Spoil notice. In both cases the title, body and buttons stay
            // hidden until OnTapSpoil.
            attention.gameObject.SetActive(true);

            if (dto.ReportStatus == 2)
            {
                GameObject judge = attention.Find("Judge").gameObject;
                judge.SetActive(true);
                judge.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewJudgeMessage;
            }
            else
            {
                GameObject spoil = attention.Find("Spoil").gameObject;
                spoil.SetActive(true);
                spoil.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewSpoilMessage;
            }

            info.Find("ReviewTitle").gameObject.SetActive(false);
            review.gameObject.SetActive(false);
            buttons.gameObject.SetActive(false);
        }

        // Button：いいね
        GameObject like = buttons.Find("Like").gameObject;
        like.transform.Find("Label").GetComponent<UILabel>().text = Message.Like;
        // Colours the like button from the flag the server sent for this review.
        ChangeLike(like, dto.LikeFlag);

        // Button：通報
        GameObject report = buttons.Find("Report").gameObject;
        report.GetComponent<UILabel>().text = Message.StoryReviewReport;
        // The collider is enabled on the clone and disabled again if the review was already
        // reported, so this list offers no second report for it.
        report.GetComponent<BoxCollider>().enabled = true;
        if(dto.ReportFlag == FLAG_ON)
        {
            report.GetComponent<UILabel>().text = Message.StoryReviewReported;
            report.GetComponent<BoxCollider>().enabled = false;
        }

        // ピックアップの枠を表示
        if (dto.PickUpFlag == FLAG_ON)
        {
            pickUpTag.SetActive(true);
        }

        // ボタンイベント設定
        SetButtonEvent(obj, dto);
        
        // 表示開始
        obj.GetComponent<UITable>().Reposition();
        // The row's own table is laid out before it is activated; the outer reviewTable is
        // repositioned later in SetLayout and StartTask.
        obj.SetActive(true);
    }

    /// <summary>
    /// ボタンイベントの設定
    /// </summary>
    /// <param name="dto">対象レビューの情報</param>
    private void SetButtonEvent(GameObject obj, StoryReviewListDto dto)
    {
        // アイコンのみ、プロフィールへ遷移可能
        if (dto.ProfilePrivateFlag == 0)
        {
            // Profile handlers are attached only when ProfilePrivateFlag is 0; otherwise icon and
            // name get no click handler. The popup receives the review id, not a separate user id.
            EventDelegate profileEvent = new EventDelegate(this, "OnTapProfile");
            profileEvent.parameters[0].value = dto.ReviewId;
            UIButton icon = obj.transform.Find("Info/Icon").GetComponent<UIButton>();
            UIButton name = obj.transform.Find("Info/Name").GetComponent<UIButton>();
            icon.onClick.Add(profileEvent);
            name.onClick.Add(profileEvent);
        }

        // 「次へ」を押した場合の遷移
        UIButton next = obj.transform.Find("Buttons/Next").GetComponent<UIButton>();
        EventDelegate onTapNext = new EventDelegate(this, "OnTapNext");
        // Each handler captures this row's GameObject or dto now. The like and spoil handlers
        // share the same dto instance, so changes made by OnTapLike carry over to later taps on
        // that row.
        onTapNext.parameters[0].value = obj;
        next.onClick.Add(onTapNext);

        // 「通報」を押した場合の遷移
        UIButton report = obj.transform.Find("Buttons/Report").GetComponent<UIButton>();
        EventDelegate onTapReport = new EventDelegate(this, "OnTapReport");
        // Arguments go in OnTapReport's parameter order: review id, nickname, comment text.
        onTapReport.parameters[0].value = dto.ReviewId;
        onTapReport.parameters[1].value = dto.Nickname;
        onTapReport.parameters[2].value = dto.Comment;
        report.onClick.Add(onTapReport);

        // 「いいね」を押した場合の遷移
        UIEventTrigger like = obj.transform.Find("Buttons/Like").GetComponent<UIEventTrigger>();
        EventDelegate onTapLike = new EventDelegate(this, "OnTapLike");
        onTapLike.parameters[0].value = obj;
        onTapLike.parameters[1].value = dto;
        like.onClick.Add(onTapLike);

        // 「表示」を押した場合の遷移
        UIButton spoil = obj.transform.Find("Attention/Spoil").GetComponent<UIButton>();
        EventDelegate onTapSpoil = new EventDelegate(this, "OnTapSpoil");
        onTapSpoil.parameters[0].value = obj;
        onTapSpoil.parameters[1].value = dto;
        spoil.onClick.Add(onTapSpoil);
    }

    #region ボタン

    // 「アイコン、名前」：ユーザーページ表示用のポップアップ表示
    void OnTapProfile(int reviewId)
    {
        // Rows are destroyed before the popup opens; the close callback rebuilds them through
        // Restart.
        DestroyList();
        storyReviewPanel.SetActive(false);

        // num holds the stack size when the popup opens. On close, gstoryId is set back to entry
        // num-1, the story on top at that moment, which undoes any change made to gstoryId while
        // the popup was open.
        int num = gstoryIdList.Count;
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>(RESOURCE_USERPAGE), delegate
        {
            storyReviewPanel.SetActive(true);

            if (gstoryId != gstoryIdList[num-1]) 
            {
                gstoryId = gstoryIdList[num -1];
            } 
            // Makes the reload place the panel at its open position instead of sliding it in.
            backFlag = true;
            Restart();
        }).GetComponent<StoryReviewUserPagePopup>().ShowPopup(reviewId);
    }

    // 「次へ」：感想文を全体表示に切替
    void OnTapNext(GameObject obj)
    {
        // maxLineCount 0 removes the line cap and shows the whole comment. The row's table is
        // repositioned first and then the outer table, so the rows below move down.
        obj.transform.Find("Review/ReviewComment").GetComponent<UILabel>().maxLineCount = 0;
        obj.transform.Find("Buttons/Next").gameObject.SetActive(false);
        obj.GetComponent<UITable>().Reposition();
        reviewTable.Reposition();
    }

    // 「通報」：ポップアップ表示
    void OnTapReport(int reviewId, string name, string comment)
    {
        // Works like OnTapReview: the list is reloaded on close so a new report shows as the
        // Reported label with its collider disabled.
        storyReviewPanel.SetActive(false);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>(RESOURCE_REPORT), delegate
        {
            storyReviewPanel.SetActive(true);
            Restart();
        }).GetComponent<StoryReviewReportPopup>().ShowPopup(reviewId, name, comment);
    }

    // 「いいね」：API更新、数表示更新、ボタン色変更
    void OnTapLike(GameObject obj, StoryReviewListDto dto)
    {
        // API更新
        StartCoroutine(SetLikeTask(dto.ReviewId, delegate
        {
            // 数表示変更
            if (dto.LikeFlag == FLAG_ON)
            {
                // Runs only after a non-empty API response. The flag and count are toggled locally
                // from the dto's current state, not read from the response: LikeFlag 1 with count
                // 5 becomes 0 with 4.
                dto.LikeFlag = FLAG_OFF;
                dto.LikeCount--;
            }
            else
            {
                dto.LikeFlag = FLAG_ON;
                dto.LikeCount++;
            }

            GameObject like = obj.transform.Find("Buttons/Like").gameObject;
            // Only the count label and button colours change here; the like icon's position set in
            // CreateReview stays as it was.
            obj.transform.Find("Info/LikeCount").GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", Convert.ToString(dto.LikeCount));
            // ボタン色変更
            ChangeLike(like, dto.LikeFlag);
        }));
    }

    /// <summary>
    /// API：いいねAPI発行処理
    /// </summary>
    /// <param name="reviewId">対象レビューID</param>
    /// <returns></returns>
    IEnumerator SetLikeTask(int reviewId, Action callback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        // The like API gets only the review id, so the server decides whether this call adds or
        // removes the like.
        requestData.Add("u_story_review_id", reviewId);

        // API発行
        string responseData = "";
        // The Api enumerator is advanced by hand, one MoveNext per frame, so each value it yields
        // is dropped instead of being awaited by Unity. responseData stays empty unless the
        // success callback runs.
        IEnumerator process = CommonWebRequest.Api("/api/review_like_api.php", requestData, delegate (string response)
        {
            responseData = response;
        }, false, delegate
        {
            storyReviewPanel.GetComponent<UIPanel>().alpha = 0;
        });

        while (process.MoveNext())
        {
            yield return null;
        }

        // The error hook hid the panel; it shows again whether or not the request succeeded.
        storyReviewPanel.GetComponent<UIPanel>().alpha = 1;
        // An empty or missing response skips the callback, so the like state on screen stays as it
        // was.
        if(string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        // API成功し次の処理
        callback();
    }


    /// <summary>
    /// 「いいね」の色変更
    /// </summary>
    /// <param name="like">いいねのボタンのGameObject</param>
    /// <param name="flag">いいね状態</param>
    private void ChangeLike(GameObject like, int flag)
    {
        UILabel label = like.transform.Find("Label").GetComponent<UILabel>();
        UISprite icon = like.transform.Find("Icon").GetComponent<UISprite>();

        // FLAG_ON gives pink on the button, label and icon; any other value gives grey.
        if (flag == FLAG_ON)
        {
            like.GetComponent<UISprite>().color = colorPink;
            label.color = colorPink;
            icon.color  = colorPink;
        }
        else
        {
            like.GetComponent<UISprite>().color = colorGray;
            label.color = colorGray;
            icon.color  = colorGray;
        }
    }

    // 「表示」：表示に状態に変更
    void OnTapSpoil(GameObject obj, StoryReviewListDto dto)
    {
        // Undoes the hiding done in CreateReview for spoiler or judged rows, then lays out the row
        // and the outer table in that order.
        obj.transform.Find("Attention").gameObject.SetActive(false);
            
        obj.transform.Find("Info/ReviewTitle").gameObject.SetActive(true);
        obj.transform.Find("Review").gameObject.SetActive(true);
        obj.transform.Find("Buttons").gameObject.SetActive(true);
        obj.GetComponent<UITable>().Reposition();
        reviewTable.Reposition();
    }

    #endregion

    #endregion

    #region 評価順タブ

    // タブ切替
    private void SetChangeTabEvent()
    {
        // 新着順タブ
        UIButton newButton = newTab.GetComponent<UIButton>();
        // Handlers are bound once from Awake; SetChangeTab turns off the active tab's collider, so
        // only the other tab responds.
        EventDelegate onTapNewTab = new EventDelegate(this, "OnTapNewTab");
        newButton.onClick.Add(onTapNewTab);

        // 評価順タブ
        UIButton likeButton = likeTab.GetComponent<UIButton>();
        EventDelegate onTapLikeTab = new EventDelegate(this, "OnTapLikeTab");
        likeButton.onClick.Add(onTapLikeTab);
    }

    /// <summary>
    /// 新着順タブを押したときの遷移
    /// </summary>
    public void OnTapNewTab()
    {
        // A tap during a reload is ignored; the flag is released at the end of StartTask.
        if(isRoll)
        {
            return;
        }
        isRoll = true;

        // Switching tab always goes back to page 1.
        NOW_TAB = (int)MAIN_TAB.NEW;
        nowPage = PAGE_DEFAULT;

        Restart();
    }
    /// <summary>
    /// 評価順タブを押したときの遷移
    /// </summary>
    public void OnTapLikeTab()
    {
        if(isRoll)
        {
            return;
        }
        isRoll = true;

        NOW_TAB = (int)MAIN_TAB.LIKE;
        nowPage = PAGE_DEFAULT;

        Restart();
    }

    /// <summary>
    /// 新着順タブと評価順タブの切り替え
    /// </summary>
    /// <param name="changeTab">0:新着順、1:評価順</param>
    void SetChangeTab(int changeTab)
    {
        UISprite leftColor  = newTab.Find("TabColor").GetComponent<UISprite>();
        UISprite rightColor = likeTab.Find("TabColor").GetComponent<UISprite>();
        UILabel leftLabel  = newTab.Find("Label").GetComponent<UILabel>();
        UILabel rightLabel = likeTab.Find("Label").GetComponent<UILabel>();

        leftLabel.text  = Message.NewArrival;
        rightLabel.text = Message.LikeOrder;

        // 新着順
        if (changeTab == (int)MAIN_TAB.NEW)
        {
            // The selected tab gets white text on pink and the other tab pink text on white. A
            // value other than 0 or 1 changes only the label texts.
            leftLabel.color = colorWhite;
            leftLabel.effectColor = colorWhite;
            leftColor.color = colorPink;
            rightLabel.color = colorPink;
            rightLabel.effectColor = colorPink;
            rightColor.color = colorWhite;
            newTab.GetComponent<BoxCollider>().enabled  = false;
            likeTab.GetComponent<BoxCollider>().enabled = true;
        }
        // 評価順
        else if (changeTab == (int)MAIN_TAB.LIKE)
        {
            rightLabel.color = colorWhite;
            rightLabel.effectColor = colorWhite;
            rightColor.color = colorPink;
            leftLabel.color = colorPink;
            leftLabel.effectColor = colorPink;
            leftColor.color = colorWhite;
            likeTab.GetComponent<BoxCollider>().enabled = false;
            newTab.GetComponent<BoxCollider>().enabled  = true;
        }
    }

    #endregion

    #region ページング

    /// <summary>
    /// ページングの作成
    /// </summary>
    /// <param name="maxPage">最大ページ数</param>
    private void CreatePager(int maxPage)
    {
        // 表示削減数
        int startPageNumber = 1;
        // Blocks of PAGER_COUNT pages share one button row. Pages 1–5 keep the default start of 1,
        // since the check fails for them.
        if (nowPage > PAGER_COUNT)
        {
            // Integer division finds the block: nowPage 7 gives 5 * (6 / 5) + 1 = 6, and nowPage
            // 10 also gives 6.
            startPageNumber = (PAGER_COUNT * ((nowPage - 1 ) / PAGER_COUNT))  + 1;
        }

        // 前へ送れなくなるページ番号
        int goBackMax   = 0;
        // goBackMax is the first page of the last block. maxPage 12 gives 12 - (2 - 1) = 11;
        // maxPage 10 gives 10 - 4 = 6.
        if (maxPage % PAGER_COUNT == 0)
        {
            goBackMax = maxPage - (PAGER_COUNT - 1);
        }
        else
        {
            goBackMax = maxPage - ((maxPage % PAGER_COUNT) - 1);
        }

        // ページング表示数以下なら前後へ行けなくする
        if (maxPage <= PAGER_COUNT)
        {
            // All pages fit in one block, so all four arrow buttons are disabled.
            SetGoBackPage(false, false);
        }
        // 現在のページ番号がページング最大数より小さい場合は、前ページへの遷移を不可にする
        else if (nowPage <= PAGER_COUNT)
        {
            // In the first block only the forward arrows work.
            SetGoBackPage(false, true);
        }
        // 現在のページ番号が前ページへ遷移不可の番号より大きい場合は、次ページへの遷移を不可にする
        else if (goBackMax <= nowPage)
        {
            // In the last block only the back arrows work, e.g. maxPage 12 with nowPage 11.
            SetGoBackPage(true, false);
        }
        // 前後の遷移を可能に設定
        else
        {
            // In a middle block, such as nowPage 7 of 12, both directions work.
            SetGoBackPage(true, true);
        }

        // ページャー作成
        int pageNumber = startPageNumber;
        // Grid children get numbers in child order, starting at startPageNumber. Once a number
        // passes maxPage, pageNumber stops increasing, so every remaining child is hidden.
        foreach (Transform page in pageGrid)
        {
            // At most PAGER_COUNT numbered buttons are filled.
            if (pageNumber > startPageNumber + PAGER_COUNT - 1)
            {
                break;
            }

            // 最大ページを超えている場合は非表示にする
            if (pageNumber > maxPage)
            {
                page.gameObject.SetActive(false);
                continue;
            }

            // The current page's button is bound too; OnTapPager ignores a tap on it.
            page.Find("Label").GetComponent<UILabel>().text = pageNumber.ToString();

            SetPagerEvent(page, pageNumber);
            page.gameObject.SetActive(true);
            pageNumber++;
        }

        // 最初へ、前へ、次へ、最後へのイベント設定
        SetPagerEvent(pageStart, 1);
        // Prev goes to the last page of the previous block and Next to the first page of the next
        // block. With startPageNumber 6, Prev goes to 5 and Next to 11; Start goes to 1 and End to
        // maxPage. Whether they respond is set by the colliders in SetGoBackPage.
        SetPagerEvent(pagePrev, startPageNumber - 1);
        SetPagerEvent(pageNext, startPageNumber + PAGER_COUNT);
        SetPagerEvent(pageEnd, maxPage);

        // グリッド・テーブル初期化
        pageGrid.GetComponent<UIGrid>().Reposition();
        pageTable.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// ページング色設定
    /// </summary>
    /// <param name="backFlag">前へ戻るボタンができる場合にtrue</param>
    /// <param name="goFlag">次へ進むボタンができる場合にtrue</param>
    private void SetGoBackPage(bool backFlag, bool goFlag)
    {
        // The parameter backFlag here hides the field of the same name; the field is not changed.
        Color backColor = colorLightGray;
        Color goColor   = colorLightGray;
        if (backFlag)
        {
            backColor = colorPink;
        }
        if (goFlag)
        {
            goColor = colorPink;
        }

        pageStart.GetComponent<UISprite>().color = backColor;
        pagePrev.GetComponent<UISprite>().color  = backColor;
        pageNext.GetComponent<UISprite>().color  = goColor;
        pageEnd.GetComponent<UISprite>().color   = goColor;

        // A disabled collider makes the arrow ignore taps, matching its light grey colour.
        pageStart.GetComponent<BoxCollider>().enabled = backFlag;
        pagePrev.GetComponent<BoxCollider>().enabled  = backFlag;
        pageNext.GetComponent<BoxCollider>().enabled  = goFlag;
        pageEnd.GetComponent<BoxCollider>().enabled   = goFlag;
    }

    /// <summary>
    /// ページングイベント設定
    /// </summary>
    /// <param name="obj">ページング用のGameObject</param>
    /// <param name="index">移動先のページ数</param>
    private void SetPagerEvent(Transform obj, int index)
    {
        UIEventTrigger eventTrigger = obj.GetComponent<UIEventTrigger>();
        // CreatePager runs on every reload, so clearing first keeps each button at exactly one
        // OnTapPager handler.
        eventTrigger.onClick.Clear();
        EventDelegate onTapPager = new EventDelegate(this, "OnTapPager");
        onTapPager.parameters[0].value = index;
        eventTrigger.onClick.Add(onTapPager);
    }

    /// <summary>
    /// ボタンイベント：ページ送り
    /// </summary>
    void OnTapPager(int index)
    {
        if(isRoll)
        {
            return;
        }

        // 現在のページと同じボタンを押していた場合、なにも起こさない
        if(index == nowPage)
        {
            // This check returns before isRoll is set. Setting the flag first would leave the lock
            // on with no StartTask to clear it.
            return;
        }

        isRoll = true;

        // nowPage must be set before Restart because StartTask reads it into the request.
        nowPage = index;
        Restart();
    }

    #endregion

    #region 表示調整用

    /// <summary>
    /// レビュー評価用のパネル表示
    /// </summary>
    /// <param name="info">レビュー画像用のTransform</param>
    /// <param name="score">現在のレビュー数値</param>
    private void SetReviewPanel (Transform info, float score)
    {
        // Each of the five stars is filled fully or not at all, based on its own Star value.
        Transform reviewPanel = info.Find("ReviewPanel");
        SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), score, (int)Star.R1);
        SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), score, (int)Star.R2);
        SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), score, (int)Star.R3);
        SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), score, (int)Star.R4);
        SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), score, (int)Star.R5);
    }

    /// <summary>
    /// UISpriteのFillAmountの調整
    /// </summary>
    /// <param name="sprite">口コミ評価の☆がついたSprite</param>
    /// <param name="score">現在の得ている口コミの点数</param>
    /// <param name="review">現在の☆番号</param>
    private void SetFillAmount(UISprite sprite, float score, int review)
    {
        float fillAmount = 0.0f;
        // The comparison is strict: a star is filled only when the score is above its value, and a
        // score equal to that value leaves the star empty. There is no partial fill.
        fillAmount = score > (float)review ? 1.0f: 0.0f;

        sprite.fillAmount = fillAmount;
    }

    #endregion

    #region Panel操作

    /// <summary>
    /// レビューリストOPEN処理
    /// </summary>
    private IEnumerator ReviewListOpen(float positionY = -854f)
    {
        // The root is activated before the tween so the slide is visible.
        this.storyReviewPanel.SetActive(true);
        // A new TweenPosition is added on each call, moving from positionY to zero in 0.3 s. The
        // 0.35 s wait outlasts it before the component is destroyed, so later opens and closes
        // start with no leftover tween.
        TweenPosition reviewTween = storyReviewPanel.AddComponent<TweenPosition>();
        reviewTween.from = new Vector3(0f, positionY);
        reviewTween.to = Vector3.zero;
        reviewTween.duration = 0.3f;
        yield return new WaitForSeconds(0.35f);
        GameObject.DestroyObject(reviewTween);
    }


    /// <summary>
    /// レビューリストCLOSE処理
    /// </summary>
    private IEnumerator ReviewListClose(float positionY = 0f)
    {
        // Slides from the current y down to -854. Only then are the rows cleared, nowPage reset to
        // 1, the story id popped and the root deactivated. NOW_TAB is not reset, so the next open
        // keeps the last sort.
        TweenPosition campaignTween = storyReviewPanel.AddComponent<TweenPosition>();
        campaignTween.from = new Vector3(0f, positionY);
        campaignTween.to = new Vector3(0f, -854f);
        campaignTween.duration = 0.3f;
        yield return new WaitForSeconds(0.35f);
        GameObject.DestroyObject(campaignTween);

//実装箇所が狭く出ることがあるのでSetActive()の前にDestroyListを入れました
        DestroyList();
        nowPage = PAGE_DEFAULT;
        int num = gstoryIdList.Count;
        // The count check avoids RemoveAt(-1) when the stack is already empty.
        if (num > 0) gstoryIdList.RemoveAt(num-1); 
        storyReviewPanel.SetActive(false);
    }

    #endregion

    #region スクロール処理

    /// <summary>
    /// 再表示処理
    /// </summary>
    private void Restart()
    {
        // Restart never sets firstFlag, so reloads skip the slide-in. DisableSpring stops any
        // scroll spring motion so the offsets reset in DestroyList hold.
        DestroyList();
        scrollPanel.GetComponent<UIScrollView>().DisableSpring();
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// DestroyOBJ
    /// ※Table配下であれば、reviewEdit、pager、noDataLabel以外はすべてDestroy
    /// </summary>
    private void DestroyList()
    {
        // Scroll content stays hidden until StartTask restores the alpha; its position and clip
        // offset are moved back to the top.
        scrollPanel.GetComponent<UIPanel>().alpha = 0;
        scrollPanel.localPosition = new Vector3(scrollPanel.localPosition.x, 0, scrollPanel.localPosition.z);
        scrollPanel.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        foreach(Transform child in reviewTable.GetChildList())
        {
            // The three fixed children are kept; everything else under the table is a generated
            // review row.
            if(child.gameObject == reviewEdit.gameObject
            || child.gameObject == pager.gameObject
            || child.gameObject == noDataLabel.gameObject)
            {
                continue;
            }

            // Destroy takes effect only at the end of the frame. Detaching first means the old
            // rows no longer count as table children for a Reposition in the same frame.
            child.transform.parent = null;
            Destroy(child.gameObject);
        }
    }


    #endregion

    #region 全体レビュー画面のパネルを上にドラッグする

    public void OnPressHeader()
    {
        // Only starts tracking; the start position comes from the touch's Began phase in
        // dragClosePanel.
        isDrag = true;
    }

    void dragClosePanel()
    {
        // Only touch input moves the panel. With no touches nothing happens and isDrag stays true.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _tapStartPosition = Input.GetTouch(0).position;
            }

            // The start point is touch 0's position and the current point is Input.mousePosition;
            // the difference is scaled to UI units by mScreenRate.
            _tapNowPosition = Input.mousePosition;
            float diff = (_tapNowPosition.y - _tapStartPosition.y) * mScreenRate;
            // Only downward movement moves the panel; upward drags leave it in place. With a rate
            // of 0.5 and the finger 150 px lower, diff is -75 and the panel sits at y -75.
            if (diff < 0)
            {
                this.storyReviewPanel.transform.localPosition = new Vector3(0f, diff, 0f);
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // A release at y -100 or higher tweens back open from the current position, and a
                // lower one closes from there: -75 reopens and -150 closes.
                if (this.storyReviewPanel.transform.localPosition.y >= -100f)
                {
                    StartCoroutine(ReviewListOpen(this.storyReviewPanel.transform.localPosition.y));
                }
                else
                {
                    StartCoroutine(ReviewListClose(this.storyReviewPanel.transform.localPosition.y));
                }

                // Clears the start point and stops per-frame tracking until the header is pressed
                // again.
                _tapStartPosition = Vector2.zero;
                isDrag = false;
            }
        }
    }

    #endregion
}
