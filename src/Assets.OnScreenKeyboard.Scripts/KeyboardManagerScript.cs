using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.OnScreenKeyboard.Scripts
{
    /// <summary>The on-screen keyboard: offers the keys of its layout (separated by spaces, a row a line) and reports a
    /// pressed key through OnKeyPressed.</summary>
    public class KeyboardManagerScript : MonoBehaviour
    {
        [SerializeField] private KeyboardLayout _layout;

        public UnityEvent<KeyDetails> OnKeyPressed = new UnityEvent<KeyDetails>();

        public IEnumerable<KeyDetails> Keys =>
            _layout.layout.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(k => new KeyDetails { value = k });

        public void PressKey(string value)
        {
            var key = Keys.FirstOrDefault(k => k.value == value);
            if (key != null)
            {
                OnKeyPressed.Invoke(key);
            }
        }
    }

    /// <summary>A key of the keyboard: its value ("a", "Space", "Backspace").</summary>
    public class KeyDetails
    {
        public string value;

        public Event AsEvent() => Event.KeyboardEvent(value);
    }

    /// <summary>How a key is shown on the keyboard.</summary>
    [Serializable]
    public class KeyDisplay
    {
        public string Key;
        public string Display;
    }
}
