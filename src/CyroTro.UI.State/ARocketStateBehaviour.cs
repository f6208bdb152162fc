using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;

namespace CyroTro.UI.State
{
    /// <summary>A control that follows the Rocket round on show ("State" as a PPilotState): each change of its game state
    /// to Bet, Play or Lose runs SetBetStatus, SetPlayStatus or SetLoseStatus, and each update of the round ApplyState.</summary>
    public abstract class ARocketStateBehaviour : MonoBehaviourExtBind
    {
        private PEventGameState? _gameState;

        protected PPilotState StateCurrent => Model.Get<PPilotState>("State");

        protected abstract void SetBetStatus();

        protected abstract void SetPlayStatus();

        protected abstract void SetLoseStatus();

        protected virtual void ApplyState(PPilotState state)
        {
        }

        [OnStart]
        private void ApplyCurrentState()
        {
            OnStateChanged();
        }

        [Bind("OnStateChanged")]
        private void OnStateChanged()
        {
            var state = StateCurrent;
            if (state == null)
            {
                return;
            }
            if (_gameState != state.GameState)
            {
                _gameState = state.GameState;
                switch (state.GameState)
                {
                    case PEventGameState.Bet:
                        SetBetStatus();
                        break;
                    case PEventGameState.Play:
                        SetPlayStatus();
                        break;
                    case PEventGameState.Lose:
                        SetLoseStatus();
                        break;
                }
            }
            ApplyState(state);
        }
    }
}
