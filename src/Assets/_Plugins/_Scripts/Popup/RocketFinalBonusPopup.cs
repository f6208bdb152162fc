/*
 * Final bonus popup driven by a Spine SkeletonGraphic: it plays open, loops idle, then plays close
 * with its sound and disables itself. Phase lengths come from the Spine animation durations.
 * Disabling resets the skeleton so the next show starts from the setup pose.
 */
using Spine.Unity;
using ZalmeNo;
using ZalmeNo.Path;
using UnityEngine;


namespace CyroTro.Popup
{
    public class RocketFinalBonusPopup : APlayerPopup
    {
        [SerializeField] private SkeletonGraphic anim;

        [SerializeField] private string animOpen = "open";
        [SerializeField] private string animIdle = "idle";
        [SerializeField] private string animClose = "close";

        [SerializeField] private float timeAnim;


        void OnDisable()
        {
            ResetSpine();
        }

        public override void Show(string title, string value, int playerIndex)
        {
            base.Show( title, value, playerIndex );

            PlayAnim(animOpen, false, true);

            Model.EventManager.Invoke("OnSoundManagerPlay", "final_bonus_in");

            // Idle lasts timeAnim minus the open length, clamped at 0: with timeAnim 3 and a 1.2
            // second open, idle runs 1.8 seconds, while an open longer than timeAnim skips idle
            // entirely.
            Path = CPath.Create()
                .Wait(GetTime(animOpen))
                .Action(() => PlayAnim(animIdle, true))
                .Wait( Mathf.Max( 0f, timeAnim - GetTime( animOpen ) ) )
                .Action(() =>
                {
                    PlayAnim(animClose);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "final_bonus_out");
                })
                .Wait(GetTime(animClose))
                .Action(() => gameObject.SetActive(false));
        }

        private void PlayAnim( string animName, bool loop = false, bool clearTrack = false )
        {
            // Every animation uses track 0, and clearing it first drops whatever was still playing
            // there.
            if( clearTrack )
                anim.AnimationState.ClearTrack( 0 );

            anim.AnimationState.SetAnimation( 0, animName, loop );
        }

        private void ResetSpine()
        {
            anim.AnimationState.ClearTracks();
            anim.Skeleton.SetToSetupPose();
            // Update(0) and Apply push the setup pose into the skeleton, and LateUpdate rebuilds
            // the graphic from it.
            anim.AnimationState.Update( 0f );
            anim.AnimationState.Apply( anim.Skeleton );
            anim.LateUpdate();
        }

        private float GetTime( string animName )
        {
            return anim.Skeleton.Data.FindAnimation( animName ).Duration;
        }
    }
}
