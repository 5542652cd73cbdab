/*
 * Keeps the play mode and the BGM switch as strings in PlayerPrefs. Load builds a fresh object
 * from the saved strings, and Save writes them back.
 */
using UnityEngine;

namespace ScriptEngine
{
    /// <summary>
    /// 再生の設定。PlayerPrefsに保存する。
    /// </summary>
    public class PlaySetting
    {
        /// <summary>
        /// 再生モード。数値はサーバのplay_modeと同じ(normal=0, novel=1)。
        /// </summary>
        public enum E_PlayMode
        {
            normal = 0,
            novel = 1,
        }

        private const string KEY_PLAY_MODE = "ScriptEngine.PlaySetting.PlayMode";
        private const string KEY_BGM = "ScriptEngine.PlaySetting.Bgm";

        public E_PlayMode PlayMode { get; set; }

        public bool BgmOnOFf { get; set; }

        /// <summary>
        /// 保存した設定を読む。無ければ normal、BGMあり。
        /// </summary>
        public static PlaySetting Load()
        {
            PlaySetting setting = new PlaySetting();
            // Only the string "1" gives novel; a missing key or any other value gives normal.
            setting.PlayMode = PlayerPrefs.GetString(KEY_PLAY_MODE, "") == "1" ? E_PlayMode.novel : E_PlayMode.normal;
            // A missing key defaults to "1", so BGM stays on until "0" is saved.
            setting.BgmOnOFf = PlayerPrefs.GetString(KEY_BGM, "1") == "1";
            return setting;
        }

        public void Save()
        {
            // The enum's number is written, e.g. novel as "1", which Load reads back.
            PlayerPrefs.SetString(KEY_PLAY_MODE, ((int)PlayMode).ToString());
            PlayerPrefs.SetString(KEY_BGM, BgmOnOFf ? "1" : "0");
        }
    }
}
