/*
 * Converts between an XmlDocument and a compact byte stream in which each element name is a single
 * byte from a version-specific table, and text and element ends are marked by a few global token
 * bytes. BuildTokens fills both token dictionaries and must run before LoadBinaryXml or
 * WriteBinaryXml; the constructor calls it. LoadBinaryXml walks the bytes with a stack of open
 * elements: it pushes on each tag byte, fills the top element on a string token and pops on an end
 * token. WriteBinaryXml walks the tree recursively and emits the same tokens. Charset is shared by
 * both directions for text.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ScriptEngine.Legacy
{
    /// <summary>
    /// Ver2.3以降のBinaryXMLをXmldocumentに変換するためのクラス
    /// 基本的に変換するメソッドしかない。
    /// 変換したものに対して加工することはXmlDocumentの機能を使ってほしい
    ///
    /// ■構成
    /// Version Encord RootNode\n
    /// XMLトークン*(バイナリXML)
    /// </summary>
    public class TinyBinaryXml : XmlDocument
    {
        /// <summary>
        /// Selects which local tag table BuildTokens uses; the two tables list tags in different
        /// orders, so one byte can name a different tag in each.
        /// </summary>
        public enum VaplVer
        {
            VER_23,
            VER_30,
        };

        /// <summary>
        /// Ver30の場合にerrorが発生したので。使用するテーブルのものを定数化した
        /// </summary>
        public readonly string[] LOCAL_TOKENS_30 = new string[]
		{
            "game",
            "game_id",
            "game_name",
            "app_name",
            "today_play_max",
            "game_type",
            "view_name",

            "textImage",
            "resources",
            "image",
            "sound",

            "scenarios",
            "scenario",
            "scenario_no",
            "next_no",

            "select_a",
            "select_b",
            "select_c",
            "select_d",
            "select_e",
            "select_f",
            "select_g",
            "select_h",

            "select_a_point",
            "select_b_point",
            "select_c_point",
            "select_d_point",
            "select_e_point",
            "select_f_point",
            "select_g_point",
            "select_h_point",

            "select_a_id",
            "select_b_id",
            "select_c_id",
            "select_d_id",
            "select_e_id",
            "select_f_id",
            "select_g_id",
            "select_h_id",

            "select_a_next_no",
            "select_b_next_no",
            "select_c_next_no",
            "select_d_next_no",
            "select_e_next_no",
            "select_f_next_no",
            "select_g_next_no",
            "select_h_next_no",

            "select_begin_id",

            "texts",
            "text",
            "text_no",
            "text_end",
            "text_mode",
            "text_backImg",
            "text_accessory_1",
            "text_charImgL",
            "text_charImgR",
            "text_accessory_2",
            "text_voice",
            "text_blind",
            "text_size",
            "text_char_vive",
            "text_str_vive",
            "text_device_vive",
            "text_scroll",
            "text_flash",
            "text_text",
        };

        /// <summary>
        /// Tag table for VER_23; as with LOCAL_TOKENS_30, position i maps to byte 69 + i. The
        /// orders differ: byte 90 (index 21) is "select_a_point" here but "select_g" in
        /// LOCAL_TOKENS_30. Only this table has text_charImgRB/LB, and only the other has
        /// text_accessory_1/2.
        /// </summary>
        public readonly string[] LOCAL_TOKENS_23 = new string[] {
			"game",
            "game_id",
            "game_name",
            "app_name",
            "today_play_max",
            "game_type",
            "view_name",
            "textImage",
            "resources",
            "image",
            "sound",
            "scenarios",
            "scenario",
            "scenario_no",
            "next_no",
            "select_a",
            "select_b",
            "select_c",
            "select_d",
            "select_e",
            "select_f",
            "select_a_point",
            "select_b_point",
            "select_c_point",
            "select_d_point",
            "select_e_point",
            "select_f_point",
            "select_a_id",
            "select_b_id",
            "select_c_id",
            "select_d_id",
            "select_e_id",
            "select_f_id",
            "select_a_next_no",
            "select_b_next_no",
            "select_c_next_no",
            "select_d_next_no",
            "select_e_next_no",
            "select_f_next_no",
            "select_begin_id",
            "texts",
            "text",
            "text_no",
            "text_end",
            "text_mode",
            "text_backImg",
            "text_charImgR",
            "text_charImgL",
            "text_charImgRB",
            "text_charImgLB",
            "text_voice",
            "text_blind",
            "text_size",
            "text_char_vive",
            "text_str_vive",
            "text_device_vive",
            "text_scroll",
            "text_flash",
            "text_text",
        };

        /// <summary>
        /// Byte-to-name maps rebuilt by BuildTokens. Global keys are the GlobalToken values 0–3 and
        /// local keys start at 69, so the two ranges never overlap.
        /// </summary>
        private Dictionary<byte, string> _GlobalTokens = new Dictionary<byte, string>();
        private Dictionary<byte, string> _LocalTokens = new Dictionary<byte, string>();

        /// <summary>
        /// Elements opened by tag bytes and not yet closed by END; the top one receives the next
        /// element or text. It persists between LoadBinaryXml calls and is emptied only by
        /// ClearNodes.
        /// </summary>
        private Stack<XmlElement> _NodeStack = new Stack<XmlElement>();

        /// <summary>
        /// Numbered from 0, so SWITCH_PAGE=0, END=1, ENTITY=2 and STR_I=3; these are the byte
        /// values read and written in the stream.
        /// </summary>
        private enum GlobalToken : byte
        {
            SWITCH_PAGE,
            END,
            ENTITY,
            STR_I,
        };

        /// <summary>
        /// Set from the argument of LoadBinaryXml and WriteBinaryXml and used to decode and encode
        /// STR_I text.
        /// </summary>
        private Encoding Charset = Encoding.UTF8;

        public TinyBinaryXml(VaplVer v)
        {
            this.BuildTokens(v);
        }

        /// <summary>
        /// ノードをクリアする
        /// </summary>
        public void ClearNodes()
        {
            // RemoveAll drops the document's children. The stack must be emptied too, or the next
            // load would append into elements no longer in the document.
            this.RemoveAll();
            this._NodeStack.Clear();
        }
        public void BuildTokens(VaplVer v)
        {
            // Clearing first lets a version switch re-key the tables; otherwise Dictionary.Add
            // would throw on the existing keys.
            this._GlobalTokens.Clear();
            this._LocalTokens.Clear();

            var items = System.Enum.GetNames(typeof(GlobalToken));
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                // Enum.Parse turns each name back into its value, so the key is the enum's byte
                // value and the value is its name.
                this._GlobalTokens.Add((byte)System.Enum.Parse(typeof(GlobalToken), item), item);
            }

            if (VaplVer.VER_30 == v)
            {
                for (int i = 0; i < this.LOCAL_TOKENS_30.Length; i++)
                {
                    var item = this.LOCAL_TOKENS_30[i];
                    // Local bytes count up from 69: "game" is 69, "game_id" is 70, and so on in
                    // table order.
                    this._LocalTokens.Add((byte)(69 + i), item);
                }
                return;
            }
            if ((VaplVer.VER_23 == v))
            {
                for (int i = 0; i < this.LOCAL_TOKENS_23.Length; i++)
                {
                    var item = this.LOCAL_TOKENS_23[i];
                    this._LocalTokens.Add((byte)(69 + i), item);
                }
            }
        }


        /// <summary>
        /// バイナリXMLを読み込んでXmlDocumentとする
        /// 
        /// バイナリXMLの構成
        /// Version Encord RootNode
        /// XMLトークン**
        /// </summary>
        public bool LoadBinaryXml(Encoding charset, byte[] data)
        {
            // Data shorter than 4 bytes is rejected, since byte 3 is read as a length below.
            if (data == null || data.Length < 4)
            {
                return false;
            }
            Charset = charset;

            // Byte 3 holds a length l, and token parsing starts at 5 + l. With the header
            // WriteBinaryXml produces, byte 3 is 0, so tokens start at index 5.
            var l = data[3];
            for (var i = 0; i < l; i++)
            {
                // root node
            }

            for (var index = 5 + l; index < data.Length; index++)
            {
                var f = data[index];

                // Bytes 0–3 are global tokens; SWITCH_PAGE and ENTITY are consumed as single bytes
                // with no effect.
                if (_GlobalTokens.ContainsKey(f))
                {
                    var gtoken = (GlobalToken)f;

                    if (gtoken == GlobalToken.STR_I)
                    {
                        // Steps past the STR_I byte, then collects bytes up to the 0 terminator.
                        // The loop leaves index on the terminator, and the outer for's increment
                        // steps past it.
                        index++;
                        var text = new List<byte>();
                        while (data[index] != 0)
                        {
                            text.Add(data[index++]);
                            // A string that runs to the end of data stops here without a
                            // terminator.
                            if (index >= data.Length)
                            {
                                break;
                            }
                        }
                        if (_NodeStack.Count > 0 && _NodeStack.Peek() != null)
                        {
                            // Assigning InnerText replaces any children of the open element.
                            // Example: bytes 70, 3, '1', '2', 0, 1 push game_id, set its text to
                            // "12", then pop it.
                            _NodeStack.Peek().InnerText = Charset.GetString(text.ToArray());
                        }
                    }
                    if (gtoken == GlobalToken.END)
                    {
                        if (_NodeStack.Count > 0)
                        {
                            _NodeStack.Pop();
                        }
                    }
                }
                else if (_LocalTokens.ContainsKey(f))
                {
                    // A tag byte opens a new element; bytes that are neither global nor local are
                    // skipped.
                    var tag = _LocalTokens[f];
                    XmlElement element = this.CreateElement(tag);
                    // With no open element, the new one is appended to the document itself and
                    // becomes its root.
                    if (_NodeStack.Count == 0)
                    {
                        this.AppendChild(element);
                        _NodeStack.Push(element);
                    }
                    else
                    {
                        _NodeStack.Peek().AppendChild(element);
                        _NodeStack.Push(element);
                    }
                }
            }
            // Returns true whenever data passed the length check, whatever its tokens contained.
            return true;
        }

        /// <summary>
        /// ルートノードを作る
        /// </summary>
        public void CreateRootNode()
        {
            // Creates the root only when nothing is open, so a second call, or a call after
            // loading, leaves the document as is.
            if (_NodeStack.Count != 0)
            {
                return;
            }
            XmlElement element = this.CreateElement("game");
            this.AppendChild(element);
            // Pushing "game" makes it the parent of every element LoadBinaryXml reads afterwards.
            _NodeStack.Push(element);
        }

        /// <summary>
        /// XmlドキュメントをバイナリXMLに変換
        /// </summary>
        public List<byte> WriteBinaryXml(Encoding charset)
        {
            Charset = charset;

            var bytes = new List<byte>();
            // Fixed five-byte header; its byte 3 is 0, which matches the 5 + l start offset
            // LoadBinaryXml uses.
            bytes.AddRange(new byte[] { 3, 1, 17, 0, 255 });

            // Only FirstChild and its subtree are serialized.
            this.WriteBytes(this.FirstChild, bytes);

            return bytes;
        }


        private bool WriteBytes(XmlNode node, List<byte> bytes)
        {
            if (node is XmlText)
            {
                // A text node becomes STR_I, the encoded bytes and a 0 terminator, the same layout
                // LoadBinaryXml reads back.
                bytes.Add((byte)GlobalToken.STR_I);
                var text = Charset.GetBytes(node.InnerText);
                if (text.Length > 0)
                {
                    bytes.AddRange(text);
                }
                bytes.Add(0);
            }
            else
            {
                var b = Name2Byte(node.Name);
                // Name2Byte returns 0 for a name not in the current table. The element and its
                // whole subtree are then skipped, and the recursive caller ignores the false.
                if (b == 0)
                {
                    return false;
                }
                // Elements with no child nodes emit nothing, so they are absent after a round
                // trip. Example: <game_id>12</game_id> becomes 70, 3, '1', '2', 0, 1.
                if (node.ChildNodes.Count > 0)
                {
                    bytes.Add(b);
                    foreach (XmlNode child in  node.ChildNodes)
                    {
                        this.WriteBytes(child, bytes);
                    }
                    bytes.Add((byte)GlobalToken.END);
                }
            }
            return true;
        }

        /// <summary>
        /// Linear search of the current local table. 0 means "not found" because no local key is
        /// below 69.
        /// </summary>
        private byte Name2Byte(string name)
        {
            foreach (var item in _LocalTokens)
            {
                if (item.Value == name)
                {
                    return item.Key;
                }
            }
            return 0;
        }
    }

}
