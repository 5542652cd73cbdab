// Stands in for UnityEngine's immediate-mode GUI (the debug screens' OnGUI): each frame's controls are recorded
// for the player to print, and a press or a typed value the player queued is handed to the next OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    // A control drawn by OnGUI: its kind (Label, Button, Field, Toggle), its text and, for fields, its number.
    public sealed class GUIControl
    {
        public string Kind;
        public string Text;
        public int Field = -1;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
        }

        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        static List<GUIControl> drawing = new List<GUIControl>();
        static readonly HashSet<string> pressed = new HashSet<string>();
        static readonly Dictionary<int, string> typed = new Dictionary<int, string>();

        // The controls drawn in the last frame.
        public static IList<GUIControl> Drawn { get; private set; } = new List<GUIControl>();

        // The next OnGUI pass sees the button (or toggle) with this text pressed.
        public static void Press(string text)
        {
            pressed.Add(text);
        }

        // The next OnGUI pass sees TEXT typed into the field with this number.
        public static void Type(int field, string text)
        {
            typed[field] = text;
        }

        internal static void BeginFrame()
        {
            drawing = new List<GUIControl>();
        }

        internal static void EndFrame()
        {
            Drawn = drawing;
            pressed.Clear();
            typed.Clear();
        }

        internal static void Draw(string kind, string text)
        {
            drawing.Add(new GUIControl { Kind = kind, Text = text });
        }

        internal static bool Pressed(string kind, string text)
        {
            Draw(kind, text);
            return pressed.Contains(text);
        }

        internal static string Field(string text)
        {
            int number = 0;
            foreach (GUIControl c in drawing)
            {
                if (c.Field >= 0)
                {
                    number++;
                }
            }
            string value;
            if (!typed.TryGetValue(number, out value))
            {
                value = text;
            }
            drawing.Add(new GUIControl { Kind = "Field", Text = value, Field = number });
            return value;
        }

        public static void Label(Rect position, string text)
        {
            Draw("Label", text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Draw("Label", text);
        }

        public static bool Button(Rect position, string text)
        {
            return Pressed("Button", text);
        }

        public static string TextField(Rect position, string text)
        {
            return Field(text);
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Draw("Label", text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Pressed("Button", text);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUI.Field(text);
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return GUI.Field(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return GUI.Pressed("Toggle", text) ? !value : value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }
    }
}
