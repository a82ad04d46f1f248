// Stand-in for Unity's scene management (UnityEngine.SceneManagement): the host registers one builder per scene
// name; loading builds the scene and wakes it once whole, unloading destroys its objects. Prefabs are built by the
// host into a scene of their own that never wakes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public readonly struct Scene : IEquatable<Scene>
    {
        internal Scene(string name, int handle) { this.name = name; this.handle = handle; }
        public string name { get; }
        public int handle { get; }
        public bool isLoaded => SceneManager.Loaded.Contains(this) || this == SceneManager.DontDestroyOnLoadScene;
        internal bool IsPrefabScene => handle == -1;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene other && Equals(other);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new();
        private static readonly Scene PrefabScene = new Scene("Prefabs", -1);
        private static int _lastHandle;
        private static Scene? _building;
        internal static readonly List<Scene> Loaded = new();
        internal static readonly Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", 0);
        internal static bool Building => _building.HasValue;
        internal static Scene SceneForNewObjects => _building ?? (Loaded.Count > 0 ? Loaded[0] : DontDestroyOnLoadScene);

        public static Scene GetSceneByName(string sceneName) => Loaded.LastOrDefault(s => s.name == sceneName);

        public static void RegisterScene(string sceneName, Action build) => Builders[sceneName] = build;

        public static T CreatePrefab<T>(Func<T> build)
        {
            Scene? previous = _building;
            _building = PrefabScene;
            try
            {
                return build();
            }
            finally
            {
                _building = previous;
            }
        }

        /// <summary>
        /// Builds and wakes the scene before returning, whereas Unity's load finishes on a later
        /// frame; a name with no registered builder throws here, while Unity logs an error.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var loaded in Loaded.ToList())
                    UnloadSceneAsync(loaded.name);

            var scene = new Scene(sceneName, ++_lastHandle);
            Loaded.Add(scene);
            Scene? previous = _building;
            _building = scene;
            try
            {
                Builders[sceneName]();
            }
            finally
            {
                _building = previous;
            }

            foreach (var root in GameObject.All.Where(go => go.scene == scene && go.transform.parent == null).ToList())
                root.Wake();
            return new AsyncOperation();
        }

        /// <summary>
        /// Destroys the roots and drops the scene at once, where Unity unloads over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = Loaded.First(s => s.name == sceneName);
            foreach (var root in GameObject.All.Where(go => go.scene == scene && go.transform.parent == null).ToList())
                Object.Destroy(root);
            Loaded.Remove(scene);
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Empty here, while Unity's version has isDone, progress and a completed event.
    /// </summary>
    public class AsyncOperation
    {
    }
}
