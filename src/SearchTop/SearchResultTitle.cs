/*
 * Fills a result row for a title using the title layout, with its intro image, name, caption and
 * rating, and opens the title scene when tapped.
 */
using UnityEngine;
using SearchTop;

namespace SearchTop
{
	public class SearchResultTitle : SearchResultItem
	{

		internal	MTitleDto	_Dto;
		internal	SearchResultDto.Title	_Data;

		public override void Init<T>(T data)
		{
			OnStart();
			IsTitle();
			SearchResultDto.Title	data2	= data as SearchResultDto.Title;
			if( data2 == null )
			{
				return;
			}
			this._Data = data2;
			this._Dto = data2.Dto;
			SetDisplay();
			_Container.SetRatingValue( data2.rating_avg );
			_Container.SetRatingNum( data2.total_rating_count );
		}

		protected override void	SetDisplay()
		{
			if( this._Dto != null )
			{
				_label_name.text		= _Dto.Name;
				_icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(
					this._Dto.IntroImgUrl, (Texture2D texture) =>
				{
					_icon.mainTexture	= texture;
					this._Container._textureLoadIndicator.SetActive( false );
				});
				_label_caption.text		= _Dto.Caption;
			}
		}
		public override void OnTap()
		{
			// Stores the title id before starting the scene load; no popup is opened for titles.
			SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, this._Data.m_title_id );
			StartCoroutine( CommonSceneManager.LoadScene( SceneName.TitleScene ) );
		}
	}
}
