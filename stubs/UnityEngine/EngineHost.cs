// The host side of the engine stand-in (what the Unity player does): boot, run frames, the scene table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static Dictionary<string, Type[]> SceneTable { get; } = new Dictionary<string, Type[]>();

        // Prefabs that carry parts no class is named after (prefab name → the MonoBehaviours on it), filled by the player.
        public static Dictionary<string, Type[]> PrefabTable { get; } = new Dictionary<string, Type[]>();

        // Serialized values that scenes and prefabs hold ("Class.field.field" → value), filled by the player.
        public static Dictionary<string, string> SerializedValues { get; } = new Dictionary<string, string>();

        // Animation clips that play as a prefab opens and call back at their end (MonoBehaviour class → clip seconds
        // and the event's method), filled by the player: the animation event Unity sends from the clip.
        public static Dictionary<string, KeyValuePair<float, string>> AnimationEvents { get; } = new Dictionary<string, KeyValuePair<float, string>>();

        // The player's part: called once a game component's serialized fields are filled (it adds the parts the prefab
        // or scene holds around that component), and as a scene loads, before its root's classes (the scene's own parts).
        public static Action<Component> ComponentFilled { get; set; }
        public static Action<string> SceneLoading { get; set; }

        // A scene or prefab that holds no child NAME at PLACE (PLACE null: the scene holds no object NAME, nor does
        // GameObject.Find make one): Find gives null there, as for a child the code moved away.
        public static void Lacks(Transform place, string name)
        {
            if (place == null)
            {
                Engine.sceneLacks.Add(name);
                return;
            }
            (place.movedAway ??= new HashSet<string>()).Add(name);
        }

        // Set when the game calls Application.Quit.
        public static bool QuitRequested { get; set; }

        // Starts the engine afresh, as a new launch of the app: every object of an earlier run is destroyed,
        // the static fields of the game and its UI library start again (as Unity's domain reload does)
        // and PlayerPrefs are read again.
        public static void Boot()
        {
            Engine.Reset();
            ResetStatics();
            PlayerPrefs.Reload();
            QuitRequested = false;
        }

        // Each mutable static field of the game and its UI library with its value when its class was first set up;
        // a collection is kept as a copy of its first contents and made anew from it at each start (the game
        // fills its static lists in place, so the first object would carry one run's contents into the next).
        static List<KeyValuePair<System.Reflection.FieldInfo, object>> initialStatics;

        static void ResetStatics()
        {
            if (initialStatics == null)
            {
                initialStatics = new List<KeyValuePair<System.Reflection.FieldInfo, object>>();
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string name = assembly.GetName().Name;
                    if (name != "Game" && name != "NGUI")
                    {
                        continue;
                    }
                    foreach (Type type in assembly.GetTypes())
                    {
                        if (type.ContainsGenericParameters)
                        {
                            continue;
                        }
                        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                        foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        {
                            if (!field.IsLiteral && !field.IsInitOnly)
                            {
                                initialStatics.Add(new KeyValuePair<System.Reflection.FieldInfo, object>(field, Fresh(field.GetValue(null))));
                            }
                        }
                    }
                }
                return;
            }
            foreach (KeyValuePair<System.Reflection.FieldInfo, object> initial in initialStatics)
            {
                initial.Key.SetValue(null, Fresh(initial.Value));
            }
        }

        // A new collection with the same contents (other values as they are).
        static object Fresh(object value)
        {
            System.Collections.ICollection collection = value as System.Collections.ICollection;
            if (collection == null)
            {
                return value;
            }
            if (value is Array)
            {
                return ((Array)value).Clone();
            }
            Type type = value.GetType();
            if (collection.Count == 0 && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            try
            {
                return Activator.CreateInstance(type, value);
            }
            catch (Exception)
            {
                return value;
            }
        }

        // One frame; an exception that leaves it is logged and the next frame runs, as Unity does.
        public static void Frame()
        {
            try
            {
                Engine.Frame();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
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
                Frame();
            }
            return true;
        }

        // Loads a scene at once (SceneManager.LoadScene waits for the end of the frame).
        public static void LoadScene(string name)
        {
            Engine.pendingScene = null;
            Engine.LoadScene(name);
        }

        // Loads a scene over the open one at once (additively, as Unity's LoadSceneMode.Additive).
        public static void AddScene(string name)
        {
            Engine.LoadScene(name, true);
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
