/*
 * Drives one player's info panel: the id label, the animated balance, the bet slot buttons and the
 * action buttons addressed by hover, click and press events. PerformStart subscribes handlers to
 * per-player events whose names embed Index, and PerformDestroy removes the same set. ChangeState
 * records the status and rebuilds _currentButtons, the list that the integer ids of hover, click
 * and press events index into. ValidateReadyButtons, ClearBets and HoverButton then use
 * currentState and the model's total bet count to keep the first two of those buttons inactive
 * while no bet is placed in Ready. ChangeBalance counts the displayed balance toward the model
 * value over a time that scales with the change.
 */
using System.Collections.Generic;
using ZalmeNo.Base;
using CyroTro.Tools;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using ZalmeNo.Utils;
using SolreTec;
using FruitSlots._SRC.Data;
using System;
using System.Linq;
using TMPro;
using UnityEngine;

namespace FruitSlots._SRC
{
    public class PlayerInfoController : MonoBehaviourExt, IIndexed
    {
        [SerializeField]
        private TMP_Text idText;
        [SerializeField]
        private TMP_Text bText;
        [SerializeField]
        private TMP_Text notReadyText;
        [SerializeField]
        private TMP_Text cText;
        [SerializeField]
        private PlayerButtonBase[] _buttons;
        [SerializeField]
        private PlayerSlotButton[] slotButtons;
        [SerializeField]
        private TMP_Text balance;
        [SerializeField]
        private float timeMultiplier;
        [SerializeField]
        private PlayerButtonBase notReadyButton;
        /// <summary>
        /// previousBalance is the value the next balance animation starts from; currentBalance is
        /// the value last shown on screen.
        /// </summary>
        private long previousBalance;

        private long currentBalance;

        /// <summary>
        /// Assigned only by the Ready, Hilo and Wait cases; Play keeps whatever list was set
        /// before.
        /// </summary>
        public List<PlayerButtonBase> _currentButtons;
        private EFruitPlayerStatus currentState;

        [OnStart]
        private void PerformStart()
        {
            idText.text = Index.ToString();
            Model.EventManager.AddAction<int>($"OnP{Index}Hover", HoverButton);
            Model.EventManager.AddAction<int>($"OnP{Index}Click", ClickButton);
            Model.EventManager.AddAction<int>($"OnP{Index}Pressed", SetPressed);
            Model.EventManager.AddAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);

            Model.EventManager.AddAction<int, int>($"OnP{Index}SlotChanged", ChangeBets);
            Model.EventManager.AddAction($"OnP{Index}ClearBets", ClearBets);
            Model.EventManager.AddAction($"OnP{Index}BalanceChanged", ChangeBalance);
            Model.EventManager.AddAction($"OnP{Index}TotalBetCountChanged", ValidateReadyButtons);

            // The balance label must hold a plain integer at start, because Convert.ToInt64 throws
            // on other text; the parsed value becomes the first animation's starting point.
            previousBalance = Convert.ToInt64(balance.text);
        }

        /// <summary>
        /// Outside Ready this does nothing. In Ready, _currentButtons[0] and [1] are _buttons[4]
        /// and [5]; they become inactive while the total bet count is zero or missing, and normal
        /// otherwise.
        /// </summary>
        private void ValidateReadyButtons()
        {
            if (currentState != EFruitPlayerStatus.Ready)
            {
                return;
            }

            if (Model.Get($"P{Index}TotalBetCount", 0) <= 0)
            {
                _currentButtons[0].SetInactive();
                _currentButtons[1].SetInactive();
            }
            else
            {
                _currentButtons[0].SetNormal();
                _currentButtons[1].SetNormal();
            }
        }

        private void ChangeState(EFruitPlayerStatus state)
        {
            currentState = state;
            switch (state)
            {
                case EFruitPlayerStatus.Play:
                {
                    _buttons.ForEach(x => x.SetInactive());
                    break;
                }
                case EFruitPlayerStatus.Ready:
                {
                    bText.text = Text.Get("app.fruit_slot.start");
                    cText.text = Text.Get("app.fruit_slot.clear");

                    // Disables the first two buttons, hides buttons 2 and 3 and shows button 4,
                    // then drops the first four from the list so that ids start at _buttons[4].
                    // For example, with 8 buttons, ids 0..3 map to _buttons[4..7].
                    _buttons[0].SetInactive();
                    _buttons[1].SetInactive();
                    _buttons[2].gameObject.SetActive(false);
                    _buttons[3].gameObject.SetActive(false);

                    _buttons[4].gameObject.SetActive(true);
                    _buttons[4].SetNormal();

                    _currentButtons = _buttons.ToList();
                    _currentButtons.RemoveRange(0, 4);
                    break;
                }
                case EFruitPlayerStatus.Hilo:
                {
                    bText.text = Text.Get("app.fruit_slot.take");
                    _buttons[0].SetNormal();
                    _buttons[1].SetNormal();
                    _buttons[2].gameObject.SetActive(true);
                    _buttons[3].gameObject.SetActive(true);

                    _buttons[4].gameObject.SetActive(false);
                    _currentButtons = _buttons.ToList();

                    // RemoveRange(6, 8) needs at least 14 buttons. With exactly 14, the list keeps
                    // indexes 0 to 5, and RemoveAt(4) then drops _buttons[4], leaving ids 0..4
                    // mapped to _buttons 0, 1, 2, 3 and 5.
                    _currentButtons.RemoveRange(6, 8);
                    _currentButtons.RemoveAt(4);
                    break;
                }
                case EFruitPlayerStatus.Wait:
                {
                    // Routes every id to the single notReadyButton, so 0 is the only valid id, and
                    // highlights each slot that holds a bet.
                    _buttons.ForEach(x => x.SetInactive());
                    notReadyButton.SetHover();
                    _currentButtons = Enumerable.Repeat(notReadyButton, 1).ToList();
                    notReadyText.text = Text.Get("app.fruit_slot.notready");

                    foreach (var playerSlotButton in slotButtons)
                    {
                        if (playerSlotButton.currentValue > 0)
                        {
                            playerSlotButton.SetHover(true);
                        }
                    }

                    break;
                }
            }
        }

        private void ChangeBalance()
        {
            var value = Model.Get($"P{Index}Balance", 0L);
            // If a previous count is still running, the new one starts from the value currently
            // displayed, so the number does not jump back.
            if (Path.IsPlaying)
            {
                previousBalance = currentBalance;
                Path.Clear();
            }

            Path = new CPath();
            var start = previousBalance;
            // The duration grows with the size of the change and is capped at 1.5. For example,
            // with timeMultiplier 0.001, a change of 500 gives 0.5 and a change of 5000 is capped
            // at 1.5.
            var time = Mathf.Min(Mathf.Abs(value - previousBalance) * timeMultiplier, 1.5f);
            EasingPath.EasingLinear(Path, time, 0f, 1f, t =>
            {
                // Interpolated in double and truncated to long; for example, with start 100, value
                // 600 and t 0.5, it shows 350.
                currentBalance = start + (long)((value - start) * (double)t);
                balance.text = GameUtils.FormatValue(currentBalance);
            }).Action(() => { previousBalance = value; });
        }

        private void ChangeBets(int id, int value)
        {
            // id indexes slotButtons directly and must be below slotButtons.Length.
            slotButtons[id].SetValue(value);
        }

        private void ClearBets()
        {
            foreach (var playerSlotButton in slotButtons)
            {
                playerSlotButton.Clear();
            }

            // This only disables the two buttons; re-enabling them is left to ValidateReadyButtons
            // when the bet count changes.
            if (currentState == EFruitPlayerStatus.Ready
                && Model.Get($"P{Index}TotalBetCount", 0) <= 0)
            {
                _currentButtons[0].SetInactive();
                _currentButtons[1].SetInactive();
            }
        }

        private void ClickButton(int id)
        {
            // Ids are positions in _currentButtons, so what an id means depends on the last state
            // that rebuilt the list.
            _currentButtons[id].SetClick();
        }

        private void SetPressed(int id)
        {
            _currentButtons[id].SetPressed();
        }

        private void HoverButton(int id)
        {
            // Resets every current button, re-applies the no-bet rule in Ready, and hovers id
            // last, so the hovered button shows hover even if it was just made inactive.
            foreach (var button in _currentButtons)
            {
                button.SetNormal();
            }

            if (currentState == EFruitPlayerStatus.Ready
                && Model.Get($"P{Index}TotalBetCount", 0) <= 0)
            {
                _currentButtons[0].SetInactive();
                _currentButtons[1].SetInactive();
            }

            _currentButtons[id].SetHover();
        }

        [OnDestroy]
        private void PerformDestroy()
        {
            Model.EventManager.RemoveAction<int>($"OnP{Index}Hover", HoverButton);
            Model.EventManager.RemoveAction<int>($"OnP{Index}Click", ClickButton);
            Model.EventManager.RemoveAction<int>($"OnP{Index}Pressed", SetPressed);
            Model.EventManager.RemoveAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);

            Model.EventManager.RemoveAction<int, int>($"OnP{Index}SlotChanged", ChangeBets);
            Model.EventManager.RemoveAction($"OnP{Index}ClearBets", ClearBets);
            Model.EventManager.RemoveAction($"OnP{Index}BalanceChanged", ChangeBalance);
            Model.EventManager.RemoveAction($"OnP{Index}TotalBetCountChanged", ValidateReadyButtons);
        }

        public int Index { get; set; }
    }
}
