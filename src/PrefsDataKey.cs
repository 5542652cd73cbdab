/*
 * Collects the string keys under which the app saves local values, each as a public const, plus
 * SavePrefsKeyList, a list holding 23 of those key strings. Most values repeat the constant's
 * name, but MYROOM_ENTRANCE_POPUP_STATUS stores a value spelled with FLAG. Keys holding {0} or {1}
 * are patterns to fill with string.Format before use, so one constant yields a separate key per id
 * or tab: string.Format(TITLE_SORT_FLAG, 3, 1) gives "TITLE_SORT_FLAG_3_TAB_1". The class has no
 * methods or state beyond these values.
 */
using System.Collections.Generic;

//ローカルセーブ用※180727リリース末期にjson作成し直しとセーブリスト化。
public class PrefsDataKey
{
    /// <summary>
    /// Entries are literal copies of constant values rather than references to the constants, so
    /// changing a constant's string without editing this list leaves the two apart. The
    /// MYROOM_ENTRANCE_POPUP_FLAG_{0} entry is the unformatted pattern, equal to
    /// MYROOM_ENTRANCE_POPUP_STATUS, not the key for any one id. Being static readonly fixes only
    /// the reference; entries can still be added or removed at run time.
    /// </summary>
    public static readonly List<string> SavePrefsKeyList = new List<string>()
    {
        "POLICY_VERSION",
        "BULK_DOWNLOAD_DATA",
        "SUBSCRIPTION_MONTH_CHECK",
        "NEW_SUBSCRIPTION_MONTH_CHECK",
        "FIRST_PURCHASED_FLAG",
        "FIRST_PURCHASED_SUBSCRIBE_FLAG",
        "FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG",
        "RESUME_STORY_ID",
        "RESUME_TITLE_ID",
        "RESUME_SCENARIO_ID",
        "RESUME_TYPE_ID",
        "RESUME_CHAPTER_TYPE_ID",
        "CHAT_STORY_SCENARIO_ID",
        "CHAT_STORY_COMMENT_COUNT",
        "MYROOM_ENTRANCE_POPUP_FLAG_{0}",
        "READING_STORY_FLAG",
        "ENDOFBREAK_FIRST_NOTICE_FLAG",
        "PREFS_SAVE_JSON_FILE_REMAKE_FLAG",
        "STORE_REVIEWED_FLAG",
        "BEGINNER_SET_POPUP_FLAG",
        "BEGINNER_SET_POPUP_FLAG_TWO_DAYS",
        "BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS",
        "NOTIFICATION_TOP_POPUP_FLAG" };

    //マスターデータバージョンチェック
    public const string CHECK_MASTER_DATETIME = "CHECK_MASTER_DATETIME";

    //ホーム画面データバージョンチェック
    public const string CHECK_HOME_DATETIME = "CHECK_HOME_DATETIME";

    /// <summary>
    /// The stored key is this literal string with its spelling as written, so changing the spelling
    /// would make values already saved under the old key unreachable.
    /// </summary>
    public const string RECCOMEND_DATA = "RECCOMEND_DATA";

    /// <summary>
    /// Uses the same RECCOMEND_ spelling as the key above; both strings must stay as they are to
    /// match data saved earlier under them.
    /// </summary>
    public const string RECCOMEND_NOT_BUY_DATA = "RECCOMEND_NOT_BUY_DATA";



    //ユーザー入力検索ワード
    public const string TITLE_SEARCH_WORD = "TITLE_SEARCH_WORD";

    //作品詳細画面ランキング
    public const string STORY_CLEAR_COUNT = "STORY_CLEAR_COUNT";

    // 新しいお知らせがあるかどうかのフラグ
    public const string NEW_DISPLAY_NEWS = "NEW_DISPLAY_NEWS";

    // 新しいアンケートがあるかどうかのフラグ
    public const string NEW_DISPLAY_ENQUETE = "NEW_DISPLAY_ENQUETE";

    // 新しいキャンペーンがあるかどうかのフラグ
    public const string NEW_DISPLAY_CAMPAIGN = "NEW_DISPLAY_CAMPAIGN";

    //権利表記のバージョン
    public const string POLICY_VERSION = "POLICY_VERSION";

    // 誕生日設定確認ポップアップを表示したかどうかのフラグ
    public const string BIRTHDAY_CAUTION_POPUP_FLAG = "BIRTHDAY_CAUTION_POPUP_FLAG";

    //ダウンロード共通保存データ。
    public const string BULK_DOWNLOAD_DATA = "BULK_DOWNLOAD_DATA";

    //月額課金確認用
    public const string SUBSCRIPTION_MONTH_CHECK = "SUBSCRIPTION_MONTH_CHECK";

    //月額課金確認用
    public const string NEW_SUBSCRIPTION_MONTH_CHECK = "NEW_SUBSCRIPTION_MONTH_CHECK";

    //初回購入フラグ
    public const string FIRST_PURCHASED_FLAG = "FIRST_PURCHASED_FLAG";
    /// <summary>
    /// This key and the next one also appear as literals in SavePrefsKeyList, so any change to
    /// their values must be made there as well.
    /// </summary>
    public const string FIRST_PURCHASED_SUBSCRIBE_FLAG = "FIRST_PURCHASED_SUBSCRIBE_FLAG";
    /// <summary>
    /// Distinct from FIRST_PURCHASED_SUBSCRIBE_FLAG only by the NEW_ segment, so the two flags are
    /// stored and read independently.
    /// </summary>
    public const string FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG = "FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG";

    //起動時ポップアップセーブデータ。
    public const string STARTUP_POPUP_DATA = "STARTUP_POPUP_DATA_{0}";

    //作品一覧画面ソートセーブ。
    public const string TITLE_SORT_FLAG = "TITLE_SORT_FLAG_{0}_TAB_{1}";

    //ストリーを再開する為に必要な情報

    //ストーリーid
    public const string RESUME_STORY_ID = "RESUME_STORY_ID";

    // 再開対象の話の話のタイトルid
    public const string RESUME_TITLE_ID = "RESUME_TITLE_ID";

    //scenarioId
    public const string RESUME_SCENARIO_ID = "RESUME_SCENARIO_ID";

    //セーブタイプ
    public const string RESUME_TYPE_ID = "RESUME_TYPE_ID";

    //チャプタータイプ
    public const string RESUME_CHAPTER_TYPE_ID = "RESUME_CHAPTER_TYPE_ID";

    // 本棚画面タブセーブ
    public const string BOOKSHELF_SELECT_TAB = "BOOKSHELF_SELECT_TAB";

    // OFFICE一覧のタブ保存
    public const string VOTEOFFICE_SELECT_TAB = "VOTEOFFICE_SELECT_TAB";

    // OFFICE一覧のソートメニュー保存(作品単位)
    public const string VOTEOFFICE_SELECT_MENU_SORT_MULTI = "VOTEOFFICE_SELECT_MENU_SORT_MULTI";
    // OFFICE一覧のソートメニュー保存(グループ単位)
    public const string VOTEOFFICE_SELECT_MENU_SORT_GROUP = "VOTEOFFICE_SELECT_MENU_SORT_GROUP";
    // OFFICE一覧のグループのソートメニュー保存
    public const string VOTEOFFICE_SELECT_GROUP_SORT = "VOTEOFFICE_SELECT_GROUP_SORT";
    // OFFICE一覧の作品一覧ポップアップのソート保存(作品単位)
    public const string VOTEOFFICE_POPUP_TITLE_SORT_MULTI = "VOTEOFFICE_POPUP_TITLE_SORT_MULTI";
    // OFFICE一覧の作品一覧ポップアップのソート保存(グループ単位)
    public const string VOTEOFFICE_POPUP_TITLE_SORT_GROUP = "VOTEOFFICE_POPUP_TITLE_SORT_GROUP";

    // キャラ人気ランキング
    // 「作品別 / グループ / 自推しキャラ」のタブを保存
    public const string VOTERANKING_SELECT_TAB = "VOTERANKING_SELECT_TAB";
    // キャラ人気ランキングのソートメニュー保存(グループ単位)
    public const string VOTERANKING_SELECT_GROUP_SORT = "VOTERANKING_SELECT_GROUP_SORT";

    // 投票画面に遷移したときのボタンを保存
    public const string VOTE_ID = "VOTE_ID";

    // チャレンジタブのNEW表示のフラグ
    public const string NEW_DISPLAY_LIMITED_CHALLENGE = "NEW_DISPLAY_LIMITED_CHALLENGE";
    /// <summary>
    /// Kept apart from NEW_DISPLAY_LIMITED_CHALLENGE so the two NEW markers can be set and cleared
    /// on their own.
    /// </summary>
    public const string NEW_DISPLAY_NORMAL_CHALLENGE = "NEW_DISPLAY_NORMAL_CHALLENGE";

    // 公式バッジフラグ
    public const string FOOTER_INFO_BADGE_FLAG = "FOOTER_INFO_BADGE_FLAG";
    
    // プレゼントボックスの一覧の最新のアイテムの時間
    public const string PRESENT_BOX_LATEST_DATE = "PRESENT_BOX_LATEST_DATE";

    // キャンペーン受け取りアイテムの取得日時
    public const string CAMPAIGN_RECIEVE_ITEM_LATEST_DATE = "CAMPAIGN_RECIEVE_ITEM_LATEST_DATE";

    // ギフトボックスの一覧の最新のアイテムの時間
    public const string GIFT_ITEM_LATEST_DATE = "GIFT_ITEM_LATEST_DATE";

    // 画面を開いたときに作品ごとのキャンペーン受け取りアイテムの最終取得日時
    public const string CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE = "CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE_{0}";

    // 公式チャレンジのお得パック
    public const string LIMITED_ITEM_BEGINNER = "LIMITED_ITEM_BEGINNER";

    // 公式ニュース後にポップアップ表示フラグ
    public const string FOOTER_INFO_NEWS_POPUP_FLAG = "FOOTER_INFO_NEWS_POPUP_FLAG";

    // 公式バッジ日付
    public const string FOOTER_INFO_BADGE_DATE = "FOOTER_INFO_BADGE_DATE";

    // チャレンジ集計開始日時
    public const string CHALLENGE_START_DATE = "CHALLENGE_START_DATE";

    // 作品詳細画面のキャンペーン表示するタイトルId
    public const string OPEN_CAMPAING_TITLE_ID = "OPEN_CAMPAING_TITLE_ID_{0}";

    // ゲーム移行促進心
    public const string TRANSFER_REMIND_REFERENCE_DATE = "TRANSFER_REMIND_REFERENCE_DATE";
    /// <summary>
    /// Paired with TRANSFER_REMIND_REFERENCE_DATE under the same heading; neither of the two is in
    /// SavePrefsKeyList.
    /// </summary>
    public const string TRANSFER_REMIND_GSTORY_FLAG = "TRANSFER_REMIND_GSTORY_FLAG";

    #region チャットストーリー

    // エピソード遷移のため、file取得用　E2 = episode_id
    public const string CHAT_STORY_SCENARIO_ID = "CHAT_STORY_SCENARIO_ID";

    // エピソード遷移ボタンの表示及びイベント動作を制御するためのコメント数E3 = chat_story_id
    public const string CHAT_STORY_COMMENT_COUNT = "CHAT_STORY_COMMENT_COUNT";

    #endregion

    /// <summary>
    /// Has no placeholder, so a single stored value is shared rather than one per story or title.
    /// </summary>
    public const string COMIC_STORY_TUTORIAL = "COMIC_STORY_TUTORIAL";

    #region お宝ガチャイベント

    // お宝ガチャイベント - 演出スキップ
    public const string GACHA_EVENT_SKIP_EFFECT = "GACHA_EVENT_SKIP_EFFECT";

    // お宝ガチャイベント - 一覧タブ NEW表示
    public const string GACHA_EVENT_LIST_ACTIVE_NEW = "GACHA_EVENT_LIST_ACTIVE_NEW_{0}";

    // お宝ガチャイベント - ランキングアイテムタップ済み
    public const string GACHA_EVENT_ITEM_DETAIL_TAP = "GACHA_EVENT_ITEM_DETAIL_TAP_{0}";

    // お宝ガチャイベント - 獲得率アップ演出本日表示済み
    public const string GACHA_EVENT_COMPLETE_EFFECT = "GACHA_EVENT_COMPLETE_EFFECT_{0}";

    // お宝ガチャイベント - 獲得率アップポップアップ本日表示済み
    public const string GACHA_EVENT_COMPLETE_PANEL_TWEEN = "GACHA_EVENT_COMPLETE_PANEL_TWEEN_{0}";

    // お宝ガチャイベント - 一覧タブ 無料ガチャ開始日時
    public const string GACHA_EVENT_LIST_FREE_GACHA_START_DATE = "GACHA_EVENT_LIST_FREE_GACHA_START_DATE_{0}";

    #endregion

    #region マイルーム

    // マイルーム 入館画面表示フラグ
    public const string MYROOM_ENTRANCE_POPUP_STATUS = "MYROOM_ENTRANCE_POPUP_FLAG_{0}";

    // マイルーム - 終了ポップアップ表示フラグ
    public const string MYROOM_TRIAL_END_HOME_POPUP_FLAG = "MYROOM_TRIAL_END_HOME_POPUP_FLAG";

    #endregion

    #region 本棚

    // ルーレットを回した日付を記録
    public const string REWARD_ROULETTE_DATE = "REWARD_ROULETTE_DATE";

    // ルーレット解禁ポップアップ表示フラグ
    public const string REWARD_ROULETTE_POPUP_FLAG = "REWARD_ROULETTE_POPUP_FLAG";

    #endregion

    #region 誕生日バースでクリック時決め打ち表示
    /// <summary>
    /// Also listed in SavePrefsKeyList as a literal, which must be updated together with this
    /// value.
    /// </summary>
    public const string READING_STORY_FLAG = "READING_STORY_FLAG";
    #endregion

    #region 連休終了時の広告or応援アイコン表示分
    /// <summary>
    /// Also listed in SavePrefsKeyList; keep the two strings identical when changing either.
    /// </summary>
    public const string ENDOFBREAK_FIRST_NOTICE_FLAG = "ENDOFBREAK_FIRST_NOTICE_FLAG";
    #endregion

    #region
    /// <summary>
    /// Also listed in SavePrefsKeyList; keep the two strings identical when changing either.
    /// </summary>
    public const string PREFS_SAVE_JSON_FILE_REMAKE_FLAG = "PREFS_SAVE_JSON_FILE_REMAKE_FLAG";
    #endregion

    // プロフィール 誕生日画面表示済みフラグ
    public const string PROFILE_BIRTHDAY_FLAG = "PROFILE_BIRTHDAY_FLAG";

    // スコア解禁通知用フラグ
    public const string SCORE_CLEAR_NOTICE_FLAG = "SCORE_CLEAR_NOTICE_FLAG";

    // マイルーム 留守電再生済みフラグ
    public const string MYROOM_FIRST_FLAG = "MYROOM_FIRST_FLAG";

    // プロフィール おかえりなさいメッセージ再生済みフラグ
    public const string PROFILE_FIRST_FLAG = "PROFILE_FIRST_FLAG";

    // 無料ガチャ開始日時
    public const string FREE_GACHA_START_DATE = "FREE_GACHA_START_DATE";

    // マイルーム 連休トライアルバッジ
    public const string MYROOM_TRIAL_BADGE_FLAG = "MYROOM_TRIAL_BADGE_FLAG";

    // ユーザおめでとうイベントID
    public const string MYROOM_YOUR_BIRTHDAY_ID = "MYROOM_YOUR_BIRTHDAY_ID";

    // キャラの誕生日イベントID
    public const string MYROOM_HIS_BIRTHDAY_ID = "MYROOM_HIS_BIRTHDAY_ID";

    // おかえりメッセージID
    public const string MYROOM_COMPEL_MESSAGE_ID = "MYROOM_COMPEL_MESSAGE_ID";



    /// <summary>
    /// お兄さん部SNS目的の↓↓↓下記セーブ。
    /// </summary>
    //次の無料ストーリー情報
    public const string NEXT_FREE_STORY_DATA = "NEXT_FREE_STORY_DATA";

    //クーポン最後に入手した日付
    public const string COUPON_LATEST_GET_DATE = "COUPON_LATEST_GET_DATE";

    // チケット画面「クーポンの使用確認」を何どきからだしていていいか（アイテムIDが入る）
    public const string SELECT_COUPON_ITEM_ID = "SELECT_COUPON_ITEM_ID";

    // 指定した日付のみ誕生日表示のフラグ
    public const string USER_BIRTHDAY_DATE_ = "USER_BIRTHDAY_DATE_";

    //Apple ログイン
    public const string APPLE_USER_ID = "APPLE_USER_ID";
    /// <summary>
    /// A separate key from APPLE_USER_ID, so the stored id and this flag are read and written
    /// independently; neither is in SavePrefsKeyList.
    /// </summary>
    public const string APPLE_SIGN_IN_HAVE_DONE = "APPLE_SIGN_IN_HAVE_DONE";


    // チケットビギナー　初回画像表示
    public const string BEGINNER_TICKET_FIRST_IMAGE_FLAG = "BEGINNER_TICKET_FIRST_IMAGE_FLAG";

    // チケットビギナー　一度でもタップして使用された
    public const string BEGINNER_TICKET_USE_FLAG = "BEGINNER_TICKET_USE_FLAG";

    // ストアレビュー済みフラグ
    public const string STORE_REVIEWED_FLAG = "STORE_REVIEWED_FLAG";

    //レビュー用ストーリー終了回数
    public const string STORE_REVIEW_STORY_COUNT = "STORE_REVIEW_STORY_{0}_COUNT";

    //プッシュ通知案内済み
    public const string PUSH_NOTICE_INFO_FLAG = "PUSH_NOTICE_INFO_FLAG";

    // ビギナー用導線ポップアップ解禁フラグ
    public const string BEGINNER_SET_POPUP_FLAG = "BEGINNER_SET_POPUP_FLAG";
    /// <summary>
    /// This key and the next one differ from BEGINNER_SET_POPUP_FLAG only by suffix, giving three
    /// independent values; all three appear in SavePrefsKeyList.
    /// </summary>
    public const string BEGINNER_SET_POPUP_FLAG_TWO_DAYS = "BEGINNER_SET_POPUP_FLAG_TWO_DAYS";
    /// <summary>
    /// Last of the three beginner popup keys, listed in SavePrefsKeyList right after the TWO_DAYS
    /// key.
    /// </summary>
    public const string BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS = "BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS";

    // お知らせ通知の案内
    public const string NOTIFICATION_TOP_POPUP_FLAG = "NOTIFICATION_TOP_POPUP_FLAG";
}
