// Stand-in for Unity's engine loop and its small static services (Time, Debug, Cursor, Screen): one Frame call runs
// one frame on the calling thread - time, Update (Start first), the UniTask continuations due, the main thread's
// SynchronizationContext posts, LateUpdate, then rendering (Camera.onPreCull). Unity is not on these machines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly MainThreadContext Context = new();
        private static List<Action> _continuations = new();

        public static void Start(string bootScene)
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            foreach (var method in GameAssemblies().SelectMany(a => a.GetTypes())
                         .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                         .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
                method.Invoke(null, null);
            if (bootScene != null) SceneManager.LoadSceneAsync(bootScene);
        }

        /// <summary>
        /// Unlike Unity's player loop, a frame here has no FixedUpdate or physics step and no time
        /// scale: deltaTime is always set equal to unscaledDeltaTime.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            Time.unscaledDeltaTime = Time.deltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Graphics.DrawnThisFrame.Clear();

            foreach (var mb in ActiveBehaviours())
            {
                if (!mb.Started)
                {
                    mb.Started = true;
                    mb.Call("Start");
                }

                if (mb.isActiveAndEnabled) mb.Call("Update");
            }

            var due = _continuations;
            _continuations = new List<Action>();
            foreach (var continuation in due) continuation();
            Context.RunPosts();

            foreach (var mb in ActiveBehaviours()) mb.Call("LateUpdate");
            foreach (var camera in Object.FindObjectsByType<Camera>().Where(c => c.enabled))
                Camera.onPreCull?.Invoke(camera);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Reset()
        {
            foreach (var root in GameObject.All.Where(go => go.transform.parent == null).ToList())
                Object.Destroy(root);
            SceneManager.Loaded.Clear();
            _continuations.Clear();
            Shader.Registered.Clear();
        }

        internal static void AddContinuation(Action continuation) => _continuations.Add(continuation);

        private static List<MonoBehaviour> ActiveBehaviours() =>
            GameObject.All.ToList().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.Components.OfType<MonoBehaviour>())
                .Where(mb => mb.Awoken && mb.enabled).ToList();

        private static IEnumerable<Assembly> GameAssemblies()
        {
            string stubs = typeof(Engine).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception)
                {
                    continue;
                }

                if (assembly.GetReferencedAssemblies().Any(r => r.Name == stubs)) yield return assembly;
            }
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> _posts = new();

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (_posts) _posts.Enqueue((callback, state));
            }

            public override void Send(SendOrPostCallback callback, object state) => callback(state);

            public void RunPosts()
            {
                while (true)
                {
                    (SendOrPostCallback callback, object state) post;
                    lock (_posts)
                    {
                        if (_posts.Count == 0) return;
                        post = _posts.Dequeue();
                    }

                    post.callback(post.state);
                }
            }
        }
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
        public static void LogException(Exception exception) => Console.WriteLine($"Exception: {exception}");
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size here is a settable, fixed 1920x1080. In Unity, width and height are
        /// read-only and report the actual window or display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
