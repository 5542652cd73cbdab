/*
 * Fetches a user's review page from the server once and keeps the result in static fields, which
 * the rest of the program reads through static properties. Using is a coroutine: it drives the web
 * request and parses the JSON object. It copies each scalar only when its key is present and
 * non-null, and rebuilds the review, best-story and like lists from their arrays. The isDone latch
 * makes later Using calls return at once until Reset clears it. The list properties and
 * GetBestStoryDto create empty lists on first access, so they do not return null even before any
 * response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;

/*
 * レビュー画面 
 * GET /api/review_user_page_api.php
 */
public class StoryReviewUserPageDao : MonoBehaviour {
	//--------------------
	//データプロパティ
	//--------------------
	/** データ取得完了フラグ */
	private static bool isDone = false;

	/** @brief ページタイプ */
	private static int pageType = 0;
	/** ユーザアイコンID */
	private static int mProfileImageId = 0;
	/** 画像ファイル名 */
	private static string imageFileName = "";
	/** ユーザーの名前 */
	private static string nickname = "";
	/** 非公開フラグ */
	private static int privateFlag = 0;
	/** ナイスの総数 */
	private static int totalLikeCount = 0;
	/** レビュー数 */
	private static int reviewCount = 0;
	/** 読了したストーリー数 */
	private static int readStoryCount = 0;
	/** 読了したタイトル数 */
	private static int readTitleCount = 0;
	/** メッセージ */
	private static string introduction = "";
	/** 名前（公開設定非公開） */
	private static string name = "";
	/** 誕生日（公開設定非公開） */
	private static int birthday = 0;
	/** レビュー一覧最大ページ */
	private static int reviewListMaxPage = 0;
	/** レビュー一覧ソートタイプ */
	private static int reviewListSortType = 0;
	/** ナイスした人リスト最大ページ */
	private static int likeListMaxPage = 0;
	/** ナイスした人リストソートタイプ */
	private static int likeListSortType = 0;

	/** @brief レビュー一覧リスト */
	private static IList<StoryReviewUserPageReviewDto> reviewList = null;
	/** @brief ベストストーリーリスト */
	private static IList<StoryReviewUserPageBestStoryDto> bestStoryList = null;
	/** @brief ナイスされたレビューリスト */
	private static IList<StoryReviewUserPageReviewDto> likeList = null;
	//--------------------
	//    アクセサ
	//--------------------
	public static int PageType {
		get {
			return pageType;
		}
	}
	public static int MProfileImageId {
		get {
			return mProfileImageId;
		}
	}
	public static String ImageFileName {
		get {
			// An empty file name yields an empty string instead of a URL. Otherwise the name goes
			// through MasterDao.SetCacheType for the profile-image master and is prefixed with
			// MasterDao.SRC_DOMAIN.
			if(imageFileName != "") {
				return (MasterDao.SRC_DOMAIN + 
			        	MasterDao.SetCacheType(
							MasterDao.KEY.m_profile_image,
							MasterDao.SUB_KEY.image_file_name,
							imageFileName));
			}
			return "";
		}
	}
	/*
	 * アクセサ
	 * ユーザーの名前の値を取得 
	 */
	public static string Nickname {
		get {
			return nickname;
		}
	}
	/*
	 * アクセサ
	 * 非公開フラグの値を取得 
	 */
	public static int PrivateFlag {
		get {
			return privateFlag;
		}
	}
	/*
	 * アクセサ
	 * ナイスの総数の値を取得 
	 */
	public static int TotalLikeCount {
		get {
			return totalLikeCount;
		}
	}
	/*
	 * アクセサ
	 * レビュー数の値を取得 
	 */
	public static int ReviewCount {
		get {
			return reviewCount;
		}
	}
	/*
	 * アクセサ
	 * 読了したストーリー数の値を取得 
	 */
	public static int ReadStoryCount {
		get {
			return readStoryCount;
		}
	}
	/*
	 * アクセサ
	 * 読了したタイトル数の値を取得 
	 */
	public static int ReadTitleCount {
		get {
			return readTitleCount;
		}
	}
	/*
	 * アクセサ
	 * メッセージの値を取得 
	 */
	public static string Introduction {
		get {
			return introduction;
		}
	}
	/*
	 * アクセサ
	 * 名前（公開設定非公開）の値を取得 
	 */
	public static string Name {
		get {
			return name;
		}
	}
	/*
	 * アクセサ
	 * 誕生日（公開設定非公開）の値を取得 
	 */
	public static int Birthday {
		get {
			return birthday;
		}
	}
	/*
	 * アクセサ
	 * レビュー一覧最大ページの値を取得 
	 */
	public static int ReviewListMaxPage {
		get {
			return reviewListMaxPage;
		}
	}
	/*
	 * アクセサ
	 * レビュー一覧ソートタイプの値を取得
	 */
	public static int ReviewListSortType {
		get {
			return reviewListSortType;
		}
	}
	/*
	 * アクセサ
	 * ナイスした人リスト最大ページの値を取得
	 */
	public static int LikeListMaxPage {
		get {
			return likeListMaxPage;
		}
	}
	/*
	 * アクセサ
	 * ナイスした人リストソートタイプの値を取得
	 */
	public static int LikeListSortType {
		get {
			return likeListSortType;
		}
	}
	/*
	 * アクセサ
	 * レビュー一覧リストの値を取得 
	 */
	public static IList<StoryReviewUserPageReviewDto> ReviewList {
		get {
			init();
			// The returned reference is the live list. A later Using that receives review_list
			// swaps in a new list, so a reference kept from an earlier call does not see the new
			// data.
			return reviewList;
		}
	}
	/*
	 * アクセサ
	 * ベストストーリーリストの値を取得 
	 */
	public static IList<StoryReviewUserPageBestStoryDto> BestStoryList {
		get {
			init();
			return bestStoryList;
		}
	}
	/*
	 * アクセサ
	 * ナイスされたレビューリストの値を取得 
	 */
	public static IList<StoryReviewUserPageReviewDto> LikeList {
		get {
			init();
			return likeList;
		}
	}
	//--------------------
	//      処理
	//--------------------
	//ランクを指定してベストストーリーＤＴＯを取得
	public static StoryReviewUserPageBestStoryDto GetBestStoryDto(int rank) {
		// Scans the best-story list in order and returns the first entry with the given rank. It
		// returns null when none matches, which is also the result before any response has been
		// loaded.
		init();
		foreach(StoryReviewUserPageBestStoryDto dto in bestStoryList) {
			if(dto.Rank == rank) {
				return dto;
			}
		}
		return null;
	}
	/*
	 * 初期化 
	 */
	private static void init() {
		if(reviewList == null) {
			reviewList = new List<StoryReviewUserPageReviewDto>();
		}
		if(bestStoryList == null) {
			bestStoryList = new List<StoryReviewUserPageBestStoryDto>();
		}
		if(likeList == null) {
			likeList = new List<StoryReviewUserPageReviewDto>();
		}
	}
	/*
	 * 使用開始
	 * レビューユーザーページ情報取得 
	 */
	public static IEnumerator Using(Dictionary<string, object> sendDic = null) {
		// Once a response has been handled, the call ends immediately; Reset must run before the
		// request can be sent again.
		if(isDone) {
			yield break;
		}
		//返り値の文字列変わります。
		string responseData = "";
		//イテレータのiEnumだす前にActionを渡す。
		IEnumerator process = CommonWebRequest.Api("/api/review_user_page_api.php", sendDic, (string response) => {
			responseData = response;
		});
		// The request iterator is advanced by hand and its Current is not forwarded, so this
		// coroutine polls it once per frame and yields null each time.
		while(process.MoveNext()) {
			yield return null;
		}
		// An empty or missing body returns without setting isDone, so the next Using call sends
		// the request again; values from any earlier response stay unchanged.
		if(string.IsNullOrEmpty(responseData)) {
			//通信エラーだからコンフィグだすしかない。
			yield break;
		}
		// The as cast gives null when the body is not a JSON object, for example a top-level
		// array; in that case nothing changes, but the data is still marked as done.
		IDictionary<string, object> data = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		try {
			if(data != null) {
				// Each scalar is guarded by presence and non-null checks, so a missing key keeps
				// the value from the previous response or the initial value rather than going back
				// to a default.
				if(data.ContainsKey("page_type") && data["page_type"] != null) {
					pageType = Convert.ToInt32(data["page_type"]);
				}
				if(data.ContainsKey("m_profile_image_id") && data["m_profile_image_id"] != null) {
					mProfileImageId = Convert.ToInt32(data["m_profile_image_id"]);
				}
				if(data.ContainsKey("image_file_name") && data["image_file_name"] != null) {
					imageFileName = (string)data["image_file_name"];
				}
				if(data.ContainsKey("nickname") && data["nickname"] != null) {
					nickname = (string)data["nickname"];
				}
				if(data.ContainsKey("private_flag") && data["private_flag"] != null) {
					privateFlag = Convert.ToInt32(data["private_flag"]);
				}
				if(data.ContainsKey("total_like_count") && data["total_like_count"] != null) {
					totalLikeCount = Convert.ToInt32(data["total_like_count"]);
				}
				if(data.ContainsKey("review_count") && data["review_count"] != null) {
					reviewCount = Convert.ToInt32(data["review_count"]);
				}
				if(data.ContainsKey("read_story_count") && data["read_story_count"] != null) {
					readStoryCount = Convert.ToInt32(data["read_story_count"]);
				}
				if(data.ContainsKey("read_title_count") && data["read_title_count"] != null) {
					readTitleCount = Convert.ToInt32(data["read_title_count"]);
				}
				if(data.ContainsKey("introduction") && data["introduction"] != null) {
					introduction = (string)data["introduction"];
				}
				if(data.ContainsKey("name") && data["name"] != null) {
					name = (string)data["name"];
				}
				if(data.ContainsKey("birthday") && data["birthday"] != null) {
					birthday = Convert.ToInt32(data["birthday"]);
				}
				if(data.ContainsKey("review_list_max_page") && data["review_list_max_page"] != null) {
					reviewListMaxPage = Convert.ToInt32(data["review_list_max_page"]);
				}
				if(data.ContainsKey("review_list_sort_type") && data["review_list_sort_type"] != null) {
					reviewListSortType = Convert.ToInt32(data["review_list_sort_type"]);
				}
				if(data.ContainsKey("like_list_max_page") && data["like_list_max_page"] != null) {
					likeListMaxPage = Convert.ToInt32(data["like_list_max_page"]);
				}
				if(data.ContainsKey("like_list_sort_type") && data["like_list_sort_type"] != null) {
					likeListSortType = Convert.ToInt32(data["like_list_sort_type"]);
				}
				if(data.ContainsKey("review_list") && data["review_list"] != null) {
					// A non-array value makes the as cast yield null and keeps the previous list.
					// Each array element must be an object, because the foreach casts it to
					// IDictionary and throws InvalidCastException otherwise.
					IList reviewListData = data["review_list"] as IList;
					if(reviewListData != null) {
						// A fresh list sized to the array replaces the old one instead of clearing
						// it; an empty array yields an empty list.
						reviewList = new List<StoryReviewUserPageReviewDto>(reviewListData.Count);
						foreach(IDictionary<string, object> reviewData in reviewListData) {
							reviewList.Add(new StoryReviewUserPageReviewDto(reviewData));
						}
					}
				}
				if(data.ContainsKey("best_story_list") && data["best_story_list"] != null) {
					IList bestStoryListData = data["best_story_list"] as IList;
					if(bestStoryListData != null) {
						bestStoryList = new List<StoryReviewUserPageBestStoryDto>(bestStoryListData.Count);
						foreach(IDictionary<string, object> bestStoryData in bestStoryListData) {
							bestStoryList.Add(new StoryReviewUserPageBestStoryDto(bestStoryData));
						}
					}
				}
				if(data.ContainsKey("like_list") && data["like_list"] != null) {
					IList likeListData = data["like_list"] as IList;
					if(likeListData != null) {
						likeList = new List<StoryReviewUserPageReviewDto>(likeListData.Count);
						foreach(IDictionary<string, object> likeData in likeListData) {
							likeList.Add(new StoryReviewUserPageReviewDto(likeData));
						}
					}
				}
			}
			// isDone is also set after the catch, so a KeyNotFoundException still ends with the
			// latch set and the partial data already written. Other exception types leave the
			// coroutine before either assignment.
			isDone = true;
		} catch(KeyNotFoundException e) {
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}
		isDone = true;
	}
    /*
	 * Dao変数をリセット
	 */
    public static void Reset() {
		// Only the latch is cleared. Every stored value and list stays until the next Using
		// overwrites it, and keys missing from that response keep the old values.
		isDone = false;
	}
}
