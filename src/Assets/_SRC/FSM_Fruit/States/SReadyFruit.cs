/*
 * Betting state: on entry the upcoming round becomes current. On each refresh it moves to Play if
 * the server reports a newer finished round, or else sends bet timer data.
 */
using System;
using FruitSlots._SRC.Data;
using UnityEngine;
using SolreTec.Common.SingleGames;
using SolreTec;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using ZalmeNo.Utils;

namespace FruitSlots._SRC.FSM_Fruit
{
    [State("Ready", false)]
    public class SReadyFruit : ASGameBaseFruit
    {
        public override EFruitGameStatus GameStatus => EFruitGameStatus.Bet;

        [Enter]
        public void EnterThis()
        {
            State = StateNext;
        }

		[One(2f)]
		[Bind(nameof(OnStateRefresh))]
		public override void OnStateRefresh()
		{
            // Example: PrevState.Id 12 with LastShowStateId 11 goes to Play; 11 stays here.
            if (StateResponse.PrevState.Id > LastShowStateId)
            {
                Parent.Change("Play");
                return;
            }
            
            Model.EventManager.Invoke("SetBetTimer", State.NextTime, State.CurrentTime, State.Bets.Count);
		}
    }
}
