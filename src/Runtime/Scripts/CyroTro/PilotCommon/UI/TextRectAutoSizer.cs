/*
 * Widens a rect to the text's length times SymbolSize, capped at _widthMaxRate of the container
 * width measured at Start. Rate 0.8 with container 500 caps it at 400, so 30 characters at size 10
 * give 300 and 60 characters give 400. A null string gives width 0.
 */
using UnityEngine;

namespace CyroTro.PilotCommon.UI
{
    public class TextRectAutoSizer : TextSizeTools
    {
        [SerializeField] private RectTransform _containerRect;
        [SerializeField] private RectTransform _scalableRect;
        [SerializeField] private float _widthMaxRate;
        
        private float _maxWidth;

        private void Start()
        {
            _maxWidth = _widthMaxRate * _containerRect.rect.size.x;
        }

        public override void SetText(string str)
        {
            int stringSize = str?.Length ?? 0;
            
            var newContainerWidth = Mathf.Min(_maxWidth, stringSize * SymbolSize);

            _scalableRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newContainerWidth);

            base.SetText(str);
        }

        protected override void SetTextTest(string str)
        {
            _maxWidth = _widthMaxRate * _containerRect.rect.size.x;
            base.SetTextTest(str);
        }
    }
}
