/*
 * Caches search results in memory, keyed by the normalized search words plus sort and order type,
 * so paging can be served from memory. Each key holds a Stock with three separate lists, for
 * titles, stories and characters. AddCurrent appends the page SearchResultDao just received to the
 * matching list. The Get methods use isGot to test whether a requested limit_min is covered, and
 * the Range methods cut out one page of at most 10 items. At most 30 keys are kept, and a new key
 * past that evicts an existing one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

namespace SearchTop
{
	/// <summary>
	/// 本体
	/// </summary>
	public class SearchDataStocker
	{
        private const int DIC_COUNT_MAX = 30;

        public	Dictionary<string, Stock>	StockDic;

		public	SearchDataStocker()
		{
			StockDic	= new Dictionary<string, Stock>();
		}

		/// <summary>
		/// Lists each cached key with the page offset, page size and item names of all three lists,
		/// and writes the text to a fixed local file.
		/// </summary>
		public	void	Dump()
		{
			string	text = "";
			text += "Dump Begin >>>>>>>>>>>\n";
			foreach(var pair in StockDic)
			{
				text += "-----" + pair.Key + "------\n";
				text += "   title::::::::::::::::::\n";
				text += "       limi_min=" + pair.Value.title.limit_min_current + ",max=" + pair.Value.title.limit_max_current + "\n";
				var i	= 0;
				foreach( var data in pair.Value.title.list )
				{
					text += "           [" + i + "]" + data.name + "\n";
					i++;
				}
				text += "   story::::::::::::::::::\n";
				text += "       limi_min=" + pair.Value.gstory.limit_min_current + ",max=" + pair.Value.gstory.limit_max_current + "\n";
				i	= 0;
				foreach( var data in pair.Value.gstory.list )
				{
					text += "           [" + i + "]" + data.name + "\n";
					i++;
				}
				text += "   chara::::::::::::::::::\n";
				text += "       limi_min=" + pair.Value.chara.limit_min_current + ",max=" + pair.Value.chara.limit_max_current + "\n";
				i	= 0;
				foreach( var data in pair.Value.chara.list )
				{
					text += "           [" + i + "]" + data.name + "\n";
					i++;
				}
			}
			text += "Dump End >>>>>>>>>>>\n";
			File.WriteAllText("D:\\Projects\\Portal\\_UnityProj\\search\\unity\\dump.txt", text );
		}

		/// <summary>
		/// Returns the whole Stock only when the list for the request's category already covers its
		/// limit_min; an unknown key, an uncovered page or an unlisted category all give null.
		/// </summary>
		public	Stock	Get( SearchResultDto.Send sendData )
		{
			var key		= ConvertKey(sendData.org_search_words, sendData.sort_type, sendData.order_type );
			if(false == StockDic.ContainsKey(key))
			{
				return null;
			}
			var stock	= StockDic[key];
			var isGot	= false;
			switch( sendData.category )
			{
				case SearchResultDto.Category.title:
					if( stock.title.isGot( sendData.limit_min ) )
					{
						isGot	= true;
					}
				break;
				case SearchResultDto.Category.gstory:
					if( stock.gstory.isGot( sendData.limit_min ) )
					{
						isGot	= true;
					}
				break;
				case SearchResultDto.Category.chara:
					if( stock.chara.isGot( sendData.limit_min ) )
					{
						isGot	= true;
					}
				break;

			}
			if(isGot)
			{
				return stock;
			}
			return null;
		}

		public void	AddCurrent()
		{
			// Reads the last request and response held by SearchResultDao, so it must run after a
			// response arrives and before the next request replaces them.
			var	sendData	= SearchResultDao._Dto.m_Send;
			var key			= ConvertKey( sendData.org_search_words, sendData.sort_type, sendData.order_type );
			// Runs before the key is added, so a new key can take the place of an evicted one.
			CheckCountMax( key );
			if(false == StockDic.ContainsKey( key ) )
			{
				StockDic.Add( key, new Stock() );
			}
			var	stock	= StockDic[key];
			switch( sendData.category )
			{
				case SearchResultDto.Category.title:
					var	title	= stock.title;
					var	titleList	= SearchResultDao._Dto.m_Response.title_list.list;
					if( titleList == null || titleList.Count == 0 )
					{
						// An empty or missing page marks the list as exhausted, and isGot then
						// reports every offset as covered.
						title.isResultNull	= true;
					}
					else if( !title.isGot( sendData.limit_min )  )
					{
						// Covered pages are not appended again, so a repeated request adds no
						// duplicates: with 20 items held the offset is 10, so a response for
						// limit_min 10 is skipped and one for 20 is appended.
						title.list.AddRange( titleList );
					}
					stock.title	= title;
				break;
				case SearchResultDto.Category.gstory:
					var	gstory	= stock.gstory;
					var	gstoryList	= SearchResultDao._Dto.m_Response.gstory_list.list;
					if( gstoryList == null || gstoryList.Count == 0 )
					{
						gstory.isResultNull	= true;
					}
					else if( !gstory.isGot( sendData.limit_min ) )
					{
						gstory.list.AddRange( gstoryList );
					}
					stock.gstory	= gstory;
				break;
				case SearchResultDto.Category.chara:
					var	chara	= stock.chara;
					var	charaList	= SearchResultDao._Dto.m_Response.chara_list.list;
					if( charaList == null || charaList.Count == 0 )
					{
						chara.isResultNull	= true;
					}
					else if( !chara.isGot( sendData.limit_min ) )
					{
						chara.list.AddRange( charaList );
					}
					stock.chara	= chara;
				break;
			}
			StockDic[key]	= stock;
		}
		public	List<SearchResultDto.Title>		GetTitleList(SearchResultDto.Send	sendData)
		{
			var	stock	= Get( sendData );
			if( stock == null )
			{
				return null;
			}
			return stock.title.list;
		}
		public	List<SearchResultDto.Gstory>	GetGStoryList(SearchResultDto.Send	sendData)
		{
			var	stock	= Get( sendData );
			if( stock == null )
			{
				return null;
			}
			return stock.gstory.list;
		}
		public	List<SearchResultDto.Chara>		GetCharaList(SearchResultDto.Send	sendData)
		{
			var	stock	= Get( sendData );
			if( stock == null )
			{
				return null;
			}
			return stock.chara.list;
		}

		//「limit_min以降のフル10個配列」を返す
		public		List<SearchResultDto.Title>		GetTitleListRange( SearchResultDto.Send sendData )
		{
			if( sendData == null )
			{
				return null;
			}
			var key		= ConvertKey(sendData.org_search_words, sendData.sort_type, sendData.order_type );
			if(false == StockDic.ContainsKey(key))
			{
				return null;
			}

			var stock	= StockDic[key];
			// Only a covered offset is sliced; otherwise null is returned, and the list popup
			// treats null like an empty slice, as the end of the results.
			if( stock.title.isGot( sendData.limit_min ) )
			{
				return stock.title.GetRange( sendData.limit_min, sendData.limit_max );
			}
			return null;
		}

		//「limit_min以降のフル10個配列」を返す
		public	List<SearchResultDto.Gstory>	GetGStoryListRange( SearchResultDto.Send sendData )
		{
			var key		= ConvertKey(sendData.org_search_words, sendData.sort_type, sendData.order_type );
			if(false == StockDic.ContainsKey(key))
			{
				return null;
			}

			var stock	= StockDic[key];
			if( stock.gstory.isGot( sendData.limit_min ) )
			{
				return stock.gstory.GetRange( sendData.limit_min, sendData.limit_max );
			}
			return null;
		}

		//「limit_min以降のフル10個配列」を返す
		public	List<SearchResultDto.Chara>		GetCharaListRange( SearchResultDto.Send sendData )
		{
			var key		= ConvertKey(sendData.org_search_words, sendData.sort_type, sendData.order_type );
			if(false == StockDic.ContainsKey(key))
			{
				return null;
			}

			var stock	= StockDic[key];
			if( stock.chara.isGot( sendData.limit_min ) )
			{
				return stock.chara.GetRange( sendData.limit_min, sendData.limit_max );
			}
			return null;
		}

		/// <summary>
		/// Existing keys and a dictionary below 30 entries return early; otherwise the first key in
		/// the dictionary's enumeration order is removed.
		/// </summary>
		private void	CheckCountMax( string	new_key )
		{
			if( StockDic.ContainsKey( new_key ) )
			{
				return;
			}

			if(StockDic.Count < DIC_COUNT_MAX)
			{
				return;
			}

			var	test_count	= 0;
			var	delete_key	= "";
			foreach( var keyValuePair in this.StockDic )
			{
				if( test_count == 0 )
				{
					delete_key	= keyValuePair.Key;
					break;
				}
			}
			StockDic.Remove( delete_key );
		}
		/// <summary>
		/// Trim strips outer whitespace and the two Replace calls remove inner ASCII and full-width
		/// spaces, then the sort and order enum names are appended; " a b " becomes "ab" plus both
		/// names, so spacing differences share one entry. Category is not part of the key.
		/// </summary>
		private string ConvertKey(string search_words, SearchResultDto.SortType sortType, SearchResultDto.OrderType orderType)
		{
			return search_words.Trim().Replace(" ","").Replace("　","") + sortType + orderType;
		}

	}

	/// <summary>
	/// Each of the three lists is created empty, so none is null after construction.
	/// </summary>
	public class	Stock
	{
		public	StockTitle	title;
		public	StockGStory	gstory;
		public	StockChara	chara;
		public	Stock()
		{
			this.title	= new StockTitle();
			this.gstory	= new StockGStory();
			this.chara	= new StockChara();
		}
	}
	/// <summary>
	/// Shared paging state for one category list, in pages of 10; subclasses supply list_count and
	/// the typed list.
	/// </summary>
	public	class	StockData
	{
		public	bool	isResultNull;
		public	int		limit_min_current
		{
			get
			{
				// Offset of the last page held, full or partial: 25 items give (24/10)*10 = 20, 30
				// give 20, and 10 or fewer give 0.
				if( this.list_count <= 0 || this.list_count <= 10 )
				{
					return 0;
				}

				return ( ( this.list_count - 1 ) / 10 ) * 10;
			}
		}
		public	int		limit_max_current
		{
			get
			{
					return 10;
			}
		 
		}
		/// <summary>
		/// limit_max_current plus 10, so always 20.
		/// </summary>
		public	int		limit_min_next
		{
			get
			{
				return this.limit_max_current + 10;
			}
		}
		public	int		limit_max_next
		{
			get
			{
				return 10;
			}
		}
		public	virtual int	list_count
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// 取得済みかを判定する
		/// </summary>
		/// <returns>
		/// true 取得済み or 続きの要求
		/// false 未取得
		/// </returns>
		/// <param name="limit_min">Limit minimum.</param>
		public	bool	isGot(int limit_min)
		{
			// An exhausted list counts as covered for every offset, so Get and the Range methods
			// answer from the cache for it.
			if( this.isResultNull )
			{
				return true;
			}
			//「0件では無く」「現在保持数が引数のlimit_minだったら」状態を許可する
			if( this.list_count == 0 )
			{
				return false;
			}

			// An offset counts as cached up to the start of the last page held: with 25 items
			// limit_min_current is 20, so limit_min 20 gives true and 30 gives false.
			if( limit_min <= limit_min_current )	// 通常は、10の倍数で増えていく。
			{
				return true;
			}
			return false;
		}
	}

	public	class	StockTitle	: StockData
	{
		public	List<SearchResultDto.Title>	list;
		public	override int	list_count
		{
			get
			{
				return this.list.Count;
			}
		}
		public	StockTitle()
		{
			this.list	= new List<SearchResultDto.Title>();
		}
		/// <summary>
		/// Returns up to count items from index. When the list ends at or before index + count, the
		/// rest is copied by hand: 25 items with index 20 and count 10 give items 20 to 24, and an
		/// index past the end gives an empty list, not an exception.
		/// </summary>
		public	List<SearchResultDto.Title>	GetRange( int index, int count )
		{
			if( this.list.Count <= index + count )
			{
				var	list	= new List<SearchResultDto.Title>();
				for( int ii = index; ii < this.list_count; ii++ )
				{
					list.Add( this.list[ii] );
				}
				return list;
			}
			return this.list.GetRange( index, count );
		}
	}
	public	class	StockGStory	: StockData
	{
		public	List<SearchResultDto.Gstory>	list;
		public	override int	list_count
		{
			get
			{
				return this.list.Count;
			}
		}

		public	StockGStory()
		{
			this.list	= new List<SearchResultDto.Gstory>();
		}
		/// <summary>
		/// Same slicing as StockTitle.GetRange, for story entries.
		/// </summary>
		public	List<SearchResultDto.Gstory>	GetRange( int index, int count )
		{
			if( this.list.Count <= index + count )
			{
				var	list	= new List<SearchResultDto.Gstory>();
				for( int ii = index; ii < this.list_count; ii++ )
				{
					list.Add( this.list[ii] );
				}
				return list;
			}
			return this.list.GetRange( index, count );
		}
	}
	public	class	StockChara	: StockData
	{
		public	List<SearchResultDto.Chara>	list;
		public	override int	list_count
		{
			get
			{
				return this.list.Count;
			}
		}
		public	StockChara()
		{
			this.list	= new List<SearchResultDto.Chara>();
		}
		/// <summary>
		/// Same slicing as StockTitle.GetRange, for character entries.
		/// </summary>
		public	List<SearchResultDto.Chara>	GetRange( int index, int count )
		{
			if( this.list.Count <= index + count )
			{
				var	list	= new List<SearchResultDto.Chara>();
				for( int ii = index; ii < this.list_count; ii++ )
				{
					list.Add( this.list[ii] );
				}
				return list;
			}
			return this.list.GetRange( index, count );
		}
	}
}
