/// <summary>
/// Holds a story id and its caption, read from the gsid and cptn keys of one ranking row; both keys
/// are required.
/// </summary>
public class RankingStoryCaptionDto
{
	private int storyId;
	private string caption;
	public int StoryId
	{
		get { return storyId; }
	}
	public string Caption
	{
		get { return caption; }
	}
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingStoryCaptionDto(System.Collections.Generic.IDictionary<string, object> data)
	{
		this.storyId		= System.Convert.ToInt32(data["gsid"]);
		this.caption		= (string)data["cptn"];
	}
}
