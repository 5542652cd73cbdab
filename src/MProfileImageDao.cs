/*
 * Builds an id-to-image-URL map from profile image master rows through MProfileImageDto. It serves
 * lookups that return an empty string for unknown ids.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プロフィール画像DAO
/// </summary>
public class MProfileImageDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IDictionary<int, string> mDtoDic = new Dictionary<int, string>();

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MProfileImageDao(IList dataList)
	{
		foreach (IDictionary<string, object> data in dataList)
		{
			// The row is cast with as to the concrete Dictionary type before it is passed to the
			// DTO constructor.
			MProfileImageDto masterDto = new MProfileImageDto(data as Dictionary<string, object>);
			// Stores the resolved URL, not the raw file name. When an id repeats, the last row
			// overwrites earlier ones.
			this.mDtoDic[masterDto.ProfileImageId] = masterDto.Img;
		}
	}

	public IDictionary<int, string> GetDtoDic()
	{
		if(mDtoDic != null)
		{
			return mDtoDic;
		}

		return null;
	}

	public string GetProfileImage(int id)
	{
		// Returns "" for an id with no entry, never null.
		if(this.mDtoDic != null && this.mDtoDic.ContainsKey(id))
		{
			return this.mDtoDic[id];
		}

		return "";
	}
	#endregion
}
