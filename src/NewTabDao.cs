/*
 * Turns the home "new" tab response into static state through homeNewDataDao. It stores layout,
 * banners, announce banners, more-popup headers, feature group and list, scenario-choice banners,
 * one highlighted story, latest and past release story lists, new title ids, and a map of
 * highlighted stories keyed by story id. Layout-type data is also passed to HomeDao, while the
 * story data is kept only here. Only keys that are present and non-null are parsed, so a missing
 * key keeps the earlier value.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic; 
using SolteDor; 

public class NewTabDao { 

    private static bool isDone = false;

    private static MHomeLayoutDao mHomeLayoutDao = null;
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao = null;
    private static MAnnounceBannerDao mAnnounceBannerDao = null;
    private static MMorePopupHeaderDao mMorePopupHeaderDao = null;
    private static MFeatureGroupDao mFeatureGroupDao = null;
    private static MFeatureListDao mFeatureListDao = null;

    /// <summary>
    /// Holds the single entry from highly_recommend_info. It is separate from
    /// highlyRecommendInfoDic, which holds the list form keyed by story id.
    /// </summary>
    private static HighlyRecommendInfoDto highlyRecommendInfoDto = null;
    private static List<StoryInfoDto> latestReleaseStoryList = null;
    private static List<PastReleaseStoryInfoDto> pastReleaseStoryInfoList = null;
    /// <summary>
    /// Story ids from new_title_list, each converted with Convert.ToInt32.
    /// </summary>
    private static List<int> newTitleList = null;

    // シナリオ選択追加
    private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao = null;

    // チャレンジ
    private static IDictionary<int, HighlyRecommendInfoDto> highlyRecommendInfoDic = null;

    public static MHomeLayoutDao MHomeLayoutDao { get { return NewTabDao.mHomeLayoutDao; } }
    public static MHomeLayoutBannerDao MHomeLayoutBannerDao { get { return mHomeLayoutBannerDao; } }
    public static MAnnounceBannerDao MAnnounceBannerDao { get { return mAnnounceBannerDao; } }
    public static MMorePopupHeaderDao MMorePopupHeaderDao{ get { return mMorePopupHeaderDao; } }
    public static MFeatureGroupDao MFeatureGroupDao { get { return mFeatureGroupDao; } }
    public static MFeatureListDao MFeatureListDao { get { return mFeatureListDao; } }

    public static HighlyRecommendInfoDto HighlyRecommendInfo { get { return highlyRecommendInfoDto; } }

    // シナリオ選択追加
    public static MHomeLayoutBannerDao MHomeScenarioChoiceBannerDao { get { return mHomeScenarioChoiceBannerDao; } }

    // チャレンジ
    public static IDictionary<int, HighlyRecommendInfoDto> HighlyRecommendInfoDic { get { init(); return highlyRecommendInfoDic; } }

    public static List<StoryInfoDto> LatestReleaseStoryList { get { init(); return latestReleaseStoryList; } }
    public static List<PastReleaseStoryInfoDto> PastReleaseStoryInfoList { get { init(); return pastReleaseStoryInfoList; } }
    public static List<int> NewTitleList { get { init(); return newTitleList; } }

    /// <summary>
    /// Creates empty lists for the three list fields only. highlyRecommendInfoDic is not created
    /// here, so HighlyRecommendInfoDic returns null until a response containing
    /// highly_recommend_info_list has been parsed.
    /// </summary>
    private static void init() {
        if(latestReleaseStoryList == null){
            latestReleaseStoryList = new List<StoryInfoDto>();
        }
        if(pastReleaseStoryInfoList == null){
            pastReleaseStoryInfoList = new List<PastReleaseStoryInfoDto>();
        }
        if(newTitleList == null){
            newTitleList = new List<int>();
        }
    }

    /// <summary>
    /// ホーム画面取得
    /// </summary>
    /// <param name="responseDataDic">Response data dic.</param>
    public static void homeNewDataDao(IDictionary<string, object> responseDataDic){
        // Only KeyNotFoundException is caught. Cast failures and null-reference errors propagate
        // to the caller.
        try
        {
            if (responseDataDic != null) { 
                //============================================================
                // ホーム画面取得.
                //============================================================
                // エリア表示情報取得.
                if (responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null) {
                    NewTabDao.mHomeLayoutDao = new MHomeLayoutDao (responseDataDic ["m_home_layout_list"] as IList);
                    HomeDao.SetMHomeLayoutDao(responseDataDic["m_home_layout_list"], NewTabDao.mHomeLayoutDao);
                }
                // バナー情報取得.
                if (responseDataDic.ContainsKey("m_home_layout_banner") && responseDataDic["m_home_layout_banner"] != null) {
                    // Reads m_home_layout_banner, while HomeFreeLayoutDao reads the free-list key
                    // for the same HomeDao setter.
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao (responseDataDic ["m_home_layout_banner"] as IList);
                    HomeDao.SetMHomeLayoutBanner(responseDataDic["m_home_layout_banner"], mHomeLayoutBannerDao);
                }
                // アナウンスバナー情報取得.
                if (responseDataDic.ContainsKey("m_announce_banner_free_list") && responseDataDic["m_announce_banner_free_list"] != null) {
                    mAnnounceBannerDao = new MAnnounceBannerDao (responseDataDic ["m_announce_banner_free_list"] as IList);
                    HomeDao.SetMAnnounceBannerDao(responseDataDic["m_announce_banner_free_list"], mAnnounceBannerDao);
                }
                // もっと見る表示情報取得.
                if (responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null)
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(responseDataDic ["m_more_popup_header_list"] as IList);
                    HomeDao.SetMMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"], mMorePopupHeaderDao);
                }
                // namerizukan_features表示情報取得.
                if (responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null) {
                    mFeatureGroupDao = new MFeatureGroupDao(responseDataDic ["m_feature_group"] as Dictionary<string, object>);
                    HomeDao.SetMFeatureGroupDao(responseDataDic["m_feature_group"], mFeatureGroupDao);
                }
                // delicertain_features表示情報取得.
                if (responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null) {
                    mFeatureListDao = new MFeatureListDao(responseDataDic ["m_feature_list"] as Dictionary<string, object>);
                    HomeDao.SetMFeatureListDao(responseDataDic["m_feature_list"], mFeatureListDao);
                }
                // delicertain_features説明文
                if (responseDataDic.ContainsKey("home_caption_list") && responseDataDic["home_caption_list"] != null)
                {
                    // This tab's captions come from home_caption_list and go to the same
                    // HomeDao.SetGstoryCaptionList used by the free layout.
                    HomeDao.SetGstoryCaptionList(responseDataDic ["home_caption_list"] as Dictionary<string, object>);
                }
                // シナリオ選択追加
                if (responseDataDic.ContainsKey("m_scenario_choice_story_list") && responseDataDic["m_scenario_choice_story_list"] != null) {
                    // Scenario-choice banners are kept only here and are not passed to HomeDao.
                    mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao(responseDataDic ["m_scenario_choice_story_list"] as IList);
                }
                // チャレンジ追加
                if (responseDataDic.ContainsKey("highly_recommend_info") && responseDataDic["highly_recommend_info"] != null) {
                    // If the value is not a Dictionary<string, object>, the DTO receives null and
                    // keeps its defaults: id 0 and null strings.
                    highlyRecommendInfoDto = new HighlyRecommendInfoDto(responseDataDic ["highly_recommend_info"] as Dictionary<string, object>);
                }
                if (responseDataDic.ContainsKey("latest_release_story_list") && responseDataDic["latest_release_story_list"] != null) {
                    IList dataList = responseDataDic["latest_release_story_list"] as IList;
                    // The 'as IList' cast yields null for a value that is not a list, and
                    // dataList.Count then throws NullReferenceException, which is not caught. The
                    // same applies to the two lists below.
                    latestReleaseStoryList = new List<StoryInfoDto>(dataList.Count);
                    // Each element must be an IDictionary<string, object>, or the foreach cast
                    // throws InvalidCastException.
                    foreach ( IDictionary<string, object> data in dataList) {
                        latestReleaseStoryList.Add(new StoryInfoDto(data));
                    }
                }
                if (responseDataDic.ContainsKey("past_release_story_info") && responseDataDic["past_release_story_info"] != null)
                {
                    IList dataList = responseDataDic["past_release_story_info"] as IList;
                    // Each past-release entry parses its own nested story_list inside
                    // PastReleaseStoryInfoDto.
                    pastReleaseStoryInfoList = new List<PastReleaseStoryInfoDto>(dataList.Count);
                    foreach (IDictionary<string, object> data in dataList)
                    {
                        pastReleaseStoryInfoList.Add(new PastReleaseStoryInfoDto(data));
                    }
                }
                if (responseDataDic.ContainsKey("new_title_list") && responseDataDic["new_title_list"] != null)
                {
                    IList dataList = responseDataDic["new_title_list"] as IList;
                    newTitleList = new List<int>(dataList.Count);
                    foreach (var data in dataList)
                    {
                        // Convert.ToInt32 accepts boxed numeric types and numeric strings, so a
                        // parsed long 42 becomes 42.
                        newTitleList.Add(System.Convert.ToInt32(data));
                    }
                }

                // チャレンジ追加
                if (responseDataDic.ContainsKey("highly_recommend_info_list") && responseDataDic["highly_recommend_info_list"] != null)
                {
                    IList dataList = responseDataDic["highly_recommend_info_list"] as IList;
                    // A new dictionary is built each time the key is present, so ids from an
                    // earlier response do not carry over.
                    highlyRecommendInfoDic = new Dictionary<int,HighlyRecommendInfoDto>();
                    foreach (var data in dataList)
                    {
                        HighlyRecommendInfoDto highlyRecommendInfoDto = new HighlyRecommendInfoDto((IDictionary<string, object>)data);
                        // Uses indexer assignment instead of Add, so a repeated GstoryId
                        // overwrites rather than throws. With entries for ids 5, 7 and 5, the map
                        // has two keys and id 5 holds the last entry. Entries without gsid all
                        // land under key 0.
                        highlyRecommendInfoDic[highlyRecommendInfoDto.GstoryId] = highlyRecommendInfoDto;
                    }
                }

            }
        }
        catch (KeyNotFoundException ex)
        {
            // Fields assigned before the failure keep their new values. Later keys in the response
            // are not processed.
            Debug.LogError("ホームNEW画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(ex.StackTrace);
        }
    }
}
