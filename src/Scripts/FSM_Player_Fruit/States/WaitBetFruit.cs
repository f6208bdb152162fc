/*
 * Sends the player's slot bets to the server and waits to learn which round took them. On entry it
 * checks the connection. When disconnected, CheckNotConnected sends the player back to Ready;
 * otherwise PlaceBet builds the request from SlotBets. The reply shows whether the bet is in the
 * current round or the next, and the player moves to Play, WaitGameOrCancel or WaitNextRound. A
 * bet found in neither round, or a failed request, leads back to Ready. _request holds the
 * subscription so a disconnect can drop it.
 */
using FruitSlots._SRC.Data;
using SolreTec.Common.Internal.Client;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Google.Protobuf;
using System.Collections.Generic;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("WaitBet")]
    public class SPWaitBetFruit : AStatePlayerBaseFruit
    {
        private ByteString _trx;
        private IDisposable _request;
        private bool _isNotConnected;

        [Enter]
        private void PerformEnter()
        {
            UnityEngine.Debug.LogWarning("Wait Bet Enter");

            FruitPlayerState = EFruitPlayerStatus.WaitNextRound;

            // Stored so CheckNotConnected can send the player back to Ready. PerformEnter itself
            // never changes state.
            _isNotConnected = !GameClient.Instance.Connected;

            Model.EventManager.Invoke(Event("UpdateBalance")); //обновить баланс

            if (!_isNotConnected)
            {
                // A fresh transaction id is made from a new Guid for each bet attempt.
                _trx = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
                PlaceBet();
            }
        }

        [One(0.1f)]
        private void CheckNotConnected()
        {
            if (_isNotConnected)
                Parent.Change("Ready");
        }

        [Bind]
        public void OnDisconnect()
        {
            // Disposing the subscription stops its callbacks, so no state change follows the
            // disconnect.
            _request?.Dispose();
        }

        public void PlaceBet()
        {
            // Falls back to an empty dictionary, which sends a bet with no places.
            var slotBets = Model.Get<Dictionary<int, int>>(Field("SlotBets"), new Dictionary<int, int>());

            var req = new PFruitSlotGameRequest //запрос FruitSlot
            {
                PlaceBet = new PFruitSlotBet //класс ставки
                {
                    PlaceId = (uint)PlayerIndex, //номер игрока
                    StateId = State.Id,
                }
            };


            // Each slot id becomes the Symbol and its count the BetCount. Entries with a count of
            // 0 are included.
            var parts = slotBets.Select(kv => new PFruitSlotBetPlace
            {
                BetCount = (uint)kv.Value,
                Symbol = kv.Key
            }).ToArray();

            req.PlaceBet.Places.AddRange(parts);

            _request = GameClient.Instance.Request(req) //запрос на серв
                .OnErrorRetry((Exception error) =>
                {
                    // Server status errors and disconnects are rethrown, which ends retrying at
                    // once. Other errors are retried up to 8 times, 500 ms apart, before they
                    // reach the error handler.
                    if (error is GameTcpException<PFruitSlotsStatus>
                        || error is GameTcpException<PDoubleGameStatus>
                        || error is DisconnectException)
                    {
                        throw error;
                    }
                }, 8, TimeSpan.FromMilliseconds(500))
                .ObserveOnMainThread()
                .Subscribe((PClientResponse res) =>
                {
                    Log.Debug($"<color=green>Place bet</color> [{PlayerIndex}] {res.FruitSlots.States.CurrentState}]");
                    Model.EventManager.Invoke(Event("UpdateBalance"));

                    // The bet was taken into the current round. The player goes to
                    // WaitGameOrCancel while the game is still taking bets, and to Play otherwise.
                    if (State.Bets.Any(b => b.PlaceId == PlayerIndex))
                    {
                        IsPlayInCurrentState = true;

                        Model.EventManager.Invoke("OnPlayerReady", true);
                        Parent.Change(GameStatus == EFruitGameStatus.Bet ? "WaitGameOrCancel" : "Play");
                    }


                    else if (NextState.Bets.Any(b => b.PlaceId == PlayerIndex))
                    {
                        Model.EventManager.Invoke("OnPlayerReady", true);
                        Parent.Change(GameStatus == EFruitGameStatus.Bet ? "WaitGameOrCancel" : "WaitNextRound");
                    }

                    else
                    {
                        Log.Error("Bet in states not found"); //если после ставки не нашли ставку ни в текущем, ни в следующем состоянии
                        Parent.Change("Ready");
                    }

                }, (Exception err) => //(Unirx) обработка ошибки
                {
                    Log.Error($"Place Bet Error {err}");
                    Parent.Change("Ready");
                });
        }

        public SPWaitBetFruit(int playerIndex) : base(playerIndex)
        {
        }
    }
}
