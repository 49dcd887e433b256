// Stands in for Unity's Application, SceneManager, Screen, PlayerPrefs, Debug, Time, Random, Input and KeyCode.
using System;

namespace UnityEngine
{
    /// <summary>Plays as the editor does; loading a level is recorded for the host to follow after the frame.</summary>
    public static class Application
    {
        public static bool isEditor
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get { return Host.PersistentDataPath; }
        }

        public static void LoadLevel(string name)
        {
            Host.PendingScene = name;
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;

        public static Resolution[] resolutions
        {
            get { return new Resolution[] { currentResolution }; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>Nothing is stored between runs.</summary>
    public static class PlayerPrefs
    {
        public static void DeleteAll()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>The host's clock.</summary>
    public static class Time
    {
        public static float time
        {
            get { return (float)Host.clock; }
        }
    }

    public static class Random
    {
        /// <summary>An int from min up to but not including max.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : Host.Rng.Next(min, max);
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)Host.Rng.NextDouble() * (max - min);
        }
    }

    /// <summary>Fed by the host: keys and mouse buttons held, those pressed this frame, the typed text, the mouse position.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Host.KeysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return Host.KeysHeld.Contains(key);
        }

        public static bool anyKey
        {
            get { return Host.KeysHeld.Count > 0 || Array.IndexOf(Host.MouseHeld, true) >= 0; }
        }

        public static string inputString
        {
            get { return Host.InputString; }
        }

        public static Vector3 mousePosition
        {
            get { return Host.MousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return Host.MouseHeld[button];
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Host.PendingScene = sceneName;
        }
    }
}
