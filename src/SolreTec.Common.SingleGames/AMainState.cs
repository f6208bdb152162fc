using ZalmeNo;
using ZalmeNo.FSM;

namespace SolreTec.Common.SingleGames
{
    /// <summary>A state of the main FSM.</summary>
    public abstract class AMainState : FSMState
    {
        /// <summary>Gives each player's FSM the event once.</summary>
        public void InvokeAllPlayers(string name, params object[] args)
        {
            foreach (var fsm in Settings.PlayerFsms.ToArray())
            {
                fsm.Invoke(name, args);
            }
        }
    }
}
