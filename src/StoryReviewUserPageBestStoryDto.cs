/*
 * Turns one best-story entry of the user page response into a read-only object; its rank is the
 * value StoryReviewUserPageDao.GetBestStoryDto matches on. Each field is taken from its key only
 * when the key exists, so a partial dictionary still builds and absent keys keep the initialised
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/*
 * @brief クラス
 * @note
 *   クラス名:
 *     レビューユーザーページ・ベストストーリーDTO
 */
public class StoryReviewUserPageBestStoryDto {
	//--------------------
	//データプロパティ
	//--------------------
	/** @brief ジーストーリーID */
    private int mGstoryId = 0;
	/** @brief ランク */
	private int rank = 0;
    /** @brief 星評価値 */
    private int ratingNumber = 0;
    /** @brief レビュー数 */
    private int reviewCount = 0;
    /** @brief レビュータイトル */
    private string reviewTitle = "";
    /** @brief レビュー内容 */
    private string comment = "";
    /** @brief ネタバレフラグ */
    private int spoilFlag = 0;
    /** @brief 非公開フラグ */
    private int privateFlag = 0;
    /** @brief レポート状態 */
    private int reportStatus = 0;
	//--------------------
	//    アクセサ
	//--------------------
	/*
	 * アクセサ
	 * ジーストーリーIDの値を取得 
	 */
	public int MGstoryId {
		get {
			return mGstoryId;
		}
	}
	/*
	 * アクセサ
	 * rankの値を取得 
	 */
	public int Rank {
		get {
			return rank;
		}
	}
	/*
	 * アクセサ
	 * ratingNumberの値を取得 
	 */
	public int RatingNumber {
		get {
			return ratingNumber;
		}
	}
	/*
	 * アクセサ
	 * ReviewCountの値を取得 
	 */
	public int ReviewCount {
		get {
			return reviewCount;
		}
	}
	/*
	 * アクセサ
	 * レビュータイトルの値を取得 
	 */
	public string ReviewTitle {
		get {
			return reviewTitle;
		}
	}
	/*
	 * アクセサ
	 * Commentの値を取得 
	 */
	public string Comment {
		get {
			return comment;
		}
	}
	/*
	 * アクセサ
	 * ネタバレフラグの値を取得 
	 */
	public int SpoilFlag {
		get {
			return spoilFlag;
		}
	}
	/*
	 * アクセサ
	 * 非公開フラグの値を取得 
	 */
	public int PrivateFlag {
		get {
			return privateFlag;
		}
	}
	/*
	 * アクセサ
	 * 報告の値を取得 
	 */
	public int ReportStatus {
		get{
			return reportStatus;
		}
	}
	/*
	 * アクセサ
	 * dataの値代入
	 */
	public StoryReviewUserPageBestStoryDto(IDictionary<string, object> data) {
		// The dictionary itself must not be null, since ContainsKey is called on it. A key that
		// exists with a null value is not skipped: integers become 0 through Convert.ToInt32, and
		// strings become null in place of the empty-string defaults.
		mGstoryId = data.ContainsKey("m_gstory_id")				? Convert.ToInt32(data["m_gstory_id"])			: mGstoryId;
		// Ranks are neither range-checked nor checked for uniqueness, so two entries may carry the
		// same rank.
		rank = data.ContainsKey("rank")							? Convert.ToInt32(data["rank"])					: rank;
		ratingNumber = data.ContainsKey("rating_number")		? Convert.ToInt32(data["rating_number"])		: ratingNumber;
		reviewCount = data.ContainsKey("review_count")			? Convert.ToInt32(data["review_count"])			: reviewCount;
		// Only string values are accepted here; a number under review_title throws
		// InvalidCastException.
		reviewTitle = data.ContainsKey("review_title")			? (string)data["review_title"]					: reviewTitle;
		comment = data.ContainsKey("comment")					? (string)data["comment"]						: comment;
		spoilFlag = data.ContainsKey("spoil_flag")				? Convert.ToInt32(data["spoil_flag"])			: spoilFlag;
		privateFlag = data.ContainsKey("private_flag")			? Convert.ToInt32(data["private_flag"])			: privateFlag;
		reportStatus = data.ContainsKey("report_status")		? Convert.ToInt32(data["report_status"])		: reportStatus;
	}
}
