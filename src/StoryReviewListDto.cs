/*
 * Wraps one review row, given as a string-keyed dictionary, in read-only properties; only the like
 * flag and the like count can be changed afterwards. The initialised field values are what the
 * object holds when the constructor is given a null dictionary.
 */
using System;
using System.Collections.Generic;

public class StoryReviewListDto {
	//--------------------
	//データプロパティ
	//--------------------
	private int imageId = 1;
    private string nickname = "";
	private int reviewId = 0;
	private int likeFlag = 0;
	private int reportFlag = 0;
	private int likeCount = 0;
	private int spoilFlag = 0;
	private int reportStatus = 0;
	private int ratingNumber = 0;
    private string editDate = "2099-01-01 00";
	private string reviewTitle = "";
	private string comment = "";
	private int profilePrivateFlag = 0;
	private int pickUpFlag = 1;
	public int ImageId {
		get {
			return imageId;
		}
	}
    public string Nickname {
		get {
			return nickname;
		}
	}
    public int ReviewId {
		get {
			return reviewId;
		}
	}
	public int LikeFlag {
		get {
			return likeFlag;
		}
		set {
			likeFlag = value;
		}
	}
	public int ReportFlag {
		get {
			return reportFlag;
		}
	}
	public int LikeCount {
		get {
			return likeCount;
		}
		set {
			// Negative counts are ignored: with the count at 5, setting -1 leaves it at 5, while
			// setting 6 stores 6.
			if(value >= 0) {
				likeCount = value;
			}
		}
	}
    public int SpoilFlag {
		get {
			return spoilFlag;
		}
	}
	public int ReportStatus {
		get {
			return reportStatus;
		}
	}
	public int RatingNumber {
		get {
			return ratingNumber;
		}
	}
    public string EditDate {
		get {
			return editDate;
		}
	}
	public string ReviewTitle {
		get {
			return reviewTitle;
		}
	}
	public string Comment {
		get {
			return comment;
		}
	}
	public int ProfilePrivateFlag {
		get {
			return profilePrivateFlag;
		}
	}
	public int PickUpFlag {
		get {
			return pickUpFlag;
		}
	}
	//--------------------
	//    アクセサ
	//--------------------
	/*
	 * アクセサ
	 * dataの値代入
	 */
	public StoryReviewListDto(IDictionary<string, object> data) {
		// A null dictionary keeps every initialised value. A non-null one must carry all fourteen
		// keys, because direct indexing throws KeyNotFoundException for any missing key.
		if(data != null) {
			//デフォルト値を除く
			imageId = Convert.ToInt32(data["image_id"]);
			// The direct string cast gives null for a JSON null and throws InvalidCastException
			// for a non-string value such as a number.
			nickname = (string)data["nickname"];
			reviewId = Convert.ToInt32(data["u_review_id"]);
			likeFlag = Convert.ToInt32(data["like_flag"]);
			reportFlag = Convert.ToInt32(data["report_flag"]);
			likeCount = Convert.ToInt32(data["total_like_count"]);
			spoilFlag = Convert.ToInt32(data["spoil_flag"]);
			reportStatus = Convert.ToInt32(data["report_status"]);
			ratingNumber = Convert.ToInt32(data["rating_number"]);
			editDate = (string)data["edit_date"];
			reviewTitle = (string)data["review_title"];
			comment = (string)data["comment"];
			profilePrivateFlag = Convert.ToInt32(data["profile_private_flag"]);
			pickUpFlag = Convert.ToInt32(data["pickup_flag"]);
		}
	}
}
