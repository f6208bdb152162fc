/*
 * The main FSM's start-up state. On entry it resets its flags, shows the loading window and hooks
 * CheckReady to changes of the model's State. It then asks for the game info at most once per
 * entry. Each State change asks the subclass whether the game is ready; the first yes unhooks the
 * check and hides the window.
 */
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace SolreTec.Common.SingleGames
{
    /// <summary>Start-up: shows the loading window, asks for the game's info once (again after an error) and hides the
    /// window when the game is ready.</summary>
    public abstract class SInit : AMainState
    {
        public bool InfoRequested { get; set; }
        public bool InfoApplied { get; set; }

        public abstract void RequestGameInfo();

        public abstract bool CheckGameReady();

        [Enter]
        private void EnterThis()
        {
            InfoRequested = false;
            InfoApplied = false;
            Model.Set("LoadingWindow", true);
            // Removing before adding keeps repeated entries into Init from hooking CheckReady more
            // than once.
            Model.EventManager.RemoveAction(Constants.OnChanged("State"), CheckReady);
            Model.EventManager.AddAction(Constants.OnChanged("State"), CheckReady);
            RequestInfo();
        }

        [Bind("OnStateRefresh")]
        private void RequestInfo()
        {
            // OnStateRefresh can come on every poll, so this flag stops a new request on each
            // tick.
            if (InfoRequested)
            {
                return;
            }
            InfoRequested = true;
            RequestGameInfo();
        }

        private void CheckReady()
        {
            if (!CheckGameReady())
            {
                return;
            }
            Model.EventManager.RemoveAction(Constants.OnChanged("State"), CheckReady);
            Model.Set("LoadingWindow", false);
        }
    }
}
