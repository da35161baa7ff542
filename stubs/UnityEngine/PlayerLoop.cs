// Stand-in for the Unity engine (UnityEngine): the player loop. It sends the lifecycle messages by
// name, as Unity does, runs coroutines on simulated time and advances one fixed step a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Each frame moves simulated time by exactly this step, so Time.time equals FrameCount ×
        /// 0.05 and Run(1) runs Math.Round(1 / 0.05) = 20 frames. In Unity the frame time follows
        /// real time and varies.
        /// </summary>
        public const float FrameStep = 0.05f;
        public static int FrameCount { get; private set; }
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> started = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Destroys every object in the scene (OnDisable and OnDestroy run) and sets time back to 0.</summary>
        public static void Reset()
        {
            foreach (var go in Scene.AsEnumerable().Reverse().ToArray()) Destroy(go);
            coroutines.Clear();
            FrameCount = 0;
            Time.time = 0;
            Time.deltaTime = 0;
        }

        public static void RunFrame()
        {
            FrameCount++;
            Time.time = FrameCount * FrameStep;
            Time.deltaTime = FrameStep;
            foreach (var behaviour in pendingStart.ToArray())
            {
                pendingStart.Remove(behaviour);
                started.Add(behaviour);
                Send(behaviour, "Start");
            }
            foreach (var behaviour in started.ToArray()) if (behaviour.enabled && !behaviour.destroyed) Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToArray()) Step(coroutine);
            coroutines.RemoveAll(c => c.done);
            foreach (var behaviour in started.ToArray()) if (behaviour.enabled && !behaviour.destroyed) Send(behaviour, "LateUpdate");
        }

        /// <summary>Runs frames until that much simulated time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameStep);
            for (int i = 0; i < frames; i++) RunFrame();
        }

        internal static void Added(Component component)
        {
            if (component is not MonoBehaviour behaviour) return;
            Send(behaviour, "Awake");
            if (behaviour.destroyed) return;
            Send(behaviour, "OnEnable");
            pendingStart.Add(behaviour);
        }

        /// <summary>
        /// Destruction here is immediate: OnDisable and OnDestroy are sent at once and the object
        /// leaves its lists. Unity's Object.Destroy instead waits until the end of the current
        /// frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var each in go.components.ToArray()) Destroy(each);
                go.destroyed = true;
                Scene.Remove(go);
                return;
            }
            obj.destroyed = true;
            if (obj is MonoBehaviour behaviour)
            {
                if (behaviour.enabled) Send(behaviour, "OnDisable");
                Send(behaviour, "OnDestroy");
                StopCoroutines(behaviour);
                pendingStart.Remove(behaviour);
                started.Remove(behaviour);
            }
            if (obj is Component component) component.gameObject.components.Remove(component);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines) if (coroutine.owner == owner) coroutine.done = true;
        }

        /// <summary>Runs a coroutine up to its next yield, once a frame at most, when what it waits for is over.</summary>
        static void Step(Coroutine coroutine)
        {
            if (coroutine.done || coroutine.steppedFrame == FrameCount) return;
            if (Time.time < coroutine.resumeAt - 0.0001f || coroutine.awaited is { done: false }) return;
            coroutine.steppedFrame = FrameCount;
            coroutine.awaited = null;
            while (coroutine.stack.Count > 0)
            {
                var routine = coroutine.stack.Peek();
                bool moved;
                try { moved = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); coroutine.done = true; return; }
                if (!moved) { coroutine.stack.Pop(); continue; }
                switch (routine.Current)
                {
                    case WaitForSeconds wait: coroutine.resumeAt = Time.time + wait.seconds; return;
                    case Coroutine other: coroutine.awaited = other; return;
                    case IEnumerator nested: coroutine.stack.Push(nested); continue;
                    default: return;
                }
            }
            coroutine.done = true;
        }

        /// <summary>Calls the message the most derived class declares under that name, private ones too.</summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            var type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(behaviour, null) is IEnumerator routine) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
