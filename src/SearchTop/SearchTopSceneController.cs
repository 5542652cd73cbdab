/*
 * Scene entry point for search. It loads tags, validates and runs searches, and announces begin,
 * complete and error through its events. The request it sends is kept in the static _Send, which
 * the result containers read after OnSearchComplete.
 */
using System.Collections;
using UnityEngine;

namespace SearchTop{
	public class SearchTopSceneController : MonoBehaviour {
		public delegate void SceneEventHandler();
		public event SceneEventHandler	OnSearchBegin;
		public event SceneEventHandler	OnSearchComplete;
		public event SceneEventHandler	OnSearchError;

		static SearchTopSceneController _Instance;
		internal static SearchResultDto.Send		_Send;

		public static SearchTopSceneController Singleton() {
			if(_Instance == null) {
				_Instance = GameObject.FindObjectOfType<SearchTopSceneController>();
			}
			return _Instance;
		}

		void Awake() {
			_Instance = this;
			_Instance.gameObject.GetComponent<TweenAlpha>().PlayForward();
		}

		/// <summary>
		/// Waits for the tag list to load before laying out the tag buttons.
		/// </summary>
		IEnumerator Start() {
			SearchResultDao.init(this);
			yield return StartCoroutine(SearchTagDao.Using());

			var tagContainer = UIController.Singleton()._TagListContainer;
			tagContainer.LineUp();
		}

		public void Search(string search_words, SearchResultDao.SortOrderPair orders, SearchResultDto.Category category) {
			// Strings of one character or less raise OnSearchError, which makes the listeners
			// clear their results. For example, an empty form sends " ".
			if(string.IsNullOrEmpty(search_words) || search_words.Length <= 1) {
				if(OnSearchError != null) {
					OnSearchError();
				}
				return;
			}
			StartCoroutine(Search_core(search_words, orders, category));
			//ログ送信用
			string result = "|word=" + search_words + "|category=" + category + "|";
			StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SEARCH, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "", result));

		}

		/// <summary>
		/// Every new search restarts at offset 0 with a page of ten. The containers copy _Send and
		/// advance their own offset from there.
		/// </summary>
		IEnumerator Search_core(string search_words, SearchResultDao.SortOrderPair orders, SearchResultDto.Category category) {
			if(OnSearchBegin != null) {
				OnSearchBegin();
			}

			if(_Send == null) {
				_Send = new SearchResultDto.Send();
			}
			_Send.SetWords(search_words);
			_Send.limit_min = 0;
			_Send.limit_max = 10;
			_Send.order_type = orders.orderType;
			_Send.sort_type = orders.sortType;
			_Send.category  = category;

			yield return StartCoroutine(SearchResultDao.Using(_Send, this));

			if(OnSearchComplete != null) {
				OnSearchComplete();
			}
		}

		void OnDestroy() {
			SearchResultDao.Clear();
		}

	}
}
