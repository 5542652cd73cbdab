/*
 * Reads a character's score for one gstory. A null dictionary leaves all three numbers at zero;
 * otherwise each key is required.
 */
using System;
using System.Collections.Generic;

public class ScoreNoticeListDto
{
	private int charaId;

	private int gstoryId;

	private int score;

	public int CharaId => charaId;

	public int GstoryId => gstoryId;

	public int Score => score;

	public ScoreNoticeListDto(IDictionary<string, object> data)
	{
		if (data != null)
		{
			charaId = Convert.ToInt32(data["m_chara_id"]);
			gstoryId = Convert.ToInt32(data["m_gstory_id"]);
			score = Convert.ToInt32(data["score"]);
		}
	}
}
