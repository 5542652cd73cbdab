/*
 * Takes an already-deserialized home response and, for each known key that is present and
 * non-null, builds the matching master-data wrapper, keeps it in a static field and hands both the
 * raw value and the wrapper to HomeDao. Keys that are missing or null leave the earlier static
 * value untouched. A getter can therefore return data from an earlier response, or null if no
 * response has carried its key yet. The static getters only read these fields, and nothing here
 * sends a request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using SolteDor;

public class FeatureTabDao
{
    /// <summary>
    /// 遷移済みかどうかのフラグ
    /// </summary>
    private static bool isDone;

    /// <summary>
    /// ホーム画面に必要なデータを格納
    /// </summary>
    private static MHomeLayoutDao mHomeLayoutDao;

    /// <summary>
    /// お知らせ画像データを格納
    /// </summary>
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao;

    /// <summary>
    /// お知らせ画像データを格納
    /// </summary>
    private static MAnnounceBannerDao mAnnounceBannerDao;

    /// <summary>
    /// 機能一覧の上にあるタグを格納
    /// </summary>
    private static MMorePopupHeaderDao mMorePopupHeaderDao;

    /// <summary>
    /// 機能グループ名を格納
    /// </summary>
    private static MFeatureGroupDao mFeatureGroupDao;

    /// <summary>
    /// 機能一覧名を格納
    /// </summary>
    private static MFeatureListDao mFeatureListDao;

    /// <summary>
    /// 「ホーム画面に必要なデータを格納」の取得だが、型が違うので別で用意
    /// </summary>
    private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao;

    /// <summary>
    /// ホーム画面に必要なデータを格納
    /// </summary>
    public static MHomeLayoutDao MHomeLayoutDao
    {
        get
        {
            return FeatureTabDao.mHomeLayoutDao;
        }
    }

    /// <summary>
    /// お知らせ画像データを格納
    /// </summary>
    public static MHomeLayoutBannerDao MHomeLayoutBannerDao
    {
        get
        {
            return FeatureTabDao.mHomeLayoutBannerDao;
        }
    }
    /// <summary>
    /// お知らせ画像データを格納
    /// </summary>
    public static MAnnounceBannerDao MAnnounceBannerDao
    {
        get
        {
            return FeatureTabDao.mAnnounceBannerDao;
        }
    }

    /// <summary>
    /// 機能一覧の上にあるタグを格納
    /// </summary>
    public static MMorePopupHeaderDao MMorePopupHeaderDao
    {
        get
        {
            return FeatureTabDao.mMorePopupHeaderDao;
        }
    }

    /// <summary>
    /// 機能グループ名を格納
    /// </summary>
    public static MFeatureGroupDao MFeatureGroupDao
    {
        get
        {
            return FeatureTabDao.mFeatureGroupDao;
        }
    }

    /// <summary>
    /// 機能一覧名を格納
    /// </summary>
    public static MFeatureListDao MFeatureListDao
    {
        get
        {
            return FeatureTabDao.mFeatureListDao;
        }
    }

    /// <summary>
    /// Returns the scenario choice banner data, stored under the banner wrapper type; it stays null
    /// until a response containing m_scenario_choice_story_list has been processed.
    /// </summary>
    public static MHomeLayoutBannerDao MHomeScenarioChoiceBannerDao
    {
        get
        {
            return FeatureTabDao.mHomeScenarioChoiceBannerDao;
        }
    }


    /// <summary>
    /// Takes the deserialized home response and only distributes its parts; the request itself is
    /// made elsewhere.
    /// </summary>
    public static void homeFeatureDataDao(IDictionary<String, Object> responseDataDic)
    {
        try
        {
            if (responseDataDic != null)
            {
                if (responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null)
                {
                    // The as-cast turns a value that is not a list into null, so the
                    // MHomeLayoutDao constructor receives null rather than the cast throwing.
                    mHomeLayoutDao = new MHomeLayoutDao(responseDataDic["m_home_layout_list"] as IList);
                    // HomeDao is handed the same MHomeLayoutDao instance that the getter above
                    // returns, together with the raw list it was built from.
                    HomeDao.SetMHomeLayoutDao(responseDataDic["m_home_layout_list"], FeatureTabDao.mHomeLayoutDao);
                }
                if (responseDataDic.ContainsKey("m_home_layout_banner") && responseDataDic["m_home_layout_banner"] != null)
                {
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao(responseDataDic["m_home_layout_banner"] as IList);
                    HomeDao.SetMHomeLayoutBanner(responseDataDic["m_home_layout_banner"], FeatureTabDao.mHomeLayoutBannerDao);
                }
                if (responseDataDic.ContainsKey("m_announce_banner_feature_list") && responseDataDic["m_announce_banner_feature_list"] != null)
                {
                    mAnnounceBannerDao = new MAnnounceBannerDao(responseDataDic["m_announce_banner_feature_list"] as IList);
                    HomeDao.SetMAnnounceBannerDao(responseDataDic["m_announce_banner_feature_list"], FeatureTabDao.mAnnounceBannerDao);
                }
                if (responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null)
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"] as IList);
                    HomeDao.SetMMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"], FeatureTabDao.mMorePopupHeaderDao);
                }
                if (responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null)
                {
                    // Unlike the four list-shaped entries above, feature groups arrive as a JSON
                    // object, so the value is cast to Dictionary; any other shape reaches the
                    // constructor as null.
                    mFeatureGroupDao = new MFeatureGroupDao(responseDataDic["m_feature_group"] as Dictionary<String, Object>);
                    HomeDao.SetMFeatureGroupDao(responseDataDic["m_feature_group"], FeatureTabDao.mFeatureGroupDao);
                }
                if (responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null)
                {
                    mFeatureListDao = new MFeatureListDao(responseDataDic["m_feature_list"] as Dictionary<String, Object>);
                    HomeDao.SetMFeatureListDao(responseDataDic["m_feature_list"], FeatureTabDao.mFeatureListDao);
                }

                //限界LV作中追加
                if (responseDataDic.ContainsKey("home_caption_list") && responseDataDic["home_caption_list"] != null)
                {
                    // The caption dictionary gets no wrapper or static field here and goes
                    // straight to HomeDao, the same setter HomeCaptionDao calls with its own
                    // request.
                    HomeDao.SetGstoryCaptionList(responseDataDic["home_caption_list"] as Dictionary<String, Object>);
                }

                //選択肢位置変更バナー
                if (responseDataDic.ContainsKey("m_scenario_choice_story_list") && responseDataDic["m_scenario_choice_story_list"] != null)
                {
                    // Scenario choice entries reuse the banner wrapper type but, unlike the other
                    // entries, are kept only in this class and are not passed to HomeDao.
                    mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao(responseDataDic["m_scenario_choice_story_list"] as IList);
                }
            }
            // Sits outside the null check, so the flag is set even when responseDataDic is null.
            isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            // Only KeyNotFoundException is handled here; exceptions of any other type reach the
            // caller.
            Debug.LogError("ホーム画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }
}
