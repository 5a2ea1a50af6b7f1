// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built from the host's scene table.
// Scene files are not written: a scene is the builder registered under its name. Loads finish at the end of
// the frame they were asked in, as Unity's do at the earliest.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal readonly string name;
        internal bool loaded;
        internal SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public int handle { get { return data == null ? 0 : data.GetHashCode(); } }

        public GameObject[] GetRootGameObjects()
        {
            return AllRoots().Where(g => !g.hidden).ToArray();
        }

        internal GameObject[] AllRoots()
        {
            SceneData me = data;
            return Engine.AllObjects().Where(g => g.transform.parent == null && g.sceneData == me).ToArray();
        }

        public override bool Equals(object obj) { return obj is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        /// <summary>The host's scene table: what each scene holds, by name.</summary>
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly SceneData DontDestroyData = new SceneData("DontDestroyOnLoad") { loaded = true };
        internal static SceneData ActiveSceneData;
        private static List<SceneData> loaded = new List<SceneData>();
        private static List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        internal static void Reset()
        {
            loaded = new List<SceneData>();
            pending = new List<(string, LoadSceneMode, AsyncOperation)>();
            ActiveSceneData = null;
        }

        internal static IEnumerable<Scene> Loaded { get { return loaded.Select(d => new Scene(d)); } }

        public static int sceneCount { get { return loaded.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) { return false; }
            ActiveSceneData = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(d => d.name == name)); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }

        public static bool UnloadScene(Scene scene)
        {
            if (!scene.isLoaded) { return false; }
            foreach (GameObject root in scene.AllRoots()) { Engine.DestroyNow(root); }
            scene.data.loaded = false;
            loaded.Remove(scene.data);
            if (ActiveSceneData == scene.data) { ActiveSceneData = loaded.FirstOrDefault(); }
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A child object is taken off its parent here and then moved, whereas Unity moves only
            // root objects and refuses a child with an error.
            go.transform.SetParent(null);
            go.sceneData = scene.data;
        }

        internal static void CompletePendingLoads()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var load in now)
            {
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (SceneData old in loaded.ToArray()) { UnloadScene(new Scene(old)); }
                    Time.levelLoadTime = Time.time;
                }
                SceneData data = new SceneData(load.name) { loaded = true };
                loaded.Add(data);
                if (ActiveSceneData == null) { ActiveSceneData = data; }
                Engine.building = data;
                try
                {
                    Builders[load.name]();
                    Engine.FillReferences(data);
                }
                finally
                {
                    Engine.building = null;
                }
                Engine.Awaken(new Scene(data).AllRoots());
                load.op.isDone = true;
            }
        }
    }
}
