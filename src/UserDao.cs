/*
 * Holds the signed-in user's profile, point and heart balances, purchases, tutorial progress,
 * continue-reading state, push settings and ticket data in static fields that the rest of the app
 * reads through getters and lookup methods. CheckCommonUserData fills these fields. It
 * deserializes a server JSON response, takes its "common_user_data" object, and copies each key
 * that is present into the matching field. Fields whose keys are absent keep their previous
 * values. Some collections are replaced on each response, others are merged key by key, and a few
 * are only appended to, so state builds up across responses until a later response overwrites it
 * or a Reset method clears it. The lookup methods mostly turn an int id into a string key and
 * return false, 0, "" or an empty object when nothing has been loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// Every member is static, so all callers share one copy of this state for the whole process.
/// </summary>
public class UserDao {
	/// <summary>
	/// 擬似取得ユーザー情報API
	/// </summary>
	private const string GET_USER_API = "/dummy_get_user_api.php";

	/// <summary>
	/// Maps a title id, as a string, to a date string. GetShowTutorialTitleDate reads it. It stays
	/// null until a response carries "show_tutorial_title_list", and each such response replaces
	/// the whole dictionary rather than merging into it.
	/// </summary>
	public static IDictionary<string, object> showTutorialTitleList;

	/// <summary>
	/// 購入済み作品
	/// </summary>
	public static IDictionary<string, object> purchaseTitleDic;

	/// <summary>
	/// @user.姓
	/// </summary>
	public static String lastName        = "";
	/// <summary>
	/// @user.名
	/// </summary>
	public static String firstName       = "";

	public static string LastName {
		get {
			return lastName;
		}
	}

	public static string FirstName {
		get {
			return firstName;
		}
	}

	/// <summary>
	/// Puts the last name first, joined by a single space. With "A" and "B" it returns "A B"; with
	/// both names still empty it returns a single space.
	/// </summary>
	public static string FullName {
		get {
			return LastName + " " + FirstName;
		}
	}

	/// <summary>
	/// @user.ニックネーム
	/// </summary>
	public static String nickName        = "";

	public static string NickName {
		get {
			return nickName;
		}
	}

	/// <summary>
	/// @user.生年月日
	/// </summary>
	public static int    birthDay        = 0;
	/// <summary>
	/// The free and charged balances come from the separate "free_point" and "charge_point" keys
	/// and are stored apart, so TotalPoint can sum them.
	/// </summary>
	public static int    freePoint       = 0;
	public static int    chargePoint     = 0;

	public static int BirthDay {
		get {
			return birthDay;
		}
	}

	public static int FreePoint {
		get {
			return freePoint;
		}
	}

	public static int ChargePoint {
		get {
			return chargePoint;
		}
	}

	/// <summary>
	/// Computed on every read rather than stored. For example, 30 free plus 120 charged gives 150.
	/// </summary>
	public static int TotalPoint {
		get {
			return freePoint + chargePoint;
		}
	}

	public static bool saleFlag			= false;

	public static bool SaleFlag {
		get {
			return saleFlag;
		}
	}

	/// <summary>
	/// freeHeart is filled from the response key "heart", not from a key named after the field.
	/// </summary>
	public static int freeHeart			= 0;
	public static int chargeHeart		= 0;

	public static int FreeHeart {
		get {
			return freeHeart;
		}
	}

	public static int ChargeHeart {
		get {
			return chargeHeart;
		}
	}

	/// <summary>
	/// Sums free and charged hearts on each read. For example, 5 plus 10 gives 10 + 5 = 15.
	/// </summary>
	public static int Heart {
		get {
			return freeHeart + chargeHeart;
		}
	}

	/// <summary>
	/// Within this class, ids are only ever added to this list, and only when not already present.
	/// An id that drops out of a later response therefore stays here, even though purchaseTitleDic
	/// is replaced.
	/// </summary>
	public static List<int> purchaseTitleList = new List<int>();
	public static List<int> PurchaseTitleList {
		get {
			return purchaseTitleList;
		}
	}

	/// <summary>
	/// サブスク機能利用可能リスト
	/// </summary>
	private static List<string> enableSubscription = new List<string>();

	/// <summary>
	/// サブスク機能利用可能リスト
	/// </summary>
	/// <returns></returns>
	public static List<string> EnableSubscription {
		get {
			return enableSubscription;
		}
	}

	/// <summary> この値が1以上の場合、既存サブスク会員 </summary>
	private static int subscriptionContinuedMonths = 0;
	/// <summary>
	/// Read together with NewSubscriptionContinuedMonths by IsSubscriptionMember.
	/// </summary>
	public static int SubscriptionContinuedMonths {
		get {
			return subscriptionContinuedMonths;
		}
	}

	/// <summary> この値が1以上の場合、新規サブスク会員 </summary>
	private static int newSubscriptionContinuedMonths = 0;
	public static int NewSubscriptionContinuedMonths {
		get {
			return newSubscriptionContinuedMonths;
		}
	}

	/// <summary> 年額ストーリーチケット保有枚数 </summary>
	private static int memberStoryTicket = 0;
	public static int MemberStoryTicket {
		get {
			return memberStoryTicket;
		}
	}

	/// <summary> IDFVが見つからずIDFAからの移行を実行した際に1 </summary>
	private static int idfvDifferenceFlag = 0;
    public static int IdfvDifferenceFlag {
        get {
            return idfvDifferenceFlag;
        }
    }

    /// <summary> お気に入り作品リスト </summary>
    private static IDictionary<string, object> titleFavoriteList;
    public static IDictionary<string, object> TitleFavoriteList {
        get {
            return titleFavoriteList;
        }
    }

    /// <summary>
    /// ストコンGストリスト
    /// </summary>
	private static IDictionary<string, object> titleContinueScenarioList;
	/// <summary>
	/// Keyed by title id string. GetTitleContinueGstory converts the stored value to int.
	/// </summary>
	private static IDictionary<string, object> titleContinueGstoryList;
	private static IDictionary<string, object> gstoryContinueScenarioList;
	/// <summary>
	/// Returns the dictionary itself, so callers see later merges. It stays null until a response
	/// carries "gstory_continue".
	/// </summary>
	public static IDictionary<string, object> GstoryContinueScenarioList {
		get {
			return gstoryContinueScenarioList;
		}
	}

	/// <summary>
	/// GストコンシナリオNameリスト
	///  #５３５６
	/// </summary>
	private static IDictionary<string, object> titleContinueScenarioNameList;
	public static IDictionary<string, object> TitleContinueScenarioNameList {
		get {
			return titleContinueScenarioNameList;
		}
	}
	/// <summary>
	/// ストコン対象Gストーリーリスト
	/// </summary>
	private static List<Int32> purchaseGstoryList = new List<Int32>();
	/// <summary>
	/// Filled by merging "purchase_gstory_list"; isGstoryPurchase and isPurchase read it.
	/// </summary>
	public static  List<Int32> PurchaseGstoryList{
		get {
			return purchaseGstoryList;
		}
	}

    /// <summary>
	/// ストコンリスト追加
	/// 3.5.2
	/// </summary>
	private static IDictionary<string, object> titleContinueStoryTypeList;
	/// <summary>
	/// Both dictionaries below are merged key by key like the other continue lists. They are read
	/// by GetTitleContinueChapterStoryTypeId and GetGstoryContinueChapterStoryType.
	/// </summary>
	private static IDictionary<string, object> titleContinueChapterStoryTypeList;
	private static IDictionary<string, object> gstoryContinueChapterStoryTypeList;

	/// <summary>
	/// 新規インストールタイプ : 新規 = 0, 引き継ぎ = 1, MM後編中期版作品 = 2
	/// </summary>
	public static int userInstallType = 0;
	/// <summary>
	/// userInstallType is an int, so comparing it with these enum members needs a cast.
	/// </summary>
	public enum INSTALL_TYPE { EXISTING = 3, DELETED = 4 };
	public static int UserInstallType {
		get {
			return userInstallType;
		}
	}


	/// <summary>参加型 : No Action=0, Agreed Specific Games=1, Did Not Agree Specific Games=2</summary>
	public static int playerType = 1;
	/// <summary>
	/// playerType is an int, so comparing it with this member needs a cast.
	/// </summary>
	public enum PLAYER_TYPE { VOLUNTARY_REINSTALL = 3 };
	public static int PlayerType {
		get {
			return playerType;
		}
	}

	/// <summary> パスワード登録フラグ </summary>
	private static bool passwordRegistFlag = false;
	public static bool PasswordRegistFlag {
		get {
			return passwordRegistFlag;
		}
	}

	/// <summary>
	/// * 無料ポイント有効期限がある場合は日付を返す
	/// * 無料ポイントが複数期限を持つ場合があるので、
	/// 直近ですぐ有効期限が切れるもの
	/// </summary>
	public static string freePointInvalidDate = "";

	/// <summary>
	/// 直近で期限が切れる系無料ポイント数
	/// </summary>
	public static int    freePointInvalidCount = 0;

	/// <summary>
	/// * 無料ハートの有効期限がある場合は日付を返す
	/// * 無料ハートが複数期限を持つ場合があるので、
	/// 直近ですぐ有効期限が切れるもの
	/// </summary>
	public static string freeHeartInvalidDate = "";

	/// <summary>
	/// 直近で期限が切れる系無料ハート数
	/// </summary>
	public static int    freeHeartInvalidCount = 0;

	public static string FreePointInvalidDate {
		get {
			return freePointInvalidDate;
		}
	}
		
	public static int FreePointInvalidCount {
		get {
			return freePointInvalidCount;
		}
	}

	public static string FreeHeartInvalidDate {
		get {
			return freeHeartInvalidDate;
		}
	}

	public static int FreeHeartInvalidCount {
		get {
			return freeHeartInvalidCount;
		}
	}

	/// <summary>
	/// Null until a response carries a non-null "unlimited_ticket_info". It is set back to null by
	/// ResetUnlimitedTicketInfo, or by the null-data rule in CheckCommonUserData.
	/// </summary>
	private static UnlimitedTicketInfoDto unlimitedTicketInfo = null;
	public static UnlimitedTicketInfoDto UnlimitedTicketInfo {
		get {
			return unlimitedTicketInfo;
		}
	}

    /// <summary> プレゼント受取最終日 </summary>
    public static string presentLatestDate = "";
    public static string PresentLatestDate {
        get {
            return presentLatestDate;
        }
    }

    /// <summary> 課金ユーザーのクーポン受取最終日 </summary>
    public static string couponLatestDate = "";
    public static string CouponLatestDate {
        get {
            return couponLatestDate;
        }
    }

	// ルーレット残り回数
	private static int rouletteRemainingCount = 0;
	public static int RouletteRemainingCount {
		get {
			return rouletteRemainingCount;
		}
	}

    /// <summary>ボーナスプレイのガチャシリーズID</summary>
    private static int bonusPlayGachaSeriesId = 0;
    /// <summary>
    /// Can be written both through this setter and by the "bonus_play_gacha_series_id" key;
    /// whichever runs last wins.
    /// </summary>
    public static int BonusPlayGachaSeriesId {
        get {
            return bonusPlayGachaSeriesId;
        }
        set {
            bonusPlayGachaSeriesId = value;
        }
    }

	/// <summary>
	/// 続きから可能なストーリー
	/// 1:スタンダードストーリー 2:ガチャストーリー
	/// </summary>
	private static int resumeStoryType = 0;
	public static int ResumeStoryType {
		get {
			return resumeStoryType;
		}
	}

	/// <summary>
	/// 続きから可能な作品一話読みストーリー
	/// 1:スタンダードストーリー 2:ガチャストーリー
	/// </summary>
	private static int resumeChapterStoryType = 0;
	public static int ResumeChapterStoryType {
		get {
			return resumeChapterStoryType;
		}
	}

	/// <summary>
	/// 現在の時刻を保持した文字列
	/// </summary>
	private static string nowDateTime;
	/// <summary>
	/// Kept as the raw server string without parsing. It is null until the first response that
	/// carries "now_datetime".
	/// </summary>
	public static string NowDateTime {
		get {
			return nowDateTime;
		}
	}

    /// <summary>
    /// Emptied and refilled from each response that carries "time_sale_list", so it mirrors only
    /// the latest one. isGstoryTimeSale and GetTimeSalePoint scan it.
    /// </summary>
    private static List<UTimeSaleDto> timeSaleItem = null;
	/// <summary>
	/// Rebuilt from "clear_challenge_info" whenever that key is present and non-null; otherwise the
	/// previous instance is kept.
	/// </summary>
	private static ChallengeClearDao challengeClearDao = null;
	public static ChallengeClearDao ChallengeClearDao {
		get {
			return challengeClearDao;
		}
	}

	/// <summary>
	/// Both tutorial lists start null. The TutorialList and VoteTutorialList getters create empty
	/// lists on first read, so the lookup methods can iterate without a null check.
	/// </summary>
	private static List<UTutorialDto> tutorialList = null;
	private static List<UVoteTutorialDto> voteTutorialList = null;

    // プッシュ通知設定リスト
    private static List<UPushNoticeDto> pushNoticeList = null;

    // ビギナーチケット情報
    private static BeginnerTicketDataDto beginnerTicketData;
	/// <summary>
	/// Has a public setter besides being filled from "beginner_ticket_data".
	/// </summary>
	public static BeginnerTicketDataDto BeginnerTicketData
    {
		get
        {
			return beginnerTicketData;
        }
        set
        {
            beginnerTicketData = value;
        }
    }

    // 使用済みビギナーチケット情報
    private static UsedBeginnerTicketDataDto usedBeginnerTicketData;
    public static UsedBeginnerTicketDataDto UsedBeginnerTicketData
    {
        get
        {
            return usedBeginnerTicketData;
        }
    }

    // ビギナーチケット利用可能状態
    private static bool beginnerTicketValidFlag = false;
    public static bool BeginnerTicketValidFlag
    {
        get
        {
            return beginnerTicketValidFlag;
        }
    }

	/// <summary>
	/// サーバから返却されたJSONを共通の扱いで解釈（ユーザ情報の取り扱い）
	/// </summary>
	/// <param name="apiResponseData"></param>
	public static void CheckCommonUserData(string apiResponseData) {
		// APIのレスポンスの取得（シビアな場合のセッション切れの通知と、登録ユーザの情報の取得）
		IDictionary<string, object> responseDic = MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;

		// The as-cast gives null when the parsed value is not a Dictionary, and then no field is
		// changed at all.
		if (responseDic != null) {
			// ユーザ情報の取得で残してください
			if (responseDic.ContainsKey("common_user_data")) {
				// Returning here also skips the "get_reward_data" handling at the end of this
				// method.
				IDictionary<string, object> userData = responseDic["common_user_data"] as Dictionary<string, object>;
				if(userData == null) {
					return;
				}

				// 氏名
				if (userData.ContainsKey("last_name")) {
					// A direct string cast accepts a JSON null (stored as null) but throws
					// InvalidCastException for a non-string value.
					lastName       = (string)userData["last_name"];
				}
				if (userData.ContainsKey("first_name")) {
					firstName      = (string)userData["first_name"];
				}

				if (userData.ContainsKey("nickname")) {
					nickName      = (string)userData["nickname"];
				}
				if (userData.ContainsKey("birthday")) {
					// Convert.ToInt32 is used instead of a cast because the parsed number may be
					// boxed as some numeric type other than int, and a boxed value unboxes only to
					// its exact type.
					birthDay       = Convert.ToInt32(userData["birthday"]);
				}

				if (userData.ContainsKey("free_point")) {
					freePoint      = Convert.ToInt32(userData["free_point"]);
				}
				if (userData.ContainsKey("charge_point")) {
					chargePoint     = Convert.ToInt32(userData["charge_point"]);
				}
				if (userData.ContainsKey("sale_flag")) {
					// A direct bool cast, so the value must be a JSON boolean.
					saleFlag    = (bool)userData["sale_flag"];
				}
				if (userData.ContainsKey("heart")) {
					freeHeart      = Convert.ToInt32(userData["heart"]);
				}
				if (userData.ContainsKey("charge_heart")) {
					chargeHeart     = Convert.ToInt32(userData["charge_heart"]);
				}

                //チュートリアルリストの取得
                if (userData.ContainsKey("u_tutorial")) {
                    // A full "u_tutorial" array replaces the whole list. By contrast,
                    // "u_tutorial_update" below changes or adds a single entry.
                    IList userTutoLists     = userData["u_tutorial"] as IList;
                    tutorialList= new List<UTutorialDto>();
                    foreach(IDictionary<string, object> data in userTutoLists){
                        UTutorialDto dbData = new UTutorialDto();
            dbData.Set(data);
            tutorialList.Add(dbData);
        }
        }

                //チュートリアルリストの更新
                if (userData.ContainsKey("u_tutorial_update")) {
                    // Reads exactly the three keys "title_id", "tutorial_id" and "display_flag"
                    // from the update object.
                    IDictionary<string, object> userTutorial = userData["u_tutorial_update"] as IDictionary<string, object>;
                    int titleId      = Convert.ToInt32(userTutorial["title_id"]);
                    int tutorialId   = Convert.ToInt32(userTutorial["tutorial_id"]);
                    int displayFlag  = Convert.ToInt32(userTutorial["display_flag"]);
                    
                    // An empty list is swapped for a new empty one, which leaves the loop below
                    // with nothing to match, so the entry is appended.
                    if(tutorialList == null || tutorialList.Count == 0){
                        tutorialList = new List<UTutorialDto>();
                    }
                    bool isUpdated = false;
                    // The loop does not stop at the first match, so every entry with the same
                    // title and tutorial ids gets the new flag. For example, an update of title 5,
                    // tutorial 2, flag 1 against a stored entry for title 5, tutorial 2 with flag
                    // 0 leaves that entry with DisplayFlag 1.
                    for (int i = 0; i < tutorialList.Count; i++) {
                        UTutorialDto dbData = tutorialList[i];
                        if(dbData.TitleId == titleId && dbData.TutorialId == tutorialId){
                            isUpdated = true;
                            dbData.DisplayFlag = displayFlag;
                            tutorialList[i] = dbData;
                        }
                    }

                    // When nothing matched, a new DTO is built from the whole update object and
                    // appended.
                    if(!isUpdated){
                        UTutorialDto dbData = new UTutorialDto();
                        dbData.Set(userTutorial);
                        tutorialList.Add(dbData);
                    }
                }


				// 初回考察のチュートリアル？
				if (userData.ContainsKey("show_tutorial_title_list")) {
					showTutorialTitleList = userData["show_tutorial_title_list"] as Dictionary<string, object>;
				}
				if (userData.ContainsKey("purchase_title_list")) {
					// 購入済み作品リストの取得
					purchaseTitleDic = userData["purchase_title_list"] as Dictionary<string, object>;

					// The dictionary above is replaced each time, but this list is merged. A title
					// that disappears from a later response stays in purchaseTitleList, while
					// isTitlePurchase, which reads the dictionary, stops reporting it.
					if (purchaseTitleList == null) {
						purchaseTitleList = new List<int>();
					}
					foreach(KeyValuePair<string, object> purchaseTitle in purchaseTitleDic) {
						// Keys are title ids as strings; for example, "12" becomes 12.
						int titleId = Convert.ToInt32(purchaseTitle.Key);
						if(!purchaseTitleList.Contains(titleId)) {
							purchaseTitleList.Add(titleId);
						}
					}
				}

				if (userData.ContainsKey("purchase_gstory_list")) {
					if(purchaseGstoryList == null) {
						purchaseGstoryList = new List<int>();
					}
					// Same merge rule as titles: new ids are appended, duplicates are skipped, and
					// nothing is removed.
					IList purchaseGStoryList = userData["purchase_gstory_list"] as IList;
					foreach (var obj in purchaseGStoryList) {
						int gstoryId = Convert.ToInt32(obj);
						if (!purchaseGstoryList.Contains(gstoryId)) {
							purchaseGstoryList.Add(gstoryId);
						}
					}
				}
				// タイムセール中のGストーリー
				if (userData.ContainsKey("time_sale_list")) {
					IList gStoryList = userData["time_sale_list"] as IList;
					if(timeSaleItem == null) {
						timeSaleItem = new List<UTimeSaleDto>();
					} else {
						timeSaleItem.Clear();
					}
					// An empty array leaves the list cleared, so every earlier sale stops being
					// reported.
					if(gStoryList.Count > 0) {
						foreach(var gstory in gStoryList) {
							UTimeSaleDto element = new UTimeSaleDto();
							element.Set((IDictionary<String, object>)gstory);
							timeSaleItem.Add(element);
						}
					}
				}

				if (userData.ContainsKey("enable_subscription")) {
					// Replaced on each response that carries the key. Each element must be a
					// string for the foreach cast.
					enableSubscription    = new List<String>();
					IList list            = userData["enable_subscription"] as IList;
					foreach (string subscription in list) {
						enableSubscription.Add(subscription);
					}
				}

				if (userData.ContainsKey("subscription_continued_months")) {
					subscriptionContinuedMonths = Convert.ToInt32(userData["subscription_continued_months"]);
				}

				if (userData.ContainsKey("new_subscription_continued_months")) {
					newSubscriptionContinuedMonths = Convert.ToInt32(userData["new_subscription_continued_months"]);
				}

				if (userData.ContainsKey("member_story_ticket")) {
					memberStoryTicket     = Convert.ToInt32(userData["member_story_ticket"]);
				}

				if (userData.ContainsKey("idfv_difference_flag")) {
					idfvDifferenceFlag    = Convert.ToInt32(userData["idfv_difference_flag"]);
				}

				// ストーリーコンティニュー状態チェック
				if(userData.ContainsKey("title_continue")) {
					if(titleContinueScenarioList == null) {
						titleContinueScenarioList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["title_continue"] as Dictionary<string, object>;
					// Merge rule shared by every continue list and the favorites below: a key in
					// the response overwrites the stored value, a new key is added, and keys
					// missing from the response keep their old values. For example, stored
					// {"3":10} merged with {"3":12,"4":1} becomes {"3":12,"4":1}.
					foreach(var continueScenario in continueList) {
						if (titleContinueScenarioList.ContainsKey(continueScenario.Key)) {
							titleContinueScenarioList[continueScenario.Key] = continueScenario.Value;
						} else {
							titleContinueScenarioList.Add(continueScenario);
						}
					}
				}
				if(userData.ContainsKey("title_continue_gstory")) {
					if(titleContinueGstoryList == null) {
						titleContinueGstoryList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["title_continue_gstory"] as Dictionary<string, object>;
					foreach(var continueScenario in continueList) {
						if (titleContinueGstoryList.ContainsKey(continueScenario.Key)) {
							titleContinueGstoryList[continueScenario.Key] = continueScenario.Value;
						} else {
							titleContinueGstoryList.Add(continueScenario);
						}
					}
				}
				if(userData.ContainsKey("gstory_continue")) {
					if(gstoryContinueScenarioList == null) {
						gstoryContinueScenarioList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["gstory_continue"] as Dictionary<string, object>;
					foreach(var continueScenario in continueList) {
						if (gstoryContinueScenarioList.ContainsKey(continueScenario.Key)) {
							gstoryContinueScenarioList[continueScenario.Key] = continueScenario.Value;
						} else {
							gstoryContinueScenarioList.Add(continueScenario);
						}
					}
				}
                
                // ストコンシナリオNameリスト
                //  #５３５６
                if (userData.ContainsKey("title_continue_name")) {
					if (titleContinueScenarioNameList == null) {
						titleContinueScenarioNameList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["title_continue_name"] as Dictionary<string, object>;
					foreach(var continueScenario in continueList) {
						if (titleContinueScenarioNameList.ContainsKey(continueScenario.Key)) {
							titleContinueScenarioNameList[continueScenario.Key] = continueScenario.Value;
						} else {
							titleContinueScenarioNameList.Add(continueScenario);
						}
					}
				}

				// お気に入り
				if (userData.ContainsKey("title_favorite_list")) {
					if(titleFavoriteList == null) {
						titleFavoriteList = new Dictionary<string, object>();
					}
					IDictionary<string, object> favoriteList = userData["title_favorite_list"] as Dictionary<string, object>;
					foreach(var favorite in favoriteList) {
						if (titleFavoriteList.ContainsKey(favorite.Key)) {
							titleFavoriteList[favorite.Key] = favorite.Value;
						} else {
							titleFavoriteList.Add(favorite);
						}
					}
				}

				/*
				 * ストーリーコンテニュー追加
				 * issue#2420
				 * 3.5.2
				 */
				if(userData.ContainsKey("title_continue_story_type")) {
					if(titleContinueStoryTypeList == null) {
						titleContinueStoryTypeList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["title_continue_story_type"] as Dictionary<string, object>;
					foreach(var continueScenario in continueList) {
						if (titleContinueStoryTypeList.ContainsKey(continueScenario.Key)) {
							titleContinueStoryTypeList[continueScenario.Key] = continueScenario.Value;
						} else {
							titleContinueStoryTypeList.Add(continueScenario);
						}
					}
				}

				if(userData.ContainsKey("title_continue_chapter_story_type")) {
					if(titleContinueChapterStoryTypeList == null) {
						titleContinueChapterStoryTypeList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["title_continue_chapter_story_type"] as Dictionary<string, object>;
					foreach(var continueScenario in continueList) {
						if (titleContinueChapterStoryTypeList.ContainsKey(continueScenario.Key)) {
							titleContinueChapterStoryTypeList[continueScenario.Key] = continueScenario.Value;
						} else {
							titleContinueChapterStoryTypeList.Add(continueScenario);
						}
					}
				}

				if(userData.ContainsKey("gstory_continue_chapter_story_type")) {
					if(gstoryContinueChapterStoryTypeList == null) {
						gstoryContinueChapterStoryTypeList = new Dictionary<string, object>();
					}
					IDictionary<string, object> continueList = userData["gstory_continue_chapter_story_type"] as Dictionary<string, object>;
					foreach(var continueScenario in continueList) {
						if (gstoryContinueChapterStoryTypeList.ContainsKey(continueScenario.Key)) {
							gstoryContinueChapterStoryTypeList[continueScenario.Key] = continueScenario.Value;
						} else {
							gstoryContinueChapterStoryTypeList.Add(continueScenario);
						}
					}
				}

				// 続きから読みを出すためのフラグを取得 1:スタンダードストーリー 2:ガチャストーリー
				if (userData.ContainsKey("resume_story_type")) {
					resumeStoryType   = Convert.ToInt32(userData["resume_story_type"]);
				}

				// 続きから読みを出すためのフラグを取得 1:スタンダードストーリー 2:ガチャストーリー
				if (userData.ContainsKey("resume_chapter_story_type")) {
					resumeChapterStoryType   = Convert.ToInt32(userData["resume_chapter_story_type"]);
				}
				
				//現在の時間を取得
				if (userData.ContainsKey("now_datetime")) {
					nowDateTime = (string)userData["now_datetime"];
				}

				// 新規インストールタイプを取得
				if(userData.ContainsKey("user_install_type")){
					userInstallType = Convert.ToInt32(userData["user_install_type"]);
				}

				// 無料ポイントが直近で消える場合は、その有効期限と数が返ってきます
				if (userData.ContainsKey("free_point_invalid_date")) {
					freePointInvalidDate = (string)userData["free_point_invalid_date"];
				}

				if (userData.ContainsKey("free_point_invalid_count")) {
					freePointInvalidCount = Convert.ToInt32(userData["free_point_invalid_count"]);
				}

				// 無料ハートが直近で消える場合は、その有効期限と数が返ってきます
				if (userData.ContainsKey("free_heart_invalid_date")) {
					freeHeartInvalidDate = (string)userData["free_heart_invalid_date"];
				}

				if (userData.ContainsKey("free_heart_invalid_count")) {
					freeHeartInvalidCount = Convert.ToInt32(userData["free_heart_invalid_count"]);
				}

				if (userData.ContainsKey("unlimited_ticket_info")) {
					// A JSON null and a non-object value both give null here, and both take the
					// clearing rule below.
					IDictionary<string, object> utInfoData = userData["unlimited_ticket_info"] as IDictionary<string, object>;
					if (utInfoData == null) {
						// ユーザー情報APIから返却された「unlimited_ticket_info」データがNull、かつ現在保持している情報の使用状態が「1」以外の場合はDTOをクリアする
						if (UnlimitedTicketInfo != null && UnlimitedTicketInfo.TicketUseStatus != 1) {
							unlimitedTicketInfo = null;
						}
					} else {
						// A non-null object always builds a fresh DTO that replaces any held one.
						unlimitedTicketInfo = new UnlimitedTicketInfoDto(utInfoData);
					}
				}
				if (userData.ContainsKey("beginner_ticket_data")) {
					IDictionary<string, object> beginnerTicketInfoData = userData["beginner_ticket_data"] as IDictionary<string, object>;
					// Unlike the unlimited ticket, a null value here leaves the previously held
					// beginner ticket data as it was.
					if (beginnerTicketInfoData != null) {
						//初回登録時は値を取得する
						beginnerTicketData = new BeginnerTicketDataDto(beginnerTicketInfoData);
					}
				}
				if (userData.ContainsKey("used_beginner_ticket_data")) {
					IDictionary<string, object> usedBeginnerTicketInfoData = userData["used_beginner_ticket_data"] as IDictionary<string, object>;
					if (usedBeginnerTicketInfoData == null) {
						// ユーザー情報APIから返却された「usedBeginnerTicketData」データがNull、かつ現在保持している情報が「2:使用済み」の場合はDTOをクリアする
						if (UsedBeginnerTicketData != null && UsedBeginnerTicketData.TicketUseStatus == 2) {
							usedBeginnerTicketData = null;
						}
					} else {
						// A non-null object builds a fresh DTO that replaces the held one.
						usedBeginnerTicketData = new UsedBeginnerTicketDataDto(usedBeginnerTicketInfoData);
					}
				}
				if (userData.ContainsKey("beginner_ticket_valid_flag")) {
					beginnerTicketValidFlag = (bool)userData["beginner_ticket_valid_flag"];
				}

                // プレゼント受取最終日
                if(userData.ContainsKey("present_latest_date")){
                    presentLatestDate = (string) userData["present_latest_date"];
                }

                // 課金ユーザーのクーポン受取最終日
                if(userData.ContainsKey("coupon_latest_date")){
                    couponLatestDate = (string) userData["coupon_latest_date"];
                }
			
				// すでにプッシュ通知が来ている場合や、目的のプッシュ通知が通知された状態で会員に戻ってきたら通知は除去
				if (userData.ContainsKey("cancel_limited_id")) {
					// The local push id is offset by 80 from the server value; for example, a
					// "cancel_limited_id" of 3 cancels id 83.
					LocalPushHelper.CancelLocalPush(80 + Convert.ToInt32(userData["cancel_limited_id"]));
				}

				// ストーリー交換トークンの送信
				if (userData.ContainsKey("story_exchange_token")) {
					AdjustSettings.AdjustSend((string)userData["story_exchange_token"], true);
				}

                if (userData.ContainsKey("u_vote_tutorial")) {
                    // Entries are appended to what is already held. Unlike "u_tutorial", the
                    // existing list is not replaced, so entries from each response build up.
                    if(voteTutorialList == null || voteTutorialList.Count == 0){
    					voteTutorialList = new List<UVoteTutorialDto>();
    				}

                    IList voteTutoLists = userData["u_vote_tutorial"] as IList;
    				if(voteTutoLists != null) { 
                        for (int i = 0; i < voteTutoLists.Count; ++i) {
                            IDictionary<string, object> data = voteTutoLists[i] as Dictionary<string, object>;
                            UVoteTutorialDto dbData = new UVoteTutorialDto();
                            dbData.Set(data);
                            voteTutorialList.Add(dbData);
                        }
    				}
    			}

                //プッシュ通知フラグを新たに付随してきてくれる
                if (userData.ContainsKey("u_push_notice_list")) {
                    // A full "u_push_notice_list" replaces the list. The "_update" key below
                    // changes or adds entries one at a time.
                    IList pushnotice     = userData["u_push_notice_list"] as IList;
                    if(pushnotice != null){
                        pushNoticeList= new List<UPushNoticeDto>();
                        for (int i = 0; i < pushnotice.Count; ++i) {
                            IDictionary<string, object> data = pushnotice[i] as Dictionary<string, object>;
                            UPushNoticeDto dbData = new UPushNoticeDto();
                            dbData.Set(data);
                            pushNoticeList.Add(dbData);
                        }
                    }
                }
                //プッシュ設定の更新
                if (userData.ContainsKey("u_push_notice_list_update")) {
                    IList updatePushnotice = userData["u_push_notice_list_update"] as IList;
                    if(updatePushnotice != null){
                        for (int i = 0; i < updatePushnotice.Count; ++i) {
                            IDictionary<string, object> userData2 = updatePushnotice[i] as Dictionary<string, object>;

                            // Each update entry must carry "m_push_notice_type_id", "title_id" and
                            // "ignore_push_flag".
                            int pushNoticeType  = Convert.ToInt32(userData2["m_push_notice_type_id"]);
                            int titleId         = Convert.ToInt32(userData2["title_id"]);
                            int ignorePushFlag  = Convert.ToInt32(userData2["ignore_push_flag"]);
                            if(pushNoticeList == null || pushNoticeList.Count == 0){
                                pushNoticeList = new List<UPushNoticeDto>();
                            }
                            bool isUpdated = false;
                            // Matches on both title id and notice type and does not stop at the
                            // first match. For example, an update of type 2, title 7, flag 1 sets
                            // IgnorePushFlag 1 on every stored entry for type 2 and title 7; with
                            // no match, a DTO built from the whole update is appended.
                            for (int j = 0; j < pushNoticeList.Count; j++) {
                                UPushNoticeDto dbData = pushNoticeList[j];

                                if(dbData.TitleId == titleId && dbData.PushNoticeType == pushNoticeType){
                                    isUpdated = true;
                                    dbData.IgnorePushFlag = ignorePushFlag;
                                    pushNoticeList[j] = dbData;
                                }
                            }

                            if(!isUpdated){
                                UPushNoticeDto dbData = new UPushNoticeDto();
                                dbData.Set(userData2);
                                pushNoticeList.Add(dbData);
                            }
                        }
                    }
                }

				// ルーレット残り回数
				if (userData.ContainsKey("roulette_remaining_count")) {
					rouletteRemainingCount     = Convert.ToInt32(userData["roulette_remaining_count"]);
				}

				// パスワード登録
				if (userData.ContainsKey("password_regist_flag")) {
					passwordRegistFlag = (bool)userData["password_regist_flag"];
				}

				// 参加型
				if (userData.ContainsKey("player_type")) {
					playerType     = Convert.ToInt32(userData["player_type"]);
				}

				// ボーナスプレイのガチャシリーズID
				if (userData.ContainsKey("bonus_play_gacha_series_id")) {
					bonusPlayGachaSeriesId = Convert.ToInt32(userData["bonus_play_gacha_series_id"]);
				}

				// シビアなチェック失敗でFacebook IDが格納された場合
				if (userData.ContainsKey("facebook_id") && userData["facebook_id"] != null) {
					SessionData.Set(SessionDataKey.FACEBOOK_ID, userData["facebook_id"].ToString());
				}

				// シビアなチェック失敗でAppleIDが格納された場合
				if (userData.ContainsKey("apple_user_id") && userData["apple_user_id"] != null) {
					SessionData.Set(SessionDataKey.APPLE_USER_ID, userData["apple_user_id"].ToString());
				}

				// Apple Email格納
				if (userData.ContainsKey("apple_user_email") && userData["apple_user_email"] != null) {
					SessionData.Set(SessionDataKey.APPLE_EMAIL, userData["apple_user_email"].ToString());
				}
				
				if(userData.ContainsKey("clear_challenge_info") && userData["clear_challenge_info"] != null) {
					challengeClearDao = new ChallengeClearDao (userData["clear_challenge_info"] as IList);
				}
			}

			// OPENAPI-03 ダウンロードレスポンス
			if (responseDic.ContainsKey("get_reward_data"))
			{
				var dataList = responseDic["get_reward_data"] as IList;
				if (dataList != null) {
					// 空の場合は件数分の容量で作成しなおし
					if (mGetRewrdInfoList.Count == 0) {
						mGetRewrdInfoList = new List<GetRewardInfoDto>(dataList.Count);
					}
					foreach (IDictionary<string, object> getData in dataList) {
						mGetRewrdInfoList.Add(new GetRewardInfoDto(getData));
					}
				}
			}
		}
	}


	// チュートリアル表示可否
	public static List<UTutorialDto> TutorialList {
		get {
			if ( tutorialList == null) {
				tutorialList = new List<UTutorialDto>();
			}
			return tutorialList;
		}
	}

	/// <summary>
	/// Returns true when there is no matching entry, so a tutorial with no record counts as
	/// displayable. With several matches, the last one decides: DisplayFlag 0 gives true, anything
	/// else gives false. For example, an entry with DisplayFlag 1 gives false.
	/// </summary>
	public static bool GetDtoTutorialDisplay(TutorialType tutorialId, int titleId = 0) {

		int tTutorialId = (int)tutorialId;

		bool dispFlag = true;
		foreach (UTutorialDto t in TutorialList) {
			
			if (t.TutorialId == tTutorialId && t.TitleId == titleId) {
                dispFlag = (t.DisplayFlag == 0) ? true : false;
			}
		}
		return dispFlag;
	}

	/// <summary>
	/// Returns the last matching entry. When nothing matches, it returns a newly built empty DTO
	/// rather than null.
	/// </summary>
	public static UTutorialDto GetDtoTutoria(TutorialType tutorialId, int titleId = 0) {

		int tTutorialId = (int)tutorialId;

		UTutorialDto dto = new UTutorialDto ();
		foreach ( UTutorialDto t in TutorialList) {
			if (t.TutorialId == tTutorialId && t.TitleId == titleId) {
				dto = t;
			}
		}
		return dto;
	}

	/// <summary>
	/// 初回解説表示可日時取得
	/// </summary>
	/// <returns></returns>
	public static DateTime GetShowTutorialTitleDate(Int32 titleId) {
		// 表示可日時（該当がない場合はDateTimeの既定値）
		DateTime tutorialTitleDateTime = new DateTime();
		// When nothing is found, this returns the default DateTime, which equals
		// DateTime.MinValue. A stored value that DateTime.Parse cannot read throws
		// FormatException.
		if (showTutorialTitleList != null
			&& showTutorialTitleList.Count != 0) {
			if (showTutorialTitleList.ContainsKey(titleId.ToString())) {
				tutorialTitleDateTime = DateTime.Parse((string)showTutorialTitleList[titleId.ToString()]
					, System.Globalization.CultureInfo.InvariantCulture);
			}

		}

		return tutorialTitleDateTime;
	}

	// チュートリアル表示可否
	public static List<UVoteTutorialDto> VoteTutorialList {
		get {
			if ( voteTutorialList == null) {
				voteTutorialList = new List<UVoteTutorialDto>();
			}
			return voteTutorialList;
		}
	}

	/// <summary>
	/// Only the presence of a matching entry matters: any entry with the same vote id and tutorial
	/// id gives false, whatever its other fields hold.
	/// </summary>
	public static bool GetDtoVoteTutoriaDisplay(int voteId, VoteTutorialType tutorialId) {
		
		int tTutorialId = (int)tutorialId;
		
		bool dispFlag = true;
		foreach (UVoteTutorialDto t in VoteTutorialList) {
			
			if (t.VoteId == voteId && t.TutorialId == tTutorialId) {
				dispFlag = false;
			}
		}
		return dispFlag;
	}


	// 購入済み判定
	public static bool isTitlePurchase(int titleId) {
		bool result = false;
		if(purchaseTitleDic != null
			&& purchaseTitleDic.Count != 0) {
			result = purchaseTitleDic.ContainsKey(titleId.ToString());
		} else {
			result = false;
		}
		return result;
	}

	/// <summary>
	/// 何かしらの作品を購入済みかどうか
	/// </summary>
	/// <returns></returns>
	public static bool isPurchase() {
		// どれか一個でも購入済みがあるかどうか
		if ((purchaseGstoryList != null && purchaseGstoryList.Count != 0)
			|| (purchaseTitleDic != null && purchaseTitleDic.Count != 0)) {
			return true;
		}
		return false;
	}

	// 購入済み判定
	public static bool isGstoryPurchase(int gstoryId) {
		bool result = false;
		if(purchaseGstoryList != null
			&& purchaseGstoryList.Count != 0) {
			result = purchaseGstoryList.Contains(gstoryId);
		} else {
			result = false;
		}
		return result;
	}

	// 期間限定セール判定
	public static bool isGstoryTimeSale(int gstoryId) {
		// Linear scan that stops at the first gstory id match.
		bool result = false;
        if(timeSaleItem != null
			&& timeSaleItem.Count != 0) {
            foreach(UTimeSaleDto timeSale in timeSaleItem) {
                if(timeSale.GStoryId == gstoryId) {
                    result = true;
                    break;
                }
            }
        } else {
            result = false;
		}
		return result;
	}
    // 期間限定セール売値判定
    public static int GetTimeSalePoint(int gstoryId) {
        // Returns the SalePoint of the first matching entry. The 0 returned for no match cannot be
        // told apart from a sale price of 0, so check isGstoryTimeSale when that matters.
        if (timeSaleItem != null
            && timeSaleItem.Count != 0) {
            foreach (UTimeSaleDto timeSale in timeSaleItem) {
                if (timeSale.GStoryId == gstoryId) {
                    return timeSale.SalePoint;
                }
            }
        }
        return 0;
    }


	//Gストコンティニュー判定
	public static bool isGstoryContinue(int gstoryId) {
		bool result = false;
		if(gstoryContinueScenarioList != null
			&& gstoryContinueScenarioList.Count != 0) {
			result = gstoryContinueScenarioList.ContainsKey(gstoryId.ToString());
		} else {
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when the gstory has no continue entry. Otherwise it converts the stored value to
	/// int.
	/// </summary>
	public static int GetGstoryContinueScenario(int gstoryId) {
		if(!isGstoryContinue(gstoryId)) {
			return 0;
		}
		return Convert.ToInt32(gstoryContinueScenarioList[gstoryId.ToString()]);
	}

	// ストコン判定
	public static bool isTitleContinue(int titleId) {
		bool result = false;
		if(titleContinueScenarioList != null
			&& titleContinueScenarioList.Count != 0) {
			result = titleContinueScenarioList.ContainsKey(titleId.ToString());
		} else {
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Returns 0 when the title has no entry in titleContinueScenarioList.
	/// </summary>
	public static int GetTitleContinueScenario(int titleId) {
		if(!isTitleContinue(titleId)) {
			return 0;
		}
		return Convert.ToInt32(titleContinueScenarioList[titleId.ToString()]);
	}

	/// <summary>
	/// Returns 0 when the title has no entry in titleContinueGstoryList.
	/// </summary>
	public static int GetTitleContinueGstory(int titleId) {
		if(!isTitleGstoryContinue(titleId)) {
			return 0;
		}
		return Convert.ToInt32(titleContinueGstoryList[titleId.ToString()]);
	}

	public static bool isTitleGstoryContinue(int titleId) {
		bool result = false;
		if(titleContinueGstoryList != null
			&& titleContinueGstoryList.Count != 0) {
			result = titleContinueGstoryList.ContainsKey(titleId.ToString());
		} else {
			result = false;
		}
		return result;
	}

	/// <summary>
	/// 最後に再生したストーリーのストーリー種別IDを取得
	/// :1=おかわり
	/// :7=作品1話
	/// :8=章1話
	/// :9=称号フリー(ホームのシャッフル再生含む)
	/// </summary>
	/// <param name="titleId"></param>
	public static int GetTitleContinueStoryTypeId(int titleId) {
		// Needs the title in both titleContinueScenarioList and titleContinueStoryTypeList. For
		// example, if the type list holds "7":8 but the scenario list has no "7", the result is 0.
		if(!isTitleContinue(titleId) || titleContinueStoryTypeList == null
			|| !titleContinueStoryTypeList.ContainsKey(titleId.ToString())) {
			return 0;
		}
		return Convert.ToInt32(titleContinueStoryTypeList[titleId.ToString()]);
	}


	/// <summary>
	/// 最後に再生したストーリーのストーリー種別IDを取得
	/// :7=作品1話
	/// :8=章1話
	/// </summary>
	/// <param name="titleId"></param>
	public static int GetTitleContinueChapterStoryTypeId(int titleId) {
		// Same two-list requirement as above, checked against the chapter story type list instead.
		if(!isTitleContinue(titleId) || titleContinueChapterStoryTypeList == null
			|| !titleContinueChapterStoryTypeList.ContainsKey(titleId.ToString())) {
			return 0;
		}
		return Convert.ToInt32(titleContinueChapterStoryTypeList[titleId.ToString()]);
	}

	/// <summary>
	/// 最後に再生したストーリーのストーリー種別IDを取得
	/// :7=作品1話
	/// :8=章1話
	/// </summary>
	/// <param name="gstoryId"></param>
	public static int GetGstoryContinueChapterStoryType(int gstoryId) {
		// Unlike the title variants, this does not require an entry in gstoryContinueScenarioList;
		// only the chapter story type list is checked.
		if(gstoryContinueChapterStoryTypeList == null || gstoryContinueChapterStoryTypeList.Count == 0) {
			return 0;
		}
		if (!gstoryContinueChapterStoryTypeList.ContainsKey(gstoryId.ToString())) {
			return 0;
		}
		return Convert.ToInt32(gstoryContinueChapterStoryTypeList[gstoryId.ToString()]);
	}

	/// <summary>
	/// ストコンのシナリオNameを取得する
	/// </summary>
	/// <param name="titleId"></param>
	/// <returns></returns>
	public static string GetContinueScenarioName(int titleId) {
		// Returns "" when the title has no continue entry, when no names are loaded, or when the
		// stored name is missing or null.
		if (!isTitleContinue(titleId)
			|| titleContinueScenarioNameList == null
			|| titleContinueScenarioNameList.Count == 0) {
			return "";
		}
		return titleContinueScenarioNameList.ContainsKey(titleId.ToString())
			&& titleContinueScenarioNameList[titleId.ToString()] != null
				? titleContinueScenarioNameList[titleId.ToString()].ToString() : "";
	}

	/// <summary>
	/// この作品がお気に入りに含まれているかどうか
	/// </summary>
	/// <param name="titleid"></param>
	/// <returns></returns>
	public static bool isFavoriteTitle(int titleid) {
		bool result = false;
		if(titleFavoriteList != null
			&& titleFavoriteList.Count != 0) {
			result = titleFavoriteList.ContainsKey(titleid.ToString());
		} else {
			result = false;
		}
		return result;
	}

	/// <summary>
	/// お気に入りフラグを取得する ※お気に入りじゃない場合は0を返す
	/// </summary>
	/// <param name="titleId"></param>
	/// <returns></returns>
	public static int GetFavoriteFlag(int titleId) {
		// Returns 0 for a title that is not a favorite. Otherwise it converts the stored value to
		// int, so a stored 0 looks the same as not being a favorite.
		if(!isFavoriteTitle(titleId)) {
			return 0;
		}
		return Convert.ToInt32(titleFavoriteList[titleId.ToString()]);
	}


	// プッシュリスト
	public static List<UPushNoticeDto> PushNoticeList {
		get {
			if ( pushNoticeList == null) {
				pushNoticeList = new List<UPushNoticeDto>();
			}
			return pushNoticeList;
		}
	}


	public static List<UTimeSaleDto> TimeSaleGstoryList{
		get{
            if(timeSaleItem == null) {
                timeSaleItem = new List<UTimeSaleDto>();
            }
			return timeSaleItem;
		}
	}

	/// <summary>
	/// Returns the first entry for the title regardless of its notice type, or null when there is
	/// none.
	/// </summary>
	public static UPushNoticeDto GetDtoTitleNotification(int titleId) {
		foreach (UPushNoticeDto push in PushNoticeList) {
			if (push.TitleId == titleId) {
				return push;
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the field directly instead of PushNoticeList, so an unloaded list gives false without
	/// being created.
	/// </summary>
	public static bool pushFlag(int type = 0) {
		// platformチェックしていない
		if (pushNoticeList == null) {
			return false;
		}
		
		// With type 0, this returns true as soon as any entry has IgnorePushFlag 0. With another
		// type, only entries of that type with IgnorePushFlag 0 count. For example, a single entry
		// of type 2 with flag 0 gives true for 0 or 2 and false for 3.
		foreach (UPushNoticeDto push in pushNoticeList) {
			if (type == 0) {
				if (push.IgnorePushFlag != 0) {
					continue;
				}
				return true;
			} else if (push.PushNoticeType == type && push.IgnorePushFlag == 0) {
				return true;
			}
		}
		return false;
	}
	
	
	// ----------------------------
	// OPENAPI-03 ダウンロードレスポンス
	// ----------------------------

	/// <summary> OPENAPI-03で取得した各RewardInfoのList </summary>
	private static IList<GetRewardInfoDto> mGetRewrdInfoList = new List<GetRewardInfoDto>();

	public static IList<GetRewardInfoDto> GetRewardInfoList {
		get {
			return mGetRewrdInfoList;
		}
	}

	/// <summary>
	/// 各リワードのダウンロード中のリストをクリア
	/// </summary>
	public static void ResetGetRewardInfoList()
	{
		// Assigns a new list instead of clearing the old one, so a reference taken earlier from
		// GetRewardInfoList keeps its items.
		mGetRewrdInfoList = new List<GetRewardInfoDto>();
	}

	/// <summary>
	/// 保持しているアンリミテッドチケット情報をクリア
	/// </summary>
	public static void ResetUnlimitedTicketInfo()
	{
		// CheckCommonUserData can also clear this value, but only when the response's data is null
		// and the held ticket's TicketUseStatus is not 1.
		unlimitedTicketInfo = null;
	}

	/// <summary>
	/// 会員登録判定
	/// </summary>
	public static bool IsSubscriptionMember()
	{
		// Either counter above 0 makes the user a member. For example, 0 and 3 gives true; zero or
		// negative values in both give false.
		if (0 < subscriptionContinuedMonths || 0 < newSubscriptionContinuedMonths){
			return true;
		} else {
			return false;
		}
	}
}
