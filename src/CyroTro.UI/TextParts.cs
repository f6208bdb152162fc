/*
 * TextMPCacheSetter writes a TextMeshPro text unless blocked, and always keeps the last value
 * asked for, so lifting the block shows the newest one. RocketTextAnimCounterMP connects a
 * TMP_Text to the base counter's hooks for text, colour and transform.
 */
using TMPro;
using UnityEngine;
using ZalmeNo.Base;

namespace CyroTro.UI
{
    /// <summary>Sets a text; while blocked it keeps the newest one and shows it once unblocked.</summary>
    public class TextMPCacheSetter : MonoBehaviourLight
    {
        [SerializeField] private TMP_Text text;

        /// <summary>
        /// Stays null until the first SetText, so unblocking before any text was set leaves the
        /// shown text as it is.
        /// </summary>
        private string _cache;
        private bool _blockSetText;

        public bool BlockSetText
        {
            get => _blockSetText;
            set
            {
                _blockSetText = value;
                if (!value && _cache != null)
                {
                    text.text = _cache;
                }
            }
        }

        public void SetText(string value)
        {
            // The value is cached even when it is shown at once, so blocking and then unblocking
            // writes the same text again.
            _cache = value;
            if (!_blockSetText)
            {
                text.text = value;
            }
        }

        public void SetColor(Color color)
        {
            text.color = color;
        }
    }

    /// <summary>A counter on a TextMeshPro text.</summary>
    public class RocketTextAnimCounterMP : ARocketTextAnimCounter
    {
        [SerializeField] private TMP_Text text;

        protected override void SetText(string value) => text.text = value;
        protected override void SetColor(Color clr) => text.color = clr;
        protected override Color GetColor() => text.color;
        protected override Transform GetTextTransform() => text.transform;
    }
}
