/*
 * Parses the tags array of the search-tags reply into a list of Tag objects, each holding an id
 * and a name. Response.ToObj replaces the whole list on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;


public class SearchTagDto
{
    internal Response m_Response;


    public SearchTagDto()
    {
        m_Response = new Response();
    }

    public class Response
    {
        private const string key_tags = "tags";
        internal List<Tag> _tags;
        public Response()
        {
            _tags = new List<Tag>();
        }

        public void ToObj(Dictionary<string, object> Dic)
        {
            // Clearing first means a missing tags key or a non-list value leaves an empty list.
            // Elements that are not objects are skipped.
            _tags.Clear();
            List<object> list = null;

            if (Dic.ContainsKey(key_tags))
                list = Dic[key_tags] as List<object>;
            if (list == null) return;

            foreach (var i in list)
            {
                var tagDic = i as Dictionary<string, object>;
                if (tagDic != null)
                {
                    Tag item = new Tag();
                    item.ToObj(tagDic);
                    _tags.Add(item);
                }
            }
        }
    }

    public class Tag
    {
        private const string key_m_search_tag_id = "m_search_tag_id";
        private const string key_name = "name";

        public int m_search_tag_id;
        public string name;

        /// <summary>
        /// Keys absent from the element keep the field defaults: 0 for the id and null for the
        /// name.
        /// </summary>
        public void ToObj(Dictionary<string, object> Dic)
        {
            if (Dic.ContainsKey(key_m_search_tag_id))
                m_search_tag_id = Convert.ToInt32(Dic[key_m_search_tag_id]);
            if (Dic.ContainsKey(key_name))
                name = Convert.ToString(Dic[key_name]);
        }
    }
}
