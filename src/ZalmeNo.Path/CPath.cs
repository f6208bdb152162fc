/*
 * CPath is a queue of steps, each a duration with an optional callback that is given progress from
 * 0 to 1. Each constructed path joins a static Running list. One hidden PathRunner, made when none
 * exists, ticks every listed path once a frame with Time.deltaTime. Tick carries leftover time
 * from step to step, so one long frame can finish several steps. A path with an Owner pauses while
 * its owner is inactive and is dropped once the owner is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZalmeNo.Path
{
    /// <summary>
    /// Picks the curve in EasingPath.Easing; any other value falls back to linear.
    /// </summary>
    public enum EEasingType
    {
        Linear,
        BounceEaseIn,
        CubicEaseOut,
        CircEaseIn
    }

    /// <summary>A sequence of timed steps (waits, actions, easings) run frame by frame; a loop path starts over at its end.</summary>
    public class CPath
    {
        private static readonly List<CPath> Running = new List<CPath>();
        private static PathRunner _runner;

        /// <summary>
        /// A step's callback gets elapsed/time while the step runs and 1 when it completes. A null
        /// callback makes a pure wait.
        /// </summary>
        private readonly List<(float Time, Action<float> Tick)> _steps = new List<(float, Action<float>)>();
        private readonly bool _loop;
        private int _index;
        private float _elapsed;

        internal MonoBehaviour Owner;

        public CPath(bool loop = false)
        {
            _loop = loop;
            // Unity's bool test on an Object is false once the object is destroyed, so a destroyed
            // runner is replaced here.
            if (!_runner)
            {
                _runner = new GameObject("CPathRunner").AddComponent<PathRunner>();
            }
            Running.Add(this);
        }

        public static CPath Create() => new CPath();

        public static CPath CreateLoop() => new CPath(true);

        public bool IsPlaying => _index < _steps.Count;

        public CPath Wait(float time) => Add(time, null);

        /// <summary>
        /// A zero-time step completes as soon as it is reached, within the same Tick.
        /// </summary>
        public CPath Action(Action action) => Add(0, _ => action());

        public CPath Add(float time, Action<float> tick)
        {
            _steps.Add((time, tick));
            return this;
        }

        public void Clear()
        {
            _steps.Clear();
            _index = 0;
            _elapsed = 0;
        }

        private void Tick(float dt)
        {
            _elapsed += dt;
            while (_index < _steps.Count)
            {
                var (time, tick) = _steps[_index];
                // Example: Wait(1) then Action(a), with frames of 0.6. The first Tick reports 0.6
                // and returns. The second reaches 1.2, finishes the wait with 0.2 left over and
                // runs a at once.
                if (_elapsed < time)
                {
                    tick?.Invoke(_elapsed / time);
                    return;
                }
                _elapsed -= time;
                _index++;
                tick?.Invoke(1f);
                // A finished lap ends the Tick with the leftover time kept. A loop of zero-time
                // steps therefore runs one lap per frame instead of spinning.
                if (_loop && _index == _steps.Count)
                {
                    _index = 0;
                    return;
                }
            }
        }

        private class PathRunner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var path in Running.ToList())
                {
                    // "is object" checks the real reference, while !Owner uses Unity's destroyed
                    // check.
                    if (path.Owner is object && !path.Owner)
                    {
                        Running.Remove(path);
                    }
                    else if (path.Owner is null || path.Owner.isActiveAndEnabled)
                    {
                        path.Tick(Time.deltaTime);
                    }
                }
                // Finished paths that have an Owner stay listed until the owner is destroyed.
                Running.RemoveAll(p => !p.IsPlaying && !p._loop && p.Owner is null);
            }
        }
    }

    /// <summary>Easing steps: over time, the setter gets the value from start to end along the curve.</summary>
    public static class EasingPath
    {
        public static CPath EasingLinear(this CPath path, float time, float start, float end, Action<float> setter) =>
            Easing(path, time, start, end, setter, t => t);

        public static CPath EasingBounceEaseIn(this CPath path, float time, float start, float end, Action<float> setter) =>
            Easing(path, time, start, end, setter, t => 1 - BounceOut(1 - t));

        public static CPath EasingCubicEaseOut(this CPath path, float time, float start, float end, Action<float> setter) =>
            Easing(path, time, start, end, setter, t => 1 - (1 - t) * (1 - t) * (1 - t));

        public static CPath EasingCircEaseIn(this CPath path, float time, float start, float end, Action<float> setter) =>
            Easing(path, time, start, end, setter, t => 1 - (float)Math.Sqrt(1 - t * t));

        public static CPath Easing(this CPath path, EEasingType type, float time, float start, float end, Action<float> setter)
        {
            switch (type)
            {
                case EEasingType.BounceEaseIn:
                    return EasingBounceEaseIn(path, time, start, end, setter);
                case EEasingType.CubicEaseOut:
                    return EasingCubicEaseOut(path, time, start, end, setter);
                case EEasingType.CircEaseIn:
                    return EasingCircEaseIn(path, time, start, end, setter);
                default:
                    return EasingLinear(path, time, start, end, setter);
            }
        }

        /// <summary>
        /// Progress is clamped to 0..1. Example: start 10, end 20, linear, t = 0.25 gives 12.5.
        /// </summary>
        private static CPath Easing(CPath path, float time, float start, float end, Action<float> setter, Func<float, float> curve) =>
            path.Add(time, t => setter(start + (end - start) * curve(Mathf.Clamp01(t))));

        private static float BounceOut(float t)
        {
            if (t < 1 / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2 / 2.75f)
            {
                return 7.5625f * (t -= 1.5f / 2.75f) * t + .75f;
            }
            if (t < 2.5 / 2.75)
            {
                return 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f;
            }
            // The pieces meet 1 at t = 1: 7.5625 × (0.125/2.75)² + 0.984375 = 0.015625 + 0.984375.
            return 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f;
        }
    }
}
