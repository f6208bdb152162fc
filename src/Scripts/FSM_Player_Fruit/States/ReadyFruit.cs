/*
 * Lets a player build a bet on eight fruit slots before a round. A scroll cursor moves over ten
 * buttons: 0 clears the bets, 1 starts the round, and 2 to 9 stand for slots 0 to 7. The first
 * button adds a stake on a slot and the second removes one, both acting on release. The _bets
 * dictionary maps each slot to its stake count and is kept between entries. It is published in
 * SlotBets and TotalBetCount, which WaitBet reads after Start. Adding a stake the real balance
 * can't cover sends the player to Error.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("Ready")]
    public class SPReadyFruit : AStatePlayerBaseFruit
    {
        /// <summary>
        /// Index of the hovered button, 0 to 9, restored from LastButtonId on entry.
        /// </summary>
        private int _currentId = -1;
        private const int ButtonsLength = 10;
        /// <summary>
        /// Stake count per slot id, 0 to 7. An entry can stay at 0 after its stakes are removed.
        /// </summary>
        private Dictionary<int, int> _bets = new();
        private DateTime _pressTime;
        private bool _isPress;
        private bool _isReady;

        [Enter]
        private void PerformEnter()
        {
            _isReady = false;
            IsPlayInCurrentState = false;
            FruitPlayerState = EFruitPlayerStatus.Ready;

            // Returns the cursor to the button used for the last Start, or to 0 if none was saved.
            _currentId = Model.Get<int>(Field("LastButtonId"), 0);

            // With no stakes placed, Clear and Start (buttons 0 and 1) can't be hovered, so the
            // cursor is pushed to at least the first slot button.
            if (_bets.Sum(x => x.Value) <= 0)
                _currentId = Mathf.Max(_currentId, 2);

            Model.EventManager.Invoke(Event("Hover"), _currentId);

            // Clears any pending win so the balance shown reflects only the real balance.
            Model.Set(Field("BalanceOffset"), 0L);
            Model.EventManager.Invoke(Event("UpdateBalance"));
        }


        [Bind]
        public void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            switch (key)
            {
                case ECustomInputCode.FirstButton:
                    if (value == false) //если button.false (если button отпущен 
                    {
                        Model.EventManager.Invoke(Event("Click"), _currentId);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Click(_currentId, true);
                    }
                    else
                    { //если button.true(нажата)
                        Model.EventManager.Invoke(Event("Pressed"), _currentId);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    }


                    break;
                // Only the slot buttons react to the second button, because Click ignores value
                // false on buttons 0 and 1.
                case ECustomInputCode.SecondButton: //если нажата вторая button (одинарная кнопка)

                    if (value == false) //если button.false (если button отпущен 
                    {
                        Model.EventManager.Invoke(Event("Click"), _currentId);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                        Click(_currentId, false);
                    }
                    else
                    { //если button.true(нажата)
                        Model.EventManager.Invoke(Event("Pressed"), _currentId);
                        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    }

                    break;
                case ECustomInputCode.ScrollMoveDown: //вниз
                    
                    if (value)
                        break;

                    _currentId += 1;
                    // Wraps 9 to 0. With no stakes, 0 is then raised to 2, so the cursor jumps
                    // straight to the first slot.
                    if (_currentId > ButtonsLength - 1)
                        _currentId = 0;

                    if (_bets.Sum(x => x.Value) <= 0)
                        _currentId = Mathf.Max(_currentId, 2);

                    Model.EventManager.Invoke(Event("Hover"), _currentId);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");

                    break;
                case ECustomInputCode.ScrollMoveUp: //вверх
                    
                    if (value)
                        break;

                    _currentId -= 1;
                    // Wraps 0 to 9. With no stakes, moving up from 2 gives 1, which is raised back
                    // to 2, so the cursor stays put.
                    if (_currentId < 0)
                        _currentId = ButtonsLength - 1;

                    if (_bets.Sum(x => x.Value) <= 0)
                        _currentId = Mathf.Max(_currentId, 2);

                    Model.EventManager.Invoke(Event("Hover"), _currentId);
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");

                    break;
                    
                default:
                    break;
            }
        }

        private void Click(int buttonId, bool value)
        {
            switch (buttonId)
            {
                //-------first button-----------
                case 0:
                    if (value) //если кнопка нажата 
                        Clear(); //очистить ставку
                    break;
                //-------second button-------
                case 1:
                    if (value) //если кнопка нажата 
                        Start(); //начать игру 
                    break;
                //-------on fruit-------------
                default: //клик на слоте
                    // Button 2 maps to slot 0 and button 9 to slot 7. Value true adds a stake and
                    // false removes one.
                    AddSlot(buttonId - 2, value); //добавить слот
                    break;
            }
        }

        private void Clear() //метод очистки ставок
        {
            UnityEngine.Debug.LogWarning("Clear");
            _bets.Clear(); //очистка ставок
            Model.EventManager.Invoke(Event("ClearBets"));

            Model.EventManager.Invoke("OnBetsClear", PlayerIndex);

            // Always 0 right after the clear, and it is published so listeners see the empty bet.
            var total = _bets.Sum(x => x.Value);
            Model.Set(Field("TotalBetCount"), total);

            // Puts the cursor back on the first slot, since Clear and Start can't be reached with
            // no stakes.
            _currentId = 2;
            Model.EventManager.Invoke(Event("Hover"), _currentId);
        }

        private void Start() //метод старта игры
        {
            // Checks only whether any entries exist, so a dictionary whose counts were all taken
            // down to 0 still passes.
            if (_bets.Count == 0) return; //если ставок нет, то метод дальше не идет 
            _isReady = !_isReady;
            
            // Saved so the next entry to Ready hovers the Start button again.
            Model.Set(Field("LastButtonId"), _currentId); //поле для записи последней выбранной кнопки
            Parent.Change("WaitBet");
        }

        private void AddSlot(int id, bool value) //метод изменения ставки на слот
        {
            // Only adding a stake is checked against the balance. Removing one never leads to the
            // error state.
            if (value && Model.Get(Field("BalanceReal"), 0L) < GetNextBetCost())
            {
                FruitPlayerState = EFruitPlayerStatus.BalanceError;
                Parent.Change("Error");
                return;
            }

            // A count never drops below 0. Removing a stake from an empty slot creates an entry of
            // 0.
            if (_bets.TryGetValue(id, out int bet))
                _bets[id] = Mathf.Max(0, bet + (value ? 1 : -1));
            else
                _bets.Add(id, value ? 1 : 0); //если нажать на слот - 1, если value == false - то 0 

            // Maps the slot id to a fruit type for the OnBetsChanged event. Ids outside 0 to 7
            // keep Banana.
            EFruitsType type = EFruitsType.Banana;

            switch (id)
            {
                case 7:
                    type = EFruitsType.Bar;
                    break;
                case 6:
                    type = EFruitsType.Triple;
                    break;
                case 5:
                    type = EFruitsType.Grapes;
                    break;
                case 4:
                    type = EFruitsType.Watermelon;
                    break;
                case 3:
                    type = EFruitsType.Bell;
                    break;
                case 2:
                    type = EFruitsType.Banana;
                    break;
                case 1:
                    type = EFruitsType.Orange;
                    break;
                case 0:
                    type = EFruitsType.Cherry;
                    break;
            }


            Model.EventManager.Invoke(Event("SlotChanged"), id, _bets[id]);
            Model.EventManager.Invoke("OnBetsChanged", PlayerIndex, type, _bets[id]);

            Model.Set(Field("SlotBets"), _bets); //занесение ставок на слоты 
            

            var total = _bets.Sum(x => x.Value);
            Model.Set(Field("TotalBetCount"), total); //записать общее количество ставок
        }

        /// <summary>
        /// Returns the cost of all placed stakes plus one more. With stakes {0: 2, 3: 1} and
        /// BetCost 10 it returns 30 + 10 = 40, so a BalanceReal of 35 blocks the next stake.
        /// </summary>
        private long GetNextBetCost()
        {
            var betCost = Model.Get<uint>("BetCost");

            long totalBet = 0;

            foreach (var item in _bets)
            {
                totalBet += item.Value * betCost;
            }

            return totalBet + betCost;
        }

        public SPReadyFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
