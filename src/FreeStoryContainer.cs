/*
 * Fills the free-story section: a header, an appeal area with text and a lazily loaded image, and
 * a story banner area built by a Story2Base prefab. A see-more button appears when there are more
 * than SEE_MORE_STORY_COUNT stories. SetFreeStoryLayout is a coroutine that waits for the story
 * banners to load before laying out. Update keeps repositioning the table during roughly the first
 * second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class FreeStoryContainer : IHomeBanner
{
    // ストーリー詳細を読んでほしいアピール予定画像
    [SerializeField] UITable contentsTable;
    [SerializeField] Transform contentsHeader;
    [SerializeField] UITexture appealImage;
    [SerializeField] UILabel discriptionLabel;
    // ストーリープレファブを置くグリッド
    [SerializeField] Transform storyGrid;
    // 「すべての連作を見る」ボタン
    [SerializeField] GameObject moreStoryObject;

    const int SEE_MORE_STORY_COUNT = 20;

    float tmpTime = 0;

    void Update()
    {
        // tmpTime starts at 0 and grows by each frame's time, so the table is repositioned every
        // frame until just past one second, then no more.
        if (tmpTime <= 1f)
        {
            tmpTime += Time.deltaTime;
            contentsTable.Reposition();
        }
    }

    public IEnumerator SetFreeStoryLayout(MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, string displayLabel, string categoryLabel, int popupId, string bannerImageUrl)
    {
        // ストーリー一覧を取得
        IList<MHomeLayoutBannerDto> storyList = HomeFreeLayoutDao.MHomeFreeStoryBannerDao.GetDtoList();

        // ヘッダー
        if (String.IsNullOrEmpty(displayLabel))  // displayLabelが空白だったらヘッダ削除
        {
            contentsHeader.gameObject.SetActive(false);
        }
        else
        {
            contentsHeader.Find("Label").GetComponent<UILabel>().text = displayLabel;
        }

        // アピールエリア
        // 全角スペースを改行に変換する
        categoryLabel = categoryLabel.Replace("　", "\n");
        discriptionLabel.text = categoryLabel;
        appealImage.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bannerImageUrl
            , (texture) => { appealImage.mainTexture = texture; });

        // バナーエリア
        GameObject storyBasePrefab = (GameObject)Resources.Load("Prefabs/Scene/Home/Layout/Story2Base");
        // Added under storyGrid; its own header is hidden, and its banners load with empty labels
        // and image URL.
        GameObject story2Base = NGUITools.AddChild(storyGrid.gameObject, storyBasePrefab);
        GameObject storyTable = story2Base.transform.Find("StoryBannerTable").gameObject;

        story2Base.transform.Find("ContentHeader").gameObject.SetActive(false);

        // ストーリーの読み込みを開始
        yield return StartCoroutine(story2Base.GetComponent<Story2BaseContainer>().SetHomeBanner(layoutId, layoutType, "", "", popupId, "", storyList));
        // Set only after SetHomeBanner, which is awaited above, has finished.
        story2Base.GetComponent<Story2BaseContainer>().SetLayoutData(homeLayoutDto);

        GameObject hideStoryBase = story2Base.transform.Find("StoryBannerTable/StoryTable/StoryBaseGrid").gameObject;
        // The StoryBaseGrid template is moved under this object and hidden so it is not laid out
        // with the story table.
        hideStoryBase.transform.parent = this.gameObject.transform;
        hideStoryBase.SetActive(false);
        yield return null;

        // Runs one frame after the template is moved out.
        storyTable.GetComponent<UITable>().Reposition();

        // 「すべての連載を見る」ボタンの生成（20件より多い場合）
        if (storyList.Count > SEE_MORE_STORY_COUNT)
        {
            // 21 stories show the button; 20 or fewer hide it. Parameters 0 to 3 map in order to
            // OnSeeMoreLabel's arguments.
            moreStoryObject.SetActive(true);
            EventDelegate eventDelegate = new EventDelegate(this, "OnSeeMoreLabel");
            eventDelegate.parameters[0].value = layoutType;
            eventDelegate.parameters[1].value = layoutId;
            eventDelegate.parameters[2].value = storyList;
            eventDelegate.parameters[3].value = homeLayoutDto.PopupId;
            moreStoryObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        else
        {
            moreStoryObject.SetActive(false);
        }
        yield return null;

        // Final layout pass once the button's visibility is settled.
        contentsTable.Reposition();
    }

    public void OnSeeMoreLabel(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"))
            .GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, "");
    }

    public void OnHelpButton()
    {
        // webviewのURLがnullならreturn
        if (HomeFreeLayoutDao.FreeStoryHelpUrl.Length <= 0)
        {
            return;
        }
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"))
            .GetComponent<WebViewPopup>().SetUrl(HomeFreeLayoutDao.FreeStoryHelpUrl);
    }
}
