/*
 * Shows one work-title hit from the keyword search. Init wires taps, switches the row to the title
 * label group and keeps the title master. SetTexture fills the name, intro image and caption, and
 * the container then shows the rating. Tapping stores the title id in session data and loads the
 * title scene instead of opening a popup.
 */
using UnityEngine;

namespace SearchTop
{
	// タイトル情報
    public class SearchTopResultTitle : SearchTopResultItem
    {
		// タイトルマスター
		internal MTitleDto 					_Dto;
		
		public override void Init<T>(T data)
		{
            OnStart();
            IsTitle();
			SearchResultDto.Title _Title	= data as SearchResultDto.Title;
			if(_Title == null){return;}
			
			this._Dto						= _Title.Dto;
			
            SetTexture();
			_Container.SetRatingValue(_Title.rating_avg);
			_Container.SetRatingNum(_Title.total_rating_count);
		}
		
		/// <summary>
		/// テクスチャの貼り付け
		/// </summary>
		protected override void SetTexture()
		{
			if(_Dto != null)
			{
                _label_name.text                  = _Dto.Name;

                _icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(_Dto.IntroImgUrl, delegate(Texture2D texture)
                {
                    this._icon.mainTexture = texture;

                    // Now loading
                    this._Container._textureLoadIndicator.SetActive(false);
                });
                _label_caption.text               = _Dto.Caption;
			}
		}
		
		/// <summary>
		/// Title得る
		/// </summary>
		public override void OnTap()
		{				
			// base.OnTap is not called, so the common popup is not closed before the scene load
			// starts.
			SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, this._Dto.TitleId);			
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
		}
	}
}
