/*
 * Runs the search top screen's header tabs and the search form that moves with scrolling. Awake
 * stores the rest positions, subscribes to scroll-view and result-list events, hides the review
 * tab when reviews are disabled and opens the title tab. While the search form panel is shown,
 * Update moves the form and sub tabs to follow the scroll view during a drag. Each tab switch
 * toggles panels and tab sprites and stores the tab in session data. The keyword variants also
 * reset the home scroll panel.
 */
using System;
using UnityEngine;

namespace SearchTop
{
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// ヘッダータブの構成
        /// </summary>
        [Serializable]
        public struct Tab
        {
            public GameObject TabActive;
            public GameObject TabInActive;
            public UILabel LabelActive;
            public UILabel LabelInActive;

            /// <summary>
            /// Shows exactly one of the two tab objects. The labels are not touched here; SetHeader
            /// sets them once.
            /// </summary>
            public void Switch(bool active)
            {
                if (active)
                {
                    TabActive.SetActive(true);
                    TabInActive.SetActive(false);
                }
                else
                {
                    TabActive.SetActive(false);
                    TabInActive.SetActive(true);
                }
            }
        }
	
        // 自己インスタンス
	    private static UIController _Instance;
	
	    // タブの中身の表示パネル
	    [SerializeField]
	    private GameObject _Panel_Titles; 
	    [SerializeField]
	    private GameObject _Panel_Search; 
	    [SerializeField]
	    private GameObject _Panel_SearchForm; 
	    [SerializeField]
	    private GameObject _Panel_Comment;

        // タブ
	    [SerializeField]
	    private GameObject _Tab_HeaderTab;
	    [SerializeField]
	    private Tab _Tab_Title;
	    [SerializeField]
	    private Tab _Tab_Search;
	    [SerializeField]
	    private Tab _Tab_Comment;
	
		// タグ一覧の親
		public  TagListContainer _TagListContainer;
	
        // 検索フォームのパネル
        [SerializeField]
        private GameObject _SearchFormPanel;
        public Color _activeColor;

        // スクロールバー or スクロール系統
        [SerializeField]
        private UIScrollView _ScrollView;
	    [SerializeField]
	    private UIScrollBar _scrollBar;
	    /// <summary>
	    /// Copy of the scroll bar value taken in Awake and refreshed in Update. ShowScrollBar
	    /// compares the live value against it to tell the scroll direction.
	    /// </summary>
	    [SerializeField]
	    private float _scrollBarValue;
		/// <summary>
		/// Clip offset of the search scroll panel at Awake, restored by ScrollInit.
		/// </summary>
		private Vector2 _IniScrollPanelOffset;

        // 検索フォーム位置計算
        private	Vector3 _IniSearchFormPanelPos;
        // タグボタン位置計算
        private Vector3 _IniSubTabRootPos;

        // オープニングアニメ時の位置格納
        private float _preScrollY;
	    private   bool _isAttached;

        // 検索フォームの位置調整で使用
        private bool _DragStart;

        // 位置の調整
        private bool _isOnTap;

        /// <summary>
        /// 上へリンクボタンの表示
        /// </summary>
        [SerializeField]
        private TweenAlpha _topLinkButtonFadeAnim;
        private float _lastScrollTimer;
        private bool _topLinkButtonDisplaying = true;
        private Coroutine _topLinkButtonFadeOut;

        // サブタブ
        [SerializeField]
        private GameObject _SubTabRoot;
		[SerializeField]
		private GameObject _ContainersTable;


        private UIPanel _Panel_SearchForm_UIPanel;

		/// <summary>
		/// These home-screen references are filled by GetScrollPanel. contentsPanel stays null
		/// until it is found, and every tab switch checks it before touching the panel.
		/// </summary>
		private Transform scrollPanel;
		private Transform announcePanel;
		private Transform contentsPanel;
		/// <summary>
		/// Y value the announce panel is parked at when a keyword search tab opens. It is read from
		/// HomeSceneController.
		/// </summary>
		private float announcePositionMoveLimit;
		private Vector2 contentsPanelClipOffsetBase;
		private Vector3 contentsPositionBase;
        /// <summary>
        /// Position given to the Comment child when the comment tab opens.
        /// </summary>
        private readonly Vector3 GRID_POSITION_COMMENT = new Vector3(0,300,0);

        /// <summary>
        /// Y value the contents panel is pinned to by SetSearchForm and SetCommentForm.
        /// </summary>
        private const float ScrollSpringVerticalLimit = 212f;
		/// <summary>
		/// Slerp with t = 1 returns the target, so every move in checkPanelPosition jumps straight
		/// to its target in one frame.
		/// </summary>
		private const float SCROLL_TIME_STEP = 1f;


        // SearchFormUIを返す
        public static UIController Singleton()
	    {
           // Falls back to finding the first UIController in the scene when Awake has not run yet
           // or the stored instance was destroyed.
           if(_Instance == null)
		    {
			    _Instance = GameObject.FindObjectOfType<UIController>();
		    }
		    return _Instance;
	    }
	
	    void Awake()
	    {
		    _Instance = this;
            // The rest positions must be read before any scroll or tab switch moves these objects.
            _IniSearchFormPanelPos = _SearchFormPanel.transform.localPosition;
			_IniScrollPanelOffset=((UIPanel)_ScrollView.GetComponent<UIPanel>()).clipOffset;
            _IniSubTabRootPos = _SubTabRoot.transform.localPosition;

            // スクロール位置を取得
            _ScrollView.onStoppedMoving += onStoppedMoving;
            // ドラックで離したら
            _ScrollView.onDragFinished += onDragFinished;
            // ドラック開始したら
            _ScrollView.onDragStarted += onDragStarted;

            // This is a static event, so OnDestroy removes the handler again.
            SearchTopResultListContainer.OnDisplayed += SearchTopResultListContainer_OnDisplayed;

            _scrollBarValue = _scrollBar.value;

            // 検索画面においてクチコミは非活性の場合あり。
            if (!MasterDao.FunctionDao.isEnableReview())
            {
                // Found by hierarchy path. If the path does not match, the review tab stays
                // visible.
                Transform _Tab_Comment = gameObject.transform.Find("Panel(HeaderTab)/Panel(Tab)/Tab_Comment");
                if (_Tab_Comment != null)
                {
                    _Tab_Comment.gameObject.SetActive(false);
                }
            }

            // Always starts on the title tab. This runs in Awake, before Start sets the labels or
            // caches the scroll panel, so Tab_SwithToTitle looks the panel up itself.
            IniSwitchTab();
        }

        private void OnDestroy()
        {
            SearchTopResultListContainer.OnDisplayed -= SearchTopResultListContainer_OnDisplayed;
        }
        
        private void IniSwitchTab()
        {
            // タブはタイトルしか実装されていないので、強制的にタイトルを指定する。
            Tab_SwithToTitle();
        }
	    
	    void OnApplicationQuit()
	    {
            // Forgets the remembered tab when the app quits.
            SessionData.Delete(SessionDataKey.SEARCHTOP_TAB);
	    }
	
	    void Start()
	    {
		    SetHeader();
            // The tab switch in Awake may already have cached these. Calling again reassigns them,
            // including the base position and clip offset.
            GetScrollPanel();
	    }

        /// <summary>
        /// サブタブの位置計算
        /// </summary>
        public void SetSubTabPos()
        {
            // With fewer than 3 keyword rows, the same limit as
            // TagListContainer._LIMIT_LINE_COUNT, the sub tabs sit 30 units below the tag list's
            // scroll view. Otherwise they stay where they are. Either way their position becomes
            // the new rest position.
            Vector3 prevPos = _SubTabRoot.transform.localPosition;
            if (_TagListContainer._lineCount < 3)
            {
                Vector3 pos = _TagListContainer._ScrollView.transform.localPosition;
                _SubTabRoot.transform.localPosition = new Vector3(0, pos.y - 30, 0);
            }
            _IniSubTabRootPos = _SubTabRoot.transform.localPosition;

            // Example: sub tabs moving from y -200 to -150 give a move of 50, so the containers
            // table shifts up by 50. Because the value is absolute, the shift is always upward.
            float move = Mathf.Abs(prevPos.y - _IniSubTabRootPos.y);
            if (move > 0)
            {
                Vector3 pos = _ContainersTable.transform.localPosition;
                _ContainersTable.transform.localPosition = new Vector3(pos.x, pos.y + move, 0);
            }
        }

        void SearchTopResultListContainer_OnDisplayed(int list_count)
        {
            // ScrollInit does not read the count.
            ScrollInit(list_count);
        }
        void Update()
        {
            // contentsPanel is a Unity object reference, so this test fails until GetScrollPanel
            // has found it.
            if (contentsPanel && _Panel_SearchForm.activeSelf)
            {
                checkPanelPosition();
            }
            if (_scrollBarValue != _scrollBar.value)
            {
                _scrollBarValue = _scrollBar.value;
            }
	    }

        /// <summary>
        /// 検索フォームの位置の調整
        /// </summary>
        private void checkPanelPosition()
        {
            // Acts only between a drag start and the moment the scroll view stops. The scroll
            // view's y falls into one of three bands. Below 10, the form and sub tabs return to
            // their rest positions. At 230 or above, the form is pinned at y 420 and the sub tabs
            // at -120. In between, the form follows the scroll offset from rest and the sub tabs
            // sit at -79. Example: a rest form y of 300 and a scroll y of 100 put the form at 400.
            if (_DragStart)
            {
                if (_ScrollView.transform.localPosition.y >= 230f || _ScrollView.transform.localPosition.y < 10f)
                {
                    Vector3 formTarget = _ScrollView.transform.localPosition;
                    Vector3 tabTarget = _SubTabRoot.transform.localPosition;
                    if (_ScrollView.transform.localPosition.y < 10f)
                    {
                        _SearchFormPanel.transform.localPosition = Vector3.Slerp(formTarget, _IniSearchFormPanelPos, SCROLL_TIME_STEP);
                        _SubTabRoot.transform.localPosition = Vector3.Slerp(tabTarget, _IniSubTabRootPos, SCROLL_TIME_STEP);
                    }
                    else if (_ScrollView.transform.localPosition.y >= 230f)
                    {
                        _SearchFormPanel.transform.localPosition = Vector3.Slerp(formTarget, new Vector3(0, 420f, 0), SCROLL_TIME_STEP);
                        _SubTabRoot.transform.localPosition = Vector3.Slerp(tabTarget, new Vector3(0, -120f, 0), SCROLL_TIME_STEP);
                    }
                }
                else
                {
                    Vector3 formTarget = _IniSearchFormPanelPos;
                    Vector3 tabTarget = _SubTabRoot.transform.localPosition;
                    // x and z are set to 0 here, not taken from the rest position.
                    Vector3 formMove = new Vector3(0, formTarget.y + _ScrollView.transform.localPosition.y, 0);
                    _SearchFormPanel.transform.localPosition = Vector3.Slerp(formTarget, formMove, SCROLL_TIME_STEP);
                    _SubTabRoot.transform.localPosition = Vector3.Slerp(tabTarget, new Vector3(0, -79f, 0), SCROLL_TIME_STEP);
                }
            }
        }

        private void onDragStarted()
        {
            // Turns on form tracking in Update and tells HomeSceneController that a keyword-search
            // scroll is in progress. _isOnTap is read by ShowScrollBar while the finger is down.
            _DragStart = true;
            _preScrollY = _ScrollView.transform.localPosition.y;
            HomeSceneController.Singleton().IsScrollKeywordSearch = true;
            _isOnTap = true;
        }

        private void onStoppedMoving()
        {
            // Tracking ends only once the view has stopped moving, so momentum after release still
            // moves the form.
            _DragStart = false;
            HomeSceneController.Singleton().IsScrollKeywordSearch = false;
        }

        private void onDragFinished()
        {
            // Cleared on release, which happens before the view stops moving.
            _isOnTap = false;
        }

        private void ScrollInit(int list_count = 0)
        {
            // Returns the scroll view, clip offset, search form, sub tabs and scroll bar to their
            // stored rest state and stops form tracking. An NGUI scroll view moves its transform
            // and clip offset together, so both are restored.
            _DragStart = false;
            _ScrollView.transform.localPosition = Vector3.zero;
            ((UIPanel)_ScrollView.GetComponent<UIPanel>()).clipOffset=_IniScrollPanelOffset;
            _SearchFormPanel.transform.localPosition = _IniSearchFormPanelPos;
            _SubTabRoot.transform.localPosition = _IniSubTabRootPos;
            _scrollBar.value = 0f;
        }

        /// <summary>
        /// ヘッダータブのラベル表示
        /// </summary>
        private void SetHeader()
        {
            // Each tab shows the same two-line text in both its active and inactive state.
            _Tab_Title.LabelActive.text = "タイトル\nから探す";
            _Tab_Title.LabelInActive.text = "タイトル\nから探す";

            _Tab_Search.LabelActive.text = "キーワード\nから探す";
            _Tab_Search.LabelInActive.text = "キーワード\nから探す";

            _Tab_Comment.LabelActive.text = "おすすめコメント\nから探す";
            _Tab_Comment.LabelInActive.text = "おすすめコメント\nから探す";

            // Only when the home screen's Tabs object exists, the header tab panel is anchored.
            // Its left and right edges go to this object, and its top and bottom go to Tabs with a
            // -60 offset. The anchors are refreshed, and the panel is then moved under Tabs'
            // parent.
            GameObject scrollPanel = GameObject.Find ("MainCamera/ScrollPanel/Tabs");
			
			// ヘッダータブの配置
			if(scrollPanel)
            {
                UIPanel tab_panel = _Tab_HeaderTab.GetComponent<UIPanel>();
                tab_panel.leftAnchor.target             = base.transform;
                tab_panel.leftAnchor.absolute           = 0;
                tab_panel.rightAnchor.target            = base.transform;
                tab_panel.rightAnchor.absolute          = 0;
                tab_panel.topAnchor.target              = scrollPanel.transform;
                tab_panel.topAnchor.absolute            = -60;
                tab_panel.bottomAnchor.target           = scrollPanel.transform;
                tab_panel.bottomAnchor.absolute         = -60;
                tab_panel.ResetAnchors();
                tab_panel.UpdateAnchors();

                tab_panel.transform.parent              = scrollPanel.transform.parent.transform;
            }
		}

        private void SetSearchForm()
		{
			if(!contentsPanel) { return; }
			Transform searchContainer = contentsPanel.Find("SlideContainer/SearchContainer");
			// Pins the contents panel at y 212 and keeps its x and z. SetCommentForm does the
			// same.
			contentsPanel.localPosition = new Vector3 (contentsPanel.localPosition.x,ScrollSpringVerticalLimit,contentsPanel.localPosition.z);

        }
		
		private void SetCommentForm()
		{
			if(!contentsPanel) { return; }
			Transform searchContainer = contentsPanel.Find("SlideContainer/SearchContainer");
			contentsPanel.localPosition = new Vector3 (contentsPanel.localPosition.x,ScrollSpringVerticalLimit,contentsPanel.localPosition.z);
		}
		
		private void GetScrollPanel()
		{
			// When found by path, the home scroll panel gets soft clipping. The announce and
			// contents panels are cached, along with the contents panel's start position and clip
			// offset, which the keyword tabs restore. If the path is missing, the fields keep
			// their earlier values.
			GameObject obj = GameObject.Find("UIRoot/MainCamera/ScrollPanel");
			
			if(obj)
			{
				scrollPanel			= obj.transform;
				scrollPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
				announcePanel		= scrollPanel.transform.Find("Announce");
				announcePositionMoveLimit = HomeSceneController.Singleton().AnnouncePosittionMoveLimit;
				contentsPanel		= scrollPanel.Find("ContentsPanel");
				contentsPositionBase = contentsPanel.localPosition;
				contentsPanelClipOffsetBase = contentsPanel.GetComponent<UIPanel>().clipOffset;
			}
		}

        /// <summary>
        /// 指定した検索ワードの色をもとに戻す
        /// </summary>
        /// <param name="tagName">ターゲットとなる検索ワード</param>
		public void resetSearchTag(string tagName)
		{
			// Looks up a child of the tag list container by name; LineUp names each button after
			// its tag. The button sprite goes back to white, and the label and frame go back to
			// opaque black.
			Component targetTag = _TagListContainer.transform.Find(tagName);
			UIButton tagBtnComp = targetTag.transform.Find("Btn").GetComponent<UIButton>();
			UISprite tagSprComp = targetTag.transform.Find("Btn").GetComponent<UISprite>();
			UILabel tagLabComp = targetTag.transform.Find("Btn/Label").GetComponent<UILabel>();
			UISprite tagFraComp = targetTag.transform.Find("Btn/Frame").GetComponent<UISprite>();
			
			Color _spriteColor = GetColor("#FFFFFF");
			Color _fontColor = GetColor("#000000FF");
			
			tagBtnComp.defaultColor = _spriteColor;
			tagSprComp.color = _spriteColor;
			
			tagLabComp.color = _fontColor;
			tagFraComp.color = _fontColor;
		}
		
		/// <summary>
		/// カラーコードからカラーを求める
		/// </summary>
		/// <param name="colorCode">カラーコード</param>
		/// <returns>該当色</returns>
		private Color GetColor(string colorCode)
		{
			Color tagColor;
			ColorUtility.TryParseHtmlString(colorCode, out tagColor);//カラーコードからカラーを取得
			
			return tagColor;
		}

        /// <summary>
        /// タブ切り替え：タイトルから探すタブ
        /// </summary>
        public void Tab_SwithToTitle()
        {
			// Unlike the keyword tabs, this leaves the search scroll layout alone and re-enables
			// the home contents scroll view that those tabs disable.
			if(!contentsPanel)
            {
                GetScrollPanel();
            }
			if(contentsPanel) { contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = true; }
			
			_Panel_Titles.SetActive(true);
            _Panel_Search.SetActive(false);
            _Panel_Comment.SetActive(false);

            _Tab_Title.Switch(true);
            _Tab_Search.Switch(false);
            _Tab_Comment.Switch(false);

            // The Comment child is optional here; Tab_SwithToComment uses it without a check.
            if (base.transform.Find("Comment") != null)
            {
                base.transform.Find("Comment").gameObject.SetActive(false);
            }

            // Remembered for the session; OnApplicationQuit deletes the key.
            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.title);

            // Logs the tap with the current scene name and a fixed label for this tab. The call
            // runs as a coroutine on this object.
            StartCoroutine(EventLogDao.DoEventLogAPI(
                EventLogDao.ACTION_BUTTON_TAP,
                SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
                "",
                "SearchTitle",
                ""
            ));

        }

        /// <summary>
        /// タブ切り替え：キーワードから探すタブ
        /// </summary>
        public void Tab_SwithToSearch()
        {
            // Resets the search scroll layout first. The home contents panel then returns to its
            // cached start position and clip offset, that y is recorded as HomeSceneController's
            // previous scroll position, the announce panel is parked at its limit and home
            // scrolling is disabled.
            ScrollInit();
			if(!contentsPanel)
			{
				GetScrollPanel();
			}
			if(contentsPanel)
			{
				contentsPanel.GetComponent<UIScrollView>().ResetPosition();
				contentsPanel.GetComponent<UIPanel>().clipOffset = contentsPanelClipOffsetBase;
				contentsPanel.localPosition = new Vector3(contentsPositionBase.x,contentsPositionBase.y,contentsPositionBase.z);
				HomeSceneController.Singleton().ScrollPositionBefore = contentsPanel.localPosition.y;
				announcePanel.localPosition = new Vector3 (announcePanel.localPosition.x,announcePositionMoveLimit,announcePanel.localPosition.z);
				contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = false;
			}

            // Runs after ScrollPositionBefore was recorded, so the home controller keeps the base
            // y while the panel itself moves to 212.
            SetSearchForm();
			
			_Panel_Titles.SetActive(false);
			_Panel_Search.SetActive(true);
			_Panel_Comment.SetActive(false);
			_Tab_Title.Switch(false);
			_Tab_Search.Switch(true);
			_Tab_Comment.Switch(false);

			if (base.transform.Find("Comment") != null)
			{
				base.transform.Find("Comment").gameObject.SetActive(false);
			}

            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.search);

            StartCoroutine(EventLogDao.DoEventLogAPI(
                EventLogDao.ACTION_BUTTON_TAP,
                SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
                "",
                "SearchWord",
                ""
            ));
        }

        public void Tab_SwithToSearchTitle(int tagId)
        {
            // Makes the same panel and tab changes as Tab_SwithToSearch but logs no tap event. It
            // then starts SearchFormUI's search for the given tag id as a coroutine on this
            // object.
            ScrollInit();
            if (!contentsPanel)
            {
                GetScrollPanel();
            }
            if (contentsPanel)
            {
                contentsPanel.GetComponent<UIScrollView>().ResetPosition();
                contentsPanel.GetComponent<UIPanel>().clipOffset = contentsPanelClipOffsetBase;
                contentsPanel.localPosition = new Vector3(contentsPositionBase.x, contentsPositionBase.y, contentsPositionBase.z);
                HomeSceneController.Singleton().ScrollPositionBefore = contentsPanel.localPosition.y;
                announcePanel.localPosition = new Vector3(announcePanel.localPosition.x, announcePositionMoveLimit, announcePanel.localPosition.z);
                contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = false;
            }

            SetSearchForm();

            _Panel_Titles.SetActive(false);
            _Panel_Search.SetActive(true);
            _Panel_Comment.SetActive(false);
            _Tab_Title.Switch(false);
            _Tab_Search.Switch(true);
            _Tab_Comment.Switch(false);

            if (base.transform.Find("Comment") != null)
            {
                base.transform.Find("Comment").gameObject.SetActive(false);
            }

            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.search);
            StartCoroutine(SearchFormUI.Singleton().SearchTitleTagId(tagId));
        }

		/// <summary>
		/// タブ切り替え：クチコミで探すタブ
		/// </summary>
		public void Tab_SwithToComment()
        {
            // Resets the search scroll and keeps home scrolling enabled, like the title tab. It
            // pins the contents panel at 212, then places the Comment child at (0, 300, 0). The
            // Comment child must exist, since it is not checked for null here.
            ScrollInit();
			if(!contentsPanel)
			{
				GetScrollPanel();
			}
			if(contentsPanel) { contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = true; }

			SetCommentForm();
			
			_Panel_Titles.SetActive(false);
			_Panel_Search.SetActive(false);
			_Panel_Comment.SetActive(true);
			_Panel_Comment.SetActive(false);
			_Tab_Title.Switch(false);
			_Tab_Search.Switch(false);
			_Tab_Comment.Switch(true);
			
			base.transform.Find("Comment").gameObject.SetActive(true);
			base.transform.Find("Comment").localPosition = GRID_POSITION_COMMENT;

            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.comment);
            StartCoroutine(EventLogDao.DoEventLogAPI(
                EventLogDao.ACTION_BUTTON_TAP,
                SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
                "",
                "SearchComment",
                ""
            ));
        }

        public void Button_ScrollUp()
        {
            // Returns the search list, form and sub tabs to their rest layout immediately.
            ScrollInit(0);
        }

        /// <summary>
        /// スクロール方向によるスクロールバーの表示ON/OFF
        /// </summary>
        public void ShowScrollBar()
        {
            // A scroll bar value above the stored copy counts as scrolling down. Otherwise, if not
            // scrolling down and a finger is still on the view, IsBottomSpring is cleared.
            // Whenever IsBottomSpring is false, IsScrollDown is cleared too.
            // HomeSceneController.ShowScrollBar then runs with these flags set.
            if (_scrollBarValue < _scrollBar.value)
            {
                HomeSceneController.Singleton().IsScrollDown = true;
            }
            else
            {
                // 一番下までスクロールしてなかったら
                if (!HomeSceneController.Singleton().IsScrollDown && _isOnTap)
                {
                    HomeSceneController.Singleton().IsBottomSpring = false;
                }

                if (!HomeSceneController.Singleton().IsBottomSpring)
                {
                    HomeSceneController.Singleton().IsScrollDown = false;
                }
            }

            HomeSceneController.Singleton().ShowScrollBar();
        }
    }
}
