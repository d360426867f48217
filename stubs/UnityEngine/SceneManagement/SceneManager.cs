// Stand-in for Unity's SceneManager: a load happens at the start of the next frame (Host.onFrame), as in Unity:
// it ends the objects not kept by DontDestroyOnLoad, has the player program build the new scene's root objects
// (sceneProvider), makes it the active scene and raises sceneLoaded. An async load completes in that frame too,
// or, while allowSceneActivation is false, waits at progress 0.9.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// Set by the player program: given a scene's name (or null, and its build index), builds its root objects
        /// and returns its name and build index; null for no such scene.
        public static Func<string, int, (string name, int buildIndex)?> sceneProvider;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static readonly Dictionary<int, Scene> scenes = new Dictionary<int, Scene>();
        static readonly List<(string name, int index, AsyncOperation op)> pending = new List<(string, int, AsyncOperation)>();
        static int lastHandle;

        static SceneManager() { Host.onFrame += LoadPending; Host.reset += pending.Clear; }

        /// The active scene; before any load, one with no name and build index -1.
        public static Scene GetActiveScene() => scenes.TryGetValue(Host.activeScene, out var s) ? s : new Scene(null, -1);

        public static void LoadScene(string sceneName) => pending.Add((sceneName, -1, null));
        public static void LoadScene(int sceneBuildIndex) => pending.Add((null, sceneBuildIndex, null));

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((sceneName, -1, op));
            return op;
        }

        static void LoadPending()
        {
            foreach (var load in pending.ToArray())
            {
                if (load.op != null && !load.op.allowSceneActivation) continue;
                pending.Remove(load);
                Load(load.name, load.index);
                load.op?.Complete();
            }
        }

        static void Load(string name, int index)
        {
            Host.DestroyUnkept();
            int handle = Host.activeScene = ++lastHandle;
            var made = sceneProvider?.Invoke(name, index);
            if (made == null)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            var scene = scenes[handle] = new Scene(made.Value.name, made.Value.buildIndex);
            var handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
