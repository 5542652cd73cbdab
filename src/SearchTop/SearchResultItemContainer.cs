/*
 * Holds the widgets of one result row for SearchResultItem to fill, with two label sets of which
 * one is shown at a time.
 */
using UnityEngine;

namespace SearchTop
{
	public class SearchResultItemContainer : MonoBehaviour
	{

		[System.Serializable]
		public	struct	Labels
		{
			public	GameObject	Root;
			public	UILabel		Title;
			public	UILabel		SubTitle;
			public	UILabel		Caption;

			public	void	Activate()
			{
				this.Root.SetActive( true );
			}
			public	void	DiActivate()
			{
				this.Root.SetActive( false );
			}
		}

		public	UITexture				_iconTexture;
		public	UIProgressBar			_RatingSlider;
		public	UILabel					_Label_RatingNum;

		public	GameObject				_textureLoadIndicator;

		// キャラとストーリーはUIが同じだったので、
		public	Labels	_text_StoryOrChara;

		// タイトルはUIが違っていたので、
		public	Labels	_text_Title;

		public	void	SetRatingNum( int rating )
		{
			_Label_RatingNum.text	= "(" + rating + ")";
		}
		public	void	SetSubtitle( string subTitle )
		{
			// Always writes to the story/character set, wrapped as "- name -".
			this._text_StoryOrChara.SubTitle.text	= "- " + subTitle + " -";
		}
		public	void	SetRatingValue( float rating )
		{
			// Maps a 0 to 5 rating onto the bar's 0 to 1 value; 2.5 gives 0.5.
			_RatingSlider.value	= rating / 5.0f;
		}

	}
}
