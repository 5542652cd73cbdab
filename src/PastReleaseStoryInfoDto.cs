/*
 * Holds one release month and the stories released in it, read from a dictionary with
 * release_month and a nested story_list. ReleaseMonthName maps the month number to its English
 * name.
 */
using System.Collections;
using System.Collections.Generic;

public class PastReleaseStoryInfoDto
{
    private int releaseMonth;
    public int ReleaseMonth { get { return releaseMonth; } }

    /// <summary>
    /// Starts as an empty list, so GstoryList is never null even when story_list is missing or
    /// null.
    /// </summary>
    private List<StoryInfoDto> gstoryList=new List<StoryInfoDto>();
    public List<StoryInfoDto> GstoryList { get { return gstoryList; } }

    /// <summary>
    /// リリース月の名称
    /// </summary>
    public string ReleaseMonthName { get
                                    {
                                        // Months outside 1 to 12 give an empty string. That
                                        // includes the default 0 when release_month is missing.
                                        // For example, 3 gives "March" and 13 gives "".
                                        switch (releaseMonth)
                                        {
                                            case 1: return "January";
                                            case 2: return "February";
                                            case 3: return "March";
                                            case 4: return "April";
                                            case 5: return "May";
                                            case 6: return "June";
                                            case 7: return "July";
                                            case 8: return "August";
                                            case 9: return "September";
                                            case 10: return "October";
                                            case 11: return "November";
                                            case 12: return "December";
                                            default: return "";
                                        }
                                     }
                                    }

    public PastReleaseStoryInfoDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            releaseMonth = data.ContainsKey("release_month") ? System.Convert.ToInt32(data["release_month"]) : releaseMonth;

            if (data.ContainsKey("story_list") && data["story_list"] != null)
            {
                IList dataList = data["story_list"] as IList;
                // A non-list value makes 'as IList' yield null and Count throw. Each element must
                // be a dictionary, or the foreach cast throws InvalidCastException.
                gstoryList = new List<StoryInfoDto>(dataList.Count);
                foreach (IDictionary<string, object> detail in dataList)
                {
                    gstoryList.Add(new StoryInfoDto(detail));
                }
            }
        }
    }
}
