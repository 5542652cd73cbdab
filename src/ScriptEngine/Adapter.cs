// Script XML read by the engine (element names upper case; every SCENARIO at any depth is a sheet, in document order):
//   SCENARIO: SCENARIO_ID (sheet number), NEXT_NO (next sheet, 0 = end of script), TEXTS/TEXT,
//             SELECT_A..SELECT_H (choice text; a choice exists only when SELECT_x_ID is non-zero),
//             SELECT_x_ID (TEXT_NO to start at in the target sheet; its first text when none has it),
//             SELECT_x_NEXT_NO (target sheet; 0 or absent = this sheet's NEXT_NO), SELECT_x_POINT, SELECT_BEGIN_ID.
//   TEXT:     TEXT_NO, TEXT_TEXT (newlines removed, split on [NEXT], empty parts dropped; one line a part),
//             TEXT_NAME (speaker), TEXT_END ("YES" = the sheet ends after this text),
//             TEXT_CHARIMGL, TEXT_CHARIMGR, TEXT_ACCESSORY_1, TEXT_ACCESSORY_2 (image names of the lines), TEXT_BGM.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ScriptEngine
{
    /// <summary>
    /// Turns a script's XML into sheets. Each TEXT becomes an ArticleBlock labelled
    /// "s{SCENARIO_ID}.t{TEXT_NO}" holding its ArticleImage and ArticleSound units, then one
    /// ArticleText a line. A sheet with choices ends with an ArticleSelector.
    /// </summary>
    public static class Adapter
    {
        private static readonly string[] CHOICE_KEYS = new string[] { "A", "B", "C", "D", "E", "F", "G", "H" };
        private static readonly string[] IMAGE_TAGS = new string[] { "TEXT_CHARIMGL", "TEXT_CHARIMGR", "TEXT_ACCESSORY_1", "TEXT_ACCESSORY_2" };

        /// <summary>
        /// 入れ物のファイルの最初の項目を読み、シートにする。読めなければnull。
        /// </summary>
        public static List<Sheet> LoadFile(string path)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    PackageReader reader = new PackageReader(stream);
                    if (!reader.CheckHeader())
                    {
                        Log.Singleton().Error = "Adapter.LoadFile(): bad header " + path;
                        return null;
                    }
                    string label;
                    string content;
                    if (!reader.Take(out label, out content))
                    {
                        Log.Singleton().Error = "Adapter.LoadFile(): no entry " + path;
                        return null;
                    }
                    return ToSheets(content);
                }
            }
            catch (Exception e)
            {
                Log.Singleton().Error = "Adapter.LoadFile(): " + path + " " + e.Message;
                return null;
            }
        }

        public static List<Sheet> ToSheets(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            List<Sheet> sheets = new List<Sheet>();
            foreach (XmlNode scenario in document.SelectNodes("//SCENARIO"))
            {
                sheets.Add(ToSheet(scenario));
            }
            return sheets;
        }

        private static Sheet ToSheet(XmlNode scenario)
        {
            Sheet sheet = new Sheet();
            sheet.Number = ParseInt(scenario, "SCENARIO_ID");
            sheet.NextNumber = ParseInt(scenario, "NEXT_NO");

            foreach (XmlNode text in scenario.SelectNodes("TEXTS/TEXT"))
            {
                ArticleBlock block = new ArticleBlock();
                block.Label = Label(sheet.Number, ParseInt(text, "TEXT_NO"));
                foreach (string tag in IMAGE_TAGS)
                {
                    string name = ParseString(text, tag);
                    if (!string.IsNullOrEmpty(name))
                    {
                        block.Units.Add(new ArticleImage() { Name = name });
                    }
                }
                string bgm = ParseString(text, "TEXT_BGM");
                if (!string.IsNullOrEmpty(bgm))
                {
                    block.Units.Add(new ArticleSound() { Name = bgm });
                }
                string speaker = ParseString(text, "TEXT_NAME");
                string lines = ParseString(text, "TEXT_TEXT");
                if (lines != null)
                {
                    lines = lines.Replace("\r", "").Replace("\n", "");
                    foreach (string message in lines.Split(new string[] { "[NEXT]" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        block.Units.Add(new ArticleText() { Speaker = speaker, Message = message });
                    }
                }
                sheet.UnitsAdd(block);
                if (ParseString(text, "TEXT_END") == "YES")
                {
                    sheet.EndLabels.Add(block.Label);
                }
            }

            ArticleSelector selector = new ArticleSelector();
            selector.BeginLabel = Label(sheet.Number, ParseInt(scenario, "SELECT_BEGIN_ID"));
            foreach (string key in CHOICE_KEYS)
            {
                int textNo = ParseInt(scenario, "SELECT_" + key + "_ID");
                if (textNo == 0)
                {
                    continue;
                }
                int toSheet = ParseInt(scenario, "SELECT_" + key + "_NEXT_NO");
                if (toSheet == 0)
                {
                    toSheet = sheet.NextNumber;
                }
                ArticleChoice choice = new ArticleChoice();
                choice.Text = ParseString(scenario, "SELECT_" + key);
                choice.Point = ParseInt(scenario, "SELECT_" + key + "_POINT");
                choice.ToSheet = toSheet;
                choice.ToLabel = Label(toSheet, textNo);
                selector.Units.Add(choice);
            }
            if (selector.Units.Count > 0)
            {
                sheet.UnitsAdd(selector);
            }
            return sheet;
        }

        /// <summary>
        /// ブロックのラベル。シート12のテキスト3なら "s12.t3"。
        /// </summary>
        public static string Label(int sheetNumber, int textNo)
        {
            return "s" + sheetNumber + ".t" + textNo;
        }

        private static int ParseInt(XmlNode node, string xpath)
        {
            int result;
            string value = ParseString(node, xpath);
            if (value == null || !int.TryParse(value.Trim(), out result))
            {
                return 0;
            }
            return result;
        }

        private static string ParseString(XmlNode node, string xpath)
        {
            XmlNode match = node.SelectSingleNode(xpath);
            if (match == null)
            {
                return null;
            }
            return match.InnerText;
        }
    }
}
