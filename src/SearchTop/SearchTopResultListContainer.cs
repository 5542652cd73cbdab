/*
 * Result list for one search category, with one instance per tab. On a completed search for its
 * own category, it copies the sent request and lays out the first page of items from
 * SearchResultDao._Stocker. On an error, or on a search for another category, it clears itself.
 * Scrolling down or the see-more button fetches the next page of ten with the copied request and
 * appends it, until an empty page marks the end. For the story category it can also show a
 * recommendation area built from SearchTagDao.RecommendGstoryIdList; this area takes the place of
 * the empty label and blocks paging while visible. After each display or clear it raises the
 * static OnDisplayed event with the item count.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SearchTop
{
	public class SearchTopResultListContainer : MonoBehaviour
	{
		const string PREFAB_PATH = "Prefabs/Scene/SearchTop/SearchResultListPopup";
		[SerializeField]
		UISprite		_Background;
		[SerializeField]
		UIGrid			_Grid;
		[SerializeField]
		UIScrollView	_ScrollView;
		[SerializeField]
		GameObject		_SeeMoreButton;

		[SerializeField]
		SearchResultDto.Category	_category;
		[SerializeField]
		UILabel			_HeaderLabel;
		[SerializeField]
		GameObject		_ItemPrefab;
		[SerializeField]
		GameObject		_EmptyLabel;
		Coroutine		_LineUpRoutine;
		/// <summary>
		/// Recommendation area objects. They are set only in the story container, and only when
		/// recommendations exist at Awake. recommendBase is the banner template that is cloned for
		/// each story.
		/// </summary>
		GameObject		recommendObject;
		GameObject		recommendEmptyLabel;
		GameObject		recommendGrid;
		GameObject		recommendBase;

		/// <summary>
		/// Set once a page comes back empty, so further paging requests stop. The next completed
		/// search for this category resets it.
		/// </summary>
		bool			_isOver;
		/// <summary>
		/// This container's own copy of the request, which ReadMore advances page by page.
		/// </summary>
		SearchResultDto.Send	_Send;
		APISTAT	m_moreStart;
		int		_dragvalueCount;
		/// <summary>
		/// Paging state. Setting it to displayFinish also resets _dragvalueCount to zero.
		/// </summary>
		APISTAT _moreStat {
			get {
				return this.m_moreStart;
			}
			set {
				if (value == APISTAT.displayFinish) {
					this._dragvalueCount = 0;
				}
				this.m_moreStart = value;
			}
		}
		/// <summary>
		/// Number of items created since the last Clear; it is reported through OnDisplayed.
		/// </summary>
		internal int _ListCount;

		public delegate void EventHandler(int list_count);
		/// <summary>
		/// Static, so subscribers hear from every container instance, including those clearing
		/// themselves for a category that is not current.
		/// </summary>
		public static event EventHandler OnDisplayed;

		/// <summary>
		/// Subscribes in Awake, so the scroll observer and scene controller singletons must be
		/// findable by then.
		/// </summary>
		void Awake(){
			MainScrollObserver.Singleton().OnScrollDown += SearchTopResultListContainer_OnScrollDown;
			SearchTopSceneController.Singleton().OnSearchComplete += SearchTopResultListContainer_OnSearchComplete;
			SearchTopSceneController.Singleton().OnSearchError += SearchTopResultListContainer_OnSearchError;
			//おすすめ作品エリア用オブジェクト取得
			if(_category == SearchResultDto.Category.gstory && SearchTagDao.RecommendGstoryIdList.Count > 0) {
				// The recommendation area is expected under a child named Recommend, with the
				// paths below inside it.
				recommendObject = this.transform.Find("Recommend").gameObject;

				Transform emptyLabelObj = recommendObject.transform.Find("recommendEmptyLabel");
				UILabel emptyLabel = emptyLabelObj.GetComponent<UILabel>();
				emptyLabel.text = "条件に合うストーリーがありません";
				Transform headerObject = recommendObject.transform.Find("ContentHeader/Label");
				UILabel label = headerObject.GetComponent<UILabel>();
				string headerText = "[000000]" + "最近読んだストーリーからおすすめ" + "[-]";
				label.text = headerText;
				SetBanner(SearchTagDao.RecommendGstoryIdList);
			}
		}

		void SearchTopResultListContainer_OnSearchError() {
			Clear();
			if(OnDisplayed != null) {
				OnDisplayed(_ListCount);
			}
		}

		void Start() {
			SetHeaderStr();
			SetEmptyStr();
			Clear();
		}

		/// <summary>
		/// Runs for every completed search. Only the container for the current category lays out
		/// results; the others stop any layout in progress and clear.
		/// </summary>
		void SearchTopResultListContainer_OnSearchComplete() {
			//カテゴリが一致しない場合は何もしない
			if(_category != SearchFormUI.Singleton()._CurrentCategory) {
				if(this._LineUpRoutine != null) {
					StopCoroutine(_LineUpRoutine);
				}
				Clear();
				if(OnDisplayed != null) {
					OnDisplayed(_ListCount);
				}

				return;
			}

			if(_Send == null) {
				_Send = new SearchResultDto.Send();
			}

			SearchResultDto.Send result = SearchTopSceneController._Send;
			//書き換えられないように取っておく
			SearchResultDto.Send.Copy(ref _Send, result);

			// A new search resets the end-of-list flag so paging can resume.
			this._isOver = false;

			if(this._LineUpRoutine != null) {
				StopCoroutine(_LineUpRoutine);
			}
			// Any layout still running from an earlier search is stopped first, so two layouts
			// never add items at once.
			_LineUpRoutine = StartCoroutine(LineUp());
		}

		void SetHeaderStr() {
			switch(_category) {
				case SearchResultDto.Category.title:
					this._HeaderLabel.text = "タイトル";
					break;
				case SearchResultDto.Category.gstory:
					this._HeaderLabel.text = "ストーリー";
					break;
				case SearchResultDto.Category.chara:
					this._HeaderLabel.text = "キャラ";
					break;
			}
		}

		void SetEmptyStr() {
			switch(_category) {
				case SearchResultDto.Category.title:
					_EmptyLabel.GetComponent<UILabel>().text = "条件に合うタイトルがありません";
					break;
				case SearchResultDto.Category.gstory:
					_EmptyLabel.GetComponent<UILabel>().text = "条件に合うストーリーがありません";
					break;
				case SearchResultDto.Category.chara:
					_EmptyLabel.GetComponent<UILabel>().text = "条件に合うキャラがありません";
					break;
			}
		}

		/// <summary>
		/// Lays out the first page: it clears, waits one frame, and gives up if the tab changed in
		/// the meantime. Items are read with the shared SearchTopSceneController._Send, not with
		/// this container's copy. OnDisplayed is raised one frame after Reposition.
		/// </summary>
		IEnumerator LineUp() {
			Clear();
			yield return null;

			if(_category != SearchFormUI.Singleton()._CurrentCategory) {
				yield break;
			}

			int createdListLength = 0;

			switch (_category) {
				case SearchResultDto.Category.title:
					createdListLength = SetTitlList();
					break;
				case SearchResultDto.Category.gstory:
					createdListLength = SetGStoryList();
					break;
				case SearchResultDto.Category.chara:
					createdListLength = SetCharaList();
					break;
			}

			// With no items, the empty label or recommendation area that Clear chose stays as it
			// is.
			if(createdListLength > 0) {
				//リストが1件あったら「おすすめ」と「条件に合う作品はありません」は非表示にする
				_EmptyLabel.SetActive(false);
				if(_category == SearchResultDto.Category.gstory && recommendObject != null) {
					recommendObject.SetActive(false);
				}
			}

			_Grid.Reposition();

			yield return null;

			if(OnDisplayed != null) {
				OnDisplayed(_ListCount);
			}
		}
		/// <summary>
		/// Resets the count, parks the see-more button, chooses which placeholder shows, and
		/// destroys every result item under the grid. For the story container, the recommendation
		/// area is shown and the empty label hidden while recommendations exist; otherwise the
		/// empty label shows.
		/// </summary>
		void Clear() {
			_ListCount = 0;
			RemoveSeeMoreButton();
			if(_category == SearchResultDto.Category.gstory && recommendObject != null) {
				//読んだストーリーから作るおすすめリストがゼロなら出さない
				if(SearchTagDao.RecommendGstoryIdList.Count > 0) {
					recommendObject.SetActive(true);
					_EmptyLabel.SetActive(false);
				} else {
					recommendObject.SetActive(false);
					_EmptyLabel.SetActive(true);
				}
			} else {
				//gstory以外では「条件に合う作品はありません」を常に表示
				_EmptyLabel.SetActive(true);
			}

			var rs = _Grid.GetComponentsInChildren<SearchTopResultItem>();
			if(rs != null && rs.Length != 0) {
				foreach(SearchTopResultItem r in rs) {
					UnityEngine.Object.Destroy(r.gameObject);
				}
			}


			_Grid.Reposition();
		}
		/// <summary>
		/// Moves the see-more button into the grid at unit scale and shows it. RemoveSeeMoreButton
		/// parks it back under this container, hidden.
		/// </summary>
		void AddSeeMoreButton() {
			_SeeMoreButton.transform.parent = _Grid.transform;
			_SeeMoreButton.transform.localScale = Vector3.one;
			_SeeMoreButton.SetActive(true);
		}

		void RemoveSeeMoreButton() {
			_SeeMoreButton.transform.parent = gameObject.transform;
			_SeeMoreButton.SetActive(false);
		}


		/// <summary>
		/// Returns the number of title items created, or 0 when the stocker has none for the shared
		/// request.
		/// </summary>
		int SetTitlList() {
			List<SearchResultDto.Title>	titles = SearchResultDao._Stocker.GetTitleListRange(SearchTopSceneController._Send);

			if(titles == null || titles.Count == 0) {
				return 0;
			}
			foreach(SearchResultDto.Title dto in titles) {
				CreateTitleItem(dto);
			}

			return titles.Count;
		}

		int SetGStoryList() {
			List<SearchResultDto.Gstory>	gstories = SearchResultDao._Stocker.GetGStoryListRange(SearchTopSceneController._Send);

			if(gstories == null || gstories.Count == 0) {
				return 0;
			}
			foreach(SearchResultDto.Gstory dto in gstories) {
				CreateGstoryItem(dto);
			}

			return gstories.Count;
		}

		int SetCharaList() {
			List<SearchResultDto.Chara>	charas = SearchResultDao._Stocker.GetCharaListRange(SearchTopSceneController._Send);

			if(charas == null || charas.Count == 0) {
				return 0;
			}
			foreach(SearchResultDto.Chara dto in charas) {
				CreateCharaItem(dto);
			}

			return charas.Count;
		}

		public void Button_SeeMore() {
			StartCoroutine(ReadMore());
		}

		/// <summary>
		/// Scroll-down paging applies only to the container of the current category.
		/// </summary>
		void SearchTopResultListContainer_OnScrollDown() {
			//カテゴリ合ってないなら何もしない
			if(_category != SearchFormUI.Singleton()._CurrentCategory) {
				return;
			}

			StartCoroutine(ReadMore());
		}
		/// <summary>
		/// Appends the next page. The copy's offset rises by ten while the limit stays ten, so the
		/// first search reads from 0 and later pages from 10, 20 and so on. It does nothing while
		/// the recommendation area is visible, and only marks the state finished once _isOver is
		/// set. After the request and the append, it tells the scroll observer that the scroll-down
		/// was handled.
		/// </summary>
		IEnumerator ReadMore() {
            if (recommendObject != null && recommendObject.activeSelf)
              //おすすめ欄を表示中ならさらに読み込まない
                yield break;

            if (_isOver)
            {
                this._moreStat = APISTAT.displayFinish;

                yield break;
            }

            this._moreStat = APISTAT.apiStart;
            _Send.category = _category;
			_Send.limit_min = _Send.limit_min + 10;//加10
			_Send.limit_max = 10;
            // Waits for the DAO to fetch the page before AddList reads it from the stocker.
            yield return this.StartCoroutine(SearchResultDao.Using(_Send, this));
            this._moreStat = APISTAT.apiComplete;
            this.MoreDisplay();
            this._moreStat = APISTAT.displayFinish;
            MainScrollObserver.Singleton().CallBackedScrollDown();
        }

		/// <summary>
		/// Appends the fetched page; the state passes through displaying and ends at displayFinish.
		/// </summary>
		void MoreDisplay() {
			this._moreStat = APISTAT.displaying;

			AddList();
			this._moreStat = APISTAT.displayFinish;
		}

		void AddList() {
			switch (_category) {
				case SearchResultDto.Category.title:
					AddTitleList();
					break;
				case SearchResultDto.Category.gstory:
					AddGstoryList();
					break;
				case SearchResultDto.Category.chara:
					AddCharaList();
					break;
			};
			_Grid.Reposition();
		}

		void AddTitleList() {
			List<SearchResultDto.Title>	title = SearchResultDao._Stocker.GetTitleListRange(_Send);
			this.CreateTitleItems(title);
		}

		void AddGstoryList() {
			List<SearchResultDto.Gstory>	gstory = SearchResultDao._Stocker.GetGStoryListRange(_Send);
			this.CreateGStoryItems(gstory);
		}

		void AddCharaList() {
			List<SearchResultDto.Chara>	chara = SearchResultDao._Stocker.GetCharaListRange(_Send);
			this.CreateCharaItems(chara);
		}

		/// <summary>
		/// A null or empty page marks the end of the list instead of adding items.
		/// </summary>
		void CreateTitleItems(List<SearchResultDto.Title> list) {
			if(list == null || list.Count == 0) {
				this._isOver = true;
				return;
			}

			for(int i = 0; i < list.Count; i ++) {
				CreateTitleItem(list[i]);
			}
		}

		void CreateGStoryItems(List<SearchResultDto.Gstory> list) {
			if(list == null || list.Count == 0) {
				this._isOver = true;
				return;
			}

			for(int i = 0; i < list.Count; i ++) {
				CreateGstoryItem(list[i]);
			}
		}

		void CreateCharaItems(List<SearchResultDto.Chara> list) {
			if(list == null || list.Count == 0) {
				this._isOver = true;
				return;
			}

			for(int i = 0; i < list.Count; i ++) {
				CreateCharaItem(list[i]);
			}
		}

		/// <summary>
		/// Instantiates the shared item prefab under the grid, adds the title behaviour, fills it
		/// with the data and counts it in _ListCount. The story and chara versions below differ
		/// only in the component they add.
		/// </summary>
		GameObject CreateTitleItem(SearchResultDto.Title data) {
			GameObject item = UnityEngine.Object.Instantiate(_ItemPrefab);
			item.transform.parent = _Grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			SearchTopResultTitle title = item.AddComponent<SearchTopResultTitle>();
			title.Init<SearchResultDto.Title>(data);

			_ListCount++;
			return item;
		}

		GameObject CreateGstoryItem(SearchResultDto.Gstory data) {
			GameObject item = UnityEngine.Object.Instantiate(_ItemPrefab);
			item.transform.parent = _Grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			SearchTopResultGStory gstory = item.AddComponent<SearchTopResultGStory>();
			gstory.Init<SearchResultDto.Gstory>(data);

			_ListCount++;
			return item;
		}

		GameObject CreateCharaItem(SearchResultDto.Chara data) {
			GameObject item = UnityEngine.Object.Instantiate(_ItemPrefab);
			item.transform.parent = _Grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			SearchTopResultChara chara = item.AddComponent<SearchTopResultChara>();
			chara.Init<SearchResultDto.Chara>(data);

			_ListCount++;
			return item;
		}

		//おすすめ作品バナーを作る
		public void SetBanner(IList<int> gstoryList) {

			// Banners are cloned from BannerBase inside BannerGrid, one for each story id, in list
			// order.
			recommendGrid = recommendObject.transform.Find("BannerGrid").gameObject;
			recommendBase = recommendObject.transform.Find("BannerGrid/BannerBase").gameObject;

			if(recommendGrid == null)	return;

			foreach(int gstoryId in gstoryList) {
				CreateBanner(gstoryId);
			}
			// After cloning, the template is moved under this container and hidden, so it is
			// neither laid out nor shown as a banner.
			recommendBase.transform.parent = this.transform;
			recommendBase.SetActive(false);
		}
		
		/// <summary>
		/// Skips ids whose story or title master record is missing. Otherwise it clones the
		/// template, names the clone after the id, and fills its text and its two lazily loaded
		/// images.
		/// </summary>
		void CreateBanner(int gstoryId) {
			if(MasterDao.MGstoryDao.GetDto(gstoryId) == null)	return;
			int titleId = MasterDao.MGstoryDao.GetDto(gstoryId).TitleId;
			if(MasterDao.MTitleDao.GetDto(titleId) == null)	return;
			string gstoryImgUrl = MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl;
			string titleImgUrl = MasterDao.MTitleDao.GetDto(titleId).ImgUrl;
			string name = MasterDao.MGstoryDao.GetDto(gstoryId).Name;

			Color fontColor = GetColor("#0E143AFF");

			//バナー成形・アタッチ
			GameObject bannerObject = GameObject.Instantiate(recommendBase, recommendGrid.transform);
			bannerObject.name = gstoryId.ToString();

			// The click is bound to ShowPopupStoryDetail by name, with the id as its argument.
			// Renaming that method or changing its single int parameter breaks the banner click.
			EventDelegate ed = new EventDelegate(this, "ShowPopupStoryDetail");
			ed.parameters[0].value = gstoryId;
			bannerObject.GetComponent<UIEventTrigger>().onClick.Add(ed);

			//テキスト部分
			UILabel label = bannerObject.transform.Find("Text").GetComponent<UILabel>();
			label.text = name;
			label.color = fontColor;

			//イメージ
			bannerObject.AddComponent<LazyLoadTexture>().SetUrl(gstoryImgUrl, texture => {
				bannerObject.transform.Find("Loading").gameObject.SetActive(false);
				bannerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
				bannerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
			});

			//タイトルロゴ
			bannerObject.AddComponent<LazyLoadTexture>().SetUrl(titleImgUrl, texture => {
				bannerObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
			});
		}

		//おすすめ作品ポップアップ表示
		public void ShowPopupStoryDetail(int gstoryId) {
			Debug.Log("CLICK.STORYID:" + gstoryId.ToString());
			// Records this list as the route before opening the story detail popup for the clicked
			// id.
			EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_SEARCH_TOP_RESULT_LIST_CONTAINER);
			StoryDetailPopup storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>();
			storyDetailPopup.ShowStoryDetailPopup(gstoryId);
		}

		//Hex値返す処理
		Color GetColor(string colorCode) {
			Color color;
			// Parses an HTML-style hex string such as the RGBA one used in CreateBanner. The
			// returned bool is ignored, so the result is whatever TryParseHtmlString writes.
			ColorUtility.TryParseHtmlString(colorCode, out color);

			return color;
		}
	}
}
