// Stand-in for the Unity engine (UnityEngine): Debug (prints to the console), Cursor, input events, and blank art
// (Sprite, Material, Animator, CanvasGroup) that keeps the values the game sets on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[Log] {message}");
        public static void LogWarning(object message) => Console.WriteLine($"[Warning] {message}");
        public static void LogError(object message) => Console.WriteLine($"[Error] {message}");
        public static void LogException(Exception exception) => Console.WriteLine($"[Exception] {exception}");
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>Blank art: a named sprite with no pixels.</summary>
    public class Sprite : Object
    {
        public Sprite(string name = "Sprite")
        {
            this.name = name;
        }
    }

    /// <summary>Blank art: a material that keeps the shader values set on it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material(string name = "Material")
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source?.name;
            if (source != null)
            {
                _values = new Dictionary<string, object>(source._values);
            }
        }

        public void SetFloat(string property, float value) => _values[property] = value;
        public void SetColor(string property, Color value) => _values[property] = value;
        public float GetFloat(string property) => _values.TryGetValue(property, out var v) && v is float f ? f : 0f;
        public Color GetColor(string property) => _values.TryGetValue(property, out var v) && v is Color c ? c : Color.clear;
    }

    /// <summary>An animator with no clips: it keeps its parameters.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        public static int StringToHash(string name) => name.GetHashCode();
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => _bools.TryGetValue(StringToHash(name), out var v) && v;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public enum EventType
    {
        KeyDown,
        KeyUp
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Space = 32
    }

    /// <summary>A keyboard event, as the engine hands it to an input field.</summary>
    public class Event
    {
        public EventType type;
        public KeyCode keyCode;
        public char character;

        public static Event KeyboardEvent(string key)
        {
            var e = new Event { type = EventType.KeyDown };
            if (Enum.TryParse(key, true, out KeyCode code) && key.Length > 1)
            {
                e.keyCode = code;
                e.character = code == KeyCode.Space ? ' ' : code == KeyCode.Return ? '\n' : '\0';
            }
            else if (key.Length == 1)
            {
                e.character = key[0];
            }
            return e;
        }
    }
}
