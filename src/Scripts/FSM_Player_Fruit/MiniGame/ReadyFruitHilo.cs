/*
 * Drives the cursor-and-button screen of the high/low gamble that follows a win. On entry it takes
 * the pending win from the BalanceOffset field, where a win is kept as a negative number, and
 * publishes it. Scroll events then move a hover cursor over five buttons, and releasing the first
 * button triggers the hovered one. Two buttons scale the stake, two pick small or big and hand
 * over to WaitRiskHilo, and the last one banks the win and returns to Ready. _multiplier is shared
 * between the bet buttons and PerformExit, which resets it.
 */
using log4net.Core;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using UnityEngine;
using FruitSlots._SRC.Data;
using SolreTec.Common.Internal.Client;
using UniRx;

namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    [State("ReadyHilo")]
    public class SPReadyFruitHilo : AStatePlayerBaseFruit
    {
        private int _currentId = 0;

        private float _multiplier = 1.0f;

        private const int ButtonsLength = 5;
        

        private long startWin;
        private long currentWin;

        private int currentBalance;
       

        [Enter] 
        private void PerformEnter()
        {
            FruitPlayerState = EFruitPlayerStatus.Hilo;

            // BalanceOffset is negative for a pending win, so startWin is for example -500, and
            // the WinChanged event below receives the positive 500.
            startWin = Model.Get<long>(Field("BalanceOffset"), 0L);
            currentWin = startWin;
            currentBalance = (int)Model.GetLong(Field("Balance"));
            Model.EventManager.Invoke(Event("WinChanged"), -currentWin);
            Model.EventManager.Invoke(Event("ChangedBalance"), currentBalance);
            // The cursor starts on button 0, the stake-doubling one, each time the state is
            // entered.
            _currentId = 0;
            Model.EventManager.Invoke(Event("Hover"), _currentId);
            
        }

        [Bind]
        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            UnityEngine.Debug.LogWarning("Работает " +  key.ToString() + " " + value.ToString());
            switch (key)
            {
                case ECustomInputCode.FirstButton:
                    // Pressing only shows the pressed look. The action runs on release, so holding
                    // the button does not repeat it.
                    if (value == false) //если button.false (если button отпущен 
                    {
                        Model.EventManager.Invoke(Event("Click"), _currentId);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Click(_currentId);
                    }
                    else
                    { //если button.true(нажата)
                        Model.EventManager.Invoke(Event("Pressed"), _currentId);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    }
                    break;

                case ECustomInputCode.ScrollMoveDown:
                    if (value)
                        break;

                    // Wraps from the last button back to the first, e.g. 4 becomes 0.
                    _currentId = _currentId + 1;
                    if (_currentId > ButtonsLength - 1)
                    {
                        _currentId = 0;
                    }
                    Model.EventManager.Invoke(Event("Hover"), _currentId);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    break;

                case ECustomInputCode.ScrollMoveUp:
                    if (value)
                        break;

                    // Wraps from the first button to the last, 0 becomes 4.
                    _currentId -= 1;
                    if (_currentId < 0)
                    {
                        _currentId = ButtonsLength - 1;
                    }
                    Model.EventManager.Invoke(Event("Hover"), _currentId);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    break;
                default:
                    break;
            }
        }

        private void Click(int buttonId)
        {
           // Ids outside 0 to 4 do nothing, and the scroll logic keeps _currentId inside that
           // range.
           switch (buttonId)
            {
                case 0:
                    ChangeBet(true);
                    break;

                case 1:
                    ChangeBet(false);
                    break;

                case 2:
                    Ready(true);
                    break;

                case 3:
                    Ready(false);
                    break;

                case 4:
                    Take();
                    break;
            }
        }

        private void ChangeBet(bool isIncrease) 
        {
            if (isIncrease)
            {
                // Caps the multiplier at 2. From 1 it goes to 2, and from 2 the check 4 <= 2
                // fails.
                if (_multiplier * 2 <= 2)
                {
                    _multiplier *= 2;
                }
            }
            else
            {
                // Halving is allowed only while the halved stake stays above 100. With startWin
                // -500 the multiplier goes 1, 0.5, 0.25 (stakes 500, 250, 125), then stops because
                // 62.5 is not above 100.
                if (Mathf.Abs(startWin * _multiplier / 2) > 100)
                {
                    _multiplier /= 2;
                }
            }

           
            // Writes the scaled stake back, still negative, so WaitRiskHilo reads its absolute
            // value as the bet. startWin stays the base for every later change.
            Model.Set(Field("BalanceOffset"), (long)(startWin * _multiplier));
            Model.EventManager.Invoke(Event("WinBetChanged"), (long)Mathf.Abs(startWin * _multiplier));

            Model.EventManager.Invoke(Event("UpdateBalance"));
        }

        private void Ready(bool isSmall) 
        {
            // RiskResultHilo reads this field to draw a card value that fits the player's choice.
            Model.Set(Field("IsSmallHilo"), isSmall);
            Parent.Change("WaitRiskHilo");
        }


        private void Take()
        {
            // Clears the pending win, both in the win counter and in BalanceOffset, before
            // returning to Ready.
            Model.EventManager.Invoke(Event("WinChanged"), 0); //в окне wincount высветится 0 
            Model.Set(Field("BalanceOffset"), 0L);
            Parent.Change("Ready");
        }

        [Exit]
        private void PerformExit()
        {
            // Resets the stake scaling so the next entry starts from the full win.
            _multiplier = 1.0f;
            Model.Set(Field("WinMultiplier"), _multiplier);
        }

        public SPReadyFruitHilo(int playerIndex) : base(playerIndex)
        {
        }
    }
}
