/*
 * Shows one player's autoplay state: an auto label, a "starting" label with scaling text, a
 * progress fill that counts down to autoplay, and a help container. It reacts to per-player events
 * whose names include Index. It remembers the player state so that a cancel only restores help
 * while the player waits to play. Start puts everything into the hidden state by calling the same
 * handlers the events use.
 */
using CyroTro.Game;
using CyroTro.Tools;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyroTro.UI
{
    public class AutoPlayEnabler : MonoBehaviourLight, IIndexed, IPlayerStateSubscriber
    {
        public TMP_Text tAuto;
        public TMP_Text tAutoStarting;
        public float startOffsetFill = .1f;
        public Image progress;
        public ScaleModule scaleText;
        public ScaleModule scaleBackText;
        public GameObject helpContainer;

        /// <summary>
        /// Set through SetState and read when a cancel animation finishes.
        /// </summary>
        private EPilotPlayerStateType _stateCurrent;

        private void Start()
        {
            scaleBackText.SetScaleHard( new Vector3( 0, 1, 1 ) );
            scaleText.SetScaleHard( Vector3.zero );

            OnAutoPlayChanged( false );
            // A zero-delay cancel runs the collapse of text scales and fill right away and hides
            // the starting label.
            OnCancelAutoPlay( 0 );
            progress.fillAmount = 0;
        }

        public void OnStartAutoPlayChanged(float time)
        {
            // Zero or negative countdowns are ignored and leave the current display as it is.
            if( time <= 0 )
                return;
            
            OnHelpHardSetActive( false );
            tAutoStarting.gameObject.SetActive( true );
            
            scaleText.SetScaleHard( Vector3.zero );
            scaleBackText.SetScaleHard( new Vector3( 0, 1, 1 ) );

            // The back panel grows from zero width while the text pops to 1.2, dips to 0.9 and
            // settles at 1.
            scaleBackText.ScaleTo( .3f, new Vector3( 1, 1, 1 ), EEasingType.Linear, true );
            scaleText.ScaleTo( .3f, Vector3.one * 1.2f, EEasingType.Linear, true );
            scaleText.ScaleTo( .1f, Vector3.one * .9f, EEasingType.Linear );
            scaleText.ScaleTo( .1f, Vector3.one * 1f, EEasingType.Linear );
            // The fill runs from startOffsetFill to 1 over time seconds, so with 0.1 and 3 seconds
            // the bar starts a tenth full; assigning Path replaces any running cancel path.
            Path = EasingPath.EasingLinear( CPath.Create(), time, startOffsetFill, 1, f => progress.fillAmount = f );
        }

        public void OnCancelAutoPlay(float delay)
        {
            Path = CPath.Create();
            // Captured now so the fill shrinks from wherever the countdown had reached.
            float cur = progress.fillAmount;

            // After delay the texts collapse over 0.15 seconds, while the fill lerps from cur to 0
            // over the same 0.15 seconds.
            EasingPath.EasingLinear( Path.Wait(delay).Action( () =>
            {
                scaleText.ScaleTo( .15f, Vector3.zero, EEasingType.Linear, true );
                scaleBackText.ScaleTo( .15f, new Vector3( 0, 1, 1 ), EEasingType.Linear, true );
            }), 0.15f, 0, 1, f => progress.fillAmount = Mathf.Lerp(cur, 0, f)).Action(
                () =>
                {
                    // Help reappears only when the player is waiting to play.
                    if( _stateCurrent == EPilotPlayerStateType.WaitPlay )
                        OnHelpHardSetActive( true );

                    tAutoStarting.gameObject.SetActive( false );
                } );
        }

        public void OnAutoPlayChanged( bool auto )
        {
            tAuto.gameObject.SetActive( auto );
            
            if( auto)
                tAutoStarting.gameObject.SetActive( false );
        }

        public void OnHelpHardSetActive( bool active )
        {
            helpContainer.SetActive( active );
        }

        private int _index;

        public int Index
        {
            get => _index;
            set
            {
                // Handlers are removed under the old index before being added under the new one,
                // so re-indexing moves every subscription; index 2 listens to names such as
                // OnP2CancelAutoPlay.
                Model.EventManager.RemoveAction<float>( $"OnP{_index}StartAutoPlayChanged", OnStartAutoPlayChanged );
                Model.EventManager.RemoveAction<float>( $"OnP{_index}CancelAutoPlay", OnCancelAutoPlay  );
                Model.EventManager.RemoveAction<bool>( $"OnP{_index}AutoPlayChanged", OnAutoPlayChanged  );
                Model.EventManager.RemoveAction<bool>( $"OnP{_index}HelpHardSetActive", OnHelpHardSetActive  );
                
                _index = value;
                
                Model.EventManager.AddAction<float>( $"OnP{value}StartAutoPlayChanged", OnStartAutoPlayChanged );
                Model.EventManager.AddAction<bool>( $"OnP{_index}AutoPlayChanged", OnAutoPlayChanged );
                Model.EventManager.AddAction<float>( $"OnP{_index}CancelAutoPlay", OnCancelAutoPlay );
                Model.EventManager.AddAction<bool>( $"OnP{_index}HelpHardSetActive", OnHelpHardSetActive );
            }
        }

        public void SetState( EPilotPlayerStateType state )
        {
            _stateCurrent = state;
        }
    }
}
