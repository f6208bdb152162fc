/*
 * Sets a text's font size so that its estimated width fits the rect width. That width is the
 * tag-free character count times SymbolSize, and the size never exceeds the base FontSize or the
 * adjustable cap _maxSize. Each SetText reports the new size through SetNewSizeCallback, while
 * SetMaxSize resizes without raising it. It can optionally recalculate after enabling and in a
 * timed loop.
 */
using System;
using CyroTro.UI;
using ZalmeNo.Path;
using ZalmeNo.Runtime.Scripts.Utils;
using UnityEngine;

namespace CyroTro.PilotCommon.UI
{
    public class TextAutoSizer : TextSizeTools
    {
        [SerializeField] private bool _recalculateAfterStart;
        [SerializeField] private bool _autoSizingLoop;
        [SerializeField] private bool _autoSizeCheckRectChange;

        [SerializeField] private float _autoSizingLoopDelay;

        private float _maxSize;

        public float PreferredSize { get; private set; }

        private float _lastWidthSizeX;

        public event Action<float> SetNewSizeCallback;

        private void Awake()
        {
            // Built-in auto sizing is turned off so that only SetSize controls the font size, and
            // the inspector size becomes the first cap.
            Text.enableAutoSizing = false;
            _maxSize = FontSize;
            OnDelay(RecalculateAfterStart, .05f);
        }

        private void OnEnable()
        {
            RecalculateAfterStart();
        }

        private void RecalculateAfterStart()
        {
            _lastWidthSizeX = Rt.rect.size.x;
            if (_recalculateAfterStart)
                SetText(Text.text);
            if (_autoSizingLoop)
                Path = CPath.CreateLoop().Action(() =>
                {
                    if (_autoSizeCheckRectChange)
                    {
                        // With the rect-change check on, the text is resized only when the width
                        // differs from the last measured one.
                        if (!Mathf.Approximately(_lastWidthSizeX, Rt.rect.size.x))
                            SetText(Text.text);
                    }
                    else
                        SetText(Text.text);
                }).Wait(_autoSizingLoopDelay);
        }

        public override void SetText(string str)
        {
            SetSize(str.RemoveTags().Length * SymbolSize);

            Text.text = str;

            SetNewSizeCallback?.Invoke(Text.fontSize);
        }

        public void SetMaxSize(float maxSize)
        {
            _maxSize = maxSize;
            SetSize(Text.text.RemoveTags().Length * SymbolSize);
        }

        private void SetSize(float size)
        {
            _lastWidthSizeX = Rt.rect.size.x;
            // Rect width 300, 50 visible characters, SymbolSize 10 and FontSize 40 give 300/500*40
            // = 24, while 20 characters give 60, clamped to 40. An empty string divides by zero,
            // which gives infinity for a positive width, so the result is FontSize.
            PreferredSize = Mathf.Min(_lastWidthSizeX / size * FontSize, FontSize);
            Text.fontSize = Mathf.Min(_maxSize, PreferredSize);
        }

        protected override void SetTextTest(string str)
        {
            _maxSize = FontSize;
            base.SetTextTest(str);
        }
    }
}
