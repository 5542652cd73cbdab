/*
 * Holds the player's room state in static fields that CheckCommonUserData fills from the
 * "myroom_data" object of an API response, plus three small record types built from its lists. The
 * parser copies a value only when its key is present and non-null, so a partial response updates
 * just those fields and leaves the rest from earlier calls. Values are read back through static
 * properties, and background and image paths go through MasterDao.SetPathUrl on each read.
 * CommentList filters stored comments by the current clock minute and caches the result;
 * CheckCommonUserData clears that cache so new comments show on the next read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class MyRoomDao
{
	// マイルーム画面状態(0:プレイ中,1:会員,2:非会員,3:お試し終了,4:1ヶ月以内,5:1ヶ月以上非会員)
	public const int MYROOM_STATUS_PLAYING = 0;
	/// <summary>
	/// Plain constants that this class never reads itself; they give names to the numeric screen
	/// states listed in the comment above.
	/// </summary>
	public const int MYROOM_STATUS_MEMBER = 1;
	public const int MYROOM_STATUS_NO_MEMBER = 2;
	public const int MYROOM_STATUS_TRIAL_END = 3;
	public const int MYROOM_STATUS_WITIN_A_MONTH = 4;
	public const int MYROOM_STATUS_OVER_A_MONTH = 5;
	
	// マイルーム入室時ポップアップ状態(1:お試し期間終了後、直後,2:データ消失,3:再入会促進,4:お試し直後間)
	public const int MYROOM_POPUP_TRIAL_END = 1;
	/// <summary>
	/// Also unused within this class; they name the popup states listed in the comment above.
	/// </summary>
	public const int MYROOM_POPUP_DATA_ERASE = 2;
	public const int MYROOM_POPUP_RE_ENROLLMENT = 3;
	public const int MYROOM_POPUP_TRIAL_FIRST = 4;

	// プレイ中作品ID
	private static int titleId;

	// プレイ中会員キャラID
	private static int charaId;

	// プレイ中会員キャラドレスID
	private static int dressId;

	/// <summary>
	/// Current and maximum level from chara_info; each keeps its last value when a response omits
	/// the key.
	/// </summary>
	private static int level;
	private static int levelMax;

	/// <summary>
	/// Current score and its maximum, read from score_now and score_max.
	/// </summary>
	private static int scoreNow;
	private static int scoreMax;

	// 制限時間
	private static string limitTime;

	// 休憩までの時間
	private static int untilBreak;
	/// <summary>
	/// Read from until_the_break_max, while untilBreak comes from until_the_break.
	/// </summary>
	private static int untilBreakMax;

	/// <summary>
	/// Stored as the server sends it; BgFileName resolves it on each read.
	/// </summary>
	private static string bgFileName;
	private static string bgm;
	private static string roomName;
	private static int noticeFlag;
	/// <summary>
	/// Replaced by a new list whenever the response has release_category_list, even with a null
	/// value, in which case it becomes empty.
	/// </summary>
	private static IList<string> releaseCategoryList;
	private static int releaseGstoryId;
	private static int memoryNewFlag;
	private static int closetNewFlag;
	private static int firstFlag;
	private static int gstoryId;

	/// <summary>
	/// These three lists stay null until a response carries the matching key, and are then replaced
	/// wholesale, not merged.
	/// </summary>
	private static IList<CharaImageListDto> charaImageList;
	private static IList<CommentListDto> commentList;
	private static IList<BannerListDto> bannerList;

	// マイルーム画面状態
	private static int myRoomStatus;

	// トライアル終了日付
	private static string entrancePopupDate;

	// 入室時ポップアップ状態
	private static int entrancePopupStatus;

	// トライアル名

	private static string entrancePopupTrialName;

	private static int storyNewFlag;

	private static bool compelMessageFlag;
	private static int compelMessageId;
	private static string compelMessagePopupTitle;
	private static string compelMessagePopupSentence;
	private static int compelMessageMemoryFlag;
	private static bool freeGachaFlag;
	private static string freeGachaStartDate;
	private static int gachaPlayedFlag;
	private static int othersCompelMessageFlag;
	private static int rewardRemainingCount;

	// マイルームお知らせフラグ 0：通常 1:マイルームに見せるお知らせ
	private static int myroomNoticeFlag;

	// マイルームお知らせトライアルID
	private static int myroomTrialId;

	/// <summary>
	/// Comments that matched the minute in checkTime, returned again until the minute changes.
	/// </summary>
	private static IList<CommentListDto> nowCommentList;
	/// <summary>
	/// Set to "" by CheckCommonUserData; "" never equals a real HH:mm key, which forces CommentList
	/// to rebuild.
	/// </summary>
	private static string checkTime;

	/// <summary>
	/// プレイ中作品ID
	/// </summary>
	public static int TitleId { get { return titleId; } }

	/// <summary>
	/// プレイ中キャラID
	/// </summary>
	public static int CharaId { get { return charaId; } }

	/// <summary>
	/// プレイ中会員キャラドレスID
	/// </summary>
	public static int DressId { get { return dressId; } }

	/// <summary>
	/// 現在レベル
	/// </summary>
	public static int Level { get { return level; } }

	/// <summary>
	/// 最大レベル
	/// </summary>
	public static int LevelMax { get { return levelMax; } }

	/// <summary>
	/// 目標
	/// </summary>
	public static int ScoreNow { get { return scoreNow; } }

	/// <summary>
	/// 目標高得点
	/// </summary>
	public static int ScoreMax { get { return scoreMax; } }

	/// <summary>
	/// 制限時間
	/// </summary>
	public static string LimitTime { get { return limitTime; } }

	/// <summary>
	/// 次の休憩までの時間
	/// </summary>
	public static int UntilBreak { get { return untilBreak; } }

	/// <summary>
	/// 休憩までの時間MAX
	/// </summary>
	public static int UntilBreakMax { get { return untilBreakMax; } }

	/// <summary>
	/// 背景ファイル名
	/// </summary>
	public static string BgFileName
	{
		get
		{
			// The stored name is passed each time, so a new bg_file_name takes effect on the next
			// read.
			return MasterDao.SetPathUrl(bgFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
		}
	}

	/// <summary>
	/// プレイ中BGM
	/// </summary>
	public static string Bgm { get { return bgm; } }

	/// <summary>
	/// ルーム名
	/// </summary>
	public static string RoomName { get { return roomName; } }

	/// <summary>
	/// お知らせ表示フラグ
	/// </summary>
	public static int NoticeFlag { get { return noticeFlag; } }

	/// <summary>
	/// NEW表示カテゴリリスト
	/// </summary>
	public static IList<string> ReleaseCategoryList { get { return releaseCategoryList; } }

	/// <summary>
	/// 見せGストーリーID
	/// </summary>
	public static int ReleaseGstoryId { get { return releaseGstoryId; } }

	/// <summary>
	/// 思い出NewFlag
	/// </summary>
	public static int MemoryNewFlag { get { return memoryNewFlag; } }

	/// <summary>
	/// クローゼットNewFlag
	/// </summary>
	public static int ClosetNewFlag { get { return closetNewFlag; } }

	/// <summary>
	/// Firstフラグ
	/// 0:未ログイン
	/// 1:ログイン済み
	/// </summary>
	public static int FirstFlag { get { return firstFlag; } }

	/// <summary>
	/// GストーリーID
	/// </summary>
	public static int GstoryId { get { return gstoryId; } }

	/// <summary>
	/// img差替え用リスト
	/// </summary>
	public static IList<CharaImageListDto> CharaImageList { get { return charaImageList; } }

	/// <summary>
	/// 吹き出し用リスト
	/// </summary>
	public static IList<CommentListDto> CommentList
	{
		get
		{
			var now = DateTime.Now;
			// Builds a zero-padded HH:mm key from local time, e.g. 9:05 gives "09:05", so string
			// order follows clock order within a day.
			var key = string.Format("{0:D2}:{1:D2}", now.Hour, now.Minute);
			// Within the same minute the cached list is returned as is, so the filter below runs
			// at most once per minute unless checkTime is cleared.
			if (key == checkTime)
				return nowCommentList;
			// A new list is made rather than the old one cleared, so a list a caller got earlier
			// keeps its contents.
			nowCommentList = new List<CommentListDto>();
			checkTime = key;
			foreach(var comment in commentList)
			{
				// StartTime and EndTime need at least five characters; cutting to "HH:mm" drops
				// seconds, e.g. "21:30:00" becomes "21:30".
				var st = comment.StartTime.Substring(0, 5); // 分まで切る
				var et = comment.EndTime.Substring(0, 5);
				// "00:00"形式の文字列の大小比較
				if (st.CompareTo(et) < 0)
				{
					// Same-day window with both ends included: start "09:00" and end "12:00" show
					// the comment from "09:00" through "12:00".
					if (st.CompareTo(key) <= 0 && et.CompareTo(key) >= 0)
						nowCommentList.Add(comment);
				}
				else if (st.CompareTo(et) > 0)// 24:00をまたいでいる
				{
					// Window across midnight with both ends excluded: for start "22:00" and end
					// "06:00", "23:15" and "05:59" match, while "22:00" and "06:00" do not.
					if (et.CompareTo(key) > 0 || st.CompareTo(key) < 0)
						nowCommentList.Add(comment);
				}
				else // 00:00 -> 00:00
				{
					// Equal start and end, such as "00:00" to "00:00", counts as all day.
					nowCommentList.Add(comment);
				}
			}
			return nowCommentList;
		}
	}

	/// <summary>
	/// バナーリスト
	/// </summary>
	public static IList<BannerListDto> BannerList { get { return bannerList; } }

	/// <summary>
	/// マイルーム画面状態
	/// </summary>
	public static int MyRoomStatus { get { return myRoomStatus; } }

	/// <summary>
	/// トライアル終了日付
	/// </summary>
	public static string EntrancePopupDate { get { return entrancePopupDate; } }

	/// <summary>
	/// 入室時ポップアップ状態
	/// </summary>
	public static int EntrancePopupStatus { get { return entrancePopupStatus; } }

	/// <summary>
	/// トライアル名
	/// </summary>
	public static string EntrancePopupTrialName { get { return entrancePopupTrialName; } }

	/// <summary>
	/// 始めからお招きNEWフラグ
	/// </summary>
	public static int StoryNewFlag { get { return storyNewFlag; } }

	/// <summary>
	/// 強制メッセージフラグ
	/// </summary>
	public static bool CompelMessageFlag { get { return compelMessageFlag; } }

	/// <summary>
	/// 強制メッセージID
	/// </summary>
	public static int CompelMessageId { get { return compelMessageId; } }

	/// <summary>
	/// 強制メッセージポップアップタイトル
	/// </summary>
	public static string CompelMessagePopupTitle { get { return compelMessagePopupTitle; } }

	/// <summary>
	/// 強制メッセージポップアップ文言
	/// </summary>
	public static string CompelMessagePopupSentence { get { return compelMessagePopupSentence; } }

	/// <summary>
	/// 強制メッセージ思い出保存フラグ
	/// </summary>
	public static int CompelMessageMemoryFlag { get { return compelMessageMemoryFlag; } }

	/// <summary>
	/// 無料ガチャが存在するフラグ、表示状態
	/// </summary>
	public static bool FreeGachaFlag { get { return freeGachaFlag; } }

	/// <summary>
	/// 無料ガチャ開始日時
	/// </summary>
	public static string FreeGachaStartDate { get { return freeGachaStartDate; } }

	/// <summary>
	/// ガチャ回したフラグ
	/// </summary>
	public static int GachaPlayedFlag { get { return gachaPlayedFlag; } }

	/// <summary>
	/// 他者強制メッセージフラグ(ポップアップ出すかどうか)
	/// 2:他者強制メッセージ(無料ガチャ有り)、4:他者強制メッセージ(無料ガチャ無し)
	/// 0:通常
	/// </summary>
	public static int OthersCompelMessageFlag { get { return othersCompelMessageFlag; } }

	/// <summary>
	/// 残り報酬数
	/// </summary>
	public static int RewardRemainingCount { get { return rewardRemainingCount; } }

	/// <summary>
	/// マイルームお知らせフラグ
	/// </summary>
	public static int MyRoomNoticeFlag { get { return myroomNoticeFlag; } }

	/// <summary>
	/// マイルームお知らせトライアルID
	/// </summary>
	public static int MyRoomTrialId { get { return myroomTrialId; } }

	/// <summary>
	/// Parses a JSON response and copies the fields under "myroom_data" into the static state; a
	/// response that is not a JSON object or lacks that key changes nothing but the comment cache.
	/// </summary>
	public static void CheckCommonUserData(string apiResponseData)
	{
		// Cleared before any parsing, so the next CommentList read rebuilds from whatever
		// commentList holds after this call.
		checkTime = "";

		// A JSON object comes back as a dictionary; any other result becomes null through the as
		// cast and skips all updates.
		IDictionary<string, object> resultDic = MiniJson.Deserialize(apiResponseData) as IDictionary<string, object>;
		if (resultDic != null)
		{
			if (resultDic.ContainsKey("myroom_data"))
			{
				IDictionary<string, object> conmonUserData = resultDic["myroom_data"] as IDictionary<string, object>;
				// A myroom_data that is null or not an object ends the call with no fields
				// changed.
				if (conmonUserData == null)
				{
					return;
				}

				// Every field under chara_info follows one rule: it is updated only if its key
				// exists with a non-null value, otherwise the value from an earlier call stays.
				if (conmonUserData.ContainsKey("chara_info") && conmonUserData["chara_info"] != null)
				{
					IDictionary<string, object> charaInfo = conmonUserData["chara_info"] as IDictionary<string, object>;
					if (charaInfo.ContainsKey("m_title_id") && charaInfo["m_title_id"] != null)
					{
						titleId = Convert.ToInt32(charaInfo["m_title_id"]);
					}
					if (charaInfo.ContainsKey("m_chara_id") && charaInfo["m_chara_id"] != null)
					{
						charaId = Convert.ToInt32(charaInfo["m_chara_id"]);
					}
					if (charaInfo.ContainsKey("m_myroom_chara_dress_id") && charaInfo["m_myroom_chara_dress_id"] != null)
					{
						dressId = Convert.ToInt32(charaInfo["m_myroom_chara_dress_id"]);
					}
					if (charaInfo.ContainsKey("level") && charaInfo["level"] != null)
					{
						level = Convert.ToInt32(charaInfo["level"]);
					}
					if (charaInfo.ContainsKey("level_max") && charaInfo["level_max"] != null)
					{
						levelMax = Convert.ToInt32(charaInfo["level_max"]);
					}
					if (charaInfo.ContainsKey("score_now") && charaInfo["score_now"] != null)
					{
						scoreNow = Convert.ToInt32(charaInfo["score_now"]);
					}
					if (charaInfo.ContainsKey("score_max") && charaInfo["score_max"] != null)
					{
						scoreMax = Convert.ToInt32(charaInfo["score_max"]);
					}
					if (charaInfo.ContainsKey("limit_time") && charaInfo["limit_time"] != null)
					{
						limitTime = (string)charaInfo["limit_time"];
					}
					if (charaInfo.ContainsKey("until_the_break") && charaInfo["until_the_break"] != null)
					{
						untilBreak = Convert.ToInt32(charaInfo["until_the_break"]);
					}
					if (charaInfo.ContainsKey("until_the_break_max") && charaInfo["until_the_break_max"] != null)
					{
						untilBreakMax = Convert.ToInt32(charaInfo["until_the_break_max"]);
					}
					if (charaInfo.ContainsKey("bg_file_name") && charaInfo["bg_file_name"] != null)
					{
						bgFileName = (string)charaInfo["bg_file_name"];
					}
					if (charaInfo.ContainsKey("bgm") && charaInfo["bgm"] != null)
					{
						bgm = (string)charaInfo["bgm"];
					}
					if (charaInfo.ContainsKey("room_name") && charaInfo["room_name"] != null)
					{
						roomName = (string)charaInfo["room_name"];
					}
					if (charaInfo.ContainsKey("notice_flag") && charaInfo["notice_flag"] != null)
					{
						// フラグを保持
						noticeFlag = Convert.ToInt32(charaInfo["notice_flag"]);
					}
					// Unlike the other fields, the key alone is enough to reset the list; the
					// foreach casts each element to string, so a non-string entry throws
					// InvalidCastException.
					if (charaInfo.ContainsKey("release_category_list"))
					{
						releaseCategoryList = new List<string>();
						if (charaInfo["release_category_list"] != null)
						{
							IList dataList = charaInfo["release_category_list"] as IList;
							if (dataList != null)
							{
								foreach (string val in dataList)
								{
									//カテゴリをリストへ保存
									releaseCategoryList.Add(val);
								}
							}
						}
					}
					if (charaInfo.ContainsKey("release_gstory_id") && charaInfo["release_gstory_id"] != null)
					{
						releaseGstoryId = Convert.ToInt32(charaInfo["release_gstory_id"]);
					}
					if (charaInfo.ContainsKey("memory_new_flag") && charaInfo["memory_new_flag"] != null)
					{
						memoryNewFlag = Convert.ToInt32(charaInfo["memory_new_flag"]);
					}
					if (charaInfo.ContainsKey("closet_new_flag") && charaInfo["closet_new_flag"] != null)
					{
						closetNewFlag = Convert.ToInt32(charaInfo["closet_new_flag"]);
					}
					if (charaInfo.ContainsKey("first_flag") && charaInfo["first_flag"] != null)
					{
						firstFlag = Convert.ToInt32(charaInfo["first_flag"]);
					}
					// The first_gstory_id value is exposed as GstoryId, while release_gstory_id
					// feeds ReleaseGstoryId.
					if (charaInfo.ContainsKey("first_gstory_id") && charaInfo["first_gstory_id"] != null)
					{
						gstoryId = Convert.ToInt32(charaInfo["first_gstory_id"]);
					}
					if (charaInfo.ContainsKey("story_new_flag") && charaInfo["story_new_flag"] != null)
					{
						storyNewFlag = Convert.ToInt32(charaInfo["story_new_flag"]);
					}
					if (charaInfo.ContainsKey("compel_message_flag") && charaInfo["compel_message_flag"] != null)
					{
						// Convert.ToBoolean accepts a JSON boolean or a number, where any non-zero
						// number gives true; free_gacha_flag below is read the same way.
						compelMessageFlag = Convert.ToBoolean(charaInfo["compel_message_flag"]);
					}
					if (charaInfo.ContainsKey("compel_message_id") && charaInfo["compel_message_id"] != null)
					{
						compelMessageId = Convert.ToInt32(charaInfo["compel_message_id"]);
					}
					if (charaInfo.ContainsKey("compel_message_popup_title") && charaInfo["compel_message_popup_title"] != null)
					{
						compelMessagePopupTitle = (string)charaInfo["compel_message_popup_title"];
					}
					if (charaInfo.ContainsKey("compel_message_popup_sentence") && charaInfo["compel_message_popup_sentence"] != null)
					{
						compelMessagePopupSentence = (string)charaInfo["compel_message_popup_sentence"];
					}
					if (charaInfo.ContainsKey("compel_message_memory_flag") && charaInfo["compel_message_memory_flag"] != null)
					{
						compelMessageMemoryFlag = Convert.ToInt32(charaInfo["compel_message_memory_flag"]);
					}
					if (charaInfo.ContainsKey("reward_remaining_count") && charaInfo["reward_remaining_count"] != null)
					{
						rewardRemainingCount = Convert.ToInt32(charaInfo["reward_remaining_count"]);
					}
				}
				// Each image entry must be an object with face_type and img, or the
				// CharaImageListDto constructor throws KeyNotFoundException.
				if (conmonUserData.ContainsKey("chara_image_list") && conmonUserData["chara_image_list"] != null)
				{
					IList charaImageMasterData = conmonUserData["chara_image_list"] as IList;
					charaImageList = new List<CharaImageListDto>(charaImageMasterData.Count);
					if (charaImageMasterData != null)
					{
						foreach (IDictionary<string, object> val in charaImageMasterData)
						{
							charaImageList.Add(new CharaImageListDto(val));
						}
					}
				}
				// The new comment list takes effect on the next CommentList read, since checkTime
				// was cleared at the top.
				if (conmonUserData.ContainsKey("comment_list") && conmonUserData["comment_list"] != null)
				{
					IList commentMasterData = conmonUserData["comment_list"] as IList;
					commentList = new List<CommentListDto>(commentMasterData.Count);
					if (commentMasterData != null)
					{
						foreach (IDictionary<string, object> val in commentMasterData)
						{
							commentList.Add(new CommentListDto(val));
						}
					}
				}
				// Each banner entry needs banner_id, img, type and data keys.
				if (conmonUserData.ContainsKey("banner_list") && conmonUserData["banner_list"] != null)
				{
					IList bannerMasterData = conmonUserData["banner_list"] as IList;
					bannerList = new List<BannerListDto>(bannerMasterData.Count);
					if (bannerMasterData != null)
					{
						foreach (IDictionary<string, object> val in bannerMasterData)
						{
							bannerList.Add(new BannerListDto(val));
						}
					}
				}
				if (conmonUserData.ContainsKey("myroom_status") && conmonUserData["myroom_status"] != null)
				{
					myRoomStatus = Convert.ToInt32(conmonUserData["myroom_status"]);
				}
				// When entrance_popup is present and non-null, all five popup fields are first
				// reset to "" or 0 so keys missing from this popup don't carry over from an
				// earlier one; when it is absent the old values remain.
				if (conmonUserData.ContainsKey("entrance_popup") && conmonUserData["entrance_popup"] != null)
				{
					IDictionary<string, object> entrancePopup = conmonUserData["entrance_popup"] as IDictionary<string, object>;
					// トライアル終了日付
					entrancePopupDate = "";
					// 入室時ポップアップ状態
					entrancePopupStatus = 0;
					// トライアル名
					entrancePopupTrialName = "";
					myroomNoticeFlag = 0;
					myroomTrialId = 0;
					if (entrancePopup != null)
					{
						if (entrancePopup.ContainsKey("date") && entrancePopup["date"] != null)
						{
							entrancePopupDate = (string)entrancePopup["date"];
						}
						if (entrancePopup.ContainsKey("popup_status") && entrancePopup["popup_status"] != null)
						{
							entrancePopupStatus = Convert.ToInt32(entrancePopup["popup_status"]);
						}
						if (entrancePopup.ContainsKey("trial_name") && entrancePopup["trial_name"] != null)
						{
							entrancePopupTrialName = (string)entrancePopup["trial_name"];
						}
						// This notice_flag is separate from the chara_info notice_flag kept in
						// noticeFlag; this one feeds MyRoomNoticeFlag.
						if (entrancePopup.ContainsKey("notice_flag") && entrancePopup["notice_flag"] != null)
						{
							myroomNoticeFlag = Convert.ToInt32(entrancePopup["notice_flag"]);
						}
						if (entrancePopup.ContainsKey("trial_id") && entrancePopup["trial_id"] != null)
						{
							myroomTrialId = Convert.ToInt32(entrancePopup["trial_id"]);
						}
					}
				}
				// These gacha and message flags sit directly under myroom_data, not under
				// chara_info, and keep their earlier values when absent.
				if (conmonUserData.ContainsKey("free_gacha_flag") && conmonUserData["free_gacha_flag"] != null)
				{
					freeGachaFlag = Convert.ToBoolean(conmonUserData["free_gacha_flag"]);
				}
				if (conmonUserData.ContainsKey("free_gacha_start_date") && conmonUserData["free_gacha_start_date"] != null)
				{
					freeGachaStartDate = (string)conmonUserData["free_gacha_start_date"];
				}
				if (conmonUserData.ContainsKey("gacha_played_flag") && conmonUserData["gacha_played_flag"] != null)
				{
					gachaPlayedFlag = Convert.ToInt32(conmonUserData["gacha_played_flag"]);
				}
				if (conmonUserData.ContainsKey("others_compel_message_flag") && conmonUserData["others_compel_message_flag"] != null)
				{
					othersCompelMessageFlag = Convert.ToInt32(conmonUserData["others_compel_message_flag"]);
				}
			}
		}
	}
}

/// <summary>
/// Face image entry pairing a face_type number with an image path that is resolved on each read.
/// </summary>
public class CharaImageListDto
{
	int faceType;

	string img;

	public int FaceType { get { return faceType; } }
	public string Img
	{
		get
		{
			return MasterDao.SetPathUrl(img, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
		}
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">データ</param>
	public CharaImageListDto(IDictionary<string, object> data)
	{
		// Both keys are required; the indexer throws KeyNotFoundException if either is missing.
		faceType = Convert.ToInt32(data["face_type"]);
		img = (string)data["img"];
	}
}

/// <summary>
/// Timed speech-bubble entry; CommentList compares its StartTime and EndTime as HH:mm strings.
/// </summary>
public class CommentListDto
{
	int commentId;

	int faceType;

	string comment;

	string voiceFile;

	string startTime;

	string endTime;

	public int CommentId { get { return commentId; } }

	public int FaceType { get { return faceType; } }

	public string Comment { get { return comment; } }

	public string VoiceFile { get { return voiceFile; } }

	public string StartTime { get { return startTime; } }

	public string EndTime { get { return endTime; } }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">データ</param>
	public CommentListDto(IDictionary<string, object> data)
	{
		commentId = Convert.ToInt32(data["comment_id"]);
		faceType = Convert.ToInt32(data["face_type"]);
		comment = (string)data["comment"];
		voiceFile = (string)data["voice_file"];
		// Times are stored unparsed; CommentList needs at least HH:mm in each.
		startTime = (string)data["start_time"];
		endTime = (string)data["end_time"];
	}
}

/// <summary>
/// Banner entry whose Type number and Data string are passed through unchanged.
/// </summary>
public class BannerListDto
{
	int bannerId;
	string imgUrl;
	int type;
	string data;

	public string ImgUrl
	{
		get
		{
			return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
		}
	}
	public int BannerId { get { return bannerId; } }
	public int Type { get { return type; } }
	public string Data { get { return data; } }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">データ</param>
	public BannerListDto(IDictionary<string, object> data)
	{
		bannerId = Convert.ToInt32(data["banner_id"]);
		imgUrl = (string)data["img"];
		type = Convert.ToInt32(data["type"]);
		// "this." is needed because the parameter named data hides the field.
		this.data = (string)data["data"];
	}
}
