/*
 * Bundles what StoryHandler.HandOver passes to a chat-style screen in one call: the lines, each
 * line's image names, and the callback that takes the picked choice.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
    /// <summary>
    /// チャット表示へ一度に渡す行のまとまり。Imagesは Lines と同じ並びで、各行の画像名を持つ。
    /// </summary>
    public class ChatBlockData
    {
        /// <summary>
        /// 1行分の画像名。
        /// </summary>
        public class ImageNames
        {
            public List<string> imageName = new List<string>();
        }

        public List<Line> Lines = new List<Line>();
        /// <summary>
        /// Images[i] belongs to Lines[i]. A selector line gets an empty name list, so both lists
        /// keep the same length.
        /// </summary>
        public List<ImageNames> Images = new List<ImageNames>();

        /// <summary>
        /// 選択肢が選ばれた時に、選択肢(ArticleChoice)の中での番号を渡す先。
        /// </summary>
        public SelectChoiceHandler CallBack_SelectChoice;
    }
}
