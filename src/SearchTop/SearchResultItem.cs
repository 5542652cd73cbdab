/*
 * Base behaviour for result rows. Subclasses call OnStart first to find the row's container and
 * hook up taps, then IsTitle or IsNotTilte to pick one of two label sets. The _label properties
 * return whichever set is showing.
 */
using UnityEngine;
using SearchTop;

namespace SearchTop
{
	public class SearchResultItem : MonoBehaviour
	{

		protected	SearchResultItemContainer	_Container;
		protected	UITexture	_icon
		{
			get
			{
				return this._Container._iconTexture;
			}
		}
		protected	UILabel		_label_name
		{
			get
			{
				// The choice follows whether the title root is active, so it is only right after
				// IsTitle or IsNotTilte has run.
				if( !this._Container._text_Title.Root.activeSelf )
				{
					return this._Container._text_StoryOrChara.Title;
				}
				return this._Container._text_Title.Title;
			}
		}
		protected	UILabel		_label_caption
		{
			get
			{
				if( !this._Container._text_Title.Root.activeSelf )
				{
					return this._Container._text_StoryOrChara.Caption;
				}
				return this._Container._text_Title.Caption;
			}
		}
		

		protected	UILabel		_label_subTitle
		{
			get
			{
				if( !this._Container._text_Title.Root.activeSelf )
				{
					return this._Container._text_StoryOrChara.SubTitle;
				}
				return this._Container._text_Title.SubTitle;
			}
		}
		protected		void	IsTitle()
		{
			this._Container._text_Title.Activate();
			this._Container._text_StoryOrChara.DiActivate();
		}
		protected		void	IsNotTilte()
		{
			this._Container._text_Title.DiActivate();
			this._Container._text_StoryOrChara.Activate();
		}

		protected	void	OnStart()
		{
			_Container	= GetComponentInChildren<SearchResultItemContainer>();
			// One delegate forwards both icon and background clicks to the virtual OnTap; each
			// call to OnStart adds it again.
			EventDelegate event1	= new EventDelegate(() =>
			{
				OnTap();
			});
			event1.target			= this;
			this._Container._iconTexture.GetComponent<UIEventTrigger>().onClick.Add( event1 );
			// バックボタンにも貼る
			UIButton	backbutton	= this.transform.Find( "Background" ).GetComponent<UIButton>();
			if( backbutton != null )
			{
				backbutton.onClick.Add( event1 );
			}
		}
		public virtual void	Init<T>( T data )
		{
		}
		protected virtual void	SetDisplay(){}

		public virtual	void	OnTap()
		{}
	}
}
