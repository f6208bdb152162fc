/*
 * Model keeps values by string key. On Set or Refresh it raises "On{key}Changed" with the current
 * value through its EventManager. EventManager keeps a list of delegates per event name, and
 * Invoke calls each one through Call. Call uses reflection to convert each argument to the
 * handler's parameter type, fills missing arguments with defaults and drops extra ones. The
 * getters never convert stored values, except the numeric ones; a missing key or a mismatched type
 * gives the default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace ZalmeNo.Model
{
    public delegate void DEventMethod();

    public delegate void DEventMethod<in T>(T arg);

    public delegate void DEventMethod<in T1, in T2>(T1 arg1, T2 arg2);

    public delegate void DEventMethod<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);

    public delegate void DEventMethod<in T1, in T2, in T3, in T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    public static class Constants
    {
        /// <summary>
        /// Example: OnChanged("Score") gives "OnScoreChanged", the event Refresh raises for the key
        /// "Score".
        /// </summary>
        public static string OnChanged(string key) => "On" + key + "Changed";
    }

    /// <summary>A player's keys and events: P{index}{name} and OnP{index}{name}.</summary>
    public static class PlayerFields
    {
        /// <summary>
        /// Example: 2.Field("Name") gives "P2Name" and 2.Event("Name") gives "OnP2Name".
        /// </summary>
        public static string Field(this int index, string name) => $"P{index}{name}";
        public static string Event(this int index, string name) => $"OnP{index}{name}";
    }

    /// <summary>Marks a method that hears the event of its name (or of the name given): on the model for behaviours, on the FSM for states.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class BindAttribute : Attribute
    {
        public string Name { get; }

        public BindAttribute(string name = null)
        {
            Name = name;
        }
    }

    /// <summary>Named events; an event's arguments are converted to each handler's parameter types, and a handler may take fewer.</summary>
    public class EventManager
    {
        /// <summary>
        /// The same delegate can be added more than once, and it is then called once per addition.
        /// </summary>
        private readonly Dictionary<string, List<Delegate>> _actions = new Dictionary<string, List<Delegate>>();

        public void AddAction(string name, DEventMethod action) => Add(name, action);
        public void AddAction<T>(string name, DEventMethod<T> action) => Add(name, action);
        public void AddAction<T1, T2>(string name, DEventMethod<T1, T2> action) => Add(name, action);
        public void AddAction<T1, T2, T3>(string name, DEventMethod<T1, T2, T3> action) => Add(name, action);
        public void AddAction<T1, T2, T3, T4>(string name, DEventMethod<T1, T2, T3, T4> action) => Add(name, action);
        public void RemoveAction(string name, DEventMethod action) => Remove(name, action);
        public void RemoveAction<T>(string name, DEventMethod<T> action) => Remove(name, action);
        public void RemoveAction<T1, T2>(string name, DEventMethod<T1, T2> action) => Remove(name, action);
        public void RemoveAction<T1, T2, T3>(string name, DEventMethod<T1, T2, T3> action) => Remove(name, action);
        public void RemoveAction<T1, T2, T3, T4>(string name, DEventMethod<T1, T2, T3, T4> action) => Remove(name, action);

        public void Add(string name, Delegate action)
        {
            if (!_actions.TryGetValue(name, out var list))
            {
                _actions[name] = list = new List<Delegate>();
            }
            list.Add(action);
        }

        public void Remove(string name, Delegate action)
        {
            if (_actions.TryGetValue(name, out var list))
            {
                // List.Remove drops only the first equal delegate. Delegates are equal when their
                // target and method match, so a fresh delegate for the same method removes an
                // earlier one.
                list.Remove(action);
            }
        }

        public void Invoke(string name, params object[] args)
        {
            if (!_actions.TryGetValue(name, out var list))
            {
                return;
            }
            // The snapshot lets handlers add or remove handlers during the call. A handler removed
            // mid-loop still runs this time.
            foreach (var action in list.ToArray())
            {
                Call(action.Target, action.Method, args);
            }
        }

        /// <summary>Calls a method with the arguments converted to its parameter types (missing ones get their default).</summary>
        public static void Call(object target, MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                // Example: args ("3") for a handler (int n, string s) give n = 3 and s = null.
                values[i] = Convert(args != null && i < args.Length ? args[i] : null, parameters[i].ParameterType);
            }
            try
            {
                method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                // The handler's own exception is rethrown with its original stack trace in place
                // of the TargetInvocationException wrapper. It also stops the remaining handlers
                // in Invoke.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // Enums go through Int64, so an int 2 or the string "2" becomes the member with
                // value 2.
                return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            // Values that ChangeType can't convert throw. For example, "abc" for an int parameter
            // gives a FormatException before the handler runs.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Keyed values; setting one raises On{key}Changed with the value.</summary>
    public class Model
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public EventManager EventManager { get; } = new EventManager();

        /// <summary>
        /// No conversion happens here: a boxed int read as Get&lt;long&gt; returns def.
        /// </summary>
        public T Get<T>(string key, T def = default) => _values.TryGetValue(key, out var v) && v is T t ? t : def;

        public object Get(string key, object def = null) => _values.TryGetValue(key, out var v) ? v : def;

        public int GetInt(string key, int def = 0) => (int)GetNumber(key, def);

        public long GetLong(string key, long def = 0) => GetNumber(key, def);

        public bool GetBool(string key, bool def = false) => Get(key, def);

        public string GetString(string key, string def = null) => Get(key, def);

        /// <summary>
        /// Any stored IEnumerable&lt;string&gt;, such as an array, is copied into a new list. A
        /// stored string is not one, so it gives def.
        /// </summary>
        public List<string> GetList(string key, List<string> def = null) => Get<IEnumerable<string>>(key)?.ToList() ?? def;

        /// <summary>
        /// Accepts primitives other than bool, and enums. A double is rounded, so 2.7 gives 3, and
        /// strings give def.
        /// </summary>
        private long GetNumber(string key, long def) =>
            _values.TryGetValue(key, out var v) && v is IConvertible && (v.GetType().IsPrimitive || v is Enum) && !(v is bool)
                ? System.Convert.ToInt64(v, CultureInfo.InvariantCulture)
                : def;

        /// <summary>
        /// Raises the change event even when the value is unchanged.
        /// </summary>
        public void Set(string key, object value)
        {
            _values[key] = value;
            Refresh(key);
        }

        public void Refresh(string key)
        {
            EventManager.Invoke(Constants.OnChanged(key), Get(key));
        }
    }
}
