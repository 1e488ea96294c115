// Stand-in for Unity's scene loading (UnityEngine.SceneManagement, AsyncOperation): scenes are builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// There is no completed event or priority here, unlike Unity's AsyncOperation, which raises
    /// completed when the operation finishes.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static class Scenes
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        internal static void Register(string name, Action build) => builders[name] = build;
        internal static bool Has(string name) => builders.ContainsKey(name);

        internal static void Clear()
        {
            builders.Clear();
            loading.Clear();
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            if (!Has(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation { sceneName = name };
            loading.Add(op);
            return op;
        }

        // Once a frame: progress climbs 0.1 a frame to 0.9 and waits there until activation is allowed.
        internal static void Step()
        {
            foreach (AsyncOperation op in loading.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = Mathf.Min(0.9f, (float)Math.Round(op.progress + 0.1f, 1));
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                loading.Remove(op);
                Load(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // The old scene goes (not DontDestroyOnLoad objects, not prefab assets), then the builder runs
        // with Awake/OnEnable held back until it returns, as when Unity deserialises a scene.
        internal static void Load(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) throw new ArgumentException("No scene registered as " + name);
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.isDead && ReferenceEquals(go.transform.parentRef, null) && !go.dontDestroy) Engine.DestroyNow(go);
            }
            Engine.Sweep();
            Build(build);
        }

        internal static void Build(Action build)
        {
            Engine.building++;
            try
            {
                build();
            }
            finally
            {
                Engine.building--;
            }
            if (Engine.building > 0) return;
            foreach (Component c in Engine.components.ToArray()) Engine.Sync(c);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Only this overload is defined here; Unity also loads by build index, supports
        /// LoadSceneMode.Additive, and offers LoadScene, GetActiveScene and sceneLoaded.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Scenes.LoadAsync(sceneName);
    }
}
