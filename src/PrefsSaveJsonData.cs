using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A JSON copy of the identity keys of SolteDor.VCPermanentData, kept in the PlayerPrefs under a
/// name of the caller's, so a lost key store can be noticed at start.
/// </summary>
public static class PrefsSaveJsonData
{
    // The name of the save last loaded, which DeleteUidSave writes back to.
    private static string mLoadedName = null;

    /// <summary>
    /// The save as a dictionary, or null when there is none.
    /// </summary>
    public static Dictionary<string, object> Load(string name)
    {
        mLoadedName = name;
        string json = PlayerPrefs.GetString(name, "");
        if (json == "")
        {
            return null;
        }
        return SolteDor.MiniJson.Deserialize(json) as Dictionary<string, object>;
    }

    /// <summary>
    /// Writes the first save from the key store.
    /// </summary>
    public static void SaveFirst(string name)
    {
        Write(name, FromPermanentData(new Dictionary<string, object>()));
    }

    /// <summary>
    /// Empties the UID of the save last loaded.
    /// </summary>
    public static void DeleteUidSave(Dictionary<string, object> jsonData)
    {
        jsonData[SolteDor.VCPermanentData.KEY.UID.ToString()] = "";
        if (mLoadedName != null)
        {
            Write(mLoadedName, jsonData);
        }
    }

    /// <summary>
    /// Writes the save again with the key store's current values; other entries of jsonData stay.
    /// </summary>
    public static void RemakeJsonFIle(string name, Dictionary<string, object> jsonData)
    {
        Write(name, FromPermanentData(jsonData));
    }

    private static Dictionary<string, object> FromPermanentData(Dictionary<string, object> jsonData)
    {
        foreach (SolteDor.VCPermanentData.KEY key in Enum.GetValues(typeof(SolteDor.VCPermanentData.KEY)))
        {
            jsonData[key.ToString()] = SolteDor.VCPermanentData.GetData(key);
        }
        return jsonData;
    }

    private static void Write(string name, Dictionary<string, object> jsonData)
    {
        PlayerPrefs.SetString(name, SolteDor.MiniJson.Serialize(jsonData));
        PlayerPrefs.Save();
    }
}
