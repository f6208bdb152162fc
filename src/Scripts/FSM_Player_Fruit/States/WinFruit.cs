/*
 * Win state for one player: entering logs a warning and sets the player status to Win, and Change,
 * tagged One with 4.2f, then moves the parent machine to ReadyHilo.
 */
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("WinState")]
    public class SPWinFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            UnityEngine.Debug.LogWarning("WinState Enter");
            FruitPlayerState = EFruitPlayerStatus.Win;
        }
        [One(4.2f)]
        private void Change()
        {
            Parent.Change("ReadyHilo");
        }

        public SPWinFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
