/*
 * Queues one player's popup messages and shows them one at a time on matching popup views, logging
 * each shown amount as a bet event. Show adds a message, putting a jackpot at the front and
 * folding cash-ins and cash-outs into one net message, then calls StartPopup when Path is idle.
 * StartPopup only goes ahead when the queue has items, Path is not playing and no view GameObject
 * is active, so a view that deactivates itself at the end of its animation frees the next message.
 * Jackpot and final bonus messages also raise the player's balance block flag around their
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTro.Tools;
using CyroTro.UI.Players;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;
using UnityEngine;


namespace CyroTro.Popup
{
    public class PlayerPopupController : MonoBehaviourLight, IIndexed
    {
        /// <summary>
        /// Seconds Path waits after raising the balance block before a jackpot or final bonus view
        /// appears.
        /// </summary>
        [SerializeField] private float delayJpFb = 1.35f;
        [SerializeField]
        private List<APlayerPopup> popups;
        [SerializeField] private float _scaleMinimum = 0.85f;

        /// <summary>
        /// Pending messages for this player; Show may rebuild this queue to reorder or merge
        /// entries.
        /// </summary>
        private Queue<PopupMessage> _popups = new Queue<PopupMessage>();

        public int Index { get; set; }

        void Awake()
        {
            Path = ZalmeNo.Path.CPath.Create();
            // StartPopup is also handed to OnRefresh with 0.1, besides the direct call made from
            // Show.
            OnRefresh( StartPopup, .1f );
        }

        public void StartPopup()
        {
            if( _popups.Count == 0 )
                return;

            if ( Path.IsPlaying )
                return;

            // An active view means a popup is still on screen, so the message stays queued.
            if( popups.Any( p => p.gameObject.activeSelf ) )
                return;

            PopupMessage data = _popups.Dequeue();

            switch( data.TypePopup )
            {
                case EPilotPopupType.Jackpot:
                case EPilotPopupType.FinalBonus:
                    // The block is raised before the wait and cleared 0.5 seconds after the popup
                    // action, so with delayJpFb 1.35 it stays up for 1.35 + 0.5 seconds.
                    Model.Set( $"P{ Index }BalanceBlock", true );
                    Path.Wait( delayJpFb );
                    break;
            }

            Path.Action(() =>
            {
                // Scale is recomputed on each show because the player count can change between
                // popups.
                transform.localScale = GetScaleFactor();

                popups.FirstOrDefault( p => p.PopupType == data.TypePopup )?.Show(data.Title, SolreTec.GameUtils.GetFormattedValueString(data.Value), Index);

                var pilot = Model.Get("State", new PPilotState());

                switch( data.TypePopup)
                {
                    case EPilotPopupType.CashIn:
                        Model.EventManager.Invoke("OnLogEvent", Index, BetStatus.CashIn, pilot.Id, data.Value);
                        break;
                    case EPilotPopupType.Jackpot:
                        Model.EventManager.Invoke("OnLogEvent", Index, BetStatus.Jackpot, pilot.Id, data.Value);
                        break;
                    case EPilotPopupType.FinalBonus:
                        Model.EventManager.Invoke("OnLogEvent", Index, BetStatus.FinalBonus, pilot.Id, data.Value);
                        break;
                    case EPilotPopupType.CashOut:
                        // Cash-out is logged with a negated value, so a message of 40 is logged as
                        // -40.
                        Model.EventManager.Invoke("OnLogEvent", Index, BetStatus.CashOut, pilot.Id, -data.Value);
                        break;
                }

                if (!string.IsNullOrEmpty(data.Sound))
                    ZalmeNo.Settings.Invoke("OnSoundManagerPlay", data.Sound);
            });

            switch (data.TypePopup)
            {
                case EPilotPopupType.Jackpot:
                case EPilotPopupType.FinalBonus:
                    Path.Wait( 0.5f ).Action( () => Model.Set( $"P{ Index }BalanceBlock", false ) );
                    break;
            }
        }

        public void Show(EPilotPopupType type, string title, long value, string sound = null)
        {
            switch( type )
            {
                case EPilotPopupType.Jackpot:
                    // A jackpot jumps ahead: the queue is rebuilt with the jackpot first and the
                    // earlier messages after it in their old order.
                    var current = _popups.ToList();

                    _popups = new Queue<PopupMessage>();

                    _popups.Enqueue( new PopupMessage( type, title, value, sound ) );
                    foreach (var popup in current)
                        _popups.Enqueue( popup );
                    break;
                case EPilotPopupType.CashIn:
                case EPilotPopupType.CashOut:
                    _popups.Enqueue( new PopupMessage( type, title, value, sound ) );
                    // Merges the cash message just added with any cash messages already waiting.
                    RefreshSameCashEvents();
                    break;
                case EPilotPopupType.FinalBonus:
                    _popups.Enqueue( new PopupMessage( type, title, value, sound ) );
                    break;
            }

            // Types not handled in the switch are dropped, but StartPopup still runs for messages
            // already queued.
            if( !Path.IsPlaying )
                StartPopup();
        }

        private void RefreshSameCashEvents()
        {
            var popupMessages = _popups.ToList();
            //если цикл, то суммируем все входы и обновляем конечную сумму
            if( popupMessages.Count(p => p.TypePopup == EPilotPopupType.CashIn || p.TypePopup == EPilotPopupType.CashOut ) > 1 )
            {
                long sum = 0;
                popupMessages.ForEach(p =>
                {
                    if (p.TypePopup == EPilotPopupType.CashIn)
                        sum += p.Value;
                    else if ( p.TypePopup == EPilotPopupType.CashOut)
                        sum -= p.Value;
                });

                // The sign of the net picks the message kept: CashIn 100, CashOut 30 and CashIn 50
                // net 120, so the first CashIn is reused with Value 120; CashIn 100 and CashOut
                // 150 net -50, so the first CashOut gets Value 50.
                var cash = popupMessages.First(p => p.TypePopup == ( sum >= 0 ? EPilotPopupType.CashIn : EPilotPopupType.CashOut ) );
                cash.Value = Math.Abs( sum );

                // Non-cash messages keep their order and the merged cash message moves behind
                // them; a net of zero removes every cash message.
                _popups = new Queue<PopupMessage>( popupMessages.Where( p => p.TypePopup != EPilotPopupType.CashIn && p.TypePopup != EPilotPopupType.CashOut ) );
                if (cash.Value != 0)
                    _popups.Enqueue( cash );
            }
        }

        private Vector3 GetScaleFactor()
        {
            // InverseLerp(8, 5, count) maps 5 or fewer players to full size and 8 or more to
            // _scaleMinimum; 6 players gives 0.667 and a scale of 0.85 + 0.15 * 0.667 = 0.95.
            return Vector3.one * Mathf.Lerp( _scaleMinimum, 1f, Mathf.InverseLerp( 8f, 5f, Model.GetInt("PlayersCount", 5)) );
        }

        /// <summary>
        /// A class, so changing Value on a message taken from the list changes the same object that
        /// is enqueued again.
        /// </summary>
        private class PopupMessage
        {
            public EPilotPopupType TypePopup { get; }
            public string Title { get; }
            /// <summary>
            /// Settable so the cash merge can write the net amount into an existing message.
            /// </summary>
            public long Value { get; set; }
            public string Sound { get; }

            public PopupMessage( EPilotPopupType typePopup, string title, long value, string sound )
            {
                Title = title;
                Value = value;
                Sound = sound;
                TypePopup = typePopup;
            }
        }
    }
}
