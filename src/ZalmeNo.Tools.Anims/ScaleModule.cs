/*
 * _target keeps the scale that the last queued step ends at. Each ScaleTo therefore eases from
 * there, not from the current scale, and the steps chain one after another. SetScaleHard and a
 * clearing ScaleTo set Path to null and reset _target to a known scale.
 */
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Path;

namespace ZalmeNo.Tools.Anims
{
    /// <summary>Scales its object: at once, or to a target over time, one step after another.</summary>
    public class ScaleModule : MonoBehaviourLight
    {
        private Vector3? _target;

        public void SetScaleHard(Vector3 scale)
        {
            Path = null;
            _target = scale;
            transform.localScale = scale;
        }

        public void ScaleTo(float time, Vector3 scale, EEasingType easing, bool clear = false)
        {
            if (clear)
            {
                Path = null;
                _target = transform.localScale;
            }
            var from = _target ?? transform.localScale;
            _target = scale;
            Path.Easing(easing, time, 0, 1, t => transform.localScale = Vector3.Lerp(from, scale, t));
        }
    }
}
