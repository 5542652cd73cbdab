/*
 * One tag-to-title relation, read from the keys tag and tid with Convert.ToInt32. A missing key
 * throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RTitleTagDto
{
	private int tagId;
	private int titleId;

	public int TagId { get { return this.tagId; } }
	public int TitleId { get { return this.titleId; } }
	public RTitleTagDto(IDictionary<string, object> data)
	{
		this.tagId = Convert.ToInt32(data["tag"]);
		this.titleId = Convert.ToInt32(data["tid"]);
	}
}
