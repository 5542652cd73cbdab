/*
 * A static singleton, not a scene object, so its values stay for the life of the process across
 * scene loads.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
    /// <summary>
    /// シーンをまたいで残る、名前付きの値の入れ物。
    /// </summary>
    public class PermanentMemory
    {
        private static PermanentMemory _Instance = null;
        private Dictionary<string, Dictionary<string, object>> _Memory = new Dictionary<string, Dictionary<string, object>>();

        public static PermanentMemory Singleton()
        {
            if (_Instance == null)
            {
                _Instance = new PermanentMemory();
            }
            return _Instance;
        }

        public void Set(string key, Dictionary<string, object> values)
        {
            // Replaces the whole dictionary under the key; nothing is merged.
            _Memory[key] = values;
        }

        /// <summary>
        /// 無ければnull。
        /// </summary>
        public Dictionary<string, object> Get(string key)
        {
            if (!_Memory.ContainsKey(key))
            {
                return null;
            }
            // Returns the stored dictionary itself, so changes made to it are seen by later Get
            // calls.
            return _Memory[key];
        }
    }
}
