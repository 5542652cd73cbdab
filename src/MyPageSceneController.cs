/*
 * Drives the my-page menu screen. Awake looks up the panel's buttons and badges into static
 * fields, fills every label with localized text, shows the support ID and syncs the shop sale
 * badge. Start runs StartTask, which waits for MyPageDao to load, hides disabled features and
 * decides each "new" badge by comparing server dates with dates saved in VCPermanentData. It then
 * shows any pending story or ticket-expiry popups and may open the news page before loading the
 * bottom links and the ad banner. Button handlers open popups or scenes and save the last-seen
 * dates, so a badge stays cleared until a newer date arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class MyPageSceneController : MonoBehaviour
{
    /// <summary>
    /// Scene object that shows the ad banner; SetBanner either fills its texture or hides it and
    /// resizes the scroll panel's clipping.
    /// </summary>
    [SerializeField] private GameObject vlink_banner = null;
    /// <summary>
    /// Stays null until SetBanner builds it after the ad data loads, which is why OnTapBanner
    /// checks for null.
    /// </summary>
    private TALSARIXLinkBanner banner = null;

    public UITexture iconTexture;

    /// <summary>
    /// These references are static, so they point at the most recent instance's objects and can be
    /// reached without a controller reference; Awake reassigns all of them on every scene load.
    /// </summary>
    public static GameObject scrollPanel;
    public static GameObject mSideGridButton;
    public static GameObject mHeightGridButton;
    public static GameObject mSaleButtonShop;
    public static GameObject mNewButtonNews;
    public static GameObject mNewButtonEnquete;
    public static GameObject mNewButtonCampaign;
    public static GameObject mLinkButton;
    public static GameObject mNewButtonIcon;
    public static GameObject mNewButtonIconBallon;

    /// <summary>
    /// Last sale state applied to the shop badge; Update compares it with UserDao.SaleFlag so the
    /// badge is refreshed only when that flag changes.
    /// </summary>
    private bool mSaleFlag = false;

    private string mNickName;

    private string uLimitTime;

    /// <summary>
    /// Read only in the language popup's close callback; when true, the new language is sent to the
    /// server there.
    /// </summary>
    public static bool changeDefaultLang = false;

    /// <summary>
    /// Runs before Start, so every static field and label is ready before StartTask reads MyPageDao
    /// data and toggles badges.
    /// </summary>
    void Awake()
    {
        CommonSceneManager.AwakeScene(Message.MyPageSceneName, SelectedFooterButtonType.MYPAGE);
        StartCoroutine(EventLogDao.DoEventLogAPI (EventLogDao.ACTION_SCREEN_VIEW, "MyPageScene"));

        /////ここからオブジェクトの取得更新処理
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").gameObject;
        // The badge lookups below use relative paths under these grids, so renaming a child in the
        // scene hierarchy makes Find return null and the following .gameObject access throw.
        mSideGridButton = scrollPanel.transform.Find("BlockButton/SideGrid").gameObject;
        mHeightGridButton = scrollPanel.transform.Find("Button/HeightGrid").gameObject;
        mSaleButtonShop = scrollPanel.transform.Find("TopButton/ShopButton/Sale").gameObject;
        mNewButtonNews = mSideGridButton.transform.Find("NewsTopics/New").gameObject;
        mNewButtonEnquete = mSideGridButton.transform.Find("Enquete/New").gameObject;
        mNewButtonCampaign = mSideGridButton.transform.Find("Campaign/New").gameObject;
        mLinkButton = scrollPanel.transform.Find("Link").gameObject;
        mNewButtonIcon = mSideGridButton.transform.Find("Profile/New").gameObject;
        mNewButtonIconBallon = mSideGridButton.transform.Find("Profile/Ballon").gameObject;
        ////ここまでオブジェクトの取得更新処理

        //多言語メッセージ表示
        scrollPanel.transform.Find("TopButton/ShopButton/Label").GetComponent<UILabel>().text = Message.Shop;
        scrollPanel.transform.Find("TopButton/HistoryButton/Label").GetComponent<UILabel>().text = Message.History;
        mSideGridButton.transform.Find("Enquete/Label").GetComponent<UILabel>().text = Message.Enquete;
        mSideGridButton.transform.Find("Schedule/Label").GetComponent<UILabel>().text = Message.Schedule;
        mSideGridButton.transform.Find("NewsTopics/Label").GetComponent<UILabel>().text = Message.NewsTopics;
        mSideGridButton.transform.Find("Campaign/Label").GetComponent<UILabel>().text = Message.Campaign;
        mSideGridButton.transform.Find("Profile/Label").GetComponent<UILabel>().text = Message.Profile;
        mSideGridButton.transform.Find("NotificationSetting/Label").GetComponent<UILabel>().text = Message.Notificationsetting;
        mSideGridButton.transform.Find("Album/Label").GetComponent<UILabel>().text = Message.Album;
        mSideGridButton.transform.Find("Skin/Label").GetComponent<UILabel>().text = Message.Skin;
        mSideGridButton.transform.Find("Language/Label").GetComponent<UILabel>().text = Message.Language;
        scrollPanel.transform.Find("MiddleButton/Help/Label").GetComponent<UILabel>().text = Message.Help;
        scrollPanel.transform.Find("MiddleButton/CacheClear/Label").GetComponent<UILabel>().text = Message.CacheClear;
        mHeightGridButton.transform.Find("SupportId/Label").GetComponent<UILabel>().text = Message.SupportId;
        mHeightGridButton.transform.Find("SupportId/Button/Label").GetComponent<UILabel>().text = Message.SupportIdCopy;
        mHeightGridButton.transform.Find("HowToPlay/Label").GetComponent<UILabel>().text = Message.HowToPlay;
        mHeightGridButton.transform.Find("Policy/Label").GetComponent<UILabel>().text = Message.Policy;
        mHeightGridButton.transform.Find("PrivacyPolicy/Label").GetComponent<UILabel>().text = Message.PlivacyPolicy;
        mHeightGridButton.transform.Find("SpecialThanks/Label").GetComponent<UILabel>().text = Message.SpecialThanks;
        mNewButtonIconBallon.transform.Find("Label").GetComponent<UILabel>().text = Message.AnnounceNewIcon;
        // Shows the user's UID as the support ID; OnSupportIdCopyButton copies the same value.
        mHeightGridButton.transform.Find("SupportId/Id").GetComponent<UILabel>().text = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        SetSale();
        // The banner starts fully transparent so no empty frame is visible until SetBanner has a
        // texture to show.
        vlink_banner.GetComponent<UITexture>().color = Color.clear;
    }

    void Update()
    {
        // Polls every frame; SetSale updates mSaleFlag, so the log and refresh happen once per
        // change and not on every frame.
        if (mSaleFlag != UserDao.SaleFlag) {
            Debug.Log("UPDATE:SALE");
            SetSale();
        }
    }

    void Start()
    {
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// Waits for the ad request to finish before reading AdvDao's image and link URLs, then loads
    /// the banner image asynchronously.
    /// </summary>
    private IEnumerator SetBanner()
    {
        // 広告情報取得
        yield return StartCoroutine (StartAd());

        // 広告URLデータ作成
        var data = new Dictionary<string, object>() 
        {
            { "lead_img_path", AdvDao.IMG_URL},
            { "lead_url", AdvDao.LEAD_URL},
        };

        // テクスチャ取得後表示まで
        banner = new TALSARIXLinkBanner(data);
        StartCoroutine(banner.GetTexture((Texture2D texture) => 
        {
            // A texture arrived: make the banner opaque by switching from clear to white and show
            // the image.
            if (null != texture)
            {
                var uit = vlink_banner.GetComponent<UITexture>();
                uit.color = Color.white;
                uit.mainTexture = texture;
            }
            else
            {
                // No texture: hide the banner and change only the y and w components of the scroll
                // panel's clip range, to 20 and 714, keeping x and z as they are.
                vlink_banner.SetActive(false);
                UIPanel scpanel = scrollPanel.GetComponent<UIPanel>();
                scpanel.clipRange = new Vector4
                (
                    scpanel.clipRange.x,
                    20.0f,
                    scpanel.clipRange.z,
                    714.0f
                );
            }
        }
        ));
    }


    /// <summary>
    /// Order matters here: MyPageDao is reset and fully loaded before SetFunction and the badge
    /// checks read it, and the bottom links and banner are set up last.
    /// </summary>
    private IEnumerator StartTask()
    {
        MyPageDao.Reset();
        yield return StartCoroutine(MyPageDao.Using());
        SetFunction();

        // Fallback used when no badge date is saved; any campaign date that sorts after this
        // string replaces it.
        string lastDate = DateTime.MinValue.ToString();
        int campaignPopupFlag = 0;

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_BADGE_DATE"))
        {
            lastDate = VCPermanentData.GetData("FOOTER_INFO_BADGE_DATE");
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_NEWS_POPUP_FLAG"))
        {
            campaignPopupFlag = int.Parse(VCPermanentData.GetData("FOOTER_INFO_NEWS_POPUP_FLAG"));
        }

        // Saves the campaign date if it sorts after the saved one; otherwise, when the news popup
        // flag is 1, the notification time is saved instead.
        if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo(lastDate) == 1)
        {
            VCPermanentData.SetData("FOOTER_INFO_BADGE_DATE", HomeDao.CampaignLatestDate);
        }
        // キャンペーンのお知らせかでアイコン検知
        else if (campaignPopupFlag == 1)
        {
            VCPermanentData.SetData("FOOTER_INFO_BADGE_DATE", HomeDao.NotificationGetTime);
        }

        // Each badge below is decided only when a last-seen value is saved; without one, the
        // campaign badge has its own first-visit branch and the others keep the state they have in
        // the scene.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_NEWS"))
        {
            // The badge shows when the news date sorts after the last-seen date; "0" from the
            // server always hides it.
            if (MyPageDao.NewsTopicsDate.CompareTo(VCPermanentData.GetData("NEW_DISPLAY_NEWS")) == 1 && MyPageDao.NewsTopicsDate != "0")
            {
                mNewButtonNews.SetActive(true);
            }
            else
            {
                mNewButtonNews.SetActive(false);
            }
        }
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_ENQUETE"))
        {
            // Enquete uses plain inequality rather than ordering, so any date different from the
            // saved one, except "0", shows the badge.
            if (MyPageDao.EnquateDate != VCPermanentData.GetData("NEW_DISPLAY_ENQUETE") && MyPageDao.EnquateDate != "0")
            {
                mNewButtonEnquete.SetActive(true);
            }
            else
            {
                mNewButtonEnquete.SetActive(false);
            }
        }
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_CAMPAIGN"))
        {
            if (HomeDao.CampaignLatestDate != null)
            {
                if (HomeDao.CampaignLatestDate.CompareTo(VCPermanentData.GetData("NEW_DISPLAY_CAMPAIGN")) == 1 && HomeDao.CampaignLatestDate != DateTime.MinValue.ToString())
                {
                    mNewButtonCampaign.SetActive(true);
                }
                else
                {
                    mNewButtonCampaign.SetActive(false);
                }
            }
        } else
        {
            // First visit with no saved campaign date: show the badge when any date exists, then
            // save it right away so later visits compare against it.
            if (HomeDao.CampaignLatestDate != null)
            {
                if (HomeDao.CampaignLatestDate.CompareTo(DateTime.MinValue.ToString()) == 1)
                {
                    mNewButtonCampaign.SetActive(true);
                }
                else
                {
                    mNewButtonCampaign.SetActive(false);
                }
                VCPermanentData.SetData("NEW_DISPLAY_CAMPAIGN", HomeDao.CampaignLatestDate);
            }
        }
        // Both flags are checked in turn; if both are 1, the balloon wins because the second block
        // runs last, and if neither is 1, both objects keep their scene state.
        if (HomeDao.ProfileImageBadgeFlag == 1)
        {
            mNewButtonIcon.SetActive(true);
            mNewButtonIconBallon.SetActive(false);
        }
        if(HomeDao.ProfileImageBallonFlag == 1)
        {
            mNewButtonIcon.SetActive(false);
            mNewButtonIconBallon.SetActive(true);
        }

        // With no enquetes the button is greyed out and its collider is turned off so taps are
        // ignored; this also overrides any badge set above.
        if (MyPageDao.EnquateCount == 0)
        {
            var gameObj = mSideGridButton.transform.Find("Enquete").gameObject;
            gameObj.GetComponent<BoxCollider>().enabled = false;
            // For example "#EBEBEB" parses to about 0.92 on each RGB channel, a light grey.
            gameObj.transform.GetComponent<UISprite>().color = GetColor("#EBEBEB");
            gameObj.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9B");
            mNewButtonEnquete.SetActive(false);
        }

        // The flag is reset to 0 before the popup opens, so the story detail popup appears once
        // for each time the flag is set.
        if (SessionData.Get<int> (SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1) {
            SessionData.Set (SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
            var storyId = SessionData.Get<int> (SessionDataKey.GSTORY_ID);
            Debug.Log ("CLICK.STORYID:" + SessionData.Get<int> (SessionDataKey.GSTORY_ID));
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_END);
            var popup = CommonPopupManager.ShowPopup (Resources.Load ("Prefabs/Popup/StoryDetailPopup") as GameObject).GetComponent<StoryDetailPopup> ();
            popup.ShowStoryDetailPopup (storyId);
        }
        GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
        StartCoroutine(CommonSceneManager.StartScene()); 

        // Runs after the scene start coroutine is launched; it may stack up to two expiry popups,
        // each followed by a closing message.
        UnlimitedTicketFinishPopup();

        // Read again here because the earlier block only used the flag for the badge date;
        // OnNewsTopicsButton stores "0", so the news page opens automatically only once.
        int openNotificationFlag = 0;

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_NEWS_POPUP_FLAG"))
        {
            openNotificationFlag = int.Parse(VCPermanentData.GetData("FOOTER_INFO_NEWS_POPUP_FLAG"));
        }

        if (openNotificationFlag == 1)
        {
            OnNewsTopicsButton();
        }

        SetButtomBanner();
        StartCoroutine(SetBanner());
    }

    /// <summary>
    /// Public so it can be called outside Update; it always caches the flag before toggling the
    /// badge, which keeps Update's comparison in sync.
    /// </summary>
    public void SetSale()
    {
        mSaleFlag = UserDao.SaleFlag;
        if(mSaleFlag)
        {
            mSaleButtonShop.SetActive(true);
        } else
        {
            mSaleButtonShop.SetActive(false);
        }
    }

    private void UnlimitedTicketFinishPopup()
    {
        // A status of 2 triggers the expiry notice; {0:D2} pads the hour count, so 5 becomes
        // "05:00:00" and 24 becomes "24:00:00".
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2)
        {
            string time = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
            string msg = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, time, UserDao.UnlimitedTicketInfo.TicketName);

            MessagePopup.Format format = new MessagePopup.Format();
            // "More" jumps to the unlimited ticket tab of the shop; "Finish" closes the popup and
            // shows the general finish message.
            format.SetButton(Message.MoreRead, () =>
            {
                CommonPopupManager.ClosePopup();
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
                CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/Shop/ShopPopup") as GameObject);
            }, Message.Finish, () =>
            {
                CommonPopupManager.ClosePopup();
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(msg, null, 20, format);
        }

        // Beginner tickets reuse the same message text but offer only an OK button, which also
        // leads to the finish message.
        if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 2)
        {
            string time = string.Format("{0:D2}:00:00", UserDao.UsedBeginnerTicketData.LimitTimeInterval);
            string msg = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, time, UserDao.UsedBeginnerTicketData.TicketName);

            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(msg, null, 20, format);
        }
    }

    private void UnlimitedTicketFinishMessagePopup()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null, 20, format);
    }

    /// <summary>
    /// The shop and history buttons open the same popup; the tab saved in SessionData first decides
    /// which page it opens on.
    /// </summary>
    public void OnShopButton()
    {
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/Shop/ShopPopup") as GameObject);
    }

    public void OnHistoryButton()
    {
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HISTORY);
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/Shop/ShopPopup") as GameObject);
    }

    /// <summary>
    /// When reviews are enabled, the profile opens inside the review user page instead of the plain
    /// profile popup.
    /// </summary>
    public void OnProfileButton()
    {
        if (MasterDao.FunctionDao.isEnableReview())
        {
            var storyReviewUserPagePopup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/StoryReview/StoryReviewUserPagePopup") as GameObject).GetComponent<StoryReviewUserPagePopup>();
            storyReviewUserPagePopup.ShowPopupProfile();

        } else
        {
            CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/ProfilePopup") as GameObject);
        }
    }

    public void OnHowToPlayButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();
        popup.SetUrl("/webview/howtoplay.php");
    }

    /// <summary>
    /// Opening news marks it read on the server, clears the badge and stores the current news date
    /// and a popup flag of "0", so neither the badge nor the automatic open comes back until a
    /// newer date arrives.
    /// </summary>
    public void OnNewsTopicsButton()
    {
        StartCoroutine(HomeDao.OpenNotification(1));
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();
        popup.SetUrl("/webview/news_topics.php");
        mNewButtonNews.SetActive(false);
        VCPermanentData.SetData("NEW_DISPLAY_NEWS", MyPageDao.NewsTopicsDate);
        VCPermanentData.SetData("FOOTER_INFO_NEWS_POPUP_FLAG", "0");
    }

    /// <summary>
    /// Stores the enquete date that was seen, so StartTask's inequality check keeps the badge
    /// hidden until the date changes.
    /// </summary>
    public void OnEnqueteButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();
        popup.SetUrl("/webview/enquete.php");
        mNewButtonEnquete.SetActive(false);
        VCPermanentData.SetData("NEW_DISPLAY_ENQUETE", MyPageDao.EnquateDate);
    }
    
    public void OnScheduleButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();
        popup.SetUrl("/webview/schedule_list.php");
    }

    public void OnQuestionButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();
        popup.SetUrl("/webview/question_topics.php");
    }

    /// <summary>
    /// Asks before leaving the app; on Yes, the support inquiry page opens in the external browser
    /// with the user's UID as a query parameter.
    /// </summary>
    public void OnInquiryButton()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            Application.OpenURL(string.Format("https://support.example/ggl/view_inquire.php?d={0}",
                VCPermanentData.GetData(VCPermanentData.KEY.UID)));
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format);
    }

    /// <summary>
    /// The policy and privacy buttons share one popup prefab and differ only in the API path and
    /// title passed to it.
    /// </summary>
    public void OnPolicyButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/PolicyPopup") as GameObject).GetComponent<PolicyPopup>();
        popup.ShowPopup("/api/get_policy_api.php", Message.TitlePolicyAgree);
    }
    public void OnPrivacyPolicyButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/PolicyPopup") as GameObject).GetComponent<PolicyPopup>();
        popup.ShowPopup("/api/get_privacy_policy_api.php", Message.TitlePrivacyPolicyAgree);
    }

    public void OnSpecialThanksButton()
    {
        var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();
        popup.SetUrl("/webview/common.php?tf=82c3BlY2lhbF.1ZGFuZ3M");
    }

    public void OnTransferButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/TransferPopup") as GameObject);
    }

    /// <summary>
    /// Confirms first; only Yes starts the cache deletion, and No just closes the confirmation.
    /// </summary>
    public void OnCacheClearButton()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            StartCoroutine(CacheClearComp());
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.CacheClearMessage, () =>
        {
        }, 20, format);
    }

    public void OnShopDetailButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/Shop/ShopDetailPopup") as GameObject);
    }

    /// <summary>
    /// Deletes the cached files, then waits half a second before showing the completion message.
    /// </summary>
    private IEnumerator CacheClearComp()
    {
        FileUtility.AllDeleteDirectory();
        yield return new WaitForSeconds(0.5f);
        CommonPopupManager.ShowSmallPopupMessage(Message.CacheClearEnd, null, 20);
    }

    /// <summary>
    /// Hides the badge right away but saves the campaign date only when it sorts after the stored
    /// one, so the saved value never moves back to an older date.
    /// </summary>
    public void OnCampaignButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/CampaignListPopup") as GameObject, () =>
        {
        }).GetComponent<CampaignListPopup>().ShowCampaignListPopup();
        mNewButtonCampaign.SetActive(false);
        if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo(VCPermanentData.GetData("NEW_DISPLAY_CAMPAIGN")) == 1)
        {
            VCPermanentData.SetData("NEW_DISPLAY_CAMPAIGN", HomeDao.CampaignLatestDate);
        }    
    }

    public void OnNotificationPopup()
    {
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/NotificationSettingPopup") as GameObject).GetComponent<NotificationSettingPopup>().ShowNotificationSettingPopup();
    }

    public void OnAlbumButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.AlbumListScene));
    }

    public void OnSkinButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SkinScene));
    }

    /// <summary>
    /// The close callback checks changeDefaultLang after the popup closes; when it is true, the
    /// current language code and the Change translation type are sent through MTranslateDao.
    /// </summary>
    public void OnLanguageButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/LanguagePopup") as GameObject, () =>
        {
            if (changeDefaultLang) {
                var parameters = new Dictionary<string, object>() {
                    { "language_code", (int)LanguageManager.currentLanguage },
                    { "translation_type", (int)LanguageDao.TranslationType.Change }
                };
                StartCoroutine(MTranslateDao.Using(parameters));
            }
        }).GetComponent<LanguagePopup>().ShowLanguagePopup();
    }

    /// <summary>
    /// Copies the same UID shown in the support ID label, then confirms with an OK popup.
    /// </summary>
    public void OnSupportIdCopyButton()
    {
        UniClipboard.SetText(VCPermanentData.GetData(VCPermanentData.KEY.UID));
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.SupportIdCopyMessage, null, 20, format);
    }

    private IEnumerator StartAd()
    {
        yield return StartCoroutine(AdvDao.Using());
    }

    /// <summary>
    /// Does nothing until SetBanner has created the banner; otherwise it asks before handing the
    /// click to the banner.
    /// </summary>
    public void OnTapBanner()
    {
        if (banner != null)
        {
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
                banner.Click();
            }, Message.No, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format);
        }
    }

    /// <summary>
    /// Turns an HTML color string such as "#9B9B9B" into a Unity Color for the greyed-out enquete
    /// button.
    /// </summary>
    private Color GetColor(string colorCode)
    {
        Color setColor;
        ColorUtility.TryParseHtmlString(colorCode, out setColor);
        return setColor;
    }

    /// <summary>
    /// Each bottom link button gets its image and target URL from MyPageDao, so this must run after
    /// MyPageDao.Using has finished.
    /// </summary>
    private void SetButtomBanner()
    {
        var lineObj = mLinkButton.transform.Find("Line").gameObject;
        SetLink(lineObj, MyPageDao.LineLinkImg, MyPageDao.LineLinkUrl);

        var siteObj = mLinkButton.transform.Find("Site").gameObject;
        SetLink(siteObj, MyPageDao.SiteLinkImg, MyPageDao.SiteLinkUrl);

        var twitterObj = mLinkButton.transform.Find("Twitter").gameObject;
        SetLink(twitterObj, MyPageDao.TwitterLinkImg, MyPageDao.TwitterLinkUrl);
    }

    /// <summary>
    /// The texture loads asynchronously and hides the Loading child when it arrives; the click
    /// handler is bound by the method name "OnTapLink", so renaming that method breaks the binding,
    /// and parameters[0] fills its action_data argument with the URL. Calling this again on the
    /// same button adds another loader component and another click handler.
    /// </summary>
    public void SetLink(GameObject buttonObj, string img, string url)
    {
        buttonObj.AddComponent<LazyLoadTexture>().SetUrl(img, texture =>
        {
            buttonObj.transform.Find("Loading").gameObject.SetActive(false);
            buttonObj.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        EventDelegate onTap = new EventDelegate(this, "OnTapLink");
        onTap.parameters[0].value = url;
        buttonObj.GetComponent<UIEventTrigger>().onClick.Add(onTap);
    }

    /// <summary>
    /// Shared by all bottom link buttons; the URL bound in SetLink opens in the external browser
    /// only after the user confirms.
    /// </summary>
    public void OnTapLink(string action_data)
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            Application.OpenURL(action_data);
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format);
    }

    /// <summary>
    /// Hides each feature button its master flag turns off; only when all three are off does it
    /// also hide the grid separators and move the lower sections up.
    /// </summary>
    private void SetFunction()
    {
        if (!MasterDao.FunctionDao.isEnableAlbum())
        {
            mSideGridButton.transform.Find("Album").gameObject.SetActive(false);
        }

        if (!MasterDao.FunctionDao.isEnableSkin())
        {
            mSideGridButton.transform.Find("Skin").gameObject.SetActive(false);
        }

        if (!MasterDao.FunctionDao.isEnableLanguage())
        {
            mSideGridButton.transform.Find("Language").gameObject.SetActive(false);
        }

        if (!MasterDao.FunctionDao.isEnableAlbum() && 
            !MasterDao.FunctionDao.isEnableSkin() && 
            !MasterDao.FunctionDao.isEnableLanguage())
        {
            var blockLineObj = scrollPanel.transform.Find("BlockButton/Line");
            blockLineObj.Find("Border4").gameObject.SetActive(false);
            blockLineObj.Find("VerticalLine3").gameObject.SetActive(false);
            blockLineObj.Find("VerticalLine4").gameObject.SetActive(false);
            // Each section moves up by 100 units, e.g. a y of -400 becomes -300; the two-argument
            // Vector3 sets z to 0.
            scrollPanel.transform.Find("MiddleButton").localPosition = new Vector3(scrollPanel.transform.Find("MiddleButton").localPosition.x, scrollPanel.transform.Find("MiddleButton").localPosition.y + 100f);
            scrollPanel.transform.Find("Button").localPosition = new Vector3(scrollPanel.transform.Find("Button").localPosition.x, scrollPanel.transform.Find("Button").localPosition.y + 100f);
            scrollPanel.transform.Find("Link").localPosition = new Vector3(scrollPanel.transform.Find("Link").localPosition.x, scrollPanel.transform.Find("Link").localPosition.y + 100f);
        }
    }
}
