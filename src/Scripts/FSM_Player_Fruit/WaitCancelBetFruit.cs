/*
 * Asks the server to cancel the player's current bet and routes on the answer. With no bet it goes
 * straight back to Ready. A successful cancel also returns to Ready. The wrong-state,
 * bet-not-found and wrong-bet-state statuses move the player to Play. Insufficient balance, any
 * other status, and non-status errors move to Error.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Internal.Client;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using System;
using UniRx;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("WaitCancelBet")]
    public class SPWaitCancelBetFruit : AStatePlayerBaseFruit
    {
        [Enter]
        private void PerformEnter()
        {
            if (MyBet == null)
            {
                UnityEngine.Debug.LogWarning("MyBet == null");
                Parent.Change("Ready");
                return;
            }

            // The bet id and the current state id tell the server exactly which bet to cancel.
            var req = new PFruitSlotGameRequest
            {
                CancelBet = new PFruitSlotBet
                {
                    PlaceId = (uint)PlayerIndex,
                    Id = MyBet.Id,
                    StateId = State.Id
                }
            };

            GameClient.Instance.Request(req)
                .ObserveOnMainThread()
                .Subscribe((PClientResponse res) =>
                {
                    UnityEngine.Debug.LogError(res.FruitSlots.States);
                    Parent.Change("Ready");
                },
                (Exception err) =>
                {
                    if (err is GameTcpException<PFruitSlotsStatus> statusException)
                    {
                        switch (statusException.Status)
                        {
                            // These statuses keep the player in the round by moving to Play
                            // instead of Error.
                            case PFruitSlotsStatus.PFruitSlotStatusWrongState:
                            case PFruitSlotsStatus.PFruitSlotStatusNotFoundBet:
                                Parent.Change("Play");
                                break;
                            case PFruitSlotsStatus.PFruitSlotStatusWrongBetState:
                                Parent.Change("Play");
                                break;

                            case PFruitSlotsStatus.PFruitSlotStatusInsufficientBalance:
                            default:
                                Parent.Change("Error");
                                break;
                        }
                    }
                    else
                    {
                        Parent.Change("Error");
                    }
                    // Logged after the state change, on every error path.
                    Log.Error(err);
                });
        }

        public SPWaitCancelBetFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
