/*
 * Moves its object along a quadratic Bézier curve from start to target, bent toward a control
 * point that can be passed in or stored once and reused.
 */
using UnityEngine;
using ZalmeNo.Base;

namespace FruitSlots._SRC
{
    /// <summary>A star that flies along a curve from one point to another.</summary>
    public class StarController : MonoBehaviourLight
    {
        private Vector3 _controlPoint;

        public void ChangeActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetControlPoint(Vector3 controlPoint)
        {
            _controlPoint = controlPoint;
        }

        public void UpdatePosition(Vector3 start, Vector3 target, float t)
        {
            UpdatePosition(start, _controlPoint, target, t);
        }

        public void UpdatePosition(Vector3 start, Vector3 controlPoint, Vector3 target, float t)
        {
            // With t clamped to 0..1, t = 0 puts the star at start and t = 1 at target. t = 0.5
            // gives 0.25·start + 0.5·control + 0.25·target.
            t = Mathf.Clamp01(t);
            var u = 1 - t;
            transform.position = start * (u * u) + controlPoint * (2 * u * t) + target * (t * t);
        }
    }
}
