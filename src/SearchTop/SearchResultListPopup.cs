/*
 * Popup that lists one category of search results and pages in more as the user drags past the
 * bottom. Show loads the current search request, clears the rows and adds the first page from
 * SearchResultDao's cache. During a drag, Update counts frames with the bar at its bottom; after
 * more than 20 it starts ReadMore, which advances the request by one page, waits for
 * SearchResultDao.Using and adds the cached page. _moreStat keeps one load at a time, and an empty
 * or missing page sets _isOver so later drags fetch nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SearchTop;

namespace SearchTop
{

	public class SearchResultListPopup : MonoBehaviour
	{
		private enum APISTAT
		{
			none,
			dragStart,
			apiStart,
			apiComplete,
			displayStart,
			displaying,
			displayFinish
		}
		[SerializeField]
		private	GameObject	_ItemPrefab;

		[SerializeField]
		private	UIScrollBar	_Scrollbar;
		
		[SerializeField]
		private	UIScrollView	_ScrollView;

		[SerializeField]
		private	UIGrid	_Grid;

		private	SearchResultDto.Category	_Category;

		/// <summary>
		/// Set once a page comes back null or empty; only Show resets it.
		/// </summary>
		private bool	_isOver;

		private SearchResultDto.Send	_Send;

		private APISTAT								m_moreStart;
		private APISTAT								_moreStat
		{
			set
			{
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
		private int _ListCount;

		// Use this for initialization
		void Start()
		{
			// Plain assignment replaces any handlers already on these scroll view callbacks.
			_ScrollView.onDragStarted	= new UIScrollView.OnDragNotification( OnDragStarged );
			_ScrollView.onDragFinished	= new UIScrollView.OnDragNotification( onDragFinished );
			_ScrollView.onStoppedMoving	= new UIScrollView.OnDragNotification( onStoppedMoving );
		}

		public void	Show( SearchResultDto.Category	category )
		{
			if( _Send == null )
			{
				_Send	= new SearchResultDto.Send();
			}
			// _Send is reused across calls and filled from the scene's current request each time
			// Show runs.
			SearchResultDto.Send.Copy( ref _Send, SearchTopSceneController._Send );

			_isOver	= false;
			this._Category	= category;
			Clear();
			AddList();
		}

		void	Update()
		{
			if( _moreStat == APISTAT.dragStart && _Scrollbar.value >= 1.0f )
			{
				_dragvalueCount ++;
			}

			// Fires on the 21st counted frame. ReadMore leaves dragStart before its first yield,
			// so only one coroutine starts.
			if( _moreStat == APISTAT.dragStart && this._dragvalueCount > 20 )	// フリックー
			{
			// ドラッグ開始 → 一番下になったらAPI通信開始 → 終了して表示完了 → ドラッグ終了を待つ
			// ドラッグの終了が、検知できないので、
				StartCoroutine( ReadMore() );
			}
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
		}
		void	onStoppedMoving()
		{
			// A new drag is accepted only after a load has finished and scrolling has stopped.
			if( _moreStat == APISTAT.displayFinish )
			{
				_moreStat = APISTAT.none;
			}
		}
		IEnumerator	ReadMore()
		{
			if( this._isOver )
			{
				_moreStat = APISTAT.displayFinish;
				yield break;
			}
			_moreStat = APISTAT.apiStart;
			this._Send.category		= this._Category;
			// Advances by one page: from limit_min 0 the request asks for items from 10 on, with
			// limit_max 10 as the page size.
			this._Send.limit_min	= this._Send.limit_min + 10;
			this._Send.limit_max	= 10;
			yield return StartCoroutine( SearchResultDao.Using( this._Send, this ) );
			_moreStat = APISTAT.apiComplete;
			
			// MoreDisplay reads the new page back from the cache, not from the response.
			MoreDisplay( );
			_moreStat = APISTAT.displayFinish;
		}
		void	MoreDisplay(  )
		{
			_moreStat = APISTAT.displaying;
			AddList();
			_moreStat = APISTAT.displayFinish;
		}
		void	Clear()
		{
			// Destroy is deferred to the end of the frame.
			var children = _ScrollView.gameObject.GetComponentsInChildren<SearchTopResultItem>();
			if( children != null && children.Length > 0 )
			{
				foreach( var child in children )
				{
					Destroy( child.gameObject );
				}
			}
			_ScrollView.ResetPosition();
		}

		void	AddList()
		{
			switch( this._Category )
			{
				case SearchResultDto.Category.title:
					AddTitleList();
				break;
				case	SearchResultDto.Category.gstory:
					AddGstoryList();
				break;
				case	SearchResultDto.Category.chara:
					AddCharaList();
				break;
				default:
				break;
			}
			// Repositioning after the add lays out the new rows in the grid.
			_Grid.Reposition();
		}
		void	AddTitleList()
		{
			var	list	= SearchResultDao._Stocker.GetTitleListRange( _Send );
			CreateTitleItems( list );
		}
		void	AddGstoryList()
		{
			var	list	= SearchResultDao._Stocker.GetGStoryListRange( _Send );
			CreateGStoryItems( list );
		}
		void	AddCharaList()
		{
			var	list	= SearchResultDao._Stocker.GetCharaListRange( _Send );
			CreateCharaItems( list );
		}
		void			CreateTitleItems( System.Collections.Generic.List<SearchResultDto.Title>	list )
		{
			// A missing or empty page means there are no more results, so later ReadMore calls
			// stop before any request.
			if( list == null || list.Count == 0 )
			{
				this._isOver	= true;
				return;
			}
			for( int ii = 0; ii < list.Count; ii++ )
			{
				var obj			= GameObject.Instantiate(this._ItemPrefab);
				// Reparenting keeps the world transform, so local position and scale are reset and
				// the grid places the row.
				obj.transform.parent	= this._Grid.transform;
				obj.transform.localPosition	= Vector3.zero;
				obj.transform.localScale	= Vector3.one;
				var	resltItem	= obj.AddComponent<SearchResultTitle>();
				resltItem.Init( list[ii] );
				_ListCount++;
			}
		}
		void			CreateGStoryItems( System.Collections.Generic.List<SearchResultDto.Gstory>	list )
		{
			if( list == null || list.Count == 0 )
			{
				this._isOver	= true;
				return;
			}
			for( int ii = 0; ii < list.Count; ii++ )
			{
				var obj			= GameObject.Instantiate( this._ItemPrefab );
				obj.transform.parent	= this._Grid.transform;
				obj.transform.localPosition	= Vector3.zero;
				obj.transform.localScale	= Vector3.one;
				var	resltItem	= obj.AddComponent<SearchResultGstory>();
				resltItem.Init( list[ii] );
				_ListCount++;
			}
		}
		void			CreateCharaItems( System.Collections.Generic.List<SearchResultDto.Chara>	list )
		{
			if( list == null || list.Count == 0 )
			{
				this._isOver	= true;
				return;
			}
			for( int ii = 0; ii < list.Count; ii++ )
			{
				var obj			= GameObject.Instantiate( this._ItemPrefab );
				obj.transform.parent	= this._Grid.transform;
				obj.transform.localPosition	= Vector3.zero;
				obj.transform.localScale	= Vector3.one;
				var	resltItem	= obj.AddComponent<SearchResultChara>();
				resltItem.Init( list[ii] );
				_ListCount++;
			}
		}

		public	void	Button_Close()
		{
			CommonPopupManager.ClosePopup();
		}
	}
}
