/*
 * Copies a story id (gsid) and a release date string (rd) from one dictionary. Missing keys, or a
 * null dictionary, leave 0 and null.
 */
using System.Collections.Generic;

public class StoryInfoDto
{
    private int gstoryId;
    public int GstoryId { get { return gstoryId; } }

    private string storyReleaseDate;
    public string StoryReleaseDate { get { return storyReleaseDate; } }

    public StoryInfoDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            gstoryId = data.ContainsKey("gsid") ? System.Convert.ToInt32(data["gsid"]) : gstoryId;
            storyReleaseDate = data.ContainsKey("rd") ? (string)data["rd"] : storyReleaseDate;
        }
    }
}
