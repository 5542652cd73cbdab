/*
 * Lays out a feature section as a stack of rows. Each row is a panel cloned from a one-, two- or
 * three-column template and holds one cell per feature group. SetFeatureLayout fills the header
 * and builds rows in key order through SetColumnsLayout and SetElements. It then deletes the
 * templates, moves Margin under the table, and re-anchors and repositions. A cell with at least
 * one feature record is bound to ShowPopupSeeMore, which logs the tap and then, by feature type,
 * opens a popup, changes scene or asks before opening an external link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeatureContainer : IHomeBanner
{
    [SerializeField] Transform ContentHeader;
    [SerializeField] Transform Panel1Base;
    [SerializeField] Transform Panel2Base;
    [SerializeField] Transform Panel3Base;
    [SerializeField] Transform Table;
    [SerializeField] Transform Margin;
    /// <summary>
    /// Kept so ShowPopupSeeMore can log which section a tap came from.
    /// </summary>
    string headerLabel = "";

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetFeatureLayout(int homeLayoutId, string displayLabel, string IconImageUrl, IDictionary<int, IList<MFeatureGroupDto>> featureGroupDtoList, IDictionary<int, IList<MFeatureListDto>> featureDtoList)
    {
        // ヘッダー_ヘッダー取得
        headerLabel = displayLabel;

        // An empty label destroys the header object instead of hiding it.
        if (headerLabel != "")
        {
            ContentHeader.transform.Find("Label").GetComponent<UILabel>().text = headerLabel;
        }
        else
        {
            Destroy(ContentHeader.gameObject);
        }
        if (IconImageUrl != string.Empty)
        {
            // IconImageUrlが空でないなら画像を表示する
            ContentHeader.Find("Icon").gameObject.AddComponent<UITexture>();
            // Iconの画像取得
            ContentHeader.Find("Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Icon) =>
            {
                ContentHeader.Find("Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            ContentHeader.Find("Icon").GetComponent<UITexture>().width = 22;
            ContentHeader.Find("Icon").GetComponent<UITexture>().height = 22;
            ContentHeader.Find("Icon").GetComponent<UISprite>().enabled = false;
        }

        // 縦に追加
        IDictionary<int, IList<MFeatureGroupDto>> featureGroupList = featureGroupDtoList;

        // Rows are built in the dictionary's key enumeration order; each key becomes its panel's
        // name.
        foreach (int rowNo in featureGroupList.Keys)
        {
            SetColumnsLayout(featureGroupList[rowNo], rowNo, featureDtoList);
        }

        // ベース削除
        Destroy(Panel1Base.gameObject);
        // Templates are removed only after every row has been cloned from them; Unity's Destroy
        // takes effect at the end of the frame.
        Destroy(Panel2Base.gameObject);
        Destroy(Panel3Base.gameObject);

        // SetParent appends Margin as the last child of Table, after the row panels parented there
        // earlier.
        Margin.transform.SetParent(Table);

        UIWidget uiWidget = transform.GetComponent<UIWidget>();
        // Both horizontal edges are anchored to the middle (relative 0.5, offset 0) of the nearest
        // UITable above this object.
        uiWidget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.leftAnchor.relative = 0.5f;
        uiWidget.leftAnchor.absolute = 0;
        uiWidget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.rightAnchor.relative = 0.5f;
        uiWidget.rightAnchor.absolute = 0;
        uiWidget.ResetAnchors(); // なくても何とかなってしまうので念のため
        // Applies the new anchor settings now rather than on NGUI's next anchor update.
        uiWidget.UpdateAnchors();

        // Lays out the new rows and the margin within the table.
        Table.GetComponent<UITable>().Reposition();
    }

    //　要素の登録
    void SetColumnsLayout(IList<MFeatureGroupDto> columnsList, int rowNo, IDictionary<int, IList<MFeatureListDto>> featureDtoList)
    {
        // 横の数からオブジェクトを作成する
        GameObject prefab;
        // Column count picks the template: 1 and 2 have their own panels, and any other count,
        // including 0 or more than 3, uses the three-column panel.
        switch (columnsList.Count)
        {
            case 1:
                prefab = Panel1Base.gameObject;
                break;
            case 2:
                prefab = Panel2Base.gameObject;
                break;
            default:
                prefab = Panel3Base.gameObject;
                break;
        }
        // Created under this container so SetElements can fill it, then moved under Table.
        GameObject panel = GameObject.Instantiate(prefab, this.transform);
        panel.name = rowNo.ToString();
        SetElements(panel, columnsList, columnsList.Count, featureDtoList);
        panel.transform.SetParent(Table);
    }
    // 要素
    void SetElements(GameObject obj, IList<MFeatureGroupDto> dtoList, int elementCnt, IDictionary<int, IList<MFeatureListDto>> featureDtoList)
    {
        // Per-cell template inside the panel, cloned once per group and destroyed after the loop.
        GameObject Base = obj.transform.Find("Base").gameObject;
        foreach (MFeatureGroupDto groupDto in dtoList)
        {
            GameObject instance = GameObject.Instantiate(Base, obj.transform);
            instance.name = groupDto.SortNumber.ToString();

            GameObject Texture = instance.transform.Find("BgTexture").gameObject;
            GameObject Label = instance.transform.Find("Text").gameObject;
            GameObject tapLabel = instance.transform.Find("TapLabel").gameObject;
            GameObject ColorSprite = instance.transform.Find("ColorSprite").gameObject;

            // 背景、ドット絵
            if (groupDto.ImageFileName != "")
            {
                // An empty ImageFileName leaves the background unloaded; otherwise the downloaded
                // texture is applied and its fade-in enabled.
                Texture.AddComponent<LazyLoadTexture>().SetUrl(groupDto.ImageFileName, (texture) =>
                {
                    Texture.GetComponent<UITexture>().mainTexture = texture;
                    Texture.GetComponent<TweenAlpha>().enabled = true;
                });
            }

            Label.GetComponent<UILabel>().text = groupDto.DisplayLabel;
            Label.GetComponent<UILabel>().color = groupDto.CharacterColor;

            tapLabel.GetComponent<UILabel>().text = Message.FeatureTap;
            tapLabel.GetComponent<UILabel>().color = groupDto.CharacterColor;

            ColorSprite.GetComponent<UISprite>().color = groupDto.BackgroundColor;

            // Defaults to an empty list, so a group missing from featureDtoList gets no tap
            // handler.
            IList<MFeatureListDto> featureList = new List<MFeatureListDto>();

            if (featureDtoList.ContainsKey(groupDto.GroupId))
            {
                featureList = featureDtoList[groupDto.GroupId];
            }

            if (featureList.Count != 0)
            {
                //バナーのタップ状態設定
                EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupSeeMore");
                // Parameters 0 to 5 are passed in order as ShowPopupSeeMore's list, label,
                // layoutId, popupId, typeId and imageUrl; NGUI finds the method by its name
                // string.
                eventDelegate.parameters[0].value = featureList;
                eventDelegate.parameters[1].value = groupDto.DisplayLabel;
                eventDelegate.parameters[2].value = groupDto.HomeLayoutId;
                eventDelegate.parameters[3].value = groupDto.PopupId;
                eventDelegate.parameters[4].value = groupDto.FeatureType;
                eventDelegate.parameters[5].value = groupDto.ImageFileName;
                Texture.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

                // ShowPopupSeeMore reads this HomeLayoutBannerItem back through
                // UIEventTrigger.current.
                Texture.AddComponent<HomeLayoutBannerItem>().Init(groupDto, this, HomeSceneController.E_HomeLayoutType.featureStoryLayoutType);
            }
        }

        Destroy(Base);
    }

    public void ShowPopupSeeMore(IList<MFeatureListDto> list, string label, int layoutId, int popupId, int typeId, string imageUrl)
    {
        // Route and image URL are logged before the tap-tracking call and the navigation that
        // follows.
        EventLogDao.SetBannerRoute(headerLabel);
        EventLogDao.SetBannerImageUrl(imageUrl);
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        // Line breaks are stripped before the label is used as the popup title.
        string displayLabelTmp = label.Replace(Environment.NewLine, "");
        // 今はリストで取るのは一つのみ
        IList<MFeatureListDto> featureList = list;
        // Only the first record's ActionData is used; SetElements binds this handler only when the
        // list is non-empty.
        string action_data = featureList[0].ActionData;

        switch (typeId)
        {
            // 何も遷移しない（ポップアップIDを取っているため表示上は注意）
            case 0:
                break;
            // 特集機能
            case (int)E_FeatureType.FeatureStory:
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"))
                    .GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(featureList, displayLabelTmp, popupId);
                break;
            // 題名
            case (int)E_FeatureType.TitleStory:
                // int.Parse throws on non-integer text, so TitleStory, PoetStory and StoryDetail
                // records need numeric ActionData.
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
            // 詩人
            case (int)E_FeatureType.PoetStory:
                SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                break;
            // ストーリー遷移
            case (int)E_FeatureType.StoryDetail:
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
                GameObject.Find("Controller").GetComponent<HomeSceneController>().ShowPopupStoryDetail(int.Parse(action_data));
                break;
            // リンク
            case (int)E_FeatureType.Stroll:
                // Yes closes the message and opens action_data in the external browser; No only
                // closes it.
                MessagePopup.Format format = new MessagePopup.Format();
                format.SetButton(Message.Yes, () =>
                {
                    CommonPopupManager.ClosePopup();
                    Application.OpenURL(action_data);
                },
                Message.No, () =>
                {
                    CommonPopupManager.ClosePopup();
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format, false, false, "[0e1438]");
                break;
            // WEBアクション
            case (int)E_FeatureType.WebView:
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"))
                    .GetComponent<WebViewPopup>().SetUrl(action_data);
                break;
            // 画面
            case (int)E_FeatureType.SceneOpen:
                // 定数化できない
                switch (action_data)
                {
                    // ホームへ遷移（バックキーで帰ってこれる）
                    case "HomeScene":
                        // action_data is matched against fixed scene keys; "TitleListScene" loads
                        // SearchTop, and an unlisted key does nothing.
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                        break;
                    case "MyPageScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                        break;
                    case "BookshelfScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                        break;
                    case "TitleListScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                        break;
                    // たすけてーる
                    case "VoteHomeScene":
                        // Both vote keys are deleted and then set from HomeDao.MVoteEventDto
                        // before the vote home scene loads.
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);

                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                        break;
                    // たすラン
                    case "VoteOfficeScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                        break;
                    case "VoteRankingScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                        break;
                    case "MyRoomScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                        break;
                    // ゆいまがガチャ
                    case "GachaEventListScene":
                        // Tells the gacha list scene through session data to open on its active
                        // tab.
                        SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
                        break;
                    default:
                        break;
                }
                break;
        }
    }
}
