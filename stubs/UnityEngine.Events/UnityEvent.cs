// Stand-in for Unity's events (UnityEngine.Events): listeners called in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        /// <summary>
        /// Calls only the listeners added in code, unlike Unity's UnityEvent, which also calls the
        /// persistent listeners set in the Inspector.
        /// </summary>
        public void Invoke() => _listeners.ToArray().ForEachCall();
    }

    public class UnityEvent<T>
    {
        private readonly List<UnityAction<T>> _listeners = new List<UnityAction<T>>();

        public void AddListener(UnityAction<T> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T> call) => _listeners.Remove(call);

        public void Invoke(T arg)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener(arg);
            }
        }
    }

    internal static class UnityActionExtensions
    {
        public static void ForEachCall(this UnityAction[] actions)
        {
            foreach (var action in actions)
            {
                action();
            }
        }
    }
}
