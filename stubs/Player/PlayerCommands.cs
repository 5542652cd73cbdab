// The host's typed commands (stand in for a person's taps on the device): tree, tap, type, scroll, wait, scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class PlayerCommands
{
    // Frames run after each command so that what it started can go on (1/3 s).
    public const int FramesBetweenCommands = 10;

    public static bool QuitRequested { get; private set; }

    // Runs one command line and returns what it prints.
    public static string Execute(string line)
    {
        string cmd = line.Trim();
        if (cmd.Length == 0)
        {
            return "";
        }
        string rest = "";
        int space = cmd.IndexOf(' ');
        if (space > 0)
        {
            rest = cmd.Substring(space + 1).Trim();
            cmd = cmd.Substring(0, space);
        }
        string result;
        switch (cmd)
        {
            case "tree":
                result = Tree(rest.Length == 0 ? null : rest);
                break;
            case "tap":
                // an IMGUI control's text may hold spaces ("gui:BGM MUTE"): all of it is the control
                int gap = rest.StartsWith("gui:") ? -1 : rest.IndexOf(' ');
                result = gap < 0 ? Tap(rest) : Tap(rest.Substring(0, gap), rest.Substring(gap + 1).Trim());
                break;
            case "type":
                int split = rest.IndexOf(' ');
                result = split < 0 ? "usage: type PATH TEXT" : Type(rest.Substring(0, split), rest.Substring(split + 1));
                break;
            case "scroll":
                string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                float dx, dy;
                if (words.Length != 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                    || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                {
                    return "usage: scroll PATH DX DY";
                }
                result = Scroll(words[0], dx, dy);
                break;
            case "wait":
                float seconds;
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    return "usage: wait SECONDS";
                }
                Wait(seconds);
                return "";
            case "scene":
                return Scene();
            case "quit":
                QuitRequested = true;
                return "";
            default:
                return "commands: tree [PATH] | tap PATH [METHOD] | type PATH TEXT | scroll PATH DX DY | wait SECONDS | scene | quit";
        }
        EngineHost.RunFrames(FramesBetweenCommands);
        return result;
    }

    public static string Scene()
    {
        return EngineHost.ActiveScene;
    }

    public static void Wait(float seconds)
    {
        EngineHost.RunSeconds(seconds);
    }

    // The active object at PATH ("A/B/C" from a root, or the end of such a path anywhere); nothing is made.
    // "Name#N" is the N-th active object of that name among its siblings (as tree numbers them: Name, Name#2, …).
    public static GameObject Resolve(string path)
    {
        string[] parts = path.Trim('/').Split('/');
        List<GameObject> roots = new List<GameObject>(EngineHost.Roots()).FindAll(r => r.activeInHierarchy);
        foreach (GameObject root in roots)
        {
            GameObject found = Search(root, parts, roots);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // The name and the N of "Name#N" (N is 0 when the part has no number: any object of the name).
    static string NameOf(string part, out int nth)
    {
        nth = 0;
        int hash = part.LastIndexOf('#');
        if (hash > 0 && int.TryParse(part.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) && nth > 0)
        {
            return part.Substring(0, hash);
        }
        nth = 0;
        return part;
    }

    // The objects beside GO (the same parent, or the roots) that are active; GO is among them.
    static List<GameObject> Siblings(GameObject go, List<GameObject> roots)
    {
        return go.transform.parent == null ? roots : ActiveChildren(go.transform.parent.gameObject);
    }

    static List<GameObject> ActiveChildren(GameObject go)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject c = go.transform.GetChild(i).gameObject;
            if (c.activeInHierarchy)
            {
                list.Add(c);
            }
        }
        return list;
    }

    // 1 for the first active object of its name among its siblings, 2 for the second, …
    static int Rank(GameObject go, List<GameObject> siblings)
    {
        int n = 0;
        foreach (GameObject s in siblings)
        {
            if (s.name == go.name)
            {
                n++;
            }
            if (s == go)
            {
                return n;
            }
        }
        return n;
    }

    // A path ending in "Name#N" names one of objects that exist: none is made for it.
    static bool Numbered(string path)
    {
        int nth;
        string[] parts = path.TrimEnd('/').Split('/');
        NameOf(parts[parts.Length - 1], out nth);
        return nth > 0;
    }

    static bool Matches(GameObject go, string part, Func<List<GameObject>> siblings)
    {
        int nth;
        string name = NameOf(part, out nth);
        return go.name == name && (nth == 0 || Rank(go, siblings()) == nth);
    }

    static GameObject Search(GameObject go, string[] parts, List<GameObject> roots)
    {
        if (!go.activeInHierarchy)
        {
            return null;
        }
        if (Matches(go, parts[0], () => Siblings(go, roots)))
        {
            GameObject end = Descend(go, parts, 1);
            if (end != null)
            {
                return end;
            }
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject found = Search(go.transform.GetChild(i).gameObject, parts, roots);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    static GameObject Descend(GameObject go, string[] parts, int index)
    {
        if (index == parts.Length)
        {
            return go;
        }
        List<GameObject> children = ActiveChildren(go);
        foreach (GameObject child in children)
        {
            if (Matches(child, parts[index], () => children))
            {
                GameObject end = Descend(child, parts, index + 1);
                if (end != null)
                {
                    return end;
                }
            }
        }
        return null;
    }

    // The active objects (under PATH, or all), indented, with label texts, input values and a mark on what can be tapped.
    public static string Tree(string path)
    {
        StringBuilder sb = new StringBuilder();
        if (path == null)
        {
            List<GameObject> roots = new List<GameObject>(EngineHost.Roots()).FindAll(r => r.activeInHierarchy);
            foreach (GameObject root in roots)
            {
                Print(root, 0, sb, Rank(root, roots));
            }
            foreach (GUIControl c in GUI.Drawn)
            {
                sb.Append(c.Kind == "Field" ? "gui:" + c.Field + " [input \"" + c.Text + "\"]" : "gui:" + c.Text + (c.Kind == "Label" ? "" : " [tap]")).Append('\n');
            }
        }
        else
        {
            GameObject go = Resolve(path);
            if (go == null)
            {
                return "no active object " + path;
            }
            Print(go, 0, sb, Rank(go, Siblings(go, new List<GameObject>(EngineHost.Roots()).FindAll(r => r.activeInHierarchy))));
        }
        return sb.ToString().TrimEnd('\n');
    }

    // RANK numbers an object that shares its name with active siblings before it (Name#2: a path can name it so).
    static void Print(GameObject go, int depth, StringBuilder sb, int rank)
    {
        if (!go.activeInHierarchy)
        {
            return;
        }
        sb.Append(' ', depth * 2).Append(go.name);
        if (rank > 1)
        {
            sb.Append('#').Append(rank);
        }
        if (CanTap(go) && !Greyed(go) && !ColliderOff(go) && CoveredBy(go) == null)
        {
            sb.Append(" [tap]");
        }
        UILabel label;
        if (go.TryGetComponent(out label) && label.enabled)
        {
            sb.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
        }
        UnityEngine.UI.Text uiText;
        if (go.TryGetComponent(out uiText) && uiText.enabled)
        {
            // uGUI text (the SDK sample scenes)
            sb.Append(" \"").Append((uiText.text ?? "").Replace("\n", "\\n")).Append('"');
        }
        UIInput input;
        if (go.TryGetComponent(out input))
        {
            sb.Append(" [input \"").Append(input.value).Append("\"]");
        }
        sb.Append('\n');
        List<GameObject> children = ActiveChildren(go);
        foreach (GameObject child in children)
        {
            Print(child, depth + 1, sb, Rank(child, children));
        }
    }

    static MethodInfo OnClickOf(Type type)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    }

    // NGUI sends a tap only to an object whose collider is on.
    static bool ColliderOff(GameObject go)
    {
        Collider collider;
        return go.TryGetComponent(out collider) && !collider.enabled;
    }

    // NGUI gives a touch to what is drawn on top: a popup open on the game's popup panel (PopupPanel, where
    // CommonPopupManager shows every popup; the last one shown) covers every object outside it that no panel of a higher
    // depth draws (an object is drawn at the highest depth of the panels it is in). A clone on another panel, such as a
    // story's page or chat line in its scroll view, is no popup. A web view's page is the device's own view, over all of it,
    // and a developer's panel is opened over the game. With no popup open, a dialog of the scene that is open (SceneTable)
    // covers what is outside it. The popup covering GO, or null.
    static GameObject CoveredBy(GameObject go)
    {
        if (go.GetComponentInParent<WebViewObject>() != null || Array.Exists(go.transform.root.GetComponents<MonoBehaviour>(), mb => SceneTable.OverGame(mb.GetType().Name)))
        {
            return null;
        }
        GameObject popup = null;
        int depth = 0;
        foreach (GameObject root in EngineHost.Roots())
        {
            foreach (UIPanel panel in root.GetComponentsInChildren<UIPanel>())
            {
                PopupPanel popups;
                if (!panel.TryGetComponent(out popups))
                {
                    continue;
                }
                for (int i = 0; i < panel.transform.childCount && (popup == null || panel.depth > depth || popup.transform.parent == panel.transform); i++)
                {
                    GameObject child = panel.transform.GetChild(i).gameObject;
                    if (child.activeInHierarchy && child.name.EndsWith("(Clone)"))
                    {
                        popup = child;
                        depth = panel.depth;
                    }
                }
            }
        }
        if (popup == null && SceneTable.OpenDialog() != null)
        {
            // A dialog of the scene, open with no popup over it.
            popup = SceneTable.OpenDialog();
            depth = DrawDepth(popup);
        }
        return popup != null && !go.transform.IsChildOf(popup.transform) && DrawDepth(go) <= depth ? popup : null;
    }

    static int DrawDepth(GameObject go)
    {
        int depth = 0;
        UIPanel panel;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.gameObject.TryGetComponent(out panel) && panel.depth > depth)
            {
                depth = panel.depth;
            }
        }
        return depth;
    }

    // A greyed-out button (UIButton.isEnabled false) takes no tap, as NGUI's does.
    static bool Greyed(GameObject go)
    {
        UIButton button;
        return go.TryGetComponent(out button) && !button.isEnabled;
    }

    public static bool CanTap(GameObject go)
    {
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if (mb is UIButton || mb is UIEventTrigger || OnClickOf(mb.GetType()) != null)
            {
                return true;
            }
        }
        return WiredByName(go) != null;
    }

    // Something fires on a tap of the object: an OnClick receiver besides UIButton/UIEventTrigger, or their onClick lists.
    static bool HasReceiver(GameObject go)
    {
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if ((mb is UIButton b && b.onClick.Count > 0) || (mb is UIEventTrigger t && t.onClick.Count > 0))
            {
                return true;
            }
            if (!(mb is UIButton) && !(mb is UIEventTrigger) && OnClickOf(mb.GetType()) != null)
            {
                return true;
            }
        }
        return false;
    }

    // The object's UIButton or UIEventTrigger calls METHOD on a tap.
    static bool Wires(GameObject go, string method)
    {
        UIButton button;
        UIEventTrigger trigger;
        return (go.TryGetComponent(out button) && button.onClick.Exists(d => d.methodName == method))
            || (go.TryGetComponent(out trigger) && trigger.onClick.Exists(d => d.methodName == method));
    }

    // The scene's usual wiring of a button whose list is empty: On<object name> on the nearest MonoBehaviour
    // above it that has such a public method (the scenes themselves are not in the code).
    static string WiredByName(GameObject go)
    {
        string method = "On" + go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null) != null)
                {
                    return method;
                }
            }
        }
        return null;
    }

    // Runs what a touch sets off: an exception is logged and the player goes on, as Unity does with an event's.
    static void Safely(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    // Taps the object at PATH: SendMessage("OnClick") (UIButton and UIEventTrigger fire their onClick on it).
    public static string Tap(string path)
    {
        if (path.StartsWith("gui:"))
        {
            Safely(() => GUI.Press(path.Substring(4)));
            return "tapped " + path;
        }
        GameObject go = Resolve(path);
        if (go == null)
        {
            return "no active object " + path;
        }
        if (!CanTap(go))
        {
            return path + " cannot be tapped";
        }
        if (ColliderOff(go))
        {
            return path + " does not take taps (its collider is off)";
        }
        if (Greyed(go))
        {
            return path + " does not take taps (its button is greyed out)";
        }
        GameObject cover = CoveredBy(go);
        if (cover != null)
        {
            return path + " does not take taps (" + cover.name + " is open over it)";
        }
        if (!HasReceiver(go) && WiredByName(go) != null)
        {
            return Tap(path, WiredByName(go));
        }
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        UIButton button;
        if (go.TryGetComponent(out button) && OnClickOf(button.GetType()) == null && button.isEnabled)
        {
            Safely(() => EventDelegate.Execute(button.onClick));
        }
        UIEventTrigger trigger;
        if (go.TryGetComponent(out trigger) && OnClickOf(trigger.GetType()) == null && trigger.enabled)
        {
            Safely(() => EventDelegate.Execute(trigger.onClick));
        }
        return "tapped " + path;
    }

    // Taps the object at PATH where the scene would have wired it to METHOD (the scene's wiring is not
    // in the code): calls METHOD on the nearest MonoBehaviour, on the object or above it, else on a scene root, that has it.
    public static string Tap(string path, string method)
    {
        GameObject go = Resolve(path);
        if (go == null)
        {
            return "no active object " + path;
        }
        if (ColliderOff(go))
        {
            return path + " does not take taps (its collider is off)";
        }
        if (Greyed(go))
        {
            return path + " does not take taps (its button is greyed out)";
        }
        GameObject cover = CoveredBy(go);
        if (cover != null)
        {
            return path + " does not take taps (" + cover.name + " is open over it)";
        }
        // The object and those above it first, then the scene's root objects (a scene wires a button to any object).
        List<Transform> holders = new List<Transform>();
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            holders.Add(t);
        }
        foreach (GameObject root in EngineHost.Roots())
        {
            if (root.activeInHierarchy)
            {
                holders.Add(root.transform);
            }
        }
        foreach (Transform t in holders)
        {
            foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
                if (m == null)
                {
                    continue;
                }
                if (HasReceiver(go))
                {
                    Tap(path);
                    if (Wires(go, method))
                    {
                        // The object's own button is already wired to METHOD: the tap has called it.
                        return "tapped " + path + " (" + mb.GetType().Name + "." + method + ")";
                    }
                }
                try
                {
                    m.Invoke(mb, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return "tapped " + path + " (" + mb.GetType().Name + "." + method + ")";
            }
        }
        return "no " + method + " on " + path + " or above it";
    }

    // Drags the scroll view at PATH, or the one PATH is in, by DX, DY (DY > 0 moves the content up, towards its end)
    // and lets go: a touch goes down, moves over a few frames and is lifted, as the view's own Press/Drag take it.
    public static string Scroll(string path, float dx, float dy)
    {
        GameObject go = Resolve(path);
        if (go == null)
        {
            return "no active object " + path;
        }
        UIScrollView view = null;
        for (Transform t = go.transform; t != null && view == null; t = t.parent)
        {
            t.gameObject.TryGetComponent(out view);
        }
        if (view == null)
        {
            return path + " is not in a scroll view";
        }
        if (!view.enabled)
        {
            return path + " does not scroll (its scroll view is off)";
        }
        GameObject cover = CoveredBy(go);
        if (cover != null)
        {
            return path + " takes no touch (" + cover.name + " is open over it)";
        }
        const int steps = 5;
        Safely(() => view.Press(true));
        EngineHost.RunFrames(1);
        for (int i = 0; i < steps; i++)
        {
            Safely(() => view.Drag(new Vector2(dx / steps, dy / steps)));
            EngineHost.RunFrames(1);
        }
        Safely(() => view.Press(false));
        UIScrollBar bar = view.verticalScrollBar as UIScrollBar;
        return "scrolled " + path + (bar == null ? "" : string.Format(CultureInfo.InvariantCulture, " (bar {0:0.##}, size {1:0.##})", bar.value, bar.barSize));
    }

    // Types TEXT into the UIInput at PATH (its onChange fires) and submits it (onSubmit).
    public static string Type(string path, string text)
    {
        int field;
        if (path.StartsWith("gui:") && int.TryParse(path.Substring(4), out field))
        {
            Safely(() => GUI.Type(field, text));
            return "typed into " + path;
        }
        GameObject go = Resolve(path);
        int cut = path.TrimEnd('/').LastIndexOf('/');
        UIInput input;
        if (go == null && cut > 0 && !Numbered(path) && Resolve(path.Substring(0, cut)) != null)
        {
            // An input the code names only when it reads it: the scene has it under its active parent.
            go = Resolve(path.Substring(0, cut)).transform.Find(path.TrimEnd('/').Substring(cut + 1))?.gameObject;
            go?.GetComponent<UIInput>();
        }
        if (go == null || !go.activeInHierarchy)
        {
            return "no active object " + path;
        }
        GameObject covering = CoveredBy(go);
        if (covering != null)
        {
            return path + " takes no touch (" + covering.name + " is open over it)";
        }
        UIPopupList list;
        if (go.TryGetComponent(out list))
        {
            // A pull-down: TEXT is the item picked (its onChange fires).
            if (!list.items.Contains(text))
            {
                return path + " has no item " + text;
            }
            Safely(() => list.Set(text, true));
            return "picked " + text + " in " + path;
        }
        if (!go.TryGetComponent(out input))
        {
            return path + " has no input";
        }
        Safely(() => input.value = text);
        Safely(() => EventDelegate.Execute(input.onSubmit));
        return "typed into " + path;
    }
}
