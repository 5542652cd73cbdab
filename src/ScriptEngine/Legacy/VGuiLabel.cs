/*
 * Draws text with Unity IMGUI, either in one GUI.Label call or glyph by glyph on a grid whose cell
 * width equals the font size. A static flag set by CheckOneByteCharacters chooses between the two.
 * AddNewLine separately wraps space-separated words into lines and strips non-ASCII characters.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace ScriptEngine.Legacy
{
    internal class VGuiLabel
    {
        /// <summary>
        /// Shared by all callers; only CheckOneByteCharacters sets it, and Show reads it on every
        /// call.
        /// </summary>
        public static bool AreOneByteCharacters = false;

        public static void Show(Rect startRect, string str, GUIStyle style)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            if (startRect.width == 0)
            {
                return;
            }

            float fontHeight = style.fontSize * 1.2f;
            float fontWeight = style.fontSize * 1.0f;

            float x = startRect.x;
            float y = startRect.y;

            // Example: width 200 and fontSize 20 give maxCount 10, and a 25-character string gives
            // maxLines 25 / 10 + 1 = 3. Mathf.Max keeps the divisor at least 1 when the rect is
            // narrower than one cell.
            int maxCount = (int)(startRect.width / fontWeight);
            int maxLines = str.Length / Mathf.Max(maxCount, 1) + 1;
            int line = 0;
            float x_point = 0.0f;

            if (AreOneByteCharacters)
            {
                // The whole string goes to GUI.Label with the caller's style, so Unity's own
                // wrapping and alignment apply.
                GUI.Label(startRect, str, style);
                return;
            }

            // Only MiddleLeft and LowerLeft shift y; every other alignment is drawn from the
            // top-left, because the copied style below forces UpperLeft. maxLines ignores '\n', so
            // the shift is an estimate.
            if (style.alignment != TextAnchor.UpperLeft)
            {
                if (style.alignment == TextAnchor.MiddleLeft)
                {
                    y += (startRect.height - (fontHeight * maxLines)) / 2.0f;
                }
                else if (style.alignment == TextAnchor.LowerLeft)
                {
                    y += (startRect.height - (fontHeight * maxLines));
                }
            }

            var s = new GUIStyle(style)
            {
                alignment = TextAnchor.UpperLeft
            };

            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '\r')
                {
                    continue;
                }
                if (c == '\n')
                {
                    x_point = 0.0f;
                    line++;
                    continue;
                }
                // Each glyph gets a rect twice the step size in both directions.
                var r = new Rect
                {
                    x = x + x_point,
                    y = y + (fontHeight * line),
                    width = fontWeight * 2,
                    height = fontHeight * 2
                };
                GUI.Label(r, c.ToString(), s);
                x_point += fontWeight;

                // The check runs after advancing, so with width 200 and step 20 a line holds 11
                // glyphs. x_point reaches 200 after ten glyphs, which is not greater than 200, so
                // the wrap comes only after the eleventh.
                if (x_point > startRect.width)
                {
                    x_point = 0.0f;
                    line++;
                }
            }
        }

        /// <summary>
        /// 記号またはアルファベットのみの場合は改行を無効化する
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool CheckOneByteCharacters(string input)
        {
            // Strings of two characters or fewer leave the flag unchanged and return its current
            // value.
            if (input == null || input.Length <= 2)
            {
                return AreOneByteCharacters;
            }

            var pat = new Regex("[\u0001-\u007f]+");
            var m = pat.Match(input);

            // Match finds only the first run of U+0001–U+007F characters, and the flag is set when
            // that run exceeds 90% of the input. "Hello, world" (12 ASCII characters) passes since
            // 12 > 10.8. A 20-character string with a non-ASCII character at index 10 has a first
            // run of 10 and fails.
            if (m.Success && 0.9f * input.Length < m.Value.Length)
            {
                VGuiLabel.AreOneByteCharacters = true;
            }
            else
            {
                VGuiLabel.AreOneByteCharacters = false;
            }

            return AreOneByteCharacters;
        }

        public static string AddNewLine(Rect startRect, string input, GUIStyle style)
        {
            // Example: width 200 and fontSize 20 give a limit of 20 characters per line.
            float maxCount = startRect.width / style.fontSize * 2.0f; //適当
            string[] words = input.Split(' ');
            string result = "";

            // Starting at -1 cancels the space counted for the first word.
            float len = -1;
            foreach (string word in words)
            {
                // Example with limit 20: "the quick brown fox jumps" packs the first four words to
                // length 19. "jumps" would need 25, so it starts a new line at length 5.
                if (maxCount > len + word.Length + 1)
                {
                    if (result.Length == 0 || result.EndsWith("\n"))
                    {
                        result = result + word;
                        len = word.Length;
                    }
                    else
                    {
                        result = result + " " + word;
                        len = len + word.Length + 1;
                    }
                }
                else
                {
                    result = result + System.Environment.NewLine + word;
                    len = word.Length;
                }
            }
            MonoBehaviour.print(result);
            // Every character outside U+0000–U+007F is removed after wrapping, so lines can be
            // shorter than computed above.
            result = new Regex("[^\u0000-\u007F]").Replace(result, "");

            return result;
        }
    }
}
