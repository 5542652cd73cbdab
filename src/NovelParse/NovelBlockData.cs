/*
 * Holds one block of parsed novel lines, each line's image names, and the handler that gets the
 * index of a picked choice.
 */
using System.Collections.Generic;
using ScriptEngine;

namespace NovelParse
{
    /// <summary>
    /// ノベル表示へ一度に渡す行のまとまり。Imagesは Lines と同じ並びで、各行の画像名を持つ。
    /// </summary>
    public class NovelBlockData
    {
        public List<Line> Lines = new List<Line>();
        public List<List<string>> Images = new List<List<string>>();

        /// <summary>
        /// 選択肢が選ばれた時に、選択肢(ArticleChoice)の中での番号を渡す先。
        /// </summary>
        public SelectChoiceHandler CallBack_SelectChoice;
    }
}
