/*
 * Base behaviour for one keyword-search result row. Each subclass Init must call OnStart first: it
 * finds the child SearchResultItemContainer that every icon, label and rating accessor reads. It
 * also hooks one tap delegate to both the icon and the Background button. IsTitle and IsNotTilte
 * choose which of the container's two label groups is active, and the _label_ accessors follow
 * that choice by checking whether the title group's root is active. The base OnTap only closes the
 * open common popup.
 */
using UnityEngine;

namespace SearchTop
{
	/// <summary>
	/// 検索バーで検索したときに出来る情報アイテムの親クラス
	/// </summary>
    public class SearchTopResultItem : MonoBehaviour
    {
	
		// カテゴリ区分
        protected SearchResultDto.Category	_category;
        protected SearchResultItemContainer _Container;

	
		// ストーリー表示領域
		protected UITexture _icon				{ get { return _Container._iconTexture;}}

		// タイトル名
		protected UILabel _label_name			{ get { if(!_Container._text_Title.Root.activeSelf) { return _Container._text_StoryOrChara.Title; } return _Container._text_Title.Title; } }
		// "● dummyのストーリー"
		protected UILabel _label_caption		{ get { if(!_Container._text_Title.Root.activeSelf) { return _Container._text_StoryOrChara.Caption; } return _Container._text_Title.Caption; } }
		// "続きは漫画で読み"  _subTitleTextの2行文
		protected UILabel _label_subTitle		{ get { if(!_Container._text_Title.Root.activeSelf) { return _Container._text_StoryOrChara.SubTitle; } return _Container._text_Title.SubTitle; } }
		// 平均評価領域
		protected UIProgressBar _Rating			{ get { return _Container._RatingSlider;}}

        protected void IsTitle()
        {
            _Container._text_Title.Activate();
            _Container._text_StoryOrChara.DiActivate();
        }

        protected void IsNotTilte()
        {
            _Container._text_Title.DiActivate();
            _Container._text_StoryOrChara.Activate();
        }

        protected void OnStart()
        {
            _Container = GetComponentInChildren<SearchResultItemContainer>();
            // The delegate calls the virtual OnTap, so on a tap the subclass override runs.
            EventDelegate evt = new EventDelegate(delegate ()
            {
                OnTap();
            });
            evt.target = this;
            _Container._iconTexture.GetComponent<UIEventTrigger>().onClick.Add(evt);

            UIButton background = this.transform.Find("Background").GetComponent<UIButton>();
            if(background != null)
            {
                background.onClick.Add(evt);
            }
        }
		
		// 初期化
		public virtual void Init<T> (T data){}
		
		 
		/// <summary>
		/// テクスチャの貼り付け
		/// </summary>
		protected virtual void SetTexture()
        {
        }

        /// <summary>
        /// 詳細のポップアップを表示する
        /// </summary>
        public virtual void OnTap()
        {
            CommonPopupManager.ClosePopup();
        }
    }

}
