/*
 * Watches the main NGUI scroll view and raises OnScrollDown when the user keeps the list pulled to
 * its bottom during a drag. _moreStat runs a small state machine: a drag start moves it from none
 * to dragStart, Update counts frames at the bottom and fires after more than 10, the listener
 * answers through CallBackedScrollDown, and the end of the next drag returns it to none. A
 * finished or failed search from SearchTopSceneController also resets it.
 */
using UnityEngine;

namespace SearchTop
{
	public class MainScrollObserver : MonoBehaviour
	{

		/// <summary>
		/// Set in Awake; Singleton only searches the scene when Awake has not run yet.
		/// </summary>
		private static	MainScrollObserver	_Instance;


		[SerializeField]
		private	UIScrollBar	_Scrollbar;
		
		[SerializeField]
		private	UIScrollView	_ScrollView;

		private APISTAT								m_moreStart;
		private APISTAT								_moreStat
		{
			set
			{
				// Returning to none also clears the frame counter, so each new drag counts from
				// zero.
				if( value == APISTAT.none )
				{
					_dragvalueCount = 0;
				}
				m_moreStart = value;
			}
			get
			{
				return m_moreStart;
			}
		}
		private int _dragvalueCount;

		public delegate	void	ScrollEventHandler();
		public	event	ScrollEventHandler	OnScrollDown;



		public static MainScrollObserver	Singleton()
		{
			if( _Instance == null )
			{
				_Instance	= GameObject.FindObjectOfType<MainScrollObserver>();
			}
			return _Instance;
		}
		
	/// <summary>
	///  本体の初期化実行前の初期化処理
	/// </summary>
		void Awake()
		{
			_Instance	= this;
		}
		
		// Use this for initialization
		void Start()
		{
			SearchTopSceneController.Singleton().OnSearchComplete	+= MainScrollObserver_OnSearchComplete;
		// エラー
			SearchTopSceneController.Singleton().OnSearchError		+= MainScrollObserver_OnSearchComplete;
			_ScrollView.onDragStarted	+= new UIScrollView.OnDragNotification( OnDragStarged );
			_ScrollView.onDragFinished	+= new UIScrollView.OnDragNotification( onDragFinished );
			_ScrollView.onStoppedMoving	+= new UIScrollView.OnDragNotification( onStoppedMoving );
		}

		void	MainScrollObserver_OnSearchComplete()
		{
			_moreStat = APISTAT.none;
			_dragvalueCount = 0;
		}

		void	OnDragStarged()
		{
			if( _moreStat != APISTAT.none )	// 何らかの処理を実行しているなら、ドラッグは無視する
			{
				return;
			}
			_moreStat = APISTAT.dragStart;
		}

		void	onDragFinished()
		{
			if( _moreStat == APISTAT.displayFinish )
			{
				_moreStat = APISTAT.none;
			}
		}

		void	onStoppedMoving()
		{
		}

		// Update is called once per frame
		void	Update()
		{
			if( _Scrollbar.value >= 1.0f )
			{
				// Set whenever the bar is at its bottom; nothing here sets it back to false.
				HomeSceneController.Singleton().IsBottomSpring	= true;
			}
			if( _moreStat == APISTAT.dragStart && _Scrollbar.value >= 1.0f )
			{
				_dragvalueCount ++;
			}

			if( _moreStat == APISTAT.dragStart && _dragvalueCount > 10 )	// フリックー
			{
				BroadCastScrollDown();
			}
		}
	/// <summary>
	/// スクロール演出を開始し、追加リクエストを発信する
	/// </summary>
		private void BroadCastScrollDown()
		{
			// Leaving dragStart at once stops Update from firing again on later frames; the state
			// stays apiStart until CallBackedScrollDown or a search complete or error event
			// changes it.
			_moreStat = APISTAT.apiStart;
			if( OnScrollDown != null )
			{
				OnScrollDown();
			}
		}
	/// <summary>
	/// スクロール演出を終了する
	/// </summary>
		public void	CallBackedScrollDown()
		{
			_moreStat = APISTAT.displayFinish;
		}
	}
}
