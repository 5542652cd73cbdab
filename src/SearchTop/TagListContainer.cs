/*
 * Lays out every search tag in the loaded tag response as buttons under _root. Buttons flow left
 * to right, and a new row starts 40 units lower whenever the next button would pass the 430-unit
 * width. The row count kept in _lineCount is read by UIController.SetSubTabPos, which LineUp calls
 * at the end. When fewer than three rows were used, the scroll panel is first shrunk to fit them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SearchTop
{
	// 検索キーワード一覧管理クラス
	public class TagListContainer : MonoBehaviour
	{

		// 動的に生成したオブジェクトの親
		[SerializeField]
		private GameObject _root;

		// キーワードボタンプレハブ
		[SerializeField]
		private GameObject _tagButtonPrefab;

		// スクロールビュー
		public  UIScrollView _ScrollView;
		[SerializeField]
		private UIScrollBar _ScrollBar;

		// 本体のX初期位置
		private float _iniX;
		// ボタンX位置
		private float _X;
		// ボタンY位置
		private float _Y;
		// 表示行数
		internal int _lineCount; 


		// 矩形領域と行幅
		private float _Width				= 430f;
		// ボタンの横幅
		private float _perX					= 10f;
		// ボタンの縦幅
		private float _perY					= 40f;

		// 表示行数
		public const int _LIMIT_LINE_COUNT	= 3;
		
		
		/// <summary>
		///  ボタンを作って落としていく
		/// </summary>
		public void LineUp()
		{
			_Y				= 0;
			_X				= 0;
			_lineCount		= 1;
			
			List<SearchTagDto.Tag> tagList	= SearchTagDao._Dto.m_Response._tags;
			int count						= 0;
			foreach(SearchTagDto.Tag tag in tagList)
			{
				GameObject tagItemObj		= Instantiate(_tagButtonPrefab) as GameObject;
				tagItemObj.transform.parent = _root.transform;
				tagItemObj.transform.localScale = Vector3.one;
				TagButtonItem component		= tagItemObj.GetComponent<TagButtonItem>();

				// ボタン情報を設定
				float sizeX					= component.Init(tag);
				
				// 行頭から次ボタンの幅の分を足してまだ矩形の幅に収まるか検査＞改になる場合は改を立ち上げる
				if(_X + sizeX > _Width)
				{
					_X					= _iniX;
					_Y					= _Y - _perY;
					_lineCount++;
				}
				
				// Object名付け
				tagItemObj.name			= tag.name;
				// Item自体の座標を設定
				tagItemObj.transform.localPosition = new Vector2(_X,_Y);
				// ボタンの幅を足して次位置を設定
				_X							+= sizeX + _perX;
				
				//後スペースを取る検査
				if(_X > _Width)
				{
					_X						= _iniX;
					_Y						= _Y - _perY;
					_lineCount++;
				}

				count++;
			}
			
			ResetPosition();

			// 表示行数が3行未満の場合は
			if(_lineCount < _LIMIT_LINE_COUNT)
			{
				SetScrollViewRect();
			}

			UIController.Singleton().SetSubTabPos();
		}
		
		/// <summary>
		/// 領域の再設定
		/// </summary>
		private void SetScrollViewRect()
		{
			// The panel height covers the offset of _root plus the depth of the last row. Example:
			// root at y -20 and _Y -40 give a height of 60.
			float scrollHeight				= Mathf.Abs(_root.transform.localPosition.y) + Mathf.Abs(_Y);
			UIPanel panel					= _ScrollView.GetComponent<UIPanel>() as UIPanel;
			panel.SetRect(0,37f,panel.width,scrollHeight);
			panel.clipOffset				= new Vector2(0,0);
			Vector3 pos						= _root.transform.localPosition;
			_root.transform.localPosition	= new Vector3(pos.x,pos.y,0f);

			// ポジションを初期化
			ResetPosition();
		}

		/// <summary>
		/// ポジションを初期化
		/// </summary>
		private void ResetPosition()
		{
			_ScrollView.ResetPosition();
			_ScrollBar.value				= 0f;
		}
	}
}
