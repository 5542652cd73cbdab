/*
 * One tag-to-world-story relation, read from the keys tag and gsid. A missing key throws during
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RGstoryTagDto
{
	private int tagId;
	private int gstoryId;

	public int TagId { get { return this.tagId; } }
	public int GstoryId { get { return this.gstoryId; } }
	public RGstoryTagDto(IDictionary<string, object> data)
	{
		this.tagId = Convert.ToInt32(data["tag"]);
		this.gstoryId = Convert.ToInt32(data["gsid"]);
	}
}
