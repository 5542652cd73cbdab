/*
 * Shows the recommended-review section: a header, a banner image, and one cloned row per review
 * held in HomeRecommendDao. SetHomeBanner must run first because it stores the parent table and
 * the popup label. It also hides the whole widget, which CreateBanner makes visible once the rows
 * exist. Each row wires its own handlers: the image and "Read" open the story detail and log a
 * review search, the next button expands the comment and pushes later rows down, and the favorite
 * button toggles the favorite through the server. Favorite buttons are kept by story id so that
 * changes made in popups can be copied back when they close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// おすすめ診断表示クラス
/// </summary>
public class HomeRecommendContainer : IHomeBanner {
	//デフォルトのコメント行
	private const int DEFAULT_COMMENT_LINE = 2;
	//デフォルトのコメントサイズ
	private const int DEFAULT_COMMENT_SIZE = 36;
	//ポップアップに出す時のラベ
	private string popupDisplayLabel;
	//生成済みか
	private bool isCreateStart;
	//親テーブルの情報
	private UITable parentTable;

	/// <summary>
	/// バナー画像、ヘッダー等を受け取りセットしていく
	/// それぞれのコンポーネントのメソッドが呼ばれる
	/// </summary>
	/// <param name="displayLabel">ヘッダー</param>
	/// <param name="imagePath">バナーの画像パス</param>
	/// <param name="iconImagePath">正体不明…</param>
	/// <param name="table">生成画像を追加する親オブジェクトを受け取る</param>
	public void SetHomeBanner(string displayLabel, string imagePath, string iconImagePath, UITable table) {
		// Needed later by CreateBanner and OnTapNextButton, which reposition the outer table
		// whenever this section's height changes.
		parentTable = table;
		popupDisplayLabel = displayLabel;
		//「オススメ診断」の方に表示するラベが空白ではなければ
		if( displayLabel != "" ){//空白だとてくすちゃ縮まない
			//displayLabelを表示する
			transform.Find( "ContentHeader/Label" ).GetComponent<UILabel>().text = displayLabel;
		}
		else{
			//非表示にする
			transform.Find( "ContentHeader" ).gameObject.SetActive( false );
		}

		//バナーに受け取ったURLの画像を取得し表示する
		transform.Find( "Banner" ).gameObject.AddComponent<LazyLoadTexture>().SetUrl( imagePath, delegate (Texture2D texture) {
			//バナーの大きさを画像の大きさに変更する
			var width = texture.width;
			var height = texture.height;

			// The banner takes the texture's pixel size, so a 640×200 image gives a 640×200
			// widget.
			transform.Find( "Banner" ).GetComponent<UITexture>().mainTexture = texture;
			transform.Find( "Banner" ).GetComponent<UITexture>().width = width;
			transform.Find( "Banner" ).GetComponent<UITexture>().height = height;
			transform.Find( "Banner" ).GetComponent<TweenAlpha>().enabled = true;
		} );

		//バナーが表示されるまでは透明にしておく
		transform.GetComponent<UIWidget>().alpha = 0;

		// Runs immediately, without waiting for the banner image to load.
		CreateBanner();
	}

	private void CreateBanner() {
		// With no reviews, nothing is built and the section keeps alpha 0, so it stays invisible.
		if( HomeRecommendDao.RecommendReviewHomeList != null && HomeRecommendDao.RecommendReviewHomeList.Count > 0 ) {
			int index = 0;
			foreach( RecommendReviewListDto dto in HomeRecommendDao.RecommendReviewHomeList ) {
				GameObject createObject;
				MTitleDto titleDto = MasterDao.MTitleDao.GetDto( dto.TitleId );
				if( titleDto != null ) {
					// Reviews whose title is missing from the master are skipped without raising
					// index. As a result, index counts only the rows that are built and row names
					// run 1, 2, 3 and so on.
					createObject = Instantiate( transform.Find( "Table/Base" ).gameObject, transform.Find( "Table" ) );
					GameObject comment = createObject.transform.Find( "ReviewComment" ).gameObject;
					createObject.name = ( index + 1 ).ToString();

					string storyIconUrl = dto.StoryIconUrl;
					createObject.AddComponent<LazyLoadTexture>().SetUrl( storyIconUrl, delegate ( Texture2D texture ) {
						createObject.transform.Find( "Loading" ).gameObject.SetActive( false );
						createObject.transform.Find( "Texture" ).GetComponent<UITexture>().mainTexture = texture;
					} );
					int gstoryId = dto.GstoryId;
					int reviewId = dto.StoryReviewId;
					int revieType = dto.ReviewGetType;
					SetEventStoryImage( createObject, gstoryId, reviewId, revieType );

					createObject.transform.Find( "Read/Label" ).GetComponent<UILabel>().text = Message.HomeRecommendPopupRead;

					createObject.transform.Find( "TitleLogo" ).gameObject.AddComponent<LazyLoadTexture>().SetUrl( titleDto.ImgUrl, delegate ( Texture2D texture ) {
						createObject.transform.Find( "TitleLogo" ).GetComponent<UITexture>().mainTexture = texture;
					} );

					createObject.transform.Find( "StoryTitle" ).gameObject.GetComponent<UILabel>().text = dto.StoryTitle;

					createObject.transform.Find( "LikeCount" ).gameObject.GetComponent<UILabel>().text = string.Format( Message.Like + " {0}", System.Convert.ToString( dto.LikeCount ) );
					//The size of ThumbsUP moves in the digit of LikeCount
					int logCount = 1;
					// The icon moves left 8 units per value of logCount. With 0 likes, logCount
					// stays 1 (8 units); 1–9 likes give 0; 10–99 give 1 (8 units); 100–999 give 2
					// (16 units).
					if( dto.LikeCount > 0 ) {
						logCount = ( int ) Mathf.Log10( dto.LikeCount );
					}
					GameObject likeIcon = createObject.transform.Find( "LikeIcon" ).gameObject;
					likeIcon.transform.localPosition = new Vector3( likeIcon.transform.localPosition.x - ( 8 * logCount ), likeIcon.transform.localPosition.y, likeIcon.transform.localPosition.z );

					SetReviewPanel( createObject, dto.RatingNumber );

					string reviewTitle = dto.ReviewTitle;
					createObject.transform.Find( "ReviewTitle" ).GetComponent<UILabel>().text = reviewTitle;

					string reviewComment = dto.ReviewComment;
					createObject.transform.Find( "ReviewComment" ).GetComponent<UILabel>().text = reviewComment;

					//Next buttonのon ¥off
					float height = comment.GetComponent<UIWidget>().localSize.y;
					// The height is read before the two-line limit is applied, so it is the full
					// comment's height. When it exceeds 36, the next button is shown and that
					// height is bound to it.
					comment.GetComponent<UILabel>().maxLineCount = DEFAULT_COMMENT_LINE;
					if( height > DEFAULT_COMMENT_SIZE ) {
						GameObject nextButton = createObject.transform.Find( "NextButton" ).gameObject;
						nextButton.transform.Find( "Label" ).GetComponent<UILabel>().text = Message.StoryReviewReadNext;
						nextButton.SetActive( true );
						SetEvenNextButton( nextButton, createObject, height, index );
					}
					// A flag of 1 means the story is already a favorite.
					if( dto.FavoriteFlag == 1 ) {
						createObject.transform.Find( "FavoriteButton/Label" ).GetComponent<UILabel>().text = Message.RemoveFromCart;
						createObject.transform.Find( "FavoriteButton/MarkSprite" ).GetComponent<UISprite>().spriteName = "story_detail_icon_pin_2";
					} else {
						createObject.transform.Find( "FavoriteButton/Label" ).GetComponent<UILabel>().text = Message.AddToCart;
						createObject.transform.Find( "FavoriteButton/MarkSprite" ).GetComponent<UISprite>().spriteName = "story_detail_icon_pin_1";
					}
					EventDelegate eventDelegate = new EventDelegate( this, "OnFavoriteEvent" );
					// The parameter order must match OnFavoriteEvent: current flag, story id,
					// button object.
					eventDelegate.parameters[0].value = dto.FavoriteFlag;
					eventDelegate.parameters[1].value = dto.GstoryId;
					eventDelegate.parameters[2].value = createObject.transform.Find( "FavoriteButton" ).gameObject;
					createObject.transform.Find( "FavoriteButton" ).GetComponent<UIEventTrigger>().onClick.Add( eventDelegate );

					// Add for showing favorite botton upon back is pushed
					homeFavoriteObjectDic[dto.GstoryId] = createObject.transform.Find( "FavoriteButton" ).gameObject;

					createObject.SetActive( true );
					index++;
				}
			}

			// The template row is hidden only after every clone has been made from it. The inner
			// table is laid out before the parent table so that the parent sees this section's
			// final height.
			transform.Find( "Table/Base" ).gameObject.SetActive( false );
			transform.Find( "Table" ).GetComponent<UITable>().Reposition();

			//generate finished
			//updata tabel layout
			parentTable.Reposition();
			//バナーを表示する
			transform.GetComponent<UIWidget>().alpha = 1;
		}
	}

	/// <summary>
	/// もっと見る用
	/// </summary>
	/// <param name="nextButton">もっと見るボタン</param>
	/// <param name="createObject">このレイアウト</param>
	/// <param name="hight"></param>
	/// <param name="index"></param>
	public void SetEvenNextButton( GameObject nextButton, GameObject createObject, float hight, int index ) {
		// The bound values are fixed at wiring time: the full comment height and the row's index.
		EventDelegate eventDelegate = new EventDelegate( this, "OnTapNextButton" );
		eventDelegate.parameters[0].value = nextButton;
		eventDelegate.parameters[1].value = createObject;
		eventDelegate.parameters[2].value = hight;
		eventDelegate.parameters[3].value = index;
		nextButton.transform.GetComponent<UIEventTrigger>().onClick.Add( eventDelegate );
	}

	/// <summary>
	/// もっと見るボタンを押した時の処理
	/// </summary>
	/// <param name="nextButton"></param>
	/// <param name="createObject"></param>
	/// <param name="height"></param>
	/// <param name="index"></param>
	private void OnTapNextButton( GameObject nextButton, GameObject createObject, float height, int index ) {
		//Comment max size to 0
		createObject.transform.Find( "ReviewComment" ).GetComponent<UILabel>().maxLineCount = 0;

		//Next Button off
		createObject.transform.Find( "NextButton" ).gameObject.SetActive( false );

		//Date Line Date moved
		UnityEngine.Vector3 linePos = createObject.transform.Find( "Line" ).localPosition;
		UnityEngine.Vector3 datePos = createObject.transform.Find( "Date" ).localPosition;

		// The extra height is the full comment height minus 36. For a 90-unit comment this gives
		// 54, so every later row moves down 54, and this row's line and date also move down 54.
		float cellHight = height - DEFAULT_COMMENT_SIZE;

		//Cell below this one size down~~~
		int i = 0;
		// Rows are matched by their position in GetChildList against the index bound when the
		// button was wired.
		foreach( Transform item in transform.Find( "Table" ).gameObject.GetComponent<UITable>().GetChildList() ) {
			UnityEngine.Vector3 cellPos = item.localPosition;
			if( i > index ) {
				cellPos.y -= cellHight;
				item.localPosition = cellPos;
			}
			//この下の線
			if( i == index ) {
				linePos.y -= cellHight;
				createObject.transform.Find( "Line" ).localPosition = linePos;
				datePos.y -= cellHight;
				createObject.transform.Find( "Date" ).localPosition = datePos;

				createObject.transform.Find( "ReviewComment" ).GetComponent<UIWidget>().ResizeCollider();
				BoxCollider col = createObject.transform.Find( "ReviewComment" ).GetComponent<BoxCollider>();
				// After ResizeCollider fits the expanded label, the collider is given a fixed
				// width of 480 centered at x 60.
				col.center = new Vector3( 60f, col.center.y, 0f );
				col.size = new Vector3( 480f, col.size.y, 0f );
			}
			i++;
		}
		transform.Find( "Table" ).GetComponent<UITable>().Reposition();
		parentTable.Reposition();
	}

	/// <summary>
	/// ストーリーをタップした時の処理を設定する
	/// </summary>
	/// <param name="createObject">自身のレイアウト</param>
	/// <param name="storyId">ストーリーID</param>
	/// <param name="reviewId">レビューID</param>
	/// <param name="revieType">Review_get_type</param>
	private void SetEventStoryImage( GameObject createObject, int storyId, int reviewId, int revieType ) {
		// The parameter order matches ShowPopupStoryDetail: story id, review id, review get type.
		// The same delegate goes on both the image and "Read".
		EventDelegate eventDelegate = new EventDelegate( this, "ShowPopupStoryDetail" );
		eventDelegate.parameters[0].value = storyId;
		eventDelegate.parameters[1].value = reviewId;
		eventDelegate.parameters[2].value = revieType;
		createObject.transform.Find( "Texture" ).GetComponent<UIEventTrigger>().onClick.Add( eventDelegate );
		createObject.transform.Find( "Read" ).GetComponent<UIEventTrigger>().onClick.Add( eventDelegate );
	}

	private void ShowPopupStoryDetail( int storyId, int reviewId, int revieType ) {
		EventLogDao.SetStoryDetailRoute( EventLogDao.ROUTE_HOME_RECOMMEND_CONTAINER );
		// When the popup closes, favorites changed inside it are copied back through
		// FavoriteButtonUpdate. The search-history request starts right after the popup opens.
		CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/StoryDetailPopup" ), delegate() {
			FavoriteButtonUpdate();
		}).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup( storyId );
		StartCoroutine( ShowTask(storyId, reviewId, revieType));
	}

	public IEnumerator ShowTask( int storyId , int reviewId , int revieType) {
		var dictionary = new Dictionary<string, object>();
		dictionary.Add( "m_gstory_id", storyId );
		dictionary.Add( "u_story_review_id", reviewId);
		dictionary.Add( "review_get_type" , revieType );
		// Sends the story id, review id and get type, and waits for the request to finish. No
		// result is read here.
		yield return StartCoroutine( CommonWebRequest.Api( "/api/add_review_search_history_api.php", dictionary, null, true, null ) );
	}

	/// <summary>
	/// お手柄数に応じて★を白くする数を変える
	/// </summary>
	/// <param name="createObject"></param>
	/// <param name="score"></param>
	private void SetReviewPanel( GameObject createObject, float score) {
		// One star per child, Review1 to Review5, compared against indexes 0 to 4.
		Transform reviewPanel = createObject.transform.Find( "ReviewPanel" );
		SetFillAmount( reviewPanel.Find( "Review1/Filled" ).GetComponent<UISprite>(), score, 0 );
		SetFillAmount( reviewPanel.Find( "Review2/Filled" ).GetComponent<UISprite>(), score, 1 );
		SetFillAmount( reviewPanel.Find( "Review3/Filled" ).GetComponent<UISprite>(), score, 2 );
		SetFillAmount( reviewPanel.Find( "Review4/Filled" ).GetComponent<UISprite>(), score, 3 );
		SetFillAmount( reviewPanel.Find( "Review5/Filled" ).GetComponent<UISprite>(), score, 4 );
	}

	private void SetFillAmount( UISprite sprite , float score ,int review) {
		float amount = 0;
		// Star n (counting from 0) is filled only when the score exceeds n, with no partial fill.
		// For example, 3.5 fills four stars and 3.0 fills three.
		amount = ( score > review ) ? 1 : 0;
		sprite.fillAmount = amount;
	}

	/* ------------------------
	 * Favorite
	 * ------------------------
	 */
	public void OnFavoriteEvent( int favoriteFlag, int gstoryId, GameObject buttonObject ) {
		// Run as a coroutine because the server call must finish before the button is updated.
		StartCoroutine( FavoriteTask( favoriteFlag, gstoryId, buttonObject ) );
	}

	private IEnumerator FavoriteTask( int favoriteFlag, int gstoryId, GameObject buttonObject ) {
		var paramaters = new Dictionary<string, object>();
		// The flag sent is the one bound when the handler was wired, which is the state before
		// this tap.
		paramaters.Add( "favorite_flag", favoriteFlag.ToString() );
		paramaters.Add( "gstory_id", gstoryId.ToString() );
		yield return StartCoroutine( FavoriteUpdateDao.Using( "/api/story_favorite_api.php", paramaters ) );
		
		//update button
		if( FavoriteUpdateDao.FavoriteFlag == 1 ) {
			buttonObject.transform.Find( "Label" ).GetComponent<UILabel>().text = Message.RemoveFromCart;
			buttonObject.transform.Find( "MarkSprite" ).GetComponent<UISprite>().spriteName = "story_detail_icon_pin_2";
		} else {
			buttonObject.transform.Find( "Label" ).GetComponent<UILabel>().text = Message.AddToCart;
			buttonObject.transform.Find( "MarkSprite" ).GetComponent<UISprite>().spriteName = "story_detail_icon_pin_1";
		}

		EventDelegate eventDelegate = new EventDelegate( this, "OnFavoriteEvent" );
		eventDelegate.parameters[0].value = FavoriteUpdateDao.FavoriteFlag;
		eventDelegate.parameters[1].value = gstoryId;
		eventDelegate.parameters[2].value = buttonObject;

		//remove before hander
		UIEventTrigger trigger = buttonObject.GetComponent<UIEventTrigger>();
		// The handler list is cleared first so that only the delegate carrying the new flag fires
		// on the next tap.
		trigger.onClick.Clear();
		trigger.onClick.Add( eventDelegate );
	}

	public void ShowHomeRecommendPopup() {
		// The session values are set before the popup opens. The layout id comes from
		// _homeLayoutDto, so SetLayoutData must have run beforehand.
		SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_OPEN_FLAG, 1);
		SessionData.Set<int>( SessionDataKey.HOME_RECOMMEND_POPUP_LAYOUT_ID, _homeLayoutDto.HomeLayoutId );
		//コールバックでpopupから帰ってきたときにフラグを見てお気に入ボタンの表示をかえる
		CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/Home/HomeRecommendPopup" ), delegate () {
			FavoriteButtonUpdate();
		} ).GetComponent<HomeRecommendPopup>().ShowPopup( popupDisplayLabel );
	}

	private void FavoriteButtonUpdate() {
		// The session dictionary maps each story id to its new flag. Ids with no button in this
		// section are skipped.
		Dictionary<int, int> dic = SessionData.Get<Dictionary<int, int>>(SessionDataKey.HOME_RECOMMEND_POPUP_FAVORITE_DIC, new Dictionary<int, int>());
		foreach( KeyValuePair<int, int> item in dic ) {
			if( homeFavoriteObjectDic.ContainsKey( item.Key ) == true ) {
				GameObject buttonObject = homeFavoriteObjectDic[item.Key];
				if( item.Value == 1 ) {
					buttonObject.transform.Find( "Label" ).GetComponent<UILabel>().text = Message.RemoveFromCart;
					buttonObject.transform.Find( "MarkSprite" ).GetComponent<UISprite>().spriteName = "story_detail_icon_pin_2";
				} else {
					buttonObject.transform.Find( "Label" ).GetComponent<UILabel>().text = Message.AddToCart;
					buttonObject.transform.Find( "MarkSprite" ).GetComponent<UISprite>().spriteName = "story_detail_icon_pin_1";
				}

				EventDelegate eventDelegate = new EventDelegate( this, "OnFavoriteEvent" );
				eventDelegate.parameters[0].value = item.Value;
				eventDelegate.parameters[1].value = item.Key;
				eventDelegate.parameters[2].value = buttonObject;

				//remove before hander
				UIEventTrigger trigger = buttonObject.GetComponent<UIEventTrigger>();
				trigger.onClick.Clear();
				trigger.onClick.Add( eventDelegate );
			}
		}
		// Deleted afterwards so the same changes are not applied again on the next close.
		SessionData.Delete( SessionDataKey.HOME_RECOMMEND_POPUP_FAVORITE_DIC );
	}

	//Favoriteボタンを生成したときにGstoryからボタンを探すのに使う連想配列を生成
	private Dictionary<int, GameObject> homeFavoriteObjectDic = new Dictionary<int, GameObject>();
}
