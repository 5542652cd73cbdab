/*
 * The two keys below name, in the dictionary form, the entry holding the class name and the entry
 * holding the child list. ParseAny turns one dictionary into an article by trying each kind in
 * turn. RetrieveUnits uses it to fill Units from a list of child dictionaries. ToChildrenHash goes
 * the other way through each child's own ToHash.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
    /// <summary>
    /// 記事の基底。辞書形式では {ARTICLE_KEY: クラス名, …各値, UNITS_KEY: [子の辞書]} の形を取る。
    /// </summary>
    public abstract class Article : Unit
    {
        public const string ARTICLE_KEY = "article";
        public const string UNITS_KEY = "units";

        /// <summary>
        /// Created with the article, so Units is never null. RetrieveUnits only appends, so calling
        /// it twice adds the children twice.
        /// </summary>
        private List<Unit> _Units = new List<Unit>();

        /// <summary>
        /// 子の記事。
        /// </summary>
        public List<Unit> Units
        {
            get { return _Units; }
        }

        /// <summary>
        /// 辞書から記事を作る。クラス名が違えばnull。
        /// </summary>
        public abstract Article Parse(Dictionary<string, object> d);

        public abstract string ToTitle();

        public abstract Dictionary<string, object> ToHash();

        /// <summary>
        /// 辞書の並びから子の記事を作って加える。読めない要素は飛ばす。
        /// </summary>
        public void RetrieveUnits(List<object> list)
        {
            // A missing list leaves Units as it is.
            if (list == null)
            {
                return;
            }
            foreach (object o in list)
            {
                // An element that is not a Dictionary<string, object> becomes null here, and
                // ParseAny returns null for it, so it is skipped like an unknown class name.
                Article article = ParseAny(o as Dictionary<string, object>);
                if (article != null)
                {
                    _Units.Add(article);
                }
            }
        }

        /// <summary>
        /// 辞書のキーにある並びから子の記事を作って加える。キーが無ければ何もしない。
        /// </summary>
        public void RetrieveUnits(Dictionary<string, object> d, string key)
        {
            if (d == null || !d.ContainsKey(key))
            {
                return;
            }
            // A value of any type other than List<object> becomes null, which the overload above
            // treats as no list.
            RetrieveUnits(d[key] as List<object>);
        }

        /// <summary>
        /// 子の記事を辞書の並びにする。
        /// </summary>
        public List<object> ToChildrenHash()
        {
            List<object> list = new List<object>();
            foreach (Unit unit in _Units)
            {
                // Units that are not articles, such as a Sheet, have no ToHash and are left out of
                // the result.
                Article article = unit as Article;
                if (article != null)
                {
                    list.Add(article.ToHash());
                }
            }
            return list;
        }

        /// <summary>
        /// 各記事クラスの唯一のインスタンスに順に読ませ、最初に読めたものを返す。
        /// </summary>
        public static Article ParseAny(Dictionary<string, object> d)
        {
            // Without the class-name key, no kind is tried at all.
            if (d == null || !d.ContainsKey(ARTICLE_KEY))
            {
                return null;
            }
            // Order matters. The first kind whose Parse returns non-null wins, so a kind placed
            // earlier shadows any later one that would accept the same dictionary. The array is
            // built anew on each call.
            Article[] prototypes = new Article[]
            {
                ArticleText.Instance,
                ArticleSelector.Instance,
                ArticleChoice.Instance,
                ArticleImage.Instance,
                ArticleSound.Instance,
                ArticleCamera.Instance,
                ArticlePlayer.Instance,
                ArticleMovie.Instance,
                ArticlePrefab.Instance,
                ArticleAnimation.Instance,
                ArticleLive2D.Instance,
                ArticleBlock.Instance,
                ArticlePiece.Instance,
                ArticleAlarm.Instance,
            };
            foreach (Article prototype in prototypes)
            {
                Article article = prototype.Parse(d);
                if (article != null)
                {
                    return article;
                }
            }
            // No kind accepted the dictionary.
            return null;
        }
    }
}
