// The host's side of the stand-in: what the Player (the program that plays Unity's part) calls to
// register scenes and resources, load a scene, run frames, feed input and read what is shown.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameStep = 0.02f;

        static Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static string pendingLoad;

        /// Where the scripts' output goes: "log: ...", "warning: ...", "error: ...", "exception: ...".
        public static Action<string> Output = Console.WriteLine;
        public static string SceneName { get; private set; } = "";
        public static bool QuitRequested { get; internal set; }
        /// How many scenes have been loaded.
        public static int Loads { get; private set; }

        /// Forgets every object, scene, resource and state (tests start each case from nothing).
        public static void Reset() {
            Engine.Reset();
            scenes.Clear();
            resources.Clear();
            pendingLoad = null;
            SceneName = "";
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            GUI.labels.Clear();
            Shader.known.Clear();
            UnityEngine.EventSystems.EventSystem.current = null;
            UnityEngine.VR.VRSettings.enabled = false;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// Makes a built hierarchy a template: out of the scene, never found, woken or updated.
        public static GameObject Template(GameObject go) {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
                t.gameObject.inScene = false;
                Engine.objects.Remove(t.gameObject);
            }
            return go;
        }

        /// Registers a template that Resources.Load and LoadAll return under the given path.
        public static void RegisterResource(string path, GameObject template) { resources[path] = Template(template); }

        internal static void Log(string line) { Output(line); }

        internal static void Exception(Exception e) {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string where = "";
            if (e.StackTrace != null) {
                string first = e.StackTrace.Split('\n')[0].Trim();
                where = " (" + first + ")";
            }
            Output("exception: " + e.GetType().Name + ": " + e.Message + where);
        }

        /// Loads a scene at once: every object not kept by DontDestroyOnLoad goes, the builder makes
        /// the new scene's objects, then they wake in creation order.
        public static bool LoadScene(string name) {
            pendingLoad = null;
            if (!scenes.TryGetValue(name, out Action build)) {
                Output("error: Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.transform.parent == null && go.inScene && !go.keepOnLoad) Engine.DestroyNow(go);
            SceneName = name;
            Loads++;
            Time.timeSinceLevelLoad = 0;
            Engine.building = true;
            try {
                build();
            } finally {
                Engine.building = false;
            }
            Engine.AwakeScene();
            return true;
        }

        /// Runs one frame. uiEvent runs where the EventSystem handles input: after the Starts that are
        /// due and before Update.
        public static void Frame(Action uiEvent = null) {
            Time.Advance();
            Engine.RunStarts();
            Physics.Step();
            if (uiEvent != null) {
                try { uiEvent(); } catch (Exception e) { Exception(e); }
            }
            Engine.Broadcast("Update");
            Engine.StepCoroutines(false);
            Engine.Broadcast("LateUpdate");
            GUI.labels.Clear();
            Engine.Broadcast("OnGUI");
            Engine.StepCoroutines(true);
            Engine.FlushDestroys();
            Input.EndFrame();
            if (pendingLoad != null) LoadScene(pendingLoad);
        }

        /// Every active object of the scene, in creation order.
        public static IEnumerable<GameObject> SceneObjects() { return Engine.SceneObjects(); }

        /// The GUI labels and boxes drawn in the last frame.
        public static IEnumerable<string> GuiTexts() { return GUI.labels; }

        public static void Seed(int seed) { Random.rng = new System.Random(seed); }

        // ---- input ----
        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void PointerOverUI(bool over) { UnityEngine.EventSystems.EventSystem.pointerOver = over; }
    }
}
