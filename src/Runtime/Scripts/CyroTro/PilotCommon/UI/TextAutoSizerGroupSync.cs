/*
 * Keeps a group of auto-sizers at one shared font size. Any sizer's resize schedules a single
 * coroutine that, one frame later, caps every sizer at the smallest PreferredSize among them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyroTro.PilotCommon.UI
{
    public class TextAutoSizerGroupSync : MonoBehaviour
    {
        [SerializeField] private List<TextAutoSizer> _autoSizers;

        private bool _isWaitUpdate;

        private void Awake()
        {
            foreach (var autoSizer in _autoSizers)
                autoSizer.SetNewSizeCallback += SetNewFontSize;
        }

        private void OnDestroy()
        {
            foreach (var autoSizer in _autoSizers)
                autoSizer.SetNewSizeCallback -= SetNewFontSize;
        }

        private void SetNewFontSize(float size)
        {
            // The flag collapses several callbacks in one frame into one coroutine. SetMaxSize
            // does not raise the callback, so the capping pass never re-triggers this.
            if (!_isWaitUpdate)
                StartCoroutine(SetSizeWithDelay());
        }

        private IEnumerator SetSizeWithDelay()
        {
            _isWaitUpdate = true;

            //waiting while all autosizer recalculate new font size
            yield return null;

            var minPreferredSize = _autoSizers.Min(a => a.PreferredSize);

            _autoSizers.ForEach(a => a.SetMaxSize(minPreferredSize));

            _isWaitUpdate = false;
        }
    }
}
