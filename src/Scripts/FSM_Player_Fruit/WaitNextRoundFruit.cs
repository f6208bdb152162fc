/*
 * Idle state for a player who is not in the current round. Entering clears IsPlayInCurrentState
 * and sets the status to WaitNextRound. A game status of Bet moves the parent machine to
 * WaitGameOrCancel. Releasing the first button goes to WaitCancelBet.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("WaitNextRound")]
    public class SPWaitNextRound : AStatePlayerBaseFruit
    {
        public SPWaitNextRound(int playerIndex) : base(playerIndex)
        {
        }

        [Enter]
        private void EnterThis()
        {
            IsPlayInCurrentState = false;
            FruitPlayerState = EFruitPlayerStatus.WaitNextRound;
        }


        [Bind]
        public void OnGameStatusChanged(EFruitGameStatus state)
        {
            // The wait ends when a new betting phase opens; a status of Play is ignored here.
            if (state == EFruitGameStatus.Bet)
            {
                Parent.Change("WaitGameOrCancel");
            }
        }

        [Bind]
        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            switch (key)
            {
                case ECustomInputCode.FirstButton:
                    // On release, this uses the same click, sound, not-ready and WaitCancelBet
                    // steps as the WaitGameOrCancel state, so a waiting player can also cancel.
                    if (value == false) //если button.false (если button отпущен 
                    {
                        Model.EventManager.Invoke(Event("Click"), 0);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");

                        Model.EventManager.Invoke("OnPlayerReady", false);

                        Parent.Change("WaitCancelBet");
                    }
                    else
                    { //если button.true(нажата)
                        Model.EventManager.Invoke(Event("Pressed"), 0);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    }
                    break;

            }
        }
    }
}
