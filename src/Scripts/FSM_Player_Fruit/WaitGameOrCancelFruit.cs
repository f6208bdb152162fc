/*
 * Waiting state for one player after betting. Entering sets the status to Wait. A game status of
 * Play moves the parent machine to Play, and releasing the first button cancels toward
 * WaitCancelBet.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("WaitGameOrCancel")]
    public class SPWaitGameOrCancelFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            FruitPlayerState = EFruitPlayerStatus.Wait;
            UnityEngine.Debug.LogWarning("Enter Wait Game Or Cancel");
        }
        /// <summary>
        /// Only Play triggers a transition; every other game status is ignored while this state is
        /// active.
        /// </summary>
        [Bind]
        public void OnGameStatusChanged(EFruitGameStatus state)
        {
            if (state == EFruitGameStatus.Play)
                Parent.Change("Play");
        }

        [Bind]
        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            // Only FirstButton is handled; other input codes leave the switch without effect.
            switch (key)
            {
                case ECustomInputCode.FirstButton:
                    if (value == false) //если button.false (если button отпущен 
                    {
                        Model.EventManager.Invoke(Event("Click"), 0);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");

                        // This runs before Parent.Change, so the not-ready event goes out while
                        // this state is still the current one.
                        Model.EventManager.Invoke("OnPlayerReady", false);

                        Parent.Change("WaitCancelBet");
                    }
                    else
                    { //если button.true(нажата)
                        // A press only gives pressed and sound feedback; the transition happens on
                        // release.
                        Model.EventManager.Invoke(Event("Pressed"), 0);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    }
                    break;

            }
        }

        public SPWaitGameOrCancelFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
