/*
 * Text box colour, position, auto-play waits and back wait, given by a site subclass set as
 * Instance.
 */
using UnityEngine;

namespace ScriptEngine.Site
{
    /// <summary>
    /// テキスト枠の設定。待ち時間はミリ秒。
    /// </summary>
    public abstract class TextBoxConfig
    {
        public static TextBoxConfig Instance { get; set; }

        public abstract Color TextColor { get; }
        public abstract Vector3 Position { get; }
        public abstract float WaitAutoLow { get; }
        public abstract float WaitAutoNormal { get; }
        public abstract float WaitAutoHigh { get; }
        public abstract float WaitBack { get; }
    }
}
