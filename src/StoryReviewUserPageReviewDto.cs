/*
 * Holds one review from the user page response; StoryReviewUserPageDao uses this type for both the
 * review list and the liked-review list. The constructor copies each field only when its key is
 * present and leaves the initialised values for absent keys. The like count and like flag stay
 * writable afterwards; the other properties are read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/*
 * @brief クラス
 * @note
 *   クラス名:
 *     レビューユーザーページ・レビューDto
 */
public class StoryReviewUserPageReviewDto {
	//--------------------
	//データプロパティ
	//--------------------
	/** @brief ユーザ作品レビューID */
	private int uStoryReviewId = 0;
	/** @brief ジーストーリーID */
    private int mGstoryId = 0;
    /** @brief 星評価値 */
    private int ratingNumber = 0;
    /** @brief ナイスの総数 */
    private int likeCount = 0;
    /** @brief レビュータイトル */
    private string reviewTitle = "";
    /** @brief レビュー内容 */
    private string comment = "";
    /** @brief 更新日 */
    private string editDate = "2099-01-01 00";
	/** @brief ナイスフラグ */
	private int likeFlag = 0;
    /** @brief ネタバレフラグ */
    private int spoilFlag = 0;
    /** @brief 非公開フラグ */
    private int privateFlag = 0;
    /** @brief レポート状態 */
    private int reportStatus = 0;
    /** @brief ユーザーの名前 */
    private string nickname = "";
	//--------------------
	//    アクセサ
	//--------------------
	/*
	 * アクセサ
	 * ユーザ作品レビューIDの値を取得 
	 */
	public int UStoryReviewId {
		get {
			return uStoryReviewId;
		}
	}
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
	 * ratingNumberの値を取得 
	 */
	public int RatingNumber {
		get {
			return ratingNumber;
		}
	}
	/*
	 * アクセサ
	 * Likeの値を取得 
	 */
	public int LikeCount {
		get {
			return likeCount;
		}
		// Negative values are ignored, so this setter never takes the count below zero: with the
		// count at 3, setting 2 stores 2, but setting -1 keeps 3.
		set {
			if(value >= 0) {
				likeCount = value;
			}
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
	 * EditDateの値を取得 
	 */
	public string EditDate {
		get {
			return editDate;
		}
	}
	/*
	 * アクセサ
	 * ナイスフラグの値を取得 
	 */
	public int LikeFlag {
		get {
			return likeFlag;
		}
		// Any integer is stored here; unlike the count, no range is checked.
		set {
			likeFlag = value;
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
	 * Nicknameの値を取得 
	 */
	public string Nickname {
		get{
			return nickname;
		}
	}
	/*
	 * アクセサ
	 * dataの値代入
	 */
	public StoryReviewUserPageReviewDto(IDictionary<string, object> data) {
		// The dictionary must not be null, because ContainsKey is called on it. A key present with
		// a JSON null gives 0 for integers and null for strings, overriding the defaults.
		// Non-numeric strings throw FormatException, and non-string values for the string fields
		// throw InvalidCastException.
		uStoryReviewId = data.ContainsKey("u_story_review_id")	? Convert.ToInt32(data["u_story_review_id"])	: uStoryReviewId;
		mGstoryId = data.ContainsKey("m_gstory_id")				? Convert.ToInt32(data["m_gstory_id"])			: mGstoryId;
		ratingNumber = data.ContainsKey("rating_number")		? Convert.ToInt32(data["rating_number"])		: ratingNumber;
		// The count comes from like_count here, while StoryReviewListDto reads total_like_count.
		likeCount = data.ContainsKey("like_count")				? Convert.ToInt32(data["like_count"])			: likeCount;
		reviewTitle = data.ContainsKey("review_title")			? (string)data["review_title"]					: reviewTitle;
		comment = data.ContainsKey("comment")					? (string)data["comment"]						: comment;
		editDate = data.ContainsKey("edit_date")				? (string)data["edit_date"]						: editDate;
		likeFlag = data.ContainsKey("like_flag")				? Convert.ToInt32(data["like_flag"])			: likeFlag;
		spoilFlag = data.ContainsKey("spoil_flag")				? Convert.ToInt32(data["spoil_flag"])			: spoilFlag;
		privateFlag = data.ContainsKey("private_flag")			? Convert.ToInt32(data["private_flag"])			: privateFlag;
		reportStatus = data.ContainsKey("report_status")		? Convert.ToInt32(data["report_status"])		: reportStatus;
		nickname = data.ContainsKey("nickname")					? (string)data["nickname"]						: nickname;
	}
}
