/*
 * Base behaviours for the game's UI. MonoBehaviourLight owns a single replaceable animation Path
 * and gives access to the shared model, FSM and logger. MonoBehaviourExt finds its methods by
 * their attributes and runs them at Unity's Awake, Start, Update and OnDestroy; [OnRefresh]
 * methods run on looping paths. MonoBehaviourExtBind also subscribes its [Bind] methods to model
 * events before the [OnAwake] methods run, and unsubscribes them after the [OnDestroy] methods
 * have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using UnityEngine;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using ZalmeNo.Path;

namespace ZalmeNo.Base
{
    [AttributeUsage(AttributeTargets.Method)]
    public class OnAwakeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnStartAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnUpdateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnDestroyAttribute : Attribute
    {
    }

    /// <summary>The method runs every interval seconds, the first time after delay.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OnRefreshAttribute : Attribute
    {
        public float Interval { get; }
        public float Delay { get; }

        public OnRefreshAttribute(float interval, float delay = 0f)
        {
            Interval = interval;
            Delay = delay;
        }
    }

    /// <summary>A behaviour with its Path (the running animation: a new one replaces it), the game's model and FSM, and delays.</summary>
    public class MonoBehaviourLight : MonoBehaviour
    {
        private CPath _path;

        public CPath Path
        {
            // Created on first read and owned by this behaviour, so callers can chain onto Path
            // without null checks.
            get => _path ??= Own(new CPath());
            set
            {
                if (_path == value)
                {
                    return;
                }
                if (_path != null)
                {
                    // The old path is cleared and disowned, so only the newest animation keeps
                    // running. Setting null stops the current one.
                    _path.Clear();
                    _path.Owner = null;
                }
                _path = value == null ? null : Own(value);
            }
        }

        protected global::ZalmeNo.Model.Model Model => Settings.Model;
        protected global::ZalmeNo.Model.Model GlobalModel => Settings.GlobalModel;
        protected global::ZalmeNo.FSM.FSM Fsm => Settings.Fsm;
        protected ILog Log => LogManager.GetLogger(GetType());

        public CPath CreateNewPath(bool loop = false) => Own(new CPath(loop));

        /// <summary>
        /// Uses a separate path, so a delay never replaces or stops Path.
        /// </summary>
        public void OnDelay(Action action, float delay) => CreateNewPath().Wait(delay).Action(action);

        /// <summary>
        /// The loop runs the action first and then waits, so the action runs at once and then again
        /// every interval.
        /// </summary>
        public void OnRefresh(Action action, float interval) => CreateNewPath(true).Action(action).Wait(interval);

        private CPath Own(CPath path)
        {
            path.Owner = this;
            return path;
        }
    }

    /// <summary>Runs its methods marked [OnAwake], [OnStart], [OnUpdate], [OnDestroy] and [OnRefresh], base classes' first.</summary>
    public class MonoBehaviourExt : MonoBehaviourLight
    {
        private IEnumerable<MethodInfo> Marked<T>() where T : Attribute => MarkedMethods.Of<T>(GetType(), typeof(MonoBehaviourExt)).Select(m => m.Method);

        private void Run<T>() where T : Attribute
        {
            // Iterates over a snapshot of the marked methods.
            foreach (var method in Marked<T>().ToList())
            {
                method.Invoke(this, null);
            }
        }

        protected virtual void Awake()
        {
            Run<OnAwakeAttribute>();
        }

        private void Start()
        {
            Run<OnStartAttribute>();
            foreach (var method in Marked<OnRefreshAttribute>())
            {
                var refresh = method.GetCustomAttribute<OnRefreshAttribute>();
                // Each loop waits delay, runs the method, then waits the rest of the interval.
                // Interval 5 with delay 2 runs at 2, 7, 12 s. If the delay is larger than the
                // interval, the clamp to 0 makes the period equal to the delay, so interval 1 with
                // delay 3 runs every 3 s.
                CreateNewPath(true).Wait(refresh.Delay).Action(() => method.Invoke(this, null)).Wait(Math.Max(0, refresh.Interval - refresh.Delay));
            }
        }

        private void Update()
        {
            Run<OnUpdateAttribute>();
        }

        protected virtual void OnDestroy()
        {
            Run<OnDestroyAttribute>();
        }
    }

    /// <summary>Also hears, on the game's model, the event of each method marked [Bind] (its name, or the name given).</summary>
    public class MonoBehaviourExtBind : MonoBehaviourExt
    {
        private readonly List<(string Name, Delegate Action)> _binds = new List<(string, Delegate)>();
        private global::ZalmeNo.Model.Model _bindModel;

        protected override void Awake()
        {
            // Kept so that OnDestroy unbinds from the same model the handlers were added to, even
            // if Settings.Model has changed since.
            _bindModel = Model;
            // Walks from the most derived type up to this class, and DeclaredOnly lists each
            // method once for the type that declares it.
            for (var t = GetType(); t != typeof(MonoBehaviourExtBind); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var bind = method.GetCustomAttribute<BindAttribute>();
                    if (bind != null)
                    {
                        // Adds void as the return type, so a method taking (int, string) is bound
                        // as Action<int, string>.
                        var types = method.GetParameters().Select(p => p.ParameterType).Append(typeof(void)).ToArray();
                        var action = method.CreateDelegate(System.Linq.Expressions.Expression.GetDelegateType(types), this);
                        _binds.Add((bind.Name ?? method.Name, action));
                        _bindModel.EventManager.Add(bind.Name ?? method.Name, action);
                    }
                }
            }
            // Binding runs before base.Awake, so events raised by [OnAwake] methods already reach
            // the bound handlers.
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _binds.ForEach(b => _bindModel.EventManager.Remove(b.Name, b.Action));
        }
    }
}
