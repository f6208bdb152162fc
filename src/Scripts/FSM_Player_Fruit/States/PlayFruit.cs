/*
 * Waits for the round to end while the player has a bet in play, then routes to the next state.
 * When the game status becomes Win, it records the player's total win as a negative BalanceOffset
 * and shows a tooltip describing the result. It then picks BigWin, WinState, FinalBonus or
 * LoseState from the win, the bet and the balance.
 */
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using System.Linq;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("Play")]
    public class SPPlayFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            IsPlayInCurrentState = true;

            FruitPlayerState = EFruitPlayerStatus.Play;
        }

        [Bind]
        public void OnGameStatusChanged(EFruitGameStatus state)
        { 
            if (state == EFruitGameStatus.Win) //если состояние игры -выиграл 
            {
                long totalBet, totalWin;
                // If the bet totals can't be read, both count as zero and the round is handled as
                // a loss.
                try //пробуем получить значение из ставки и выйгрыша
                {
                    totalBet = MyBet.TotalBet;
                    totalWin = MyBet.TotalWin;
                }
                catch (System.Exception)
                {
                    totalBet = 0;
                    totalWin = 0;
                }

                Model.Set(Field("BalanceOffset"), -totalWin);

                var cost = Model.Get<uint>("BetCost");

                if (totalWin > 0) // если выиграл
                {
                    var tempPlaces = MyBet.Places.Where(x => x.Win != 0)
                        .ToArray();

                    // Several winning places get one combined tooltip, marked by -1. A single
                    // winning place shows its own bet count and multiplier.
                    if (tempPlaces.Length > 1)
                        Model.EventManager.Invoke(Event("ShowTooltip"), -1, cost, 0, totalWin);
                    else
                        Model.EventManager.Invoke(Event("ShowTooltip"), (int)tempPlaces[0].BetCount, cost, tempPlaces[0].Multi, totalWin);

                    // A big win means more than ten times the bet. With a bet of 10, a win of 110
                    // goes to BigWin and a win of 100 goes to WinState.
                    if (totalWin > totalBet * 10) //если выиграл выиграл в 10 раз больше
                    {
                        Parent.Change("BigWin");
                        // Returns before UpdateBalance, unlike the other three branches.
                        return;
                    }
                    else
                        Parent.Change("WinState"); //переход в состояник выигрыша
                }
                else // если не выиграл
                {
                    Model.EventManager.Invoke(Event("ShowTooltip"), 0, cost, 0, 0L);

                    // When the bet uses up the whole balance, e.g. a balance of 50 and a bet of
                    // 50, the player goes to FinalBonus instead of LoseState.
                    if ((Model.Get<long>(Field("Balance"), 0) - totalBet) <= 0)
                        Parent.Change("FinalBonus");
                    else
                        Parent.Change("LoseState");//переход в состояник проигрыша
                }

                Model.EventManager.Invoke(Event("UpdateBalance"));
            }
        }

        public SPPlayFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
