/*
 * Fills a result row for a character. Init prepares the row, stores the result and its master
 * record, and shows the rating. SetDisplay takes the icon and subtitle from the character's story
 * and that story's title. Tapping opens the story detail popup for that story.
 */
using UnityEngine;

namespace SearchTop
{
	public class SearchResultChara : SearchResultItem
	{

		internal	MCharaDto	_Dto;
		internal	SearchResultDto.Chara	_Chara;

		public override void Init<T>( T data )
		{
			OnStart();
			IsNotTilte();
			SearchResultDto.Chara	data2 = data as SearchResultDto.Chara;
			if( data2 == null )
			{
				return;
			}
			this._Chara	= data2;
			this._Dto	= data2.Dto;
			SetDisplay();
			// rating_avg is divided by 5 to fit the slider's 0 to 1 range, so an average of 4
			// fills 0.8.
			this._Container._RatingSlider.value		= data2.rating_avg / 5.0f;
			this._Container._Label_RatingNum.text	= "(" + data2.total_rating_count + ")";
		}

		protected override void SetDisplay()
		{
			if( _Dto != null )
			{
				_label_name.text	= _Dto.Name;
				_label_caption.text	= "";
				_label_subTitle.text	= "";

            // GstoryDtoをgstoryIdで取得
                var mGstory = MasterDao.MGstoryDao.GetDto(_Chara.m_gstory_id);
			
            // キャラクターアイコンを表示
                _icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl( 
					mGstory.ImgUrl,( Texture2D texture ) =>
				{
					// The loader callback swaps in the texture and hides the row's loading
					// indicator.
					_icon.mainTexture						= texture;
					this._Container._textureLoadIndicator.SetActive( false );
                }
				);
				
				_label_caption.text	= "";
                _label_subTitle.text = "";

                // タイトルをtitileIdで取得
                var titile = MasterDao.MTitleDao.GetDto(mGstory.TitleId);
                // GstoryDtoから　紐付くTitleを取得
                if (titile != null)
                {
                    _Container.SetSubtitle(titile.Name);
                }

            }
		}

     public override void OnTap()
		{
			base.OnTap();
			EventLogDao.SetStoryDetailRoute( EventLogDao.ROUTE_SEARCH_TOP_RESULT_CHARA ); 
			GameObject popUp =  CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup") , null);
			popUp.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup( _Chara.m_gstory_id );
		}
	}
}
