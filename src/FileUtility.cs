using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using SolteDor;

/// <summary>
/// File work for the caches. A downloaded file is cached by the type in its URL's cache query:
/// Weekly files are kept for a number of days after their last use, Size files up to a total
/// size, Daily files for the current day only. MyRoom files live beside the BGM of the sound
/// utility, as the My Room callers build their paths.
/// </summary>
public static class FileUtility
{
    public enum CACHE_TYPE
    {
        Weekly = 1,
        Size = 2,
        Daily = 3,
        MyRoom = 4,
    }

    private const string DATE_FORMAT = "yyyyMMdd";

    /// <summary>
    /// The folder of a cache type, with path appended when it is not empty. An unknown type gives
    /// "".
    /// </summary>
    public static string GetCacheDirPath(int cacheType, string path)
    {
        string dir;
        switch (cacheType)
        {
            case (int)CACHE_TYPE.Weekly:
            case (int)CACHE_TYPE.Size:
            case (int)CACHE_TYPE.Daily:
                dir = Application.temporaryCachePath + "/" + (CACHE_TYPE)cacheType;
                break;
            case (int)CACHE_TYPE.MyRoom:
                dir = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, CACHE_TYPE.MyRoom);
                break;
            default:
                return "";
        }
        if (!string.IsNullOrEmpty(path))
        {
            dir = dir + "/" + path;
        }
        return dir;
    }

    public static bool IsFile(string path)
    {
        return File.Exists(path);
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Deletes the folder and everything in it. A missing folder is left as it is.
    /// </summary>
    public static void DeleteDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// Deletes the folders of every cache type.
    /// </summary>
    public static void AllDeleteDirectory()
    {
        foreach (CACHE_TYPE type in Enum.GetValues(typeof(CACHE_TYPE)))
        {
            DeleteDirectory(GetCacheDirPath((int)type, ""));
        }
    }

    /// <summary>
    /// True when the day given as yyyyMMdd lies more than keepDays before today. A day that does not
    /// parse is not stale.
    /// </summary>
    public static bool IsDeleteCheck(string date, int keepDays)
    {
        DateTime day;
        if (!DateTime.TryParseExact(date, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
        {
            return false;
        }
        return day.AddDays(keepDays) < DateTime.Today;
    }

    /// <summary>
    /// Deletes the weekly cache files not used within keepDays.
    /// </summary>
    public static void CheckWeeklyDirectory(int keepDays)
    {
        DeleteOldFiles(GetCacheDirPath((int)CACHE_TYPE.Weekly, ""), keepDays);
    }

    /// <summary>
    /// The daily cache holds one folder a day, named yyyyMMdd; every folder but today's is deleted.
    /// </summary>
    public static void CheckDailyDirectory()
    {
        string dir = GetCacheDirPath((int)CACHE_TYPE.Daily, "");
        if (!Directory.Exists(dir))
        {
            return;
        }
        string today = DateTime.Now.ToString(DATE_FORMAT);
        foreach (string sub in Directory.GetDirectories(dir))
        {
            if (Path.GetFileName(sub) != today)
            {
                Directory.Delete(sub, true);
            }
        }
    }

    /// <summary>
    /// While the size cache holds more than sizeLimit bytes, its least recently used file is
    /// deleted.
    /// </summary>
    public static void CheckSizeDirectory(long sizeLimit)
    {
        string dir = GetCacheDirPath((int)CACHE_TYPE.Size, "");
        if (!Directory.Exists(dir))
        {
            return;
        }
        List<FileInfo> files = new List<FileInfo>();
        long total = 0;
        foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
        {
            FileInfo info = new FileInfo(file);
            files.Add(info);
            total += info.Length;
        }
        files.Sort((a, b) => a.LastAccessTime.CompareTo(b.LastAccessTime));
        foreach (FileInfo info in files)
        {
            if (total <= sizeLimit)
            {
                break;
            }
            total -= info.Length;
            info.Delete();
        }
    }

    /// <summary>
    /// Deletes the My Room files of the chara, kept under the title's domain name, that were not
    /// used within keepDays.
    /// </summary>
    public static void CheckMyroomDirectory(int keepDays, string domainName, int charaId)
    {
        DeleteOldFiles(GetCacheDirPath((int)CACHE_TYPE.MyRoom, domainName + "/" + charaId), keepDays);
    }

    /// <summary>
    /// The image in the file as a texture, or null when there is no such file. A width or height of
    /// 0 leaves the size to the image.
    /// </summary>
    public static Texture2D Texture2DFromFile(string path, int width = 0, int height = 0)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        byte[] bytes = File.ReadAllBytes(path);
        Texture2D texture = new Texture2D(width > 0 ? width : 2, height > 0 ? height : 2);
        texture.LoadImage(bytes);
        return texture;
    }

    private static void DeleteOldFiles(string dir, int keepDays)
    {
        if (!Directory.Exists(dir))
        {
            return;
        }
        foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
        {
            if (IsDeleteCheck(File.GetLastAccessTime(file).ToString(DATE_FORMAT), keepDays))
            {
                File.Delete(file);
            }
        }
    }
}
