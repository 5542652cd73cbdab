namespace SolteDor.Core
{
    /// <summary>
    /// V-CoDe 共通設定クラス
    /// </summary>
    public class VCConfig
    {
        public const string ENV_STRING = "";

        /// <summary>
        /// VCodeデバック共通ログヘッダー
        /// </summary>
        public const string SOLTEDOR_DEBUG_LOG_HEADER = "【SOLTEDOR】";

        public enum ERROR_CODE
        {

            /// <summary>
            /// なし
            /// </summary>
            None = 0,

            /// <summary>
            /// 例外発生
            /// </summary>
            Exception = 9999,

            /// <summary>
            /// タイムアウト
            /// </summary>
            Timeout = 9900,

            /// <summary>
            /// 引き継ぎ済み
            /// </summary>
            Transferred = 1003,

            /// <summary>
            /// 削除済み
            /// </summary>
            AccountDeleted = 1004,

            /// <summary>
            /// メンテナンス
            /// </summary>
            Maintenance = 7000,

            /// <summary>
            /// 部分メンテナンス
            /// </summary>
            MaintenanceParts = 7001,

            /// <summary>
            /// アプリ強制アップデート
            /// </summary>
            ForceUpdate = 8000,
        }

        public enum PLATFORM_ID
        {
            iOS     = 8,
            Android = 9,
#if UNITY_ANDROID
            Editor = Android,
#else   // UNITY_EDITOR || UNITY_IOS
            Editor = iOS,
#endif
        }

        // JSONデコード用の正規表現
        public const string JSON_REGEX = @"\{(.*)\}";

        // HTTP通信時必須の<Content-Type>
        public const string API_HTTP_CONTENT_TYPE = @"application/x-www-form-urlencoded";

        // ダウンロードプロトコル
        public const string PROTOCOL_FILE = "file://";

        public const string POST_KEY_UID                = "dlap_uid";
        public const string POST_KEY_INSTALL_TOKEN      = "install_token";
        public const string POST_KEY_PRIVATECODE        = "private_code";
        public const string POST_KEY_TRANSFER_ID        = "transfer_id";
        public const string POST_KEY_PASSWORD           = "password";
        public const string POST_KEY_TRANSFER_ACTION    = "transfer_action";
        public const string POST_KEY_DEVICE_UID         = "device_uid";
        public const string POST_KEY_VID                = "vid";
        public const string POST_KEY_OLD_VID            = "old_vid";
        public const string POST_KEY_APPLI_VERSION      = "appli_version";
        public const string POST_KEY_DEVICE_NAME        = "device_name";
        public const string POST_KEY_CARRIER            = "carrier";
        public const string POST_KEY_OS_VERSION         = "os_version";
        public const string POST_KEY_TIMEZONE           = "timezone";
        public const string POST_KEY_CONNECTION_TYPE    = "connection_type";
        public const string POST_KEY_LANGUAGE_CODE      = "language_code";
        public const string POST_KEY_COUNTRY_CODE       = "country_code";
        public const string POST_KEY_DEVICE_TIME        = "device_time";
        public const string POST_KEY_PLATFORM_ID        = "platform_id";
        public const string POST_KEY_RETRY_COUNT        = "retry_count";
        public const string POST_KEY_STATUS             = "status";
        public const string POST_KEY_DATA               = "data";
        public const string POST_KEY_RESULT             = "result";
        public const string POST_KEY_ERROR              = "error";
        public const string POST_KEY_ERROR_CODE         = "error_status";
        public const string POST_KEY_ERROR_MESSAGE      = "error_message";
        public const string POST_KEY_AES_KEY            = "secret_key";
        public const string POST_KEY_PUSH_TOKEN         = "push_token";
        public const string POST_KEY_AD_ID              = "ad_id";
        public const string POST_KEY_PLAIN              = "plain_flag";
        public const string POST_KEY_INTEGRATE          = "integrate_flag";

        public const string GET_KEY_UID                 = "uid";
        public const string GET_KEY_PLATFORM_ID         = "pfid";

        // サウンドマネージャ
        public const string F_PREF_KEY_SOUND_VOLUME = "SOUND_VOLUME_";
        public const string B_PREF_KEY_SOUND_MUTE = "SOUND_MUTE_";

        /// <summary>
        /// サウンドマネージャのデバッグログタグ
        /// </summary>
        public const string VCSOUND_DEBUG_LOG_TAG = "[VCSound]";

        // パーミッション
        public const string I_PREF_KEY_PERMISSION_CHECKED = "PERMISSION_CHECKED_";

        public const string BUILD_PLUGIN_ROOT_PATH = "Assets/V-CoDe/Core";

        // Xcode環境の情報
        public const string BUILD_XCODE_PROJECT_PATH = "/Unity-iPhone.xcodeproj/project.pbxproj";

        // Buildスクリプト 情報
        public const string BUILD_UNITY_IOS_ASSETS_PATH     = "Assets/Plugins/iOS/assets";      // Unity側空間情報定義
        public const string BUILD_XCODE_IOS_ASSETS_PATH     = "Libraries/Torsavan/V-CoDe/Plugins/iOS"; // Xcode側空間情報定義
        public const string BUILD_ANDROID_ASSETS_PATH       = "Assets/Plugins/Android/assets";  // Android側空間情報定義
    }
}
