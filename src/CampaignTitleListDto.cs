/*
 * Holds one campaign entry for a title, copied once from a parsed JSON object and exposed through
 * read-only properties. CampaignTitleListDao builds these from the campaign_list arrays and
 * filters them on the enable and release flags.
 */
using System.Collections.Generic;
public class CampaignTitleListDto {

    /// <summary>キャンペーンID</summary>
    private int campaignId;
    /// <summary>タイトルID</summary>
    private int titleId;
    /// <summary>キャンペーン名</summary>
    private string name;
    private int enableFlag;
    private int releaseFlag;
    private string startDate;
    private string endDate;
    private string getDate;

    public int CampaignId { get { return campaignId; } }
    public int TitleId { get { return titleId; } }
    /// <summary>キャンペーン名</summary>
    public string Name { get { return name; } }
    public int EnableFlag { get { return enableFlag; } }
    public int ReleaseFlag { get { return releaseFlag; } }
    public string StartDate { get { return startDate; } }
    public string EndDate { get { return endDate; } }
    /// <summary>獲得日時</summary>
    public string GetDate { get { return getDate; } }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">取得データ</param>
    public CampaignTitleListDto(IDictionary<string, object> data) {
        // A null dictionary leaves every field at its default, 0 or null. Otherwise each listed
        // key must be present. Convert.ToInt32 accepts the numeric or numeric-string value the
        // JSON holds, while the string casts need a string or null.
        if (data != null) {
            campaignId = System.Convert.ToInt32(data["campaign_id"]);
            titleId = System.Convert.ToInt32(data["title_id"]);
            name = (string)data["name"];
            enableFlag = System.Convert.ToInt32(data["enable_flag"]);
            releaseFlag = System.Convert.ToInt32(data["release_flag"]);
            startDate = (string)data["start_date"];
            endDate = (string)data["end_date"];
            getDate = (string)data["get_date"];
        }
    }
}
