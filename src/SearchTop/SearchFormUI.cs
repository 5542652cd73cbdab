/*
 * Search form for the search top scene. It keeps the selected tags, the free-word input, the sort
 * order and the active category tab, and turns them into a query string for
 * SearchTopSceneController.Search. Tag taps arrive through the static TagButtonItem.OnTagSelected
 * event, and tab buttons and the sort popup call the public handlers; most of these end in
 * SubmitSearch. When a search completes, the form rebuilds its tag list and input text from the
 * request that was sent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SearchTop {
	public class SearchFormUI : MonoBehaviour {
		/// <summary>
		/// SwitchSubTab raises this with the newly active category. The form subscribes to it
		/// itself in Start, to reset the scroll position.
		/// </summary>
		public delegate void SubTabHandler(SearchResultDto.Category category);
		public SubTabHandler OnSubTabSwitched;
		[System.Serializable]
		public struct SubTab {
			public UILabel label;
			public UILabel label_Inactive;
			public GameObject TabActive;
			public GameObject TabInActive;
			public SearchResultDto.Category category;
			public SearchTopResultListContainer container;

			public void Init() {
				switch (category) {
					case SearchResultDto.Category.title:
						label.text = "タイトル";
						label_Inactive.text = "タイトル";
						break;
					case SearchResultDto.Category.gstory:
						label.text = "ストーリー";
						label_Inactive.text = "ストーリー";
						break;
					case SearchResultDto.Category.chara:
						label.text = "キャラ";
						label_Inactive.text = "キャラ";
						break;
				}
			}
			/// <summary>
			/// Only the tab whose category matches the selected one shows its active visuals and
			/// its container. SwitchSubTab calls this on all three tabs.
			/// </summary>
			public void Switch(SearchResultDto.Category selectedCategory) {
				if (selectedCategory == category) {
					TabActive.SetActive(true);
					TabInActive.SetActive(false);
					container.gameObject.SetActive(true);
				} else {
					TabActive.SetActive(false);
					TabInActive.SetActive(true);
					container.gameObject.SetActive(false);
				}
			}
		}
		private static SearchFormUI _Instance;

		[SerializeField]
		UIInput					_InputField;
		[SerializeField]
		UIPopupList				_popUpList;
		/// <summary>
		/// Tags that are currently part of the query, in the order they were added; TagsToString
		/// joins them.
		/// </summary>
		List<SearchTagDto.Tag>	_tagStack;
		SearchResultDao.SortOrderPair _sortOrder;
		[SerializeField]
		SubTab					_tab_title;
		[SerializeField]
		SubTab					_tab_story;
		[SerializeField]
		SubTab					_tab_chara;
		[SerializeField]
		internal SearchResultDto.Category	_CurrentCategory;

		const float				_waitTime = 1.5f;
		float					_timer;
		Coroutine				_timerTask;
		internal bool			_Busy;
		bool					_initedSubTab = false;
		int						_popupListCallCount = 0;

		/// <summary>
		/// Returns the instance cached by Awake, or searches the scene for one if Awake has not run
		/// yet.
		/// </summary>
		public static SearchFormUI Singleton() {
			if (_Instance == null) {
				_Instance = GameObject.FindObjectOfType<SearchFormUI>();
			}
			return _Instance;
		}

		void OnEnable() {
			TagButtonItem.OnTagSelected += TagButtonItem_OnTagSelected;
		}
		void OnDisable() {
			TagButtonItem.OnTagSelected -= TagButtonItem_OnTagSelected;
		}

		/// <summary>
		/// Rebuilds the form from the request just sent. Each sent tag whose text equals a known
		/// tag's name goes back into _tagStack; every other tag and free word is joined by spaces
		/// into the input. Example: tags "A" and "x", with only "A" known, and free word "y" give a
		/// stack of [A] and input "x y".
		/// </summary>
		void SearchFormUI_OnSearchComplete() {
			SearchResultDto.Send send = SearchResultDao._Dto.m_Send;
			string words = "";
			_tagStack.Clear();

			bool isTag = false;
			foreach(var word in send.tags) {
				isTag = false;
				foreach(var dtoTag in SearchTagDao._Dto.m_Response._tags) {
					if(word == dtoTag.name) {
						isTag = true;
						_tagStack.Add(dtoTag);
					}
				}
				if(!isTag) {
					if(words.Length > 0) {
						words += " ";
					}
					words += word;
				}
			}

			foreach(var word in send.free_words) {
				if(words.Length > 0) {
					words += " ";
				}
				words += word;
			}

			// While this flag is set, OnInputValueChanged does not submit a search, even if the
			// rebuilt text is empty.
			_autoInput = true;
			_InputField.value = words;
			_autoInput = false;
		}

		void Awake() {
			_Instance = this;
			_tagStack = new List<SearchTagDto.Tag>();
		}

		void Start() {
			SearchTopSceneController.Singleton().OnSearchComplete += SearchFormUI_OnSearchComplete;
			Singleton().OnSubTabSwitched += new SubTabHandler(OnSubTabSwitchedSearchForm);
			SetPopupList();

			_tab_title.Init();
			_tab_story.Init();
			_tab_chara.Init();

			// The story tab is the starting category. This first SwitchSubTab only sets the
			// visuals, because _initedSubTab is still false.
			this._CurrentCategory = SearchResultDto.Category.gstory;
			SwitchSubTab();
		}

		/// <summary>
		/// Fills the sort popup from SearchResultDao._SortOrderPair, storing each pair as item
		/// data, and selects the first pair as the initial sort order.
		/// </summary>
		void SetPopupList() {
			_popUpList.keepValue = true;
			_popUpList.Clear();

			foreach (SearchResultDao.SortOrderPair s in SearchResultDao._SortOrderPair){
				_popUpList.AddItem(s.title,s);
			}

			_sortOrder = SearchResultDao._SortOrderPair[0];
			_popUpList.value = _sortOrder.title;
		}

		/// <summary>
		/// Switches to the title tab and searches for one tag id. The previous tags are reset
		/// through UIController and replaced by every loaded tag whose id matches. If the title tab
		/// is already active, it first waits one frame. SwitchSubTab may already submit a search
		/// with the old tags before the replacement search runs.
		/// </summary>
		public IEnumerator SearchTitleTagId(int tagId) {
			if(_CurrentCategory == SearchResultDto.Category.title) {
				yield return null;
			}

			this._CurrentCategory = SearchResultDto.Category.title;
			SwitchSubTab();

			foreach(SearchTagDto.Tag tag in _tagStack) {
				string words = tag.name;
				UIController.Singleton().resetSearchTag(words);
			}
			_tagStack.Clear();

			foreach(SearchTagDto.Tag dtoTag in SearchTagDao._Dto.m_Response._tags)
			{
				if(tagId == dtoTag.m_search_tag_id)
				{
					_tagStack.Add(dtoTag);
				}
			}

			SubmitSearch();
			yield return null;
		}

		public void OnTitleTabSelected() {
			if(_CurrentCategory == SearchResultDto.Category.title) {
				return;
			}
			this._CurrentCategory = SearchResultDto.Category.title;

			SwitchSubTab();
		}

		public void OnStoryTabSelected() {
			if(_CurrentCategory == SearchResultDto.Category.gstory) {
				return;
			}
			this._CurrentCategory = SearchResultDto.Category.gstory;

			SwitchSubTab();
		}

		public void OnCharaTabSelected() {
			if(_CurrentCategory == SearchResultDto.Category.chara) {
				return;
			}
			this._CurrentCategory = SearchResultDto.Category.chara;

			SwitchSubTab();
		}

		/// <summary>
		/// The first call only sets up the visuals. Every later call submits a search for the new
		/// category before updating the tabs and raising OnSubTabSwitched.
		/// </summary>
		void SwitchSubTab() {
			if(_initedSubTab) {
				SubmitSearch();
			}

			_initedSubTab = true;

			this._tab_title.Switch(_CurrentCategory);
			this._tab_story.Switch(_CurrentCategory);
			this._tab_chara.Switch(_CurrentCategory);

			if (OnSubTabSwitched != null) {
				OnSubTabSwitched(this._CurrentCategory);
			}
		}

		public void Button_Search() {
			if(_Busy) {
				return;
			}

			SubmitSearch();
		}

		/// <summary>
		/// Each call counts itself, stores the chosen pair as the sort order and shows its title on
		/// the popup label. Only from the third call on does it also search.
		/// </summary>
		public void OnPopupListSelected() {
			_popupListCallCount++;
			string value = _popUpList.value;
			SearchResultDao.SortOrderPair data = _popUpList.data as SearchResultDao.SortOrderPair;

			// Selections whose data is not a SortOrderPair change nothing beyond the call count.
			if(data == null) {
				return;
			}

			_popUpList.gameObject.GetComponentInChildren<UILabel>().text = value;
			_sortOrder = data;

			if(_popupListCallCount > 2) {
				SubmitSearch();
			}
		}
		public const int _FREE_WORD_MAX_LENGTH = 30;

		bool _autoInput = false;
		/// <summary>
		/// Clearing the input by hand searches again using only the tags. Text longer than
		/// _FREE_WORD_MAX_LENGTH is cut back; for example, 35 characters become the first 30.
		/// </summary>
		public void OnInputValueChanged() {
			string tmp = _InputField.value;
			if (string.IsNullOrEmpty(tmp)) {
				if(!_autoInput) {
					SubmitSearch();
				}
				return;
			}
			else if( tmp.Length > _FREE_WORD_MAX_LENGTH ) {
				string sp = tmp.Remove(_FREE_WORD_MAX_LENGTH, tmp.Length - _FREE_WORD_MAX_LENGTH);
				_InputField.value = sp;
			}
		}

		public void OnInputSubmitt() {
		}

		/// <summary>
		/// Selecting a tag that is already in the stack returns without searching. Any other call,
		/// including deselecting a tag that is not in the stack, submits a search.
		/// </summary>
		void TagButtonItem_OnTagSelected(SearchTagDto.Tag tag, bool selected) {
			if(selected) {
				if(_tagStack.Contains(tag)) {
					return;
				}
				_tagStack.Add(tag);
			} else {
				if(_tagStack.Contains(tag)) {
					_tagStack.Remove(tag);
				}
			}

			SubmitSearch();
		}
		/// <summary>
		/// Holds _Busy true for _waitTime seconds, counted in frame time. Button_Search and
		/// TagButtonItem.Button_Tap ignore taps while it is set.
		/// </summary>
		IEnumerator TimeCounter() {
			_Busy = true;
			_timer = 0.0f;
			while(_timer < _waitTime) {
				_timer += Time.deltaTime;
				yield return null;
			}
			_Busy = false;
			yield break;
		}
		void EndTimeCounter() {
			if(_timerTask != null) {
				StopCoroutine(_timerTask);
			}
			_Busy = false;
		}

		/// <summary>
		/// Sends the merged tag and input string with the current sort order and category. The
		/// controller rejects strings of one character or less.
		/// </summary>
		void SubmitSearch() {
			string words = InputMergeToTags();
			SearchTopSceneController.Singleton().Search(words, _sortOrder, _CurrentCategory);
		}
		/// <summary>
		/// Every tag name is prefixed with a space, so tags "A" and "B" give " A B", and an empty
		/// stack gives "".
		/// </summary>
		string TagsToString() {
			string words = "";
			foreach(SearchTagDto.Tag tag in _tagStack) {
				words += " " + tag.name;
			}

			return words;
		}
		/// <summary>
		/// Appends the input after another space, unless the input equals the fixed string checked
		/// below; in that case only the tags are used. With no tags and empty input the result is "
		/// ", which Search treats as an error.
		/// </summary>
		string InputMergeToTags() {
			string words = TagsToString();

			if(_InputField.value == "タイトル・キャラ・ストーリー名から検索") {
				return words;
			}

			return words + " " + _InputField.value;
		}

		void OnSubTabSwitchedSearchForm(SearchResultDto.Category category) {
			ResetPosition();
		}

		public UIScrollView _ScrollView;
		[SerializeField]
		UIScrollBar _ScrollBar;
		/// <summary>
		/// Scrolls the result view back to the top and zeroes its scroll bar whenever the tab
		/// changes.
		/// </summary>
		void ResetPosition() {
			_ScrollView.ResetPosition();
			_ScrollBar.value = 0.0f;
		}
	}
}
