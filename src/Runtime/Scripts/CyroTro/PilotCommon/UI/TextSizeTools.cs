/*
 * Holds a TextMeshPro text plus two measurements of it: the width of one digit inside the
 * element's rect and the base font size. Subclasses read these through protected properties.
 */
using ZalmeNo.Base;
using TMPro;
using UnityEngine;

namespace CyroTro.PilotCommon.UI
{
    public class TextSizeTools : MonoBehaviourLight
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private float _symbolSize;
        [SerializeField] private float _fontSize;

        private RectTransform _rt;
        
        protected TMP_Text Text => _text;
        protected float SymbolSize => _symbolSize;
        protected float FontSize => _fontSize;

        /// <summary>
        /// Looked up on first access and then cached.
        /// </summary>
        protected RectTransform Rt
        {
            get
            {
                if (_rt == null)
                    _rt = GetComponent<RectTransform>();
                return _rt;
            }
        }

        public virtual void SetText( string str )
        {
            _text.text = str;
        }
        
        private Vector2 CalculateTextSize(Vector2 maxDimensions)
        {
            // Preferred size is clamped to maxDimensions, so text wider than the box reports the
            // box width.
            Vector2 textDimensions = Text.GetPreferredValues(maxDimensions.x, maxDimensions.y);
            float minDimensionX = Mathf.Min(textDimensions.x, maxDimensions.x);
            float minDimensionY = Mathf.Min(textDimensions.y, maxDimensions.y);
            return new Vector2(minDimensionX, minDimensionY);
        }

        private void GetText()
        {
            _text = GetComponent<TMP_Text>();
        }

        /// <summary>
        /// Measures a single "0" in the RectTransform's rect as _symbolSize and records the current
        /// font size, then restores the original text.
        /// </summary>
        private void InitSettings()
        {
            var value = _text.text;
            
            _text.text = "0";
            
            _symbolSize = CalculateTextSize(GetComponent<RectTransform>().rect.size).x;

            _fontSize = _text.fontSize;
            
            _text.text = value;
        }

        /// <summary>
        /// Overridable hook that by default only forwards to SetText.
        /// </summary>
        protected virtual void SetTextTest(string str)
        {
            SetText(str);
        }
    }
}
