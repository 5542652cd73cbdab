// Stands in for UnityEngine.Transform: the object tree (parent, children, Find by path) and local position/rotation/scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        // Names of children the game's code moved elsewhere (or that the scene lacks): Find no longer finds them here,
        // and rule 4 makes none anew.
        internal HashSet<string> movedAway;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Unlike Unity, which keeps no such record, this stub notes the child's name on the
            // old parent. That parent's Find then gives null for the name instead of making a new
            // object.
            if (p != this && !ReferenceEquals(p, parentTransform) && parentTransform != null)
            {
                (parentTransform.movedAway ??= new HashSet<string>()).Add(gameObject.name);
            }
            Move(p, worldPositionStays);
        }

        // Moves the object without the game's code asking (the stand-in placing what a scene holds).
        internal void Move(Transform p, bool worldPositionStays)
        {
            if (p == this || ReferenceEquals(p, parentTransform))
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool after = gameObject.activeInHierarchy;
            if (before != after)
            {
                Engine.ActivationChanged(gameObject, after);
            }
        }

        internal void SetParentInternal(Transform p)
        {
            parentTransform = p;
            p.children.Add(this);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                Transform t = parentTransform;
                while (t != null)
                {
                    s = Vector3.Scale(s, t.localScale);
                    t = t.parentTransform;
                }
                return s;
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return localPosition;
                }
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 d = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 s = parentTransform.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // Finds a child by name or path (including inactive ones); rule 4: when nothing is found the path is made,
        // except where the code moved that child away or destroyed it, or where it would be a row of a list the code
        // fills that the code did not make (null, as Unity gives).
        public Transform Find(string path)
        {
            Transform found = FindExisting(path);
            if (found == null)
            {
                found = this;
                foreach (string part in path.Split('/'))
                {
                    if (part.Length == 0)
                    {
                        continue;
                    }
                    Transform next = found.FindExisting(part);
                    if (next == null && ((found.movedAway != null && found.movedAway.Contains(part)) || found.ListRow(part)))
                    {
                        return null;
                    }
                    if (next == null)
                    {
                        next = ClaimFieldObject(found, part);
                    }
                    if (next == null)
                    {
                        GameObject go = new GameObject(part);
                        go.transform.SetParent(found, false);
                        next = go.transform;
                    }
                    found = next;
                }
            }
            return found;
        }

        // NAME is like the names the code gave the copies it put here (a row "0004" beside rows "0000"…"0003"): the
        // rows of a list are the ones the code made.
        bool ListRow(string name)
        {
            foreach (Transform c in children)
            {
                GameObject g = c.gameObject;
                if (g.cloned && !g.destroyed && !g.name.EndsWith("(Clone)") && Digitless(g.name) == Digitless(name))
                {
                    return true;
                }
            }
            return false;
        }

        static string Digitless(string name)
        {
            return System.Text.RegularExpressions.Regex.Replace(name, "[0-9]", "");
        }

        // An object made for a serialized field (rule 3) beside one of the ancestors, or made at the root by a
        // GameObject.Find of its bare name (rule 4), and named like the part asked for, is the one the scene
        // meant: it moves to the place the code looks for it.
        internal static Transform ClaimFieldObject(Transform place, string name)
        {
            List<Transform> candidates = new List<Transform>();
            for (Transform a = place; a != null; a = a.parentTransform)
            {
                candidates.AddRange(a.children);
            }
            foreach (GameObject root in Engine.roots)
            {
                candidates.Add(root.transform);
            }
            foreach (Transform c in candidates)
            {
                GameObject g = c.gameObject;
                if (g.placeholder && !g.claimed && g.name == name && !g.destroyed && !place.IsChildOf(c))
                {
                    g.claimed = true;
                    c.Move(place, false);
                    return c;
                }
            }
            return null;
        }

        internal Transform FindExisting(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.gameObject.name == part && !c.destroyed)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            Transform t = this;
            while (t != null)
            {
                if (t == p)
                {
                    return true;
                }
                t = t.parentTransform;
            }
            return false;
        }

        public int GetSiblingIndex()
        {
            // A root object gives 0 in this stub, unlike Unity, which gives its index among the
            // scene's root objects.
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Moving a root does nothing in this stub, unlike Unity, which reorders the scene's
            // root objects.
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }
    }
}

namespace UnityEngine
{
    // Stands in for UnityEngine.RectTransform: a transform with a size.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
