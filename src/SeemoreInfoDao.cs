/*
 * Fetches the home "see more" data and hands each recognized section of the reply to HomeDao,
 * keeping the data objects it builds in static fields. Each known key builds a data object from
 * its value, and most are passed to HomeDao together with the raw value. Unknown keys are ignored,
 * and a failed request returns without changing anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class SeemoreInfoDao
{
    private static bool isDone;
    private static MHomeLayoutDao mHomeLayoutDao;

    /// <summary>
	/// ホームレイアウトバナー情報
	/// </summary>
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao;

    /// <summary>
	/// お知らせバナー告知画像情報
	/// </summary>
    private static MAnnounceBannerDao mAnnounceBannerDao;

    /// <summary>
	/// 追加ポップアップヘッダー情報
	/// </summary>
    private static MMorePopupHeaderDao mMorePopupHeaderDao;


    /// <summary>
	/// 特集グループ情報
	/// </summary>
    private static MFeatureGroupDao mFeatureGroupDao;

    /// <summary>
	/// 特集リスト情報
	/// </summary>
    private static MFeatureListDao mFeatureListDao;
	
	
	/// <summary>
	/// シナリオ選択バナー
	/// </summary>
	private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao;

	
    /// <summary>
    /// sendDic is passed to the API unchanged, so the caller decides the request parameters.
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api(
            "/api/get_seemore_info_api.php",
            sendDic,
            response =>
            {
                responseData = response;
            },
            true,
            null);
        while (process.MoveNext())
            yield return null;

		// API通信失敗の場合は処理を上げて、HomeCampaignController側でAPI通信失敗の処理を行う
		if(string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

        IDictionary<string, object> Dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            // Sections are handled in the order the reply lists them. A key present in the reply
            // replaces that section's static object, while absent keys keep objects from earlier
            // calls.
            foreach (var i in Dic)
            {
                // ホームレイアウトデータ
                if (i.Key == "m_home_layout_list" && i.Value != null)
                {
                    // A value that is not a list becomes null through the as cast before it
                    // reaches the constructor.
                    mHomeLayoutDao = new MHomeLayoutDao(i.Value as IList);
                    HomeDao.SetMHomeLayoutDao(i.Value, mHomeLayoutDao);
                }
                else if (i.Key == "m_home_layout_banner" && i.Value != null)// ホームレイアウトバナーデータ
                {
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao(i.Value as IList);
                    HomeDao.SetMHomeLayoutBanner(i.Value, mHomeLayoutBannerDao);
                }
                else if (i.Key == "m_announce_banner_feature_list")// お知らせバナー告知画像
                {
                    // 該当データがなかったらnullを返ってきます。
                    // List<object>にキャストしようとすると、よきに回らず、キャスト失敗してしまう。
                    // ※コンバート通ればnullを返るが、よきせぬnullとnullではないものが混ざってしまう為、
                    //   nullの場合は除外
                    mAnnounceBannerDao = new MAnnounceBannerDao(i.Value as IList);
                    HomeDao.SetMAnnounceBannerDao(i.Value, mAnnounceBannerDao);
                }
                else if (i.Key == "m_more_popup_header_list" && i.Value != null)// 追加ポップアップヘッダー
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(i.Value as IList);
                    HomeDao.SetMMorePopupHeaderDao(i.Value, mMorePopupHeaderDao);
                }
                else if (i.Key == "m_feature_group" && i.Value != null)// 特集グループ
                {
                    // Feature group and feature list arrive as JSON objects, not arrays, so they
                    // are cast to dictionaries.
                    mFeatureGroupDao = new MFeatureGroupDao(i.Value as Dictionary<string, object>);
                    HomeDao.SetMFeatureGroupDao(i.Value, mFeatureGroupDao);
                }
                else if (i.Key == "m_feature_list" && i.Value != null)// 特集リスト
                {
                    mFeatureListDao = new MFeatureListDao(i.Value as Dictionary<string, object>);
                    HomeDao.SetMFeatureListDao(i.Value, mFeatureListDao);
                }
				else if (i.Key == "home_caption_list" && i.Value != null) // キャプションほか 
                {
                    // Captions go straight to HomeDao, and no local copy is kept.
                    HomeDao.SetGstoryCaptionList(i.Value as Dictionary<string, object>);
                }
                else if (i.Key == "m_scenario_choice_story_list") // シナリオ選択バナー
                {
                    // Handled even when the value is null. The result is kept only in this class's
                    // static field, and nothing is passed to HomeDao for it.
                    mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao(i.Value as IList);
                }
            }
        }
        catch (KeyNotFoundException ex)
        {
            // Only KeyNotFoundException is caught and logged; other exceptions from the
            // constructors or HomeDao propagate out of the coroutine.
            Debug.LogError("キャンペーンデータ取得失敗（インターフェースが異なる）");
            Debug.LogError(ex.StackTrace);
        }
    }
}
