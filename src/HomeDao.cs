/*
 * HomeDao is a static store for home-screen state decoded from server JSON, and its fields are
 * shared by every caller for the life of the app. homeDataDao copies a full response dictionary
 * into the fields, while the UsingBackUser coroutine fetches a smaller "home" object and refreshes
 * a subset of them. Almost every key only overwrites its field when it is present and non-null, so
 * earlier values survive partial responses; a few bonus lists and the score notice are cleared
 * instead. Notifications go through a chain: the list is replaced, CreateActionTypeList rebuilds
 * the set of action types, and OpenNotification posts the popup ids of one type before
 * RemoveActionType drops them locally. The Set* methods either build a master-data object or
 * refill the existing one in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolteDor;

/// <summary>
/// ホーム画面情報
/// </summary>
public class HomeDao
{
    /// <summary>プッシュ通知用</summary>
    private const string POST_NOTIFICATION_PARAM_KEY = "m_notification_popup_id";

    public const int ATION_TYPE_NEWS = 1;

    /// <summary>ホーム最新ニュースマスターデータ</summary>
    private static MHomeLayoutDao mHomeLayoutDao;
    /// <summary>
    /// Like the other master-data properties below, this returns null until homeDataDao or the
    /// matching Set* method assigns the field; there is no setter, so only this class replaces the
    /// object.
    /// </summary>
    public static MHomeLayoutDao MHomeLayoutDao { get => mHomeLayoutDao; }

    /// <summary>ホームバナーマスターデータ</summary>
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao;
    public static MHomeLayoutBannerDao MHomeLayoutBannerDao { get => mHomeLayoutBannerDao; }

    /// <summary>新規追加お知らせバナーのマスターデータ</summary>
    private static MAnnounceBannerDao mAnnounceBannerDao;
    public static MAnnounceBannerDao MAnnounceBannerDao { get => mAnnounceBannerDao; }

    /// <summary>"その他"ポップアップヘッダーマスターデータ</summary>
    private static MMorePopupHeaderDao mMorePopupHeaderDao;
    public static MMorePopupHeaderDao MMorePopupHeaderDao { get => mMorePopupHeaderDao; }

    /// <summary>機能グループマスターデータ</summary>
    private static MFeatureGroupDao mFeatureGroupDao;
    public static MFeatureGroupDao MFeatureGroupDao { get => mFeatureGroupDao; }

    /// <summary>機能リストマスターデータ</summary>
    private static MFeatureListDao mFeatureListDao;
    public static MFeatureListDao MFeatureListDao { get => mFeatureListDao; }

    /// <summary>起動時に読み込むポップアップ情報</summary>
    private static MStartupPopupDao mStartupPopupDao;
    public static MStartupPopupDao MStartupPopupDao { get => mStartupPopupDao; }

    /// <summary>現在時間</summary>
    private static int nowTimeStamp;
    /// <summary>
    /// Both homeDataDao and UsingBackUser write this, so it holds whichever response was parsed
    /// last.
    /// </summary>
    public static int NowTimeStamp { get => nowTimeStamp; }

    /// <summary>ホームバナー遷移先のWebView</summary>
    private static string freeBannerWebview;
    public static string FreeBannerWebview { get => freeBannerWebview; }

    /// <summary>お気に入りタイトルポップアップのフラグ</summary>
    private static bool isFavoriteTitlePopUpFlag;
    public static bool IsFavoriteTitlePopUpFlag { get => isFavoriteTitlePopUpFlag; }

    /// <summary>デイリーフリーボタン画像のパス</summary>
    private static string dailyfreeButtonImage;
    /// <summary>
    /// The raw value from homeDataDao is stored and passed through MasterDao.SetPathUrl on every
    /// read, not once at parse time; the same holds for the three button-image properties below.
    /// </summary>
    public static string DailyfreeButtonImage { get => MasterDao.SetPathUrl(dailyfreeButtonImage); }

    /// <summary>通知ボタン画像のパス</summary>
    private static string notificationButtonImage;
    public static string NotificationButtonImage { get => MasterDao.SetPathUrl(notificationButtonImage); }

    /// <summary>チャレンジボタン画像のパス</summary>
    private static string challengeButtonImage;
    public static string ChallengeButtonImage { get => MasterDao.SetPathUrl(challengeButtonImage); }

    /// <summary>タイムセールボタン画像のパス</summary>
    private static string timeSaleButtonImage;
    public static string TimeSaleButtonImage { get => MasterDao.SetPathUrl(timeSaleButtonImage); }

    /// <summary>初心者ミッションクリア数</summary>
    private static int challengeClearCount;
    /// <summary>
    /// Written by both parsers; only UsingBackUser also copies it into SessionData.
    /// </summary>
    public static int ChallengeClearCount { get => challengeClearCount; }

    /// <summary>初心者ミッション開始日</summary>
    private static string challengeStartDate;
    public static string ChallengeStartDate { get => challengeStartDate; }

    /// <summary>通常ストーリー続き中ストーリーID</summary>
    private static int latestContinueGstoryId;
    public static int LatestContinueGstoryId { get => latestContinueGstoryId; }

    /// <summary>特別ストーリー続き中タイトルID</summary>
    private static int latestContinueTitleId;
    public static int LatestContinueTitleId { get => latestContinueTitleId; }

    /// <summary>デフォルト表示ストーリータブ</summary>
    private static int defaultTabType;
    public static int DefaultTabType { get => defaultTabType; }

    /// <summary>声優出演ストーリー種別</summary>
    private static int voluserTabType;
    public static int VoluserTabType { get => voluserTabType; }

    /// <summary>最新キャンペーン時間</summary>
    private static string campaignLatestDate;
    public static string CampaignLatestDate { get => campaignLatestDate; }

    /// <summary>通知受信日時</summary>
    private static string notificationGetTime;
    /// <summary>
    /// Set only as a side effect of NotificationListActionType, to the GetTime of the last matching
    /// notification; if nothing matches it keeps its previous value.
    /// </summary>
    public static string NotificationGetTime { get => notificationGetTime; }

    /// <summary>タイムセール、有効期限ユーザー情報</summary>
    private static string timeSaleLimit;
    public static string TimeSaleLimit { get => timeSaleLimit; }

    /// <summary>タイムセール、有効期限現在日</summary>
    private static string timeSaleLimitNow;
    public static string TimeSaleLimitNow { get => timeSaleLimitNow; }

    // 無料ガチャ
    /// <summary>無料ガチャフラグ</summary>
    private static bool freeGachaFlag;
    /// <summary>
    /// The free gacha fields are filled only by UsingBackUser, never by homeDataDao.
    /// </summary>
    public static bool FreeGachaFlag { get => freeGachaFlag; }

    /// <summary>無料ガチャ開始時間（UNIXTIME）</summary>
    private static string freeGachaStartDate;
    public static string FreeGachaStartDate { get => freeGachaStartDate; }

    /// <summary>彼のお誕生日メッセージ表示フラグ</summary>
    private static int hisBdMessageFlag;
    /// <summary>
    /// The birthday and normal message flags and ids come only from compel_message_info in
    /// UsingBackUser, and the flags are stored as ints converted with Convert.ToInt32, not as
    /// bools.
    /// </summary>
    public static int HisBdMessageFlag { get => hisBdMessageFlag; }

    /// <summary>彼のお誕生日メッセージID</summary>
    private static int hisBirthdayId;
    public static int HisBirthdayId { get => hisBirthdayId; }

    /// <summary>あなたのお誕生日メッセージ表示フラグ</summary>
    private static int yourBdMessageFlag;
    public static int YourBdMessageFlag { get => yourBdMessageFlag; }

    /// <summary>あなたのお誕生日メッセージID</summary>
    private static int yourBirthdayId;
    public static int YourBirthdayId { get => yourBirthdayId; }

    /// <summary>通常メッセージ表示フラグ</summary>
    private static int normalMessageFlag;
    public static int NormalMessageFlag { get => normalMessageFlag; }

    /// <summary>通常メッセージID</summary>
    private static int normalMessageId;
    public static int NormalMessageId { get => normalMessageId; }

    /// <summary>転生ID</summary>
    private static int trialId;
    /// <summary>
    /// The trial fields come only from myroom_trial_info in UsingBackUser, and each one is updated
    /// on its own when its key is present.
    /// </summary>
    public static int TrialId { get => trialId; }

    /// <summary>転生有効期限</summary>
    private static string trialEndDate;
    public static string TrialEndDate { get => trialEndDate; }

    /// <summary>生まれ変わりCP名</summary>
    private static string trialName;
    public static string TrialName { get => trialName; }

    /// <summary>体験生まれ変わり終了ポップアップのフラグ</summary>
    private static bool trialEndHomePopupFlag;
    public static bool TrialEndHomePopupFlag { get => trialEndHomePopupFlag; }

    /// <summary>
    /// ボーナスポップアップ表示用ガチャID
    /// </summary>
    private static int bonusPopupDisplayGachaId;
    /// <summary>
    /// This is the only scalar here with a public setter; homeDataDao still overwrites whatever a
    /// caller set when bonus_popup_display_gacha_id arrives.
    /// </summary>
    public static int BonusPopupDisplayGachaId { get => bonusPopupDisplayGachaId; set => bonusPopupDisplayGachaId = value; }

    /// <summary>
    /// プロフィール画像バッジフラグ
    /// </summary>
    private static int profileImageBadgeFlag;
    /// <summary>
    /// The two profile-image flags are set only by UsingBackUser.
    /// </summary>
    public static int ProfileImageBadgeFlag { get => profileImageBadgeFlag; }

    /// <summary>
    /// プロフィール画像ふきだしフラグ
    /// </summary>
    private static int profileImageBallonFlag;
    public static int ProfileImageBallonFlag { get => profileImageBallonFlag; }

    /// <summary>
    /// Returns the live list, not a copy. homeDataDao and RemoveActionType swap in new list
    /// instances, so a reference held by a caller stops tracking later updates.
    /// </summary>
    public static IList<NotificationDto> NotificationList
    {
        get
        {
            // init guarantees a non-null list, so callers can iterate without a null check.
            init();
            return mNotificationList;
        }
    }

    /// <summary>アクションタイプリスト</summary>
    private static IDictionary<int, bool> mActionTypeList;
    /// <summary>アクションタイプリスト</summary>
    public static IDictionary<int, bool> ActionTypeList { get => mActionTypeList; }
    /// <summary>生まれ変わり状態Dto</summary>
    private static BeforeStatusDto mBeforeStatus;
    /// <summary>デイリーフリーDto</summary>
    private static DailyFreeDto mDailyFree;
    /// <summary>初回フラグ</summary>
    private static IDictionary<int, bool> isFirstFrag;
    /// <summary>初回フラグ</summary>
    public static IDictionary<int, bool> IsFirstFrag { get => isFirstFrag; }
    /// <summary>通知リスト</summary>
    private static IList<NotificationDto> mNotificationList = new List<NotificationDto>();
    /// <summary>ログインボーナスリスト</summary>
    private static IList<LoginBonusDto> mLoginBonusList = new List<LoginBonusDto>();
    /// <summary>
    /// Returns the live list. homeDataDao sometimes replaces it and sometimes clears it in place,
    /// and only the in-place clear is visible through a reference taken earlier; the same applies
    /// to the three bonus lists below.
    /// </summary>
    public static IList<LoginBonusDto> LoginBonusList { get => mLoginBonusList; }
    /// <summary>ログインボーナスセールスリスト</summary>
    private static IList<LoginBonusSalesDto> mLoginBonusSalesList = new List<LoginBonusSalesDto>();
    public static IList<LoginBonusSalesDto> LoginBonusSalesList { get => mLoginBonusSalesList; }
    /// <summary>カムバックボーナスリスト</summary>
    private static IList<ComeBackBonusDto> mComeBackBonusList = new List<ComeBackBonusDto>();
    public static IList<ComeBackBonusDto> ComeBackBonusList { get => mComeBackBonusList; }
    /// <summary>初心者特典ログインボーナスリスト</summary>
    private static IList<BeginnerLoginBonusDto> mBeginnerLoginBonusList = new List<BeginnerLoginBonusDto>();
    public static IList<BeginnerLoginBonusDto> BeginnerLoginBonusList { get => mBeginnerLoginBonusList; }

    /// <summary>お誕生日、期間限定クーポンリスト</summary>
    private static IList<BirthdayCouponListDto> mBirthdayCouponList = new List<BirthdayCouponListDto>();
    /// <summary>
    /// ResetBirthdayCouponList and homeDataDao swap in new list instances rather than changing this
    /// one.
    /// </summary>
    public static IList<BirthdayCouponListDto> BirthdayCouponList { get => mBirthdayCouponList; }

    /// <summary>生まれ変わり状態Dto</summary>
    public static BeforeStatusDto BeforeStatusDto { get => mBeforeStatus; }
    /// <summary>デイリーフリーDto</summary>
    public static DailyFreeDto DailyFree { get => mDailyFree; }

    /// <summary>投票イベント</summary>
    private static MVoteEventDto mVoteEventDto;
    public static MVoteEventDto MVoteEventDto { get => mVoteEventDto; }
    /// <summary>星を獲得できるストーリーキャプションリスト</summary>
    private static IList<GstoryCaptionListDto> mGstoryCaptionList = new List<GstoryCaptionListDto>();
    /// <summary>
    /// Maps a story id to its caption. SetGstoryCaptionList only adds entries to it, and nothing in
    /// this class clears it.
    /// </summary>
    private static IDictionary<int, string> mGstoryCaptionDic = new Dictionary<int, string>();

    /// <summary>
    /// homeDataDao sets this back to null on every call before reading notice_data, so a response
    /// without that key leaves it null, unlike most other fields.
    /// </summary>
    private static ScoreNoticeListDto scoreNoticeListDto;
    public static ScoreNoticeListDto ScoreNoticeListDto { get => scoreNoticeListDto; }

    /// <summary>アクションタイプリストの取得</summary>
    /// <returns>アクションタイプリストの取得</returns>
    /// <param name="actionType">アクションタイプ</param>
    public static IList<NotificationDto> NotificationListActionType(int actionType)
    {
        // Builds a fresh filtered list on each call, keeping the original order. For example,
        // action types [1, 2, 1] with actionType 1 return the first and third entries, and
        // notificationGetTime ends up as the third entry's GetTime.
        init();
        IList<NotificationDto> dtoList = new List<NotificationDto>();
        foreach (NotificationDto dto in mNotificationList)
        {
            if (dto.ActionType == actionType)
            {
                dtoList.Add(dto);
                // This side effect is the only place notificationGetTime is assigned.
                notificationGetTime = dto.GetTime;
            }
        }
        return dtoList;
    }

    /// <summary>
    /// アクションタイプリストの削除
    /// </summary>
    /// <param name="actionType">アクションタイプ</param>
    private static void RemoveActionType(int actionType)
    {
        // Called only from OpenNotification's response callback, so local removal happens after
        // the server has answered.
        init();
        int index = 0;
        IList<NotificationDto> notificationDtoList = new List<NotificationDto>();
        foreach (NotificationDto dto in mNotificationList)
        {
            if (dto.ActionType != actionType)
            {
                notificationDtoList.Add(dto);
            }
            index += 1;
        }

        // The filtered copy replaces the field, so lists handed out earlier by NotificationList
        // keep the removed entries.
        mNotificationList = notificationDtoList;
        // Rebuilt right away so that ActionTypeList no longer reports the removed type.
        CreateActionTypeList();
    }

    /// <summary>アクションタイプリストの作成</summary>
    private static void CreateActionTypeList()
    {
        // ActionTypeList stays null until this first runs, which happens only after
        // notification_popup_list is parsed or a type is removed.
        init();
        // A new dictionary each time, so types with no remaining notifications are absent rather
        // than false. For example, types [3, 1, 3] produce {3: true, 1: true}.
        mActionTypeList = new Dictionary<int, bool>();
        foreach (NotificationDto dto in mNotificationList)
        {
            // The ContainsKey guard keeps repeated action types from throwing on Add.
            if (!mActionTypeList.ContainsKey(dto.ActionType))
            {
                mActionTypeList.Add(dto.ActionType, true);
            }
        }
    }

    /// <summary>初期化</summary>
    private static void init()
    {
        // Only a null list is replaced; an existing list, empty or not, is kept as it is.
        if (mNotificationList == null)
        {
            mNotificationList = new List<NotificationDto>();
        }
    }

    /// <summary>デイリーフリーの初回フラグリスト</summary>
    private static void DailyFreeFirstFlagList()
    {
        // Reads DailyFree, so it must run after mDailyFree is assigned. Dictionary.Add throws
        // ArgumentException on a repeated DailyFreeId, and homeDataDao's handler does not catch
        // that exception type.
        isFirstFrag = new Dictionary<int, bool>();
        foreach (DailyFreeListDto dto in DailyFree.dailyFreeList)
        {
            isFirstFrag.Add(dto.DailyFreeId, dto.IsFirstFlag);
        }
    }

    public static void SetGstoryCaptionList(IDictionary<string, object> dataList)
    {
        // A null argument leaves the caption dictionary unchanged.
        if (dataList == null) { return; }

        foreach (KeyValuePair<string, object> pair in dataList)
        {
            // JSON object keys are strings, so the key is parsed to an int (for example "120"
            // becomes 120), and the value is cast directly to string.
            GstoryCaptionListDto dto = new GstoryCaptionListDto(Convert.ToInt32(pair.Key), (string)pair.Value);
            // The first caption stored for an id wins. If a later response sends a different
            // caption for id 120, it is ignored, because entries are never overwritten.
            if (!mGstoryCaptionDic.ContainsKey(dto.GstoryId))
            {
                mGstoryCaptionDic.Add(dto.GstoryId, dto.Caption);
            }
        }
    }

    public static string GetStoryCaption(int storyId)
    {
        // Returns null for unknown ids instead of throwing.
        if (mGstoryCaptionDic.ContainsKey(storyId))
        {
            return mGstoryCaptionDic[storyId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 誕生日クーポンリストをリセットする
    /// </summary>
    public static void ResetBirthdayCouponList()
    {
        // Replaces the field with a new empty list, so references taken earlier through
        // BirthdayCouponList keep their old contents.
        mBirthdayCouponList = new List<BirthdayCouponListDto>();
    }

    /// <summary>ビギナーセットDto</summary>
    private static BeginnerSetDto mBeginnerSetDto;
    public static BeginnerSetDto BeginnerSetDto { get => mBeginnerSetDto; }

    /// <summary>ホーム画面のデータを登録</summary>
    /// <param name="responseDataDic">プレイデータ</param>
    public static void homeDataDao(IDictionary<string, object> responseDataDic)
    {
        // Only KeyNotFoundException is caught, and fields assigned before it was thrown stay
        // assigned. Other exceptions, such as InvalidCastException from a cast below, propagate to
        // the caller.
        try
        {
            // A null response changes nothing, including the clearing branches further down.
            if (responseDataDic != null)
            {
                if (responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null)
                {
                    // The object is rebuilt from the raw list each time, unlike SetMHomeLayoutDao,
                    // which refills an existing instance.
                    mHomeLayoutDao = new MHomeLayoutDao(responseDataDic["m_home_layout_list"] as IList);
                }

                if (responseDataDic.ContainsKey("m_home_layout_banner") && responseDataDic["m_home_layout_banner"] != null)
                {
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao(responseDataDic["m_home_layout_banner"] as IList);
                }

                if (responseDataDic.ContainsKey("m_announce_banner_list") && responseDataDic["m_announce_banner_list"] != null)
                {
                    mAnnounceBannerDao = new MAnnounceBannerDao(responseDataDic["m_announce_banner_list"] as IList);
                }

                if (responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null)
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"] as IList);
                }

                if (responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null)
                {
                    // The feature group and feature list arrive as JSON objects and are cast to
                    // Dictionary<string, object>, while the layouts and banners above arrive as
                    // lists.
                    mFeatureGroupDao = new MFeatureGroupDao(responseDataDic["m_feature_group"] as Dictionary<string, object>);
                }

                if (responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null)
                {
                    mFeatureListDao = new MFeatureListDao(responseDataDic["m_feature_list"] as Dictionary<string, object>);
                }

                if (responseDataDic.ContainsKey("startup_popup_list") && responseDataDic["startup_popup_list"] != null)
                {
                    mStartupPopupDao = new MStartupPopupDao(responseDataDic["startup_popup_list"] as IList);
                }

                if (responseDataDic.ContainsKey("now_data_timestamp") && responseDataDic["now_data_timestamp"] != null)
                {
                    // Convert.ToInt32 accepts the numeric types a JSON parser yields as well as
                    // numeric strings.
                    nowTimeStamp = Convert.ToInt32(responseDataDic["now_data_timestamp"]);
                }

                if (responseDataDic.ContainsKey("tutorial_banner_webview") && responseDataDic["tutorial_banner_webview"] != null)
                {
                    freeBannerWebview = Convert.ToString(responseDataDic["tutorial_banner_webview"]);
                }

                // 星を獲得できるストーリーキャプション情報
                if (responseDataDic.ContainsKey("home_caption_list") && responseDataDic["home_caption_list"] != null)
                {
                    // Captions are merged into the existing dictionary, not replaced, so ids from
                    // earlier responses remain.
                    SetGstoryCaptionList(responseDataDic["home_caption_list"] as Dictionary<string, object>);
                }

                // 投票イベント
                if (responseDataDic.ContainsKey("vote_event") && responseDataDic["vote_event"] != null)
                {
                    mVoteEventDto = new MVoteEventDto(responseDataDic["vote_event"] as Dictionary<string, object>);
                }

                if (responseDataDic.ContainsKey("dailyfree_button_image") && responseDataDic["dailyfree_button_image"] != null)
                {
                    dailyfreeButtonImage = Convert.ToString(responseDataDic["dailyfree_button_image"]);
                }
                if (responseDataDic.ContainsKey("notification_button_image") && responseDataDic["notification_button_image"] != null)
                {
                    notificationButtonImage = Convert.ToString(responseDataDic["notification_button_image"]);
                }
                if (responseDataDic.ContainsKey("challenge_button_image") && responseDataDic["challenge_button_image"] != null)
                {
                    challengeButtonImage = Convert.ToString(responseDataDic["challenge_button_image"]);
                }
                if (responseDataDic.ContainsKey("time_sale_button_image") && responseDataDic["time_sale_button_image"] != null)
                {
                    timeSaleButtonImage = Convert.ToString(responseDataDic["time_sale_button_image"]);
                }

                // 通知用IDのみ
                if (responseDataDic.ContainsKey("notification_popup_list") && responseDataDic["notification_popup_list"] != null)
                {
                    // Entries are built from each element of the array; an absent key keeps the
                    // previous notifications.
                    IList list = responseDataDic["notification_popup_list"] as IList;
                    mNotificationList = new List<NotificationDto>(list.Count);
                    // The foreach casts every element to IDictionary<string, object>, and an
                    // element of any other type throws InvalidCastException.
                    foreach (IDictionary<string, object> idOnlyList in list)
                    {
                        mNotificationList.Add(new NotificationDto(idOnlyList));
                    }
                    // Runs after the list is filled so ActionTypeList matches the new
                    // notifications.
                    CreateActionTypeList();
                }

                // 誕生日、期間限定クーポン情報
                if (responseDataDic.ContainsKey("birthday_coupon_info") && responseDataDic["birthday_coupon_info"] != null)
                {
                    IList list = responseDataDic["birthday_coupon_info"] as IList;
                    // The coupon list is replaced when the key exists; an absent key keeps the
                    // previous coupons.
                    mBirthdayCouponList = new List<BirthdayCouponListDto>(list.Count);
                    if (list != null)
                    {
                        foreach (IDictionary<string, object> idOnlyList in list)
                        {
                            mBirthdayCouponList.Add(new BirthdayCouponListDto(idOnlyList));
                        }
                    }
                }

                //ログインボーナス情報
                if (responseDataDic.ContainsKey("login_bonus"))
                {
                    // login_bonus differs from the three bonus lists below: a missing key leaves
                    // the list alone, and only an explicit null empties it.
                    if (responseDataDic["login_bonus"] != null)
                    {
                        IList list = responseDataDic["login_bonus"] as IList;
                        mLoginBonusList = new List<LoginBonusDto>(list.Count);
                        foreach (IDictionary<string, object> idOnlyList in list)
                        {
                            // Logs each raw entry before it is converted.
                            Debug.Log(idOnlyList);
                            mLoginBonusList.Add(new LoginBonusDto(idOnlyList));
                        }
                    }
                    else
                    {
                        // ログインボーナスが空の場合は明示的にクリアする
                        mLoginBonusList.Clear();
                    }
                }

                //ログインボーナスセールス情報
                if (responseDataDic.ContainsKey("login_bonus_sales") && responseDataDic["login_bonus_sales"] != null)
                {
                    // This list, the comeback list and the beginner list are emptied in place
                    // whenever the key is missing or null, so every home response fully decides
                    // their contents.
                    IList list = responseDataDic["login_bonus_sales"] as IList;
                    mLoginBonusSalesList = new List<LoginBonusSalesDto>(list.Count);
                    foreach (IDictionary<string, object> idOnlyList in list)
                    {
                        mLoginBonusSalesList.Add(new LoginBonusSalesDto(idOnlyList));
                    }
                }
                else
                {
                    // ログインボーナスセールスが存在しない場合は明示的にクリアする
                    mLoginBonusSalesList.Clear();
                }

                // カムバックボーナス情報
                if (responseDataDic.ContainsKey("comeback_bonus") && responseDataDic["comeback_bonus"] != null)
                {
                    // Same rule as login_bonus_sales: replaced when present, otherwise cleared in
                    // place.
                    IList list = responseDataDic["comeback_bonus"] as IList;
                    mComeBackBonusList = new List<ComeBackBonusDto>(list.Count); ;
                    foreach (IDictionary<string, object> idOnlyList in list)
                    {
                        mComeBackBonusList.Add(new ComeBackBonusDto(idOnlyList));
                    }
                }
                else
                {
                    // カムバックボーナスセールスが存在しない場合は明示的にクリアする
                    mComeBackBonusList.Clear();
                }

                // 初心者特典情報
                if (responseDataDic.ContainsKey("beginner_bonus") && responseDataDic["beginner_bonus"] != null)
                {
                    // Same replace-or-clear rule as the two lists above.
                    IList list = responseDataDic["beginner_bonus"] as IList;
                    mBeginnerLoginBonusList = new List<BeginnerLoginBonusDto>(list.Count); ;
                    foreach (IDictionary<string, object> idOnlyList in list)
                    {
                        mBeginnerLoginBonusList.Add(new BeginnerLoginBonusDto(idOnlyList));
                    }
                }
                else
                {
                    // ビギナーセットが存在しない場合は明示的にクリアする
                    mBeginnerLoginBonusList.Clear();
                }

                // 生まれ変わり状態
                if (responseDataDic.ContainsKey("before_status") && responseDataDic["before_status"] != null)
                {
                    // Kept until a later response sends before_status again.
                    mBeforeStatus = new BeforeStatusDto(responseDataDic["before_status"] as Dictionary<string, object>);
                }

                // デイリーフリー
                if (responseDataDic.ContainsKey("daily_free") && responseDataDic["daily_free"] != null)
                {
                    // Two separately constructed DailyFreeDto instances are built from the same
                    // dictionary, one for this class and one assigned to
                    // HomeFreeLayoutDao.mDailyFree.
                    mDailyFree = new DailyFreeDto(responseDataDic["daily_free"] as Dictionary<string, object>);
                    HomeFreeLayoutDao.mDailyFree = new DailyFreeDto(responseDataDic["daily_free"] as Dictionary<string, object>);
                    // Must follow the assignment above, because it reads DailyFree.dailyFreeList.
                    DailyFreeFirstFlagList();
                }

                // お気に入りタイトルポップアップ
                if (responseDataDic.ContainsKey("favorite_title_popup_flag") && responseDataDic["favorite_title_popup_flag"] != null)
                {
                    // A direct unboxing cast, so the value must be a boxed bool; a number such as
                    // 1 throws InvalidCastException here, unlike the Convert.ToBoolean calls in
                    // UsingBackUser.
                    isFavoriteTitlePopUpFlag = (bool)responseDataDic["favorite_title_popup_flag"];
                }

                // 初心者ミッション
                if (responseDataDic.ContainsKey("challenge_start_date") && responseDataDic["challenge_start_date"] != null)
                {
                    challengeStartDate = Convert.ToString(responseDataDic["challenge_start_date"]);
                }
                if (responseDataDic.ContainsKey("challenge_clear_count") && responseDataDic["challenge_clear_count"] != null)
                {
                    challengeClearCount = Convert.ToInt32(responseDataDic["challenge_clear_count"]);
                }
                // Each tracking event fires whenever its key is present and non-null, whatever the
                // value, so it fires again on every response that carries the key.
                if(responseDataDic.ContainsKey("challenge_clear_flag_exchenge") && responseDataDic["challenge_clear_flag_exchenge"] != null)
                {
                    AdjustSettings.TrackEventBeginnerMissonExchange();
                }
                if (responseDataDic.ContainsKey("challenge_clear_flag_special") && responseDataDic["challenge_clear_flag_special"] != null)
                {
                    AdjustSettings.TrackEventBeginnerMissoSpecialStory();
                }
                if (responseDataDic.ContainsKey("challenge_clear_flag_story") && responseDataDic["challenge_clear_flag_story"] != null)
                {
                    AdjustSettings.TrackEventBeginnerMissonStory();
                }

                // 続きから読む
                if (responseDataDic.ContainsKey("latest_continue_gstory_id") && responseDataDic["latest_continue_gstory_id"] != null)
                {
                    // The two continue ids are stored independently, and each keeps its old value
                    // when its key is absent.
                    latestContinueGstoryId = Convert.ToInt32(responseDataDic["latest_continue_gstory_id"]);
                }
                if (responseDataDic.ContainsKey("latest_continue_title_id") && responseDataDic["latest_continue_title_id"] != null)
                {
                    latestContinueTitleId = Convert.ToInt32(responseDataDic["latest_continue_title_id"]);
                }

                // ストーリータブ
                // デフォルト
                if (responseDataDic.ContainsKey("default_tab_type") && responseDataDic["default_tab_type"] != null)
                {
                    // Tab types are stored as ints and not checked against any range here.
                    defaultTabType = Convert.ToInt32(responseDataDic["default_tab_type"]);
                }
                // 声優出演
                if (responseDataDic.ContainsKey("voluser_tab_type") && responseDataDic["voluser_tab_type"] != null)
                {
                    voluserTabType = Convert.ToInt32(responseDataDic["voluser_tab_type"]);
                }

                // キャンペーン
                if (responseDataDic.ContainsKey("campaign_latest_date") && responseDataDic["campaign_latest_date"] != null)
                {
                    campaignLatestDate = Convert.ToString(responseDataDic["campaign_latest_date"]);
                }

                // タイムセール画面情報
                if (responseDataDic.ContainsKey("sale_time_limit") && responseDataDic["sale_time_limit"] != null)
                {
                    // The sale limit and the current date are kept as the raw strings; nothing
                    // here parses them.
                    timeSaleLimit = Convert.ToString(responseDataDic["sale_time_limit"]);
                }
                if (responseDataDic.ContainsKey("sale_time_limit_now") && responseDataDic["sale_time_limit_now"] != null)
                {
                    timeSaleLimitNow = Convert.ToString(responseDataDic["sale_time_limit_now"]);
                }
                // インストール日数でUNIXTIMEを指定してローカルプッシュの経過日数セール
                if (responseDataDic.ContainsKey("install_type_time_sale_data") && responseDataDic["install_type_time_sale_data"] != null)
                {
                    // A value that is not an IDictionary makes this null, and the loop is skipped.
                    var dictionary = responseDataDic["install_type_time_sale_data"] as IDictionary<string, object>;
                    if (dictionary != null)
                    {
                        foreach (var key in dictionary.Keys)
                        {
                            // Each entry is expected to hold "name" and "push_time". A missing key
                            // makes the indexer throw KeyNotFoundException, which skips the rest
                            // of this method.
                            var data = dictionary[key] as Dictionary<string, object>;
                            // The key is offset into its own notification-id range. For example,
                            // key "3" gives id 500000003, so the same sale always reserves or
                            // cancels the same local push.
                            int idNum = 500000000 + Convert.ToInt32(key);
                            // When the user's push flag for PushType.others is off and both fields
                            // are set, neither a reservation nor a cancellation happens.
                            if (data["name"] != null && data["push_time"] != null)
                            {
                                // The sale name is inserted into the
                                // Message.LocalPushInstallTimeSale format string.
                                string pushMessage = string.Format(Message.LocalPushInstallTimeSale, data["name"]);
                                if (UserDao.pushFlag(PushType.others))
                                {
                                    LocalPushHelper.ReserveLocalPush(pushMessage, Convert.ToInt32(data["push_time"]), idNum);
                                }
                            }
                            else
                            {
                                // A null name or push_time cancels any push previously reserved
                                // under this id.
                                LocalPushHelper.CancelLocalPush(idNum);
                            }
                        }
                    }
                }

                // Cleared before the check, so the notice data never carries over from an earlier
                // response.
                scoreNoticeListDto = null;
                if (responseDataDic.ContainsKey("notice_data") && responseDataDic["notice_data"] != null)
                {
                    scoreNoticeListDto = new ScoreNoticeListDto(responseDataDic["notice_data"] as Dictionary<string, object>);
                }

                // ボーナスポップアップ表示
                if (responseDataDic.ContainsKey("bonus_popup_display_gacha_id") && responseDataDic["bonus_popup_display_gacha_id"] != null)
                {
                    // Overwrites any value a caller set through the public setter.
                    bonusPopupDisplayGachaId = Convert.ToInt32(responseDataDic["bonus_popup_display_gacha_id"]);
                }
                // ビギナーセットWebView「ゲーム攻略WEB」用
                if (responseDataDic.ContainsKey("beginner_set_popup_url") && responseDataDic["beginner_set_popup_url"] != null)
                {
                    mBeginnerSetDto = new BeginnerSetDto(responseDataDic["beginner_set_popup_url"] as Dictionary<string, object>);
                }
            }
        }
        catch (KeyNotFoundException e)
        {
            // The error is logged and swallowed, so callers cannot tell that parsing stopped
            // partway.
            Debug.LogError("ホーム画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }

    /// <summary>
    /// 起動時にAPIを読む
    /// </summary>
    /// <param name="callback">コールバック関数</param>
    /// <returns></returns>
    public static IEnumerator UsingBackUser(System.Action callback = null)
    {
        // Sends an empty body and steps the request enumerator by hand, yielding one frame per
        // step, so it must itself be run as a coroutine.
        var postData = new Dictionary<string, object>();
        string responseData = "";
        // The response is captured through the lambda, so responseData holds the body only after
        // the loop below has finished.
        IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/home_user_check_api.php", postData, null,
                response => responseData = response
            );
        while (process.MoveNext())
        {
            yield return null;
        }

        // If the JSON is not an object, the as-cast gives null and no field changes, but the
        // callback still runs.
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;   //jsonデータを変換
        try
        {
            // Only the nested "home" object is read, with the same present-and-non-null rule as
            // homeDataDao.
            if (responseDataDic != null && responseDataDic.ContainsKey("home"))
            {
                IDictionary<string, object> responseHomeDataDic = responseDataDic["home"] as Dictionary<string, object>;
                if (responseHomeDataDic != null)
                {
                    if (responseHomeDataDic.ContainsKey("now_data_timestamp") && responseHomeDataDic["now_data_timestamp"] != null)
                    {
                        nowTimeStamp = Convert.ToInt32(responseHomeDataDic["now_data_timestamp"]);
                    }

                    //新初心者ミッション
                    if (responseHomeDataDic.ContainsKey("challenge_start_date") && responseHomeDataDic["challenge_start_date"] != null)
                    {
                        challengeStartDate = Convert.ToString(responseHomeDataDic["challenge_start_date"]);
                    }
                    if (responseHomeDataDic.ContainsKey("challenge_clear_count") && responseHomeDataDic["challenge_clear_count"] != null)
                    {
                        challengeClearCount = Convert.ToInt32(responseHomeDataDic["challenge_clear_count"]);
                        // Only this path copies the clear count into SessionData under
                        // FOOTER_CHALLENGE_CLEAR_COUNT.
                        SessionData.Set(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT, challengeClearCount);
                    }
                    if (responseHomeDataDic.ContainsKey("challenge_clear_flag_exchenge") && responseHomeDataDic["challenge_clear_flag_exchenge"] != null)
                    {
                        AdjustSettings.TrackEventBeginnerMissonExchange();
                    }
                    if (responseHomeDataDic.ContainsKey("challenge_clear_flag_special") && responseHomeDataDic["challenge_clear_flag_special"] != null)
                    {
                        AdjustSettings.TrackEventBeginnerMissoSpecialStory();
                    }
                    if (responseHomeDataDic.ContainsKey("challenge_clear_flag_story") && responseHomeDataDic["challenge_clear_flag_story"] != null)
                    {
                        AdjustSettings.TrackEventBeginnerMissonStory();
                    }

                    // キャンペーン
                    if (responseHomeDataDic.ContainsKey("campaign_latest_date") && responseHomeDataDic["campaign_latest_date"] != null)
                    {
                        campaignLatestDate = Convert.ToString(responseHomeDataDic["campaign_latest_date"]);
                    }

                    // 無料ガチャ
                    if (responseHomeDataDic.ContainsKey("free_gacha_flag") && responseHomeDataDic["free_gacha_flag"] != null)
                    {
                        // Convert.ToBoolean accepts a bool, a number (nonzero is true) or the
                        // strings "True"/"False".
                        freeGachaFlag = Convert.ToBoolean(responseHomeDataDic["free_gacha_flag"]);
                    }
                    if (responseHomeDataDic.ContainsKey("free_gacha_start_date") && responseHomeDataDic["free_gacha_start_date"] != null)
                    {
                        freeGachaStartDate = Convert.ToString(responseHomeDataDic["free_gacha_start_date"]);
                    }

                    // メッセージ情報
                    if (responseHomeDataDic.ContainsKey("compel_message_info") && responseHomeDataDic["compel_message_info"] != null)
                    {
                        var messageData = responseHomeDataDic["compel_message_info"] as Dictionary<string, object>;
                        // A compel_message_info that is not a JSON object is skipped as a whole.
                        if (messageData != null)
                        {
                            // 彼のお誕生日メッセージ表示フラグ
                            if (messageData.ContainsKey("his_birthday_flag") && messageData["his_birthday_flag"] != null)
                            {
                                hisBdMessageFlag = Convert.ToInt32(messageData["his_birthday_flag"]);
                            }
                            // 彼のお誕生日メッセージID
                            if (messageData.ContainsKey("his_birthday_id") && messageData["his_birthday_id"] != null)
                            {
                                hisBirthdayId = Convert.ToInt32(messageData["his_birthday_id"]);
                            }
                            // あなたのお誕生日メッセージ表示フラグ
                            if (messageData.ContainsKey("your_birthday_flag") && messageData["your_birthday_flag"] != null)
                            {
                                yourBdMessageFlag = Convert.ToInt32(messageData["your_birthday_flag"]);
                            }
                            // あなたのお誕生日メッセージID
                            if (messageData.ContainsKey("your_birthday_id") && messageData["your_birthday_id"] != null)
                            {
                                yourBirthdayId = Convert.ToInt32(messageData["your_birthday_id"]);
                            }
                            // 通常メッセージ表示フラグ
                            if (messageData.ContainsKey("normal_play_flag") && messageData["normal_play_flag"] != null)
                            {
                                normalMessageFlag = Convert.ToInt32(messageData["normal_play_flag"]);
                            }
                            // 通常メッセージID
                            if (messageData.ContainsKey("normal_message_id") && messageData["normal_message_id"] != null)
                            {
                                normalMessageId = Convert.ToInt32(messageData["normal_message_id"]);
                            }
                        }
                    }

                    // 転生情報
                    if (responseHomeDataDic.ContainsKey("myroom_trial_info") && responseHomeDataDic["myroom_trial_info"] != null)
                    {
                        var trialData = responseHomeDataDic["myroom_trial_info"] as Dictionary<string, object>;
                        // A myroom_trial_info that is not a JSON object is skipped as a whole.
                        if (trialData != null)
                        {
                            // 生まれ変わりID
                            if (trialData.ContainsKey("trial_id") && trialData["trial_id"] != null)
                            {
                                trialId = Convert.ToInt32(trialData["trial_id"]);
                            }
                            // 生まれ変わり有効期限
                            if (trialData.ContainsKey("trial_end_date") && trialData["trial_end_date"] != null)
                            {
                                trialEndDate = Convert.ToString(trialData["trial_end_date"]);
                            }
                            // 生まれ変わりCP名
                            if (trialData.ContainsKey("trial_cp_name") && trialData["trial_cp_name"] != null)
                            {
                                trialName = Convert.ToString(trialData["trial_cp_name"]);
                            }
                            // 体験生まれ変わり終了ポップアップのフラグ
                            if (trialData.ContainsKey("trial_end_home_popup_flag") && trialData["trial_end_home_popup_flag"] != null)
                            {
                                trialEndHomePopupFlag = Convert.ToBoolean(trialData["trial_end_home_popup_flag"]);
                            }
                        }
                    }


                    // プロフィール画像バッジ
                    if (responseHomeDataDic.ContainsKey("profile_image_badge_flag") && responseHomeDataDic["profile_image_badge_flag"] != null)
                    {
                        profileImageBadgeFlag = Convert.ToInt32(responseHomeDataDic["profile_image_badge_flag"]);
                    }
                    // プロフィール画像ふきだし
                    if (responseHomeDataDic.ContainsKey("profile_image_balloon_flag") && responseHomeDataDic["profile_image_balloon_flag"] != null)
                    {
                        profileImageBallonFlag = Convert.ToInt32(responseHomeDataDic["profile_image_balloon_flag"]);
                    }

                }
            }
            // The callback runs after parsing even when "home" was missing. It is skipped only if
            // a KeyNotFoundException interrupts parsing.
            if (callback != null)
            {
                callback();
            }
        }
        catch (KeyNotFoundException e)
        {
            // As in homeDataDao, the error is logged and the callback is not invoked.
            Debug.LogError("ホーム画面裏データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }

    /// <summary>アクションタイプリストの取得</summary>
    /// <returns>アクションタイプリストの取得</returns>
    /// <param name="actionType">アクションタイプ</param>
    /// <param name="callback">コールバック関数</param>
    public static IEnumerator OpenNotification(int actionType, Action callback = null)
    {
        // Also updates notificationGetTime as a side effect of the lookup.
        var list = NotificationListActionType(actionType);

        // With nothing to send, the coroutine ends without a request, and the callback is never
        // invoked.
        if (list.Count == 0)
        {
            // クリアしたいアクションタイプのお知らせが存在しない場合は終了
            yield break;
        }

        // プッシュ通知用
        IList<int> popupIdList = new List<int>();
        foreach (var dto in list)
        {
            // Repeated PopupId values are kept, because the ids are copied one per notification.
            popupIdList.Add(dto.PopupId);
        }
        var dictionary = new Dictionary<string, object>();
        // The ids are posted under the m_notification_popup_id key as a list of ints.
        dictionary.Add(POST_NOTIFICATION_PARAM_KEY, popupIdList);

        // Local removal and the caller's callback both live in the response handler, so the
        // notifications stay in the list unless that handler runs.
        IEnumerator process = CommonWebRequest.Api("/api/post_notification_api.php", dictionary,
                response =>
                {
                    // Removes every notification of this type, including any that arrived between
                    // the lookup and the response.
                    RemoveActionType(actionType);
                    if (callback != null)
                    {
                        callback();
                    }
                }, true, null
            );
        // Steps the request by hand, like UsingBackUser, so this must run inside a coroutine.
        while (process.MoveNext())
        {
            yield return null;
        }
    }

    /// <summary>MHomeLayoutを格納する</summary>
    /// <param name='value'>値</param>
    /// <param name='dao'>Dao</param>
    public static void SetMHomeLayoutDao(object value, MHomeLayoutDao dao)
    {
        // On first load the object is built from the raw value and dao is ignored. Afterwards
        // value is ignored, and dao's entries are copied into the existing instance, so holders of
        // the old reference see the new data.
        if (MHomeLayoutDao == null)
        {
            mHomeLayoutDao = new MHomeLayoutDao(value as IList);
        }
        else
        {
            MHomeLayoutDao.SetDtoList(dao.GetDtoList());
        }
    }

    /// <summary>MHomeLayoutBannerを格納する</summary>
    /// <param name='value'>値</param>
    /// <param name='dao'>Dao</param>
    public static void SetMHomeLayoutBanner(object value, MHomeLayoutBannerDao dao)
    {
        // Same build-or-refill rule as SetMHomeLayoutDao, applied to the banner master data.
        if (MHomeLayoutBannerDao == null)
        {
            mHomeLayoutBannerDao = new MHomeLayoutBannerDao(value as IList);
        }
        else
        {
            MHomeLayoutBannerDao.SetDtoList(dao.GetDtoList());
        }
    }

    /// <summary>MAnnounceBannerListを格納する</summary>
    /// <param name='value'>値</param>
    /// <param name='dao'>Dao</param>
    public static void SetMAnnounceBannerDao(object value, MAnnounceBannerDao dao)
    {
        // Same build-or-refill rule as SetMHomeLayoutDao.
        if (MAnnounceBannerDao == null)
        {
            mAnnounceBannerDao = new MAnnounceBannerDao(value as IList);
        }
        else
        {
            MAnnounceBannerDao.SetDtoList(dao.GetDtoList());
        }
    }

    /// <summary>MMorePopupHeaderを格納する</summary>
    /// <param name='value'>値</param>
    /// <param name='dao'>Dao</param>
    public static void SetMMorePopupHeaderDao(object value, MMorePopupHeaderDao dao)
    {
        // Same build-or-refill rule as SetMHomeLayoutDao.
        if (MMorePopupHeaderDao == null)
        {
            mMorePopupHeaderDao = new MMorePopupHeaderDao(value as IList);
        }
        else
        {
            MMorePopupHeaderDao.SetDtoList(dao.GetDtoList());
        }
    }

    /// <summary>MFeatureGroupを格納する</summary>
    /// <param name='value'>値</param>
    /// <param name='dao'>Dao</param>
    public static void SetMFeatureGroupDao(object value, MFeatureGroupDao dao)
    {
        // Same build-or-refill rule, but the value is cast to a dictionary, and the existing
        // instance is refilled through SetDtoDic with the other dao's GetDtoList result.
        if (MFeatureGroupDao == null)
        {
            mFeatureGroupDao = new MFeatureGroupDao(value as Dictionary<string, object>);
        }
        else
        {
            MFeatureGroupDao.SetDtoDic(dao.GetDtoList());
        }
    }

    /// <summary>MFeatureListを格納する</summary>
    /// <param name='value'>値</param>
    /// <param name='dao'>Dao</param>
    public static void SetMFeatureListDao(object value, MFeatureListDao dao)
    {
        // Same dictionary-based build-or-refill rule as SetMFeatureGroupDao.
        if (MFeatureListDao == null)
        {
            mFeatureListDao = new MFeatureListDao(value as Dictionary<string, object>);
        }
        else
        {
            MFeatureListDao.SetDtoDic(dao.GetDtoList());
        }
    }

    private static bool isDone = false;
    /// <summary>
    /// Only isDone is set back to false; every cached field, list and master-data object keeps its
    /// current value.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
