/*
 * Bundles the request and reply of one chapter time-release call. Send turns the chapter id into
 * the key/value dictionary sent to the server, and Response copies values out of the dictionary
 * the server returns. The constructor creates both parts up front, so callers can set m_Send and
 * read m_Response without null checks. Response.ToObj only overwrites fields whose keys are
 * present, so a missing key leaves the field's default or earlier value.
 */
using UnityEngine;
using System.Collections.Generic;
using SolteDor;
using System;

public class TimeReleaseStoryInfoDto
{

    //この2つは変えない
    public Send m_Send;
    public Response m_Response;

    public TimeReleaseStoryInfoDto()
    {

        m_Send = new Send();
        m_Response = new Response();
    }

    //***************************Send**********************

    public class Send
    {
        public int chapter_id;

        // サーバーに送るデータをここで辞書化する
        public Dictionary<string, object> ToDic()
        {
            var dic = new Dictionary<string, object>();
            // Only chapter_id is sent, and the key string must match the name the server reads.
            dic.Add("chapter_id", chapter_id);

            return dic;


        }
    }


    //***************************Response**********************


    public class Response
    {
        /// <summary>
        /// どのエラーかのステータス
        /// </summary>
        public Status check_result;

        public string chapter_name;
        public int exchange_point;

        public string release_time;

        public int next_chapter_id;

        public int next_scenario_id;

        public int m_gstory_id;

        // 値渡しのKey
        // サーバーのからくる値はすべて、Keyをここに変数化しておく
        private const string key_check_result = "check_result";

        private const string key_chapter_name = "chapter_name";
        private const string key_exchange_point = "exchange_point";
        private const string key_release_time = "release_time";

        private const string key_next_chapter_id = "next_chapter_id";
        private const string key_next_scenario_id = "next_scenario_id";
        private const string key_m_gstory_id = "m_gstory_id";

        // サーバーからくるDictionary型から値を取り出す
        public void ToObj(Dictionary<string, object> Dic)
        {
            // Enum
            if (Dic.ContainsKey(key_check_result))
            {
                // Convert.ToInt32 accepts whatever numeric type the parser produced, so a long 1
                // becomes the int 1 and then maps to can_release.
                int CheckResultBuf = Convert.ToInt32(Dic[key_check_result]);
                // Only 0, 1, 2 and 9 are defined. Any other code, for example 5, falls to
                // Status.error instead of becoming an undefined enum value.
                if (Enum.IsDefined(typeof(Response.Status), CheckResultBuf))
                {
                    check_result = (Response.Status)Enum.ToObject(typeof(Response.Status), CheckResultBuf);
                }
                else
                {
                    check_result = Response.Status.error;
                }
            }

            // 文字列
            if (Dic.ContainsKey(key_chapter_name))
            {
                chapter_name = Convert.ToString(Dic[key_chapter_name]);
            }

            // 整数
            if (Dic.ContainsKey(key_exchange_point))
            {
                exchange_point = Convert.ToInt32(Dic[key_exchange_point]);
            }

            // 文字列
            if (Dic.ContainsKey(key_release_time))
            {
                release_time = Convert.ToString(Dic[key_release_time]);
            }


            // 整数
            if (Dic.ContainsKey(key_next_chapter_id))
            {
                next_chapter_id = Convert.ToInt32(Dic[key_next_chapter_id]);
            }

            // 整数
            if (Dic.ContainsKey(key_next_scenario_id))
            {
                next_scenario_id = Convert.ToInt32(Dic[key_next_scenario_id]);
            }

            // 整数
            if (Dic.ContainsKey(key_m_gstory_id))
            {
                m_gstory_id = Convert.ToInt32(Dic[key_m_gstory_id]);
            }

        }
        /// <summary>
        /// The first three members take 0, 1 and 2 implicitly. When check_result is absent from the
        /// reply, the field keeps its default 0, which reads as lack_of_pt.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// ポイント足りてません
            /// </summary>
            lack_of_pt,

            /// <summary>
            /// 解放可能
            /// </summary>
            can_release,

            /// <summary>
            /// 解放済み
            /// </summary>
            relased,


            /// <summary>
            /// Set to 9 explicitly, so codes 3 to 8 are undefined and ToObj turns them into error
            /// as well.
            /// </summary>
            error = 9,

        }
    }

}
