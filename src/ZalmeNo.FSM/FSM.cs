/*
 * Each state is an FSMState subclass whose methods are found by their attributes, and FSM runs
 * those methods by the state's name. Change calls the outgoing state's [Exit] methods, makes the
 * new state current, resets the state clock and the queue of [One] methods, then calls the new
 * state's [Enter] methods. Update advances the clock and fires the [One] methods that are due, and
 * Invoke forwards to [Bind] methods. Every call goes through EventManager.Call. Any called method
 * may itself call Change, so each loop checks Current before every call and stops once the state
 * has moved on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using ZalmeNo.Model;

namespace ZalmeNo.FSM
{
    /// <summary>Names a state; a state that can't be entered again while it is the current one says so.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StateAttribute : Attribute
    {
        public string Name { get; }
        /// <summary>
        /// Change reads this: when false, changing to the state that is already current returns
        /// without running Exit or Enter or resetting the clock.
        /// </summary>
        public bool Reenter { get; }

        public StateAttribute(string name, bool reenter = true)
        {
            Name = name;
            Reenter = reenter;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class EnterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExitAttribute : Attribute
    {
    }

    /// <summary>The method runs once, the given seconds after the state is entered (if it is still the current one).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OneAttribute : Attribute
    {
        public float Time { get; }

        public OneAttribute(float time)
        {
            Time = time;
        }
    }

    public abstract class FSMState
    {
        public FSM Parent { get; internal set; }
        /// <summary>
        /// Without a StateAttribute, or with a null name, the class name is used. Add stores the
        /// state under this key, so a second state with the same name replaces the first.
        /// </summary>
        public string Name => GetType().GetCustomAttribute<StateAttribute>()?.Name ?? GetType().Name;

        protected global::ZalmeNo.Model.Model Model => Settings.Model;
        protected ILog Log => LogManager.GetLogger(GetType());

        internal IEnumerable<(MethodInfo Method, T Attribute)> Marked<T>() where T : Attribute => MarkedMethods.Of<T>(GetType(), typeof(FSMState));
    }

    /// <summary>States by name: [Enter] and [Exit] methods (base classes' first), [One] after a time, [Bind] methods called by Invoke.</summary>
    public class FSM
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(FSM));
        private readonly Dictionary<string, FSMState> _states = new Dictionary<string, FSMState>();
        private readonly List<(float Time, MethodInfo Method)> _ones = new List<(float, MethodInfo)>();
        private float _stateTime;

        public FSMState Current { get; private set; }
        public string CurrentName => Current?.Name;

        public void Add(FSMState state)
        {
            state.Parent = this;
            _states[state.Name] = state;
        }

        public void Start(string name) => Change(name);

        public void Change(string name)
        {
            if (!_states.TryGetValue(name, out var next))
            {
                Logger.Error($"State {name} not found");
                return;
            }
            var previous = Current;
            // With no StateAttribute the comparison sees null, not false, so reentry is allowed:
            // Exit and Enter run again and the clock restarts.
            if (previous == next && next.GetType().GetCustomAttribute<StateAttribute>()?.Reenter == false)
            {
                return;
            }
            if (previous != null)
            {
                foreach (var (method, _) in previous.Marked<ExitAttribute>().ToList())
                {
                    EventManager.Call(previous, method, null);
                }
            }
            Logger.Info($"{previous?.Name} -> {name}");
            Current = next;
            _stateTime = 0;
            _ones.Clear();
            // The [One] queue is filled before Enter runs. If an Enter method calls Change, the
            // new state's queue is left in place.
            _ones.AddRange(next.Marked<OneAttribute>().Select(m => (m.Attribute.Time, m.Method)));
            foreach (var (method, _) in next.Marked<EnterAttribute>().ToList())
            {
                if (Current != next)
                {
                    return;
                }
                EventManager.Call(next, method, null);
            }
        }

        public void Update(float deltaTime)
        {
            var state = Current;
            _stateTime += deltaTime;
            // The due entries are copied first, so removing from _ones inside the loop is allowed.
            // Example: with [One(1)], [One(2)] and updates of 0.6, they fire at clocks 1.2 and
            // 2.4.
            foreach (var one in _ones.Where(o => o.Time <= _stateTime).ToList())
            {
                if (Current != state)
                {
                    return;
                }
                // The entry is removed before the call, so each [One] method runs at most once per
                // entry, even if it throws.
                _ones.Remove(one);
                EventManager.Call(state, one.Method, null);
            }
        }

        /// <summary>Calls the current state's [Bind] methods of this name with the arguments.</summary>
        public void Invoke(string name, params object[] args)
        {
            var state = Current;
            if (state == null)
            {
                return;
            }
            foreach (var (method, _) in state.Marked<BindAttribute>().Where(m => (m.Attribute.Name ?? m.Method.Name) == name).ToList())
            {
                if (Current != state)
                {
                    return;
                }
                EventManager.Call(state, method, args);
            }
        }
    }
}
