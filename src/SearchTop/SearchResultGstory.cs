/*
 * Fills a result row for a story. Init switches to the story/character layout, stores the result
 * and its master record, and sets the rating bar and count. SetDisplay loads the image, name,
 * caption and a subtitle from the story's title. Tapping logs the search route and opens the story
 * detail popup.
 */
using UnityEngine;

namespace SearchTop
{
	public class SearchResultGstory : SearchResultItem
	{
		internal	MGstoryDto	_Dto;
		internal	SearchResultDto.Gstory	_Data;

		public override void Init<T>( T data )
		{
			OnStart();
			IsNotTilte();
			SearchResultDto.Gstory	data2 = data as SearchResultDto.Gstory;
			if( data2 == null )
			{
				return;
			}
			this._Data	= data2;
			this._Dto	= data2.Dto;
			SetDisplay();
			_Container.SetRatingValue( data2.rating_avg );
			_Container.SetRatingNum( data2.total_rating_count );
		}
		protected override void SetDisplay()
		{
			if( _Dto != null )
			{
				_icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(
					this._Dto.ImgUrl,( Texture2D texture ) =>
				{
					_icon.mainTexture						= texture;
					this._Container._textureLoadIndicator.SetActive( false );
				});
				_label_name.text		= _Dto.Name;
				// The caption comes from the search result, the name from the master record.
				_label_caption.text		= _Data.caption;
                _label_subTitle.text = "";

				MTitleDto	titleDto	= MasterDao.MTitleDao.GetDto( this._Dto.TitleId );
				if( titleDto != null )
				{
					_Container.SetSubtitle( titleDto.Name );
				}
			}
		}
		public override void OnTap()
		{
			base.OnTap();
			EventLogDao.SetStoryDetailRoute( EventLogDao.ROUTE_SEARCH_TOP_RESULT_GSTORY ); 
			GameObject popUp =  CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup") , null);
			popUp.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup( _Dto.GstoryId );
		}
	}
}
