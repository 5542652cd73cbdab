/*
 * Shows one story hit from the keyword search as a result row. Init wires taps, switches to the
 * story/character label group and stores the search result and its story master. SetTexture then
 * fills the name, image, caption and work title, and the container shows the rating. Tapping opens
 * the story detail popup for the master's GstoryId.
 */
using UnityEngine;

namespace SearchTop
{
	// ストーリー情報
    public class SearchTopResultGStory : SearchTopResultItem
    {
		// ストーリーマスター
        internal MGstoryDto _Dto;
		// ストーリー情報
        internal SearchResultDto.Gstory _Gstory;

		public override void Init<T>(T data)
		{
            OnStart();
            IsNotTilte();
			// Any other result type casts to null, and Init returns with only the tap wiring and
			// label switch done.
			SearchResultDto.Gstory _Gstory = data as SearchResultDto.Gstory;
			if(_Gstory == null){return;}

			this._Gstory				= _Gstory;
			this._Dto					= _Gstory.Dto;

			SetTexture();
			_Container.SetRatingValue(_Gstory.rating_avg);
			_Container.SetRatingNum(_Gstory.total_rating_count);
		}

		/// <summary>
		/// テクスチャの貼り付け
		/// </summary>
		protected override void SetTexture()
		{
			if(_Dto != null)
			{
				_label_name.text			= this._Dto.Name;
                this._icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(this._Dto.ImgUrl, delegate (Texture2D texture)
				{
                    this._icon.mainTexture = texture;

                    // Now loading
                    this._Container._textureLoadIndicator.SetActive(false);
                });
				_label_caption.text			= this._Gstory.caption;
				MTitleDto title				= MasterDao.MTitleDao.GetDto(_Dto.TitleId);
				// タイトル名
				_label_subTitle.text		= "";
				if(title != null)
				{
					_Container.SetSubtitle(title.Name);
				}
			}
		}

        public override void OnTap()
        {
            base.OnTap();
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_SEARCH_TOP_RESULT_GSTORY);
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup") as GameObject
            );
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(this._Dto.GstoryId);
        }
    }
}
