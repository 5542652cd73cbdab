/*
 * Loads one item's details through ItemDetailDao and fills this popup with the item's name, a
 * lazily loaded icon, a rarity frame and a description. It also binds GoButton to a handler chosen
 * by item type: story scene, illustration viewer, BGM preview, room background viewer or closet.
 * Items the user does not own are masked, and their button is disabled. ShowItemDetailPopupTask
 * must store its arguments before StartTask reads them. When the BGM preview closes, a track
 * passed in by the caller is replayed from the local cache, or downloaded first if it is missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SolteDor;

public class GachaItemDetailPopup : MonoBehaviour
{
	private bool isClose;

	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	private const int STORY_THUMBNAIL_SIZE = 132;

	/// <summary>
	/// These hold the inputs copied by ShowItemDetailPopupTask. StartTask reads them only after the
	/// DAO request, so they must be set before the coroutine starts.
	/// </summary>
	private int mGetItemId;
	private int releaseFlag;
	private bool bgmTrialFlag;
	private string beforeBgmFile;

	private bool squareFlag = false;

	// BGMダウンロードエラーフラグ
	private bool isDlError;

	// 再生オプション
	private VCSoundUtility.BGMOption option;

	/// <summary>
	/// 起動
	/// </summary>
	public void ShowItemDetailPopupTask(int closetMGetItemId, int closetReleaseFlag, bool closetBgmTrialFlag = false, string callbackBgmFile = "")
	{
		mGetItemId = closetMGetItemId;
		releaseFlag = closetReleaseFlag;
		bgmTrialFlag = closetBgmTrialFlag;
		beforeBgmFile = callbackBgmFile;
		// The content fills in asynchronously, after the item detail request finishes.
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// 　アイテム詳細情報を取得して表示
	/// </summary>
	private IEnumerator StartTask()
	{
		// Waits for ItemDetailDao to load this item, then reads every value below from its static
		// properties.
		yield return StartCoroutine(ItemDetailDao.Using(mGetItemId));
		int itemType = ItemDetailDao.ItemType;
		string itemName = ItemDetailDao.ItemName;
		string itemDetails = ItemDetailDao.ItemDetails;
		string imgUrl = ItemDetailDao.GetItemImageUrl;
		// A releaseFlag equal to FLAG_ON (1) marks the item as owned; any other value shows it
		// masked with a disabled button.
		bool getFlag = releaseFlag == FLAG_ON;
		string downloadFileName = ItemDetailDao.GetDownloadFileUrl;
		int gstoryId = ItemDetailDao.MGstoryId;
		// These fixed values mean this path never shows a rarity frame (rate 1). For dress or
		// comment pack items (types 16 and 17) it hides GoButton, because destry is passed as
		// isDisplayClosetButton.
		bool destry = false;
		int rate = 1;
		int charaId = 0;
		bool isMember = true;
		bool isCharaRelease = false;
		// ShowItemDetailPopup is started, not awaited, so StartTask ends before the popup is
		// filled in.
		StartCoroutine(ShowItemDetailPopup(itemType, getFlag, itemName, itemDetails, imgUrl, gstoryId, downloadFileName, rate, charaId, isMember, isCharaRelease, destry, beforeBgmFile));
	}


	/// <summary>
	/// アイテム詳細情報を表示
	/// </summary>
	/// <param name="getFlag">取得有無フラグ　true：取得済　false：未取得</param>
	/// <param name="itemName">アイテム名</param>
	/// <param name="itemDetails">アイテム詳細テキスト</param>
	/// <param name="imgUrl">画像URL</param>
	/// <param name="downloadFileName">プレイ画面URL</param>
	/// <param name="charaId">キャクターID　※closetMGetItemIdに期間限定ガチャアイテムIDが指定されていた場合に設定</param>
	/// <param name="isMember">キャクター会員状態　※closetMGetItemIdに期間限定ガチャアイテムIDが指定されていた場合に設定</param>
	/// <param name="isCharaRelease">キャラ解禁状態　※closetMGetItemIdに期間限定ガチャアイテムIDが指定されていた場合に設定</param>
	public IEnumerator ShowItemDetailPopup(int itemType, bool getFlag, string itemName, string itemDetails, string imgUrl, int gstoryId,
	                                       string downloadFileName, int rate, int charaId, bool isMember, bool isCharaRelease,
	                                       bool isDisplayClosetButton = false, string beforeBgmFile = "")
	{

		/** 名前設定 */
		transform.Find("ItemName").GetComponent<UILabel>().text = itemName;

		/** 画像設定 */
		if(!string.IsNullOrEmpty(imgUrl))
		{
			// LazyLoadTexture calls back once the texture is loaded. The callback hides the
			// spinner, assigns the texture and shows the frame, so these changes land after the
			// rest of this method has run.
			transform.Find("ItemIcon").gameObject.AddComponent<LazyLoadTexture>().SetUrl( imgUrl, delegate(Texture2D texture)
			{
				transform.Find("ItemIcon/Loading").gameObject.SetActive( false );
				transform.Find("ItemIcon").GetComponent<UITexture>().mainTexture = texture;

				// For wide textures only, height/width becomes the visible U span and the crop is
				// centred, then the widget is forced to a STORY_THUMBNAIL_SIZE square. Tall or
				// square textures keep their UVs and size.
				if(texture.width > texture.height)
				{
					// 横長のテクスチャの場合、画像を正方形に変更し、左右を除去

					float u = (float)texture.height / (float)texture.width;
					// Example: a 200x100 texture gives u = 100/200 = 0.5 and v = ((200-100)/2)/200
					// = 0.25, so uvRect (0.25, 0, 0.5, 1) shows the centre square. The halving is
					// integer division, so an odd difference is rounded down.
					float v = (float)((texture.width - texture.height) / 2) / (float)texture.width;
					transform.Find("ItemIcon").GetComponent<UITexture>().uvRect = new Rect(v, 0, u, 1);
					transform.Find("ItemIcon").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
					transform.Find("ItemIcon").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
					squareFlag = true;
				}
				transform.Find("ItemIcon/FrameAndBg").gameObject.SetActive( true );
			});
		}
		else
		{
			// Without a URL no texture is loaded and only the spinner is hidden.
			transform.Find("ItemIcon/Loading").gameObject.SetActive( false );
		}

		// Rate 2 shows the rare frame and rate 3 the super rare frame; any other rate shows
		// neither.
		if(rate == 2){
			transform.Find("ItemIcon/RareFrame").gameObject.SetActive(true);
		}else if(rate == 3){
			transform.Find("ItemIcon/SuperRareFrame").gameObject.SetActive(true);
		}

		// Each branch binds GoButton's click to a handler by name and fills its parameters by
		// position, so the values must follow the handler's signature order. Item types not listed
		// here leave GoButton's click and label as they are.
		if(itemType == 1){
			/** Story */
			EventDelegate ev = new EventDelegate (this, "OnStoryButton");
			ev.parameters[0].value = gstoryId;
			transform.Find("GoButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
			transform.Find("GoButton/Label").GetComponent<UILabel>().text = Message.GachaItemDetailStory;
			// デフォルト言語以外の場合は翻訳されたストーリー説明文を取得
			if (!LanguageManager.isDefault()) {
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("language_code", (int)LanguageManager.currentLanguage);
				parameters.Add ("translation_type", MTranslateDao.TYPE_GSTORY_CAPTION);
				parameters.Add("id", gstoryId);
				// The translation request is awaited inline, so the detail label below is set only
				// after it returns. If GstoryCaptionList is null, the master text is kept.
				yield return StartCoroutine(MTranslateDao.Using(parameters));
				if(MTranslateDao.GstoryCaptionList != null){
					itemDetails = MTranslateDao.GstoryCaptionList.Word;
				}
			}
		}else if(itemType == 2){
			/** Illust */
			EventDelegate ev = new EventDelegate (this, "OnIllustButton");
			ev.parameters[0].value = downloadFileName;
			transform.Find("GoButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
			transform.Find("GoButton/Label").GetComponent<UILabel>().text = Message.GachaItemDetailIllust;
		}else if(itemType == 8){
			/** BGM */
			EventDelegate ev = new EventDelegate (this, "OnBgmButton");
			ev.parameters[0].value = downloadFileName;
			ev.parameters[1].value = beforeBgmFile;
			transform.Find("GoButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
			// bgmTrialFlag changes only the label; the same OnBgmButton handler runs either way.
			transform.Find("GoButton/Label").GetComponent<UILabel>().text = bgmTrialFlag? Message.GachaItemDetailBgmTrial : Message.GachaItemDetailBgm;
		}else if(itemType == 18){
			/** MyRoomBackground */
			EventDelegate ev = new EventDelegate (this, "OnMyroomBgButton");
			ev.parameters[0].value = downloadFileName;
			transform.Find("GoButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
			transform.Find("GoButton/Label").GetComponent<UILabel>().text = Message.GachaItemDetailBackground;
		}else if(itemType == 16 ||
						 itemType == 17){
			// OnOpenClosetButton receives charaId, itemType, isMember and isCharaRelease in that
			// order. Without isDisplayClosetButton the button is hidden entirely.
			if(isDisplayClosetButton){
					/** DRESS or CommentPack */
					EventDelegate ev = new EventDelegate (this, "OnOpenClosetButton");
					ev.parameters[0].value = charaId;
					ev.parameters[1].value = itemType;
					ev.parameters[2].value = isMember;
					ev.parameters[3].value = isCharaRelease;
					transform.Find("GoButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
					transform.Find("GoButton/Label").GetComponent<UILabel>().text = Message.GachaItemDetailCloset;
			}else{
					transform.Find("GoButton").gameObject.SetActive(false);	
			}
		}
		/** 詳細 */
		transform.Find("ItemDetail").GetComponent<UILabel>().text = itemDetails;

		// Unowned items get the mask and a gray GoButton with its collider turned off, so the
		// handler bound above cannot be triggered. This runs after the type branches, so it
		// applies whatever button they set up.
		if(getFlag == false)
		{
			/** 未取得 */
			transform.Find("ItemIcon/Mask").gameObject.SetActive(true);	
			/** ボタン無効化 */
			transform.Find("GoButton").GetComponent<UISprite>().color = Color.gray;
			transform.Find("GoButton").GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			/** 取得済 */
			transform.Find("ItemIcon/Mask").gameObject.SetActive(false);	
		}
	}

	/// <summary>
	/// Membership is checked before release, so a non-member sees the membership notice even for an
	/// unreleased character. Only when both hold does the closet open: type 16 picks the dress tab,
	/// 17 the comment pack tab, and anything else the default tab.
	/// </summary>
	public void OnOpenClosetButton(int charaId,int itemType,bool isMember,bool isCharaRelease)
	{
		if(isMember == false)
		{
			/** 未加入通知 */
			GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailNoticePopup"), null);
			popup.GetComponent<GachaItemDetailNoticePopup>().ShowPopup(GachaItemDetailNoticePopup.NOTICE_TYPE_NOMEMBER);
		}
		else if(isCharaRelease == false)
		{
			/** 未解禁通知 */
			GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailNoticePopup"), null);
			popup.GetComponent<GachaItemDetailNoticePopup>().ShowPopup(GachaItemDetailNoticePopup.NOTICE_TYPE_NORELEASE, charaId);
		}
		else
		{
			MyRoomClosetPopup.TAB tab = MyRoomClosetPopup.TAB.DEFAULT;
			if(itemType == 16)
			{
				tab = MyRoomClosetPopup.TAB.DRESS_TAB;
			}
			else if(itemType == 17)
			{
				tab = MyRoomClosetPopup.TAB.COMMENT_PACK_TAB;
			}

			/** MyRoomClosetのポップアップを起動 */
			GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomClosetPopup"), null);
			popup.GetComponent<MyRoomClosetPopup>().ShowClosetPopup(charaId, tab);
		}
	}

	/**
	 * BGM処理
	 * 
	 * @param downloadFileName BGM URL 
	 * */
	public void OnBgmButton(string downloadFileName, string callbackBgmFile)
	{
		//クエリパラメータを除去したリストを取得
		List<string> bgmurllist = StringUtility.StringToList(downloadFileName, "?");
		/** BGM再生ポップアップを起動 */
		GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BgmPlayPopup"),
			() => {
				// When the preview popup closes, the track passed in as callbackBgmFile is played
				// again through the local cache or a download. Nothing is played if that argument
				// is empty.
				if(!string.IsNullOrEmpty(callbackBgmFile)){
					PlaySetBgm(callbackBgmFile);
				}
			}
		);
		// Splitting on '?' drops any query string; element 0, the path part, is played from the
		// room directory.
		popup.GetComponent<BgmPlayPopup>().LocalBgmPlay(bgmurllist[0],BgmPlayPopup.DIRECTORY_TYPE.MYROOM);
	}

	/**
	 * Illust画像表示
	 * 
	 * @param downloadFileName Illust URL 
	 * */
	public void OnIllustButton(string downloadFileName)
	{
		/** ポップアップを起動 */
		GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
		// The second argument is true here and false in OnMyroomBgButton; that flag is the only
		// difference between the two viewers.
		popup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, true);
	}

	/**
	 * MyRoom背景表示
	 * 
	 * @param downloadFileName MyRoom URL 
	 * */
	public void OnMyroomBgButton(string downloadFileName)
	{
		/** ポップアップを起動 */
		GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
		popup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, false);
	}

	/**
	 * Story再生
	 * 
	 * @param gstoryId GstoryID
	 * */
	public void OnStoryButton(int gstoryId)
	{
		// This popup closes first. A novel story also sets PLAY_MODE before the scene loads.
		CommonPopupManager.ClosePopup();

		// FLAG_ON and the story id are written to session data before StoryScene loads. The novel
		// check also guards against MNovelDao being null, in which case PLAY_MODE is left
		// unchanged.
		SessionData.Set(SessionDataKey.GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, FLAG_ON);
		SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);

		if(MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel(gstoryId)){
			SessionData.Set(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
		}
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}


	/// <summary>
	/// 閉じる処理
	/// </summary>
	public void OnCloseButton()
	{
		// 既に閉じる処理が呼ばれている場合は処理を行わない
		if(isClose)
		{
			return;
		}

		CommonPopupManager.ClosePopup();
		isClose = true;
	}

	// BGM再生
	private void PlaySetBgm( string bgmurl){
		// Empty input does nothing.
		if(string.IsNullOrEmpty(bgmurl))
		{
			return;
		}
		LocalBgmPlay(bgmurl);
	}

	// ローカルのBGMを再生
	public void LocalBgmPlay(string bgmurl)
	{
		/* URLからパス */
		List<string> bgmurllist = StringUtility.StringToList(bgmurl, "?");
		// Example: "music/a.mp3?v=2" keeps "music/a.mp3", which gives the playback key
		// "MyRoom/music/a.mp3". The same string ends the on-disk path: persistent data path, then
		// Audio, BGM, then this key.
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom+ "/" + bgmurllist[0];
		// ローカルにあったら読み込む
		string soundFilePath = VCPlugin.GetPersistentDataPath()
			+ "/" + "Audio"
			+ "/" + SolteDor.VCSoundUtility.SoundType.BGM
			+ "/" + bgmPath;

		// A cached file plays at once with looping on. Otherwise the file is downloaded first,
		// unless MasterDao.SetPathUrl yields no URL, in which case nothing plays.
		if(File.Exists(soundFilePath))
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
		else
		{
			if(string.IsNullOrEmpty(MasterDao.SetPathUrl(bgmurllist[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0)))
			{
				return;
			}
			//ファイルの無い場合はダウンロードして再生
			StartCoroutine(DownloadBgm(bgmurllist[0],soundFilePath));
		}
	}

	// BGMダウンロード
	public IEnumerator DownloadBgm(string bgmurl , string fullPath)
	{
		// Resolves the URL the same way as LocalBgmPlay. The file is written to fullPath, which is
		// the location LocalBgmPlay checks for a cached copy.
		string url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;

		/* ダウンロード開始 */
		IEnumerator process = CommonWebRequest.Download( url, fullPath, delegate( bool result )
			{
				if( !result )
				{
					// The callback only records failure; a successful result leaves the flag as it
					// was.
					isDlError = true;
				}
			}, true );
		while( process.MoveNext() ) yield return null;

		// After the download steps finish and a half-second wait, the track plays with looping
		// unless a failure has been recorded.
		yield return new WaitForSeconds(0.5f);
		/* エラーでなければ再生 */
		if(isDlError == false)
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
	}
}
