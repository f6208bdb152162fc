/*
 * Init state that requests fruit slot info from the game server, stores the previous round's id
 * and the bet cost in the model, and then switches to Ready.
 */
using System;
using SolreTec.Common.SingleGames;
using SolreTec.Common.Internal.Client;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using UniRx;

namespace FruitSlots._SRC.FSM_Fruit
{
    [State("Init", false)]
    public class SInitFruit : SInit
    {
        public override void RequestGameInfo()
        {
            GameClient.Instance.Request(new PFruitSlotGameRequest()
                {
                    Info = new PFruitSlotInfo()
                })
                .Select(res =>
                {
                    // Throwing inside Select sends a missing payload to the error handler below
                    // rather than the success path.
                    if (res.FruitSlots == null)
                    {
                        throw new NullReferenceException("Info is NULL");
                    }

                    Model.Set("LastShowStateId", res.FruitSlots.States.PrevState.Id);
                    return res;
                })
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    // ObserveOnMainThread makes this run on Unity's main thread, so model writes
                    // and the state change happen there.
                    Model.Set("BetCost", res.FruitSlots.Info.Bet);

                    InfoApplied = true;

                    Parent.Change("Ready");
                }, error =>
                {
                    // On failure InfoRequested is cleared, InfoApplied is left as it was, and no
                    // switch to Ready happens.
                    InfoRequested = false;
                    Log.Error(error);
                });
        }
        
        public override bool CheckGameReady()
        {
            // The game counts as ready only once the model holds a non-null State.
            return Model.Get("State", null) != null;
        }
    }
}
