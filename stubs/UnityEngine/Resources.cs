// Stands in for UnityEngine.Resources: prefabs built from the class named by the path (DESIGN rule 2), blank assets otherwise.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, Type> behaviourTypes;
        static int assemblyCount;

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // Without a type the path decides: prefab and font folders give a GameObject, the rest a texture.
        public static Object Load(string path)
        {
            Type type = path.Contains("Prefab") || path.StartsWith("Font/") || FindBehaviour(LastSegment(path)) != null
                ? typeof(GameObject)
                : typeof(Texture2D);
            return Load(path, type);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o)
            {
                return o;
            }
            // For the types Make knows, every path yields a new object here, where Unity returns
            // null when no asset exists at the path.
            o = Make(path, systemTypeInstance);
            loaded[key] = o;
            return o;
        }

        static string LastSegment(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        static Object Make(string path, Type type)
        {
            string name = LastSegment(path);
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return MakePrefab(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return MakePrefab(name).GetComponent(type);
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                return new Texture2D(4, 4) { name = name };
            }
            if (type == typeof(Sprite))
            {
                return Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0f, 0f, 4f, 4f), Vector2.zero);
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip { name = name };
            }
            if (type == typeof(TextAsset))
            {
                return new TextAsset { name = name };
            }
            if (type == typeof(Font))
            {
                return new Font { name = name };
            }
            return null;
        }

        // A prefab: a template kept outside the scene (never awake), carrying the MonoBehaviour named like the path's last part.
        static GameObject MakePrefab(string name)
        {
            GameObject prefab = new GameObject(name, true);
            prefab.isAsset = true;
            // A prefab named for its part ("Layout/Announce", "Tab/FreeTab") carries the class with that name and
            // a Container or Controller suffix, where no class has the bare name.
            Type t = FindBehaviour(name) ?? FindBehaviour(name + "Container") ?? FindBehaviour(name + "Controller");
            if (t != null)
            {
                prefab.AddComponent(t);
            }
            Type[] parts;
            if (EngineHost.PrefabTable.TryGetValue(name, out parts))
            {
                foreach (Type part in parts)
                {
                    if (prefab.FindComponent(part) == null)
                    {
                        prefab.AddComponent(part);
                    }
                }
            }
            return prefab;
        }

        internal static Type FindBehaviour(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (behaviourTypes == null || assemblies.Length != assemblyCount)
            {
                assemblyCount = assemblies.Length;
                behaviourTypes = new Dictionary<string, Type>();
                foreach (Assembly a in assemblies)
                {
                    string an = a.GetName().Name;
                    if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib")
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, x => x != null);
                    }
                    foreach (Type x in types)
                    {
                        if (typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition && !behaviourTypes.ContainsKey(x.Name))
                        {
                            behaviourTypes[x.Name] = x;
                        }
                    }
                }
            }
            Type found;
            return behaviourTypes.TryGetValue(name, out found) ? found : null;
        }
    }
}
