/*
 * Defines the request and response shapes for the search API. Send holds the category, sort,
 * paging range and the user's words split into tags and free words, and turns itself into a
 * dictionary with ToDic. Response passes a deserialized reply on to three list objects. Each list
 * reads shared paging and sort fields in ListBase, then builds typed entries: Base holds the
 * common fields, and each subclass adds an id and looks up a master DTO. Sort and order values the
 * server returns outside the enums fall back to those in SearchResultDao's current send data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;
using System.Text.RegularExpressions;


public class SearchResultDto
{
    /// <summary>
    /// These key names are shared by Send.ToDic and ListBase.ToObj, so the paging fields use the
    /// same names in both directions.
    /// </summary>
    private const string key_category = "category";
    private const string key_sort_type = "sort_type";
    private const string key_order_type = "order_type";
    private const string key_limit_min = "limit_min";
    private const string key_limit_max = "limit_max";
    private const string key_tags = "tags";
    private const string key_free_words = "free_words";

    /// <summary>
    /// m_Send stays null until it is assigned from outside; the constructor creates only the
    /// response.
    /// </summary>
    internal Send m_Send;        // サーバーに送るデータ
    internal Response m_Response; // サーバーから受け取ったデータ

    public SearchResultDto()
    {
        m_Response = new Response();
    }

    /// <summary>
    /// Enum values are sent and read as their integer positions, so all=0, title=1, gstory=2 and
    /// chara=3. Reordering the members changes what the server receives.
    /// </summary>
    [Serializable]
    public enum Category
    {
        all,
        title,
        gstory,
        chara,
    }
    [Serializable]
    public enum SortType
    {
        hit, // 一致度
        view_count, // ★つけた
        review, // レビュー数
        release_date, // 配信日
    }
    [Serializable]
    public enum OrderType
    {
        desc,
        asc
    }

    public class Send
    {
        public Category category; // カテゴリ
        public SortType sort_type;
        public OrderType order_type;
        public int limit_min; // 表示上限数（取得開始）
        public int limit_max; // 表示上限数（取得終了）
        public List<string> tags; // 含むタグ
        public List<string> free_words; // 含むフリーワード
        /// <summary>
        /// Joins tags first, then free words, with single spaces. For example, tags [#a] and words
        /// [b, c] give "#a b c". Empty lists give an empty string.
        /// </summary>
        public string org_search_words
        {
            get
            {
                string search_words = "";
                foreach (string tag in tags)
                {
                    if (search_words.Length > 0) search_words += " ";
                    search_words += tag;
                }
                foreach (string word in free_words)
                {
                    if (search_words.Length > 0) search_words += " ";
                    search_words += word;
                }
                return search_words;
            }
        }

        public Send()
        {
            tags = new List<string>();
            free_words = new List<string>();
        }

        public Send(string search_words)
        {
            tags = new List<string>();
            free_words = new List<string>();
            SetWords(search_words);
        }

        public Send(string search_words, Category k_category, SortType sortType, OrderType orderType)
        {
            tags = new List<string>();
            free_words = new List<string>();
            SetWords(search_words);
            category = k_category;
            sort_type = sortType;
            order_type = orderType;
        }

        /// <summary>
        /// 取得したワードを、タグとフリーワードに分ける
        /// </summary>
        /// <param name="search_words"></param>
        public void SetWords(string search_words)
        {
            // Both lists are rebuilt from scratch on each call, so earlier words are discarded.
            tags.Clear();
            free_words.Clear();
            if (string.IsNullOrEmpty(search_words)) return;
            // Full-width spaces and number signs are normalized first, so full-width input splits
            // and is classified the same way as ASCII input.
            search_words = search_words.Replace("　", " ");
            search_words = search_words.Replace("＃", "#");
            // Splitting on single spaces yields empty entries for repeated spaces, and the next
            // check skips them. For example, "#a  b #a" gives tags [#a] and free words [b].
            foreach (string word in search_words.Split(' '))
            {
                if (string.IsNullOrEmpty(word)) continue;
                // A word that starts with # is a tag and keeps the #; anything else is a free
                // word.
                if (Regex.IsMatch(word, "^#"))
                {
                    // 重複タグのアクセスを禁止
                    if (!tags.Contains(word))
                        tags.Add(word);
                }
                else
                {
                    // 重複フリーワードのアクセスを禁止
                    if (!free_words.Contains(word))
                        free_words.Add(word);
                }
            }

            // もしフリーワードにタグが入っているのなら除外
            foreach (var word in free_words)
            {
                foreach (var tag in tags)
                {
                    if (tag == word)
                        free_words.Remove(word);
                }
            }
        }


        public static bool checkFreeWords(List<string> words)
        {
            return true;
        }

        /// <summary>
        /// Enums are added as integers. Tags and free words are added as the live List objects
        /// themselves.
        /// </summary>
        public Dictionary<string, object> ToDic()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add(key_category, (int)category);
            dic.Add(key_sort_type, (int)sort_type);
            dic.Add(key_order_type, (int)order_type);
            dic.Add(key_free_words, free_words);
            dic.Add(key_tags, tags);
            dic.Add(key_limit_min, limit_min);
            dic.Add(key_limit_max, limit_max);
            return dic;
        }
        /// <summary>
        /// Copies field by field into an existing instance. Afterwards the tag and word lists are
        /// shared by reference, so a later SetWords on either object changes both.
        /// </summary>
        public static void Copy(ref Send to, Send from)
        {
            to.category = from.category;
            to.limit_max = from.limit_max;
            to.limit_min = from.limit_min;
            to.tags = from.tags;
            to.free_words = from.free_words;
            to.sort_type = from.sort_type;
            to.order_type = from.order_type;
        }
    }

    public class Response
    {
        private const string key_title_list = "title_list";
        private const string key_gstory_list = "gstory_list";
        private const string key_chara_list = "chara_list";

        internal TitleList title_list; // サーバーが返してきた作品リスト
        internal GStoryList gstory_list; // サーバーが返してきた物語リスト
        internal CharaList chara_list; // サーバーが返してきたキャラ

        public Response()
        {
            title_list = new TitleList();
            gstory_list = new GStoryList();
            chara_list = new CharaList();
        }

        /// <summary>
        /// Only lists whose key is present are updated; a missing key keeps that list's previous
        /// contents. A value that is not a JSON object arrives as null, and that list ends up
        /// cleared.
        /// </summary>
        public void ToObj(Dictionary<string, object> dic)
        {
            if (dic.ContainsKey(key_title_list))
                title_list.ToObj(dic[key_title_list] as Dictionary<string, object>);
            if (dic.ContainsKey(key_gstory_list))
                gstory_list.ToObj(dic[key_gstory_list] as Dictionary<string, object>);
            if (dic.ContainsKey(key_chara_list))
                chara_list.ToObj(dic[key_chara_list] as Dictionary<string, object>);
        }
    }
    /// <summary>
    /// 作品、物語、キャラの共通FIELD群
    /// </summary>
    public class ListBase
    {
        public const string key_sort_type = "sort_type";
        public const string key_order_type = "order_type";
        public const string key_list = "list";
        public int limit_min; // 表示上限数（取得開始） 0から始まる
        public int limit_max; // 表示上限数（取得終了）
        public SortType sort_type;
        public OrderType order_type;

        public virtual void ToObj(Dictionary<string, object> dic)
        {
            if (dic == null)
                return;
            // The paging limits are read with the outer class's key names, so the reply is
            // expected to use the same strings as Send.
            if (dic.ContainsKey(key_limit_min))
                limit_min = Convert.ToInt32(dic[key_limit_min]);
            if (dic.ContainsKey(key_limit_max))
                limit_max = Convert.ToInt32(dic[key_limit_max]);
            if (dic.ContainsKey(key_sort_type))
            {
                int value = Convert.ToInt32(dic[key_sort_type]);
                // The range check guards the cast. For example, 3 becomes release_date, while 7
                // falls back to the sort type that was sent.
                if (Enum.IsDefined(typeof(SortType), value))
                {
                    sort_type = (SortType)Enum.ToObject(typeof(SortType), value);
                }
                else
                {
                    // Needs SearchResultDao's DTO to have an assigned send object.
                    // SearchResultDao.Using sets m_Send before it parses the reply.
                    sort_type = SearchResultDao._Dto.m_Send.sort_type;
                }
            }
            if (dic.ContainsKey(key_order_type))
            {
                int value = Convert.ToInt32(dic[key_order_type]);
                if (Enum.IsDefined(typeof(OrderType), value))
                {
                    order_type = (OrderType)Enum.ToObject(typeof(OrderType), value);
                }
                else
                {
                    order_type = SearchResultDao._Dto.m_Send.order_type;
                }
            }
        }
    }
    /// <summary>
    /// タイトルリスト
    /// </summary>
    public class TitleList : ListBase
    {
        internal List<Title> list;

        public TitleList()
        {
            list = new List<Title>();
        }

        /// <summary>
        /// Reads paging and sort fields through the base, then replaces the entry list. The list
        /// key is read with the indexer, so a reply without it throws KeyNotFoundException. A
        /// non-list value or an empty list leaves the list empty.
        /// </summary>
        public override void ToObj(Dictionary<string, object> dic)
        {
            base.ToObj(dic);
            list.Clear();
            if (dic == null)
                return;

            var listObj = dic[key_list] as List<object>;
            if (listObj != null && listObj.Count > 0)
            {
                foreach (var i in listObj)
                {
                    var tagDic = i as Dictionary<string, object>;
                    if (i != null)
                    {
                        Title item = new Title();
                        item.ToObj(tagDic);
                        list.Add(item);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 物語リスト
    /// </summary>
    public class GStoryList : ListBase
    {
        internal List<Gstory> list;

        public GStoryList()
        {
            list = new List<Gstory>();
        }

        /// <summary>
        /// Follows the same flow as TitleList but produces Gstory entries.
        /// </summary>
        public override void ToObj(Dictionary<string, object> dic)
        {
            base.ToObj(dic);
            list.Clear();
            if (dic == null)
                return;

            var listObj = dic[key_list] as List<object>;
            if (listObj != null && listObj.Count > 0)
            {
                foreach (var i in listObj)
                {
                    var tagDic = i as Dictionary<string, object>;
                    if (i != null)
                    {
                        Gstory item = new Gstory();
                        item.ToObj(tagDic);
                        list.Add(item);
                    }
                }
            }
        }
    }
    /// <summary>
    /// キャラリスト
    /// </summary>
    public class CharaList : ListBase
    {
        internal List<Chara> list;

        public CharaList()
        {
            list = new List<Chara>();
        }

        public override void ToObj(Dictionary<string, object> dic)
        {
            // Clears before the base read, unlike the other two lists. The end state is the same
            // because base.ToObj does not touch the list.
            list.Clear();
            base.ToObj(dic);
            if (dic == null)
                return;

            var listObj = dic[key_list] as List<object>;
            if (listObj != null && listObj.Count > 0)
            {
                foreach (var i in listObj)
                {
                    var tagDic = i as Dictionary<string, object>;
                    if (i != null)
                    {
                        Chara item = new Chara();
                        item.ToObj(tagDic);
                        list.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 作品、物語、キャラの共通FIELD群
    /// </summary>
    public class Base
    {
        internal float rating_avg;
        internal int total_rating_count;
        internal Category category;
        internal string release_date;
        internal string name;
        internal string caption;


        /// <summary>
        /// Each field is set only when its key exists, so an absent key keeps the previous or
        /// default value.
        /// </summary>
        public virtual void ToObj(Dictionary<string, object> dic)
        {
            // The average is parsed from its string form, so numeric and string JSON values both
            // work; for example, "3.5" gives 3.5. An unparsable value sets 0. Parsing uses the
            // current culture.
            if (dic.ContainsKey("total_rating_avg"))
                if (!float.TryParse(Convert.ToString(dic["total_rating_avg"]), out rating_avg))
                    rating_avg = 0;

            if (dic.ContainsKey("total_rating_count"))
                total_rating_count = Convert.ToInt32(dic["total_rating_count"]);

            if (dic.ContainsKey("target_release_date"))
                release_date = Convert.ToString(dic["target_release_date"]);

            if (dic.ContainsKey("target_name"))
                name = Convert.ToString(dic["target_name"]);

            if (dic.ContainsKey("caption"))
                caption = Convert.ToString(dic["caption"]);

        }
    }

    public class Title : Base
    {
        internal int m_title_id;
        internal MTitleDto Dto;

        public override void ToObj(Dictionary<string, object> dic)
        {
            base.ToObj(dic);

            if (dic.ContainsKey("m_title_id"))
                m_title_id = Convert.ToInt32(dic["m_title_id"]);
            // The master lookup runs even when m_title_id is absent. In that case it uses 0, or
            // the id left by an earlier ToObj on this object.
            Dto = MasterDao.MTitleDao.GetDto(m_title_id);
            // category is fixed by the subclass and is not read from the reply.
            category = SearchResultDto.Category.title;
        }
    }
    public class Gstory : Base
    {
        internal int m_gstory_id;
        internal MGstoryDto Dto;

        public override void ToObj(Dictionary<string, object> dic)
        {
            base.ToObj(dic);

            if (dic.ContainsKey("m_gstory_id"))
                m_gstory_id = Convert.ToInt32(dic["m_gstory_id"]);
            Dto = MasterDao.MGstoryDao.GetDto(m_gstory_id);
            category = SearchResultDto.Category.gstory;
        }
    }
    public class Chara : Base
    {
        internal int m_chara_id;
        internal int m_gstory_id;
        internal MCharaDto Dto;

        public override void ToObj(Dictionary<string, object> dic)
        {
            base.ToObj(dic);

            if (dic.ContainsKey("m_chara_id"))
                m_chara_id = Convert.ToInt32(dic["m_chara_id"]);
            if (dic.ContainsKey("m_gstory_id"))
                m_gstory_id = Convert.ToInt32(dic["m_gstory_id"]);
            // Master data is looked up by character id only; m_gstory_id is kept as a plain field.
            Dto = MasterDao.MCharaDao.GetDto(m_chara_id);
            category = SearchResultDto.Category.chara;
        }
    }
}
