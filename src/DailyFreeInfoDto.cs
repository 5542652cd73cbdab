/*
 * Holds the character side of the mysterious door, parsed from daily_free_info: the image, the
 * texts, the next release time and the current time as strings, and the related IDs. The image
 * getter turns the stored file name into a URL on each read.
 */
using System.Collections;
using System.Collections.Generic;
// 不思議な扉のキャラクターの情報を保存する
public class DailyFreeInfoDto
{
    // キャラクターの画像
    private string charaImg;
    public string CharaImg
    {
        // Built by MasterDao.SetPathUrl with the daily free character table key and the image file
        // name sub key, so it follows whatever name is stored.
        get { return MasterDao.SetPathUrl(charaImg, MasterDao.KEY.m_daily_free_chara, MasterDao.SUB_KEY.image_file_name, 0, 0, 0); }
    }

    // キャラクター詳細
    private string charaDetail;
    public string CharaDetail
    {
        get { return charaDetail; }
    }

    // キャラクターコメント
    private string charaComment;
    public string CharaComment
    {
        get { return charaComment; }
    }

    // 更新日
    private string nextReleaseTime;
    /// <summary>
    /// Both times are kept as the strings the server sent. Nothing here parses them, so any
    /// comparison is left to the callers.
    /// </summary>
    public string NextReleaseTime
    {
        get { return nextReleaseTime; }
    }

    // 現在時間
    private string nowTime;
    public string NowTime
    {
        get { return nowTime; }
    }

    // ストーリーのgstoryId
    private int mainPartGstoryId;
    public int MainPartGstoryId
    {
        get { return mainPartGstoryId; }
    }

    // 不思議な扉のテーブルキー
    private int dailyFreeCharaId;
    public int DailyFreeCharaId
    {
        get { return dailyFreeCharaId; }
    }

    // キャラクターのテーブルキー
    private int charaId;
    public int CharaId
    {
        get { return charaId; }
    }

    /// <summary>
    /// 不思議な扉のキャラクターの情報を保存する
    /// </summary>
    /// <param name="data"></param>
    public DailyFreeInfoDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            // When data is given, every key is required. A missing key throws
            // KeyNotFoundException, and a non-string value fails the cast. A null dictionary
            // leaves the strings null and the IDs at 0.
            charaImg = (string)data["chara_image"];
            charaDetail = (string)data["chara_detail"];
            charaComment = (string)data["chara_comment"];
            nextReleaseTime = (string)data["next_release_time"];
            nowTime = (string)data["now_time"];
            mainPartGstoryId = System.Convert.ToInt32(data["main_part_gstory_id"]);
            dailyFreeCharaId = System.Convert.ToInt32(data["m_daily_free_chara_id"]);
            charaId = System.Convert.ToInt32(data["m_chara_id"]);
        }
    }
}
