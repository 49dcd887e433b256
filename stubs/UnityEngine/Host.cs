// Stands in for the Unity player loop: the scene, the clock, frames, input, prefabs and the microphone recording, driven by the player and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Awake runs when a behaviour is active in the scene: at AddComponent if its object already is, otherwise when the
    /// object (or a parent) is activated, put in the scene (SetParent) or instantiated. Start runs at the next frame.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static double clock;
        internal static long tick;
        static double fixedPending;

        public const float FixedStep = 0.02f;

        /// <summary>Seconds since the host started (Time.time).</summary>
        public static float Time
        {
            get { return (float)clock; }
        }

        /// <summary>Set by Application.LoadLevel and SceneManager.LoadScene; the host loads it after the frame and clears it.</summary>
        public static string PendingScene;

        /// <summary>Folder behind Application.persistentDataPath.</summary>
        public static string PersistentDataPath = "data";

        /// <summary>A 16-bit PCM WAV the microphone "hears"; null means no microphone.</summary>
        public static string MicrophoneWav;

        /// <summary>Behind UnityEngine.Random.</summary>
        public static System.Random Rng = new System.Random();

        /// <summary>Prefabs for Resources.Load, by path.</summary>
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        /// <summary>Exceptions thrown by the scripts' callbacks and coroutines (also printed, as Unity logs them).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static string InputString = string.Empty;
        public static Vector3 MousePosition;
        public static readonly bool[] MouseHeld = new bool[3];

        /// <summary>The scene's root objects.</summary>
        public static IReadOnlyList<GameObject> Roots
        {
            get { return roots; }
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
                roots.Add(go);
        }

        /// <summary>Every object of the scene, depth first; inactive ones (and what is below them) only when asked for.</summary>
        public static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!includeInactive && !root.activeSelf)
                    continue;
                foreach (GameObject go in root.Tree(includeInactive))
                    yield return go;
            }
        }

        /// <summary>Destroys every object of the scene (their coroutines stop).</summary>
        public static void Clear()
        {
            foreach (GameObject go in roots.ToArray())
                Object.Destroy(go);
            roots.Clear();
            coroutines.Clear();
        }

        /// <summary>Takes the prefab out of the scene and serves it to Resources.Load under path.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            roots.Remove(prefab);
            Prefabs[path] = prefab;
        }

        /// <summary>Holds the key down for the coming frame (and until ReleaseKey).</summary>
        public static void PressKey(KeyCode key)
        {
            KeysDown.Add(key);
            KeysHeld.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            KeysHeld.Remove(key);
        }

        public static void PressMouse(int button)
        {
            MouseHeld[button] = true;
        }

        public static void ReleaseMouse(int button)
        {
            MouseHeld[button] = false;
        }

        /// <summary>
        /// One frame: Start for behaviours not started yet, FixedUpdate (once per 20 ms passed) with the coroutines
        /// waiting for it, Update, then the other coroutines. Pressed-this-frame input is cleared at the end.
        /// </summary>
        public static void Frame(float dt = FixedStep)
        {
            clock += dt;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started || !mb.awoken)
                    continue;
                mb.started = true;
                IEnumerator routine = Call(mb, "Start") as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
            fixedPending += dt;
            while (fixedPending >= FixedStep - 1e-6)
            {
                fixedPending -= FixedStep;
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.started)
                        Call(mb, "FixedUpdate");
                StepCoroutines(true);
            }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started)
                    Call(mb, "Update");
            StepCoroutines(false);
            KeysDown.Clear();
            InputString = string.Empty;
        }

        static void StepCoroutines(bool fixedPhase)
        {
            tick++;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.Ready(fixedPhase))
                    c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Enabled behaviours that are active in the scene, in scene order.</summary>
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects(false))
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && mb.enabled)
                        list.Add(mb);
                }
            return list;
        }

        /// <summary>Calls OnMouseEnter, OnMouseExit, OnMouseDown, OnMouseUp... on the object's behaviours; an IEnumerator result runs as a coroutine.</summary>
        public static void SendMouse(GameObject target, string message)
        {
            foreach (Component c in target.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || !mb.enabled || !target.activeInHierarchy)
                    continue;
                IEnumerator routine = Call(mb, message) as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>The parameterless instance method of that name (any visibility, base classes included).</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[key] = m;
            return m;
        }

        /// <summary>Calls the message if the behaviour has it; an exception is reported and swallowed, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException ex)
            {
                Report(ex.InnerException);
                return null;
            }
        }

        /// <summary>Records and prints an exception thrown by a script.</summary>
        public static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Console.WriteLine(ex);
        }
    }
}
