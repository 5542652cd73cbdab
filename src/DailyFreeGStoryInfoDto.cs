/*
 * Holds the story shown by the mysterious door, parsed from the gstory_info object, including the
 * play mode the story is read with.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

// 不思議な扉のストーリーの情報を保存する
public class DailyFreeGStoryInfoDto
{
    // ストーリーのgstoryId
    private int gstoryId;
    public int GstoryId
    {
        get { return gstoryId; }
    }

    // ストーリーのタイトルのID
    private int titleId;
    public int TitleId
    {
        get { return titleId; }
    }

    // ストーリーのタイトル
    private string titleName;
    public string TitleName
    {
        get { return titleName; }
    }

    // ストーリーの名前
    private string gstoryName;
    public string GstoryName
    {
        get { return gstoryName; }
    }

    // ストーリーの簡単な説明
    private string caption;
    public string Caption
    {
        get { return caption; }
    }

    // ストーリーの再生モード
    private PlaySetting.E_PlayMode playMode;
    public PlaySetting.E_PlayMode PlayMode
    {
        get { return playMode; }
    }

    /// <summary>
    /// 不思議な扉のストーリーの情報を保存する
    /// </summary>
    /// <param name="data"></param>
    public DailyFreeGStoryInfoDto(IDictionary<string, object> data)
    {
        // A null dictionary leaves every field at its default, and playMode stays at the enum's
        // zero value rather than being set to normal.
        if (data != null)
        {
            // These five keys are required, and a missing one throws. When this runs inside
            // DailyFreeDao.Using, its catch block handles the exception.
            this.gstoryId = System.Convert.ToInt32(data["gstory_id"]);
            this.titleId = System.Convert.ToInt32(data["title_id"]);
            this.titleName = (string)data["title_name"];
            this.gstoryName = (string)data["gstory_name"];
            this.caption = (string)data["caption"];
            this.playMode = PlaySetting.E_PlayMode.normal;

            // The key is the lowercased name of SessionDataKey.PLAY_MODE, so renaming that enum
            // member changes which JSON key is read. When the key is absent, the mode stays
            // normal.
            var playModeKey = SessionDataKey.PLAY_MODE.ToString().ToLower();
            if (data.ContainsKey(playModeKey))
            {
                int enumValue = System.Convert.ToInt32(data[playModeKey]);
                // Enum.ToObject accepts any integer, so a number with no matching member is stored
                // as it is rather than rejected.
                this.playMode = (PlaySetting.E_PlayMode)System.Enum.ToObject(typeof(PlaySetting.E_PlayMode), enumValue);
            }
        }
    }
}
