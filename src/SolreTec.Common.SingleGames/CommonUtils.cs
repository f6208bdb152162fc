using ZalmeNo.FSM;

namespace SolreTec.Common.SingleGames
{
    public static class CommonUtils
    {
        /// <summary>Adds the states every game's main FSM shares: "Error".</summary>
        public static void AddServiceStates(FSM fsm)
        {
            fsm.Add(new SError());
        }
    }

    /// <summary>The game can't go on: logs it, and starts again from Init after a while.</summary>
    [State("Error")]
    public class SError : AMainState
    {
        [Enter]
        private void EnterThis()
        {
            Log.Error("Main FSM in Error");
        }

        [One(5f)]
        private void Restart()
        {
            Parent.Change("Init");
        }
    }
}
