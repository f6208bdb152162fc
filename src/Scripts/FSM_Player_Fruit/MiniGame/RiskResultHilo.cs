/*
 * Shows and applies the result of a high/low gamble whose outcome WaitRiskHilo stored in
 * DoubleWin. On entry it draws a card value that agrees with the outcome and with the player's
 * small/big choice. SetResult then does one of two things. It either puts the doubled win back as
 * a pending win and reopens ReadyHilo, or it clears the win and returns to Ready.
 */
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    [State("RiskResultHilo")]
    public class SPRiskResultFruitHilo : AStatePlayerBaseFruit
    {
        private ulong win;

        [Enter]
        private void PerformEnter()
        {
            win = Model.Get<ulong>("DoubleWin");
            bool isSmall = Model.Get<bool>(Field("IsSmallHilo"));
            Debug.LogWarning("IsSmall " + isSmall);

            int target;
            Debug.LogWarning("Double Win is " + win);
            if (win > 0)
            {
                // Unity's integer Random.Range excludes its upper bound, so small is 1 to 7 and
                // big is 8 to 14. On a win the value falls on the side the player chose.
                target = isSmall ? UnityEngine.Random.Range(1, 8) : UnityEngine.Random.Range(8, 15);
            }
            else
            {
                // On a loss the value is drawn from the side the player did not pick.
                target = !isSmall ? UnityEngine.Random.Range(1, 8) : UnityEngine.Random.Range(8, 15);
            }
            Model.EventManager.Invoke(Event("DoubleTargetValue"), target);
        }


        [One(1f)]
        private void SetResult()
        {
            if (win > 0)
            {
                SetWin();
            }
            else
            {
                SetLose();
            }
        }

        private void SetLose()
        {
            Debug.LogWarning(PlayerIndex.ToString() + " is lose");
            Model.Set(Field("BalanceOffset"), 0L);
            Model.EventManager.Invoke(Event("WinChanged"), 0);
            Parent.Change("Ready");
        }

        private void SetWin()
        {
            // Stored as a negative number, the form ReadyHilo reads as startWin, so the new amount
            // can be gambled again.
            Model.Set(Field("BalanceOffset"), -(long)Model.Get<ulong>("DoubleWin"));
            Parent.Change("ReadyHilo");
        }

        public SPRiskResultFruitHilo(int playerIndex) : base(playerIndex)
        {
        }
    }
}
