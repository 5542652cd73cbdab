/*
 * Loads my-page data once from a web API and exposes it through static properties: the
 * questionnaire deadline and count, the news date, the subscription end date, and three social
 * link images and URLs. Using must run first. The date and count getters call init, which only
 * logs an error if loading has not finished and still returns the current value. The same response
 * also fills CampaignTitleListDao.campaignDataDic, but only while that dictionary is null. Reset
 * clears isDone so the next Using fetches again, but fields absent from a new response keep their
 * old values.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


public class MyPageDao
{
	#region パブリック
	/// <summary>
	/// アンケート回答期間終了日時（YYYY/mm/dd h:m:s）　アンケート回答済みの場合はnull
	/// </summary>
	public static string EnquateDate {
		get
		{
			init();
			return mEnquateDate;
		}
	}

	/// <summary>
	/// お知らせの日時　お知らせがない場合はnull
	/// </summary>
	public static string NewsTopicsDate
	{
		get
		{
			init();
			return mNewsTopicsDate;
		}
	}

	/// <summary>
	/// アンケート回答可能回数
	/// </summary>
	public static int EnquateCount
	{
		get
		{
			init();
			return mEnquateCount;
		}
	}

	/// <summary>
	/// プレミアム会員の場合はその会員の有効期限を表示する
	/// </summary>
	public static string SubscriptionEndDate
	{
		get
		{
			init();
			return mSubscriptionEndDate;
		}
	}

	/// <summary>
	/// LINEリンクのイメージ画像のパス
	/// </summary>
	public static string LineLinkImg
	{
		get
		{
			// The image getters prefix MasterDao.SRC_DOMAIN to the relative path and skip init.
			// Before loading, they return the domain alone, because concatenating null adds
			// nothing.
			return MasterDao.SRC_DOMAIN + mLineLinkImg; 
		}
	}

	/// <summary>
	/// サイトリンクのイメージ画像のパス
	/// </summary>
	public static string SiteLinkImg
	{
		get
		{
			return MasterDao.SRC_DOMAIN + mSiteLinkImg;
		}
	}

	/// <summary>
	/// ツイッターリンクのイメージ画像のパス
	/// </summary>
	public static string TwitterLinkImg
	{
		get
		{
			return MasterDao.SRC_DOMAIN + mTwitterLinkImg;
		}
	}

	/// <summary>
	/// LINEリンクのリンク先URL
	/// </summary>
	public static string LineLinkUrl
	{
		get
		{
			// The URL getters return null until Using has read link_list.
			return mLineLinkUrl;
		}
	}

	/// <summary>
	/// サイトリンクのリンク先URL
	/// </summary>
	public static string SiteLinkUrl
	{
		get
		{
			return mSiteLinkUrl;
		}
	}

	/// <summary>
	/// ツイッターリンクのリンク先URL
	/// </summary>
	public static string TwitterLinkUrl
	{
		get
		{
			return mTwitterLinkUrl;
		}
	}

	#endregion



	#region private
	static bool isDone = false;

	/// <summary>
	/// アンケート回答期間終了日時（YYYY/mm/dd h:m:s）　アンケート回答済みの場合はnull
	/// </summary>
	static string mEnquateDate = null;

	// お知らせの日時
	static string mNewsTopicsDate = null;

	/// <summary>
	/// アンケート回答可能回数
	/// </summary>
	static int mEnquateCount = 0;

	/// <summary>
	/// プレミアム会員の場合はその会員の有効期限を表示する
	/// </summary>
	static string mSubscriptionEndDate = null;

	/// <summary>
	/// LINEリンクのイメージ画像のパス
	/// </summary>
	static string mLineLinkImg;

	/// <summary>
	/// サイトリンクのイメージ画像のパス
	/// </summary>
	static string mSiteLinkImg;

	/// <summary>
	/// ツイッターリンクのイメージ画像のパス
	/// </summary>
	static string mTwitterLinkImg;

	/// <summary>
	/// LINEリンクのリンク先URL
	/// </summary>
	static string mLineLinkUrl;

	/// <summary>
	/// サイトリンクのリンク先URL
	/// </summary>
	static string mSiteLinkUrl;

	/// <summary>
	/// ツイッターリンクのリンク先URL
	/// </summary>
	static string mTwitterLinkUrl;


	/// <summary>
	/// Only warns. It neither loads nor waits, so callers that read too early get defaults such as
	/// null or 0.
	/// </summary>
	static void init()
	{
		if (!isDone)
		{
			Debug.LogError("MyPageDaoへのアクセスはUsing後!!");
		}
	}
	#endregion private


	public static IEnumerator Using()
	{
		// Once loaded, later calls return at once without a request until Reset is called.
		if (isDone)
		{
			yield break;
		}

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/get_mypage_api.php", null, (string response) => {
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response ends without setting isDone, so the next call retries.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		IDictionary<string, object> dataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;


		if (dataDic != null)
		{
			// Each value is copied only when its key is present and non-null. An absent key keeps
			// the previous value, so a null deadline can also mean it was never set.
			if (dataDic.ContainsKey("enquate_date") && dataDic["enquate_date"] != null)
			{
				mEnquateDate = (string)dataDic["enquate_date"];
			}


			if (dataDic.ContainsKey("news_topics_date") && dataDic["news_topics_date"] != null)
			{
				mNewsTopicsDate = (string)dataDic["news_topics_date"];
			}


			if (dataDic.ContainsKey("enquate_count") && dataDic["enquate_count"] != null)
			{
				mEnquateCount = Convert.ToInt32(dataDic["enquate_count"]);
			}


			if (dataDic.ContainsKey("subscription_end_date") && dataDic["subscription_end_date"] != null)
			{
				mSubscriptionEndDate = (string)dataDic["subscription_end_date"];
			}


			if (dataDic.ContainsKey("campaign_list") && dataDic["campaign_list"] != null)
			{
				IDictionary<string, object> campaignDic = dataDic["campaign_list"] as Dictionary<string, object>;
				IList<int> keyList = new List<int>();

				// Campaign data is built only when the shared dictionary is still null, so reloads
				// after Reset never replace it. Each JSON key is a numeric string read with
				// int.Parse; for example, "3" becomes key 3, which maps to its list of
				// CampaignTitleListDto.
				if (CampaignTitleListDao.campaignDataDic == null)
				{
					CampaignTitleListDao.campaignDataDic = new Dictionary<int, IList<CampaignTitleListDto>>();
					foreach (KeyValuePair<string, object> kvp in campaignDic)
					{
						keyList.Add(int.Parse(kvp.Key));
						IList campainList = kvp.Value as IList;
						List<CampaignTitleListDto> campaignDtoList = new List<CampaignTitleListDto>(campainList.Count);
						foreach (IDictionary<string, object> data in campainList)
						{
							campaignDtoList.Add(new CampaignTitleListDto(data));
						}
						CampaignTitleListDao.campaignDataDic.Add(int.Parse(kvp.Key), campaignDtoList);
					}
				}
			}


			if (dataDic.ContainsKey("link_list") && dataDic["link_list"] != null)
			{
				IDictionary<string, object> linkDic = dataDic["link_list"] as Dictionary<string, object>;

				// link_list must contain all six keys. Indexing a missing one throws out of the
				// coroutine before isDone is set.
				mLineLinkImg = (string)linkDic["line_link_image"];
				mSiteLinkImg = (string)linkDic["site_link_image"];
				mTwitterLinkImg = (string)linkDic["twitter_link_image"];
				mLineLinkUrl = (string)linkDic["line_link_url"];
				mSiteLinkUrl = (string)linkDic["site_link_url"];
				mTwitterLinkUrl = (string)linkDic["twitter_link_url"];
			}


		}


		// Reached for any non-empty response, even one that did not parse to a dictionary.
		isDone = true;
	}

	public static void Reset()
	{
		isDone = false;
	}
}
