/// <summary>
/// Pairs a character id with a story id, read from the chid and gsid keys of one ranking row; both
/// keys are required.
/// </summary>
public class RankingCharaStoryDto
{
	private int charaId;
	private int storyId;

	public int CharaId
	{
		get { return charaId; }
	}

	public int StoryId
	{
		get { return storyId; }
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingCharaStoryDto(System.Collections.Generic.IDictionary<string, object> data)
	{
		this.charaId		= System.Convert.ToInt32(data["chid"]);
		this.storyId		= System.Convert.ToInt32(data["gsid"]);
	}
}
