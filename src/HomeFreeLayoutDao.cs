/*
 * Turns a home-screen response dictionary into process-wide static state: layout, banners, feature
 * group and list, announce banners, more-popup headers, limited-free story banners,
 * scenario-choice banners, the daily free image names and three help URLs. homeFreeDataDao is the
 * entry point. It handles each key only when the key is present and non-null, so a key absent from
 * a later response keeps the value from an earlier call. Most parsed objects are also passed, with
 * the raw value, to HomeDao setters. The static getters and GetDailyFreeMeetImage read back what
 * was stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class HomeFreeLayoutDao{
    /// <summary>
    /// Set true at the end of homeFreeDataDao, even when the response is null. It stays false if a
    /// KeyNotFoundException interrupts parsing.
    /// </summary>
    private static bool isDone = false;

    private static MHomeLayoutDao mHomeLayoutDao = null;

    private static MHomeLayoutBannerDao mHomeLayoutBannerDao = null;

    // 期間限定公開コンテンツ（無料堀作品）
    private static MHomeLayoutBannerDao mHomeFreeStoryBannerDao = null;

    // シナリオ選択追加
    private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao = null;

    private static MFeatureGroupDao mFeatureGroupDao = null;

    private static MFeatureListDao mFeatureListDao = null;

    private static MAnnounceBannerDao mAnnounceBannerDao = null;

    private static MMorePopupHeaderDao mMorePopupHeaderDao = null;

    /// <summary>
    /// Within this class it is assigned only by SetLayoutData; homeFreeDataDao never touches it.
    /// </summary>
    public static MHomeLayoutDto homeLayoutDto;

    public static MMorePopupHeaderDao MMorePopupHeaderDao{
        get {return HomeFreeLayoutDao.mMorePopupHeaderDao;}
    }

    public static MHomeLayoutDao MHomeLayoutDao{
        get {return HomeFreeLayoutDao.mHomeLayoutDao;}
    }

    public static MHomeLayoutBannerDao MHomeLayoutBannerDao{
        get {return mHomeLayoutBannerDao;}
    }

    // 期間限定公開コンテンツ（無料堀作品）
    public static MHomeLayoutBannerDao MHomeFreeStoryBannerDao{
        get {return mHomeFreeStoryBannerDao;}
    }

    // シナリオ選択追加
    public static MHomeLayoutBannerDao MHomeScenarioChoiceBannerDao{
        get {return mHomeScenarioChoiceBannerDao;}
    }

    public static MFeatureGroupDao MFeatureGroupDao{
        get {return mFeatureGroupDao;}
    }

    public static MFeatureListDao MFeatureListDao{
        get {return mFeatureListDao;}
    }
    /// <summary>
    /// アナウンスバナー情報をゲットする。
    /// </summary>
    /// <value>The m announce banner dao.</value>
    public static MAnnounceBannerDao MAnnounceBannerDao{
        get { return mAnnounceBannerDao;}
    }

    // 恋するフルーツパーラー　今日の無料おみくじ
    private const string DAILY_FREE_ON = "daily_free_image_on";
    /// <summary>
    /// These are the keys SetDailyFreeMeetImage looks for inside the m_home_daily_free
    /// sub-dictionary. Their values land in dailyFreeImageOn and dailyFreeImageOff.
    /// </summary>
    private const string DAILY_FREE_OFF = "daily_free_image_off";
    /// <summary>
    /// These hold bare file names, and GetDailyFreeMeetImage adds the domain. Each stays null until
    /// a response carrying the matching key is parsed.
    /// </summary>
    private static string dailyFreeImageOn;
    private static string dailyFreeImageOff;
    private static string dailyFreeHelpUrl;

    // シナリオ選択追加
    private static string scenarioChoiceHelpUrl;

    // 期間限定公開コンテンツ
    private static string freeStoryHelpUrl;

    /// <summary>
    /// Not assigned anywhere in this class. DailyFree returns whatever other code has stored here.
    /// </summary>
    public static DailyFreeDto mDailyFree;

    // バナーID、トークン開封フラグ
    private static IDictionary<int, bool> isFirstFlag;

    public const int ATION_TYPE_NEWS = 1;

    public static DailyFreeDto DailyFree{
        get{ return mDailyFree;}
    }

    // 期間限定公開コンテンツ
    public static string FreeStoryHelpUrl
    {
        get
        {
            // Replaces null with an empty string on first read, so this getter never returns null.
            // DailyFreeHelpUrl and ScenarioChoiceHelpUrl, by contrast, return null until they are
            // set.
            if (freeStoryHelpUrl == null)
            {
                freeStoryHelpUrl = "";
            }
            return freeStoryHelpUrl;
        }
    }

    // 恋するフルーツパーラー今日の無料おみくじURL
    public static string DailyFreeHelpUrl
    {
        get{return dailyFreeHelpUrl;}
    }

    // シナリオ試読URL
    public static string ScenarioChoiceHelpUrl
    {
        get { return scenarioChoiceHelpUrl; }
    }

    /// <summary>
    /// Picks the on or off file name by the flag and prefixes MasterDao.SRC_DOMAIN. If that file
    /// name was never set, C# concatenation treats null as empty, so the result is the bare domain.
    /// </summary>
    public static string GetDailyFreeMeetImage(bool flag)
    {
        if (flag)
        {
            return MasterDao.SRC_DOMAIN + dailyFreeImageOn;
        }
        else
        {
            return MasterDao.SRC_DOMAIN + dailyFreeImageOff;
        }
    }

    /// <summary>
    /// ホーム画面に必要な情報を保存
    /// </summary>
    /// <param name="mHomeLayoutDto">M home layout dto.</param>
    public static void SetLayoutData(MHomeLayoutDto mHomeLayoutDto){
        HomeFreeLayoutDao.homeLayoutDto = mHomeLayoutDto;
    }

    /// <summary>
    /// 恋するフルーツパーラー_今日の無料おみくじトークン（カード）のフォト開封状態をゲットする
    /// </summary>
    private static void DailyFreeFirstFlagList(){
        // Rebuilds the map from scratch on each call. Dictionary.Add throws ArgumentException if
        // two entries share a DailyFreeId.
        isFirstFlag = new Dictionary<int, bool>();
        foreach(DailyFreeListDto dailyFreeListDto in DailyFree.dailyFreeList){
            isFirstFlag.Add(dailyFreeListDto.DailyFreeId, dailyFreeListDto.IsFirstFlag);    
        }
    }

    /// <summary>
    /// 恋するフルーツパーラー_今日の無料おみくじのジャケット画像のURIを設定
    /// </summary>
    /// <param name="dataList">Data list.</param>
    private static void SetDailyFreeMeetImage(Dictionary<string, object> dataList){
        // Scans every pair instead of indexing, so either key may be absent, and an absent key
        // leaves the previous value in place. A null dataList makes the foreach throw
        // NullReferenceException. The caller passes null when the value is not a
        // Dictionary<string, object>, and its catch does not handle that exception.
        foreach (KeyValuePair<string, object> pair in dataList) {
            if(pair.Key == DAILY_FREE_ON){
                dailyFreeImageOn = (string)pair.Value;
            }else if(pair.Key == DAILY_FREE_OFF){
                dailyFreeImageOff = (string)pair.Value;
            }
        }
    }

    /// <summary>
    /// ホーム画面取得
    /// </summary>
    /// <param name="responseDataDic">Response data dic.</param>
    public static void homeFreeDataDao(IDictionary<string, object> responseDataDic){
        // Only KeyNotFoundException is caught and logged. Other exceptions, such as invalid casts,
        // propagate to the caller and leave isDone unchanged.
        try
        {
            // A null response skips all parsing but still reaches the line that sets isDone.
            if (responseDataDic != null) { 
                //============================================================
                // ホーム画面取得.
                //============================================================
                // エリア表示情報取得.
                if (responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null) {
                    // The same value goes both to the new DAO, cast as IList, and raw to HomeDao,
                    // so HomeDao receives the data this class keeps. The 'as IList' cast yields
                    // null if the value is some other type.
                    mHomeLayoutDao = new MHomeLayoutDao (responseDataDic ["m_home_layout_list"] as IList);
                    HomeDao.SetMHomeLayoutDao(responseDataDic["m_home_layout_list"], mHomeLayoutDao);
                }
                // バナー情報取得.
                if (responseDataDic.ContainsKey("m_home_layout_banner_free_list") && responseDataDic["m_home_layout_banner_free_list"] != null) {
                    // Reads the free-tab key m_home_layout_banner_free_list. NewTabDao reads
                    // m_home_layout_banner for the same HomeDao setter.
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao (responseDataDic ["m_home_layout_banner_free_list"] as IList);
                    HomeDao.SetMHomeLayoutBanner(responseDataDic["m_home_layout_banner_free_list"], mHomeLayoutBannerDao);
                }
                // namerizukan_features表示情報取得.
                if (responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null) {
                    // Feature group and feature list arrive as dictionaries rather than lists,
                    // hence the Dictionary<string, object> cast.
                    mFeatureGroupDao = new MFeatureGroupDao(responseDataDic ["m_feature_group"] as Dictionary<string, object>);
                    HomeDao.SetMFeatureGroupDao(responseDataDic["m_feature_group"], mFeatureGroupDao);
                }
                // delicertain_features表示情報取得.
                if (responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null) {
                    mFeatureListDao = new MFeatureListDao(responseDataDic ["m_feature_list"] as Dictionary<string, object>);
                    HomeDao.SetMFeatureListDao(responseDataDic["m_feature_list"], mFeatureListDao);
                }
                // delicertain_features説明文
                if (responseDataDic.ContainsKey("feature_caption_list") && responseDataDic["feature_caption_list"] != null)
                {
                    // Up to three caption dictionaries are passed to HomeDao.SetGstoryCaptionList
                    // per response, in this order: features, free stories, scenario choice.
                    HomeDao.SetGstoryCaptionList(responseDataDic["feature_caption_list"] as Dictionary<string, object>);
                }
                // アナウンスバナー
                if (responseDataDic.ContainsKey("m_announce_banner_free_list") && responseDataDic["m_announce_banner_free_list"] != null)
                {
                    mAnnounceBannerDao = new MAnnounceBannerDao(responseDataDic ["m_announce_banner_free_list"] as IList);
                    HomeDao.SetMAnnounceBannerDao(responseDataDic["m_announce_banner_free_list"], mAnnounceBannerDao);
                }
                // 期間限定公開コンテンツ
                if (responseDataDic.ContainsKey("m_all_free_story_list") && responseDataDic["m_all_free_story_list"] != null) {
                    // Free-story banners, like the scenario-choice banners below, are kept only in
                    // this class and are not handed to HomeDao, unlike the layout banners.
                    mHomeFreeStoryBannerDao = new MHomeLayoutBannerDao(responseDataDic ["m_all_free_story_list"] as IList);
                }
                if (responseDataDic.ContainsKey("m_all_free_story_caption_list") && responseDataDic["m_all_free_story_caption_list"] != null)
                {
                    HomeDao.SetGstoryCaptionList(responseDataDic["m_all_free_story_caption_list"] as Dictionary<string, object>);
                }

                if (responseDataDic.ContainsKey("m_scenario_choice_story_list") && responseDataDic["m_scenario_choice_story_list"] != null) {
                    mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao(responseDataDic ["m_scenario_choice_story_list"] as IList);
                }
                if (responseDataDic.ContainsKey("m_scenario_choice_story_caption_list") && responseDataDic["m_scenario_choice_story_caption_list"] != null)
                {
                    HomeDao.SetGstoryCaptionList(responseDataDic["m_scenario_choice_story_caption_list"] as Dictionary<string, object>);
                }

                // もっと見るポップアップ
                if (responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null)
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(responseDataDic ["m_more_popup_header_list"] as IList);
                    HomeDao.SetMMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"], mMorePopupHeaderDao);
                }

                // 恋するフルーツパーラー_今日の無料おみくじのジャケット画像を設定
                if (responseDataDic.ContainsKey("m_home_daily_free") && responseDataDic["m_home_daily_free"] != null){
                    SetDailyFreeMeetImage(responseDataDic["m_home_daily_free"] as Dictionary<string, object>);
                }
                // 恋するフルーツパーラー_今日の無料おみくじ　urlゲット
                if (responseDataDic.ContainsKey("daily_free_help_url") &&  responseDataDic["daily_free_help_url"]!= null){
                    // Direct casts are used for the URLs. A present non-string value throws
                    // InvalidCastException, which escapes the KeyNotFoundException handler.
                    dailyFreeHelpUrl = (string)responseDataDic["daily_free_help_url"];
                }
                // シナリオ選択試読　urlゲット
                if (responseDataDic.ContainsKey("scenario_choice_help_url") && responseDataDic["scenario_choice_help_url"] != null)
                {
                    scenarioChoiceHelpUrl = (string)responseDataDic["scenario_choice_help_url"];
                }
                // 期間限定公開コンテンツ　urlゲット
                if (responseDataDic.ContainsKey("free_story_help_url") && responseDataDic["free_story_help_url"] != null)
                {
                    freeStoryHelpUrl = (string)responseDataDic["free_story_help_url"];
                }
            }
            // Sits after the null check, so an empty or null response also counts as done.
            isDone = true;
        }
        catch (KeyNotFoundException ex)
        {
            // A KeyNotFoundException is logged as a response shape that does not match. isDone
            // stays false, and any fields assigned before the failure keep their new values.
            Debug.LogError("ホームNEW画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(ex.StackTrace);
        }
    }
}
