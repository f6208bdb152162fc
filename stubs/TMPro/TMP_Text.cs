// Stand-in for TextMeshPro (TMPro): texts keep their string and font size; the preferred size is measured
// as a fixed width per character (half the font size), without rich-text tags.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public bool enableAutoSizing;

        public Vector2 GetPreferredValues(float width, float height)
        {
            var plain = Regex.Replace(text ?? "", "<.*?>", "");
            return new Vector2(plain.Length * fontSize * 0.5f, fontSize);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>An input field: a key event's character is typed into its text, Backspace removes the last one.</summary>
    public class TMP_InputField : Behaviour
    {
        public string text = "";
        public TMP_Text textComponent;

        public bool ProcessEvent(UnityEngine.Event e)
        {
            if (e.keyCode == KeyCode.Backspace)
            {
                if (text.Length > 0)
                {
                    text = text.Substring(0, text.Length - 1);
                }
                return true;
            }
            if (e.character == '\0')
            {
                return false;
            }
            text += e.character;
            return true;
        }

        public void ForceLabelUpdate()
        {
            if (textComponent != null)
            {
                textComponent.text = text;
            }
        }
    }
}
