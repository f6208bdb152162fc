// Stand-in for the Unity engine (UnityEngine): objects, the GameObject/Transform hierarchy, components,
// activation and Instantiate (a deep copy of a GameObject tree). Not Unity's code: written from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool Destroyed;

        /// <summary>
        /// Only this bool conversion treats a destroyed object as missing. With no == overload
        /// here, obj == null stays false after Destroy, whereas Unity's overloaded == makes a
        /// destroyed object compare equal to null.
        /// </summary>
        public static implicit operator bool(Object o) => o != null && !o.Destroyed;

        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = true) where T : Object
        {
            var go = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            // The root copy keeps the source's own name here, where Unity appends "(Clone)" to it.
            var copy = Cloner.CloneTree(go, map);
            // The copy's root has the source's local position as its world position. With the
            // default true, that value is kept even when a parent is given. Unity's
            // Instantiate(original, parent) instead defaults to placing the copy relative to the
            // parent, and with no parent it keeps the source's world position.
            copy.transform.SetParent(parent, worldPositionStays);
            if (copy.activeInHierarchy)
            {
                copy.Activate();
            }
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, mid-frame, whereas Unity destroys the object after
            // the current Update loop. Any other Object, such as a ScriptableObject, is left
            // untouched here, unlike Unity, which destroys it.
            switch (obj)
            {
                case GameObject go:
                    go.DestroyTree();
                    break;
                case Component c:
                    c.gameObject.RemoveComponent(c);
                    break;
            }
        }

        public override string ToString() => name;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MultilineAttribute : Attribute
    {
        public MultilineAttribute(int lines = 3)
        {
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class GameObject : Object
    {
        private bool _activeSelf = true;
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every GameObject here gets a RectTransform as its transform. In Unity, a plain
            // GameObject has a Transform with no rect.
            Components.Add(new RectTransform { gameObject = this });
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)Components[0];
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                Activate();
            }
            else if (wasActive && !activeInHierarchy)
            {
                Deactivate();
            }
        }

        internal void SetActiveRaw(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            Components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                mb.Wake();
            }
            return c;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.Children.ToList())
            {
                foreach (var go in child.gameObject.Tree())
                {
                    yield return go;
                }
            }
        }

        internal void Activate()
        {
            foreach (var go in Tree().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (var mb in go.Components.OfType<MonoBehaviour>().ToList())
                {
                    mb.Wake();
                }
            }
        }

        private void Deactivate()
        {
            foreach (var go in Tree().ToList())
            {
                foreach (var mb in go.Components.OfType<MonoBehaviour>().ToList())
                {
                    mb.Sleep();
                }
            }
        }

        internal void DestroyTree()
        {
            foreach (var go in Tree().Reverse().ToList())
            {
                foreach (var mb in go.Components.OfType<MonoBehaviour>().ToList())
                {
                    mb.Sleep();
                    mb.Kill();
                }
                go.Destroyed = true;
                Engine.Objects.Remove(go);
            }
            transform.SetParent(null);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.Sleep();
                mb.Kill();
            }
            c.Destroyed = true;
            Components.Remove(c);
        }
    }

    public class Component : Object
    {
        [field: NonSerialized]
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            gameObject.Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        mb.Wake();
                    }
                    else
                    {
                        mb.Sleep();
                    }
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Transform : Component
    {
        [NonSerialized]
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();
        private Vector3 _localPosition;

        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

        public Vector3 position
        {
            // World position here adds only the parents' local positions and ignores their scale
            // and any rotation, unlike Unity's Transform.
            get => _parent == null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            rect = axis == Axis.Horizontal ? new Rect(rect.x, rect.y, size, rect.height) : new Rect(rect.x, rect.y, rect.width, size);
        }
    }

    /// <summary>Copies a GameObject tree the way Instantiate does: the serialized fields, with references inside the tree pointed at the copies.</summary>
    internal static class Cloner
    {
        public static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Object, Object)>();
            var root = Copy(source, null, map, pairs);
            foreach (var (src, dst) in pairs)
            {
                CopyFields(src, dst, map, src.GetType());
            }
            return root;
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Object, Object)> pairs)
        {
            var go = new GameObject(source.name);
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            var t = go.transform;
            map[source.transform] = t;
            pairs.Add((source.transform, t));
            t.SetParent(parent, false);
            foreach (var c in source.Components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                copy.name = go.name;
                go.Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.Children)
            {
                Copy(child.gameObject, t, map, pairs);
            }
            return go;
        }

        private static bool IsSerialized(FieldInfo f, bool engineType) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized &&
            (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField)));

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                var engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, engineType))
                    {
                        continue;
                    }
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Remap(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(Remap(item, map));
                    }
                    return newList;
            }
            var type = value.GetType();
            if (type.IsClass && type.IsSerializable && type != typeof(string) && type.Assembly != typeof(object).Assembly
                && type.Assembly != typeof(Object).Assembly)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, type);
                return copy;
            }
            return value;
        }
    }
}
