// Plain stand-in for the Unity engine's SceneManager: host-registered scenes built by code, loaded at the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    // A registered scene (its builder) and whether it is loaded now.
    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal Action build;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, SceneData> registered = new Dictionary<string, SceneData>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active, dontDestroy = NewDontDestroy();
        // Queued loads (data, mode, operation) and unloads (mode null).
        static readonly List<(SceneData scene, LoadSceneMode? mode, AsyncOperation op)> requests = new List<(SceneData, LoadSceneMode?, AsyncOperation)>();

        public static Scene GetActiveScene() => new Scene(active);

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in loaded)
                if (s.name == name)
                    return new Scene(s);
            // This falls back to a registered scene that is not loaded, giving a named Scene whose
            // isLoaded is false. Unity searches only the loaded scenes and gives an invalid Scene
            // otherwise.
            return new Scene(registered.TryGetValue(name, out SceneData d) ? d : null);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsyncInternal(sceneName, mode);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            foreach (SceneData s in registered.Values)
                if (s.buildIndex == sceneBuildIndex && sceneBuildIndex >= 0)
                {
                    Request(s, mode);
                    return;
                }
            Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings");
        }

        // For Addressables: the operation is done once the scene is loaded (after its Awake calls).
        internal static AsyncOperation LoadSceneAsyncInternal(string name, LoadSceneMode mode)
        {
            if (registered.TryGetValue(name, out SceneData s))
                return Request(s, mode);
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Any loaded scene can be queued for unloading, even the only one. Unity refuses to
            // unload the last loaded scene and returns null.
            if (!scene.isLoaded)
                return null;
            var op = new AsyncOperation();
            requests.Add((scene.data, null, op));
            return op;
        }

        static AsyncOperation Request(SceneData s, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            requests.Add((s, mode, op));
            return op;
        }

        // The frame's load phase: requests made meanwhile (e.g. in Awake) are carried out too.
        internal static void ProcessRequests()
        {
            while (requests.Count > 0)
            {
                var r = requests[0];
                requests.RemoveAt(0);
                if (r.mode == null)
                    Unload(r.scene);
                else
                    Load(r.scene, r.mode.Value);
                r.op.Complete();
            }
        }

        static void Load(SceneData s, LoadSceneMode mode)
        {
            // An additive load of a scene that is already loaded first unloads it, so only one
            // copy is ever loaded. Unity loads a second copy alongside the first.
            if (mode == LoadSceneMode.Single)
                foreach (SceneData other in loaded.ToArray())
                    Unload(other);
            else if (s.loaded)
                Unload(s);
            s.loaded = true;
            loaded.Add(s);
            if (active == null || mode == LoadSceneMode.Single || !active.loaded || active.name == "")
                active = s;
            Host.BuildScene(s);
        }

        static void Unload(SceneData s)
        {
            if (!s.loaded)
                return;
            foreach (GameObject g in Host.objects.ToArray())
                if (g.sceneData == s && g.transform.parentT == null)
                    Host.DestroyNow(g);
            s.loaded = false;
            loaded.Remove(s);
            if (active == s)
                active = loaded.Count > 0 ? loaded[0] : null;
        }

        // The scene new objects join when no builder runs; made up when nothing is loaded.
        internal static SceneData ActiveOrUntitled()
        {
            if (active == null)
            {
                active = new SceneData { name = "", buildIndex = -1, loaded = true };
                loaded.Add(active);
            }
            return active;
        }

        static SceneData NewDontDestroy() => new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };

        internal static void Reset()
        {
            requests.Clear();
            foreach (SceneData s in loaded)
                s.loaded = false;
            loaded.Clear();
            active = null;
            dontDestroy = NewDontDestroy();
        }
    }
}
