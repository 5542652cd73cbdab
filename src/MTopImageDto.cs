/*
 * Holds one top-page image record built from a parsed dictionary and turns its stored file name
 * into a usable path when it is read.
 */
using System.Collections;
using System.Collections.Generic;
using System;


public class MTopImageDto
{
	private int topImageId;
	/** 画像タイプ 1:TOPページ画像 */
	private int imageType;
	/** 画像ファイル名 */
	private string img;

	public int TopImageId { get { return this.topImageId; } }
	public int ImageType { get { return this.imageType; } }
	/// <summary>
	/// Returns an empty string when the stored name is empty or the literal "UNKNOWN"; otherwise
	/// the name goes through MasterDao.SetPathUrl with the top-image keys.
	/// </summary>
	public string Img { get { return (0 < this.img.Length && this.img != "UNKNOWN") ? MasterDao.SetPathUrl(this.img, MasterDao.KEY.m_top_image, MasterDao.SUB_KEY.image_file_name) : ""; } }
	public MTopImageDto(IDictionary<string, object> data)
	{
		topImageId = Convert.ToInt32(data["topid"]);
		imageType = Convert.ToInt32(data["imgtype"]);
		img = (string)data["img"];
	}
}
