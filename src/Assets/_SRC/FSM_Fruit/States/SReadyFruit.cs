using System;
using Model;
using Model.AnimalRocket.Proto;
using FruitSlots._SRC.Data;
using FruitSlots._SRC.Utils;
using UnityEngine;
using SolreTec.Common.Internal.Proto;
using SolreTec.Common.SingleGames;
using SolreTec;
using ZalmeNo.Base;
using ZalmeNo.Controllers.UI;
using ZalmeNo.Extentions;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using ZalmeNo.Model.Security;
using ZalmeNo.UI;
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
            if (StateResponse.PrevState.Id > LastShowStateId)
            {
                Parent.Change("Play");
                return;
            }
            
            Model.EventManager.Invoke("SetBetTimer", State.NextTime, State.CurrentTime, State.Bets.Count);
		}
    }
}
