using UnityEngine;

public static class PortalConfig
{
    //アプリケーションドメイン名
    public const string APP_DOMAIN = "hykoi";
    //アプリケーション名
    public const string APP_NAME = "100恋＋";
    //アプリケーションバージョン
    public const string BUNDLE_VERSION = "8.1";
    //アプリケーションバージョン
    public const string BUNDLE_VERSION_SHORT = "8.1";
    //対応OSバージョン
    public const string MIN_SYSTEM_VERSION = "9.0";
    //Bundle ID
    public const string BUNDLE_ID = "com.samplestudio.hykoi";
    //Android Bundle Name
    public const string BUNDLE_NAME = "com.samplestudio.hykoi";
    //コンテンツID
    public const string CONTENTS_ID = "182";
    //アプリケーションアクセス用URLスキーム
    public const string URL_SCHEME = "com.samplestudio.g.hykoi";
    //ストアURL
    public const string STORE_URL = "https://play.google.com/store/apps/details?id=com.samplestudio.g.hykoi";
    //開発ビルド判定
#if DEVELOP_BUILD
    public const bool DEVELOP_BUILD_FLAG = true;
#else
    public const bool DEVELOP_BUILD_FLAG = false;
#endif
    //ウェブビューパス
	//遊び方
    public const string WEBVIEW_HOWTOPLAY_URL = "/webview/howtoplay.php";
    //ニューストピックス
    public const string WEBVIEW_NEWS_TOPICS_URL = "/webview/news_topics.php";
    //アンケート
    public const string WEBVIEW_ENQUETE_URL = "/webview/enquete.php";
    //更新予定
    public const string WEBVIEW_SCHEDULE_URL = "/webview/schedule_list.php";
    //お問い合わせ
    public const string WEBVIEW_INQUIRY_URL = "/webview/inquiry.php";
    //利用規約
    public const string WEBVIEW_POLICY_URL = "/webview/policy.php";
    //よくあるご質問
    public const string WEBVIEW_QUESTION_URL = "/webview/question_topics.php";
    //操作説明
    public const string WEBVIEW_TUTORIAL_URL = "/webview/tutorial.php?c={0}";
    //100恋+とは
    public const string WEBVIEW_VIP_URL = "/webview/vip_page.php";
    //タイトルTOP
    public const string WEBVIEW_COMMON_TITLE = "/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}";
    //でん助工房
    public const string WEBVIEW_SPECIAL_ITEM_URL = "/webview/special_item.php?g={0}";
    //コラボストーリー紹介
    public const string WEBVIEW_CAMPAIGN_ITEM = "/webview/campaign_item.php?ca={0}";
    //VAPL特典移行処理ページ
    public const string WEBVIEW_VAPL_TRANSFER = "/webview/vapl_transfer/input.php";
    //汎用特集ページ
    public const string WEBVIEW_COMMON_TUTORIAL = "/webview/common.php?tf={0}";
    // special_thanks用URL
    public const string WEBVIEW_SPECIAL_THANKS = "/webview/common.php?tf=82c3BlY2lhbF.1ZGFuZ3M";
    //vote_common用URL
    public const string WEBVIEW_COMMON_VOTE = "/webview/vote_event/vote_common.php?vote={0}&tf={1}";
    //ランキングニューストピックス一覧
    public const string WEBVIEW_VOTE_NEWS_TOPICS = "/webview/vote_event/vote_topics.php?vote={0}";
    //過去のランキング
    public const string WEBVIEW_VOTE_HISTORY = "/webview/vote_event/vote_history.php?vote={0}";
    //配布チケット交換履歴
    public const string WEBVIEW_VOTE_TICKET_HISTORY = "/webview/vote_event/vote_ticket_history.php?vote={0}";
    //ガチャイベント汎用画面
    public const string WEBVIEW_COMMON_GACHA = "/webview/gacha_event/gacha_event_common.php?gacha={0}&tf={1}&gacha_image={2}&n={3}&r={4}&sr={5}";
    //ガチャ排出率ページ
    public const string WEBVIEW_GACHA_RATE = "/webview/common.php?tf=51Z2EiaGEfdmE1ZR&gacha_image={0}&n={1}&r={2}&sr={3}";
    //汎用ヘルプページ
    public const string WEBVIEW_HELP_INFO = "/webview/help_info.php?tf={0}";
    //恋愛スコア詳細ページ
    public const string WEBVIEW_MYROOM_SCORE_HISTORY = "/webview/myroom_score_history.php?charaid={0}";
    //デイリー無料ヘルプページ
    public const string WEBVIEW_HOME_DAILY_FREE_HELP = "/webview/help_info.php?tf=70ZHFpbGleZmJlZV9oZXxw";
    //マイルーム告知ヘルプページ
    public const string WEBVIEW_MYROOM_NOTICE_HELP = "/webview/help_info.php?tf=91cnlxX25vcGljZV90cXRvdnlhbA";
    //ギフトボックスの使い方
    public const string WEBVIEW_GIFT_HELP_URL = "/webview/gift_help.php";
    //投票ガチャ開催情報
    public const string WEBVIEW_VOTE_SCENE_EVENT = "/webview/vote_event/event_info.php?vote={0}";
    //誕生日設定時の注意ページ
    public const string WEBVIEW_BIRTHDAY_CAUTION = "/webview/birthday_caution.php";
    //プッシュ通知についてのページ
    public const string WEBVIEW_PUSH_NOTICE_INFO = "/webview/help_info.php?tf=71cGVzaF9vb2RpY3VeaX5nbw";
    //プッシュ通知の許可を促すページ
    public const string WEBVIEW_PUSH_PERMIT = "/webview/common.php?tf=71cGVzaF9vb2RpY3VeaX5nb19zaHlva3ledWNlcg";
    //APIリクエストパス
    //広告
    public const string API_GET_ADVERTISEMENT = "/api/get_advertisement_api.php";
    //本棚
    public const string API_GET_BOOKSHELF = "/api/bookshelf_api.php";
    //本棚（購入済み）
    public const string API_GET_BOOKSHELF_PURCHASED = "/api/bookshelf_purchased_api.php";
    //マスター情報一致確認API
    public const string API_GET_MASTER_CHECK = "/api/top_api.php";
    //共通のユーザー情報
    public const string API_GET_COMMON_USER = "/api/user_api.php";
    //ギフトボックス
    public const string API_GET_EXCHANGE_ITEM = "/api/get_exchange_item_api.php";
    //ホーム画面データ取得API（ユーザー情報チェック部分）
    public const string API_GET_HOME_USER_CHECK = "/api/home_user_check_api.php";
    //ホーム
    public const string API_GET_HOME = "/api/home_common_api.php";
    //ホームデータチェック
    public const string API_GET_HOME_CHECK = "/api/home_check_api.php";
    //ホームデータ一部取得
    public const string API_GET_HOME_CAPTION = "/api/home_caption_api.php";
    //ランキング
    public const string API_GET_RANKING_TAB = "/api/home_ranking_api.php";
    //ホームのおすすめ
    public const string API_GET_HOME_RECOMMEND = "/api/home_recommend_api.php";
    //マイページ
    public const string API_GET_MYPAGE = "/api/get_mypage_api.php";
    //タイトルTop
    public const string API_TITLE_TOP = "/api/title_top_api.php";
    // 購入履歴(会員/物語パス)
    public const string API_GET_SUBSCRIPTION_STORY_HISTORY = "/api/get_subscription_history_api.php";
    // 購入履歴(ポイント)
    public const string API_GET_POINT_HISTORY = "/api/get_point_history_api.php";
    // 購入履歴(ハート)
    public const string API_GET_HEART_HISTORY = "/api/get_heart_history_api.php";
    // 購入履歴(無制限｜タイトル)
    public const string API_GET_UNLIMITED_TIKCET_HISTORY = "/api/get_unlimited_ticket_history_api.php";
    // 規約確認API
    public const string API_GET_POLICY = "/api/get_policy_api.php";
    // プライバシーポリシー確認API
    public const string API_GET_PRIVACY_POLICY = "/api/get_privacy_policy_api.php";
    // 規約確認API(初回起動時)
    public const string API_GET_INITIAL_POLICY = "/api/get_initial_policy_api.php";
    // プライバシーポリシー確認API(初回起動時)
    public const string API_GET_INITIAL_PRIVACY_POLICY = "/api/get_initial_privacy_policy_api.php";
    //今月無料の作品情報取得API
    public const string API_GET_RECOMMEND_FREE = "/api/get_recommend_free_api.php";
    //特集一覧取得API
    public const string API_GET_RECOMMEND = "/api/get_recommend_api.php";
    //ショップ
    public const string API_GET_SHOP = "/api/get_shop_api.php";
    //ポイントで購入
    public const string API_POST_SUBSCRIPTION_SELECT = "/api/post_subscription_select_api.php";
    //スクリプトデータ取得API
    public const string API_GET_SCRIPT = "/api/get_script_api.php";
    //データ引き継ぎ情報取得
    public const string API_GET_USER_TRANSFER_STATUS = "/api/get_user_transfer_status_api.php";
    //無制限チケット・ストーリー一覧
    public const string API_GET_UNLIMITED_TICKET_STORY_LIST = "/api/get_unlimited_ticket_story_list_api.php";
    //無制限チケット・タイトル一覧
    public const string API_GET_UNLIMITED_TICKET_TITLE_LIST = "/api/get_unlimited_ticket_title_list_api.php";
    // IDFV更新
    public const string API_IDFV_UPDATE = "/api/idfv_update_api.php";
    //不正判定更新
    public const string API_ILLEGAL_UPDATE = "/api/illegal_update_api.php";
    //恋愛スコア
    public const string API_POST_COMPEL_MESSAGE = "/api/post_compel_message_api.php";
    //ギフトボックス交換
    public const string API_POST_EXCHANGE_ITEM = "/api/post_exchange_item_api.php";
    //在庫復活
    public const string API_POST_NOTIFICATION = "/api/post_notification_api.php";
    // プロフィール画像変更
    public const string API_POST_PROFILE = "/api/post_profile_api.php";
    //在庫入手
    public const string API_USER_RESTORE = "/api/user_restore_api.php";
    //在庫復活時のもうすぐ復活・バックナンバーリリース復活情報取得
    public const string API_GET_USER_RESTORE_INFO = "/api/get_user_restore_info_api.php";
    //ストーリー詳細
    public const string API_STORY_DETAIL = "/api/story_detail_api.php";
    //物語詳細情報の取得
    public const string API_STORY_END = "/api/story_end_api.php";
    //物語No詳細情報取得
    public const string API_STORY_END_NEXT_DETAIL = "/api/story_end_next_detail_api.php";
    //お気に入り登録
    public const string API_TITLE_FAVORITE = "/api/title_favorite_api.php";
    //物語お気に入り登録
    public const string API_STORY_FAVORITE = "/api/story_favorite_api.php";
    //物語レビュー登録
    public const string API_STORY_RATING_REGIST = "/api/story_rating_regist_api.php";
    //物語開始
    public const string API_STORY_START = "/api/story_start_api.php";
    //有料選択肢選択時
    public const string API_STORY_PAIDSELECT_SELECTED = "/api/story_choice_answer_api.php";
    //物語一覧
    public const string API_STORY_LIST = "/api/story_list_api.php";
    //物語スクリプトデータ取得API
    public const string API_GET_TRANSLATE_STORY = "/api/get_translate_script_api.php";
    //無料チュートリアル継続API
    public const string API_TUTORIAL_REGIST = "/api/tutorial_regist_api.php";
    //ピックアップの物語一覧
    public const string API_GET_STORY_SCRIPT_LIST_API = "/api/get_script_list_api.php";
    //交換アイテムID取得
    public const string API_GET_EXCHANGE_ITEM_ID = "/api/get_exchange_item_id_api.php";
    //チケット使用
    public const string API_POST_TICKET_USE = "/api/post_ticket_use_api.php";
    //初回チュートリアル物語選択肢表示API
    public const string API_GET_TUTORIAL_TITLE_LIST_API = "/api/get_tutorial_title_list_api.php";
    //デイリー無料一覧
    public const string API_GET_DAILY_FREE_DETAIL = "/api/get_daily_free_detail_api.php";
    //デイリー無料ストーリー終了時
    public const string API_STORY_END_DAILY_FREE = "/api/story_end_daily_free_api.php";
    //デイリー無料スタンプ交換
    public const string API_DAILY_FREE_GET_EXCHANGE = "/api/get_daily_free_heart_exchange_api.php";
    //デイリー無料スタンプ受取
    public const string API_DAILY_FREE_USE_EXCHANGE = "/api/use_daily_free_heart_exchange_api.php";
    //無制限チケット更新日
    public const string API_GET_UNLIMITED_TICKET_UPDATE = "/api/get_unlimited_ticket_update_api.php";
    //タイトル内キャンペーン情報
    public const string API_GET_CAMPAIGN = "/api/get_campaign_api.php";
    //キャンペーンのタイトル一覧
    public const string API_GET_CAMPAIGN_TITLE = "/api/get_campaign_title_api.php";
    //タイトル内キャンペーン詳細
    public const string API_GET_COUPON_DETAIL = "/api/get_coupon_detail_api.php";
    //タイトル内キャンペーンクーポン一覧
    public const string API_GET_COUPON_LIST = "/api/get_coupon_list_api.php";
    //ギフトボックスストック受け取り
    public const string API_GIFT_BOX_STOCK_RECEIVE = "/api/stock_receive_api.php";

    #region 検索系API
    // 検索タグ一覧
    public const string API_SEARCH_TAGS = "/api/get_search_tags_api.php"; 
    // 検索結果一覧
    public const string API_SEARCH_RESULT = "/api/get_search_result_api.php"; 
    #endregion
    
    // 在庫復活カウンター
    public const string API_GET_CHALLENGE_LIST = "/api/get_challenge_list_api.php";
    public const string API_GET_CLEAR_CHALLENGE_LIST = "/api/get_clear_challenge_list_api.php";
    public const string API_CHECK_CHALLENGE = "/api/check_challenge_api.php";

    // 作品レコメンド
    public const string API_GET_TITLE_RECOMMEND = "/api/get_title_recommend_api.php";

    // プッシュ通知一覧と詳細
    public const string API_GET_PUSH_NOTICE_DETAIL = "/api/get_push_notice_detail_api.php";

    //プッシュ通知登録
    public const string API_PUSH_RESIST = "/api/push_regist_api.php";

    // プッシュログ送信
    public const string API_POST_PUSH_LOG = "/api/push_log_call_api.php";

    //所持しているアルバムのタイトルID一覧
    public const string API_ALBUM_TITLE_LIST = "/api/get_title_id_list_owns_album_api.php";
    // ボーナスチャンス利用キャンセルの記録
    public const string API_POST_BONUS_CHANCE_REJECT = "/api/post_bonus_chance_reject_api.php";
    //アルバム一覧
    public const string API_ALBUM_LIST = "/api/get_album_list_by_title_api.php";
    //カスタマイズ一覧
    public const string API_SKIN = "/api/get_skin_api.php";

    // 復帰ユーザー受取
    public const string API_COMEBACK_BONUS_REGIST = "/api/comeback_bonus_regist_api.php";
    // イベントログ
    public const string API_EVENT_LOG = "/api/event_log_api.php";
    
    //マイルームTop
    public const string API_MYROOM_TOP = "/api/myroom_top_api.php";
    //恋愛リスト
    public const string API_MYROOM_CHARA_LIST = "/api/myroom_chara_list_api.php";
    //恋愛リスト解放
    public const string API_MYROOM_CHARA_RELEASE = "/api/myroom_chara_release_api.php";
    //コメント変更
    public const string API_MYROOM_SETTING = "/api/myroom_setting_api.php";
    //コーヒー準備の時間
    public const string API_MYROOM_COOFEE_CHECK = "/api/myroom_coffee_check_api.php";
    //アドバンス引き出し
    public const string API_MYROOM_COOFEE_USE = "/api/myroom_coffee_use_api.php";
    // キャラアピール
    public const string API_MYROOM_APPEAL = "/api/myroom_appeal_api.php";
    //巻き戻し記憶
    public const string API_MYROOM_MEMORY = "/api/myroom_memory_api.php";
    //クローゼット引き出し
    public const string API_MYROOM_CLOSET = "/api/myroom_closet_api.php";
    //ボーナスチャンス
    public const string API_MYROOM_BONUS_CHANCE = "/api/myroom_bonus_chance_api.php";
    
    //ガチャプレイ
    public const string API_GACHA_PLAY = "/api/gacha_play_api.php";
    //バックナンバー解放
    public const string API_GACHA_BACK_NUMBER = "/api/gacha_back_number_release.php";
    //ガチャ一覧
    public const string API_GACHA_LIST = "/api/gacha_list_api.php";
    //ガチャTop
    public const string API_GACHA_TOP = "/api/gacha_top_api.php";
    // ガチャ景品一覧
    public const string API_GACHA_ITEM_LIST = "/api/gacha_item_list_api.php";
    // アイテム詳細情報
    public const string API_GET_ITEM_DETAIL = "/api/get_item_detail_api.php";
    // ギフト送信ユーザー情報取得
    public const string API_GET_GIFT_USER_INFO = "/api/get_gift_user_info.php";
    // ギフト送信
    public const string API_POST_GIFT = "/api/post_gift_api.php";
    // タイムセール適用チェック
    public const string API_USER_TIME_SALE = "/api/user_time_sale_api.php";
    // タイムセール適用フラグ変更
    public const string API_USER_TIME_SALE_POPUP_FLAG_CHANGE = "/api/user_time_sale_popup_flag_change_api.php";
    
    // データ引き継ぎ情報チェック
    public const string API_CHECK_USER_TRANSFER_INFO = "/api/check_user_transfer_info_api.php";
    // データ引き継ぎ情報更新
    public const string API_USER_TRANSFER_INFO_REGISTER = "/api/user_transfer_info_register_api.php";
    // データ引き継ぎ情報登録（パスワード）
    public const string API_USER_TRANSFER_PASSWORD_REGISTER = "/api/user_transfer_password_register_api.php";

    //時限解放・情報取得
    public const string API_GET_TIME_RELEASE_INFO = "/api/get_play_limit_release_api.php";
    //時限解放・リクエスト
    public const string API_TIME_RELASE_REQUEST = "/api/post_play_limit_release_api.php";
    //時限解放・クリア
    public const string API_TIME_RELASE_CLEAR = "/api/post_play_limit_reset_api.php";

    //リワード広告・プレイ情報
    public const string API_REWARD_PLAY_HISOTRY = "/api/reward_play_api.php";
    
    //ルーレット・ベースデータ
    public const string API_GET_ROULETTE = "/api/get_roulette_api.php";
    //ルーレット・回転
    public const string API_GET_ROULETTE_RESULT = "/api/get_roulette_result_api.php";
    
    //ホーム画面データ
    public const string API_GET_VOTE_HOME = "/api/get_vote_home_api.php";
    //ランキングTOP
    public const string API_GET_VOTE_RANKING = "/api/get_vote_ranking_api.php";
    //恋愛オフィス
    public const string API_GET_VOTE_OFFICE = "/api/get_vote_office_api.php";
    //投票数選択肢データ
    public const string API_GET_VOTE_SELECT_NUMBER = "/api/get_vote_select_number_api.php";
    //主人公投票コメント
    public const string API_GET_VOTE_CHARA_COMMENT = "/api/get_vote_chara_comment_api.php";
    //投票
    public const string API_POST_VOTE_TICKET = "/api/post_vote_ticket_api.php";
    //配布チケット数取得
    public const string API_GET_VOTE_TICKET_NUMBER = "/api/get_vote_ticket_number_api.php";
    // 投票チケット数
    public const string API_GET_VOTE_TICKET_CHECK = "/api/get_vote_ticket_check_api.php";
    //配布チケット交換
    public const string API_USE_VOTE_TICKET_EXCHANGE = "/api/use_vote_ticket_exchange_api.php";

    //レビュー一覧
    public const string API_REVIEW_LIST = "/api/review_list_api.php";
    //レビュー「おもしろい！」
    public const string API_REVIEW_LIKE = "/api/review_like_api.php";
    // レビューCheck
    public const string API_REVIEW_CHECK = "/api/review_check_api.php";
    //レビュー登録
    public const string API_REVIEW_REGIST = "/api/review_regist_api.php";
    //レビュー通報
    public const string API_REVIEW_REPORT = "/api/review_report_api.php";
    //レビュー検索
    public const string API_REVIEW_SEARCH = "/api/review_search_api.php";
    //検索履歴反映
    public const string API_ADD_REVIEW_HISTORY = "/api/add_review_search_history_api.php";
    //ベストレビュー登録
    public const string API_BEST_STORY_REGIST = "/api/best_story_regist_api.php";
    //プロフィール編集
    public const string API_PROFILE_EDIT = "/api/profile_edit_api.php";
    //プロフィール画像一覧
    public const string API_PROFILE_IMAGE_LIST = "/api/get_profile_image_list_api.php";
    //検索履歴反映
    public const string API_REVIEW_HISTORY = "/api/add_review_search_history_api.php";
    //推奨表記取得
    public const string API_GET_TRANSLATION = "/api/get_translation_api.php";
    
    //コード入力
    public const string API_CAMPAIGN_URL_REWARD = "/api/campaign_url_reward_api.php";

    public const string SUPPORT_URL = "/ggl/view_inquire.php?d={0}";
    
    //fb情報登録API
    public const string API_POST_FB_INFO = "/api/post_fb_info_api.php";
    
    //Apple Sign In変更API
    public const string API_POST_APPLE_SIGNIN = "/api/post_apple_sign_in_api.php";

    //Prefabsパス
    //ポップアップ
    //メッセージ
    public const string POPUP_MESSAGE = "Prefabs/Popup/MessagePopup";
    //メッセージ(小)
    public const string POPUP_MESSAGE_SMALL = "Prefabs/Popup/MessageSmallPopup";
    //WebView
    public const string POPUP_WEBVIEW = "Prefabs/Popup/WebViewPopup";
    //カメラ
    public const string POPUP_CAMERA = "Prefabs/Popup/PopupCamera";
    //ポイント購入
    public const string POPUP_SHOP = "Prefabs/Popup/Shop/ShopPopup";
    //ポイント購入（小）
    public const string POPUP_SHOP_SMALL = "Prefabs/Popup/Shop/ShopSmallPopup";
    //物語パス
    public const string POPUP_SHOP_SUBSCRIPTION = "Prefabs/Popup/Shop/ShopSubscriptionPopup";
    //物語パス　説明
    public const string POPUP_SHOP_SUBSCRIBE_HOW_TO = "Prefabs/Popup/Shop/SubscribeContainer/10_HowToButton";
    //物語パス　メリット
    public const string POPUP_SHOP_SUBSCRIBE_GUIDE = "Prefabs/Popup/Shop/SubscribeContainer/20_GuideButton";
    //物語パス　新しい物語パスを購入
    public const string POPUP_SHOP_SUBSCRIBE_BUY_NEW = "Prefabs/Popup/Shop/SubscribeContainer/30_BuyNewPlan";
    //現在のステータス
    public const string POPUP_SHOP_SUBSCRIBE_MEMBER_INFO = "Prefabs/Popup/Shop/SubscribeContainer/40_MemberInfo";
    //物語パス　物語パスを復刻版に変更
    public const string POPUP_SHOP_SUBSCRIBE_BUY_OLD = "Prefabs/Popup/Shop/SubscribeContainer/50_BuyOldPlan";
    //物語パス　物語パス詳細
    public const string POPUP_SHOP_SUBSCRIBE_DESCRIPTION = "Prefabs/Popup/Shop/SubscribeContainer/60_DescriptionButton";
    //購入をもとに戻す
    public const string POPUP_SHOP_SUBSCRIBE_RESTORE = "Prefabs/Popup/Shop/SubscribeContainer/70_RestoreButton";
    //物語パス　復刻版物語パスを見るのと閉じるボタン
    public const string POPUP_SHOP_SUBSCRIBE_BOTTOM = "Prefabs/Popup/Shop/SubscribeContainer/99_BottomButtons";
    //物語パス・物語詳細
    public const string POPUP_SHOP_DETAIL = "Prefabs/Popup/Shop/ShopDetailPopup";
    //物語パス　購入選択
    public const string POPUP_SHOP_SUBSCRIPTION_SELECT = "Prefabs/Popup/Shop/ShopSubscriptionSelectPopup";
    //物語パス購入ポップアップ
    public const string POPUP_SHOP_SUBSCRIPTION_CONFIRM = "Prefabs/Popup/Shop/ShopSubscriptionConfirmPopup";
    //変更パス購入ポップアップ
    public const string POPUP_SHOP_SUBSCRIPTION_CHANGE_CONFIRM = "Prefabs/Popup/Shop/ShopSubscriptionChangeConfirmPopup";
    //物語の詳細
    public const string POPUP_STORY_DETAIL = "Prefabs/Popup/StoryDetailPopup";
    //プレゼント交換
    public const string POPUP_EXCHANGE = "Prefabs/Popup/ExchangePopup";
    //報酬不足
    public const string POPUP_REWARD = "Prefabs/Popup/RewardPopup";
    //ストーリーゲスト交換
    public const string POPUP_SKIP_EXCHANGE = "Prefabs/Popup/SkipExchangePopup";
    //GSTORY交換
    public const string POPUP_GSTORY_EXCHANGE = "Prefabs/Popup/GstoryExchangePopup";
    //GSTORY配布チケット使用確認
    public const string POPUP_GSTORY_EX_TICKET = "Prefabs/Popup/GstoryExchangeTicketPopup";
    //ご利用規約
    public const string POPUP_POLICY = "Prefabs/Popup/PolicyPopup";
    //ご利用規約の同意確認
    public const string POPUP_POLICY_AGREE = "Prefabs/Popup/PolicyAgreePopup";
    //ご利用規約の不同意確認
    public const string POPUP_POLICY_DISAGREE = "Prefabs/Popup/PolicyDisagreePopup";
    //誕生日設定時の確認ポップアップ
    public const string POPUP_BIRTHDAY_CAUTION = "Prefabs/Popup/BirthdayCautionPopup";
    //物語クリア
    public const string POPUP_STORY_CLEAR = "Prefabs/Popup/StoryClearPopup";
    //プロフィール
    public const string POPUP_PLOFILE = "Prefabs/Popup/ProfilePopup";
    //画像エラーダイアログ
    public const string POPUP_IMG = "Prefabs/Popup/ImgPopup";
    //名前入力
    public const string POPUP_NAME_INPUT = "Prefabs/Popup/NameInputPopup";
    //コーヒーブレイクエラーメッセージ表示
    public const string POPUP_ATTENTION = "Prefabs/Popup/AttentionPopup";
    //画像ダウンロードエラー
    public const string POPUP_DL_ALBUM = "Prefabs/Popup/AlbumDownloadPopup";
    //物語再生　ボイスタッチ
    public const string POPUP_TOUCH_VOICE = "Prefabs/Popup/TouchVoicePopup";
    //もっと見る
    public const string POPUP_SEE_MORE = "Prefabs/Popup/SeeMorePopup";
    //おすすめポップアップ
    public const string POPUP_HOME_RECOMMEND = "Prefabs/Popup/Home/HomeRecommendPopup";
    //本棚
    public const string POPUP_BOOKSHELF = "Prefabs/Popup/BookshelfPopup";
    //データ引き継ぎ
    public const string POPUP_TRANSFER = "Prefabs/Popup/TransferPopup";
    //完結とは
    public const string POPUP_END_HELP = "Prefabs/Popup/EndHelpPopup";
    //キャラクター紹介
    public const string POPUP_CHARA_INTRODUCTION = "Prefabs/Popup/CharaIntroductionPopup";
    //キャンペーン開催中ポップアップ
    public const string POPUP_CAMPAIGN_LIST = "Prefabs/Popup/CampaignListPopup";
    //キャンペーンポップアップ
    public const string POPUP_CAMPAIGN = "Prefabs/Popup/CampaignPopup";
    //プレゼント受取
    public const string POPUP_GIFT_GET = "Prefabs/Popup/GiftGetPopup";
    //バンドル
    public const string POPUP_BUNDLE_DETAIL = "Prefabs/Popup/BundleDetailPopup";
    // ログインボーナス
    public const string POPUP_LOGIN_BONUS = "Prefabs/Popup/LoginBonusPopup";
    // デイリー無料ポップアップ
    public const string POPUP_DAILY_FREE = "Prefabs/Popup/DailyFreePopup";
    // デイリー無料　特典交換
    public const string POPUP_DAILY_FREE_EXCHANGE = "Prefabs/Popup/DaiiyFreeExchangeComfirmPopup";
    // おすすめポップアップ
    public const string POPUP_RECCOMEND_DETAIL = "Prefabs/Popup/ReccomendDetailPopup";
    // 履歴
    public const string POPUP_HISTORY = "Prefabs/Popup/HistoryPopup";
    // 無制限チケット
    public const string POPUP_UNILIMITED_TICKET = "Prefabs/Popup/UnlimitedTicketPopup";
    // タイトル内のみ無制限ポップアップ
    public const string POPUP_UNILIMITED_TICKET_TITLE = "Prefabs/Popup/UnlimitedTicketTitlePopup";
    //BGM
    public const string POPUP_PLAY_BGM = "Prefabs/Popup/BgmPlayPopup";
    // ランキングポップアップ
    public const string POPUP_VOTE_TITLE_SORT = "Prefabs/Popup/VoteEvent/VoteTitleSortPopup";
	public const string POPUP_VOTE = "Prefabs/Popup/VoteEvent/VotePopup";
    // 主人公投票コメント
    public const string POPUP_VOTE_CHARA_COMMENT = "Prefabs/Popup/VoteEvent/VoteCharaCommentPopup";
    //確認ポップアップ
	public const string POPUP_VOTE_CONFIRM = "Prefabs/Popup/VoteEvent/VoteConfirmPopup";
    //投票完了はサンクスポップアップ
    public const string POPUP_VOTE_THANKS = "Prefabs/Popup/VoteEvent/VoteThanksPopup";
    //配布チケット交換
    public const string POPUP_VOTE_TICKET_EXCHANGE = "Prefabs/Popup/VoteEvent/VoteTicketExchangePopup";
    //配布チケット交換確認
    public const string POPUP_VOTE_TICKET_EXCHANGE_CONFIRM = "Prefabs/Popup/VoteEvent/VoteTicketExchangeConfirmPopup";
    //在庫復活カウンターキャンペーン説明
    public const string POPUP_CHALLENGE = "Prefabs/Popup/ChallengePopup";
    //在庫復活カウンタークリア
    public const string POPUP_THANKS_CHALLENGE = "Prefabs/Popup/ChallengeThanksPopup";
    //作品レコメンドポップアップ
    public const string POPUP_TITLE_RECOMMEND = "Prefabs/Panel/Tutorial/TitleRecommendPopup";
    //メンテナンス確認ポップアップ
    public const string POPUP_UPDATE_MESSAGE = "Prefabs/Popup/UpdateMessagePopup";
	//プッシュ通知設定
	public const string POPUP_NOTIFICATION_SETTING = "Prefabs/Popup/NotificationSettingPopup";
    //プッシュ通知の設定案内
    public const string POPUP_NOTIFICATION_GUIDE = "Prefabs/Popup/NotificationGuidePopup";
    //プレイ交換
    public const string POPUP_GACHA_PLAY_EXCHANGE = "Prefabs/Popup/GachaEvent/GachaPlayExchangePopup";
    //バックナンバー交換
    public const string POPUP_GACHA_RELEASE_EXCAHNGE = "Prefabs/Popup/GachaEvent/GachaReleaseExchangePopup";
    //ガチャ開催中ポップアップ
    public const string POPUP_GACHA_EVENT_RELEASE = "Prefabs/Popup/GachaEvent/GachaEventReleasePopup";
    //景品詳細
    public const string POPUP_GACHA_ITEM_DETAIL = "Prefabs/Popup/GachaEvent/GachaItemDetailPopup";
    //注記込み景品詳細
    public const string POPUP_GACHA_ITEM_DETAIL_NOTICE = "Prefabs/Popup/GachaEvent/GachaItemDetailNoticePopup";
    //ガチャ全ガチャ結果
    public const string POPUP_GACHA_MULTI_RESULT = "Prefabs/Popup/GachaEvent/GachaEventResultPopup";
    //コーヒー準備中のポップアップ
    public const string POPUP_MYROOM_COFFEE = "Prefabs/Popup/MyRoom/MyRoomCoffeePopup";
    //アドバンス交換
    public const string POPUP_MYROOM_COFFEE_EXCHANGE = "Prefabs/Popup/MyRoom/MyRoomCoffeeExchangePopup";
    //恋愛リスト
    public const string POPUP_MYROOM_CHARA_LIST = "Prefabs/Popup/MyRoom/MyRoomCharaListPopup";
    //巻き戻し記憶
    public const string POPUP_MYROOM_MEMORY = "Prefabs/Popup/MyRoom/MyRoomMemoryPopup";
    //クローゼット引き出し
    public const string POPUP_MYROOM_CLOSET = "Prefabs/Popup/MyRoom/MyRoomClosetPopup";
    //レベルアップ実績
    public const string POPUP_MYROOM_LEVEL_UP = "Prefabs/Popup/MyRoom/MyRoomLevelUpPopup";
    //クローゼット交換
    public const string POPUP_MYROOM_EXCHANGE = "Prefabs/Popup/MyRoom/MyRoomExchangePopup";
    //ステータスメッセージ
    public const string POPUP_MYROOM_STATUS_MESSAGE_POPUP = "Prefabs/Popup/MyRoom/MyRoomStatusMessagePopup";
    //恋愛リスト解放ポップアップ
    public const string POPUP_MYROOM_CHARA_RELEASE = "Prefabs/Popup/MyRoom/MyRoomCharaReleasePopup";
    //恋愛リスト解放成功
    public const string POPUP_MYROOM_CHARA_RELEASE_SUCCESS = "Prefabs/Popup/MyRoom/MyRoomCharaReleaseSuccessPopup";
    //恋愛ギフトボックス
    public const string POPUP_MYROOM_CHARA_EXCHANGE = "Prefabs/Popup/MyRoom/MyRoomCharaExchangePopup";
    //キャンペーン告知ポップアップ
    public const string POPUP_MYROOM_NOTICE = "Prefabs/Popup/MyRoom/MyRoomNoticePopup";
    // ボーナスチャンスポップアップ
    public const string POPUP_MYROOM_BONUS_CHANCE = "Prefabs/Popup/MyRoom/MyRoomBonusChancePopup";
    // 恋愛スコアメッセージを表示する
    public const string POPUP_MYROOM_COMPEL_MESSAGE = "Prefabs/Popup/MyRoom/MyRoomCompelMessagePopup";
    //プロフィール編集
    public const string POPUP_PROFILE_EDIT = "Prefabs/Popup/ProfileEditPopup";
    //ホームアイコンの詳細表示
    public const string POPUP_ICON_ITEM_DETAIL = "Prefabs/Popup/IconItemDetailPopup";
    //ホームアイコン交換ポップアップ
    public const string POPUP_ICON_EXCHANGE_POPUP = "Prefabs/Popup/IconItemExchangePopup";
    //開発メンテナンスのお知らせ
    public const string POPUP_ALERT = "Prefabs/Popup/AlertPopup";
    //初回ログイン完了でメール登録依頼
    public const string POPUP_LOGIN_BONUS_SET = "Prefabs/Popup/LoginBonusSetPopup";
    //タイムセール物語
    public const string POPUP_STORY_TIME_SALE = "Prefabs/Popup/StoryTimeSalePopup";
    //復帰ユーザー獲得ポップアップ
    public const string POPUP_COMEBACK_BONUS = "Prefabs/Popup/ComeBackBonusPopup";
    //復帰ユーザー演出ポップアップ
    public const string POPUP_COMEBACK_EFFECT = "Prefabs/Popup/ComeBackEffectPopup";
    //初回登録記念特典ポップアップ
    public const string POPUP_BEGINNER_LOGIN_BONUS = "Prefabs/Popup/BeginnerLoginBonusPopup";
    //ログインボーナス演出ポップアップ
    public const string POPUP_BEGINNER_LOGIN_EFFECT = "Prefabs/Popup/BeginnerLoginBonusEffectPopup";
    //言語選択
    public const string POPUP_LANGUAGE_POPUP = "Prefabs/Popup/LanguagePopup";
    //初回無料チケット使用選択
    public const string POPUP_BEGINNER_TICKET_USE = "Prefabs/Popup/BeginnerTicketUsePopup";
    //在庫復活カウンター達成
    public const string POPUP_CHALLENGE_CLEAR = "Prefabs/Popup/ChallengeClearPopup";
    //プロローグチュートリアル選択
    public const string POPUP_TUTORIAL_SELECT_PROLOGUE_CONFIRM = "Prefabs/Popup/SelectPrologueTutorialConfirmPopup";
    //報酬受け取り
    public const string POPUP_REWARD_GET = "Prefabs/Popup/RewardGetPopup";
    //配布完了
    public const string POPUP_GIFT_COMPLETE = "Prefabs/Popup/GiftCompletePopup";
    //配布
    public const string POPUP_GIFT = "Prefabs/Popup/GiftPopup";
//アルバム
    public const string POPUP_ALBUM_LIST = "Prefabs/Popup/AlbumListPopup";
//アルバム全画面
    public const string POPUP_PREVIEW_ALBUM = "Prefabs/Popup/AlbumPreviewPopup";
    //レビュー編集
    public const string POPUP_STORY_REVIEW_EDIT = "Prefabs/Popup/StoryReview/StoryReviewEditPopup";
    //レビュー編集
    public const string POPUP_STORY_REVIEW_EDIT_WIDE = "Prefabs/Popup/StoryReview/StoryReviewEditWidePopup";
    //レビュー通報
    public const string POPUP_STORY_REVIEW_REPORT = "Prefabs/Popup/StoryReview/StoryReviewReportPopup";
    //レビュー確認
    public const string POPUP_STORY_REVIEW_CHECK = "Prefabs/Popup/StoryReview/StoryReviewCheckPopup";
    //レビュー確認
    public const string POPUP_STORY_REVIEW_CHECK_WIDE = "Prefabs/Popup/StoryReview/StoryReviewCheckWidePopup";
    //レビュープロフィール画像
    public const string POPUP_STORY_REVIEW_USER_PAGE = "Prefabs/Popup/StoryReview/StoryReviewUserPagePopup"; 
    
    //データ引継ぎ・GooglePlay/GameCenter判別
    public const string POPUP_TRANSFER_SELECTION = "Prefabs/Popup/TransferSelectionPopup";
    //データ引継ぎ・Facebook連携完了
    public const string POPUP_TRANSFER_FB_COMPLETE = "Prefabs/Popup/TransferFbCompletePopup";
    //データ引継ぎ・Facebook連携
    public const string POPUP_TRANSFER_FB_CONFIRM = "Prefabs/Popup/TransferFbConfirmPopup";
    //データ引継ぎ・連携解除
    public const string POPUP_TRANSFER_UNLINK_CONFIRM = "Prefabs/Popup/TransferUnlinkConfirmPopup";

    //ルーレット
    public const string POPUP_ROULETTE = "Prefabs/Popup/RoulettePopup";
    //ルーレット結果
    public const string POPUP_ROULETTE_RESULT = "Prefabs/Popup/RouletteResultPopup";

    //クーポン一覧
    public const string POPUP_COUPON_LIST = "Prefabs/Popup/CouponListPopup";
    //クーポン詳細
    public const string POPUP_COUPON_DETAIL = "Prefabs/Popup/CouponDetailPopup";
    //ストーリーキャンペーン対象物語一覧
    public const string POPUP_COUPON_STORY_LIST = "Prefabs/Popup/CouponStoryListPopup";
    //ラブチケットキャンペーン対象LC一覧
    public const string POPUP_COUPON_LC_LIST = "Prefabs/Popup/CouponLCListPopup";
    //ガチャキャンペーン対象ガチャ一覧
    public const string POPUP_COUPON_GACHA_LIST = "Prefabs/Popup/CouponGachaListPopup";
    //次パートキャンペーン対象NEXT一覧
    public const string POPUP_COUPON_NEXT_STORY_LIST = "Prefabs/Popup/CouponNextStoryListPopup";
    //GSTORY交換ストーリーキャンペーン使用確認
    public const string POPUP_GSTORY_EX_COUPON = "Prefabs/Popup/GstoryExchangeCouponPopup";
    //パネル
    //ストーリーの選び方
    public const string PANEL_TUTORIAL_STORY = "Prefabs/Panel/Tutorial/SelectStoryTutorialPanel";
    //プロローグの選び方
    public const string PANEL_TUTORIAL_SELECT_PROLOGUE = "Prefabs/Panel/Tutorial/SelectPrologueTutorialPanel";
    //スピンオフ追加記念
    public const string PANEL_TUTORIAL_SPINOFF = "Prefabs/Panel/Tutorial/TitleSpinOffTutorial";
    //主人公から選ぶ
    public const string PANEL_TUTORIAL_CHARA = "Prefabs/Panel/Tutorial/TitleSelectCharaTutorial";
    //動画ダウンロード
    public const string PANEL_DL_MOVIE = "Prefabs/Panel/DownloadMoviePanel";
    //物語一括ダウンロード
    public const string PANEL_DL_STORY = "Prefabs/Panel/BulkStoryDownloadPanel";

    //ページ
    //Home画面 検索タブ
    public const string PREFAB_HOME_SEARCH = "Prefabs/Scene/Home/Tab/SearchTab";
    //Home画面 今月無料のみタブ
    public const string PREFAB_HOME_FREE = "Prefabs/Scene/Home/Tab/FreeTab";
    //Home画面 新着タブ
    public const string PREFAB_HOME_NEW = "Prefabs/Scene/Home/Tab/NewTab";
    //Home画面 特集タブ
    public const string PREFAB_HOME_FEATURE = "Prefabs/Scene/Home/Tab/FeatureTab";
    //Home画面 ランキングタブ
    public const string PREFAB_HOME_RANKING = "Prefabs/Scene/Home/Tab/RankingTab";
	//Home画面　レイアウトタイトル
    public const string PREFAB_HOME_LAYOUT_TITLE = "Prefabs/Scene/Home/Layout/Title";
    //Home画面　レイアウト新作物語
    public const string PREFAB_HOME_LAYOUT_STORY = "Prefabs/Scene/Home/Layout/Story";
    //Home画面　レイアウトインフォメーション
    public const string PREFAB_HOME_LAYOUT_ANNOUNCE = "Prefabs/Scene/Home/Layout/Announce";
    //Home画面 レイアウトTOP新着物語
    public const string PREFAB_HOME_LAYOUT_BG_IMAGE_STORY = "Prefabs/Scene/Home/Layout/BgImageStory";
    //Home画面 レイアウトキャプションタイトル
    public const string PREFAB_HOME_LAYOUT_CAPTION_TITLE = "Prefabs/Scene/Home/Layout/CaptionTitle";
    //Home画面 レイアウト特集作品
    public const string PREFAB_HOME_LAYOUT_FEATURE = "Prefabs/Scene/Home/Layout/Feature";
    //Home画面 レイアウト小インフォメーション
    public const string PREFAB_HOME_LAYOUT_SMALL_ANNOUNCE = "Prefabs/Scene/Home/Layout/SmallAnnounce";
    //Home画面 レイアウト読み放題バンドル
    public const string PREFAB_HOME_LAYOUT_BUNDLE = "Prefabs/Scene/Home/Layout/Bundle";
    // Home画面 レイアウトデイリー無料バナー
    public const string PREFAB_HOME_LAYOUT_DAILY_FREE = "Prefabs/Scene/Home/Layout/DailyFree";
    //Home画面 レイアウト画像アピール
    public const string PREFAB_HOME_LAYOUT_IMAGE_APPEAL = "Prefabs/Scene/Home/Layout/ImageAppeal";
    //Home画面 レイアウトスクロールミニバナー
    public const string PREFAB_HOME_LAYOUT_MINI_SCROLL = "Prefabs/Scene/Home/Layout/MiniScrollBanner";
    //Home画面 レイアウトストーリー(2行表示)
    public const string PREFAB_HOME_LAYOUT_STORY_2BASE = "Prefabs/Scene/Home/Layout/Story2Base";
    //Home画面 レイアウト物語一覧
    public const string PREFAB_HOME_LAYOUT_STORY_LIST = "Prefabs/Scene/Home/Layout/StoryList";
    // Home画面 かなり面白いレイアウト
    public const string PREFAB_HOME_LAYOUT_RECOMMEND = "Prefabs/Scene/Home/Layout/HighlyRecommend";
    // Home画面 無料ストーリー
    public const string PREFAB_HOME_LAYOUT_FREE_STORY = "Prefabs/Scene/Home/Layout/FreeStory";
    // Home画面 選択肢で変わるレイアウト
    public const string PREFAB_HOME_LAYOUT_SCENARIO_CHOICE = "Prefabs/Scene/Home/Layout/ScenarioChoiceStory";
    // Home画面 リワード解放物語
    public const string PREFAB_HOME_LAYOUT_PAST_RELEASE = "Prefabs/Scene/Home/Layout/PastReleaseStory";
    
    // Home画面 おすすめするレイアウト(HOME専用)
    public const string PREFAB_HOME_LAYOUT_HOME_RECOMMEND = "Prefabs/Scene/Home/Layout/HomeRecommend";
    //マイルーム インフォメーション
    public const string PREFAB_MYROOM_ANNOUNCE = "Prefabs/Scene/MyRoom/MyRoomAnnounce";
    // リアルタイムテキストで出てくる「click_here」
    public const string PREFAB_CHAT_URGE = "Prefabs/Scene/ChatPlay/ChatUrgeNext";
    //会話物語再生時のスクリプト表示
    public const string PREFAB_CHAT_PATH_TEXT = "Prefabs/Scene/ChatPlay/ChatNormal";
    //会話物語再生時のフキダシ表示
    public const string PREFAB_CHAT_PATH_FUKIDASHI = "Prefabs/Scene/ChatPlay/ChatSerifu";
    //会話物語再生時のCloud表示
    public const string PREFAB_CHAT_PATH_CLOUD = "Prefabs/Scene/ChatPlay/ChatCloud";
    //会話物語再生時のスタンプ表示
    public const string PREFAB_CHAT_PATH_STAMP = "Prefabs/Scene/ChatPlay/ChatStamp";
    // マンガ物語1画面分
    public const string COMIC_PAGE = "Prefabs/Scene/ComicPlay/ComicPage";

    //ラベルカラーコード
    //ピンク
    public const string LABEL_COLOR_PINK = "[ce5396]";
    //ネイビー
    public const string LABEL_COLOR_NAVY = "[0e1438]";
    //ゴールド
    public const string LABEL_COLOR_GOLD = "[bcaf75]";
    //レッド
    public const string LABEL_COLOR_RED = "[ff0000]";
    
    //ボタン関連カラーコード
    //ピンク
    public const string BUTTON_COLOR_PINK = "#CE5296FF";
    //白
    public const string BUTTON_COLOR_WHITE = "#FFFFFF";
    //黒
    public const string BUTTON_COLOR_BLACK = "#000000FF";
    //灰
    public const string BUTTON_COLOR_GRAY = "#9B9B9BFF";
    // ランキングタブOn（今週）の色
    public const string RANK_TAB_COLOR_ON_WEEK = "#CE5296FF";
    // ランキングタブOn（今月）の色
    public const string RANK_TAB_COLOR_ON_MONTH = "#8D6DBFFF";
    // ランキングタブOffの色
    public const string RANK_TAB_COLOR_OFF = "#9B9B9BFF";
    // ランキングアイコン 1st（金）
    public const string RANK_ICON_COLOR_1ST = "#BCAF75FF";
    // ランキングアイコン 2nd（灰）
    public const string RANK_ICON_COLOR_2ND = "#9B9B9BFF";
    // ランキングアイコン 3rd（ビビットピンク）
    public const string RANK_ICON_COLOR_3RD = "#CE5296FF";
    // ポイント購入：ポイント購入（コイン購入）タブのピンク（アクティブ）
    public const string SHOP_HISTORY_TAB_COLOR_PINK = "#CE5296FF";
    // ポイント購入：ポイント購入（コイン購入）タブの白（非アクティブ）
    public const string SHOP_HISTORY_TAB_COLOR_WHITE = "#FFFFFF";
    // 投票ガチャ画面：投票数文字色ピンク
    public const string VOTE_BGCOLOR_PINK = "#AE5DA1FF";
    // HOME画面：ラベル フォントカラー
    public const string HOME_LABEL_COLOR = "#0E143AFF";
    // 主人公投票コメント 新着タブ色
    public const string COMMENT_TAB_COLOR_ON_NEW = "#CE5296FF";
    // 主人公投票コメント おすすめタブ色
    public const string COMMENT_TAB_COLOR_ON_RECOMMEND = "#CE5296FF";
    // 主人公投票コメント オフタブ色
    public const string COMMENT_TAB_COLOR_OFF = "#9B9B9BFF";

    // 投票遊び方
    public const string VOTE_HOWTO = "71aHVhcmReaHVscA";
    // チュートリアル1ページ
    public const string VOTE_TUTORIAL_INFO_1 = "40cn90ZV90cYRvdnlibF8w";
    // チュートリアル2ページ
    public const string VOTE_TUTORIAL_INFO_2 = "40cn90ZV90cYRvdnlibF8y";
    //ヘルプ情報ページ　ガチャチケット説明画面
    public const string GACHA_HELP_INFO = "gacha_info";
    //排出率ページ
    public const string GACHA_ITEM_INFO = "gacha_item_info";
    //プレイボタン
    public const string GACHA_PLAY_FILE_NAME = "common/gacha/common/gacha_event_btn_play.png";
	//プレイボタン（押せない状態)
    public const string GACHA_UNABLE_PLAY_FILE_NAME = "common/gacha/common/gacha_event_btn_unable.png";
    //プレイボタン（プレイ済み）
    public const string GACHA_COMPLETE_FILE_NAME = "common/gacha/common/gacha_event_btn_complete.png";
    //プレイボタン（全て抜いた）
    public const string GACHA_RELEASE_FILE_NAME = "common/gacha/common/gacha_event_btn_release.png";
    //10連ガチャプレイボタン
    public const string GACHA_MULTI_PLAY_NAME = "common/gacha/common/gacha_event_btn_multi_play.png";
    //10連ガチャプレイボタン（押せない状態)
    public const string GACHA_MULTI_PLAY_FIX_NAME = "common/gacha/common/gacha_event_btn_multi_play_fix.png";
    //チュートリアル1ページ
    public const string TUTORIAL_INFO_1 = "common/tutorial_01.png";
    //チュートリアル2ページ
    public const string TUTORIAL_INFO_2 = "common/tutorial_02.png";
    //ルーレット　針画像
    public const string NEEDLE_OBJECT_FILE_NAME = "object_needle.png";
    //ルーレット　表示画像
    public const string BRANCH_OBJECT_FILE_NAME = "object_display.png";
    //ルーレット　上部
    public const string FRONT_OBJECT_FILE_NAME = "bg_pop_top.png";
    //ルーレット　下部
    public const string UNDER_OBJECT_FILE_NAME = "bg_pop_bottom.png";
    //ルーレット　針（演出用）
    public const string ROD_NEEDLE_OBJECT_FILE_NAME = "rod_object_needle.png";
    //ルーレット　背景（演出用）
    public const string ROD_BACK_OBJECT_FILE_NAME = "rod_object_bg.png";
    //ルーレット　歯車・N（演出用）
    public const string ROD_N_OBJECT_FILE_NAME = "rod_object_n.png";
    //ルーレット　歯車・H（演出用）
    public const string ROD_H_OBJECT_FILE_NAME = "rod_object_h.png";
    //ルーレット　歯車・SH（演出用）
    public const string ROD_SH_OBJECT_FILE_NAME = "rod_object_sh.png";
    //ルーレット　白丸・N（演出用）
    public const string ROD_LABEL_N_OBJECT_FILE_NAME = "rod_object_label_n.png";
    //ルーレット　白丸・H（演出用）
    public const string ROD_LABEL_H_OBJECT_FILE_NAME = "rod_object_label_h.png";
    //ルーレット　白丸・SH（演出用）
    public const string ROD_LABEL_SH_OBJECT_FILE_NAME = "rod_object_label_sh.png";
    //ノベル物語　BG
    public const string NOVEL_BACKGROUND_IMG_FILE_NAME = "background_img.png";
    //会話物語　BG
    public const string CHAT_BACKGROUND_IMG_FILE_NAME = "chatfiction_background_{0}.png";
    //会話物語　ヘッダー
    public const string CHAT_HEADER_IMG_FILE_NAME = "chatfiction_header_{0}.png";
    //会話物語　アイコン
    public const string CHAT_ICON_IMG_FILE_NAME = "{0}_icon.png";
    //会話物語
    public const int CHAT_STORY_CHAPTER_TYPE = 1;
    //マンガ物語　画像
    public const string COMIC_PAGE_IMG_FILE_NAME = "{0}_page.png";
    //マンガ物語
    public const int COMIC_STORY_CHAPTER_TYPE = 2;
    //DLスクリプトパス
    public const string SCRIPT_DL_PATH = "{0}contents/{1}/gstory/{2}/scripts/{3}.bytes";
    //スクリプト保存パス
    public const string SCRIPT_SAVE_PATH = "{0}/Story/{1}/{2}/{3}.bytes";
    //一時スクリプト保存パス
    public const string SCRIPT_TEP_PATH = "{0}/Story/{1}/{2}/";
    //音声スクリプト保存パス
    public const string SCRIPT_AUDIO_PATH = "{0}{1}/";
    
    //年齢認証16歳パス
    public const int AGE_16 = 16;
    //年齢認証20歳パス
    public const int AGE_20 = 20;

    // 画像のサイズ
    public const int SCREEN_WIDTH = 1500;
    public const int SCREEN_HEIGHT = 1500;
    
    // プッシュ通知のチャンネルID
    public const string PUSH_NOTICE_CHANNEL_ID = "general_1";

    // 通常のBGM音量
    public const float BGM_VOLUME_DEFAULT = 0.3f;
    // 小さいBGM音量
    public const float BGM_VOLUME_SMALL = 0.1f;
    
    public static Color STORY_TEXT_COLOR = new Color(255f, 255f, 255f, 1f);
    public static Color SELECTOR_TEXT_COLOR = new Color(0.003921569f, 0.003921569f, 0.003921569f, 1f);
    public static Color HISTORY_TEXT_COLOR = new Color(0.003921569f, 0.003921569f, 0.003921569f, 1f);
    public static Color ERROR_TEXT_COLOR = new Color(0.003921569f, 0.003921569f, 0.003921569f, 1f);
    // ホワイト
    public static Color COLOR_WHITE = new Color(255f, 255f, 255f, 1f);
    // ネイビー
    public static Color COLOR_NAVY = new Color(0.055f, 0.078f, 0.224f, 1f);
    // ピンク
    public static Color COLOR_PINK = new Color(0.808f, 0.322f, 0.588f, 1f);
    // グレー
    public static Color COLOR_GRAY = new Color(0.608f, 0.608f, 0.608f, 1f);
    // ブルーグレー
    public static Color COLOR_BLUE_GRAY = new Color(0.667f, 0.678f, 0.737f, 1f);
    // ピンクレッド
    public static Color COLOR_PINK_RED = new Color(0.902f, 0.180f, 0.349f, 1f);
    // パープル
    public static Color COLOR_PURPLE = new Color(0.553f, 0.423f, 0.75f, 1f);

    public enum LOCALPUSH_TIME
    {
        TenMin          = 10,
        TwoDays         = 172800,
        SevenDays       = 604800,
        FourteenDays    = 1209600,
        TwentyDays      = 1728000,
        FiveDays        = 432000,
        TenDays         = 864000,
        FifteenDays     = 1296000,
    }

    public enum LOCALPUSH_TYPE
    {
        //☆期限まで残り5日の物語通知
        FiveDaysLeft        = 1
        //☆期限まで残り10日の物語通知
        ,TenDaysLeft        = 2
        //☆期限まで残り15日の物語通知
        ,FifteenDaysLeft    = 3
        //☆期限まで残り20日の物語通知
        ,TwentyDaysLeft     = 4
        //☆デイリー無料通知
        ,DailyFree          = 50
        //☆期間限定アイテム通知
        ,LimitedItem        = 80
        //休憩終了通知
        ,BreakEnd           = 1000
        //☆恋愛チョイス解放通知
        ,LoveChoice         = 100000
        //☆復帰
        ,ComeBack           = 1000000
        //☆復帰ユーザーリマインド
        ,RemindComeBack     = 10000000
        //☆初回登録記念特典リマインド配布
        ,RemindBeginnerBonus = 20000000
        //☆誕生日通知
        ,Birthday           = 100000001
        //☆誕生日前日通知
        ,BeforeBirthday     = 200000001
        //☆初回プロローグ限定物語アイテム配布プッシュ
        ,BeginnerTicket     = 300000000
        //☆初回限定物語アイテム（次回）
        ,BeginnerTicketNext = 400000000
        //☆インストール記念タイムセール
        ,InstallTimeSale    = 500000000
        
    }
    
}
