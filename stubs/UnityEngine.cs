// Stand-in for the Unity engine: only the members that the plug-in and the example call. It is not
// Unity. Nothing is drawn or heard; the host runs each frame with PlayerLoop.RunFrame().
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Every object that is made and not destroyed, in the order it was made.
        /// </summary>
        internal static readonly List<Object> Live = new List<Object>();

        public string name;

        /// <summary>
        /// Inactive objects are found too in this stub, while Unity's FindFirstObjectByType skips
        /// them by default.
        /// </summary>
        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (Object live in Live)
            {
                if (live is T found)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Removal is immediate here and the reference does not become equal to null, while Unity
        /// destroys at the end of the frame and makes destroyed objects compare equal to null.
        /// </summary>
        public static void Destroy(Object target)
        {
            Live.Remove(target);

            if (target is GameObject gameObject)
            {
                foreach (Component component in gameObject.Components)
                {
                    Live.Remove(component);
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Live.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return active; }
        }

        /// <summary>
        /// Only the flag changes in this stub: no OnEnable or OnDisable runs, and RunFrame still
        /// updates the object's behaviours and resumes their coroutines, which Unity does not do
        /// for inactive objects.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        /// <summary>
        /// As in Unity, Awake runs here, private or not, before AddComponent returns.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            Components.Add(component);
            Live.Add(component);
            PlayerLoop.Invoke(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }

            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator Routine;

        internal Coroutine(IEnumerator routine)
        {
            Routine = routine;
        }
    }

    public class MonoBehaviour : Component
    {
        internal readonly List<Coroutine> Running = new List<Coroutine>();

        /// <summary>
        /// Runs the routine to its first yield now; each later frame resumes it once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);

            if (routine.MoveNext())
            {
                Running.Add(coroutine);
            }

            return coroutine;
        }
    }

    /// <summary>
    /// The host's side of the engine: it runs one frame each call.
    /// </summary>
    public static class PlayerLoop
    {
        public static void RunFrame()
        {
            Time.frameCount++;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

            foreach (Object live in Object.Live)
            {
                if (live is MonoBehaviour behaviour)
                {
                    behaviours.Add(behaviour);
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Object.Live.Contains(behaviour))
                {
                    Invoke(behaviour, "Update");
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                // Whatever a routine yields is ignored here, so a WaitForSeconds still resumes on
                // the next frame, unlike Unity.
                foreach (Coroutine coroutine in behaviour.Running.ToArray())
                {
                    if (Object.Live.Contains(behaviour) && !coroutine.Routine.MoveNext())
                    {
                        behaviour.Running.Remove(coroutine);
                    }
                }
            }

            Input.EndFrame();
        }

        internal static void Invoke(Component component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (method != null)
            {
                method.Invoke(component, null);
            }
        }
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)Clock.Elapsed.TotalSeconds; }
        }
    }

    public enum KeyCode
    {
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        LeftShift, RightShift
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Down.Contains(key);
        }

        /// <summary>
        /// For the host: the key is held from the next frame on, and down on that frame only.
        /// </summary>
        public static void Press(KeyCode key)
        {
            if (Held.Add(key))
            {
                Down.Add(key);
            }
        }

        public static void Release(KeyCode key)
        {
            Held.Remove(key);
            Down.Remove(key);
        }

        internal static void EndFrame()
        {
            Down.Clear();
        }
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        public static float Range(float min, float max)
        {
            return min + (float)Source.NextDouble() * (max - min);
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Keeps what it is told and whether it plays; no sound is made.
    /// </summary>
    public class AudioSource : Component
    {
        public bool playOnAwake;
        public bool loop;
        public float spatialBlend;
        public float dopplerLevel;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public int priority;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true in this stub until Stop is called, while in Unity it turns false
        /// when a clip that does not loop ends.
        /// </summary>
        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
