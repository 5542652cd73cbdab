using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  お知らせ会バナー情報
/// </summary>
public class MTitleAnnounceBannerDto
{
    #region ------定数------

	/// <summary>
	/// アクションタイプ
	/// </summary>
    public enum ACTION_TYPE :int
    {
		/// <summary>
		/// 無し
		/// </summary>
        NONE = 0,       

		/// <summary>
		/// シーン指定
		/// </summary>
		SCENE = 1,       
        
		/// <summary>
		/// ストーリー再生
		/// </summary>
        STORY_PLAY = 2,       
        
		/// <summary>
		/// タイトルページ
		/// </summary>
		TITLE_PAGE = 3,
        
		/// <summary>
		/// ギフト・限定ストーリーモーダル起動
		/// </summary>
		GSTORY_POPUP = 4,
        
		/// <summary>
		/// ブラウザ
		/// </summary>
		WEB_BROWSER = 5,
        
		/// <summary>
		/// WebViewブラウザ
		/// </summary>
		WEB_VIEW = 6,

       /// <summary>
		/// キャンペーンページに飛ばす
		/// </summary>
		CAMPAIGN_PAGE = 7,
     }
	#endregion

	#region ------フィールド変数------

	// 変数領域
	private string imgUrl; 					//画像URL
	private ACTION_TYPE actionType; 		//アクションタイプ
	private string actionData;				//アクションタイプに渡す値
	private int tutorialId;					//チュートリアルフラグ
	private int titleId;					//作品ID

	// --getter/setter-- //
	public string ImgUrl
	{
		// The title id goes into the path, so the same file name under two titles gives two
		// addresses. The address is rebuilt on each read.
		get { return  MasterDao.SetPathUrl(this.imgUrl, MasterDao.KEY.m_title_announce_banner, MasterDao.SUB_KEY.image_file_name, this.titleId, 0, 0); }  		
	}

	public ACTION_TYPE ActionType
	{
		get { return this.actionType; }
	}

	public string ActionData
	{
		get { return this.actionData; }
	}

	public int TutorialId
	{
		get { return this.tutorialId; }
	}

	public int TitleId
	{
		get { return this.titleId; }
	}
	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MTitleAnnounceBannerDto(IDictionary<string, object> data)
	{
		this.imgUrl       =  (string)data["img"]; 
		// Enum.ToObject accepts any integral value, so a type outside 0–7 is stored as an unnamed
		// ACTION_TYPE without error. A string value throws ArgumentException.
		this.actionType   =  (ACTION_TYPE)Enum.ToObject(typeof(ACTION_TYPE), data["type"]);
		this.actionData   =  (string)data["data"];  
		this.tutorialId   =  Convert.ToInt32(data["tflg"]); 
		// Every key is required. A missing key throws KeyNotFoundException.
		this.titleId = Convert.ToInt32(data["tid"]);                                                                                               
	}
	#endregion

}
