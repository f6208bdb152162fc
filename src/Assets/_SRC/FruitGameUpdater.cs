/*
 * Exchanges fruit-slot state with the game server. Request sends a fruit-slot request with an
 * empty info block and the model's player count, read with a default of 0. ApplyResponse copies
 * the returned states and per-seat balances into the model.
 */
using System;
using SolreTec;
using SolreTec.Common;
using Google.Protobuf;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Base;
using Google.Protobuf.Collections;
using FruitSlots._SRC.Data;
using SolreTec.Common.Internal.Client;

namespace FruitSlots._SRC
{
    public class FruitGameUpdater : GameUpdater
    {
        public override IObservable<PClientResponse> Request()
        {
            return GameClient.Instance.Request(new PFruitSlotGameRequest()
            {
                Info = new PFruitSlotInfo()
                {
                    
                }
            }, new PClientRequest()
            {
                Module = PModule.PGamesFruitSlot,
                PlayersCount = new PPlayersCount()
                {
                    PlayerCount = (uint)Model.GetInt("PlayersCount", 0)
                }
            });
        }

        public override void ApplyResponse(PClientResponse res)
        {
            // A response without fruit-slot data is logged and leaves the model, balances
            // included, unchanged.
            if (res.FruitSlots == null)
            {
                Log.Warn($"res.FruitSlots IS NULL {res}");
                return;
            }

            Model.Set("StateResponse", res.FruitSlots.States);
            Model.Set("NextState", res.FruitSlots.States.CurrentState);

            foreach (var balance in res.Balances)
            {
                // Each balance is stored under a key built from its seat; for example, PlaceId 2
                // sets P2BalanceReal.
                Model.Set($"P{balance.PlaceId}BalanceReal", balance.Value);
            }
        }
    }
}
