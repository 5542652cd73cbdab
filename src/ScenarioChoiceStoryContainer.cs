/*
 * Fills one choice-story section of the home screen from the scenario-choice banners of a given
 * layout id. SetScenarioChoiceStoryLayout keeps only the banners for that id and sets the heading,
 * description and lazily loaded appeal image. It then adds a StoryList prefab under storyGrid and
 * hands it the filtered banners and the layout data. When more than SEE_MORE_STORY_COUNT banners
 * match, the see-more object is shown, and clicking it calls OnSeeMoreLabel, which opens the
 * see-more popup with the same list. OnHelpButton opens a web view on the help URL if one is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioChoiceStoryContainer : IHomeBanner
{
    [SerializeField] private UITable contentsTable;
    [SerializeField] private Transform contentsHeader;
    [SerializeField] private UITexture appealImage;
    [SerializeField] private UILabel discriptionLabel;
    [SerializeField] private UIGrid storyGrid;
    [SerializeField] private GameObject moreStoryObject;
    private const int SEE_MORE_STORY_COUNT = 20;
    private const int SEE_MORE_DEFAULT_POSITION = 90;
    private const int SEE_MORE_ADD_POSITION = 100;

    /// <summary>
    /// ストーリーセクションをセットする
    /// </summary>
    /// <param name="layoutId">ストーリーセクションDB上のID (M_HOME_LAYOUT_BANNER.HOME_LAYOUTID)</param>
    /// <param name="layoutType">レイアウトタイプ</param>
    /// <param name="displayLabel">表示ラベル名</param>
    /// <param name="categoryLabel">ラベル名</param>
    /// <param name="popupId">表示ポップアップID</param>
    public IEnumerator SetScenarioChoiceStoryLayout(
        MHomeLayoutDto homeLayoutDto,
        int layoutId,
        int layoutType,
        string displayLabel,
        string categoryLabel,
        int popupId,
        string bannerImage
    )
    {
        // バナー情報取得
        var bannerList = HomeFreeLayoutDao.MHomeScenarioChoiceBannerDao.GetDtoList();

        // 選択肢ストーリーのレイアウトId判定
        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();

        foreach (var homeLayoutBannerDto in bannerList)
        {
            // Only banners whose HomeLayoutId equals layoutId are kept, in source order; with no
            // match the story list receives an empty list.
            if (homeLayoutBannerDto.HomeLayoutId == layoutId)
            {
                homeLayoutBannerList.Add(homeLayoutBannerDto);
            }
        }

        // 見出し表示
        if (string.IsNullOrEmpty(displayLabel))
        {
            // An empty or null heading removes the header object entirely instead of showing a
            // blank label.
            Destroy(contentsHeader.gameObject);
        }
        else
        {
            contentsHeader.Find("Label").GetComponent<UILabel>().text = displayLabel;
        }

        // アピール文の改行形式変更　全角スペース→改行表示
        categoryLabel = categoryLabel.Replace("　", "\n");
        // アピール文表示
        discriptionLabel.text = categoryLabel;

        // アピール画像表示
        appealImage.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bannerImage,
            delegate (Texture2D texture)
            {
                // Runs only when LazyLoadTexture delivers the texture, so appealImage keeps its
                // current texture until the image at bannerImage has loaded.
                appealImage.mainTexture = texture;
            });

        // ストーリーリスト作成
        GameObject storyListObject = (GameObject)Resources.Load("Prefabs/Scene/Home/Layout/StoryList");
        GameObject objSetList = NGUITools.AddChild(storyGrid.gameObject, storyListObject);
        // The story list receives the layout id, type, popup id and filtered banners; its label
        // and image arguments are passed as empty strings.
        objSetList.GetComponent<StoryListContainer>().SetHomeBanner(layoutId, layoutType, "", "", popupId, "", homeLayoutBannerList);
        StoryListContainer container = objSetList.GetComponent<StoryListContainer>();
        container.SetLayoutData(homeLayoutDto);
        // StoryBase is moved from the instantiated list to this object and deactivated, taking it
        // out of the list's hierarchy.
        var parent = objSetList.transform.Find("StoryBannerTable/StoryPanel/StoryBase").gameObject;
        parent.transform.parent = transform;
        parent.SetActive(false);

        // 「もっとみる」の表示
        if (homeLayoutBannerList.Count > SEE_MORE_STORY_COUNT)
        {
            // Example: 21 matching banners exceed the limit of 20 and show the button; exactly 20
            // hide it.
            moreStoryObject.SetActive(true);

            // NGUI fills these parameters by position, so their order must match OnSeeMoreLabel's
            // signature. The popup id here comes from homeLayoutDto.PopupId, not from the popupId
            // argument.
            EventDelegate eventDelegate = new EventDelegate(this, "OnSeeMoreLabel");
            eventDelegate.parameters[0].value = layoutType;
            eventDelegate.parameters[1].value = layoutId;
            eventDelegate.parameters[2].value = homeLayoutBannerList;
            eventDelegate.parameters[3].value = homeLayoutDto.PopupId;

            moreStoryObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        else
        {
            moreStoryObject.SetActive(false);
        }

        // Waiting one frame lets the children added above settle before contentsTable recalculates
        // its layout.
        yield return null;
        contentsTable.Reposition();
    }

    /// <summary>
    /// もっと見るタップ時、ポップアップを開く
    /// </summary>
    public void OnSeeMoreLabel(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null).GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId);
    }

    public void OnHelpButton()
    {
        // With an empty help URL the button does nothing.
        if (HomeFreeLayoutDao.ScenarioChoiceHelpUrl.Length > 0)
        {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl(HomeFreeLayoutDao.ScenarioChoiceHelpUrl);
        }
    }
}
