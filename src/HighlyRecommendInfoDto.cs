/*
 * Copies one highlighted story's id, release date, character image file name and comment from a
 * dictionary into read-only properties. CharaImageUrl prefixes the file name with
 * MasterDao.SRC_DOMAIN.
 */
using System.Collections.Generic;

public class HighlyRecommendInfoDto {
    private int gstoryId;
    public int GstoryId { get { return gstoryId; } }

    private string storyReleaseDate;
    public string StoryReleaseDate { get { return storyReleaseDate; } }

    private string charaImageFileName;
    public string CharaImageFileName { get { return charaImageFileName; } }
    public string CharaImageUrl { get { return MasterDao.SRC_DOMAIN + charaImageFileName; } }

    private string charaComment;
    public string Comment { get { return charaComment; } }

    public HighlyRecommendInfoDto(IDictionary<string, object> data){
        if (data != null) {
            // Each key is optional. A missing key keeps the field's default (0 or null), and a
            // null dictionary leaves every field at its default. A present key whose value is not
            // a string makes the cast throw InvalidCastException.
            gstoryId = data.ContainsKey("gsid") ? System.Convert.ToInt32(data["gsid"]) : gstoryId;
            storyReleaseDate = data.ContainsKey("rd") ? (string)data["rd"] : storyReleaseDate;
            charaImageFileName = data.ContainsKey("chara_image_file_name") ? (string)data["chara_image_file_name"] : charaImageFileName;
            charaComment = data.ContainsKey("chara_comment") ? (string)data["chara_comment"] : charaComment;
        }
    }
}
