/*
 * Shows one character hit from the keyword search as a result row. Init wires taps through OnStart
 * and switches the row to its story/character label group. It then keeps the search result and its
 * character master, and SetTexture fills the name, story image and work title before the container
 * shows the rating. The image and title come from the story master found by the result's
 * m_gstory_id. Tapping opens the story detail popup for that same story id.
 */
using UnityEngine;

namespace SearchTop
{
    public class SearchTopResultChara : SearchTopResultItem
    {
        internal MCharaDto _Dto;
        internal SearchResultDto.Chara _Chara;

        // 初期化
        public override void Init<T>(T data)
        {
            OnStart();
            IsNotTilte();
            // The cast yields null for any other result type. Init then stops after wiring taps
            // and switching labels, so both fields keep their previous values.
            SearchResultDto.Chara _Chara = data as SearchResultDto.Chara;
            if (_Chara == null) { return; }

            this._Chara = _Chara;
            this._Dto = _Chara.Dto;

            SetTexture();
            _Container.SetRatingValue(_Chara.rating_avg);
            _Container.SetRatingNum(_Chara.total_rating_count);
        }

        // テクスチャの貼り付け
        protected override void SetTexture()
        {
            if (_Dto != null)
            {
                _label_caption.text = "";
                _label_subTitle.text = "";

                // The lookup is keyed by the story id carried on the search result, not by the
                // character master. The icon URL and the title id both come from this record.
                MGstoryDto story = MasterDao.MGstoryDao.GetDto(this._Chara.m_gstory_id);

                _label_name.text = this._Dto.Name;
                // A new LazyLoadTexture is added to the icon on each call. Its callback puts the
                // downloaded texture on the icon and hides the loading indicator.
                this._icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(story.ImgUrl, delegate (Texture2D texture)
                {
                    this._icon.mainTexture = texture;

                    // Now loading
                    this._Container._textureLoadIndicator.SetActive(false);
                });

                _label_caption.text = "";
                _label_subTitle.text = "";
                MTitleDto title = MasterDao.MTitleDao.GetDto(story.TitleId);

                // タイトル名
                if (title != null)
                {
                    _Container.SetSubtitle(title.Name);
                }
            }
        }

        /// <summary>
        /// 詳細のポップアップを表示する
        /// </summary>
        public override void OnTap()
        {
            base.OnTap();
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_SEARCH_TOP_RESULT_CHARA);

            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup") as GameObject
            );
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(this._Chara.m_gstory_id);
        }
    }
}
