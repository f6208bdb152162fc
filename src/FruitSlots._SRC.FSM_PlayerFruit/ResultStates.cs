/*
 * Player FSM states that end a round. On entry, BigWin, Lose and FinalBonus each set the player's
 * status so the panel shows it. After the time given to [One], each state changes once: BigWin to
 * ReadyHilo, and Lose and FinalBonus to Ready, after 4.2 s; Error to Ready after 2 s.
 */
using FruitSlots._SRC.Data;
using UnityEngine;
using ZalmeNo.FSM;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("BigWin")]
    public class SPBigWinFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            Debug.LogWarning("BigWin Enter");
            FruitPlayerState = EFruitPlayerStatus.BigWin;
        }

        [One(4.2f)]
        private void Change()
        {
            // Only BigWin goes on to ReadyHilo; the other result states here return to Ready.
            Parent.Change("ReadyHilo");
        }

        public SPBigWinFruit(int playerIndex) : base(playerIndex)
        {
        }
    }

    [State("LoseState")]
    public class SPLoseFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            Debug.LogWarning("LoseState Enter");
            FruitPlayerState = EFruitPlayerStatus.Lose;
        }

        [One(4.2f)]
        private void Change()
        {
            Parent.Change("Ready");
        }

        public SPLoseFruit(int playerIndex) : base(playerIndex)
        {
        }
    }

    [State("FinalBonus")]
    public class SPFinalBonusFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            Debug.LogWarning("FinalBonus Enter");
            FruitPlayerState = EFruitPlayerStatus.FinalBonus;
        }

        [One(4.2f)]
        private void Change()
        {
            Parent.Change("Ready");
        }

        public SPFinalBonusFruit(int playerIndex) : base(playerIndex)
        {
        }
    }

    /// <summary>A request failed (or the balance is short): the status the caller set stays on show a while.</summary>
    [State("Error")]
    public class SPErrorFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            // Error does not set FruitPlayerState, so the status set before the change into Error
            // stays on show; it is only logged here.
            Debug.LogWarning($"Error Enter {FruitPlayerState}");
        }

        [One(2f)]
        private void Change()
        {
            Parent.Change("Ready");
        }

        public SPErrorFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
