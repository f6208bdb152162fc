// Stand-in for Spine's runtime (Spine.Unity.SkeletonGraphic): blank art. Animations have the durations the scene
// gives them; the state keeps what is set on each track. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public string Name;
        public float Duration;
    }

    public class SkeletonData
    {
        public Dictionary<string, float> Durations = new Dictionary<string, float>();

        public Animation FindAnimation(string name) =>
            Durations.TryGetValue(name, out var d) ? new Animation { Name = name, Duration = d } : null;
    }

    public class Skeleton
    {
        public SkeletonData Data = new SkeletonData();

        public void SetToSetupPose()
        {
        }
    }

    public class AnimationState
    {
        public readonly Dictionary<int, string> Tracks = new Dictionary<int, string>();

        public void SetAnimation(int track, string animationName, bool loop) => Tracks[track] = animationName;
        public void ClearTrack(int track) => Tracks.Remove(track);
        public void ClearTracks() => Tracks.Clear();

        /// <summary>
        /// Update does nothing here, so tracks never advance in time, unlike Spine, where it moves
        /// each track forward by the delta.
        /// </summary>
        public void Update(float delta)
        {
        }

        public bool Apply(Skeleton skeleton) => true;
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        public Skeleton Skeleton = new Skeleton();
        public AnimationState AnimationState = new AnimationState();

        public void LateUpdate()
        {
        }
    }
}
