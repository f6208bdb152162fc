/*
 * Rotates through model-supplied messages, advancing one entry at start and each time the bet
 * status is entered. The list is read from the model key "Messages" at start and again whenever
 * the bound "OnMessagesChanged" fires. A text swap plays the close animation, waits its length,
 * then writes the text and plays the open animation. BetState separately drives the bet-state
 * animation pair and reacts only to real transitions.
 */
using System.Collections.Generic;
using CyroTro.UI.State;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims.VFX;
using UnityEngine;

namespace CyroTro.PilotCommon.UI
{
    public class GameMessages : ARocketStateBehaviour
    {
        [SerializeField] private TextSizeTools _tMessage;
        [SerializeField] private AxAnimBlend _openAnim;
        [SerializeField] private AxAnimBlend _closeAnim;
        [SerializeField] private AxAnim _betStateAnim;
        [SerializeField] private AxAnim _betStateAnimClose;
        [SerializeField] private List<GameObject> _enableGo;

        /// <summary>
        /// Starts at -1 so the first advance, made in StartThis, lands on index 0.
        /// </summary>
        private int _currentMessageIndex = -1;

        private List<string> _messages = new List<string>();
        private string _targetText;
        private bool _betState;

        private bool BetState
        {
            get => _betState;
            set
            {
                // Only a change of value plays anything, so repeated sets with the same value are
                // ignored. True plays the bet animation and stops the optional closing one, and
                // false does the reverse.
                if (value != _betState)
                {
                    if (value)
                    {
                        _betStateAnim.Play();

                        if (_betStateAnimClose != null)
                            _betStateAnimClose.Stop();
                    }
                    else
                    {
                        if (_betStateAnimClose != null)
                            _betStateAnimClose.Play();

                        _betStateAnim.Stop();
                    }

                    _betState = value;
                }
            }
        }

        [OnStart]
        private void StartThis()
        {
            OnMessagesChanged();

            SetNextMessage();
        }

        [Bind( "OnMessagesChanged" )]
        private void OnMessagesChanged()
        {
            _messages = Model.GetList( "Messages", new List<string>() );
        }

        private void SetNextMessage()
        {
            // With no messages the attached objects are hidden and the text is cleared, while the
            // index is left as it is.
            if( _messages.Count == 0 )
            {
                SetActiveGo( false );
                _tMessage.SetText( "" );
                return;
            }

            SetActiveGo( true );

            _currentMessageIndex++;

            // Wraps round: with three messages, index 2 advances to 3 and resets to 0.
            if( _currentMessageIndex >= _messages.Count )
                _currentMessageIndex = 0;

            // Skips the close/open animation when the chosen message is already the target, for
            // example a one-message list on every bet round.
            if( _targetText != _messages[_currentMessageIndex] )
                ChangeMessage( _messages[_currentMessageIndex] );
        }

        private void ChangeMessage( string newMsg )
        {
            _closeAnim.Play();
            _targetText = newMsg;
            // The text is written only after the close animation's duration, so the old message is
            // what closes. _targetText is read when the action runs, so it holds the latest
            // requested message.
            Path = CPath.Create().Wait( _closeAnim.Time ).Action(() =>
                {
                    _tMessage.SetText( _targetText );
                    _openAnim.Play();
                }
            );
        }

        protected override void SetBetStatus()
        {
            SetNextMessage();
            BetState = true;
        }

        protected override void SetPlayStatus()
        {
            BetState = false;
        }

        protected override void SetLoseStatus()
        {
            BetState = false;
        }

        private void SetActiveGo( bool status )
        {
            foreach( GameObject go in _enableGo )
                go.SetActive( status );
        }
    }
}
