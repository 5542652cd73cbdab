/*
 * Holds one profile image row: an id and a file name that is resolved into a path when read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プロフィール画像DTO
/// </summary>
public class MProfileImageDto
{
	#region ------フィールド変数------

	// 変数領域
	private int profileImageId;
	private string img;

	// --getter/setter-- //
	public int ProfileImageId
	{
		get { return this.profileImageId; }
	}

	public string Img
	{
		// SetPathUrl runs on every read, with the none key and sub-key and all numeric arguments
		// set to 0.
		get { return MasterDao.SetPathUrl(this.img, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); }
	}
	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MProfileImageDto(IDictionary<string, object> data)
	{
		this.profileImageId = System.Convert.ToInt32(data["m_profile_image_id"]);
		this.img = (string)data["image_file_name"];
	}
}
#endregion
