// Stands in for UnityEngine's built-in components (animation, audio, camera, colliders, renderers): plain state holders.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public float time { get; set; }
    }

    // Plays nothing: there are no clips, so there are no states to go through.
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }

        // The default clip (named "Play" in the table) sends its animation events.
        public bool Play()
        {
            return Animator.SendClipEvents(transform, "Play") || clip != null;
        }

        public bool Play(string animation)
        {
            // No states, but a clip the table names sends its animation events ("Class.clip").
            return Animator.SendClipEvents(transform, animation);
        }

        public IEnumerator GetEnumerator()
        {
            return states.GetEnumerator();
        }
    }

    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            SendClipEvents(transform, name);
        }

        // The clip a trigger (or Animation.Play) starts sends its animation events (EngineHost.AnimationEvents
        // "Class.Clip": the clip's seconds and its events' methods) to the MonoBehaviour of that class on this object or above;
        // "+field" is an object the clip switches on (the object that serialized field of the class names).
        internal static bool SendClipEvents(Transform from, string clipName)
        {
            bool found = false;
            for (Transform t = from; t != null; t = t.parent)
            {
                foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                {
                    if (EngineHost.AnimationEvents.TryGetValue(mb.GetType().Name + "." + clipName, out KeyValuePair<float, string> clip))
                    {
                        found = true;
                        foreach (string method in clip.Value.Split(','))
                        {
                            if (method.Trim().StartsWith("+"))
                            {
                                object shown = mb.GetType().GetField(method.Trim().Substring(1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.GetValue(mb);
                                mb.StartCoroutine(SwitchOn(shown as GameObject ?? (shown as Component)?.gameObject, clip.Key));
                            }
                            else
                            {
                                mb.Invoke(method.Trim(), clip.Key);
                            }
                        }
                    }
                }
            }
            return found;
        }

        static IEnumerator SwitchOn(GameObject go, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (go != null)
            {
                go.SetActive(true);
            }
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // A curve through its keys, linear between them (smooth-stepped for EaseInOut).
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        bool smooth;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            AnimationCurve c = Linear(timeStart, valueStart, timeEnd, valueEnd);
            c.smooth = true;
            return c;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
                    if (smooth)
                    {
                        t = t * t * (3f - 2f * t);
                    }
                    return a.value + (b.value - a.value) * t;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    // Plays nothing: a clip that is set counts as playing until Stop.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        // The active camera tagged MainCamera; rule 4: when there is none, the scene's UIRoot/MainCamera gets one.
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    if (((Camera)o).gameObject.tag == "MainCamera")
                    {
                        return (Camera)o;
                    }
                }
                GameObject go = GameObject.Find("UIRoot/MainCamera");
                go.tag = "MainCamera";
                return go.GetComponent<Camera>();
            }
        }

        public Color backgroundColor { get; set; }

        // No projection: screen and world coordinates are the same.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    // A renderer draws its object: each frame the engine sends OnWillRenderObject to the scripts of an active object that has one.
    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public struct LayerMask
    {
        // The built-in layers; other names are unknown (-1).
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default":
                    return 0;
                case "TransparentFX":
                    return 1;
                case "Ignore Raycast":
                    return 2;
                case "Water":
                    return 4;
                case "UI":
                    return 5;
                default:
                    return -1;
            }
        }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
