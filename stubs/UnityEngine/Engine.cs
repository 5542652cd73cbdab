// Stands in for the Unity player loop: object registry, messages, coroutines, Invoke, destroys and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simulated player loop over a registry of root objects and their behaviours: adding a
    /// component awakes and enables it when its object is active in the hierarchy, and later calls
    /// to Frame send Start, Update, LateUpdate, OnWillRenderObject and OnGUI, step coroutines, fire
    /// Invoke entries and run timed destroys. Activation, enable and destroy changes go through
    /// ActivationChanged, EnabledChanged and DestroyNow, which send OnEnable, OnDisable and
    /// OnDestroy and stop that behaviour's coroutines and invokes. Methods are found by name
    /// through a cached reflection lookup. LoadScene replaces the roots (except those marked
    /// dontDestroyOnLoad) with one object carrying the scene table's types.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static string activeScene = "";
        internal static string pendingScene;
        // Names of root objects the active scene does not hold: a Find of such a name gives null (EngineHost.Lacks).
        internal static readonly HashSet<string> sceneLacks = new HashSet<string>();

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public double time;
            public float repeat;
        }

        internal static void Register(GameObject go)
        {
            roots.Add(go);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go.isAsset && !go.destroyed && !roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in Subtree(root))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Subtree(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static GameObject FindGameObject(string path)
        {
            bool rootOnly = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject go in rootOnly ? roots.ToArray() : AllSceneObjects())
            {
                if (go.name != parts[0] || go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = rest.Length == 0 ? go.transform : go.transform.FindExisting(rest);
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike Unity's GameObject.Find, which gives null when nothing matches, this makes a new
        /// root object named after the path's first part when none is found and that name is not in
        /// sceneLacks; a one-part path marks that new object as a placeholder.
        /// </summary>
        internal static GameObject CreatePath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            GameObject root = null;
            foreach (GameObject go in roots.ToArray())
            {
                if (go.name == parts[0] && !go.destroyed && go.activeSelf)
                {
                    root = go;
                    break;
                }
            }
            foreach (GameObject go in parts.Length > 1 && root == null ? AllSceneObjects() : new GameObject[0])
            {
                // A path from an object inside the scene ("MainCamera/…") goes on from that object.
                if (go.name == parts[0] && !go.destroyed && go.activeInHierarchy)
                {
                    root = go;
                    break;
                }
            }
            if (root == null && sceneLacks.Contains(parts[0]))
            {
                return null;
            }
            if (root == null)
            {
                root = new GameObject(parts[0]);
                root.placeholder = parts.Length == 1;
            }
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            return rest.Length == 0 ? root : root.transform.Find(rest)?.gameObject;
        }

        // ---- components and messages ----

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.gameObjectRef = go;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                ctor.Invoke(c, null);
            }
            go.components.Add(c);
            if (fill)
            {
                FieldFiller.Fill(c);
            }
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (go.activeInHierarchy)
                {
                    Awaken(mb);
                }
            }
            return c;
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabledFlag && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Message(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Message(mb, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Collect(go, list);
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed)
                {
                    continue;
                }
                if (nowActive)
                {
                    if (mb.gameObject.activeInHierarchy)
                    {
                        Awaken(mb);
                    }
                }
                else
                {
                    Disable(mb);
                    StopAllCoroutines(mb);
                }
            }
        }

        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    list.Add(mb);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelfFlag)
                {
                    Collect(child.gameObject, list);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy && !mb.destroyed)
            {
                if (value)
                {
                    Awaken(mb);
                }
                else
                {
                    Disable(mb);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "|" + name + "|" + argCount;
            if (methodCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }

        // Calls a method by name; returns what it returned (an IEnumerator is started as a coroutine by Message).
        internal static object CallMethod(object target, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, withArg ? 1 : 0);
            if (m == null && !withArg)
            {
                m = FindMethod(target.GetType(), name, 1);
                if (m != null)
                {
                    return Invoke(m, target, new object[] { Missing(m) });
                }
            }
            if (m == null)
            {
                return null;
            }
            return Invoke(m, target, withArg ? new object[] { arg } : null);
        }

        static object Missing(MethodInfo m)
        {
            ParameterInfo p = m.GetParameters()[0];
            if (p.HasDefaultValue)
            {
                return p.DefaultValue;
            }
            return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null)
            {
                return;
            }
            object result = Invoke(m, mb, null);
            if (result is IEnumerator routine)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        internal static bool SendMessage(GameObject go, string name, object value, bool withArg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed)
                {
                    continue;
                }
                MethodInfo m = FindMethod(c.GetType(), name, withArg ? 1 : 0) ?? (withArg ? FindMethod(c.GetType(), name, 0) : FindMethod(c.GetType(), name, 1));
                if (m == null)
                {
                    continue;
                }
                received = true;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { withArg ? value : Missing(m) };
                object result = Invoke(m, mb, args);
                if (result is IEnumerator routine)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            return received;
        }

        internal static void BroadcastApplicationMessage(string name, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                {
                    MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
                    if (m != null)
                    {
                        Invoke(m, mb, arg == null ? null : new object[] { arg });
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastStepFrame = Time.frameCount;
            co.wait = null;
            co.resumeAt = 0;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object y = co.routine.Current;
            if (y is WaitForSeconds ws)
            {
                co.resumeAt = Time.timeAsDouble + ws.seconds;
                co.wait = ws;
            }
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
            {
                Coroutine child = StartCoroutine(co.owner, nested, null);
                co.wait = child;
            }
            else
            {
                co.wait = y;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.wait;
            // WaitForFixedUpdate resumes on the next frame here, the same as a null yield; Unity
            // resumes it after the physics step's FixedUpdate.
            if (w == null || w is WaitForFixedUpdate)
            {
                return co.lastStepFrame < Time.frameCount;
            }
            if (w is WaitForSeconds)
            {
                return Time.timeAsDouble >= co.resumeAt - 1e-6;
            }
            if (w is WaitForEndOfFrame)
            {
                return false;
            }
            if (w is Coroutine child)
            {
                return child.done;
            }
            if (w is CustomYieldInstruction cy)
            {
                return !cy.keepWaiting;
            }
            if (w is AsyncOperation op)
            {
                return op.isDone;
            }
            return co.lastStepFrame < Time.frameCount;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || !coroutines.Contains(co))
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                bool ready;
                if (endOfFrame)
                {
                    ready = co.wait is WaitForEndOfFrame;
                }
                else
                {
                    try
                    {
                        ready = Ready(co);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        co.done = true;
                        coroutines.Remove(co);
                        continue;
                    }
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == owner && co.routine == routine)
                {
                    Stop(co);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null)
            {
                Stop(routine);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == owner && co.methodName == methodName)
                {
                    Stop(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Stop(co);
                }
            }
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.timeAsDouble + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return invokes.Exists(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e))
                {
                    continue;
                }
                if (e.owner.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (Time.timeAsDouble >= e.time - 1e-6)
                {
                    if (e.repeat > 0f)
                    {
                        e.time += e.repeat;
                    }
                    else
                    {
                        invokes.Remove(e);
                    }
                    CallMethod(e.owner, e.name, null, false);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> e in destroyQueue.ToArray())
            {
                if (Time.timeAsDouble >= e.Value - 1e-6)
                {
                    destroyQueue.Remove(e);
                    DestroyNow(e.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>(Subtree(go));
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            EndBehaviour(mb);
                        }
                    }
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                    (go.transform.parent.movedAway ??= new HashSet<string>()).Add(go.name);
                }
                roots.Remove(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
            }
            else if (obj is Transform tr)
            {
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    EndBehaviour(mb);
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed)
            {
                return;
            }
            Disable(mb);
            if (mb.awoken)
            {
                Message(mb, "OnDestroy");
            }
            StopAllCoroutines(mb);
            CancelInvoke(mb, null);
            behaviours.Remove(mb);
        }

        // ---- scenes ----

        // ADDITIVE loads the scene over the open one, which stays the active scene.
        internal static void LoadScene(string name, bool additive = false)
        {
            foreach (GameObject go in additive ? new GameObject[0] : roots.ToArray())
            {
                if (!go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            foreach (KeyValuePair<Object, double> e in destroyQueue.ToArray())
            {
                if (e.Key.destroyed)
                {
                    destroyQueue.Remove(e);
                }
            }
            activeScene = additive ? activeScene : name;
            if (!additive)
            {
                sceneLacks.Clear();
                // Unity unloads the unused assets as a scene replaces another, which collects the garbage: what the
                // old scene left is finalized here, not at a random moment during the new one.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            Debug.Log("[engine] scene " + name + (additive ? " (over " + activeScene + ")" : ""));
            Type[] types;
            if (!EngineHost.SceneTable.TryGetValue(name, out types))
            {
                new GameObject("Controller");
                Debug.LogError("[engine] no scene named " + name + " in the scene table");
                return;
            }
            EngineHost.SceneLoading?.Invoke(name);
            // The scene's classes are all there before any of them awakes, as in a loaded scene.
            GameObject root = new GameObject("Controller");
            root.activeSelfFlag = false;
            // Unity builds a scene from its serialized objects; here the scene is one inactive
            // "Controller" object given each type listed in the scene table, then activated, so
            // every type is added before any of them awakes.
            foreach (Type t in types)
            {
                root.AddComponent(t);
            }
            root.SetActive(true);
        }

        static bool HasRenderer(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is Renderer && !c.destroyed)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
            {
                DestroyNow(go);
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            FieldFiller.pending.Clear();
            activeScene = "";
            pendingScene = null;
            sceneLacks.Clear();
        }

        // ---- the frame ----

        internal static void Frame()
        {
            HttpFetch.WaitInFlight();
            Time.Advance();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && !mb.destroyed && mb.awoken && mb.enabledFlag && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    mb.startedAt = Time.time;
                    FieldFiller.FillPending(mb);
                    Message(mb, "Start");
                }
            }
            // The frame sends no FixedUpdate, unlike Unity, which calls it at fixed time steps
            // before Update; Start is sent in the loop above only to behaviours that are awoken,
            // enabled and active, one frame's pass at a time.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy)
                {
                    Message(mb, "Update");
                }
            }
            // Unity sends an animation event from a playing clip at its event time; here the
            // method named in AnimationEvents is sent once per behaviour, on the first frame at
            // which at least that many seconds of Time.time have passed since the behaviour's
            // Start.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                KeyValuePair<float, string> clip;
                if (mb.started && !mb.animationEventSent && !mb.destroyed && mb.gameObject.activeInHierarchy
                    && EngineHost.AnimationEvents.TryGetValue(mb.GetType().Name, out clip) && Time.time - mb.startedAt >= clip.Key)
                {
                    mb.animationEventSent = true;
                    Message(mb, clip.Value);
                }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy)
                {
                    Message(mb, "LateUpdate");
                }
            }
            // Rendering: Unity sends OnWillRenderObject to the scripts on an object whose renderer is drawn (one camera here).
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.enabledFlag && HasRenderer(mb.gameObject) && mb.gameObject.activeInHierarchy && FindMethod(mb.GetType(), "OnWillRenderObject", 0) != null)
                {
                    Message(mb, "OnWillRenderObject");
                }
            }
            GUI.BeginFrame();
            // OnGUI is sent once per frame here; Unity calls it several times a frame, at least
            // once for the layout event and once for the repaint event, and again for input
            // events.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy)
                {
                    Message(mb, "OnGUI");
                }
            }
            GUI.EndFrame();
            RunCoroutines(true);
            RunDestroys();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }
    }
}
