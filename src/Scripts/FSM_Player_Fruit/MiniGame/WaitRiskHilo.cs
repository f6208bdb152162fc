/*
 * Sends the high/low gamble to the server and waits for its outcome. The stake is the absolute
 * value of the BalanceOffset that ReadyHilo set. The reply's win amount goes into the shared
 * DoubleWin field for RiskResultHilo, and any failure moves the player to Error.
 */
using FruitSlots._SRC.Data;
using log4net.Core;
using SolreTec.Common.Internal.Client;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using System;
using UniRx;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    [State("WaitRiskHilo")]
    public class SPWaitRiskFruitHilo : AStatePlayerBaseFruit
    {
        private bool _isSmall;
        [Enter]
        private void PerformEnter()
        {
            FruitPlayerState = EFruitPlayerStatus.HiloPlaying;
            // BalanceOffset holds a pending win as a negative number, hence the absolute value.
            // For example, -250 becomes a bet of 250.
            uint bet = (uint)Mathf.Abs(Model.Get<long>(Field("BalanceOffset")));

            GameClient.Instance.Request(new PDoubleGameRequest
            {
                Bet = new PDoubleGameBet
                {
                    Bet = bet,
                    PlaceId = (uint)PlayerIndex,
                }
            })
            .ObserveOnMainThread()
            .Subscribe((PClientResponse res) =>
            {
                // This runs on the main thread because of ObserveOnMainThread, so the model and
                // state changes happen there.
                Model.Set("DoubleWin", res.Double.Bet.Win);
                Parent.Change("RiskResultHilo");
            },
            (Exception err) =>
            {
                Log.Error(err);
                Parent.Change("Error");
            });
        }

        public SPWaitRiskFruitHilo(int playerIndex) : base(playerIndex)
        {
        }
    }
}
