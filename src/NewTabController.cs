/*
 * Builds the New Tab home screen from layout master data and lets a title filter replace it with a
 * single result list. One frame after Start, the common layouts and then the tab's own layouts are
 * started as coroutines that fill the attached UITable. SetLayoutWithTitleFilter, called from the
 * filter panel, hides or shows the layouts built that way and removes any earlier result list or
 * empty label. When a filter is active, it also collects matching story IDs through checkFilter
 * and builds either a StoryList or an EmptyLabel child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewTabController : MonoBehaviour
{
    /// <summary>
    /// New Tabのレイアウトを識別するためのID
    /// </summary>
    private const int NEW_TAB_LAYOUT_ID = 3;

    /// <summary>
    /// 年月選択結果を表示するレイアウトの識別名
    /// </summary>
    private const string TitleFilterResult = "titleFilterResult";
    /// <summary>
    /// 該当タイトルが無い時に表示するレイアウト
    /// </summary>
    private const string EmptyLabelObject = "EmptyLabel";

    /// <summary>
    /// レイアウトで使用するプレハブ
    /// </summary>
    private GameObject layout;

    /// <summary>
    /// Parent table for every generated layout; it is read in Awake so it is already set when Start
    /// begins building.
    /// </summary>
    private UITable contentsUiTable;

    /// <summary>
    /// 現在Activeになっているオブジェクトを無効とするために使用する
    /// </summary>
    private Dictionary<int, object> disableObjectDic = new Dictionary<int, object>();

    void Awake()
    {
      contentsUiTable = gameObject.GetComponent<UITable>();
    }

    void Start()
    {
      // StartTask waits one frame before SetHomeLayout runs, so building starts on the frame after
      // Start.
      StartCoroutine(StartTask());
    }

    void Update()
    {
    }

    /// <summary>
    /// タイトルフィルターに必要なAPIを叩いてから呼ぶ
    /// </summary>
    public IEnumerator StartTask()
    {
      yield return null;
      SetHomeLayout();
    }

    /// <summary>
    /// Layoutマスターを取得する
    /// </summary>
    void SetHomeLayout()
    {
      // マスターからレイアウトの情報を取得
      IList<MHomeLayoutDto> homeLayoutList = NewTabDao.MHomeLayoutDao.GetDtoList();

      // 共通レイアウトを取得
      IList<MHomeLayoutDto> homeLayoutCommonList = HomeDao.MHomeLayoutDao.GetDtoListCommonCategoryList();

      // The tab's own layouts are required: with none, the common layouts are not built either,
      // because this check comes before both loops.
      if (homeLayoutList == null || homeLayoutList.Count == 0)
      {
        Debug.LogError("MHomeLayoutList is null");
        return;
      }

      // 作ったレイアウトの数
      int createLayout = 0;

      // commonLayoutList,layoutListの順番で生成する
      // 共通レイアウトから生成
      if (homeLayoutCommonList != null && homeLayoutCommonList.Count > 0)
      {
        // 共通レイアウトを作成
        foreach (MHomeLayoutDto homeLayoutCommon in homeLayoutCommonList)
        {
          // Common layouts are started before the tab's own layouts.
          CreateLayout(homeLayoutCommon, true);
          createLayout++;
        }
      }

      // レイアウトマスタから表示対象のレイアウトを作成
      foreach (MHomeLayoutDto homeLayout in homeLayoutList)
      {
        CreateLayout(homeLayout, false);
        createLayout++;
      }
    }

    /// <summary>
    /// Starts one layout-building coroutine on HomeSceneController with the DAO set that matches
    /// the source: HomeDao for common layouts, NewTabDao for tab layouts. Only the tab variant
    /// passes a scenario choice banner DAO; the common variant passes null in that place. The
    /// coroutine runs on this component, so destroying or deactivating it stops unfinished builds.
    /// </summary>
    void CreateLayout(MHomeLayoutDto homeLayoutDto, bool commonLayout)
    {
      if(commonLayout)
      {
        // 共通レイアウトを作成
        StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeLayoutDto,contentsUiTable, HomeDao.MHomeLayoutBannerDao, HomeDao.MAnnounceBannerDao, HomeDao.MFeatureGroupDao, HomeDao.MFeatureListDao, null));
      }
      else
      {
        // 独自のタブレイアウトを作成
        StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeLayoutDto,contentsUiTable, NewTabDao.MHomeLayoutBannerDao, NewTabDao.MAnnounceBannerDao, NewTabDao.MFeatureGroupDao, NewTabDao.MFeatureListDao, NewTabDao.MHomeScenarioChoiceBannerDao));
      }
    }

    /// <summary>
    /// A filter counts as active when titleList has at least one ID or isNotExchange is true, since
    /// &amp;&amp; binds before ||. When active, the original layouts are hidden and a result list
    /// or empty label is built. When inactive, the original layouts are shown again and nothing new
    /// is built, so an empty selection with the checkbox off restores the normal tab.
    /// </summary>
    public void SetLayoutWithTitleFilter(List<int> titleList,bool isNotExchange)
    {
      List<int> pastReleaseGstoryIdList = new List<int>();
      bool defaultDisp = false;

      if (titleList != null && titleList.Count > 0 || isNotExchange)
      {
        defaultDisp = true;
      }
      if (disableObjectDic != null && disableObjectDic.Count > 0)
      {
        // Later calls only flip the remembered objects; the as-cast and null check skip entries
        // whose object has been destroyed since.
        foreach (KeyValuePair<int, object> keyValuePair in disableObjectDic)
        {
          GameObject gameObject = keyValuePair.Value as GameObject;
          if (gameObject != null)
          {
            gameObject.SetActive(!defaultDisp);
          }
        }
      }
      else
      {
        // タイトルフィルターの初回実行時（Activeだったレイアウトを記憶する）
        int i = 0;
        // On the first call every child except an existing result list is toggled and remembered
        // under its position, so the keys skip the number of any child passed over.
        foreach (Transform transform in gameObject.GetComponent<UITable>().GetChildList())
        {
          if (transform.name != TitleFilterResult)
          {
            transform.gameObject.SetActive(!defaultDisp);
            disableObjectDic.Add(i, transform.gameObject);
          }
          i++;
        }
      }

      // 年月選択結果表示用オブジェクト
      Transform titleFilterResultObj = gameObject.transform.Find(TitleFilterResult);
      if(titleFilterResultObj != null)
      {
        // Earlier output is removed on every call, whether or not this call filters, so turning
        // the filter off also removes the result list.
        Destroy(titleFilterResultObj.gameObject);
      }

      // 該当するタイトルが無い時の表示用オブジェクト
      Transform EmptyLabelObj = gameObject.transform.Find(EmptyLabelObject);
      if (EmptyLabelObj != null)
      {
        Destroy(EmptyLabelObj.gameObject);
      }

      // フィルターを適用する場合のみ
      if (defaultDisp == true)
      {

        // New Tabは、ハイライト推薦作品が一つもないと次のレイアウトが非表示になってしまう
        if (NewTabDao.HighlyRecommendInfo != null && NewTabDao.HighlyRecommendInfo.GstoryId != 0
        && checkFilter(titleList, isNotExchange, NewTabDao.HighlyRecommendInfo.GstoryId, pastReleaseGstoryIdList))
        {
          // The highlight story is checked first, so when it passes it heads the result list.
          pastReleaseGstoryIdList.Add(NewTabDao.HighlyRecommendInfo.GstoryId);
        }

        // Latest releases, then each month group of past releases, are scanned in that order.
        // checkFilter rejects IDs already collected, so a story that appears in several lists
        // keeps only its first position.
        if (NewTabDao.LatestReleaseStoryList != null && NewTabDao.LatestReleaseStoryList.Count > 0)
        {
          foreach (StoryInfoDto dto in NewTabDao.LatestReleaseStoryList)
          {
            if (checkFilter(titleList, isNotExchange, dto.GstoryId, pastReleaseGstoryIdList))
            {
              pastReleaseGstoryIdList.Add(dto.GstoryId);
            }
          }
        }

        // 新しく公開
        if (NewTabDao.PastReleaseStoryInfoList != null && NewTabDao.PastReleaseStoryInfoList.Count > 0)
        {
          foreach (PastReleaseStoryInfoDto pastReleaseStoryInfoDto in NewTabDao.PastReleaseStoryInfoList)
          {
            if (pastReleaseStoryInfoDto.GstoryList != null && pastReleaseStoryInfoDto.GstoryList.Count > 0)
            {
              foreach (StoryInfoDto dto in pastReleaseStoryInfoDto.GstoryList)
              {
                if (checkFilter(titleList, isNotExchange, dto.GstoryId, pastReleaseGstoryIdList))
                {
                  pastReleaseGstoryIdList.Add(dto.GstoryId);
                }
              }
            }
          }
        }

        IList<MHomeLayoutBannerDto> HomeBannerList = NewTabDao.MHomeScenarioChoiceBannerDao.GetDtoList();

        // Listオブジェクト生成
        if (pastReleaseGstoryIdList != null && pastReleaseGstoryIdList.Count > 0)
        {

          // The result list is named TitleFilterResult so the next call can find and destroy it;
          // the same name keeps it out of disableObjectDic on a first call.
          GameObject storyListUI = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/StoryList"));
          storyListUI.name = TitleFilterResult;
          storyListUI.transform.parent = gameObject.transform;
          storyListUI.transform.localPosition = new Vector3(0, 0, 0);
          storyListUI.transform.localScale = new Vector3(1, 1, 1);
          StoryListContainer storyListContainer = storyListUI.GetComponent<StoryListContainer>();
          storyListContainer.SetHomeBannerNewStory(pastReleaseGstoryIdList, HomeBannerList);
        }
        else
        {
          // When no story passes, an EmptyLabel child is added instead, under the name the next
          // call looks for.
          GameObject emptyLabelObj = (GameObject)(Resources.Load("Prefabs/Scene/Home/Layout/EmptyLabel"));
          GameObject emptyLabelObjectInstance = NGUITools.AddChild(gameObject, emptyLabelObj);
          emptyLabelObjectInstance.name = EmptyLabelObject;
        }

      }
    }

    /// <summary>
    /// タイトルフィルタ絞込み条件でチェック
    /// </summary>
    /// <param name="filterTitleIdList">タイトルフィルタにて選択したタイトルリスト</param>
    /// <param name="isNotExchange">未購入のみチェックの時true</param>
    /// <param name="gstoryId">作品ID</param>
    private bool checkFilter(List<int> filterTitleIdList, bool isNotExchange, int gstoryId, List<int> displayGstoryList)
    {
      // Returns true only if the story is not yet collected, exists in the MGstory master and
      // passes both filters. Example: with filterTitleIdList [5] and isNotExchange true, a
      // purchased story of title 5 fails the purchase check, and a story of title 7 fails the
      // title check.
      if (displayGstoryList.Contains(gstoryId))
      {
        return false;
      }

      MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
      if (mGstoryDto == null)
      {
        return false;
      }

      // A missing title only matters when a title filter is set; with an empty or null list the
      // story can still pass.
      MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(mGstoryDto.TitleId);

      // 絞り込み対象のタイトルが1つ以上あれば、絞り込みを行う
      if (filterTitleIdList != null && filterTitleIdList.Count > 0)
      {
        if (mTitleDto == null)
        {
          return false;
        }

        if (!filterTitleIdList.Contains(mTitleDto.TitleId))
        {
          return false;
        }
      }

      if (isNotExchange)
      {
        // The unpurchased check reads UserDao.PurchaseGstoryList and applies on its own, with or
        // without a title filter.
        if (UserDao.PurchaseGstoryList.Contains(gstoryId))
        {
          return false;
        }
      }
      return true;
    }
}
