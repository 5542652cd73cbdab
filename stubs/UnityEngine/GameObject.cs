// Stands in for UnityEngine.GameObject: a named object holding components, with active state and a transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        internal int fillDepth;
        internal bool placeholder;
        internal bool claimed;
        // Made by Instantiate (the root of the copy).
        internal bool cloned;
        internal Type[] fillChain = Type.EmptyTypes;
        Transform transformComponent;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            transformComponent.gameObjectRef = this;
            components.Add(transformComponent);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // clone constructor: no registration
        internal GameObject(string name, bool unregistered)
        {
            this.name = name;
            transformComponent = new Transform();
            transformComponent.gameObjectRef = this;
            components.Add(transformComponent);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed)
                {
                    return false;
                }
                Transform t = transformComponent;
                while (t != null)
                {
                    if (!t.gameObject.activeSelfFlag || t.gameObject.isAsset)
                    {
                        return false;
                    }
                    t = t.parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            bool after = activeInHierarchy;
            if (before != after)
            {
                Engine.ActivationChanged(this, after);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters;
        }

        // Rule 4: an object without the component asked for gets one.
        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // When no live component of the type is found, a concrete Component type is added to
            // this object and returned, unlike Unity, whose GetComponent returns null in that
            // case.
            if (c == null && CanAdd(type) && !destroyed)
            {
                c = AddComponent(type);
            }
            return c;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)FindComponent(typeof(T));
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = FindInChildren(typeof(T), includeInactive);
            // Finding nothing on this object or its children adds the component to this object
            // itself, where Unity's GetComponentInChildren returns null.
            if (c == null && CanAdd(typeof(T)) && !destroyed)
            {
                c = AddComponent(typeof(T));
            }
            return (T)(object)c;
        }

        public Component GetComponentInChildren(Type type)
        {
            return FindInChildren(type, false);
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset)
            {
                return null;
            }
            Component c = FindComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in transformComponent.children)
            {
                if (!includeInactive && !child.gameObject.activeSelfFlag)
                {
                    continue;
                }
                c = child.gameObject.FindInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        internal void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeSelfFlag)
            {
                return;
            }
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transformComponent.children)
            {
                child.gameObject.CollectInChildren(list, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            Transform t = transformComponent;
            while (t != null)
            {
                Component c = t.gameObject.FindComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
                t = t.parent;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null, false);
        }

        public void SendMessage(string methodName, object value)
        {
            Engine.SendMessage(this, methodName, value, true);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            // The options argument is ignored, so RequireReceiver behaves like
            // DontRequireReceiver, while Unity logs an error under RequireReceiver when no method
            // receives the message.
            Engine.SendMessage(this, methodName, null, false);
        }

        // Finds an active object by name or path; rule 4: when nothing is found the path is made.
        public static GameObject Find(string name)
        {
            GameObject found = Engine.FindGameObject(name);
            // Unity's Find returns null when no active object matches; here the named object or
            // path is created instead.
            if (found == null)
            {
                found = Engine.CreatePath(name);
            }
            return found;
        }
    }
}
