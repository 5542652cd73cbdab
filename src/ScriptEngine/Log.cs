/*
 * Assigning Error or Info prints the text with a prefix, as an error or as a normal log entry.
 */
namespace ScriptEngine
{
    /// <summary>
    /// エンジンのログ。書き込んだ文をUnityのログに出す。
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Created on the first Singleton call.
        /// </summary>
        private static Log _Instance = null;

        public static Log Singleton()
        {
            if (_Instance == null)
            {
                _Instance = new Log();
            }
            return _Instance;
        }

        public string Error
        {
            set { UnityEngine.Debug.LogError("[ScriptEngine] " + value); }
        }

        public string Info
        {
            set { UnityEngine.Debug.Log("[ScriptEngine] " + value); }
        }
    }
}
