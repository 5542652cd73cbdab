/*
 * Builds file paths for sound and material files by joining a root folder and a name, and writes
 * bytes there. The root is the TempAudioDir of Config.Instance, or Unity's temporary cache folder
 * when that is unset or empty.
 */
using System.IO;

namespace ScriptEngine
{
    /// <summary>
    /// 音源と素材のファイルを、Configの temp_audio_dir の下に置く。
    /// </summary>
    public class DownloadClient
    {
        private static DownloadClient _Instance = null;

        public static DownloadClient Singleton()
        {
            if (_Instance == null)
            {
                _Instance = new DownloadClient();
            }
            return _Instance;
        }

        public string GetPath(string name)
        {
            string root = Config.Instance != null ? Config.Instance.TempAudioDir : null;
            if (string.IsNullOrEmpty(root))
            {
                // The root is joined without adding a separator, so TempAudioDir must end with
                // one.
                root = UnityEngine.Application.temporaryCachePath + "/";
            }
            return root + name;
        }

        public void Save(string name, byte[] bytes)
        {
            string path = GetPath(name);
            // Creates any folders named in the name, e.g. "se/a.wav". An existing file is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
    }
}
