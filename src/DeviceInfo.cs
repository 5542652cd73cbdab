using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// Facts about the device sent with the user requests. There is no device behind this build, so
/// they are the plain values of the machine the game runs on.
/// </summary>
public static class DeviceInfo
{
    private const string IDFV_PREFS_KEY = "DEVICE_IDFV";

    /// <summary>
    /// Whether the OS lets the app show notifications. Nothing here turns them off.
    /// </summary>
    public static bool PushNotificationSettings
    {
        get { return true; }
    }

    /// <summary>
    /// The device clock, as yyyy-MM-dd HH:mm:ss.
    /// </summary>
    public static string DeviceTime
    {
        get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// "wifi" while a network is up, otherwise "none".
    /// </summary>
    public static string ConnectType
    {
        get { return NetworkInterface.GetIsNetworkAvailable() ? "wifi" : "none"; }
    }

    /// <summary>
    /// Two-letter region code of the current culture, "JP" when the culture names no region.
    /// </summary>
    public static string Country
    {
        get
        {
            string name = CultureInfo.CurrentCulture.Name;
            int dash = name.LastIndexOf('-');
            return dash > 0 ? name.Substring(dash + 1).ToUpperInvariant() : "JP";
        }
    }

    /// <summary>
    /// Two-letter language code of the current culture, "ja" for the invariant culture.
    /// </summary>
    public static string Language
    {
        get
        {
            string code = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            return (string.IsNullOrEmpty(code) || code == "iv") ? "ja" : code;
        }
    }

    /// <summary>
    /// The vendor identifier of this install: made once and kept in the prefs.
    /// </summary>
    public static string Idfv
    {
        get
        {
            string idfv = PlayerPrefs.GetString(IDFV_PREFS_KEY, "");
            if (idfv == "")
            {
                idfv = Guid.NewGuid().ToString().ToUpperInvariant();
                PlayerPrefs.SetString(IDFV_PREFS_KEY, idfv);
                PlayerPrefs.Save();
            }
            return idfv;
        }
    }

    /// <summary>
    /// Bytes taken by the files under path, 0 when it does not exist.
    /// </summary>
    public static long GetDeviceSaveMaterialSize(string path)
    {
        if (!Directory.Exists(path))
        {
            return 0;
        }
        long size = 0;
        foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
        {
            size += new FileInfo(file).Length;
        }
        return size;
    }
}
