/// <summary>
/// Pairs a gstory id with its caption text, both set once in the constructor.
/// </summary>
public class GstoryCaptionListDto
{
	private int gstoryId;

	private string caption;

	public int GstoryId => gstoryId;

	public string Caption => caption;

	public GstoryCaptionListDto(int key, string value)
	{
		gstoryId = key;
		caption = value;
	}
}
