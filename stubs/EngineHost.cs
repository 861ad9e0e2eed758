// Stand-in for the Unity engine's player loop: the host side (not Unity API) that loads a scene
// built in code and runs frames of simulated time, calling Awake, Start, Update, coroutines and
// Invoke timers on the scripts as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal struct Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static bool loadingScene;

        /// <summary>
        /// Builds a scene as Unity loads one: every field is set before any Awake runs.
        /// </summary>
        public static void LoadScene(string sceneName, Action build)
        {
            loadingScene = true;
            try
            {
                build();
            }
            finally
            {
                loadingScene = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                    AwakeHierarchy(go);
            }
        }

        /// <summary>
        /// Runs one frame of the given length: Start, Update, coroutines, Invoke timers and scene loads.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.Advance(seconds);
            Input.BeginFrame();

            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                        behaviours.Add(mb);
                }
            }

            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && mb.enabled && mb && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine, null);
                }
            }

            // Only Start and Update are called on scripts here. Unlike Unity, this stub never
            // calls LateUpdate or FixedUpdate.
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && mb.enabled && mb && mb.gameObject.activeInHierarchy)
                    Call(mb, "Update");
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.lastStepFrame != Time.frameCount && IsReady(c))
                    Step(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.time <= Time.time)
                {
                    invokes.Remove(inv);
                    if (inv.owner)
                        Call(inv.owner, inv.methodName);
                }
            }

            SceneManager.Tick();
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys every object and clears the engine's clocks, input and timers, as a new start of the game.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                Object.Destroy(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            Time.Reset();
            Input.touchCount = 0;
            Input.EndFrame();
            SceneManager.Reset();
        }

        public static void SetTouches(int count)
        {
            Input.touchCount = count;
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                    SendAwake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    AwakeHierarchy(child.gameObject);
            }
        }

        internal static void SendAwake(MonoBehaviour mb)
        {
            if (loadingScene || mb.awoken)
                return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        /// <summary>
        /// Calls a script's method by name, private ones included. An exception is logged and ends
        /// only that call.
        /// </summary>
        internal static object Call(MonoBehaviour target, string methodName)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null)
                    continue;
                try
                {
                    return m.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                    return null;
                }
            }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            if (routine == null)
                return null;

            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == owner && (methodName == null || c.methodName == methodName))
                    c.done = true;
            }
        }

        // Deactivating an object stops the coroutines of its scripts, as in Unity.
        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine c in coroutines)
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                    c.done = true;
            }
        }

        static bool IsReady(Coroutine c)
        {
            if (!c.owner)
            {
                c.done = true;
                return false;
            }
            switch (c.waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= c.resumeAt;
                case WaitForSecondsRealtime _:
                    return Time.unscaledTime >= c.resumeAt;
                case Coroutine inner:
                    return inner.done;
                case AsyncOperation op:
                    return op.isDone;
                // Any other yielded value, including a nested IEnumerator, resumes on the next
                // frame here. Unity instead runs a yielded IEnumerator as a nested coroutine and
                // waits for it to finish.
                default:
                    return true;
            }
        }

        static void Step(Coroutine c)
        {
            c.lastStepFrame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }

            c.waitingFor = c.routine.Current;
            if (c.waitingFor is WaitForSeconds w)
                c.resumeAt = Time.time + w.seconds;
            else if (c.waitingFor is WaitForSecondsRealtime r)
                c.resumeAt = Time.unscaledTime + r.seconds;
        }
    }
}
