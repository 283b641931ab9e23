// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders registered by name
// (no scene files); LoadScene swaps at the next frame, keeping DontDestroyOnLoad objects (Additive
// builds the scene beside the active one).
// Written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active = new Scene("");
        static string pending;
        static LoadSceneMode pendingMode;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>The builder makes the scene's objects (new GameObject, AddComponent, fields, listeners).</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pending = sceneName;
            pendingMode = mode;
        }

        internal static bool Pending => pending != null;
        internal static bool Building;
        internal static readonly List<GameObject> built = new List<GameObject>();

        /// <summary>Called at the start of a frame: unloads the scene's objects, builds the new scene.</summary>
        internal static void SwapIfPending()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            bool single = pendingMode == LoadSceneMode.Single;
            if (single)
                foreach (var root in Engine.roots.ToArray())
                    if (!root.ddol && !root.prefab) Engine.DestroyNow(root);
            var old = active;
            if (single) active = new Scene(name);
            // As after a scene file is read: the objects all exist before any Awake/OnEnable runs.
            Building = true;
            try { builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            Building = false;
            foreach (var g in built) g.loading = false;
            foreach (var g in built) if (g.transform.parent == null) g.Refresh();
            built.Clear();
            if (single && activeSceneChanged != null)
                foreach (UnityAction<Scene, Scene> call in activeSceneChanged.GetInvocationList())
                    try { call(old, active); }
                    catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            builders.Clear();
            active = new Scene("");
            pending = null;
            Building = false;
            built.Clear();
            activeSceneChanged = null;
        }
    }
}
