using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Path;

namespace ZalmeNo.Tools.Anims.VFX
{
    /// <summary>A timed effect on its object (blank art): playing shows the object for Time seconds.</summary>
    public class AxAnim : MonoBehaviourLight
    {
        [SerializeField] private float time = 0.5f;
        [SerializeField] private GameObject target;

        public float Time => time;
        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
            target?.SetActive(true);
            Path = CPath.Create().Wait(time).Action(() =>
            {
                IsPlaying = false;
                target?.SetActive(false);
            });
        }

        public void Stop()
        {
            Path = null;
            IsPlaying = false;
        }

        public void ResetThis()
        {
            Stop();
            target?.SetActive(false);
        }
    }

    /// <summary>An effect that blends its object in or out.</summary>
    public class AxAnimBlend : AxAnim
    {
    }
}
