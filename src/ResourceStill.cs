using System.IO;
using UnityEngine;

/// <summary>
/// The folder where album stills are saved, and the notice to the device's media library.
/// </summary>
public class ResourceStill
{
    /// <summary>
    /// Saved stills go here; the folder is created on first use.
    /// </summary>
    public string LocalDir
    {
        get
        {
            string dir = Application.persistentDataPath + "/Still";
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// Tells the media library about a saved file. There is no media library here, so it only reports the file.
    /// </summary>
    public void MediaScan(string path)
    {
        UnityEngine.Debug.Log("media scan: " + path);
    }
}
