/*
 * Reads vote event data with an optional fever section. Image paths are built on each read through
 * MasterDao.SetPathUrl, passing the vote id.
 */
using System;
using System.Collections.Generic;

public class MVoteEventDto
{
	private int activeStatusId;

	private int mVoteId;

	private string voteName;

	private int feverOdds;

	private string feverImgUrl;

	private string imgUrl;

	private int homeButtonFlag;

	public int ActiveStatusId => activeStatusId;

	public int MVoteId => mVoteId;

	public string VoteName => voteName;

	public int FeverOdds => feverOdds;

	public string FeverImgUrl => MasterDao.SetPathUrl(feverImgUrl, MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, 0, 0, mVoteId);

	public string ImgUrl => MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, 0, 0, mVoteId);

	public int HomeButtonFlag => homeButtonFlag;

	public MVoteEventDto(IDictionary<string, object> data)
	{
		if (data != null)
		{
			activeStatusId = Convert.ToInt32(data["active_status"]);
			mVoteId = Convert.ToInt32(data["m_vote_id"]);
			voteName = (string)data["vote_name"];
			imgUrl = (string)data["image_file_name"];
			// A present key is converted even when its value is null, which gives zero; only a
			// missing key keeps the default.
			homeButtonFlag = (data.ContainsKey("home_button_flag") ? Convert.ToInt32(data["home_button_flag"]) : homeButtonFlag);
			// A missing "fever_info" key, a null value or a non-Dictionary value all leave
			// feverOdds at zero and feverImgUrl null.
			Dictionary<string, object> dictionary = (data.ContainsKey("fever_info") ? data["fever_info"] : null) as Dictionary<string, object>;
			if (dictionary != null)
			{
				feverOdds = Convert.ToInt32(dictionary["fever_odds"]);
				feverImgUrl = (string)dictionary["fever_image_file_name"];
			}
		}
		else
		{
			// A null dictionary gives a placeholder event with zero ids and empty image names,
			// named with Message.VoteHomeSceneName.
			activeStatusId = 0;
			mVoteId = 0;
			feverOdds = 0;
			voteName = Message.VoteHomeSceneName;
			feverImgUrl = "";
			imgUrl = "";
			homeButtonFlag = 0;
		}
	}
}
