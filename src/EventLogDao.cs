/*
 * Sends event logs to the event log API, each with an action, screen, popup, button and a
 * free-form params string. DoEventLogAPI handles generic events. SendExchangeEvent builds its
 * params from route strings that callers stored earlier in SessionData through the Set methods, so
 * those routes need to be set before the exchange is logged. The ACTION, SCREEN and ROUTE
 * constants are the values written into those fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScriptEngine;

// イベントログAPIをたたくDao
public class EventLogDao : MonoBehaviour
{
    // ログ アクション
    public static readonly string ACTION_BUTTON_TAP = "button_tap";
    public static readonly string ACTION_BANNER_TAP = "banner_tap";
    public static readonly string ACTION_SCREEN_VIEW = "screen_view";
    public static readonly string ACTION_POPUP_VIEW = "popup_view";
    public static readonly string ACTION_STORY_PLAY = "story_play";
    public static readonly string ACTION_SEARCH = "search";
    public static readonly string ACTION_EXCHANGE = "exchange";
    public static readonly string ACTION_TUTORIAL = "tutorial";

    // ログ スクリーン
    public static readonly string SCREEN = "screen";

    // ログを出力する場所を特定するための定数
    public static readonly string ROUTE_BANNER = "バナー";
    public static readonly string ROUTE_WEBVIEW = "WebView";
    public static readonly string ROUTE_STORY_END = "ストーリー読み終わり";
    public static readonly string ROUTE_STORY_DETAIL_POPUP = "ストーリー詳細ポップアップ";
    public static readonly string ROUTE_STORY_DETAIL_NEXT = "ストーリー詳細ポップアップ次矢印";
    public static readonly string ROUTE_STORY_DETAIL_PREVIOUS = "ストーリー詳細ポップアップ前矢印";
    public static readonly string ROUTE_CAMPAIGN_PANEL = "プレゼントボックス";
    public static readonly string ROUTE_COUPON_STORY_CONTAINER = "クーポン対象ストーリー一覧";
    public static readonly string ROUTE_CHALLENGE_POPUP = "チャレンジポップアップ";
    public static readonly string ROUTE_BOOKSHELF_PURCHASE_TAB = "本棚購入済みタブ";
    public static readonly string ROUTE_BOOKSHELF_FAVORITE_TAB = "本棚あとで読むタブ";
    public static readonly string ROUTE_BOOKSHELF_READING_TAB = "本棚最近読んだストーリータブ";
    public static readonly string ROUTE_BOOKSHELF_BOOKMARK_TITLE_TAB = "本棚お気に入りタイトル一覧タブ";
    public static readonly string ROUTE_BOOKSHELF_NEW_STORY_TAB = "本棚お気に入り新作ストーリータブ";
    public static readonly string ROUTE_DAILY_FREE_POPUP = "不思議な扉ポップアップ";
    public static readonly string ROUTE_TITLE_MAIN_CONTAINER = "タイトルページ本編タブ";
    public static readonly string ROUTE_TITLE_SUB_CONTAINER = "タイトルページ番外編タブ";
    public static readonly string ROUTE_MY_ROOM_SCENE_CONTROLLER = "マイルームページ";
    public static readonly string ROUTE_ALBUM_LIST_SCENE_CONTROLLER = "アルバム一覧";
    public static readonly string ROUTE_GSTORY_POPUP_CONTAINER = "読了時ストーリー訴求";
    public static readonly string ROUTE_NEXT_STORY_PURCHASE_POPUP_CONTAINER = "読了時次のストーリー訴求";
    public static readonly string ROUTE_STORY_TIME_SALE_POPUP = "タイムセールポップアップ";
    public static readonly string ROUTE_BUNDLE_DETAIL_POPUP = "バンドル詳細ポップアップ";
    /// <summary>
    /// Ends in a colon, unlike the other labels.
    /// </summary>
    public static readonly string ROUTE_SEE_MORE_POPUP = "もっと見るポップアップ:";
    public static readonly string ROUTE_STORY_REVIEW_USER_PAGE_POPUP = "ストーリーレビューユーザーページポップアップ";
    public static readonly string ROUTE_STORY_LIST_CONTAINER_FREE_TAB = "無料タブストーリー訴求";
    public static readonly string ROUTE_STORY_LIST_CONTAINER_NEW_TAB = "新着タブストーリー訴求";
    public static readonly string ROUTE_STORY_LIST_CONTAINER_FEATURE_TAB = "おすすめタブストーリー訴求";
    public static readonly string ROUTE_STORY_2_BASE_CONTAINER = "2カラムストーリー訴求";
    public static readonly string ROUTE_FREE_STORY_CONTAINER = "全話無料";
    public static readonly string ROUTE_HIGHLY_RECOMMEND_CONTAINER = "ホーム新着タブ本日のおススメ";
    public static readonly string ROUTE_UNLIMITED_TICKET_POPUP = "よみほストーリー一覧ポップアップ";
    public static readonly string ROUTE_TIME_LIMIT_RELEASE_CONFIRM = "LC時限解放確認ポップアップ";
    public static readonly string ROUTE_SEARCH_COMMENT_CONTROLLER = "おすすめコメントから探す";
    public static readonly string ROUTE_SEARCH_TOP_RESULT_LIST_CONTAINER = "キーワードから探すストーリーおすすめ";
    public static readonly string ROUTE_SEARCH_TOP_RESULT_GSTORY = "キーワードから探すストーリー結果";
    public static readonly string ROUTE_SEARCH_TOP_RESULT_CHARA = "キーワードから探すキャラ結果";
    public static readonly string ROUTE_RANKING_WEEK_STORY_TAB = "ランキング週間ストーリータブ";
    public static readonly string ROUTE_RANKING_WEEK_CHARA_TAB = "ランキング週間キャラタブ";
    public static readonly string ROUTE_RANKING_MONTH_STORY_TAB = "ランキング月間ストーリータブ";
    public static readonly string ROUTE_RANKING_MONTH_CHARA_TAB = "ランキング月間キャラタブ";
    public static readonly string ROUTE_HOME_RECOMMEND_CONTAINER = "あなたへのオススメ";
    public static readonly string ROUTE_HOME_RECOMMEND_POPUP = "あなたへのオススメポップアップ";
    public static readonly string ROUTE_ANNOUNCE_CONTAINER = "ホームスクロールバナー";
    public static readonly string ROUTE_SMALL_ANNOUNCE_CONTAINER = "ホームレイアウト小さいバナー";
    public static readonly string ROUTE_MINI_SCROLL_BANNER_CONTAINER = "ホームレイアウトミニスクロールバナー";
    public static readonly string ROUTE_IMAGE_APPEAL_CONTAINER = "ホームレイアウト画像訴求";
    public static readonly string ROUTE_TITLE_ANNOUNCE_CONTAINER = "タイトルページスクロールバナー";
    public static readonly string ROUTE_MY_ROOM_ANNOUNCE_CONTAINER = "マイルームスクロールバナー";
    public static readonly string ROUTE_VOTE_ANNOUNCE_CONTAINER = "イベントページスクロールバナー";

    // 交換の種類
    public enum EXCHANGE_TYPE : int
    {
        point = 1,
        ticket = 2,
        coupon = 3
    }

    // イベントログAPIをたたく
    public static IEnumerator DoEventLogAPI(string action, string screen, string popup = "", string button = "", string value = "")
    {
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("action", action);
        sendDic.Add("screen", screen);
        sendDic.Add("popup", popup);
        sendDic.Add("button", button);
        sendDic.Add("params", value);
        yield return CommonWebRequest.AsynchronousAPI("/api/event_log_api.php", sendDic, null, null);
    }

    // 交換ログを送る
    public static IEnumerator SendExchangeEvent(int mExchangeGetItemId, int point, string itemName, EXCHANGE_TYPE exchange_type)
    {
        // Starts from the exchange route. The popup's own route is appended after an ampersand
        // only when the exchange route is the story detail popup.
        string route = SessionData.Get<string>(SessionDataKey.EVENT_LOG_EXCHANGE_ROUTE);
        if (route == ROUTE_STORY_DETAIL_POPUP && SessionData.Get<string>(SessionDataKey.EVENT_LOG_STORY_DETAL_ROUTE) != null)
        {
            var storyDetailRoute = SessionData.Get<string>(SessionDataKey.EVENT_LOG_STORY_DETAL_ROUTE);
            route = route + "&" + storyDetailRoute;
            // The banner route and image URL are appended only when both are set and the popup was
            // reached from a banner. For example, story detail route banner, banner route R and
            // image U give popup&banner&R&U.
            if (storyDetailRoute == ROUTE_BANNER && SessionData.Get<string>(SessionDataKey.EVENT_LOG_BANNER_ROUTE) != null && SessionData.Get<string>(SessionDataKey.EVENT_LOG_BANNER_IMAGE_URL) != null)
            {
                var bannerRoute = "&" + SessionData.Get<string>(SessionDataKey.EVENT_LOG_BANNER_ROUTE);
                var bannerImageUrl = "&" + SessionData.Get<string>(SessionDataKey.EVENT_LOG_BANNER_IMAGE_URL);
                route = route + bannerRoute;
                route = route + bannerImageUrl;
            }
        }
        // Fields are joined as key=value between pipe characters, with a leading and a trailing
        // pipe, for example
        // |item=10|route=...|point=300|name=...|exchange_type=coupon|user_type=...|. Values are
        // inserted as they are, without escaping.
        var eventData = "|item=" + mExchangeGetItemId +
                        "|route=" + route +
                        "|point=" + point +
                        "|name=" + itemName +
                        "|exchange_type=" + exchange_type +
                        "|user_type=" + UserDao.playerType + "|";

        var sendDic = new Dictionary<string, object>();
        sendDic.Add("action", ACTION_EXCHANGE);
        // The screen comes from the scene name kept in SessionData, so the exchange is logged
        // against the current scene.
        sendDic.Add("screen", SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString());
        sendDic.Add("popup", "ExhangePopup");
        sendDic.Add("button", "");
        sendDic.Add("params", eventData);
        yield return CommonWebRequest.AsynchronousAPI("/api/event_log_api.php", sendDic, null, null);
    }

    /// <summary>
    /// 交換イベントを送るためのルート情報をセットする
    /// </summary>
    /// <param name="route">ROUTE_XXXX</param>
    public static void SetExchageRoute(string route)
    {
        // The stored value stays in SessionData until it is overwritten, and SendExchangeEvent
        // reads whatever was set last.
        SessionData.Set(SessionDataKey.EVENT_LOG_EXCHANGE_ROUTE, route);
    }

    /// <summary>
    /// 決められた位置以外から飛べるポップアップから引き継いでいくログ情報
    /// </summary>
    /// <param name="route">ROUTE_XXXX</param>
    public static void SetStoryDetailRoute(string route)
    {
        // SendExchangeEvent reads this only when the exchange route is the story detail popup.
        SessionData.Set(SessionDataKey.EVENT_LOG_STORY_DETAL_ROUTE, route);
    }

    /// <summary>
    /// 画像付きのバナーが押された時に画像、バナーから遷移したページ情報を残しておきます
    /// </summary>
    /// <param name="route">ROUTE_XXXX</param>
    public static void SetBannerRoute(string route)
    {
        // Used only together with the banner image URL, and only when the story detail route is
        // the banner label.
        SessionData.Set(SessionDataKey.EVENT_LOG_BANNER_ROUTE, route);
    }

    /// <summary>
    /// 画像付きのバナーが押された時に画像 URL をログに残すためのもの
    /// </summary>
    /// <param name="imageUrl">URL 情報</param>
    public static void SetBannerImageUrl(string imageUrl)
    {
        SessionData.Set(SessionDataKey.EVENT_LOG_BANNER_IMAGE_URL, imageUrl);
    }
}
