/*
 * One tappable search tag. Its width follows the length of the tag name. A tap toggles its
 * selected look and reports the new state through the static OnTagSelected event. After each
 * completed search, it marks itself selected if its name was among the sent tags.
 */
using UnityEngine;

namespace SearchTop {
	public class TagButtonItem : MonoBehaviour {
		public delegate void TagButtonHandler(SearchTagDto.Tag tag, bool selected);
		public static event TagButtonHandler OnTagSelected;

		static readonly Color _selectedSpriteColor		= new Color(0.0f,0.0f,0.0f,1.0f);
		static readonly Color _selectedSpriteFrameColor	= new Color(1.0f,1.0f,1.0f,1.0f);
		static readonly Color _selectedLabelColor		= new Color(1.0f,1.0f,1.0f,1.0f);

		SearchTagDto.Tag		_tagData;
		[SerializeField]
		BoxCollider			_buttonCollider;
		[SerializeField]
		UISprite			_sprite;
		[SerializeField]
		UISprite			_spriteFrame;
		[SerializeField]
		UILabel				_label;
		Color				_defaultSpriteColor;
		Color				_defaultSpriteFrameColor;
		Color				_defaultLabelColor;
		bool				_selected = false;
		float				_perFontWidth = 20.0f;
		float				_Height = 50.0f;

		/// <summary>
		/// Stores the current colors as the unselected look, subscribes to search completion and
		/// returns the width from SetLabel. titleTagLabelSet below does the same without the
		/// subscription.
		/// </summary>
		public float Init(SearchTagDto.Tag tagData) {
			_defaultSpriteColor		= this._sprite.color;
			_defaultSpriteFrameColor= this._spriteFrame.color;
			_defaultLabelColor		= this._label.color;

			_tagData = tagData;

			SearchTopSceneController.Singleton().OnSearchComplete += TagButtonItem_OnSearchComplete;
			return SetLabel();
		}

		public float titleTagLabelSet(SearchTagDto.Tag tagData) {
			_defaultSpriteColor		= this._sprite.color;
			_defaultSpriteFrameColor= this._spriteFrame.color;
			_defaultLabelColor		= this._label.color;

			_tagData = tagData;

			return SetLabel();
		}

		/// <summary>
		/// Only ever selects; a tag absent from the sent request keeps its current state.
		/// </summary>
		void TagButtonItem_OnSearchComplete() {
			foreach(string word in SearchResultDao._Dto.m_Send.tags) {
				if(word == _tagData.name) {
					Selected();
					break;
				}
			}
		}

		/// <summary>
		/// The width is 20 per character, so a four-character name gives 80. The collider is then
		/// 80 by 50 with its center at x 40, spanning from x 0 to the full width.
		/// </summary>
		float SetLabel() {
			float width = _tagData.name.Length * _perFontWidth;

			_sprite.width		= (int)width;
			_spriteFrame.width	= (int)width;
			_label.width		= (int)width;

			_label.text = _tagData.name;
			_buttonCollider.size = new Vector3(width, _Height, 0.0f);
			_buttonCollider.center = new Vector3(width / 2.0f, 0.0f, 0.0f);

			return width;
		}

		/// <summary>
		/// Taps are ignored while the form is busy. Otherwise the state flips before the event
		/// fires, so listeners receive the new state.
		/// </summary>
		public void Button_Tap() {
			if(SearchFormUI.Singleton()._Busy) {
				return;
			}

			if(_selected) {
				UnSelected();
			} else {
				Selected();
			}

			if(OnTagSelected != null) {
				OnTagSelected(_tagData, _selected);
			}
		}

		void Selected() {
			_selected = true;
			_sprite.GetComponent<UIWidget>().color			= _selectedSpriteColor;
			_sprite.GetComponent<UIButton>().defaultColor	= _selectedSpriteColor;
			_spriteFrame.GetComponent<UIWidget>().color		= _selectedSpriteFrameColor;
			_label.color									= _selectedLabelColor;
		}

		void UnSelected() {
			_selected = false;
			_sprite.GetComponent<UIWidget>().color			= _defaultSpriteColor;
			_sprite.GetComponent<UIButton>().defaultColor	= _defaultSpriteColor;
			_spriteFrame.GetComponent<UIWidget>().color		= _defaultSpriteFrameColor;
			_label.color									= _defaultLabelColor;
		}
	}
}
