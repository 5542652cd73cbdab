using System;
using System.Collections.Generic;

namespace ScriptEngine.Legacy
{
    /// <summary>
    /// バイナリXMLからの複雑なパースをやめる
    /// この中にすべて格納する
    ///
    /// Story
    ///  +Resouce
    ///  -Sheet
    ///   +Selection
    ///   +Text
    /// </summary>
    public class VStory
    {
        public string GameName { get; set; }

        public int GameId { get; set; }
        /// <summary>
        /// The loader parses AppName and PlayMax as integers; missing or non-numeric values become
        /// 0.
        /// </summary>
        public int AppName { get; set; }
        public int PlayMax { get; set; }
        /// <summary>
        /// The loader replaces this list with all view_name values in document order.
        /// </summary>
        public List<string> ViewNames = new List<string>();

        /// <summary>
        /// Keyed by resource name; the loader keeps the first of any duplicate names.
        /// </summary>
        public Dictionary<string, Resource> Resources = new Dictionary<string, Resource>();
        /// <summary>
        /// Keyed by Sheet.No; a second sheet with the same number makes Dictionary.Add throw during
        /// loading.
        /// </summary>
        public Dictionary<int, Sheet> Sheets = new Dictionary<int, Sheet>();

        public string TextImage { get; set; }

        /// <summary>
        /// Ext is the file extension without its dot, e.g. "png" for "bg01.png"; Data holds the raw
        /// bytes.
        /// </summary>
        public class Resource
        {
            public string Name;
            public string Ext;
            public byte[] Data;
        }


        public class Sheet
        {
            public int No { get; set; }
            public int NextNo { get; set; }
            /// <summary>
            /// Null when the sheet has no choice, because the loader attaches a Selector only when
            /// at least one choice was found.
            /// </summary>
            public Selector Selector;
            /// <summary>
            /// Keyed by Text.No; a duplicate number makes loading fail.
            /// </summary>
            public Dictionary<int, Text> Texts = new Dictionary<int, Text>();
        }

        /// <summary>
        /// Empty common base shared by Text and Selector.
        /// </summary>
        public class IBand
        {
        }
        public class Text : IBand
        {
            /// <summary>
            /// None is the first member, so a new Text starts in None mode.
            /// </summary>
            public enum ModeType
            {
                None,
                FullScreen,
            }

            public enum EffectType
            {
                In,
                Out,
                None,
            }

            public enum ScrollType
            {
                None,
                B2T,
                T2B,
                L2R,
                R2L,
            }

            public enum Size
            {
                None,
                Big,
            }

            public int No { get; set; }
            public ModeType Mode;
            public bool IsEnd { get; set; }

            /// <summary>
            /// An explicit None is needed because EffectType's first member, and so its default, is
            /// In.
            /// </summary>
            public EffectType Blind = EffectType.None;
            public ScrollType Scroll;

            public string BackImg { get; set; }
            public string AccessoryImg1;
            public string AccessoryImg2;
            public string CharImgLeft { get; set; }
            public string CharImgRight { get; set; }
            public string Voice;

            public Size FontSize;

            public bool IsDeviceVibrating { get; set; }
            public bool IsCharacterVibrating { get; set; }
            public bool IsTextVibrating { get; set; }
            public bool IsFlash { get; set; }

            /// <summary>
            /// Each entry is one page of text. The loader splits text_text at "[NEXT]" and writes
            /// it back joined with a trailing "[NEXT]".
            /// </summary>
            public string[] Lines { get; set; }

            /// <summary>
            /// parser用
            /// </summary>
            public string ModeString
            {
                get
                {
                    // These *String properties return enum member names ("FullScreen", "In",
                    // "B2T", "Big"), which differ from the stored forms the To*String methods
                    // produce ("IN", "B-T", "BIG").
                    return Mode.ToString();
                }
            }
            /// <summary>
            /// parser用
            /// </summary>
            public string BlindString
            {
                get
                {
                    return Blind.ToString();
                }
            }
            /// <summary>
            /// parser用
            /// </summary>
            public string ScrollString
            {
                get
                {
                    return Scroll.ToString();
                }
            }
            /// <summary>
            /// parser用
            /// </summary>
            public string FontSizeString
            {
                get
                {
                    return FontSize.ToString();
                }
            }

            // ------------------

            public void ParseMode(string str)
            {
                // Any non-empty value, even "None", selects FullScreen; only null or "" gives
                // None.
                if (string.IsNullOrEmpty(str))
                {
                    Mode = ModeType.None;
                    return;
                }

                Mode = ModeType.FullScreen;
            }

            public string ToModeString()
            {
                switch (Mode)
                {
                    case ModeType.FullScreen:
                        return "FullScreen";
                }
                // None maps to "", and the loader then omits the element entirely.
                return "";
            }

            public void ParseBlind(string str)
            {
                if (str == null)
                {
                    str = "";
                }
                // Upper-casing makes matching case-insensitive: "in", "In" and "IN" all give In,
                // and anything else gives None.
                str = str.ToUpper();

                if ("IN" == str)
                {
                    Blind = EffectType.In;
                    return;
                }
                if ("OUT" == str)
                {
                    Blind = EffectType.Out;
                    return;
                }
                Blind = EffectType.None;
            }

            public string ToBlindString()
            {
                switch (Blind)
                {
                    case EffectType.In:
                        return "IN";
                    case EffectType.Out:
                        return "OUT";
                }
                return "";
            }

            public void ParseScroll(string str)
            {
                if (str == null)
                {
                    str = "";
                }
                str = str.ToUpper();

                // Accepts each direction in any case, e.g. "b-t" or "T-B".
                if ("B-T" == str)
                {
                    Scroll = ScrollType.B2T;
                    return;
                }
                if ("T-B" == str)
                {
                    Scroll = ScrollType.T2B;
                    return;
                }
                if ("L-R" == str)
                {
                    Scroll = ScrollType.L2R;
                    return;
                }
                if ("R-L" == str)
                {
                    Scroll = ScrollType.R2L;
                    return;
                }

                // "YES" is read as L2R, and ToScrollString writes it back as "L-R", so this value
                // does not round-trip literally.
                if ("YES" == str)
                {
                    Scroll = ScrollType.L2R;
                    return;
                }

                Scroll = ScrollType.None;
            }

            public string ToScrollString()
            {
                switch (Scroll)
                {
                    case ScrollType.B2T:
                        return "B-T";
                    case ScrollType.T2B:
                        return "T-B";
                    case ScrollType.L2R:
                        return "L-R";
                    case ScrollType.R2L:
                        return "R-L";
                }
                return "";
            }

            public void ParseFontSize(string str)
            {
                if (str == null)
                {
                    str = "";
                }
                str = str.ToUpper();

                // Only "BIG", in any case, sets Big; every other value resets to None.
                if ("BIG" == str)
                {
                    FontSize = Size.Big;
                    return;
                }
                FontSize = Size.None;
            }

            public string ToFontSizeString()
            {
                switch (FontSize)
                {
                    case Size.Big:
                        return "BIG";
                }
                return "";
            }
        }

        /// <summary>
        /// 選択肢
        /// </summary>
        public class Selector : IBand
        {
            /// <summary>
            /// Parsed from select_begin_id; 0 when absent.
            /// </summary>
            public int BeginNo;
            /// <summary>
            /// At most eight entries from slots a–h, in slot order, with empty slots skipped.
            /// </summary>
            public List<Choice> Choices = new List<Choice>();
        }

        /// <summary>
        /// 選択肢
        /// </summary>
        public class Choice
        {
            /// <summary>
            /// 選択肢
            /// </summary>
            public string Text;
            /// <summary>
            /// 次の台詞番号
            /// </summary>
            public int NextTextNo;
            /// <summary>
            /// 次のシート番号
            /// </summary>
            public int NextSheetNo;
            /// <summary>
            /// 選択時のポイント
            /// </summary>
            public int Point;
        }
    }
}
