// The host side of the engine stand-in (what the Unity player does): boot, run frames, the scene table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static Dictionary<string, Type[]> SceneTable { get; } = new Dictionary<string, Type[]>();

        // Set when the game calls Application.Quit.
        public static bool QuitRequested { get; set; }

        // Starts the engine afresh: every object of an earlier run is destroyed and PlayerPrefs are read again.
        public static void Boot()
        {
            Engine.Reset();
            PlayerPrefs.Reload();
            QuitRequested = false;
        }

        public static void Frame()
        {
            Engine.Frame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Engine.Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / Time.FrameStep - 1e-6);
            RunFrames(Math.Max(n, 1));
        }

        // Runs frames until the condition holds or maxSeconds of virtual time have passed; true when it held.
        // Frames also wait a little real time while network requests are in flight.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Time.timeAsDouble + maxSeconds;
            while (!condition())
            {
                if (Time.timeAsDouble >= end)
                {
                    return false;
                }
                Engine.Frame();
            }
            return true;
        }

        // Loads a scene at once (SceneManager.LoadScene waits for the end of the frame).
        public static void LoadScene(string name)
        {
            Engine.pendingScene = null;
            Engine.LoadScene(name);
        }

        public static string ActiveScene
        {
            get { return Engine.activeScene; }
        }

        // The active root objects of the scene (and those kept with DontDestroyOnLoad).
        public static GameObject[] Roots()
        {
            return Engine.roots.ToArray();
        }

        // Sends OnApplicationPause(paused) to every active MonoBehaviour, as a device does on leaving/returning.
        public static void Pause(bool paused)
        {
            Engine.BroadcastApplicationMessage("OnApplicationPause", paused);
        }
    }
}
