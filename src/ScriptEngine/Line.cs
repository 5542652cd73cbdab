/*
 * StoryHandler builds one Line for each text, each selector, or each block that has only BGM.
 */
namespace ScriptEngine
{
    /// <summary>
    /// 画面に1回で出す1行。テキストか選択肢のどちらか、またはBGMだけを持つ。
    /// </summary>
    public class Line
    {
        public ArticleText articleText;
        public ArticleSelector articleSelector;
        public ArticleSound articleBgm;
    }
}
