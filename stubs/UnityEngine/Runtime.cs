// Stand-in for Unity's Debug, Time, Input, KeyCode, Screen, Application and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Host.Log("log: " + message); }
        public static void LogWarning(object message) { Host.Log("warning: " + message); }
        public static void LogError(object message) { Host.Log("error: " + message); }
        /// <summary>
        /// Both DrawLine overloads have empty bodies in this stub and draw nothing, while Unity
        /// draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Time
    {
        static float scale = 1;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = value; } }

        internal static void Reset() { time = 0; deltaTime = 0; timeSinceLevelLoad = 0; frameCount = 0; scale = 1; }
        internal static void Advance() {
            frameCount++;
            deltaTime = Host.FrameStep * scale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51,
        A = 97, D = 100, F = 102, G = 103, M = 109, N = 110, R = 114, S = 115, T = 116, W = 119, X = 120,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F5 = 286,
        RightControl = 305, LeftControl = 306, LeftShift = 304, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; internal set; }

        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
        internal static void Press(KeyCode k) { if (held.Add(k)) down.Add(k); }
        internal static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
        /// <summary>
        /// Here GetAxisRaw gives exactly what GetAxis gives, while in Unity GetAxis may be smoothed
        /// and GetAxisRaw never is.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetButton(string name) { return GetAxis(name) != 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1280 by 720 in this stub, while Unity reports the current
        /// window or screen size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Application
    {
        /// <summary>
        /// This stub gives the working directory, while Unity gives the game's data folder (the
        /// Assets folder in the editor).
        /// </summary>
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
        public static void LoadLevel(string name) { Host.pendingLoad = name; }
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class Resources
    {
        static string Key(string path) { return path.Trim('/'); }

        public static Object Load(string path) {
            return Host.resources.TryGetValue(Key(path), out Object o) ? o : null;
        }
        public static T[] LoadAll<T>(string path) where T : Object {
            string prefix = Key(path) + "/";
            List<T> list = new List<T>();
            foreach (KeyValuePair<string, Object> pair in Host.resources)
                if (pair.Key.StartsWith(prefix, StringComparison.Ordinal) && pair.Value is T t) list.Add(t);
            return list.ToArray();
        }
    }
}

namespace UnityEngine.VR
{
    public enum VRDeviceType { None }

    public static class VRSettings
    {
        public static bool enabled { get; set; }
        public static VRDeviceType loadedDevice { get { return VRDeviceType.None; } }
    }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is used.
    internal static class SceneManagementNamespace { }
}
