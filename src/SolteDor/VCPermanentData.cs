using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SolteDor
{
    /// <summary>
    /// The persisted key store (the game's saved prefs). Values are strings kept as one JSON entry of
    /// PlayerPrefs, so PlayerPrefs.DeleteAll (the debug panels' UID and all resets) clears them with the
    /// rest, while DeleteAll here clears only this store.
    /// A missing key reads as "".
    /// </summary>
    public static class VCPermanentData
    {
        /// <summary>
        /// Identity keys; they are written through SolteDor.Core.VCPermanentDataCore.
        /// </summary>
        public enum KEY
        {
            UID,
            INSTALL_TOKEN,
            PRIVATE_CODE,
            AES_KEY,
        }

        private const string PREFS_KEY = "VCPermanentData";

        private static Dictionary<string, object> data = null;
        private static string loadedPath = null;

        public static string GetData(KEY key)
        {
            return GetData(key.ToString());
        }

        public static string GetData(string key)
        {
            Dictionary<string, object> store = Load();
            if (!store.ContainsKey(key) || store[key] == null)
            {
                return "";
            }
            return store[key].ToString();
        }

        public static void SetData(string key, string value)
        {
            Load()[key] = value;
            Save();
        }

        public static bool HasKeyAndNullOrEmptyCheck(KEY key)
        {
            return HasKeyAndNullOrEmptyCheck(key.ToString());
        }

        /// <summary>
        /// True when the key is stored with a non-empty value.
        /// </summary>
        public static bool HasKeyAndNullOrEmptyCheck(string key)
        {
            return !string.IsNullOrEmpty(GetData(key));
        }

        public static void Delete(string key)
        {
            if (Load().Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Load().Clear();
            Save();
        }

        /// <summary>
        /// Stored as a JSON list; a missing key gives an empty array.
        /// </summary>
        public static string[] GetDataArray(string key)
        {
            List<object> list = MiniJson.Deserialize(GetData(key)) as List<object>;
            if (list == null)
            {
                return new string[0];
            }
            string[] array = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                array[i] = list[i] == null ? null : list[i].ToString();
            }
            return array;
        }

        public static void SetDataArray(string key, string[] values)
        {
            SetData(key, MiniJson.Serialize(values));
        }

        // Read again when the data folder has changed since the last load, or when the prefs entry is gone.
        private static Dictionary<string, object> Load()
        {
            string path = Application.persistentDataPath;
            if (data == null || loadedPath != path || !PlayerPrefs.HasKey(PREFS_KEY))
            {
                data = MiniJson.Deserialize(PlayerPrefs.GetString(PREFS_KEY, "")) as Dictionary<string, object>;
                if (data == null)
                {
                    data = new Dictionary<string, object>();
                }
                loadedPath = path;
            }
            return data;
        }

        private static void Save()
        {
            PlayerPrefs.SetString(PREFS_KEY, MiniJson.Serialize(data));
        }
    }
}
