/*
 * Keeps the app's master data and server configuration in static state and builds resource URLs
 * from it. CheckConfigData reads the source domain, cache settings and path templates from the
 * config section of an API response. CheckCommonMasterData rebuilds the master table DAOs from the
 * common master section. Both leave earlier values in place for keys the response lacks.
 * SetPathUrl combines these by appending a cache parameter, prefixing a path template for bare
 * file names and prepending the source domain. Using, Reset and isTimeout track whether data was
 * fetched and how old it is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterDao
{
	/// <summary>
	/// Member names are used as strings, via ToString, to look up the src_file_path and cache_type
	/// config dictionaries, so renaming a member changes which config entry it finds.
	/// </summary>
	public enum KEY
	{
		none = 0,
		common,
		m_home_announce_banner,
		m_home_feature_layout_group,
		m_home_layout,
		m_home_layout_new_gstory,
		m_title,
		m_chara,
		m_title_announce_banner,
		m_title_layout,
		m_gstory,
		m_album,
		m_bgm,
		m_illust,
		m_movie,
		m_voice_file,
		m_dlc_version,
		m_more_popup_header,
		m_top_image,
		m_bundle,
		m_bundle_get_item,
		m_daily_free,
		m_daily_free_chara,
		m_vote,
		m_vote_announce_banner,
		m_vote_chara,
		m_vote_fever,
		m_vote_help,
		m_vote_event,
		m_novel,
		m_profile_image,
		m_coupon,
		album_type,
		all_chapter_no,
		back_gstory_id,
		before_point,
		beginner_item_sale_flag,
		bundle_id,
		bundle_story_popup_caption,
		caption,
		chapter_clear_type,
		chapter_exchange_flag,
		chapter_exchange_item_id,
		chapter_id,
		chapter_name,
		chapter_no,
		chapter_point,
		chapter_reward_flag,
		chapter_story_type,
		contains_flag,
		continue_chapter_id,
		continue_chapter_no,
		continue_scenario_id,
		count,
		coupon_type,
		display_comment,
		display_flag,
		download_file_name,
		end_date,
		exchange_item_id,
		favorite_flag,
		file_size,
		first_exchange_story_flag,
		first_scenario_id,
		gstory_id,
		gstory_name,
		hours,
		image_url,
		lp_url,
		m_get_item_id,
		max_page,
		member_free_flag,
		minutes,
		my_review,
		name,
		next_chapter_id,
		next_chapter_story_type,
		next_gstory_exchange_point_number,
		next_gstory_id,
		next_release_time,
		next_scenario_id,
		no_subscription_exchange_flag,
		now_chapter_no,
		now_time,
		play_limit_time,
		point,
		prologu_gstory_id,
		release_flag,
		release_type,
		review_list,
		reward_enable_play_flag,
		reward_flag,
		sale_before_point,
		sale_time_limit,
		sale_time_limit_now,
		scenario_id,
		script_id,
		secret_flag,
		special_info_flag,
		start_date,
		story_coupon_list,
		story_detail_history_flag,
		story_ex_comp_flag,
		story_exchange_flag,
		thumbnail_file_name,
		thumnail_file_name,
		time_sale_flag,
		title_id,
		title_name,
		touch_voice_info,
		trial_story_flag,
		voice_file_name,
	};

	/// <summary>
	/// Names the inner entry under a KEY in those same config dictionaries; these names are also
	/// matched as strings.
	/// </summary>
	public enum SUB_KEY
	{
		none = 0,
		weekly,
		persistent,
		myroom,
		image_file_name,
		thumbnail_file_name,
		download_file_name,
		introduction_file_name,
		button_image_file_name,
		chara_image_file_name,
		chara_introduction_image_file_name,
		file_data,
		file_path,
		icon_image_file_name,
		common_file_name,
		background_image_file_name,
	};

	public enum YesNo { No = 0, Yes = 1 };
	public enum MyroomStatus { Active = 0, Guest = 1, NonSubscription = 2, TrialFinish = 3, WithinOneMonth = 4, OverOneMonth = 5 };
	public enum MyroomPopupFlag { Normal = 0, JustBeforeWeek = 1 };
	public enum MyRoomSetting { Bgm = 4 };
	public enum MyRoomSceneMessage { EventGacha = 2 };
	public enum MCharaImageListFaceType { Normal = 1 };
	public static class PushSetting { public const int idalendobreak = NotificationSettingPopup.ENDOFBREAK_NOTIFICATION_TYPE; }

	/// <summary>
	/// Set at the end of Using and cleared by Reset; while it is true, Using returns without a
	/// request.
	/// </summary>
	private static bool isDone = false;	// 処理終了のフラグ
	/// <summary>
	/// Kept between calls to CheckCommonMasterData. A response without the tutorial list therefore
	/// refills titleSchemeList from the last list received.
	/// </summary>
	private static IDictionary<string, object> tutorial_dic = null;
	public static string loadingIconName = "";
	public static int tibiIconNum = 0;

	// マスターデータ（MDao）類
	/// <summary>
	/// M_タイトル DAO
	/// </summary>
	private static MTitleDao mTitleDao = null;

	/// <summary>
	/// m_ページ DAO
	/// </summary>
	private static MTitleLayoutDao mTitlePageDao = null;

	/// <summary>
	/// M_キャラ DAO 
	/// </summary>
	private static MCharaDao mCharaDao = null;

	/// <summary>
	/// m_ノベル DAO
	/// </summary>
	private static MGstoryDao mGstoryDao = null;

	/// <summary>
	/// M_タグ DAO
	/// </summary>
	private static MTagDao mTagDao = null;

	/// <summary>
	/// m_ジャンル DAO
	/// </summary>
	private static MGenreDao mGenreDao = null;

	/// <summary>
	/// m_セット DAO
	/// </summary>
	private static MBundleDao mBundleDao = null;

	/// <summary>
	/// m_セットアイテム　DAO
	/// </summary>
	private static MBundleGetItemDao mBundleGetItemDao = null;

	/// <summary>
	/// r_ページ_タグ	DAO
	/// </summary>
	private static RTitleTagDao rTitleTagDao = null;

	/// <summary>
	/// r_ノベル_タグ	DAO
	/// </summary>
	private static RGstoryTagDao rGstoryTagDao = null;

	/// <summary>
	/// m_top_image DAO
	/// </summary>
	private static MTopImageDao mTopImageDao = null;

	/// <summary>
	/// M_タイトル　お知らせ Dao
	/// </summary>
	private static MTitleAnnounceBannerDao mTitleAnnounceBannerDao = null;

	/// <summary>
	/// M ■ページのタイトル画像マスタ Dao
	/// </summary>
	private static MTitleIntroductionLabelDao mTitleIntroductionLabelDao = null;

	/// <summary>
	/// m_小説 DAO
	/// </summary>
	private static MNovelDao mNovelDao = null;

	/// <summary>
	/// m_プロフィール画像マスター DAO
	/// </summary>
	private static MProfileImageDao mProfileImageDao = null;

	/// <summary>
	/// Shared singleton that CheckCommonMasterData fills from the m_function_l and m_function_s
	/// lists.
	/// </summary>
	static FunctionDao functionDao = null;

	// プロパティ
	public static MTitleDao MTitleDao
	{
		get { return mTitleDao; }
	}

	public static MTitleLayoutDao MTitlePageDao
	{
		get { return mTitlePageDao; }
	}

	public static MCharaDao MCharaDao
	{
		get { return mCharaDao; }
	}

	public static MGstoryDao MGstoryDao
	{
		get { return mGstoryDao; }
	}

	public static MTagDao MTagDao
	{
		get { return mTagDao; }
	}

	public static MGenreDao MGenreDao
	{
		get { return mGenreDao; }
	}

	public static MBundleDao MBundleDao
	{
		get { return mBundleDao; }
	}

	public static MBundleGetItemDao MBundleGetItemDao
	{
		get { return mBundleGetItemDao; }
	}

	public static RTitleTagDao RTitleTagDao
	{
		get { return rTitleTagDao; }
	}

	public static RGstoryTagDao RGstoryTagDao
	{
		get { return rGstoryTagDao; }
	}

	public static MTopImageDao MTopImageDao
	{
		get { return mTopImageDao; }
	}

	public static MTitleAnnounceBannerDao MTitleAnnounceBannerDao
	{
		get { return mTitleAnnounceBannerDao; }
	}

	public static MTitleIntroductionLabelDao MTitleIntroductionLabelDao
	{
		get { return mTitleIntroductionLabelDao; }
	}

	public static MNovelDao MNovelDao
	{
		get { return mNovelDao; }
	}

	public static MProfileImageDao MProfileImageDao
	{
		get { return mProfileImageDao; }
	}

	/// <summary>
	/// m_function* 系のDao
	/// </summary>
	public static FunctionDao FunctionDao
	{
		get { return functionDao; }
	}

	// マスターデータ（変数）
	private static string mSrcDomain;
	private static string mFooterVipMessage;

	public static string mPolicyVersion;

	/// <summary>
	/// キャッシュ保持日数
	/// </summary>
	private static int mCacheKeepDays = 0;

	/// <summary>
	/// ストーリーリソースのキャッシュ保持日数
	/// </summary>
	private static int mCacheStoryResourceKeepDays = 0;

	/// <summary>
	/// キャッシュ保持容量(MB)
	/// </summary>
	private static long mCacheSizeLimit = 0;

	/// <summary>
	/// キャッシュ対象画像判別パラメータ
	/// </summary>
	private static string mCacheTypeParamName;

	/// <summary>
	/// データのリフレッシュ日時
	/// </summary>
	private static DateTime refreshDate;

	/// <summary>
	/// キャッシュ対象決定 Json
	/// </summary>
	private static Dictionary<string, object> mCacheType;

	/// <summary>
	/// ソース マスター
	/// </summary>
	private static Dictionary<string, object> mSrcFilePath;

	/// <summary>
	/// チュートリアル対象タイトルIDとスキーム名の一覧
	/// </summary>
	private static Dictionary<int, string> titleSchemeList = null;

	/// <summary>
	/// VaPlトランスファーボタンの表示フラグ
	/// </summary>
	private static int mShowVaplTransferButton = 0;

	private static bool firstFlag; // 初回表示か

	// プロパティ
	public static string SRC_DOMAIN
	{
		// Null until CheckConfigData has seen src_domain; SetPathUrl prepends it to every URL it
		// builds.
		get { return mSrcDomain; }
	}

	public static string FooterVipMessage
	{
		get
		{
			// The config holds line breaks as a backslash followed by n, and these become real
			// newlines. A null or empty message gives an empty string.
			if (!string.IsNullOrEmpty(mFooterVipMessage))
			{
				// Json内での改行除去
				return mFooterVipMessage.Replace("\\n", "\n");
			}
			return "";
		}
	}

	public static string MPolicyVersion
	{
		get { return mPolicyVersion; }
	}

	public static int MCacheKeepDays
	{
		get { return mCacheKeepDays; }
	}

	public static int MCacheStoryResourceKeepDays
	{
		get { return mCacheStoryResourceKeepDays; }
	}

	public static long MCacheSizeLimit
	{
		get { return mCacheSizeLimit; }
	}

	public static string MCacheTypeParamName
	{
		get { return mCacheTypeParamName; }
	}

	public static Dictionary<int, string> TitleSchemeList
	{
		get { return titleSchemeList; }
	}

	public static int MShowVaplTransferButton
	{
		get { return mShowVaplTransferButton; }
	}
	
	/// <summary>
	/// コルーチンによるWebAPIアクセス
	/// </summary>
	public static IEnumerator Using(bool loading=true)
	{
		// Only the first call after start-up or after Reset reaches the server.
		if(isDone)
		{
			yield break;
		}

		IDictionary<string, object> dataAll = new Dictionary<string, object>();

        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();

		string responseData = "";
		// No request body is sent; the loading flag is passed through to the request helper.
		IEnumerator process = CommonWebRequest.Api("/api/top_api.php", null, (string response) => responseData = response, loading);
		while (process.MoveNext())
		{
			yield return null;
		}
		// A response that is not a JSON object gives null, which the guard below tolerates.
		dataAll = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			//プレイポイント商品取得
			if (dataAll != null && dataAll.ContainsKey("play_points_item_list") && dataAll["play_points_item_list"] != null)
			{
				// Only the play points item list is read from this response here.
				GooglePlayPointsDao.ItemList			= dataAll["play_points_item_list"] as IList;
			}
		}
		catch (System.Collections.Generic.KeyNotFoundException e)
		{
			// インターフェースが異なる場合、参照できない
			Debug.LogError("TOP画面データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}
        stopwatch.Stop();
        // The elapsed time is logged on every call through the error log channel.
        Debug.LogError(stopwatch.Elapsed + " : " + "responsTime : MasterAll");

        // A response taking 10 seconds or more is also reported to the server at INFO level, with
        // a 5 second throttle interval passed to the reporter.
        if (stopwatch.ElapsedMilliseconds >= 10000)
        {
            IEnumerator processs_log = ErrorCallDao.DoErrorCallPostAPI("MasterDao Response All Comp Time : " + stopwatch.Elapsed, ErrorCallDao.ERROR_TYPE.INFO, 5.0f);
            while (processs_log.MoveNext())
            {
                yield return null;
            }
        }

		// Set even when the response was empty or could not be parsed, so later calls skip the
		// request until Reset.
		isDone = true;
	}

	/// <summary>
	/// マスターデータ
	/// JSONをパースしてマスターデータを反映
	/// </summary>
	public static bool CheckCommonMasterData(string apiResponseData)
	{
		// The method returns false on success or when the section is absent, and true only when an
		// exception was caught.
		bool errorException = false;
		try
        {
			// JSONデータを変換
			IDictionary<string, object> dataAll = SolteDor.MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;

			// Without a common_master_data object nothing changes, refreshDate included.
			if (dataAll != null && dataAll.ContainsKey("common_master_data"))
			{
				IDictionary<string, object> data = dataAll["common_master_data"] as Dictionary<string, object>;
				if (data == null)
				{
					// 処理が終わったらfalseを返す
					return errorException;
				}
				// Each DAO is replaced only when its key is present; DAOs for absent keys keep
				// their earlier contents.
				if (data.ContainsKey("m_title"))
				{
					// DAO取得
					mTitleDao = new MTitleDao(data["m_title"] as IList);
				}
				if (data.ContainsKey("m_title_layout"))
				{
					// DAO取得
					mTitlePageDao = new MTitleLayoutDao(data["m_title_layout"] as IList);
				}
				if (data.ContainsKey("m_chara"))
				{
					// DAO取得
					mCharaDao = new MCharaDao(data["m_chara"] as IList);
				}
				if (data.ContainsKey("m_gstory"))
				{
					// DAO取得
					mGstoryDao = MGstoryDao.Singleton();
					mGstoryDao.setList(data["m_gstory"] as Dictionary<string, object>);
				}
				if (data.ContainsKey("m_title_announce_banner_list"))
				{
					// DAO取得
					mTitleAnnounceBannerDao = new MTitleAnnounceBannerDao(data["m_title_announce_banner_list"] as IList);
				}                
               if (data.ContainsKey("m_title_introduction_label"))
				{
					// DAO取得
					mTitleIntroductionLabelDao = new MTitleIntroductionLabelDao(data["m_title_introduction_label"] as IList);
				}
                if (data.ContainsKey("m_tag"))
				{
					// DAO取得
					mTagDao = new MTagDao(data["m_tag"] as IList);
				}
				if (data.ContainsKey("r_title_tag"))
				{
					// DAO取得
					rTitleTagDao = new RTitleTagDao(data["r_title_tag"] as IList);
				}
				if (data.ContainsKey("r_gstory_tag"))
				{
					// DAO取得
					rGstoryTagDao = new RGstoryTagDao(data["r_gstory_tag"] as IList);
				}
				if (data.ContainsKey("m_genre"))
				{
					// DAO取得
					mGenreDao = new MGenreDao(data["m_genre"] as IList);
				}
				if (data.ContainsKey("m_bundle"))
				{
					// DAO取得
					mBundleDao = new MBundleDao(data["m_bundle"] as IList);
				}
				if (data.ContainsKey("m_bundle_get_item"))
				{
					// DAO取得
					mBundleGetItemDao = new MBundleGetItemDao(data["m_bundle_get_item"] as IList);
				}
				if (data.ContainsKey("m_novel"))
				{
					// DAO取得
					mNovelDao = new MNovelDao(data["m_novel"] as IList);
				}
				if (data.ContainsKey("m_top_image"))
				{
					// DAO取得
					mTopImageDao = new MTopImageDao(data["m_top_image"] as IList);
				}
				if (data.ContainsKey("m_tutorial_title_list"))
				{
					// 取得
					titleSchemeList = new Dictionary<int, string> { };
					tutorial_dic = data["m_tutorial_title_list"] as IDictionary<string, object>;
				}
				if (tutorial_dic != null)
				{
					foreach (var item in tutorial_dic)
					{
						IDictionary<string, object> _dic = item.Value as IDictionary<string, object>;
						// Each entry maps m_title_id to active_scheme_name, and a later entry with
						// the same title id overwrites an earlier one. An entry lacking either key
						// throws, which makes the method return true.
						titleSchemeList[ Convert.ToInt32(_dic["m_title_id"]) ] = (string)_dic["active_scheme_name"];
					}
				}
				if (data.ContainsKey("m_profile_image"))
				{
					// DAO取得
					mProfileImageDao = new MProfileImageDao(data["m_profile_image"] as IList);
				}
				if (data.ContainsKey("m_function_l"))
				{
					// FunctionDao取得
					functionDao = FunctionDao.Singleton();
					functionDao.SetFunctionLData(data["m_function_l"] as IList);
				}
				if (data.ContainsKey("m_function_s"))
				{
					// FunctionDao取得
					functionDao = FunctionDao.Singleton();
					functionDao.SetFunctionSData(data["m_function_s"] as IList);
				}
				// Stamped only when the section was applied; isTimeout measures from this time.
				refreshDate = DateTime.Now;
			}
			return errorException;
        }
        catch (Exception e)
        {
            // インターフェースが異なる場合、参照できない
            Debug.LogError("マスターデータ取得失敗（インターフェースが異なる）: KeyNotFoundException");
            Debug.LogError(e.StackTrace);
			errorException = true;
			// DAOs built before the exception stay in place. Reset clears isDone so Using requests
			// again, and it also stamps refreshDate, so isTimeout reports false for the next 15
			// minutes.
			Reset();
			return errorException;
        }
	}

	/// <summary>
	/// データ取得失敗に備えて
	/// 画像を参照できるようにする
	/// </summary>
	public static void CheckConfigData(string apiResponseData)
	{
		try
        {
			// JSONデータを変換
			IDictionary<string, object> dataAll = SolteDor.MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;

			// Without a config_data object every setting keeps its earlier value.
			if (dataAll != null && dataAll.ContainsKey("config_data"))
			{
				IDictionary<string, object> data = dataAll["config_data"] as Dictionary<string, object>;
				if (data == null)
				{
					return;
				}
				// The other entry is required; if it is absent, KeyNotFoundException is raised and
				// caught below, and nothing is applied.
				IDictionary<string, object> otherInfo = data["other"] as Dictionary<string, object>;
				if (otherInfo.ContainsKey("src_domain"))
				{
					mSrcDomain = (string)otherInfo["src_domain"];
				}
				if (otherInfo.ContainsKey("footer_vip_message"))
				{
					mFooterVipMessage = (string)otherInfo["footer_vip_message"];
				}
				if (otherInfo.ContainsKey("cache_keep_days"))
				{
					// A non-numeric string here raises FormatException, which is caught below;
					// settings read before the failing key stay applied.
					mCacheKeepDays = Convert.ToInt32(otherInfo["cache_keep_days"]);
				}
				if (otherInfo.ContainsKey("cache_story_resource_keep_days"))
				{
					mCacheStoryResourceKeepDays = Convert.ToInt32(otherInfo["cache_story_resource_keep_days"]);
				}
				if (otherInfo.ContainsKey("cache_size_limit"))
				{
					mCacheSizeLimit = Convert.ToInt64(otherInfo["cache_size_limit"]);
				}
				if (otherInfo.ContainsKey("cache_type_param_name"))
				{
					mCacheTypeParamName = (string)otherInfo["cache_type_param_name"];
				}
				if (otherInfo.ContainsKey("cache_type"))
				{
					// cache_type and src_file_path are nested objects keyed by KEY names, each
					// holding entries keyed by SUB_KEY names; SetCacheType and GetSrcFilePath read
					// them.
					mCacheType = otherInfo["cache_type"] as Dictionary<string, object>;
				}
				if (otherInfo.ContainsKey("src_file_path"))
				{
					mSrcFilePath = otherInfo["src_file_path"] as Dictionary<string, object>;
				}
				if (otherInfo.ContainsKey("show_vapl_transfer_button"))
				{
					mShowVaplTransferButton = Convert.ToInt32(otherInfo["show_vapl_transfer_button"]);
				}
				if (otherInfo.ContainsKey("m_policy_version"))
				{
					mPolicyVersion = (string)otherInfo["m_policy_version"];
				}
			}
        }
		catch (KeyNotFoundException e)
		{
			// インターフェースが異なる場合、参照できない
			Debug.LogError("コンフィグデータ取得失敗（インターフェースが異なる）: KeyNotFoundException");
			Debug.LogError(e.StackTrace);
		}
		catch (System.FormatException e)
		{
			// インターフェースが異なる場合、参照できない
			Debug.LogError("コンフィグデータ取得失敗（インターフェースが異なる）: FormatException");
			Debug.LogError(e.StackTrace);
		}
	}

	/// <summary>
	/// ファイルパスを作成
	/// </summary>
	/// <param name="key"></param>
	/// <param name="subKey"></param>
	/// <param name="titleId"></param>
	/// <param name="gstoryId"></param>
	/// <returns>パス文字列（XXX/YYY/ZZZ）</returns>
	public static string GetSrcFilePath(KEY key, SUB_KEY subKey, int titleId = 0, int gstoryId = 0)
	{
		string srcFilePath = "";
		string domainName = "";
		string path = "";

		// Without a matching title DTO the domain name stays empty, so the xxx placeholder is
		// removed rather than filled.
		MTitleDto mTitleDto = MTitleDao.GetDto(titleId);
		if (mTitleDto != null)
		{
			domainName = mTitleDto.DomainName;
		}

		if ((mSrcFilePath != null) && mSrcFilePath.ContainsKey(key.ToString()))
		{
			IDictionary<string, object> tmp = mSrcFilePath[key.ToString()] as Dictionary<string, object>;
			if (tmp.ContainsKey(subKey.ToString()))
			{
				// Example: the template title/xxx/story/yyy/ with domain name abc and gstoryId 12
				// gives title/abc/story/12/. With no template for the key pair the result is
				// empty.
				path = ((string)tmp[subKey.ToString()]).Replace("xxx", domainName).Replace("yyy", gstoryId.ToString());
			}
		}

		srcFilePath = path;
		return srcFilePath;
	}

	public static string GetVoteSrcFilePath(KEY key, SUB_KEY subKey, int voteId)
	{
		string srcFilePath = "";
		string path = "";

		if ((mSrcFilePath != null) && mSrcFilePath.ContainsKey(key.ToString()))
		{
			IDictionary<string, object> tmp = mSrcFilePath[key.ToString()] as Dictionary<string, object>;
			if (tmp.ContainsKey(subKey.ToString()))
			{
				// Only xxx is replaced, and it is replaced by the vote id; for example, vote/xxx/
				// with voteId 5 gives vote/5/.
				path = ((string)tmp[subKey.ToString()]).Replace("xxx", voteId.ToString());
			}
		}

		srcFilePath = path;
		return srcFilePath;
	}

	/// <summary>
	/// 対象画像なら、取得URLにキャッシュ制御情報を付与する。
	/// </summary>
	/// <param name="url"></param>
	public static string SetCacheType(KEY key, SUB_KEY subKey, string url)
	{
		if (url == null || url == "")
		{
			return "";
		}

		// Applies only when cache_type has an entry for both key and subKey and a parameter name
		// is configured; otherwise the URL comes back unchanged.
		if ((mCacheType != null) && mCacheTypeParamName != null && mCacheType.ContainsKey(key.ToString()))
		{
			IDictionary<string, object> tmp = mCacheType[key.ToString()] as Dictionary<string, object>;
			if (tmp.ContainsKey(subKey.ToString()))
			{
				// URL連結文字を付与（'?'があれば'&'、なければ'?'）
				char sign = url.IndexOf('?') >= 0 ? '&' : '?';
				
				// Example: parameter name v with value 3 turns img/a.png into img/a.png?v=3 and
				// img/a.png?w=1 into img/a.png?w=1&v=3. The configured value must convert to an
				// integer.
				int num = Convert.ToInt32(tmp[subKey.ToString()]);
				url += sign + string.Format("{0}={1}", mCacheTypeParamName, num.ToString());
			}
		}

		return url;
	}

	/// <summary>
	/// Json取得用のパスが格納されているので、
	/// パスの状態によってPathの生成を変更する
	/// </summary>
	/// <param name="path">Json対応パス</param>
	/// <param name="key">拡張機能</param>
	/// <param name="subKey">拡張機能</param>
	/// <param name="titleId">タイトルID</param>
	/// <param name="gstoryId">ノベルグループID</param>
	public static string SetPathUrl(string path, KEY key = KEY.none, SUB_KEY subKey = SUB_KEY.none,
		int titleId = 0, int gstoryId = 0, int voteId = 0)
	{
		string pathUrl = "";
		string srcFile_Path = "";

		// Null, empty and any path containing UNKNOWN give an empty string, not a bare domain.
		if (path == null || path == "" || path.Contains("UNKNOWN"))
		{
			return pathUrl;
		}

		// パスにキャッシュ制御情報を付与
		if ((mCacheTypeParamName == null || !path.Contains(mCacheTypeParamName)) && key != KEY.none && subKey != SUB_KEY.none)
		{
			path = SetCacheType(key, subKey, path);
		}

		// パスに'/'が含まれない場合、ファイル名しか入っていないので、パスを付与
		if (!path.Contains("/") && key != KEY.none && subKey != SUB_KEY.none)
		{
			// A vote template is used when voteId is set. Otherwise, when titleId is set, the
			// title template is filled with the title's domain name and gstoryId. In every other
			// case the template without a title is used.
			if (voteId != 0)//favoriteとかfriend_detail//titleidは存在しているが、キャッシュのときに影響ないようにするためにvoteの処置を先にしている
			{
				srcFile_Path = GetVoteSrcFilePath(key, subKey, voteId);
			}
			else if (titleId != 0)//ノベルチケットとザッピングランキング
			{
				srcFile_Path = GetSrcFilePath(key, subKey, titleId, gstoryId);
			}
			else//root等、タイトルじゃない時//titleId==0
			{
				srcFile_Path = GetSrcFilePath(key, subKey);
			}
			path = srcFile_Path + path;
		}

		// ドメイン + パス
		pathUrl = SRC_DOMAIN + path;
		return pathUrl;
	}


	/// <summary>
	/// データ取得に失敗すると次回の取得に影響を及ぼすので、このメソッドを呼ぶ
	/// </summary>
	public static void Reset()
	{
		// Also stamps refreshDate with the current time, which restarts the 15 minute window
		// checked by isTimeout.
		isDone = false;
		refreshDate = DateTime.Now;
	}

	/// <summary>
	/// 最終更新から15分経過していたか？
	/// </summary>
	/// <returns></returns>
	public static bool		isTimeout(){
		// MinValue means no refresh or Reset has happened yet in this run.
		if (refreshDate == DateTime.MinValue) {
			return true;
		}

		DateTime	timeRefresh  = refreshDate.AddMinutes(15);
		// Becomes true once the current time is later than refreshDate plus 15 minutes; data
		// refreshed at 10:00 times out just after 10:15.
		if(0 > timeRefresh.CompareTo(DateTime.Now)){
			return true;
		}

		return false;
	}
}
