/// <summary>
/// Defines plain integer-backed enumerations: three sets of scene identifiers, a footer button
/// selection, a large key set for values such as popup flags, ids, sort choices and scroll
/// positions, and two tutorial step lists. No type here holds state or methods. BgmPlaySceneName,
/// ConnectSceneName, SceneName, SelectedFooterButtonType and SessionDataKey number their members
/// implicitly from 0, while TutorialType and VoteTutorialType start at 1. The three scene enums
/// share member names but not numbers, so converting between them has to go by name rather than by
/// integer value.
/// </summary>
public enum BgmPlaySceneName
{
    /// <summary>
    /// MyRoomScene is 0 here and GachaEventPlayScene is 5, while the same names are 19 and 24 in
    /// SceneName. A cast such as (SceneName)BgmPlaySceneName.MyRoomScene would give TopScene, so
    /// any mapping between the two has to match on the member name.
    /// </summary>
    MyRoomScene,
    GachaEventListScene,
    GachaEventTopScene,
    GachaEventItemListScene,
    GachaEventResultScene,
    GachaEventPlayScene,
}

/// <summary>
/// Numbered 0 to 7 in this order, so PlayScene is 0 here but 5 in SceneName, and ClearPopupScene is
/// 1 here but 7 there. Every name in this enum also exists in SceneName, so a name-based conversion
/// always finds a match, while an integer cast lands on a different scene.
/// </summary>
public enum ConnectSceneName
{
    PlayScene,
    ClearPopupScene,
    MovieScene,
    StoryScene,
    PlaySceneNovelMode,
    StorySceneNovel,
    PlaySceneChatMode,
    PlaySceneComicMode,
}

/// <summary>
/// None is the last member, at 28, so it is not the default value. default(SceneName) and an
/// uninitialised field both read as TopScene (0). New scenes inserted before None shift None's
/// number, which matters wherever that number is stored or compared as an integer.
/// </summary>
public enum SceneName
{
    TopScene,
    SceneConnectScene,
    HomeScene,
    TitleScene,
    MyPageScene,
    PlayScene,
    BookshelfScene,
    ClearPopupScene,
    TitleListScene,
    MovieScene,
    StoryScene,
    PlaySceneNovelMode,
    StorySceneNovel,
    SearchTop,
    VoteRankingScene,
    VoteHomeScene,
    VoteOfficeScene,
    PlaySceneChatMode,
    PlaySceneComicMode,
    MyRoomScene,
    GachaEventListScene,
    GachaEventTopScene,
    GachaEventItemListScene,
    GachaEventResultScene,
    GachaEventPlayScene,
    UserRestoreScene,
    AlbumListScene,
    SkinScene,
    None,
}

/// <summary>
/// NONE is 0, so a field of this type that was never assigned reads as NONE rather than as any real
/// footer button.
/// </summary>
public enum SelectedFooterButtonType
{
    NONE,
    HOME,
    CHALLENGE,
    BOOKSHELF,
    VIP_ROOM,
    MYPAGE,
    VOTEOFFICE,
    MYROOM,
}

/// <summary>
/// Members take implicit values from 0 (TITLE_SCENE_TITLE_ID) upward in declaration order.
/// Inserting or removing a key in the middle renumbers every key after it. If these values are ever
/// persisted or sent as integers, earlier saved numbers would then point at different keys, while
/// adding new keys after the last member leaves existing numbers unchanged.
/// </summary>
public enum SessionDataKey
{
    TITLE_SCENE_TITLE_ID, //作品詳細のタイトルID
    SHOP_POPUP_TAB,
    SCRIPT_ID,
    SCENARIO_ID,
    BRANCH_SCORE, //プレーン、ハート、ダークのスコア
    SCORE, //全てのスコア
    SCORE_BASE_LIST, //全てのスコア情報
    GSTORY_ID, //続けて読むで使うエピソードID
    CHAPTER_ID, //続けて読む作品で使うチャプターID
    REVIEW_GSTORY_ID, //レビュー機能で使うエピソードID

    STORE_REVIEW_POPUP_FLAG, //ストアレビューポップアップ出現フラグ
    REVIEW_POPUP_FLAG, //レビューポップアップ出現フラグ
    RECOMMEND_POPUP_FLAG, //レコメンドポップアップ出現フラグ
    RECOMMEND_GSTORY_ID, //レコメンドポップアップで再生するエピソードのID
    NEXT_POPUP_FLAG, //続けて読むポップアップ出現フラグ
    GSTORY_POPUP_FLAG, //ゲームストーリーポップアップ状態フラグ
    FREE_GSTORY_POPUP_FLAG, //話数無料解放ポップアップ出現フラグ
    NEXT_CHAPTER_PLAY_POPUP_FLAG, //次の章を続けて再生するかどうかフラグ
    NEXT_CHAPTER_ID, //続きを再生するチャプターID
    NEXT_GSTORY_ID, //続きを再生するエピソードID
    TITLE_ID, //作品ID(作品詳細ポップアップを開くために使用する)
    SCENE_NAME,
    MOVIE_URL, //ムービーシーンにて再生するムービーのURL
    MOVIE_RETURN_SCENE, //ムービー再生終了後に戻るシーン名
    REAL_NOW_SCENE_NAME,
    NEXT_SCENE_NAME,
    STORY_DETAIL_POPUP_FLAG, //作品詳細ポップアップ開閉フラグ
    STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, //ムービーシーンからポップアップが開かれたかどうか
    MOVIE_GSTORY_ID, //ムービーで再生するエピソードID
    STORY_SCENARIO_ID,
    STORY_GSTORY_ID,
    STORY_TITLE_ID,
    STORY_CHAPTER_ID,
    DAILY_FREE_ID,
    FINISH_UNLIMITED_TICKET,
    SERIAL_STORY_FLAG,
    STORY_NAME,
    TITLE_NAME,
    CHAPTER_NO,
    PLAY_MODE,
    CHAT_STORY_RESTART_FLAG, //チャットストーリーリスタートフラグ
    CHAT_STORY_SELECTED_FLAG, //チャットストーリーの選択済みフラグ
    CHAT_STORY_FLAG, //チャットストーリーフラグ
    COMIC_STORY_FLAG, //コミックストーリーフラグ
    CLEAR_POPUP_EXCHANGE_FLAG, //クリアポップアップ枚数交換フラグ
    CLEAR_POPUP_EXCHANGE_COMP_FLAG, //クリアポップアップ枚数交換完了フラグ
    WEBVIEW_STORY_START_FLAG, //webviewポップアップで作品スタートフラグ
    STORY_DETAIL_POPUP_OPEN_FLAG, //作品詳細ポップアップ開きたいかフラグ(webview特集広告から開いてほしい)
    BOOKSHELFPOPUP_OPEN_FLAG, //本棚ポップアップ開きたいかフラグ(webview特集広告から開いてほしい)

    BOOKSHELF_SELECT_TAB, //本棚ポップアップ再オープン時用
    BOOKSHELF_SELECT_TITLE_SORT,
    BOOKSHELF_SELECT_STORY_SORT,
    BOOKSHELF_SELECT_TITLE_ID,
    BOOKSHELF_SELECT_STORY_ID,
    BOOKSHELF_LIMIT_OFFSET, //読んだトクベツのポップアップ内容保持用
    BOOKSHELF_POPUP_SCROLL_BAR_VALUE, //スクロールバー座標保持用
    BOOKSHELF_SEE_MORE_FAVORITE, //お気に入りもっと見るボタン表示フラグ
    BOOKSHELF_SEE_MORE_NEW_STORY, //新作エピソードもっと見るボタン表示フラグ
    BOOKSHELF_SEE_MORE_READING, //読んでるのもっと見るボタン表示フラグ
    BOOKSHELF_SCROLL_RECOVERY_FLAG, //スクロール位置を保持しているかどうか
    BOOKSHELF_SCROLL_LOCAL_POSITION_Y,
    BOOKSHELF_SCROLL_CLIP_OFFSET_Y,

    TITLE_SCENE_SELECT_TAB, //ホーム画面オープン時用
    TITLE_SCENE_SELECT_CHARA, //ホーム画面のキービジュアルキャラID取得用

    TUTORIAL_START_FLAG, //チュートリアル開始フラグ
    TUTORIAL_TITLE_TOKEN_ID, //チュートリアルで使うタイトルトークンID
    TUTORIAL_TITLE_RECOMMEND, //次おすすめ=結構好きで使うフラグ

    DAILY_FREE_POPUP_FLAG,
    DAILY_FREE_EFFECT_START_FLAG,

    DAILY_FREE_ICON_FLAG, //毎日無料アイコンのTrue or Falseによってアイコンを非表示にする
    SCREEN_ORIENTATION,
    MOVIE_SCREEN_ORIENTATION,

    CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, //クリアポップアップメンバー無料ストーリー開始フラグ
    CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID, //クリアポップメンバー無料ストーリーのシナリオID

    // トップページはホーム画面がフォーカスされているタブをオープンするため、
    // TITLE_SCENE_SELECT_TABはwebview側で使用できないため専用keyを追加
    // webviewではホーム、作品一覧では作品一覧、のページをオープンしたかったため
    TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, // ホーム画面オープン時用
    BOOKSHELF_SELECT_TAB_FROM_WEBVIEW, // 本棚画面オープン時用

    WEBVIEW_POPUP_FLAG, // ポップアップ中のwebviewフラグ
    NO_POPUP_WEBVIW, // 商品購入時の何もないすりガラス用webview管理フラグ
    WEBVIEW_URL, // 開きたいURL

    STARTUPOPUP_FLAG,
    FAVORITE_TITLE_POPUP_FLAG,
    HISTORY_POPUP_TAB, // 続きから読むタブ

    AGE_VERIFY_FLAG, //年齢認証用
    MONTH_PAYMENT_LIMIT, //月額支払い最大金額

    THREED_TOUCH_START_FLAG, //3DTouch
    DEEP_LINK_URI, //DeepLink処理
    DEEP_LINK_START_FLAG, //DeepLink
    
    HOME_SEEMORE_LAYOUT_ID, // ホーム画面もっと読むレイアウト番号
    BUNDLE_PRODUCT_NANE, //バンドル商品名

    HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, // ホーム画面特集作品のレイアウトID

    HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, // ホーム画面特集作品リストポップアップが開いた時のフラグ
    
    HOME_FEATURE_STORY_SEEMORE_POPUP_STORY_START_FLAG, // 特集作品リストポップアップで作品を開始した時

    HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, // LoopScroller の localpositionY 値
    HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y,  // Scroller の offsetY 値

    HOME_RECOMMEND_POPUP_LAYOUT_ID,

    HOME_RECOMMEND_POPUP_OPEN_FLAG,

    HOME_RECOMMEND_POPUP_STORY_START_FLAG,

    HOME_RECOMMEND_POPUP_SCROLL_TAP_GSTORY_ID,

    HOME_RECOMMEND_POPUP_FAVORITE_DIC,

    CAMPAIGNPOPUP_OPEN_FLAG, // キャンペーンページが開いた時のフラグ
    CAMPAIGN_SELECT_TITLE_SORT, // キャンペーンページの最後に開いてた作品並び替え情報
    CAMPAIGN_SELECT_STORY_SORT, // キャンペーンページの最後に開いてた物語並び替え情報
    CAMPAIGN_SELECT_TITLE_ID, // キャンペーンページの最後に開いてた作品
    CAMPAIGN_SELECT_STORY_ID, // キャンペーンページの最後に開いてた物語
    CAMPAIGNPOPUP_SELECT_DISPLAY_MODE, // キャンペーンページの最後に開いてた表示モード
    CAMPAIGN_SELECT_TAB, // キャンペーンページの最後に開いてたタブ

    COUPON_SELECT_SORT,  // キャンペーンクーポンページの最後に開いてた並び替え情報

    VOTE_ID, //投票ページに入る際つけるクエリ用
    VOTE_TOP_NAME, //Fb,twで投稿するときのTop名

    CHALLENGE_POPUP_TAB, // チャレンジポップアップでデフォルトで開くタブ

    FOOTER_CHALLENGE_BADGE_FLAG, // フッターチャレンジ新着情報バッジ表示フラグ
    FOOTER_CHALLENGE_CLEAR_COUNT, //  チャレンジストーリークリア時表示するクリア数の合計

    FOOTER_GACHA_FREE_FLAG, // フッター、引く引くボタンの新着情報表示フラグ

    FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, // フッター、君の誕生日メッセージ新着情報表示フラグ
    FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, // フッター、彼の誕生日メッセージ新着情報表示フラグ
    FOOTER_NORMAL_MESSAGE_FLAG, // フッター、君へのメッセージ新着情報表示フラグ

    GACHA_EVENT_SCENE_GACHA_ID, // 引く引くイベント、ガチャID
    GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, // 引く引くイベント、リスト画面表示タブ

    GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, // 引く引く、リスト画面から、物語開始フラグ

    PLAY_LIMIT_POPUP_FLAG, // エピ読みきりポップアップを表示したかどうかのフラグ

    SEARCHTOP_TAB, // 検索トップ、表示順位

    VOTE_RANKING_LATEST_UPDATE_DATE, // 投票ランキング, ランキング情報最終取得時間

    HOME_SELECT_TAB, // HomeUPdateで選んだタブを保持するためのkey

    CONTINUE_PANLE_OPEN_FLAG, // 続きパネル再表示のためのフラグ

    // クリアポップアップから再生を行う際に使用
    // 二重でサーバ叩かないためのフラグ
    NEXT_FREE_STORY_PANEL_FLAG,

    TAPLOG_HOME_TAB_ID, // タブレイアウトでTapした、TabID情報

    TAPLOG_BUY_ROUTE, // 購入で遷移してきた時のログ

    SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, // 選択読み購入フロー通常プレミアサザエ交換ポップアップのスキップフラグ
    SELECT_PAY_COUPON_AVAILABLE_FLAG, // 選択読み購入フロー初回プレミアサザエ交換クーポン使用フラグ
    SELECT_PAY_CHOICED_INDEX, // 選択読み購入フロー購入プランid

    MYROOM_TUTORIAL_BGM_CHECK_FLAG, // チュートリアル 4 SE アンロックbgm を未所持BGMに設定するためのflag
    MYROOM_CLOSET_CHARA_ID, // マイルームでクローゼットを開いたときのidを保持するためのid
    MYROOM_CLOSET_SELECT_TAB, // マイルームでクローゼットのタブを操作するためのid
    MYROOM_FIRST_LEVEL_UP_FLAG, // マイルームで初回レベルアップしているか判定するためのflag
    MYROOM_CLOSET_OPEN_FLAG, // マイルームでクローゼットを開いているかどうかのflag
    MYROOM_BONUS_POPUP_DISPLAY_FLAG, // マイルームでボーナスのダブルポップアップ表示のflag
    MYROOM_COMPEL_MESSAGE_CHECK_FLAG, // マイルームで強制メッセージをチェックしたかのflag

    RESTORE_TYPE, //機種変更で使用する、リストア方法
    PRIVATE_CODE, //機種変更で使用する、引き継ぎコード
    PASSWORD, //機種変更で使用する、パスワード

    DEBUG_GCHA_RESULT, //Debug用ガチャ結果

    FACEBOOK_ID, //FBユーザーID
    FACEBOOK_LOGIN_STATE, //FBログイン状態
    FACEBOOK_EMAIL, //FBメールアドレス
    FACEBOOK_NAME, //FBフルネーム
    FACEBOOK_FIRST_NAME, //FB名前
    FACEBOOK_LAST_NAME, //FB苗字
    FACEBOOK_MAX_AGE, //FB年齢最大
    FACEBOOK_MIN_AGE, //FB年齢最小
    FACEBOOK_LINK, //FBユーザーリンク
    FACEBOOK_GENDER, //FB性別
    FACEBOOK_LOCALE, //FB地域
    FACEBOOK_PICTURE, //FBプロフィール画像
    FACEBOOK_TIMEZONE, //FBタイムゾーン
    FACEBOOK_UPDATED_TIME, //FBプロフィール最終更新時間

    AMAZON_PURCHASED_FLAG, //AmazonIAPユーザー側から課金を実行したのか
    AMAZON_PRODUCTID,
    AMAZON_PURCHASEDATE,
    AMAZON_USERID,
    AMAZON_RECEIPTID,
    AMAZON_PRODUCT_TYPE,

    ALBUM_SELECT_SORT, // アルバム並び順情報
    ALBUM_SELECT_FILTER_ID, // アルバムフィルターID
    ALBUM_SELECT_GSTORY_ID, // アルバムエピソードID
    ALBUM_SELECT_TITLE_ID, // アルバムタイトルID
    ALBUM_OPEN_SORT_FLAG, // アルバム並び順ポップアップオープンフラグ
    ALBUM_SELECT_TAB, // アルバムタブ情報
    ALBUM_DETAIL_POPUP_FLAG, // アルバム詳細ポップアップオープンフラグ
    ALBUM_OPEN_POPUP_FLAG, // アルバム開封ポップアップオープンフラグ

    ALBUM_SCROLL_POSITION_FLAG, // アルバムスクロール位置復元用フラグ
    ALBUM_SCROLL_VERTICAL_POSITION, // アルバムスクロール位置記録用フラグ

    ALBUM_CONTROLL_STORY_PLAY_FLAG, // アルバム内で再生を行った際に、ストーリー物語取得処理を回避するためのフラグ

    ALBUM_TITLE_SELECT_SORT_ID, // タイトルアルバム一覧、表示モード

    UNLIMITED_TICKET_FILTER_ID, // 「物語一覧」画面のステータスフィルターの情報

    REWARDED_VIDEO_AVAILABLED_FLAG,

    STORY_PLAY_GSTORY_ID,
    STORY_PLAY_SCENARIO_ID,

    EVENT_LOG_EXCHANGE_ROUTE, // イベントログより細かい流入経路を記録するためのkey(ガチャ場所情報)

    EVENT_LOG_STORY_DETAL_ROUTE, // イベントログより細かい流入経路を記録するためのkey(物語開始情報)

    EVENT_LOG_BANNER_ROUTE, // イベントログより細かい遷移経路を記録するためのkey(特集バナー、作品ID)

    EVENT_LOG_BANNER_IMAGE_URL, // イベントログより細かい遷移経路を記録するためのkey(特集バナー、遷移先URL情報)
    
    OPEN_SUBSCRIPTION_POPUP_FLAG, // サブスクポップアップオープン通知フラグ
    
    APPLE_SIGN_IN_UNSUPPORT, //appleSignInが利用できないか
    APPLE_USER_ID,           //apple_id
    APPLE_EMAIL,             //メールアドレス
    APPLE_FULLNAME,          //名前
    APPLE_IDENTITY_TOKEN,    //IdentityToken情報
    
    GOOGLE_PLAY_POINTS_POPUP, //GPポイントバーストポップアップ
    /// <summary>
    /// The last key in the enum, so a key appended after it gets the next number and leaves every
    /// existing key's value as it was.
    /// </summary>
    PROLOGUE_TUTORIAL_FLAG,
}


/// <summary>
/// Starts at 1, so the members run from FirstLaunchApp = 1 to MyRoomStoryTutorial = 31 with no
/// gaps. No member is 0, which means default(TutorialType) names no tutorial step and can be told
/// apart from a real one.
/// </summary>
public enum TutorialType
{
    FirstLaunchApp = 1, // 初回起動
    FooterHomeButton, // ホームタブ
    FooterTitleListButton, // 一覧タブ
    TitleListSceneFirstTime, //一覧のポップアップ
    StoryDetailPopupFirstTime, //作品詳細初着
    TitleSceneFirstTime, //ホーム初着
    TitleSceneBanner, //ホーム内バナー
    TitleSceneSpinOff, //ホーム内スピンオフ
    PurchasePopupFirstTime, //通貨購入初着
    /// <summary>
    /// Kept in place even though its own comment marks it unused, because removing it would shift
    /// every later step down by one. For example, DailyFreePopupFirstTime would move from 11 to 10
    /// and take over this step's number.
    /// </summary>
    FooterVipButton, //VIPタブ　（未使用)
    DailyFreePopupFirstTime, //毎日無料パネル初着
    /// <summary>
    /// Its existing note says it is no longer used after a cutoff, but it still holds number 12.
    /// That keeps SelectPay at 13 and everything below it at its current value.
    /// </summary>
    DailyFreePopupFirstHeartChange, // 毎日無料演出後ハート変更(2018/10/29以降使わない)
    SelectPay, //選択読み初着
    StoryDetailPopupPlayLimitFirstTime,
    StoryDetailPopupPlayLimitReadAfter,
    TitleSceneSelectChara,
    UnlimitedTicketFirstTime, //続きから無制限チケット初着
    UseUnlimitedTicketFirstTime, //無制限チケット使用初着
    UnlimitedTicketListFirstTime, //ストーリー一覧初着
    TitleSceneRegistTitle, //ホーム画面の登録ウィンドウ
    BookshelfSceneFirstTime, //本棚初着チュートリアル
    SelectPayScore,
    MissionFirstTime,
    MyRoomFirstTime,
    MyRoomGachaFirstTime,
    ReadingStory,
    BirthdayRegistration, // 誕生日チュートリアル
    DailyFreeIcon,
    MyRoomTrialCheck, // マイルームお試しチュートリアル
    MyRoomTouchTutorial, // マイルームゆびでなでてチュートリアル
    /// <summary>
    /// The last step, at 31. A new tutorial appended after it becomes 32 without renumbering any
    /// existing step.
    /// </summary>
    MyRoomStoryTutorial, // マイルームチュートリアル中のストーリー再生チュートリアル
}

/// <summary>
/// Like TutorialType, this starts at 1: VoteHomeFirstTime is 1 and VoteFirstTime is 2, so a default
/// value of 0 matches neither vote tutorial.
/// </summary>
public enum VoteTutorialType
{
    VoteHomeFirstTime = 1, //投票ホーム初着
    VoteFirstTime //投票ページ初着
}
