// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): the level scenes are not
// written, so a load is logged with the scene name and completes over a few frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string sceneName;
        internal bool load;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive = 1
    }

    public static class SceneManager
    {
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("[SceneManager] loading scene " + sceneName + " (" + mode + ")");
            return Begin(sceneName, true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Debug.Log("[SceneManager] unloading scene " + sceneName);
            return Begin(sceneName, false);
        }

        static AsyncOperation Begin(string sceneName, bool load)
        {
            var op = new AsyncOperation { sceneName = sceneName, load = load };
            operations.Add(op);
            return op;
        }

        // Progress rises by 0.3 a frame up to 0.9, as Unity reports it, then the operation is done.
        internal static void Tick()
        {
            foreach (AsyncOperation op in operations.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = System.Math.Min(0.9f, op.progress + 0.3f);
                    continue;
                }
                op.progress = 1f;
                op.isDone = true;
                operations.Remove(op);
                Debug.Log("[SceneManager] scene " + op.sceneName + (op.load ? " loaded" : " unloaded"));
            }
        }

        internal static void Reset()
        {
            operations.Clear();
        }
    }
}
