/*
 * Lays out buttons for the given tag ids, in list order, matching each id against the loaded
 * search tag list. It uses the same 430-unit width, 10-unit gap and 40-unit row flow as the
 * keyword tag list. An id with no matching tag adds no button, and an id that matches several tags
 * adds one button per match. Each button's Btn trigger calls OnTapTagButton on the title list
 * scene controller with its tag id. Nothing is resized or repositioned after layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SearchTop
{
    public class TitleTagListContainer : MonoBehaviour
    {
        // 残りの部分は、SearchTopController に近いが、， そちらとは分離しておきたいので
        // 少し愚直処理となっている

        // 本体のX初期位置
        float _iniX;
        // ボタンX位置
        float _X;
        // ボタンY位置
        float _Y;
        // 動的に生成したオブジェクトの親
        [SerializeField]
        GameObject _root;
        // キーワードボタンプレハブ
        [SerializeField]
        GameObject _tagButtonPrefab;

        private GameObject tagItemObj;

        internal int _lineCount;



        /// <summary>
        ///  ボタンを作って落としていく
        /// </summary>
        public void LineUp(System.Collections.IList tagIdList)
        {

            // 矩形領域と行幅
            float width = 430f;
            // ボタンの横幅
            float perX = 10f;
            // ボタンの縦幅
            float perY = 40f;

            _Y = 0;
            _X = 0;

            List<SearchTagDto.Tag> tagList = SearchTagDao._Dto.m_Response._tags;
            int count = 0;

            // Each element of the non-generic list is cast to int as it is read, so the list must
            // hold boxed ints.
            foreach (int tagId in tagIdList)
            {
                foreach (SearchTagDto.Tag tag in tagList)
                {
                    if (tag.m_search_tag_id == tagId)
                    {
                        tagItemObj = Instantiate(_tagButtonPrefab) as GameObject;
                        tagItemObj.transform.parent = _root.transform;
                        tagItemObj.transform.localScale = Vector3.one;
                        TagButtonItem component = tagItemObj.GetComponent<TagButtonItem>();

                        // ボタン情報を設定
                        float sizeX = component.titleTagLabelSet(tag);

                        // 行頭から次ボタンの幅の分を足してまだ矩形の幅に収まるか検査＞改になる場合は改を立ち上げる
                        if (_X + sizeX > width)
                        {
                            // The wrap logic matches TagListContainer.LineUp: a button that would
                            // pass the width starts the next row.
                            _X = _iniX;
                            _Y = _Y - perY;
                            _lineCount++;
                        }

                        // Object名付け
                        tagItemObj.name = tag.name;
                        // Item自体の座標を設定
                        tagItemObj.transform.localPosition = new Vector2(_X, _Y);
                        // ボタンの幅を足して次位置を設定
                        _X += sizeX + perX;

                        //後スペースを取る検査
                        if (_X > width)
                        {
                            _X = _iniX;
                            _Y = _Y - perY;
                            _lineCount++;
                        }
                        EventDelegate tagListSelect = new EventDelegate(TitleListSceneController.Singleton(), "OnTapTagButton");
                        // The id is bound to this button's delegate, so each button reports the
                        // tag it was built for.
                        tagListSelect.parameters[0].value = tagId;
                        tagItemObj.transform.Find("Btn").GetComponent<UIEventTrigger>().onClick.Add(tagListSelect);

                        count++;
                    }
                }
            }
        }
    }
}
