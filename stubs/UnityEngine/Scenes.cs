// A stand-in for the Unity engine's scene manager: the host registers a builder for each scene by
// name, and loads and unloads take effect between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal const string KeptScene = "DontDestroyOnLoad";
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode)> s_loads = new List<(string, LoadSceneMode)>();
        static readonly List<string> s_unloads = new List<string>();
        static readonly List<string> s_loaded = new List<string>();
        static string s_active, s_building;

        /// <summary>The scenes loaded now, in the order they were loaded.</summary>
        public static IReadOnlyList<string> loadedScenes => s_loaded;

        internal static string SceneForNewObjects => s_building ?? s_active;

        /// <summary>The host's builder for a scene: it creates the objects that the scene holds.</summary>
        public static void Register(string name, Action builder) { s_builders[name] = builder; }

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string name, LoadSceneMode mode) {
            if (!s_builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            s_loads.Add((name, mode));
        }

        /// <summary>Destroys that scene's objects, other than kept ones, at the end of the frame.</summary>
        public static void UnloadSceneAsync(string name) { s_unloads.Add(name); }

        internal static void Reset() {
            s_builders.Clear();
            s_loads.Clear();
            s_unloads.Clear();
            s_loaded.Clear();
            s_active = s_building = null;
        }

        static void DestroyRoots(Predicate<string> inScene) {
            foreach (GameObject go in Engine.s_objects.ToArray()) {
                if (go.transform.parent == null && inScene(go.m_scene)) Engine.DestroyNow(go);
            }
        }

        internal static void ApplyLoads() {
            var loads = s_loads.ToArray();
            s_loads.Clear();
            foreach (var (name, mode) in loads) {
                if (mode == LoadSceneMode.Single) {
                    DestroyRoots(scene => scene != KeptScene);
                    s_loaded.Clear();
                }
                s_loaded.Add(name);
                if (mode == LoadSceneMode.Single || s_active == null) s_active = name;
                // No Awake while the builder runs; then Awake in the order the objects were made.
                int first = Engine.s_objects.Count;
                Engine.s_building = true;
                s_building = name;
                try {
                    s_builders[name]();
                } finally {
                    Engine.s_building = false;
                    s_building = null;
                }
                foreach (GameObject go in Engine.s_objects.GetRange(first, Engine.s_objects.Count - first)) {
                    Engine.WakeOne(go);
                }
            }
        }

        internal static void ApplyUnloads() {
            foreach (string name in s_unloads) {
                DestroyRoots(scene => scene == name);
                s_loaded.Remove(name);
                if (s_active == name) s_active = s_loaded.Count > 0 ? s_loaded[s_loaded.Count - 1] : null;
            }
            s_unloads.Clear();
        }
    }
}
