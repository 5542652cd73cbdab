// Stands in for NGUI's EventDelegate: a call to a delegate, or to a named method of a MonoBehaviour with its parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// This stub's Parameter holds only a value, while NGUI's Parameter can also read its value
    /// from a field of an object.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public object value;
    }

    MonoBehaviour mTarget;
    string mMethodName;
    Parameter[] mParameters;
    Callback mCachedCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public MonoBehaviour target
    {
        get { return mTarget; }
        set
        {
            mTarget = value;
            mParameters = null;
        }
    }

    public string methodName
    {
        get { return mMethodName; }
        set
        {
            mMethodName = value;
            mParameters = null;
        }
    }

    // One entry a parameter of the named method, filled by position.
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo method = FindMethod();
                int count = method == null ? 0 : method.GetParameters().Length;
                mParameters = new Parameter[count];
                for (int i = 0; i < count; i++)
                {
                    mParameters[i] = new Parameter();
                }
            }
            return mParameters;
        }
    }

    MethodInfo FindMethod()
    {
        if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName))
        {
            return null;
        }
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == mMethodName && !m.ContainsGenericParameters)
                {
                    return m;
                }
            }
        }
        return null;
    }

    public bool Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return true;
        }
        if (mTarget == null)
        {
            return false;
        }
        MethodInfo method = FindMethod();
        if (method == null)
        {
            Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
            return false;
        }
        ParameterInfo[] infos = method.GetParameters();
        Parameter[] given = parameters;
        object[] args = new object[infos.Length];
        for (int i = 0; i < infos.Length; i++)
        {
            object value = i < given.Length ? given[i].value : null;
            Type type = infos[i].ParameterType;
            if (value == null && type.IsValueType)
            {
                value = Activator.CreateInstance(type);
            }
            args[i] = value;
        }
        try
        {
            method.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
        }
        catch (ArgumentException e)
        {
            Debug.LogException(e);
        }
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }

    bool Matches(Callback call)
    {
        return mCachedCallback != null && mCachedCallback.Equals(call);
    }

    /// <summary>
    /// A null list throws here, where NGUI logs a warning and returns null. This stub also has no
    /// oneShot overload.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate del in list)
        {
            if (del != null && del.Matches(callback))
            {
                return del;
            }
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    /// <summary>
    /// A null list throws here, unlike NGUI, which skips it.
    /// </summary>
    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }
}
