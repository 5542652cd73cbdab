// Stands in for Unity's Instantiate: copies an object tree with its components' serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Transform TransformOf(Object o)
        {
            if (o is GameObject go)
            {
                return go.transform;
            }
            if (o is Component c)
            {
                return c.transform;
            }
            return null;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A shallow memberwise copy that keeps the name, while Unity deep-copies such an
                // object's serialized fields and appends (Clone) to its name too.
                Object copy = (Object)memberwiseClone.Invoke(original, null);
                copy.destroyed = false;
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            clone.cloned = true;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (parent != null)
            {
                clone.transform.SetParentInternal(parent);
                if (worldPositionStays)
                {
                    // Only world position is kept here; Unity also keeps world rotation and scale
                    // when worldPositionStays is true.
                    clone.transform.position = source.transform.position;
                }
            }
            else
            {
                Engine.AddRoot(clone);
            }
            List<MonoBehaviour> added = new List<MonoBehaviour>();
            foreach (GameObject g in Engine.Subtree(clone))
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        Engine.behaviours.Add(mb);
                        added.Add(mb);
                    }
                    Type[] chain;
                    Component from = FindKey(map, c);
                    if (from != null && FieldFiller.pending.TryGetValue(from, out chain))
                    {
                        FieldFiller.pending[c] = chain;
                    }
                }
            }
            foreach (MonoBehaviour mb in added)
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    Engine.Awaken(mb);
                }
            }
            return map[original];
        }

        static Component FindKey(Dictionary<Object, Object> map, Component value)
        {
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (ReferenceEquals(pair.Value, value))
                {
                    return pair.Key as Component;
                }
            }
            return null;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            go.layer = source.layer;
            go.fillDepth = source.fillDepth;
            go.placeholder = source.placeholder;
            go.claimed = source.claimed;
            go.fillChain = source.fillChain;
            go.transform.movedAway = source.transform.movedAway == null ? null : new HashSet<string>(source.transform.movedAway);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType());
                copy.gameObjectRef = go;
                ConstructorInfo ctor = c.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    ctor.Invoke(copy, null);
                }
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParentInternal(go.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in AllFields(from.GetType()))
            {
                if (IsSerializable(f.FieldType))
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            if (FieldFiller.IsGameType(type))
            {
                return FieldFiller.SerializedFields(type);
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every writable instance field, private or public, is taken here; Unity
                    // copies only public fields and those marked SerializeField.
                    if (!f.IsInitOnly)
                    {
                        list.Add(f);
                    }
                }
            }
            return list;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
            {
                return false;
            }
            // Any struct outside System counts here; Unity needs the Serializable attribute on
            // custom structs, just as on classes.
            return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            // Past depth 8 a value is shared with the original rather than copied; Unity instead
            // stops serializing past its depth limit of 10.
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 8)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (t.IsValueType && !FieldFiller.IsGameType(t))
            {
                return value;
            }
            // A game struct (its box is a fresh copy) or class: its object references point into the clone.
            object clone = t.IsValueType ? value : memberwiseClone.Invoke(value, null);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(value);
                    if (v is Object || v is Array || (v is IList && f.FieldType.IsGenericType))
                    {
                        f.SetValue(clone, CopyValue(v, map, depth + 1));
                    }
                }
            }
            return clone;
        }
    }
}
