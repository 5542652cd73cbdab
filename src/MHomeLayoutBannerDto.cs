/*
 * Holds one home-layout banner row. The keys hlid, tid and gsid are required, while end_date,
 * reward_flag and scenario_choice_data are optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MHomeLayoutBannerDto
{

    private int homeLayoutId;
    private int titleId;
    private int gstoryId;
    private int rewardFlag;
    private string endDate;
    private ScenarioChoiceStoryDto scenarioChoiceDto;

    public int HomeLayoutId
    {
        get { return homeLayoutId; }
    }

    public int TitleId
    {
        get { return titleId; }
    }

    public int GstoryId
    {
        get { return gstoryId; }
    }

    public int RewardFlag
    {
        get { return rewardFlag; }
    }

    public string EndDate
    {
        get { return endDate; }
    }

    public ScenarioChoiceStoryDto ScenarioChoiceDto
    {
        get { return scenarioChoiceDto; }
    }

    public MHomeLayoutBannerDto(IDictionary<string, object> data)
    {
        homeLayoutId = Convert.ToInt32(data["hlid"]);
        titleId = Convert.ToInt32(data["tid"]);
        gstoryId = Convert.ToInt32(data["gsid"]);

        // Without these keys, endDate stays null, rewardFlag stays 0 and scenarioChoiceDto stays
        // null, so callers must allow for all three.
        if (data.ContainsKey("end_date"))
        {
            endDate = (string)data["end_date"];
        }

        if (data.ContainsKey("reward_flag"))
        {
            rewardFlag = Convert.ToInt32(data["reward_flag"]);
        }

        if (data.ContainsKey("scenario_choice_data"))
        {

            // A value that is not an IDictionary<string, object> becomes null through as and is
            // still passed to ScenarioChoiceStoryDto.
            IDictionary<string, object> scenarioChoiceData = data["scenario_choice_data"] as IDictionary<string, object>;

            scenarioChoiceDto = new ScenarioChoiceStoryDto(scenarioChoiceData);
        }
    }
}
