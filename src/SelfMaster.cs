/*
 * Turns server responses, already parsed by MiniJson into string-keyed dictionaries, into
 * read-only objects for stories, chapters, albums, coupons, play limits and review data. Every key
 * is the name of a MasterDao.KEY member taken through ToString(), so a response field must match
 * that enum name exactly to be found. Three static loaders are coroutines: each steps
 * CommonWebRequest.Api with MoveNext, yielding once per step, then deserializes the captured text
 * and keeps the result in static fields read through static properties. Callers must run a
 * loader's Using to the end before reading its properties. StoryReviewListDao will not request
 * again until Reset is called.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ScriptEngine.PlaySetting;



	/// <summary>
	/// Holds one story entry. The constructor reads most keys with the indexer, so a missing key
	/// throws KeyNotFoundException, while a key present with a null value gives 0 for int fields
	/// and null for string fields.
	/// </summary>
	public class GStoryInfoDto {

		private int gstoryId;

		private int titleId;

		private string caption;

		private string lpUrl;

		private int favoriteFlag;

		private string gstoryName;

		private int point;

		private int saleBeforePoint;

		private int storyExchangeFlag;

		private int storyExCompFlag;

		private string titleName;

		private int exchangeItemId;

		private int nextGstoryId;

		private int backGstoryId;

		private int trialStoryFlag;

		private int prologuGstoryId;

		/// <summary>
		/// Read from a key built from SessionDataKey rather than MasterDao.KEY, and optional,
		/// unlike most fields here.
		/// </summary>
		private E_PlayMode playMode;

		private int specialInfoFlag;

		private int rewardEnablePlayFlag;

		/// <summary>
		/// Kept as the raw string from the response and never parsed into a number.
		/// </summary>
		private string fileSize;
		
		private int storyDetailHistoryFlag;

		public int GstoryId
		{
			get { return gstoryId; }
		}

		public int TitleId
		{
			get { return titleId; }
		}

		public string Caption
		{
			get { return caption; }
		}

		/// <summary>
		/// Null when the response has no lp_url or sends it as null.
		/// </summary>
		public string LpUrl
		{
			get  {return lpUrl;}
		}

		public int FavoriteFlag
		{
			get { return favoriteFlag; }
		}
		public string GstoryName
		{
			get { return gstoryName; }
		}
		public int Point
		{
			get { return point; }
		}
		public int SaleBeforePoint
		{
			get { return saleBeforePoint; }
		}

		public int StoryExchangeFlag
		{
			get { return storyExchangeFlag; }
		}
		public int StoryExCompFlag
		{
			get { return storyExCompFlag; }
		}
		public string TitleName
		{
			get { return titleName; }
		}
		public int ExchangeItemId
		{
			get { return exchangeItemId; }
		}

		public int NextGstoryId
		{
			get { return nextGstoryId; }
		}
		public int BackGstoryId
		{
			get { return backGstoryId; }
		}

		public int TrialStoryFlag
		{
			get { return trialStoryFlag; }
		}
		public int ProloguGstoryId
		{
			get { return prologuGstoryId; }
		}

		public E_PlayMode PlayMode
		{
			get { return playMode; }
		}
		public int SpecialInfoFlag
		{
			get { return specialInfoFlag; }
		}

		public int RewardEnablePlayFlag
		{
			get { return rewardEnablePlayFlag; }
		}
		public string FileSize
		{
			get { return fileSize; }
		}

		public int StoryDetailHistoryFlag
		{
			get { return storyDetailHistoryFlag; }
		}

		/// <summary>
		/// A null dictionary leaves every field at its default. That includes playMode, which then
		/// holds the enum's zero value, because the assignment to normal sits inside the null
		/// check.
		/// </summary>
		public GStoryInfoDto(IDictionary<string, object> data)
        {
			if(data != null)
			{
           		gstoryId = Convert.ToInt32(data[MasterDao.KEY.gstory_id.ToString()]);

           		titleId = Convert.ToInt32(data[MasterDao.KEY.title_id.ToString()]);

           		caption = (string)data[MasterDao.KEY.caption.ToString()];

           		favoriteFlag = Convert.ToInt32(data[MasterDao.KEY.favorite_flag.ToString()]);

           		gstoryName = (string)data[MasterDao.KEY.gstory_name.ToString()];

           		point = Convert.ToInt32(data[MasterDao.KEY.point.ToString()]);

				saleBeforePoint = Convert.ToInt32(data[MasterDao.KEY.sale_before_point.ToString()]);

           		storyExchangeFlag = Convert.ToInt32(data[MasterDao.KEY.story_exchange_flag.ToString()]);

           		storyExCompFlag = Convert.ToInt32(data[MasterDao.KEY.story_ex_comp_flag.ToString()]);

           		titleName = (string)data[MasterDao.KEY.title_name.ToString()];

           		exchangeItemId = Convert.ToInt32(data[MasterDao.KEY.exchange_item_id.ToString()]);

           		nextGstoryId = Convert.ToInt32(data[MasterDao.KEY.next_gstory_id.ToString()]);

           		backGstoryId = Convert.ToInt32(data[MasterDao.KEY.back_gstory_id.ToString()]);

				trialStoryFlag = Convert.ToInt32(data[MasterDao.KEY.trial_story_flag.ToString()]);

				prologuGstoryId = Convert.ToInt32(data[MasterDao.KEY.prologu_gstory_id.ToString()]);

           		// Optional field: checking ContainsKey before using the indexer avoids
           		// KeyNotFoundException, and lpUrl stays null otherwise.
           		if(data.ContainsKey(MasterDao.KEY.lp_url.ToString()) && data[MasterDao.KEY.lp_url.ToString()] != null)
           		{
           		    lpUrl = (string)data[MasterDao.KEY.lp_url.ToString()];
           		}

                // Optional field: stays 0 when the key is missing or null.
                if(data.ContainsKey(MasterDao.KEY.story_detail_history_flag.ToString()) && data[MasterDao.KEY.story_detail_history_flag.ToString()] != null)
                {
                    storyDetailHistoryFlag = Convert.ToInt32(data[MasterDao.KEY.story_detail_history_flag.ToString()]);
                }

				// The default is set before the lookup so that a response without play mode still
				// gets normal.
				playMode = E_PlayMode.normal;
				// The key is the enum member name in lower case, for example PLAY_MODE becomes
				// "play_mode".
				string keyString = SessionDataKey.PLAY_MODE.ToString().ToLower();
				if(data.ContainsKey(keyString)){
					int element = Convert.ToInt32(data[keyString]);
					// Enum.ToObject does not check the number, so an integer with no matching
					// member still becomes an E_PlayMode holding that value.
					playMode = (E_PlayMode)Enum.ToObject(typeof(E_PlayMode), element);
				}

				// These keys are required again; a missing one throws here, after the fields above
				// have been filled, and construction fails.
				specialInfoFlag = Convert.ToInt32(data[MasterDao.KEY.special_info_flag.ToString()]);

				rewardEnablePlayFlag = Convert.ToInt32(data[MasterDao.KEY.reward_enable_play_flag.ToString()]);

				fileSize = (string)data[MasterDao.KEY.file_size.ToString()];
			} 
		}
	}

	/// <summary>
	/// Play-limit data for a story. There is no null check, so a null dictionary throws on the
	/// first lookup, and every key is required.
	/// </summary>
	public class PlayLimitInfoDto {

		private int firstScenarioId;
		
		/// <summary>
		/// Both time values are kept as the strings the server sent; nothing here parses or
		/// compares them.
		/// </summary>
		private string nextReleaseTime;

		private string nowTime;

		private int nextChapterId;
		
		private string chapterName;

		private int nextScenarioId;

		private int nowChapterNo;

		private int allChapterNo;

		private int playLimitTime;

		private int nextChapterStoryType;
		

		public int FirstScenarioId
		{
			get { return firstScenarioId; }
		}
		
		public string NextReleaseTime
		{
			get { return nextReleaseTime; }
		}	

		public string NowTime
		{
			get { return nowTime; }
		}

		public int NextChapterId
		{
			get { return nextChapterId; }
		}		
		
		public string ChapterName
		{
			get { return chapterName; }
		}

		public int NextScenarioId
		{
			get { return nextScenarioId; }
		}		

		public int NowChapterNo
		{
			get { return nowChapterNo; }
		}

		public int AllChapterNo
		{
			get { return allChapterNo; }
		}

		public int PlayLimitTime
		{
			get { return playLimitTime; }
		}

		public int NextChapterStoryType
		{
			get { return nextChapterStoryType; }
		}

		/// <summary>
		/// Fields are read in declaration order. The first missing key stops construction with
		/// KeyNotFoundException.
		/// </summary>
		public PlayLimitInfoDto(IDictionary<string, object> data)
        {
       		firstScenarioId = Convert.ToInt32(data[MasterDao.KEY.first_scenario_id.ToString()]);

			nextReleaseTime = (string)data[MasterDao.KEY.next_release_time.ToString()];
			
			nowTime = (string)data[MasterDao.KEY.now_time.ToString()];

      		nextChapterId = Convert.ToInt32(data[MasterDao.KEY.next_chapter_id.ToString()]);

			chapterName = (string)data[MasterDao.KEY.chapter_name.ToString()];

		    nextScenarioId = Convert.ToInt32(data[MasterDao.KEY.next_scenario_id.ToString()]);

		    nowChapterNo = Convert.ToInt32(data[MasterDao.KEY.now_chapter_no.ToString()]);

		    allChapterNo = Convert.ToInt32(data[MasterDao.KEY.all_chapter_no.ToString()]);

		    playLimitTime = Convert.ToInt32(data[MasterDao.KEY.play_limit_time.ToString()]);

		    nextChapterStoryType = Convert.ToInt32(data[MasterDao.KEY.next_chapter_story_type.ToString()]);
		} 
    }

    /// <summary>
    /// Where play resumes. All three keys are required, and a null value converts to 0.
    /// </summary>
    public class ContinueInfoDto {
        
        private int continueChapterNo;

        private int continueScenarioId;

        private int continueChapterId;

        public int ContinueChapterNo {
            get { return continueChapterNo; }
        }

        public int ContinueScenarioId {
            get { return continueScenarioId; }
        }

        public int ContinueChapterId {
            get { return continueChapterId; }
        }

        public ContinueInfoDto(IDictionary<string, object> data) {
            continueChapterNo = Convert.ToInt32(data[MasterDao.KEY.continue_chapter_no.ToString()]);
            continueScenarioId = Convert.ToInt32(data[MasterDao.KEY.continue_scenario_id.ToString()]);
            continueChapterId = Convert.ToInt32(data[MasterDao.KEY.continue_chapter_id.ToString()]);
        }
    }

	/// <summary>
	/// One album entry. File names are stored raw and turned into paths only when read.
	/// </summary>
	public class AlbumInfoDto {
		
		private int releaseFlag;

		private int albumType;

		private string thumbnailFileName;

		private string downloadFileName;

		private int secretFlag;

		/// <summary>
		/// Holds the index argument passed by the caller, not a value read from the dictionary.
		/// </summary>
		private string sortNo;

		/// <summary>
		/// Null when the response has no touch_voice_info key; otherwise one entry per inner
		/// dictionary entry.
		/// </summary>
		private IList<TouchVoiceInfoDto> touchVoiceInfoList;

		public int ReleaseFlag
		{
			get { return releaseFlag; }
		}

		public int AlbumType
		{
			get { return albumType; }
		}
		
		public string ThumbnailFileName
		{
			// MasterDao.SetPathUrl runs on every read, so the stored field keeps the bare name the
			// server sent.
			get { return MasterDao.SetPathUrl(thumbnailFileName);}
		}

		public string DownloadFileName
		{
			get { return MasterDao.SetPathUrl(downloadFileName);}
		}
		
		public int SecretFlag
		{
			get { return secretFlag; }
		}

		public string SortNo
		{
			get { return sortNo; }
		}

		public IList<TouchVoiceInfoDto> TouchVoiceInfoList
		{
			get { return touchVoiceInfoList; }
		}
				
		/// <summary>
		/// The caller supplies index, which becomes SortNo. The five scalar keys are required, and
		/// the touch voice block is optional.
		/// </summary>
		public AlbumInfoDto(IDictionary<string, object> data, string index)
        {
		    releaseFlag = Convert.ToInt32(data[MasterDao.KEY.release_flag.ToString()]);

			albumType = Convert.ToInt32(data[MasterDao.KEY.album_type.ToString()]);

			thumbnailFileName = (string)data[MasterDao.KEY.thumbnail_file_name.ToString()];

			downloadFileName = (string)data[MasterDao.KEY.download_file_name.ToString()];

			secretFlag = Convert.ToInt32(data[MasterDao.KEY.secret_flag.ToString()]);

			sortNo = index;

			// The block must be a JSON object: each of its keys becomes that voice's
			// TouchPosition. For example {"a":{...},"b":{...}} yields two entries with positions
			// "a" and "b", in the dictionary's enumeration order.
			if(data.ContainsKey(MasterDao.KEY.touch_voice_info.ToString())){
				Dictionary<string, object> val = data[MasterDao.KEY.touch_voice_info.ToString()] as Dictionary<string, object>;
				// The list is sized to the number of entries before filling.
				touchVoiceInfoList = new List<TouchVoiceInfoDto>(val.Count);
				foreach (KeyValuePair<string, object> kvp in val) {
					IDictionary<string, object> dic = kvp.Value as IDictionary<string, object>; 
					touchVoiceInfoList.Add(new TouchVoiceInfoDto(dic, kvp.Key));
				}
			}
		} 
	}
	      
	/// <summary>
	/// One touch voice. Both text fields are optional, and the position comes from the caller
	/// rather than the dictionary.
	/// </summary>
	public class TouchVoiceInfoDto {

		private string voiceFileName;

		private string displayComment;

		private string touchPosition;

		public string VoiceFileName
		{
			get { return voiceFileName; }
		}

		public string DisplayComment
		{
			get { return displayComment; }
		}
		
		public string TouchPosition
		{
			get { return touchPosition; }
		}		

		public TouchVoiceInfoDto(IDictionary<string, object> data, string touchPosition)
        {
			// When the key is absent the ternary falls back to the field itself, which is still
			// null in a new object, so the field stays null.
			voiceFileName = data.ContainsKey(MasterDao.KEY.voice_file_name.ToString()) ? (string)data[MasterDao.KEY.voice_file_name.ToString()] : voiceFileName;

			displayComment = data.ContainsKey(MasterDao.KEY.display_comment.ToString()) ? (string)data[MasterDao.KEY.display_comment.ToString()] : displayComment;

			// The field is qualified with this because the parameter has the same name.
			this.touchPosition = touchPosition;
		} 
	}

	/// <summary>
	/// One chapter row. Every scalar key is required, and SortNo comes from the caller's index
	/// argument as in AlbumInfoDto.
	/// </summary>
	public class ChapterInfoDto {

		private int chapterClearType;

		private string chapterName;

		private int chapterNo;

		private int displayFlag;

		private int scenarioId;

		private int chapterId;

		private string sortNo;
		
		private int releaseType;

		private int point;

		private int exchangeItemId;

		private int chapterStoryType;


		public int ChapterClearType
		{
			get { return chapterClearType; }
		}
		
		public string ChapterName
		{
			get { return chapterName; }
		}

		public int ChapterNo
		{
			get { return chapterNo; }
		}

		public int DisplayFlag
		{
			get { return displayFlag; }
		}		

		public int ScenarioId
		{
			get { return scenarioId; }
		}

		public int ChapterId
		{
			get { return chapterId; }
		}

		public string SortNo
		{
			get { return sortNo; }
		}

		public int ReleaseType
		{
			get { return releaseType; }
		}

		public int Point
		{
			get { return point; }
		}

		public int ExchangeItemId
		{
			get { return exchangeItemId; }
		}

		public int ChapterStoryType
		{
			get { return chapterStoryType; }
		}

		/// <summary>
		/// A null value for any int key converts to 0; a missing key throws KeyNotFoundException.
		/// </summary>
		public ChapterInfoDto(IDictionary<string, object> data, string index)
        {
       		chapterClearType = Convert.ToInt32(data[MasterDao.KEY.chapter_clear_type.ToString()]);

			chapterName = (string)data[MasterDao.KEY.chapter_name.ToString()];

			chapterNo = Convert.ToInt32(data[MasterDao.KEY.chapter_no.ToString()]);

		    displayFlag = Convert.ToInt32(data[MasterDao.KEY.display_flag.ToString()]);

		    releaseType = Convert.ToInt32(data[MasterDao.KEY.release_type.ToString()]);

		    scenarioId = Convert.ToInt32(data[MasterDao.KEY.scenario_id.ToString()]);

		    chapterId = Convert.ToInt32(data[MasterDao.KEY.chapter_id.ToString()]);

			point =  Convert.ToInt32(data[MasterDao.KEY.point.ToString()]);

			exchangeItemId =  Convert.ToInt32(data[MasterDao.KEY.exchange_item_id.ToString()]);

			chapterStoryType =  Convert.ToInt32(data[MasterDao.KEY.chapter_story_type.ToString()]);

			sortNo = index;

		} 
	}

	/// <summary>
	/// Bundle data for a story popup. Both keys are required; the field and property names use
	/// "Bundl" while the response key is bundle_story_popup_caption.
	/// </summary>
	public class StoryBundleInfoDto {

        private int bundleId;

        private string bundlStoryPopupCaption;

		public int BundleId
		{
			get { return bundleId; }
		}		

        public string BundlStoryPopupCaption
        {
            get { return bundlStoryPopupCaption; }
        }

		public StoryBundleInfoDto(IDictionary<string, object> data)
        {
       		bundleId = Convert.ToInt32(data[MasterDao.KEY.bundle_id.ToString()]);
			bundlStoryPopupCaption = (string)data[MasterDao.KEY.bundle_story_popup_caption.ToString()];
		 } 
	}
	
	/// <summary>
	/// Two required flags; a null value converts to 0.
	/// </summary>
	public class GiftInfoDto {

		private int displayFlag;

		private int containsFlag;

		public int DisplayFlag
		{
			get { return displayFlag; }
		}		

		public int ContainsFlag
		{
			get { return containsFlag; }
		}	


		public GiftInfoDto(IDictionary<string, object> data)
        {
       		displayFlag = Convert.ToInt32(data[MasterDao.KEY.display_flag.ToString()]);

       		containsFlag = Convert.ToInt32(data[MasterDao.KEY.contains_flag.ToString()]);
		} 
	}

	/// <summary>
	/// One coupon. It parses like CouponCheckDto and also reads the optional hours and minutes.
	/// </summary>
	public class CouponInfoDto {
		
  		private int mGetItemId;

		private int couponType;

		private string name;

		private int count;

		private string startDate;

		private string endDate;

		private string imageUrl;

		private int limitHours;
				
		private int limitMinutes;

		public int MGetItemId
		{
			get { return mGetItemId; }
		}

		public int CouponType
		{
			get { return couponType; }
		}
		
		public string Name
		{
			get { return name; }
		}

		public int Count
		{
			get { return count; }
		}

		public string StartDate
		{
			get { return startDate; }
		}

		public string EndDate
		{
			get { return endDate; }
		}

		public string ImageUrl
		{
			// The path is built on every read through SetPathUrl with the m_coupon key and the
			// image_file_name sub key; the field keeps the raw value.
			get { return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name);}
		}

		public int LimitHours
		{
			get { return limitHours; }
		}

		public int LimitMinutes
		{
			get { return limitMinutes; }
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this holds the object's creation
		/// time when the start date is filled in. A replaced start date uses DateTime.ToString() in
		/// the current culture's format, not the server's layout.
		/// </summary>
		private DateTime nowDate = DateTime.Now;

		public CouponInfoDto(IDictionary<string, object> data)
        {
       		mGetItemId = Convert.ToInt32(data[MasterDao.KEY.m_get_item_id.ToString()]);

			couponType = Convert.ToInt32(data[MasterDao.KEY.coupon_type.ToString()]);

			name = (string)data[MasterDao.KEY.name.ToString()];

			count = Convert.ToInt32(data[MasterDao.KEY.count.ToString()]);

			//無期限クーポンはstart_dateが0000-00-00だが現在日付を使用する。
			startDate = (string)data[MasterDao.KEY.start_date.ToString()] == "0000-00-00 00:00:00" ?  nowDate.ToString() : (string)data[MasterDao.KEY.start_date.ToString()];

			// The end date is stored as received, with no replacement for an all-zero value.
			endDate = (string)data[MasterDao.KEY.end_date.ToString()];

			imageUrl = (string)data[MasterDao.KEY.image_url.ToString()];

			// Both limits are optional: when the key is absent the ternary returns the field
			// itself, which is 0.
			limitHours = data.ContainsKey(MasterDao.KEY.hours.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.hours.ToString()]) : limitHours;
			
			limitMinutes = data.ContainsKey(MasterDao.KEY.minutes.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.minutes.ToString()]) : limitMinutes;

		} 
	}

	/// <summary>
	/// Loads the story-end details from the server and keeps them in one static object.
	/// </summary>
	public class StoryEndNextDetailDao {
		/// <summary>
		/// True only after a response has been parsed and stored; an empty response leaves it
		/// false.
		/// </summary>
		private static bool isDone = false;
	
		private static StoryEndNextDetailDto storyEndNextDetailData;
		
		public static StoryEndNextDetailDto StoryEndNextDetailData
		{
			// Reading before a successful Using logs an error but still returns an object, empty
			// if nothing was loaded.
			get { init(); return storyEndNextDetailData; }
		}

		/// <summary>
		/// Only logs when data is not ready and does not stop the read, then creates an empty
		/// object so callers never get null.
		/// </summary>
		private static void init() {
			if(!isDone){
				Debug.LogError ("MasterDaoへのアクセスはUsing後!!");
			}

			if (storyEndNextDetailData == null) {
				storyEndNextDetailData = new StoryEndNextDetailDto();
			}
		}

		/// <summary>
		/// Clears the done flag first, so every call sends a new request; an empty response leaves
		/// the previous data in place.
		/// </summary>
		public static IEnumerator Using(Dictionary<string, object> sendDic) {
			isDone = false;

			if(isDone) {
				yield break;
			}

			string responseData = "";
			// The callback stores the response text. process.Current is never forwarded, so this
			// coroutine yields null each frame and the request advances by one step per frame.
			var process = CommonWebRequest.Api("/api/story_end_next_detail_api.php", sendDic, response => { responseData = response; });
			while (process.MoveNext()) {
				yield return null;
			}

			// A null or empty response ends the load without touching the stored object.
			if(string.IsNullOrEmpty(responseData)) {
				yield break;
			}
 
			// Each top-level value is merged into one object through Set, in enumeration order, so
			// a later block overwrites fields that an earlier block also had. For example
			// {"a":{"point":3},"b":{"point":5}} leaves Point at 5.
			Dictionary<string, object> dictionary = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

			StoryEndNextDetailDto tmpDto = new StoryEndNextDetailDto();
			foreach (KeyValuePair<string, object>  kvp in dictionary) {
				if (kvp.Value != null) {
					IDictionary<string, object> data = kvp.Value as IDictionary<string, object>;
                    tmpDto.Set(data);
				}
			}

			// The new object is swapped in only after every block has been merged, so readers
			// never see a half-built result.
			storyEndNextDetailData = tmpDto;
			isDone = true;
		}
	}

	/// <summary>
	/// Story-end details built up by one or more Set calls; each call changes only the fields whose
	/// keys it finds.
	/// </summary>
	public class StoryEndNextDetailDto {

		private string titleName;

		private string gstoryName;

		private string caption;

		private string thumnailFileName;

		private int storyExchangeFlag;

		private int titleId;

		private int point;

		private int beforePoint;

		private int nextStoryPoint;  		
	
		private int exchangeItemId;

		private int chapterExchangeFlag;
		
		private int chapterPoint;
		
		private int chapterExchangeItemId;

		private int releaseFlag;
		
		/// <summary>
		/// Stored as a string and cast directly, so chapter_no must arrive as a JSON string; a
		/// numeric value fails the cast.
		/// </summary>
		private string chapterNo;

		private int scriptId;
    	
    	private int scenarioId;

    	private int gstoryId;

    	private int memberFreeFlag;

		private int noSubscriptionExchangeFlag;

		private int rewardFlag;

		private IList<CouponCheckDto> couponInfoList;

		private int firstExchangeStoryFlag;

		private int beginnerItemSaleFlag;

		private int chapterRewardFlag;

		/// <summary>
		/// Filled with Convert.ToBoolean: a number is true when non-zero, and a string must read
		/// "True" or "False".
		/// </summary>
		private bool timeSaleFlag;
		
		private string timeSaleLimit;

	  	private string timeSaleLimitNow;

		private int saleBeforePoint;
        
		public string TitleName
		{
			get { return titleName; }
		}

		public int TitleId
		{
			get { return titleId; }
		}


		public string GstoryName
		{
			get { return gstoryName; }
		}

		public string Caption
		{
			get { return caption; }
		}		
		
		public string ThumnailFileName
		{
			get { return thumnailFileName; }
		}

		public int StoryExchangeFlag
		{
			get { return storyExchangeFlag; }
		}

		public int Point
		{
			get { return point; }
		}

		public int BeforePoint
		{
			get { return beforePoint; }
		}

		public int NextStoryPoint
		{
			get { return nextStoryPoint; }
		}

		public int ExchangeItemId
		{
			get { return exchangeItemId; }
		}

		public int ChapterExchangeFlag
		{
			get { return chapterExchangeFlag; }
		}

		public int ChapterPoint
		{
			get { return chapterPoint; }
		}

		public int ChapterExchangeItemId
		{
			get { return chapterExchangeItemId; }
		}

		public int ReleaseFlag
		{
			get { return releaseFlag; }
		}
		
		public string ChapterNo
		{
			get { return chapterNo; }
		}

		public int ScriptId
		{
			get { return scriptId; }
		}

		public int ScenarioId
		{
			get { return scenarioId; }
		}

		public int GstoryId
		{
			get { return gstoryId; }
		}

		public int MemberFreeFlag
		{
			get { return memberFreeFlag; }
		}

		public int RewardFlag
		{
			get { return rewardFlag; }
		}

		/// <summary>
		/// Calls init first, so the list is never null even when no coupons were sent.
		/// </summary>
		public IList<CouponCheckDto> CouponInfoList
		{
			get { init(); return couponInfoList; }
		}
		
		/// <summary>
		/// Public and safe to call repeatedly; it creates an empty list only when none exists.
		/// </summary>
		public void init() {
			if(couponInfoList == null) {
				couponInfoList = new List<CouponCheckDto>();
			}
		}

		public int NoSubscriptionExchangeFlag
		{
			get { return noSubscriptionExchangeFlag; }
		}

		public int FirstExchangeStoryFlag
		{
			get { return firstExchangeStoryFlag; }
		}

		public int BeginnerItemSaleFlag
		{
			get { return beginnerItemSaleFlag; }
		}

		public int ChapterRewardFlag
		{
			get { return chapterRewardFlag; }
		}

		public bool TimeSaleFlag
		{
			get { return timeSaleFlag; }
		}
		
		public string TimeSaleLimit
		{
			get { return timeSaleLimit; }
		}

		public string TimeSaleLimitNow
		{
			get { return timeSaleLimitNow; }
		}

		/// <summary>
		/// The property name is spelled SaleBeforePont, while its field and key use
		/// sale_before_point.
		/// </summary>
		public int SaleBeforePont
		{
			get { return saleBeforePoint; }
		}

		/// <summary>
		/// Each field falls back to its current value when its key is absent, so repeated calls
		/// build up fields. A key present with a null value sets int fields to 0 and string fields
		/// to null.
		/// </summary>
		public void Set(IDictionary<string, object> data)	{

			titleName = data.ContainsKey(MasterDao.KEY.title_name.ToString()) ? (string)data[MasterDao.KEY.title_name.ToString()] : titleName;

			gstoryName = data.ContainsKey(MasterDao.KEY.gstory_name.ToString()) ? (string)data[MasterDao.KEY.gstory_name.ToString()] : gstoryName;

			titleId = data.ContainsKey(MasterDao.KEY.title_id.ToString()) ?  Convert.ToInt32(data[MasterDao.KEY.title_id.ToString()]) : titleId;

			caption = data.ContainsKey(MasterDao.KEY.caption.ToString()) ? (string)data[MasterDao.KEY.caption.ToString()] : caption;
			
			thumnailFileName = data.ContainsKey(MasterDao.KEY.thumnail_file_name.ToString()) ? (string)data[MasterDao.KEY.thumnail_file_name.ToString()] : thumnailFileName;

			storyExchangeFlag = data.ContainsKey(MasterDao.KEY.story_exchange_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.story_exchange_flag.ToString()]) : storyExchangeFlag;

			point = data.ContainsKey(MasterDao.KEY.point.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.point.ToString()]) : point;

			beforePoint = data.ContainsKey(MasterDao.KEY.before_point.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.before_point.ToString()]) : beforePoint;

			nextStoryPoint = data.ContainsKey(MasterDao.KEY.next_gstory_exchange_point_number.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.next_gstory_exchange_point_number.ToString()]) : nextStoryPoint;

			exchangeItemId = data.ContainsKey(MasterDao.KEY.exchange_item_id.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.exchange_item_id.ToString()]) : exchangeItemId;

			chapterExchangeFlag = data.ContainsKey(MasterDao.KEY.chapter_exchange_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.chapter_exchange_flag.ToString()]) : chapterExchangeFlag;

			chapterPoint = data.ContainsKey(MasterDao.KEY.chapter_point.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.chapter_point.ToString()]) : chapterPoint;
			
			chapterExchangeItemId = data.ContainsKey(MasterDao.KEY.chapter_exchange_item_id.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.chapter_exchange_item_id.ToString()]) : chapterExchangeItemId;

			releaseFlag = data.ContainsKey(MasterDao.KEY.release_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.release_flag.ToString()]) : releaseFlag;

			chapterNo = data.ContainsKey(MasterDao.KEY.chapter_no.ToString()) ? (string)data[MasterDao.KEY.chapter_no.ToString()] : chapterNo;

			scriptId = data.ContainsKey(MasterDao.KEY.script_id.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.script_id.ToString()]) : scriptId;

			scenarioId = data.ContainsKey(MasterDao.KEY.scenario_id.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.scenario_id.ToString()]) : scenarioId;

			gstoryId = data.ContainsKey(MasterDao.KEY.gstory_id.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.gstory_id.ToString()]) : gstoryId;

			memberFreeFlag = data.ContainsKey(MasterDao.KEY.member_free_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.member_free_flag.ToString()]) : memberFreeFlag;

			noSubscriptionExchangeFlag = data.ContainsKey(MasterDao.KEY.no_subscription_exchange_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.no_subscription_exchange_flag.ToString()]) : noSubscriptionExchangeFlag;

			rewardFlag = data.ContainsKey(MasterDao.KEY.reward_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.reward_flag.ToString()]) : rewardFlag;

			firstExchangeStoryFlag = data.ContainsKey(MasterDao.KEY.first_exchange_story_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.first_exchange_story_flag.ToString()]) : firstExchangeStoryFlag;

			beginnerItemSaleFlag = data.ContainsKey(MasterDao.KEY.beginner_item_sale_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.beginner_item_sale_flag.ToString()]) : beginnerItemSaleFlag;

			chapterRewardFlag = data.ContainsKey(MasterDao.KEY.chapter_reward_flag.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.chapter_reward_flag.ToString()]) : chapterRewardFlag;

			// The fallback goes through the TimeSaleFlag property, which returns this same field.
			timeSaleFlag = data.ContainsKey(MasterDao.KEY.time_sale_flag.ToString()) ? Convert.ToBoolean(data[MasterDao.KEY.time_sale_flag.ToString()]) : TimeSaleFlag;
			
			timeSaleLimit = data.ContainsKey(MasterDao.KEY.sale_time_limit.ToString()) ? (string)data[MasterDao.KEY.sale_time_limit.ToString()] : timeSaleLimit;

			timeSaleLimitNow = data.ContainsKey(MasterDao.KEY.sale_time_limit_now.ToString()) ? (string)data[MasterDao.KEY.sale_time_limit_now.ToString()] : timeSaleLimitNow;

			saleBeforePoint = data.ContainsKey(MasterDao.KEY.sale_before_point.ToString()) ? Convert.ToInt32(data[MasterDao.KEY.sale_before_point.ToString()]) : saleBeforePoint;

			//クーポン情報
			if(data.ContainsKey(MasterDao.KEY.story_coupon_list.ToString())){
				// The coupon list is replaced as a whole, never appended to. A value that is not a
				// JSON object becomes null through as and keeps the existing list.
				Dictionary<string, object> val = data[MasterDao.KEY.story_coupon_list.ToString()] as Dictionary<string, object>;
				
				if (val != null) {
					couponInfoList = new List<CouponCheckDto>(val.Count);
					foreach (KeyValuePair<string, object> kvp in val) {
						IDictionary<string, object> dic = kvp.Value as IDictionary<string, object>; 
						// Only the values of story_coupon_list are used; each entry's key is
						// ignored.
						couponInfoList.Add(new CouponCheckDto(dic));
					}
				}
			}
		}
	}

	/// <summary>
	/// One coupon checked at story end. It parses like CouponInfoDto but has no hours or minutes
	/// limit, and all its keys are required.
	/// </summary>
	public class CouponCheckDto {
		
  		private int mGetItemId;

		private int couponType;

		private string name;

		private int count;

		private string startDate;

		private string endDate;

		private string imageUrl;

		public int MGetItemId
		{
			get { return mGetItemId; }
		}

		public int CouponType
		{
			get { return couponType; }
		}
		
		public string Name
		{
			get { return name; }
		}

		public int Count
		{
			get { return count; }
		}

		public string StartDate
		{
			get { return startDate; }
		}

		public string EndDate
		{
			get { return endDate; }
		}

		public string ImageUrl
		{
			// Built on every read through SetPathUrl with the same m_coupon key and
			// image_file_name sub key as CouponInfoDto.
			get { return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name);}
		}

		/// <summary>
		/// Set by its initializer before the constructor body runs, so the substituted start date
		/// is this object's creation time.
		/// </summary>
		private DateTime nowDate = DateTime.Now;

		public CouponCheckDto(IDictionary<string, object> data)
        {
       		mGetItemId = Convert.ToInt32(data[MasterDao.KEY.m_get_item_id.ToString()]);

			couponType = Convert.ToInt32(data[MasterDao.KEY.coupon_type.ToString()]);

			name = (string)data[MasterDao.KEY.name.ToString()];

			count = Convert.ToInt32(data[MasterDao.KEY.count.ToString()]);

			//無期限クーポンはstart_dateが0000-00-00だが現在日付を使用する。
			startDate = (string)data[MasterDao.KEY.start_date.ToString()] == "0000-00-00 00:00:00" ?  nowDate.ToString() : (string)data[MasterDao.KEY.start_date.ToString()];

			endDate = (string)data[MasterDao.KEY.end_date.ToString()];

			imageUrl = (string)data[MasterDao.KEY.image_url.ToString()];
		} 
	}

	/// <summary>
	/// Sends a story rating and keeps the status returned by the server.
	/// </summary>
	public class StoryRatingRegistDao {

		/// <summary>
		/// Keeps the last status received; 0 until a response arrives, and unchanged after an empty
		/// response.
		/// </summary>
		private static int ratingStatus;

		public static int RatingStatus
		{
			get { return ratingStatus; }
		}

		/// <summary>
		/// Has no done flag, so every call sends the request again.
		/// </summary>
		public static IEnumerator Using(Dictionary<string, object> sendDic) {

			string responseData = "";
			var process = CommonWebRequest.Api("/api/story_rating_regist_api.php", sendDic, response => { responseData = response; });
			while (process.MoveNext()) {
				yield return null;
			}

			if(string.IsNullOrEmpty(responseData)) {
				yield break;
			}

			// The response must be a JSON object. rating_status is looked up by its literal name
			// rather than through MasterDao.KEY, and a missing key throws.
			IDictionary<string, object> dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
			ratingStatus = Convert.ToInt32(dic["rating_status"]);
		}
	}
	
	/// <summary>
	/// Loads one page of reviews and the player's own review into static fields. It derives from
	/// MonoBehaviour, but every member is static.
	/// </summary>
	public class StoryReviewListDao : MonoBehaviour {
		/// <summary>
		/// Once true, Using returns at once without a request until Reset clears it.
		/// </summary>
		private static bool isDone = false;

        //レポートステータス
        public const int REPORT_STATUS_POSTING = 1;
        public const int REPORT_STATUS_JUDGE = 2;
        public const int REPORT_STATUS_REJECT = 3;

		private static IList<StoryReviewListDto> reviewList;
		/// <summary>
		/// Never null, because init fills in an empty list.
		/// </summary>
		public static IList<StoryReviewListDto> ReviewList
		{
			get { init();return reviewList; }
		}

		/// <summary>
		/// 0 until a response includes max_page, and reset to 0 at the start of each load.
		/// </summary>
		private static int maxPage;

		public static int MaxPage
		{
			get { return maxPage; }
		}

		/// <summary>
		/// Kept as the raw dictionary from my_review rather than turned into a review object.
		/// </summary>
		private static IDictionary<string, object> ownReviewDic;
		
		public static IDictionary<string, object> OwnReviewDic
		{
			get { init(); return ownReviewDic; }
		}

		/// <summary>
		/// Replaces only null fields, so loaded data is never cleared here.
		/// </summary>
		private static void init() {
			if(reviewList == null) {
				reviewList = new List<StoryReviewListDto>();
			}
			if(ownReviewDic == null) {
				ownReviewDic = new Dictionary<string, object>();
			}
		}

		/// <summary>
		/// callback is passed only as the request's error callback and is not called on success; a
		/// null sendDic is passed through unchanged.
		/// </summary>
		public static IEnumerator Using(Dictionary<string, object> sendDic = null, Action callback = null) {

			if(isDone) {
				yield break;
			}

			// Previous results are cleared before the request, so during the request and after an
			// empty response readers see an empty list and a MaxPage of 0.
			maxPage = 0;
			reviewList = new List<StoryReviewListDto>();
			ownReviewDic = new Dictionary<string, object>();

			string responseData = "";
			var process = CommonWebRequest.Api("/api/review_list_api.php", sendDic, response => { responseData = response; }, errorCallback:callback);
			while (process.MoveNext()) {
				yield return null;
			}

			// An empty response returns before isDone is set, so the next Using call will request
			// again.
			if(string.IsNullOrEmpty(responseData)) {
				yield break;
			}

			Dictionary<string, object> dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

			// Only KeyNotFoundException is caught. Other errors, such as a review_list element
			// that is not a dictionary failing the foreach cast, leave the coroutine with isDone
			// still false.
			try
			{
				if(dic != null) {

					if(dic.ContainsKey(MasterDao.KEY.review_list.ToString()) && dic[MasterDao.KEY.review_list.ToString()] != null) {
						
						// review_list must be a JSON array; any other shape gives null, and the
						// list stays empty.
						IList voiceList = dic[MasterDao.KEY.review_list.ToString()] as IList;
						if (voiceList != null) {
							reviewList = new List<StoryReviewListDto>(voiceList.Count);
							foreach (IDictionary<string, object> data in voiceList) {
								reviewList.Add(new StoryReviewListDto(data));
							}
						}
					}

					if(dic.ContainsKey(MasterDao.KEY.max_page.ToString()) && dic[MasterDao.KEY.max_page.ToString()] != null) {
						maxPage = Convert.ToInt32(dic[MasterDao.KEY.max_page.ToString()]);
					}

					if(dic.ContainsKey(MasterDao.KEY.my_review.ToString()) && dic[MasterDao.KEY.my_review.ToString()] != null) {
						// A my_review value that is not a JSON object leaves null here; the
						// OwnReviewDic getter then swaps in an empty dictionary.
						ownReviewDic = dic[MasterDao.KEY.my_review.ToString()] as IDictionary<string, object>; 
					}
				}

				isDone = true;
			}
			catch(KeyNotFoundException ex) {
				Debug.LogError ("データ取得失敗（インターフェースが異なる）");
				Debug.LogError (ex.StackTrace);
			}
			// Set even after a caught KeyNotFoundException, so a response with missing keys still
			// blocks reloads until Reset.
			isDone = true;
		}

		/// <summary>
		/// Allows the next Using call to send a request again; the loaded list, page count and own
		/// review stay as they are until then.
		/// </summary>
		public static void Reset() {
			isDone = false;
		}
	}
