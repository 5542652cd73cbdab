// Stands in for UnityEngine.Application: platform facts, data folders under GAME_DATA_DIR, OpenURL printing, legacy LoadLevel.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine.Application: data folders sit under GAME_DATA_DIR (else the temp
    /// folder) and are created when read, and LoadLevel only records a pending scene.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        static string DataRoot
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Path.GetTempPath(), "game-data");
                }
                return dir;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string p = Path.Combine(DataRoot, "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(DataRoot, "cache");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static string version { get; set; } = "1.0.0";

        public static int targetFrameRate { get; set; } = 30;

        public static string loadedLevelName
        {
            get { return Engine.activeScene; }
        }

        public static void LoadLevel(string name)
        {
            Engine.pendingScene = name;
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL, where Unity opens it.
            Console.WriteLine("[OpenURL] " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("[Application.Quit]");
            EngineHost.QuitRequested = true;
        }
    }
}
