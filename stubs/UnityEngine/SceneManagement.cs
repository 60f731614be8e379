// Stand-in for Unity's scenes (UnityEngine.SceneManagement), plain: no scene files. A scene is a name with a
// build index given in order of first use; each GameObject belongs to the scene active when it was made.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Scene dontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", buildIndex = -1 };
        static readonly List<string> buildOrder = new List<string>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Scene active;

        internal static void Clear(string firstScene)
        {
            buildOrder.Clear();
            loaded.Clear();
            pending.Clear();
            active = Named(firstScene);
            loaded.Add(active);
        }

        static Scene Named(string name)
        {
            if (!buildOrder.Contains(name)) { buildOrder.Add(name); }
            return new Scene { name = name, buildIndex = buildOrder.IndexOf(name) };
        }

        public static Scene GetActiveScene() => active;

        /// <summary>Single destroys every loaded scene's objects but those kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Scene scene = Named(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in loaded.ToList()) { Unload(old); }
                active = scene;
            }
            loaded.Add(scene);
        }

        /// <summary>Its progress reaches 1 the next frame, when the scene is loaded.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            pending.Add((sceneName, mode, operation));
            return operation;
        }

        internal static void FinishLoads()
        {
            foreach (var (name, mode, operation) in pending.ToList())
            {
                LoadScene(name, mode);
                operation.progress = 1f;
            }
            pending.Clear();
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            foreach (Scene scene in loaded.Where(s => s.buildIndex == sceneBuildIndex).ToList()) { Unload(scene); }
            return new AsyncOperation { progress = 1f };
        }

        /// <summary>Destroys the scene's objects; when the active scene goes, the next loaded one becomes active.</summary>
        static void Unload(Scene scene)
        {
            foreach (GameObject root in Engine.objects.Where(g => g.transform.parent == null && g.scene.buildIndex == scene.buildIndex).ToList())
            {
                Object.Destroy(root);
            }
            loaded.RemoveAll(s => s.buildIndex == scene.buildIndex);
            if (active.buildIndex == scene.buildIndex && loaded.Count > 0) { active = loaded[0]; }
        }
    }
}
