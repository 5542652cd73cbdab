using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SearchTop
{
	/// <summary>
	/// The list of titles with their tags. Tapping a tag searches the titles carrying it.
	/// </summary>
	public class TitleListSceneController : MonoBehaviour
	{
		static TitleListSceneController _Instance;

		[SerializeField]
		UIGrid _titleGrid;

		// タイトル行のテンプレート（TitleTagListContainer付き）
		[SerializeField]
		GameObject _titleBase;

		public static TitleListSceneController Singleton() {
			if(_Instance == null) {
				_Instance = GameObject.FindObjectOfType<TitleListSceneController>();
			}
			return _Instance;
		}

		void Awake() {
			_Instance = this;
		}

		IEnumerator Start() {
			// Tags must be loaded before the rows lay out their tag buttons.
			yield return StartCoroutine(SearchTagDao.Using());

			_titleBase.SetActive(false);
			foreach(KeyValuePair<string, object> pair in SearchTagDao.TitleAndTagList) {
				MTitleDto titleDto = MasterDao.MTitleDao.GetDto(Convert.ToInt32(pair.Key));
				// Titles missing from master data get no row.
				if(titleDto == null) {
					continue;
				}
				GameObject row = NGUITools.AddChild(_titleGrid.gameObject, _titleBase);
				row.SetActive(true);
				row.transform.Find("NameLabel").GetComponent<UILabel>().text = titleDto.Name;
				// The tag ids arrive as JSON numbers (long); LineUp reads them as int.
				List<int> tagIdList = new List<int>();
				foreach(object tagId in (IList)pair.Value) {
					tagIdList.Add(Convert.ToInt32(tagId));
				}
				row.GetComponent<TitleTagListContainer>().LineUp(tagIdList);
			}
			_titleGrid.Reposition();
		}

		/// <summary>
		/// タグボタン：そのタグで作品を検索する
		/// </summary>
		public void OnTapTagButton(int tagId) {
			UIController.Singleton().Tab_SwithToSearchTitle(tagId);
		}
	}
}
