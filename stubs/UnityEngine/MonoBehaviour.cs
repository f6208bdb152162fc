// Stand-in for the Unity engine (UnityEngine): MonoBehaviour messages, coroutines, Time and the engine's loop.
// Engine is the stand-in's own member: the host, the examples and the tests call it to run frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] private bool _awake;
        [NonSerialized] private bool _started;
        [NonSerialized] private bool _onEnabled;
        [NonSerialized] private readonly List<Coroutine> _coroutines = new List<Coroutine>();

        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        internal void Wake()
        {
            if (Destroyed || !isActiveAndEnabled && _awake)
            {
                return;
            }
            if (!_awake)
            {
                _awake = true;
                Engine.Behaviours.Add(this);
                Send("Awake");
            }
            if (isActiveAndEnabled && !_onEnabled && !Destroyed)
            {
                _onEnabled = true;
                Send("OnEnable");
            }
        }

        internal void Sleep()
        {
            // Here coroutines also stop when only enabled is set to false. Unity keeps a disabled
            // behaviour's coroutines and stops them only when its GameObject is deactivated or the
            // behaviour is destroyed.
            StopAllCoroutines();
            if (_onEnabled)
            {
                _onEnabled = false;
                Send("OnDisable");
            }
        }

        internal void Kill()
        {
            if (Destroyed)
            {
                return;
            }
            Destroyed = true;
            Engine.Behaviours.Remove(this);
            if (_awake)
            {
                Send("OnDestroy");
            }
        }

        internal void TickStart()
        {
            if (Destroyed || !isActiveAndEnabled || _started)
            {
                return;
            }
            _started = true;
            if (Send("Start") is IEnumerator routine)
            {
                StartCoroutine(routine);
            }
        }

        internal void TickUpdate()
        {
            if (!Destroyed && isActiveAndEnabled && _started)
            {
                Send("Update");
            }
        }

        internal void TickCoroutines()
        {
            foreach (var c in _coroutines.ToList())
            {
                if (!isActiveAndEnabled)
                {
                    return;
                }
                // A coroutine started earlier in this same frame, from Start or Update, is already
                // Ready here. So after a yield of null it runs its next step in the frame it
                // began, whereas Unity resumes it on the following frame.
                if (!c.Done && c.Ready())
                {
                    c.Step();
                }
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        private object Send(string message)
        {
            var method = FindMessage(GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            lock (Messages)
            {
                if (!Messages.TryGetValue((type, message), out var method))
                {
                    for (var t = type; t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                            null, Type.EmptyTypes, null);
                    }
                    Messages[(type, message)] = method;
                }
                return method;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            _coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            _coroutines.ForEach(c => c.Done = true);
            _coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        public readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
        private float _waitUntil;
        private Coroutine _waitFor;
        internal bool Done;

        internal Coroutine(IEnumerator routine)
        {
            _routines.Push(routine);
        }

        internal bool Ready() => Time.time >= _waitUntil && (_waitFor == null || _waitFor.Done);

        internal void Step()
        {
            _waitFor = null;
            while (!Done)
            {
                var routine = _routines.Peek();
                bool next;
                try
                {
                    next = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!next)
                {
                    _routines.Pop();
                    if (_routines.Count == 0)
                    {
                        Done = true;
                    }
                    continue;
                }
                switch (routine.Current)
                {
                    case WaitForSeconds wait:
                        _waitUntil = Time.time + wait.Seconds;
                        return;
                    case Coroutine other:
                        _waitFor = other;
                        return;
                    case IEnumerator nested:
                        _routines.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>The engine's loop (the stand-in's own member): runs frames and the callbacks posted to the main thread.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly ConcurrentQueue<Action> MainThread = new ConcurrentQueue<Action>();

        /// <summary>Queues an action for the next frame, on the loop's thread.</summary>
        public static void Post(Action action) => MainThread.Enqueue(action);

        /// <summary>Runs one frame of dt seconds: posted callbacks, then Start of the behaviours new since the last frame, Update, coroutines.</summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            while (MainThread.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (var b in Behaviours.ToList())
            {
                b.TickStart();
            }
            foreach (var b in Behaviours.ToList())
            {
                b.TickUpdate();
            }
            foreach (var b in Behaviours.ToList())
            {
                b.TickCoroutines();
            }
        }

        /// <summary>Runs frames of dt seconds until the given seconds have passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            for (var t = 0f; t < seconds - 1e-4f; t += dt)
            {
                Frame(dt);
            }
        }

        /// <summary>Every active object in the scene.</summary>
        public static IEnumerable<GameObject> ActiveObjects() => Objects.Where(o => o.activeInHierarchy).ToList();

        /// <summary>Unloads the scene: every object destroyed, the clock at zero.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.Where(o => o.transform.parent == null).ToList())
            {
                go.DestroyTree();
            }
            Objects.Clear();
            Behaviours.Clear();
            while (MainThread.TryDequeue(out _))
            {
            }
            Time.time = 0;
            Time.frameCount = 0;
        }
    }
}
