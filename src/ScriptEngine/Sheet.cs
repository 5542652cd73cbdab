/*
 * Holds one sheet as Adapter builds it: its number, the next sheet's number, its units in order,
 * and the labels after which StoryHandler stops reading the sheet.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
    /// <summary>
    /// 台本の1シート(SCENARIO)。Unitsは TEXT ごとの ArticleBlock と、選択肢があれば最後に ArticleSelector。
    /// </summary>
    public class Sheet : Unit
    {
        private List<Unit> _Units = new List<Unit>();
        private List<string> _EndLabels = new List<string>();

        /// <summary>
        /// シート番号(SCENARIO_ID)。
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 次のシート番号(NEXT_NO)。0なら台本の終わり。
        /// </summary>
        public int NextNumber { get; set; }

        public List<Unit> Units
        {
            get { return _Units; }
        }

        /// <summary>
        /// その後でシートが終わるブロックのラベル(TEXT_END)。
        /// </summary>
        public List<string> EndLabels
        {
            get { return _EndLabels; }
        }

        /// <summary>
        /// Takes only articles, but Units exposes the list itself, so callers can also add to it
        /// directly.
        /// </summary>
        public void UnitsAdd(Article article)
        {
            _Units.Add(article);
        }
    }
}
